/*
 * Runs the incoming-call countdown and the quest offered by the call. Update counts timer_curr up
 * to timer_max, call sets the shared UI_Phone_Anim ringing and halts the countdown, and
 * setRandomQuest fills the call screen with a random caller and a quest from UI_Map. Accepting
 * moves the quest cargo to the quest target and then opens the quest window; cancelling resumes
 * the countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Phone_Message : MonoBehaviour
{

    public static UI_Phone_Message instance;

    public bool isTimer = true;
    public float timer_max, timer_curr;

    public Image avatar;
    public Text nameCaller, desc, money, exp;
    public string[] names = new string[] { "Имя_1", "Имя_2", "Имя_3", "Имя_4", "Имя_5" };
    public UI_Phone_Anim phoneAnim;
    Quest quest;
    public bool isWasStartFromPhone;
    MapTarget mapTarget;
    public Sprite[] avatars;

    //запустится после создания всех объектов
    void Start()
    {
        instance = this;

        // The first ring comes after 20 seconds; later countdowns use the 180 seconds set in
        // setTimer.
        timer_max = 20;
    }

    void Update()
    {
        if (isTimer)
        {
            if (timer_curr < timer_max)
            {
                timer_curr += Time.deltaTime;
            }
            else
            {
                // call stops the timer, so each countdown rings once.
                call();
            }
        }
    }

    public void call()
    {
        phoneAnim.isAnim = true;
        setTimer(false);
        isTimer = false;
    }

    public void call_stop()
    {
        Debug.LogError("call_stop");

        setTimer(false);

        phoneAnim.stop();
    }

    /// <summary>
    /// Does nothing unless isWasStartFromPhone is set; then it restarts the countdown at 0 of 180
    /// seconds and keeps it running only if isStart.
    /// </summary>
    public void setTimer(bool isStart)
    {
        if (!isWasStartFromPhone) return;

        timer_curr = 0;
        timer_max = 60 * 3;
        isTimer = isStart;
    }

    public void setRandomQuest()
    {
        nameCaller.text = "" + names[Mathf.RoundToInt(AccountManager.GetRandom(names.Length - 1))];
        avatar.sprite = avatars[Mathf.RoundToInt(AccountManager.GetRandom(avatars.Length - 1))];
        // The target is shared with UI_Level, and click_subscribe needs it, so this must run
        // before the player accepts.
        mapTarget = UI_Map.instance.getRandomQuest();
        UI_Level.instance.mapTarget = mapTarget;

        quest = Quest_Data.instance.getQuest(mapTarget.questID);
        money.text = "" + quest.money;
        exp.text = "" + quest.exp;
        desc.text = "" + quest.desc;
    }

    public void click_subscribe()
    {
        Quest_Gruz_Controller.instance.GetComponent<Rigidbody>().isKinematic = true;
        Quest_Gruz_Controller.instance.transform.position = mapTarget.transform.position;
        Quest_Gruz_Controller.instance.GetComponent<Rigidbody>().isKinematic = false;

        // subscribeContinue runs 0.1 s later through Invoke, after the cargo has been placed at
        // the target.
        Invoke("subscribeContinue", 0.1f);
    }

    public void click_cancel()
    {
        // The countdown resumes from timer_curr; when call has reset it through setTimer it starts
        // again from 0 toward 180 seconds.
        isTimer = true;
        phoneAnim.phoneGO.SetActive(false);
    }

    void subscribeContinue()
    {
        UI_Controller.instance.openWindow("Quest_Main");
        Quest_Window.instance.setup(quest.id, "toSubscribe");
        Quest_Window.instance.subscribe();
        UI_Controller.instance.closeUI(false);
        UI_Controller.instance.btnQuest.SetActive(false);
        phoneAnim.phoneGO.SetActive(false);
    }
}
