/*
 * Tracks the local player's quest stats and shares them with every client. On the owning client,
 * Update measures the stat for the current quest type once per second, starting 5 seconds after
 * Start, and sends all six values through the setStat RPC. setStat runs on every copy and writes
 * the value for the quest type into the linked Quest_Player_Data, which the controller ranks when
 * the quest ends. setup links that data and the quest type, and setupHunt sets the hunter or
 * animal role and the animal's transform.
 */
using UnityEngine;

public class Quest_BG_Player : Photon.MonoBehaviour
{
    /// <summary>
    /// Set only on the owned copy, so it refers to the local player's component.
    /// </summary>
    public static Quest_BG_Player instance;
    /// <summary>
    /// The entry that the controller's updatePlayersData added to its players list, so score writes
    /// here are what finishQuest ranks.
    /// </summary>
    public Quest_Player_Data myPlayerData; // Информация об игроке

    /// <summary>
    /// Quest type from setup: 1 jump, 2 distance, 3 checkpoints, 4 damage, 5 case, 6 hunt. Until
    /// setup it is 0 and no stat is measured or written.
    /// </summary>
    int typeCheck;
    // jump
    public float stat_Jump;

    // distance
    public float stat_Distance;

    // damage
    public int stat_Damage;

    // Tranzit
    public int stat_Checkpoint;
    public int stat_Checkpoint_Hunt;

    // Loot
    public int stat_Case;

    public bool isTimer;
    public float timer;

    // jump
    public bool isJump;
    public Vector3 posJumpStart;
    public Vector3 posJumpEnd;

    // distance
    public bool isDist;
    public Vector3 posDistStart;
    public Vector3 posDistEnd;

    // Damage
    public int damageStart;

    RaycastHit hit;

    /// <summary>
    /// The first stat report comes 5 seconds after Start; after that the timer is reset to 1
    /// second.
    /// </summary>
    void Start()
    {
        timer = 5;
        if (photonView.isMine)
        {
            instance = this;
        }
    }

    void Update()
    {
        if (!this || !photonView || !photonView.isMine)
        {
            return;
        }

        // Measures first, then sends, so each RPC carries the newest values. AllBuffered also runs
        // it on this client and lets later joiners replay it.
        if (timer <= 0)
        {
            timer = 1;
            checkStat();
            if (photonView.isMine)
            {
                // отправляем данные о статистике пользователя остальным клиентам
                photonView.RPC("setStat", PhotonTargets.AllBuffered, stat_Jump, stat_Distance, stat_Damage, stat_Checkpoint, stat_Checkpoint_Hunt, stat_Case);
            }
        }
        else
        {
            timer -= Time.deltaTime;
        }
    }

    // все значения округлены до целых для наглядности
    [PunRPC]
    public void setStat(float stat_Jump_ = 0, float stat_Distance_ = 0, int stat_Damage_ = 0, int stat_Checkpoint_ = 0, int stat_Checkpoint_Hunt_ = 0, int stat_Case_ = 0)
    {
        // Runs on each client's copy of this player and overwrites all six stats with the sender's
        // values before the score is written.
        stat_Jump = stat_Jump_;
        stat_Distance = stat_Distance_;
        stat_Damage = stat_Damage_;
        stat_Checkpoint = stat_Checkpoint_;
        stat_Checkpoint_Hunt = stat_Checkpoint_Hunt_;
        stat_Case = stat_Case_;

        setStatInData();
    }

    // все значения округлены до целых для наглядности
    void setStatInData()
    {
        // Jump and distance scores keep the best rounded value. Example: a distance of 12.6 rounds
        // to 13, but a score already at 20 stays 20. The other types overwrite the score. For type
        // 6, only the animal's score follows its hunt checkpoints, and hunter scores are left
        // alone.
        switch (typeCheck)
        {
            case 1:
                int stat_Jump_ = Mathf.RoundToInt(stat_Jump);
                if (myPlayerData.score < stat_Jump_)
                {
                    myPlayerData.score = stat_Jump_;
                }
                break;
            case 2:
                int stat_Distance_ = Mathf.RoundToInt(stat_Distance);
                if (myPlayerData.score < stat_Distance_)
                {
                    myPlayerData.score = stat_Distance_;
                }
                break;
            case 3:
                myPlayerData.score = stat_Checkpoint;
                break;
            case 4:
                myPlayerData.score = stat_Damage;
                break;
            case 5:
                myPlayerData.score = stat_Case;
                break;
            case 6:
                if(!isHunter)
                {
                    myPlayerData.score = stat_Checkpoint_Hunt;
                }
                break;
        }
    }

    void checkStat()
    {
        // Only jump, distance and hunt are sampled here. Checkpoints, damage and cases come from
        // completeWaypoint, addDamageScore and completeCase.
        switch (typeCheck)
        {
            case 1:
                checkJump();
                break;
            case 2:
                checkDistance();
                break;
            case 6:
                checkHunt();
                break;
        }
    }

