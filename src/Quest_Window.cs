/*
 * Acts as the scene's quest dialog and as a receiver of Photon network events that keep per-mode
 * player rosters. Start registers the instance, subscribes OnEventHandler to
 * PhotonNetwork.OnEventCall and reopens a gate flag on every scene load. The handler turns event
 * codes into add and remove calls for the race, stunt race, football and derby lists, or queues
 * raw strings in two public buffers. setup fills the dialog's texts and buttons for a subscribe,
 * unsubscribe or reward view. A rewarded ad (viewAD or viewAD_forFail, then GetMoreReward) can
 * re-enter the reward view. Football score and halves are kept here and pushed to the football UI
 * singletons.
 */
using EasyRoads3D;
using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Quest_Window : MonoBehaviour
{
    /// <summary>
    /// Set in Start to this component; OnEventHandler returns early while it is null.
    /// </summary>
    public static Quest_Window instance;
    //
    public Text title;
    public Text desc;
    public Text start_label;
    public Text money;
    public Text exp;
    public Text timer;
    //
    public GameObject btn_Subscribe;
    public GameObject btn_Cancel;
    public GameObject btn_Continue;
    public GameObject btn_Unscribe;
    public GameObject btn_AD_forFail;
    public GameObject btn_AD;
    public GameObject AD;
    public GameObject btn_HUD;
    /// <summary>
    /// Looked up once in Start; the ad methods subscribe to its AdsFinished event and call
    /// ShowRewardedAd on it.
    /// </summary>
    AdsManager ads;
    //
    public GameObject arrowCar_Prefab;
    /// <summary>
    /// Created by checkArrow under Quest_Gruz_Controller's transform and then reused; arrowDisable
    /// only hides it.
    /// </summary>
    public GameObject arrowCar;
    //
    public List<Quest_Player_Data> players = new List<Quest_Player_Data>();
    /// <summary>
    /// Stunt race roster, filled and emptied by events 66 and 67.
    /// </summary>
    public List<Quest_Player_Data> players_StuntRace = new List<Quest_Player_Data>();
    public List<Quest_Player_Data> players_BG = new List<Quest_Player_Data>();
    /// <summary>
    /// Each entry pairs the event code (20 or 21) with the content's ToString text, in arrival
    /// order.
    /// </summary>
    public List<KeyValuePair<byte, string>> questBG_buffer = new List<KeyValuePair<byte, string>>();
    /// <summary>
    /// Same layout as questBG_buffer, for codes 40 and 41.
    /// </summary>
    public List<KeyValuePair<byte, string>> questTaxi_buffer = new List<KeyValuePair<byte, string>>();
    //
    //Football vars
    public List<Quest_Player_Data> football_players = new List<Quest_Player_Data>();
    public int football_timer;
    public int football_time;
    /// <summary>
    /// Index 0 is the blue count and index 1 the red one, as written to UI_FootBall_Stat; a goal by
    /// a playerTeam 1 player counts in index 0.
    /// </summary>
    public int[] football_score = new int[2];
    public int football_state;
    //
    //Derbi vars
    public List<Quest_Player_Data> derbi_players = new List<Quest_Player_Data>();
    public int derbi_timer;
    public int derbi_state;
    //
    public string id_curr;
    /// <summary>
    /// Kept with titleDop so GetMoreReward can redraw the same reward view after an ad.
    /// </summary>
    public int place_curr;
    public string titleDop;
    public int reward_curr;
    /// <summary>
    /// Applied to the arrow in subscribe and cleared by arrowDisable.
    /// </summary>
    public Transform target;
    /// <summary>
    /// Chooses in GetMoreReward between doubling a win (false) and the fail bonus (true); set by
    /// viewAD or viewAD_forFail before the ad is shown.
    /// </summary>
    private bool isFail;
    /// <summary>
    /// Gate for OnEventHandler: true after Start and after each scene load, false once the master
    /// client gets an event or football_start_continue runs; while false, events are ignored.
    /// </summary>
    private bool isCanGetInfoForMode = true;
    void Start()
    {
        instance = this;
        //
        football_score = new int[2];
        //
        PhotonNetwork.OnEventCall += this.OnEventHandler;
        ads = FindObjectOfType<AdsManager>();

        // Each loaded scene reopens the event gate, so the first accepted event after a load can
        // schedule football_start_continue again.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        isCanGetInfoForMode = true;
    }

    private void OnEventHandler(byte eventCode, object content, int senderId)
    {
        // Unity's bool conversion makes !this true for a destroyed component, so events that
        // arrive after destruction are dropped.
        if (!this || !this.gameObject) {
            return;
        }
        //
        if (instance == null)
        {
            return;
        }
        //
        if (Quest_Race_controller.instance != null)
        {
            return;
        }
        if (Quest_StuntRace_Controller.instance != null)
        {
            return;
        }
        Debug.Log("Quest_Window eventCode: " + eventCode + " senderId: " + senderId);
        //
        if (PhotonNetwork.isMasterClient) {
            isCanGetInfoForMode = false;
        }
        if (!isCanGetInfoForMode) {
            return;
        }
        // Each accepted event queues another call; the first one to run cancels the others and
        // closes the gate, so later events are ignored until the next scene load.
        Invoke("football_start_continue", 3); //Запускает установку скинов и блокировку машин при входе в режим (позволяет "порольку" полностью отстроится)
        //
        switch (eventCode)
        {
            // Codes 1 to 6, 9 and 10 are accepted and still schedule football_start_continue, but
            // do nothing else.
            case 1: //send message
                {
                    break;
                }
            case 2:
                {
                    break;

                }
            case 3:
                {
                    break;

                }
            case 4:
                {
                    break;
                }
            case 5:
                {
                    break;
                }
            case 6:
                {
                    break;
                }
            case 7:
                {
                    // Content must be a string array whose first two entries, id then username,
                    // are non-null; anything else is ignored.
                    string[] cont = content as string[];
                    if (!hasValues(cont, 2))
                    {
                        break;
                    }
                    Debug.Log("Quest_Window content addPlayer cont.Length: " + cont.Length);
                    Debug.Log("Quest_Window content addPlayer cont[0]: " + cont[0]);
                    Debug.Log("Quest_Window content addPlayer cont[1]: " + cont[1]);
                    addPlayer(cont[0], cont[1]);
                    break;
                }
            case 8:
                {
                    Debug.Log("Quest_Window removePlayer");
                    // Any non-null content is turned into the id with ToString.
                    if (content != null)
                    {
                        removePlayer(content.ToString());
                    }
                    break;
                }
            case 9:
                {
                    break;
                }
            case 10:
                {
                    break;
                }
            case 20:    // Ивент запрашигиваем данные игрока для маршрута
                {
                    if (questBG_buffer != null && content != null)
                    {
                        // The code is stored beside the text, so request and reply entries share
                        // one list and can still be told apart.
                        questBG_buffer.Add(new KeyValuePair<byte, string>(eventCode, content.ToString()));
                    }
                    break;

                }
            case 21:    // Ивент принимаем данные игрока для маршрута
                {
                    if (questBG_buffer != null && content != null)
                    {
                        questBG_buffer.Add(new KeyValuePair<byte, string>(eventCode, content.ToString()));
                    }
                    break;
                }
            case 40:    // Ивент запрашигиваем данные игрока для маршрута
                {
                    if (questTaxi_buffer != null && content != null)
                    {
                        // Taxi events use their own buffer with the same layout as the route
                        // buffer.
                        questTaxi_buffer.Add(new KeyValuePair<byte, string>(eventCode, content.ToString()));
                    }
                    break;

                }
            case 41:    // Ивент принимаем данные игрока для маршрута
                {
                    if (questTaxi_buffer != null && content != null)
                    {
                        questTaxi_buffer.Add(new KeyValuePair<byte, string>(eventCode, content.ToString()));
                    }
                    break;
                }
            case 66:
                {
                    // Same checks as code 7, but the player goes to the stunt race roster.
                    string[] cont = content as string[];
                    if (!hasValues(cont, 2))
                    {
                        break;
                    }
                    Debug.LogError("Quest_Window content addPlayer cont4.Length: " + cont.Length);
                    Debug.LogError("Quest_Window content addPlayer cont4[0]: " + cont[0]);
                    Debug.LogError("Quest_Window content addPlayer cont4[1]: " + cont[1]);
                    addPlayer_StuntRace(cont[0], cont[1]);
                    break;
                }
            case 67:
                {
                    Debug.LogError("Quest_Window removePlayer");
                    if (content != null)
                    {
                        removePlayer_StuntRace(content.ToString());
                    }
                    break;
                }
            
            //FOOTBALL
            //
            case 71:
                {
                    // Five non-null strings are needed; team and position are parsed inside
                    // addPlayer_Football, which drops the player if either is not an int.
                    string[] cont = content as string[];//Playfab ID, Nick, Avatar, Team, TeamPos
                    if (hasValues(cont, 5))
                    {
                        addPlayer_Football(cont[0], cont[1], cont[2], cont[3], cont[4]);
                    }
                    break;
                }
            case 72:
                {
                    // Content that is not a string becomes null through the as cast and is
                    // ignored.
                    string id = content as string;
                    if (id != null)
                    {
                        removePlayer_Football(id);
                    }
                    break;
                }
            case 73:
                {
                    // Only a boxed int passes; a byte, long or string fails the is int test and is
                    // ignored.
                    if (content is int)
                    {
                        setState_Football((int)content);
                    }
                    break;
                }
            case 74:
                {
                    string id = content as string;
                    if (id != null)
                    {
                        addGoal_Football(id);
                    }
                    break;
                }
            //SELF GOAL
            case 77:
                {
                    string id = content as string;
                    if (id != null)
                    {
                        addAutoGoal_Football(id);
                    }
                    break;
                }
            case 75:
                {
                    if (content is int)
                    {
                        // The content is the half that just ended; endTime shows it and moves
                        // football_time to the next half.
                        endTime((int)content);
                    }
                    break;
                }
            //DERBI
            //
            case 81:
                {
                    // Four non-null strings are needed; only the position has to parse as an int.
                    string[] cont = content as string[];//Playfab ID, Nick, Avatar, TeamPos
                    if (hasValues(cont, 4))
                    {
                        addPlayer_Derbi(cont[0], cont[1], cont[2], cont[3]);
                    }
                    break;
                }
            case 82:
                {
                    string id = content as string;
                    if (id != null)
                    {
                        removePlayer_Derbi(id);
                    }
                    break;
                }
            case 83:
                {
                    if (content is int)
                    {
                        setState_Derbi((int)content);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Returns true only when the array exists, holds at least count entries and the first count
    /// are non-null; entries past count are not checked. E.g. {"a", null} with count 2 gives false,
    /// while {"a", "b", null} with count 2 gives true.
    /// </summary>
    private static bool hasValues(string[] values, int count)
    {
        if (values == null || values.Length < count)
        {
            return false;
        }
        for (int i = 0; i < count; i++)
        {
            if (values[i] == null)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Runs three seconds after an accepted event. It cancels its other pending calls and closes
    /// the event gate. It then finds every car with CarInnerCharacteristics and calls
    /// start_continue on the Mode_Football_Controller of the car whose playfabID equals the local
    /// player's id, if that car has one.
    /// </summary>
    void football_start_continue()
    {
        CancelInvoke("football_start_continue");
        isCanGetInfoForMode = false;
        CarInnerCharacteristics[] cars = FindObjectsOfType<CarInnerCharacteristics>();
        Debug.LogError("football_start_continue cars.Length: " + cars.Length);
        for (int i = 0; i < cars.Length; i++) {
            if (cars[i].playfabID == PlayerData.PlayFabId && cars[i].gameObject.GetComponent<Mode_Football_Controller>()) {
                cars[i].gameObject.GetComponent<Mode_Football_Controller>().start_continue();
            }
        }
    }

    /// <summary>
    /// Builds a player from the event's strings and appends it unless its id is already listed. On
    /// a parse failure nothing changes and the UI is not redrawn; otherwise UI_FootBall gets the
    /// whole list, even when the player was a duplicate. The team value is later used as a 1-based
    /// index into football_score.
    /// </summary>
    public void addPlayer_Football(string playfabID, string username, string avatar, string team, string team_pos)
    {
        Debug.LogError("Quest_Window addPlayer " + playfabID + ", " + username + ", " + team + ", " + team_pos);
        int teamValue;
        int teamPosValue;
        if (!int.TryParse(team, out teamValue) || !int.TryParse(team_pos, out teamPosValue))
        {
            return;
        }
        var player = new Quest_Player_Data();
        player.playfabID = playfabID;
        player.username = username;
        player.avatar = avatar;
        player.playerTeam = teamValue;
        player.playerTeam_Pos = teamPosValue;
        // A player already in the list (the same id) is not added again.
        if (football_getPlayers(playfabID) == null) {
            football_players.Add(player);
        }
        UI_FootBall.instance.updatePlayers(football_players);
    }

    /// <summary>
    /// Removes the player with the given id, if listed, then redraws the football UI even when
    /// nothing was removed.
    /// </summary>
    public void removePlayer_Football(string playfabID)
    {
        for (int i = 0; i < football_players.Count; i++)
        {
            if (football_players[i].playfabID == playfabID)
            {
                Debug.LogError("Quest_Window removePlayer: " + football_players[i].username);
                football_players.Remove(football_players[i]);
            }
        }
        UI_FootBall.instance.updatePlayers(football_players);
    }
    //
    public void addPlayer_Derbi(string playfabID, string username, string avatar, string team_pos)
    {
        Debug.LogError("Quest_Window addPlayer " + playfabID + ", " + username + ", " + team_pos);
        int teamPosValue;
        if (!int.TryParse(team_pos, out teamPosValue))
        {
            return;
        }
        var player = new Quest_Player_Data();
        player.playfabID = playfabID;
        player.username = username;
        player.avatar = avatar;
        player.playerTeam_Pos = teamPosValue;
        if (!derbi_players.Exists(p => p.playfabID == playfabID)) {
            derbi_players.Add(player);
        }
        UI_Derbi.instance.updatePlayers(derbi_players);
    }

    /// <summary>
    /// Derby counterpart of removePlayer_Football; UI_Derbi is redrawn either way.
    /// </summary>
    public void removePlayer_Derbi(string playfabID)
    {
        for (int i = 0; i < derbi_players.Count; i++)
        {
            if (derbi_players[i].playfabID == playfabID)
            {
                Debug.LogError("Quest_Window removePlayer: " + derbi_players[i].username);
                derbi_players.Remove(derbi_players[i]);
            }
        }
        UI_Derbi.instance.updatePlayers(derbi_players);
    }
    //
    public void setState_Football(int state)
    {
        Debug.LogError("Quest_Window setState: " + state);
        football_state = state;
        switch (football_state)
        {
            case 1: //Lobby занимает все игроки
                {
                    UI_Controller.instance.openWindow("FootballMode");
                    UI_FootBall.instance.viewWindow("Lobby");
                    UI_FootBall.instance.setMessageInLobby(Localisation.instanceLocalisation.GetText("т_ожидаемИгроков"));
                    break;
                }
            case 2: //Matchmaking with 4 players
                {
                    UI_Controller.instance.openWindow("FootballMode");
                    UI_FootBall.instance.viewWindow("Lobby");
                    break;
                }
            case 3: //Закрытие всего
                {
                    UI_Controller.instance.closeUI();
                    break;
                }
            case 4: //GameTime
                {
                    break;
                }
            case 5: //ResultTime
                {
                    break;
                }
        }
    }
    /// <summary>
    /// Mirrors setState_Football for the derby screens, using derbi_state and UI_Derbi.
    /// </summary>
    public void setState_Derbi(int state)
    {
        Debug.LogError("Quest_Window setState: " + state);
        derbi_state = state;
        switch (derbi_state)
        {
            case 1: //Lobby занимает все игроки
                {
                    UI_Controller.instance.openWindow("DerbiMode");
                    UI_Derbi.instance.viewWindow("Lobby");
                    UI_Derbi.instance.setMessageInLobby(Localisation.instanceLocalisation.GetText("т_ожидаемИгроков"));
                    break;
                }
            case 2: //Matchmaking with 4 players
                {
                    UI_Controller.instance.openWindow("DerbiMode");
                    UI_Derbi.instance.viewWindow("Lobby");
                    break;
                }
            case 3: //Закрытие всего
                {
                    UI_Controller.instance.closeUI();
                    break;
                }
            case 4: //GameTime
                {
                    break;
                }
            case 5: //ResultTime
                {
                    break;
                }
        }
    }
    //
    public void addGoal_Football(string playerID) {
        Quest_Player_Data player = football_getPlayers(playerID);
        if (player == null)
        {
            return;
        }
        Debug.LogError("Quest_Window addGoal: " + player.username);
        player.score += 1;
        UI_Controller.instance.openWindow("FootballMode");
        UI_FootBall.instance.viewGoal(player);
        // E.g. playerTeam 2 gives index 1, the red count; playerTeam 0 gives -1 and fails the
        // bounds test, so neither total moves but both labels are still rewritten.
        int teamIndex = player.playerTeam - 1;
        if (teamIndex >= 0 && teamIndex < football_score.Length)
        {
            football_score[teamIndex] += 1;
        }
        UI_FootBall_Stat.instance.score_blue.text = "" + football_score[0];
        UI_FootBall_Stat.instance.score_red.text = "" + football_score[1];
        //
        afterGoalAndTime();
    }
    //
    public void addAutoGoal_Football(string playerID)
    {
        Quest_Player_Data player = football_getPlayers(playerID);
        if (player == null)
        {
            return;
        }
        Debug.LogError("Quest_Window addAutoGoal: " + player.username);
        player.score += 1;
        UI_Controller.instance.openWindow("FootballMode");
        UI_FootBall.instance.viewAutoGoal(player);
        if (player.playerTeam == 1) {
            football_score[1]++;
        }
        if (player.playerTeam == 2) {
            football_score[0]++;
        }
        UI_FootBall_Stat.instance.score_blue.text = "" + football_score[0];
        UI_FootBall_Stat.instance.score_red.text = "" + football_score[1];
        //
        afterGoalAndTime();
    }
    //
    public Quest_Player_Data football_getPlayers(string playfabID)
    {
        Quest_Player_Data player = null;
        //
        for (int i = 0; i < football_players.Count; i++)
        {
            if (football_players[i].playfabID == playfabID)
            {
                player = football_players[i];
            }
        }
        return player;
    }
    //
    private void endTime(int prevTime)
    {
        Debug.LogError("Quest_Window endTime prevTime: " + prevTime);
        UI_Controller.instance.openWindow("FootballMode");
        UI_FootBall.instance.viewEndTime(prevTime);
        football_time = prevTime + 1;
        UI_FootBall_Stat.instance.time.text = "" + football_time + "/" + 2;
        afterGoalAndTime();
    }
    //
    private void afterGoalAndTime()
    {
        Debug.LogError("Quest_Window afterGoalAndTime");
        UI_Controller.instance.closeUI();
        UI_FootBall.instance.panelGoal.SetActive(false);
        UI_FootBall.instance.panelEndTime.SetActive(false);
    }
    //
    public void addPlayer(string playfabID, string username) {
        Debug.Log("Quest_Window addPlayer: " + playfabID + " on transform: " + (gameObject == null));
        var player = new Quest_Player_Data();
        player.playfabID = playfabID;
        player.username = username;
        Debug.Log("Quest_Window addPlayer: " + playfabID + " OK!");
        Debug.Log("Quest_Window players == null: " + (players == null));
        // isNew stays true while the id is not found, so the player may be added; matching
        // is by id only.
        bool isNew = true;

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID) {
                isNew = false;
            }
        }

        if (isNew) {
            players.Add(player);
        }
    }
    /// <summary>
    /// Same as addPlayer, for the stunt race roster.
    /// </summary>
    public void addPlayer_StuntRace(string playfabID, string username)
    {
        Debug.LogError("Quest_Window addPlayer_StuntRace: " + playfabID + " on transform: " + (gameObject == null));
        var player = new Quest_Player_Data();
        player.playfabID = playfabID;
        player.username = username;
        Debug.LogError("Quest_Window addPlayer_StuntRace: " + playfabID + " OK!");
        Debug.LogError("Quest_Window players_StuntRace == null: " + (players_StuntRace == null));
        bool isNew = true;

        for (int i = 0; i < players_StuntRace.Count; i++)
        {
            if (players_StuntRace[i].playfabID == playfabID)
            {
                isNew = false;
            }
        }

        if (isNew)
        {
            players_StuntRace.Add(player);
        }
    }

    /// <summary>
    /// Removes a race player by id; the lists for the other modes are untouched.
    /// </summary>
    public void removePlayer(string playfabID)
    {
        Debug.Log("Quest_Window removePlayer: " + playfabID);
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                Debug.Log("Quest_Window removePlayer: " + playfabID + " OK!");
                players.Remove(players[i]);
            }
        }
    }
    //
    public void removePlayer_StuntRace(string playfabID)
    {
        Debug.LogError("Quest_Window removePlayer: " + playfabID);
        for (int i = 0; i < players_StuntRace.Count; i++)
        {
            if (players_StuntRace[i].playfabID == playfabID)
            {
                Debug.LogError("Quest_Window removePlayer: " + playfabID + " OK!");
                players_StuntRace.Remove(players_StuntRace[i]);
            }
        }
    }

    /// <summary>
    /// While the matching controller exists, the label shows its time after a fixed prefix; the
    /// value is appended as is, with no padding.
    /// </summary>
    void Update()
    {
        if (Quest_Race_controller.instance != null && id_curr == "Race_1")
        {
            timer.text = "00:00:" + Quest_Race_controller.instance.time;
        }

        if (Quest_StuntRace_Controller.instance != null && id_curr == "StuntRace_1") {           
            timer.text = "00:00:" + Quest_StuntRace_Controller.instance.time;
        }
    }

    //

    public void setup(string id, string toState, int place = 0, string titleDop_ = "", bool isFail = false, bool isAfterAD = false, bool isAfterAD_forFail = false)
    {
        // Rebuilds the dialog for id and toState, which is toSubscribe, toUnscribe or toReward.
        // The quest's money and exp are the base, with cargo and taxi overrides and race places
        // scaling them. Views drawn after an ad reuse the same texts with doubled or halved
        // numbers.
        Quest quest = Quest_Data.instance.getQuest(id);
        // The ad flags mark a re-entry from GetMoreReward, so the result is written to PlayerData
        // once per finished quest, not again after an ad.
        if (toState == "toReward" && !isAfterAD && !isAfterAD_forFail)
        {
            arrowDisable();

            if (isFail) {
                PlayerData.updateStat(0, 0, 0, 0, 0, 1,0,0,0,0,0,0,0); //запись о поражении
            }
            else {
                PlayerData.updateStat_Setup(id, place, titleDop_);
            }

            start_label.gameObject.SetActive(true);
        }

        id_curr = id;
        place_curr = place;
        titleDop = titleDop_;

        int rewardMoney = quest.money; //награда за квест
        int rewardExp = quest.exp;
        //
        if (id_curr.Substring(0, 4) == "Gruz" && toState == "toReward")
        {
            rewardMoney = Quest_Gruz_Controller.instance.reward;
        }
        if (id_curr.Substring(0, 4) == "Taxi" && toState == "toReward" && !isFail)
        {
            rewardMoney = Quest_Taxi_Controller.instance.local_Reward; //оплачен проезд, а не полная цена
        }
        if (id_curr.Substring(0, 4) == "Gruz" && toState == "toSubscribe")
        {
            rewardMoney = Quest_Gruz_Controller.instance.getMaxReward(); //при подписке на квест отображается максимальная награда
        }

        // Kept before doubling or halving: after the double ad GetMoreReward pays it once more,
        // after the fail ad half of it; e.g. a base of 100 pays 100 or 50 extra.
        reward_curr = rewardMoney;//даже если умножились то все равно нужна награда без удвоения для обратной смены денег если выбрали бонус с рекламы

        // Example with quest money 100 and exp 40: after the win ad the dialog shows +200 and +80
        // EXP, after the fail ad +50 and +20; integer division makes 45 show 22.
        if (isAfterAD)
        {//умножим
            rewardMoney *= 2;
            rewardExp *= 2;
        }

        if (isAfterAD_forFail)
        {//уменьшим
            rewardMoney /= 2;
            rewardExp /= 2;
        }

        // A fail shows zero reward unless it is the view after the fail ad, which keeps the halved
        // numbers.
        if (isFail && !isAfterAD_forFail) {
            rewardMoney = 0;
            rewardExp = 0;
        }

        title.text = quest.title + titleDop;
        desc.text = quest.desc;
        money.text = "+" + rewardMoney;
        exp.text = "+" + rewardExp + " EXP";

        // The timer is shown for ids starting with Race or Stun; cargo ids instead show a
        // countdown text built from quest.time and hide start_label.
        if (id.Substring(0, 4) == "Race" || id.Substring(0, 4) == "Stun")
        {
            timer.gameObject.SetActive(true);
        }
        else {
            timer.gameObject.SetActive(false);
        }

        if (id.Substring(0, 4) == "Gruz")
        {
            start_label.gameObject.SetActive(false);
            timer.gameObject.SetActive(true);
            timer.text = Localisation.instanceLocalisation.GetText("т_успейЗаСек") + " " + quest.time + " сек.";
        }


        //
        btn_AD.SetActive(false);
        // Both ad buttons start hidden, and only the toReward branch can show one of them.
        btn_AD_forFail.SetActive(false);

        // kind of quest menu
        switch (toState)
        {
            // A toState other than these three leaves the four buttons as they were.
            case "toSubscribe":
                {
                    //
                    btn_Subscribe.SetActive(true);
                    btn_Cancel.SetActive(true);
                    btn_Continue.SetActive(false);
                    btn_Unscribe.SetActive(false);
                    break;
                }
            case "toUnscribe":
                {
                    btn_Subscribe.SetActive(false);
                    btn_Cancel.SetActive(true);
                    btn_Continue.SetActive(false);
                    btn_Unscribe.SetActive(true);
                    break;
                }
            case "toReward":
                {
                    btn_Subscribe.SetActive(false);
                    btn_Cancel.SetActive(false);
                    btn_Continue.SetActive(true);
                    btn_Unscribe.SetActive(false);
                    // The reward view hides the timer even for races and cargo quests that showed
                    // it above.
                    timer.gameObject.SetActive(false);


                    // Each ad is offered once: the view after the win ad has isAfterAD set, and
                    // the view after the fail ad has isAfterAD_forFail set.
                    if (!isFail && !isAfterAD) {
                        btn_AD.SetActive(true);
                    }

                    if (isFail && !isAfterAD_forFail) {
                        btn_AD_forFail.SetActive(true);
                    }
                    //

                    if (place != 0) //Для гонки
                    {

                        // A race place replaces the title and recomputes both rewards, overriding
                        // the texts set above; this runs for fail and after-ad views too whenever
                        // a place is passed.
                        title.text = "" + place + " " + Localisation.instanceLocalisation.GetText("т_занялиМесто");                        

                        // The place's share of the quest's money is what complete pays
                        // (reward_curr); after the ad the share shows doubled, as exp does.
                        float moneytemp = quest.money;
                        // Places 2 to 6 take 70, 50, 40, 30 and 20 percent; place 1 and places
                        // above 6 keep the full amount. E.g. money 150 at place 2 gives 105, and
                        // 25 at place 4 gives 10.
                        if (place == 2)
                        {
                            moneytemp = quest.money * 0.7f;
                        }
                        if (place == 3)
                        {
                            moneytemp = quest.money * 0.5f;
                        }
                        if (place == 4)
                        {
                            moneytemp = quest.money * 0.4f;
                        }
                        if (place == 5)
                        {
                            moneytemp = quest.money * 0.3f;
                        }
                        if (place == 6)
                        {
                            moneytemp = quest.money * 0.2f;
                        }
                        // RoundToInt rounds a .5 result to the even integer, e.g. 45 at place 3 is
                        // 22.5 and becomes 22.
                        int money_ = Mathf.RoundToInt(moneytemp);
                        reward_curr = money_;
                        if (isAfterAD) money_ *= 2;
                        //
                        float exptemp = quest.exp;
                        if (place == 2)
                        {
                            exptemp = quest.exp * 0.7f;
                        }
                        if (place == 3)
                        {
                            exptemp = quest.exp * 0.5f;
                        }
                        if (place == 4)
                        {
                            exptemp = quest.exp * 0.4f;
                        }
                        if (place == 5)
                        {
                            exptemp = quest.exp * 0.3f;
                        }
                        if (place == 6)
                        {
                            exptemp = quest.exp * 0.2f;
                        }
                        int exp_ = Mathf.RoundToInt(exptemp);
                        if (isAfterAD) exp_ *= 2;
                        //
                        money.text = "+" + money_;
                        exp.text = "+" + exp_ + " EXP";
                    }
                    // The arrow is hidden on every reward view, including the one after an ad.
                    arrowDisable();
                    break;
                }
        }
    }
    //
    public void subscribe()
    {
        // The quest goes to Quest_Player.subscribe only when UI_Level exists and its isClick is
        // false; otherwise subscribePhone is used. The dialog then closes and analytics events
        // keyed by the id's first four characters are logged.
        UI_Phone_Message.instance.isTimer = false;
        if (UI_Level.instance)
        {
            if (!UI_Level.instance.isClick)
            {
                Quest_Player.instance.subscribe(id_curr);
            }
            else
            {
                Quest_Player.instance.subscribePhone(id_curr);
            }
        }
        else {
            Quest_Player.instance.subscribePhone(id_curr);
        }
        UI_Controller.instance.closeUI(false);
        //
        if (GoogleAnalyticsV3.instance) {
            GoogleAnalyticsV3.instance.LogEvent("game", "task", id_curr.Substring(0, 4), 1);
        }
        //
        if (Quest_Data.instance.fromPhone)
        {
            if (GoogleAnalyticsV3.instance) {
                GoogleAnalyticsV3.instance.LogEvent("game", "getTask", id_curr.Substring(0, 4) + "_phone", 1);
            }
        }
        else {
            if (GoogleAnalyticsV3.instance) {
                GoogleAnalyticsV3.instance.LogEvent("game", "getTask", id_curr.Substring(0, 4), 1);
            }
        }

        // Race and stunt race quests only show the quest button and return, so they get no arrow.
        if (id_curr.Substring(0, 4) == "Race" || id_curr.Substring(0, 4) == "Stun")
        {
            UI_Controller.instance.viewbtnQuest(false, id_curr);
            return;
        }

        // Any quest that is not cargo asks the cargo controller to hide its load view, so that
        // controller must be in the scene.
        if (id_curr.Substring(0, 4) != "Gruz") {
            Quest_Gruz_Controller.instance.viewKuzovBegin(false, "-");
        }

        
            // checkArrow must run first so arrowCar exists; the arrow is then shown 2 units above
            // its parent with no local rotation.
            checkArrow();
        arrowCar.SetActive(true);
        arrowCar.transform.localPosition = new Vector3(0, 2, 0);
        arrowCar.transform.localRotation = Quaternion.identity;

        // Without a target, ArrowCar keeps whatever target it was given before.
        if (target != null)
        {
            arrowCar.GetComponent<ArrowCar>().target = target;
        }

        //
    }

    /// <summary>
    /// Creates the arrow once, parented to Quest_Gruz_Controller's transform; later calls keep the
    /// existing object.
    /// </summary>
    public void checkArrow() {
        if (arrowCar == null) {
            arrowCar = Instantiate(arrowCar_Prefab, Quest_Gruz_Controller.instance.transform);
        }
    }
    //
    public void unscribe()
    {
        // Clearing isClick makes the next subscribe take the direct path. The quest is then
        // dropped in Quest_Player, the dialog closes and the arrow is hidden.
        if (UI_Level.instance)
        {
            UI_Level.instance.isClick = false;
        }
        Quest_Player.instance.unscribe();
        UI_Controller.instance.closeUI(false);
        //
        arrowDisable();
    }

    /// <summary>
    /// Hides the arrow if it exists and forgets the target, so subscribe hands ArrowCar a target
    /// only after a new one is assigned.
    /// </summary>
    public void arrowDisable()
    {
        if (arrowCar != null)
        {
            arrowCar.SetActive(false);
        }
        target = null;
    }


    /// <summary>
    /// Closes the dialog without subscribing; the quest button is hidden now and again half a
    /// second later through disableQuestBtn.
    /// </summary>
    public void cancel()
    {
        UI_Controller.instance.closeUI(false);
        UI_Controller.instance.btnQuest.SetActive(false);
        arrowDisable();
        Invoke("disableQuestBtn", 0.5f);
    }
    void disableQuestBtn()
    {
        UI_Controller.instance.btnQuest.SetActive(false);
    }
    //
    public void viewAD()
    {
        // Marks the win path before the ad; GetMoreReward reads isFail when the ad finishes.
        isFail = false;
        // The handler is taken off before it is added, so repeated taps or an ad that did not
        // finish leave one handler, and the bonus is paid once.
        ads.AdsFinished -= GetMoreReward;
        ads.AdsFinished += GetMoreReward;
        ads.ShowRewardedAd();
        if (GoogleAnalyticsV3.instance) {
            GoogleAnalyticsV3.instance.LogEvent("game", "task", "x2", 1);
        }
    }

    /// <summary>
    /// Same flow as viewAD, but it sets the fail path; isFail is set before the ad is shown.
    /// </summary>
    public void viewAD_forFail()
    {
        ads.AdsFinished -= GetMoreReward;
        ads.AdsFinished += GetMoreReward;
        isFail = true;
        ads.ShowRewardedAd();
        if (GoogleAnalyticsV3.instance)
        {
            GoogleAnalyticsV3.instance.LogEvent("game", "task", "x2", 1);
        }
    }

    void GetMoreReward()
    {
        // The extra money, in "SC", is the undoubled reward once more when doubling a win, as the
        // window then shows, and half of it for the fail bonus.
        AccountManager.instance.addVC(isFail ? reward_curr / 2 : reward_curr, "SC");
        // The handler unsubscribes itself, so a later ad started elsewhere pays nothing here.
        // setup then redraws the reward view with the matching ad flag, which also hides the ad
        // button just used.
        ads.AdsFinished -= GetMoreReward;
        if (!isFail)
        {
            setup(id_curr, "toReward", place_curr, titleDop, false, true);
        }
        else {
            setup(id_curr, "toReward", place_curr, titleDop, true, false, true);
        }
    }
    /// <summary>
    /// Starts a new football match state: a fresh roster, a 0-0 score, and state, half and timer
    /// back to 0; UI_FootBall is not redrawn here.
    /// </summary>
    public void resetFootball() {
        football_players = new List<Quest_Player_Data>();
        football_score = new int[2];
        football_state = 0;
        football_time = 0;
        football_timer = 0;
    }

    /// <summary>
    /// Starts a new derby state with a fresh roster and state and timer back to 0; UI_Derbi is not
    /// redrawn here.
    /// </summary>
    public void resetDerbi()
    {
        derbi_players = new List<Quest_Player_Data>();
        derbi_state = 0;
        derbi_timer = 0;
    }
}
