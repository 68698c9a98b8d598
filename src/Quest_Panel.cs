/*
 * Shows a quest popup in one of three layouts: type_1 for a quest start, type_2 for a result with
 * place and money, and type_3 for a short end text. Start registers the static instance and parks
 * the panel 10000 units below its origin. setup fills the texts for a panel code from 1 to 7 and
 * moves the panel to the origin so it becomes visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class Quest_Panel : MonoBehaviour 
{
    public static Quest_Panel instance;
    public UnityEngine.UI.Text title;
    public UnityEngine.UI.Text desc;
    public UnityEngine.UI.Text money;
    public UnityEngine.UI.Text place;
    public UnityEngine.UI.Text endText;
    public UnityEngine.UI.Image icon;

    public GameObject type_1;
    public GameObject type_2;
    public GameObject type_3;

    int typePanel;
    Vector3 posVis;
    Vector3 posUnVis = new Vector3(0, -10000, 0);
    float timer_wait;
    bool isWait;


    public Quest_Panel()
    {
    }

    
    void Start()
    {
        instance = this;

        posVis = Vector3.zero;
        this.GetComponent<RectTransform>().localPosition = posUnVis;
    }


    private void Update()
    {
        if (isWait)
        {
        }
    }


    public void setup(string idQuest, int typePanel_, int place_ = 0)
    {
        typePanel = typePanel_;
        Quest q = Quest_Data.instance.getQuest(idQuest);

        // Codes 2, 5 and 6 all use the result layout but take money from different places: the
        // quest's money, the taxi controller's current reward, or the cargo controller's quest
        // money. Only code 2 records the place in player stats.
        switch (typePanel)
        {
            case 1:
                // начало
                type_1.SetActive(true);
                type_2.SetActive(false);
                type_3.SetActive(false);
                this.title.text = q.title;
                this.desc.text = q.desc;
                // For a typeCheck 6 quest, the player who is not the hunter gets fixed description
                // text instead of the quest's own.
                if (q.typeCheck == 6 && Quest_BG_Player.instance.isHunter == false)
                { 
                    desc.text = "Вы - зверь! Соберите все чекпоинты";
                }
                break;

            case 2:
                // конец
                type_1.SetActive(false);
                type_2.SetActive(true);
                type_3.SetActive(false);
                this.title.text = q.title;
                // With the default place_ of 0 this shows "0".
                this.place.text = string.Empty + place_;
                this.money.text = string.Empty + q.money;
                PlayerData.updateStat_Setup(idQuest, place_, string.Empty);
                break;

            case 3:
                // race - завершена гонка
                type_1.SetActive(false);
                type_2.SetActive(false);
                type_3.SetActive(true);
                this.title.text = q.title;
                endText.text = "ЗАВЕРШЕНО";
                break;

            case 4:
                // race - время вышло
                type_1.SetActive(false);
                type_2.SetActive(false);
                type_3.SetActive(true);
                this.title.text = q.title;
                endText.text = "ВРЕМЯ ВЫШЛО";
                break;

            case 5:
                // конец
                type_1.SetActive(false);
                type_2.SetActive(true);
                type_3.SetActive(false);
                this.place.text = string.Empty;
                this.title.text = q.title + " - ЗАВЕРШЕНО!";
                this.money.text = string.Empty + Quest_Taxi_Controller.instance.local_Reward;
                break;

            case 6:
                // конец
                type_1.SetActive(false);
                type_2.SetActive(true);
                type_3.SetActive(false);
                this.place.text = string.Empty;
                this.title.text = q.title + " - ЗАВЕРШЕНО!";
                this.money.text = string.Empty + Quest_Gruz_Controller.instance.local_Quest.money;
                break;

            case 7:
                // груз потерян
                type_1.SetActive(false);
                type_2.SetActive(false);
                type_3.SetActive(true);
                this.title.text = q.title;
                endText.text = "ГРУЗ ПОТЕРЯН!";
                break;
        }

        // A code outside 1 to 7 changes no text or layout but still reveals the panel with
        // whatever it last showed.
        this.transform.position = posVis;
        // localPosition is set last, so the panel ends at its parent's origin whatever world
        // position was just set.
        this.GetComponent<RectTransform>().localPosition = posVis;
        Debug.LogError("НАЧАЛИ");
    }


    private void wait(float t)
    {
        isWait = true;
        timer_wait = t;
    }


}