    // Вызывается из Quest_BG_Case.cs
    public void completeCase()
    {
        // Sends right away instead of waiting for the next one-second tick, so the case result
        // reaches other clients sooner.
        stat_Case = 1;

        if (photonView.isMine)
        {
            // скармливаем очки другим игрокам
            photonView.RPC("setStat", PhotonTargets.AllBuffered, stat_Jump, stat_Distance, stat_Damage, stat_Checkpoint, stat_Checkpoint_Hunt, stat_Case);
        }
    }

    // Вызывается из скрипта урона
    public void addDamageScore(int score_)
    {

        // Added up between ticks and sent with the next setStat.
        stat_Damage += score_;
    }

    public void completeWaypoint()
    {
        // Every waypoint counts as a checkpoint, and it counts for the hunt only when this player
        // is the animal.
        stat_Checkpoint ++;
        if (!isHunter)
        {
            stat_Checkpoint_Hunt++;
        }
    }

    Transform hunt_animal;
    /// <summary>
    /// Hunters only. Skips when the target is this player's own transform or is at the same
    /// position. Within 5 units it reports this client's PlayFab ID to the controller, whose
    /// isCompleteHunt flag keeps later per-second checks from sending again.
    /// </summary>
    void checkHunt()
    {
        if (!isHunter)
        {
            return;
        }
        
        if (hunt_animal == null)
        {
            return;
        }

        if (Vector3.Distance(transform.position, hunt_animal.position) == 0 || hunt_animal == transform)
        {
            return;
        }

        Debug.Log("зверь "+ hunt_animal.name);

        Debug.Log("дистанция до зверя "+ Vector3.Distance(transform.position, hunt_animal.position));

        if (Vector3.Distance(transform.position, hunt_animal.position) < 5f)
        {
            Quest_BG_Controller.instance.completeHunt(PlayerData.PlayFabId);
        }

    }

    /// <summary>
    /// The first sample only records a start. Each later sample adds the straight-line distance
    /// since the previous one. Example: moving from (0,0,0) to (3,0,4) between ticks adds 5.
    /// </summary>
    void checkDistance()
    {
        if (!isDist)
        { // начальная позиция
            isDist = true;
            posDistStart = transform.position;
        }
        else
        { // конечная позиция
            posDistEnd = transform.position;
            stat_Distance += Vector3.Distance(posDistStart, posDistEnd);
            posDistStart = posDistEnd;
        }
    }

    void checkJump()
    {
        // Physics.Raycast without a distance argument has no length limit; Vector3.down * 5000
        // only gives the direction.
        if (Physics.Raycast(transform.position, Vector3.down * 5000, out hit))
        {
            Debug.DrawLine(transform.position, hit.point);

            // More than 1.5 units above the hit point counts as airborne. The first airborne
            // sample records the start, and isJump keeps later airborne samples from moving it.
            if (Vector3.Distance(transform.position, hit.point) > 1.5f)
            { // игрок в воздухе
                if (!isJump) { // проверяем это первый прыок или нет
                    posJumpStart = transform.position; // задаем начальную точку прыжка
                }
                if (posJumpStart != Vector3.zero)
                {
                    isJump = true; // отмечаем, что в воздухе никем принимаются изменения начальной точки прыжка
                }
            }
            else
            { // игрок на земле
                // The landing sample only clears isJump. The next grounded sample measures from
                // the start to the current position, keeps the maximum, and zeroes both points. A
                // start exactly at Vector3.zero is treated as no jump.
                if (posJumpStart != Vector3.zero)
                { // если это первый раз, то не отображаем результат, закрепляем вторую точку
                    if (!isJump)
                    {
                        posJumpEnd = transform.position;
                        float distance = Vector3.Distance(posJumpStart, posJumpEnd);
                        if (stat_Jump < distance)
                        {
                            stat_Jump = distance;
                        }
                        // сбрасываем
                        posJumpStart = Vector3.zero;
                        posJumpEnd = Vector3.zero;
                    }
                    isJump = false;
                }
            }
        }
    }
    // устанавливаем ссылку для обновления данных
    public void setup(Quest quest, Quest_Player_Data playerData, bool isReset)
    {
        // The data link and reset come before the type is set, so stats are cleared before checks
        // for the new quest type begin.
        Debug.Log("устанавливаем Quest_Player_Data для записи");
        myPlayerData = playerData;
        if (isReset)
        {
            reset();
        }
        typeCheck = quest.typeCheck;
    }

    public bool isHunter = true;
    /// <summary>
    /// The animal's own map icon is hidden. Hunters get the animal's transform for the distance
    /// check in checkHunt.
    /// </summary>
    public void setupHunt(bool isHunter_, Transform hunt_animal_) {
        isHunter = isHunter_;
        GetComponent<MapTarget>().icon.isHide = !isHunter;
        hunt_animal = hunt_animal_;

        Debug.Log("hunt_animal: " + hunt_animal != null);
    }

    // сбрасываем данные
    public void reset()
    {
        // Also clears isDist, so distance sampling starts fresh, and sets the player back to
        // hunter until setupHunt says otherwise.
        stat_Jump = 0;
        stat_Distance = 0;
        stat_Damage = 0;
        stat_Checkpoint = 0;
        stat_Checkpoint_Hunt = 0;
        stat_Case = 0;
        isDist = false;
        isHunter = true;
    }
}
