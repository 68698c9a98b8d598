/*
 * Runs the hard-area driving quest on the locally owned car. startQuest teleports the car onto the
 * course, shows the course and points the guidance arrow at its end. endQuest hides the course,
 * opens the result window, and either pays the reward or drops the quest. Quest_HardArea_Start
 * fills in startPoint, endPoint and hardArea when the player enters its trigger, and endQuest
 * clears them, so each run needs a fresh entry first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Quest_HardArea_Controller : Photon.MonoBehaviour 
{
    public static Quest_HardArea_Controller instance;
    public Transform endPoint;
    public GameObject startPoint;
    public Quest_HardArea_Start hardArea;
    private string sceneName;

    public Quest local_Quest;
    public int reward;


    public Quest_HardArea_Controller()
    {
    }


	private void Start()
    {
        // The scene name is cached once and checked by Update on every frame.
        sceneName = SceneManager.GetActiveScene().name;

        if (sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial)
        {
            return;
        }
    }


    private void Update()
    {
        if (sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial)
        {
            return;
        }

        // Init
        if (instance == null && PhotonNetwork.connected && photonView && photonView.isMine)
        {
            instance = this;
        }
    }


    public void startQuest(string idQuest)
    {
        Debug.Log("HardArea startQuest " + idQuest);

        local_Quest = Quest_Data.instance.getQuest(idQuest);
        // The reward is fixed at start from the quest's money.
        reward = local_Quest.money;

        // включить стрелку
        Quest_Window.instance.target = endPoint;
        Quest_Window.instance.checkArrow();
        Quest_Window.instance.arrowCar.GetComponent<ArrowCar>().target = Quest_Window.instance.target;
        Quest_Window.instance.arrowCar.SetActive(true);

        UI_Controller.instance.btnQuest.SetActive(false);

        // Телепорт
        this.GetComponent<Rigidbody>().isKinematic = true;
        this.transform.position = startPoint.transform.position;
        this.transform.rotation = startPoint.transform.rotation;
        this.GetComponent<Rigidbody>().isKinematic = false;


        startPoint.SetActive(false);
        hardArea.track.SetActive(true);
    }


    public void endQuest(string idQuest, bool isFailed = false)
    {
        // Выключить трек
        hardArea.track.SetActive(false);

        // These references must be set again by a Quest_HardArea_Start entry before the next
        // startQuest or endQuest.
        startPoint = null;
        hardArea = null;
        endPoint = null;

        // выключить компас и стрелку
        Quest_Window.instance.arrowDisable();

        Debug.Log("HardArea endQuest " + idQuest + " " + isFailed);

        if (isFailed)
        {
            UI_Controller.instance.openWindow("Quest_Main");
            Quest_Window.instance.setup(local_Quest.id, "toReward", 0, " - " + SmartLocalization.Localisation.instanceLocalisation.GetText("т_заделОграждение"), true);
            // A failed run ends the quest without payment and brings the start points back.
            Quest_Player.instance.quest_main = null;
            Quest_Player.instance.viewStartPoints(true);
        }
        else
        {
            UI_Controller.instance.openWindow("Quest_Main");
            Quest_Window.instance.setup(local_Quest.id, "toReward", 0, " - " + SmartLocalization.Localisation.instanceLocalisation.GetText("т_выполнено"));
            // complete pays a non-zero reward directly, so the window drawn just above stays as it
            // is.
            Quest_Player.instance.complete(true, reward, 0);
        }

        local_Quest = null;

        if (GoogleAnalyticsV3.instance)
        {
            GoogleAnalyticsV3.instance.LogEvent("game", "task", "Hard_end", 1);
        }
    }


}
