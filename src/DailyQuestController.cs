/*
 * Runs a rotating set of five daily quests drawn from a fixed pool of nine, restoring or
 * regenerating that set and persisting it through AccountManager. The pool is built once in init,
 * and its list order fixes each quest's id, which is also its index in dailyQuests_All. setup
 * restores the saved set and its start time, or regenerates if more than 24 hours have passed.
 * resetQuest draws a fresh set, restarts the window at DailyRewards.instance.now and saves.
 * Gameplay advances progress through modifyDailyQuestFromGame, while Update watches the remaining
 * time. The current list holds the same objects as the pool, so a state change made through either
 * list shows in both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using NiobiumStudios;

/// <summary>
/// One quest entry: id is its index in the pool, count is progress toward countMax, and money is
/// the reward paid when it is claimed.
/// </summary>
public class DailyQuest
{
    public int id;

    public string title;
    public DailyQuestType typeQuest;
    public int count;
    public int countMax;
    public int money;

    public int state; // {0 - недоступный, 1 - доступный, 2 - выполнен}
}

public class DailyQuestController : MonoBehaviour
{
    public static DailyQuestController instance;

    public List<DailyQuest> dailyQuests_All = new List<DailyQuest>();
    public List<DailyQuest> dailyQuests_Curr = new List<DailyQuest>();

    public DateTime timer_Start;
    public DateTime timer_End;
    public TimeSpan timeSpan_Left;
    /// <summary>
    /// Whole seconds elapsed since timer_Start, rounded from the clock difference.
    /// </summary>
    public int timer; // Сколько прошло времени с момента старта событием
    private int timeForAdd = 24 * 1 * 60 * 60; // 24 часов в секундах

    public bool isCanUpdateTimer;
    public float timerForUpdate;

    private int addID;

    // Use this for initialization
    void Start()
    {
        timeForAdd = 24 * 1 * 60 * 60;

        DontDestroyOnLoad(this);
        instance = this;

        init();
    }

    // Update is called once per frame
    void Update()
    {
        // Once more than one second has accumulated, recomputes the time left and the elapsed
        // seconds, and when the window has run out, resets the whole set and saves it.
        if (isCanUpdateTimer) {
            if (timerForUpdate > 1f) {
                timerForUpdate = 0f;

                timeSpan_Left = timer_End.Subtract(DailyRewards.instance.now);
                timer = Mathf.RoundToInt((float)DailyRewards.instance.now.Subtract(timer_Start).TotalSeconds);

                if (timeSpan_Left.TotalSeconds <= 0) {
                    resetQuest(true, true);
                }
            } else {
                timerForUpdate += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// True as soon as any current quest is in state 1 or 2; false for an empty list or when every
    /// quest has state 0.
    /// </summary>
    public bool isQuestAvailable()
    {
        for (int i = 0; i < dailyQuests_Curr.Count; i++) {
            if(dailyQuests_Curr[i].state > 0) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses only the hours, minutes and seconds parts, without zero padding, so 5 h 3 min 9 s shows
    /// as "5:3:9".
    /// </summary>
    public string getTimeLeft()
    {
        return "" + timeSpan_Left.Hours + ":" + timeSpan_Left.Minutes + ":" + timeSpan_Left.Seconds;
    }

    private void init()
    {
        // Random.Range with int arguments excludes the upper bound, so countMax is 3 to 6. The
        // call order fixes ids 0 to 8, which saved data refers to by index.
        addDailyQuest(Localisation.instanceLocalisation.GetText("т_проехатьНаМашине"), DailyQuestType.Distance, UnityEngine.Random.Range(3, 7), 500);
        addDailyQuest(Localisation.instanceLocalisation.GetText("т_перевезтиГруз"), DailyQuestType.DistanceGruz, UnityEngine.Random.Range(3, 7), 1000);
        addDailyQuest(Localisation.instanceLocalisation.GetText("т_заправитьИгроков"), DailyQuestType.FuelPlayer, UnityEngine.Random.Range(3, 7), 700);
        addDailyQuest(Localisation.instanceLocalisation.GetText("т_починитьИгроков"), DailyQuestType.RepairPlayer, UnityEngine.Random.Range(3, 7), 1200);

        addDailyQuest(Localisation.instanceLocalisation.GetText("т_завершитьОсновноеЗадание"), DailyQuestType.QuestMain, UnityEngine.Random.Range(3, 7), 1000);
        addDailyQuest(Localisation.instanceLocalisation.GetText("т_победитьВФоновых"), DailyQuestType.QuestBG, UnityEngine.Random.Range(3, 7), 1000);
        addDailyQuest(Localisation.instanceLocalisation.GetText("т_перевестиВТакси"), DailyQuestType.QuestTaxiPeople, UnityEngine.Random.Range(3, 7), 1100);
        addDailyQuest(Localisation.instanceLocalisation.GetText("т_победитьВГонке"), DailyQuestType.QuestRace, UnityEngine.Random.Range(3, 7), 1000);
        addDailyQuest(Localisation.instanceLocalisation.GetText("т_найтиГруз"), DailyQuestType.QuestGruz, UnityEngine.Random.Range(3, 7), 1000);
    }

    /// <summary>
    /// The array must hold 21 numeric strings. Indexes 0 to 5 are the start year, month, day, hour,
    /// minute and second. They are followed by five triples of id, state and count at 6, 9, 12, 15
    /// and 18, the same order updateData writes.
    /// </summary>
    public void setup(string[] str)
    {
        Debug.Log("УСТАНАВЛИВАЕМ ЕЖЕДНЕВНЫЕ ЗАДАНИЯ: " + str.ToStringFull());

        timer_Start = new DateTime(int.Parse(str[0]), int.Parse(str[1]), int.Parse(str[2]), int.Parse(str[3]), int.Parse(str[4]), int.Parse(str[5]));
        // Rebuilt from its parts and then shifted by 24 hours, so the end is exactly one window
        // after the start.
        timer_End = new DateTime(timer_Start.Year, timer_Start.Month, timer_Start.Day, timer_Start.Hour, timer_Start.Minute, timer_Start.Second);
        timer_End = timer_End.AddSeconds(timeForAdd);

        Debug.Log("timer_Start: "+ timer_Start.ToLongDateString() + " and " + timer_Start.ToLongTimeString());
        Debug.Log("timer_End: " + timer_End.ToLongDateString() + " and " + timer_End.ToLongTimeString());
        timer = Mathf.RoundToInt((float)DailyRewards.instance.now.Subtract(timer_Start).TotalSeconds);
        isCanUpdateTimer = true;

        // A saved set older than the 24-hour window is dropped and a new one is drawn and saved
        // instead.
        if (timer > timeForAdd) {
            resetQuest(true, true);
            return;
        }

        dailyQuests_Curr = new List<DailyQuest>();
        // Adds the pool objects themselves, so the modifyDailyQuest calls below write state and
        // count into the pool too.
        dailyQuests_Curr.Add(dailyQuests_All[int.Parse(str[6])]);
        dailyQuests_Curr.Add(dailyQuests_All[int.Parse(str[9])]);
        dailyQuests_Curr.Add(dailyQuests_All[int.Parse(str[12])]);
        dailyQuests_Curr.Add(dailyQuests_All[int.Parse(str[15])]);
        dailyQuests_Curr.Add(dailyQuests_All[int.Parse(str[18])]);

        modifyDailyQuest(int.Parse(str[6]), int.Parse(str[7]), int.Parse(str[8]));
        modifyDailyQuest(int.Parse(str[9]), int.Parse(str[10]), int.Parse(str[11]));
        modifyDailyQuest(int.Parse(str[12]), int.Parse(str[13]), int.Parse(str[14]));
        modifyDailyQuest(int.Parse(str[15]), int.Parse(str[16]), int.Parse(str[17]));
        modifyDailyQuest(int.Parse(str[18]), int.Parse(str[19]), int.Parse(str[20]));
    }

    /// <summary>
    /// Sets state and count on every current quest with this id. It saves and refreshes the UI only
    /// when isCanUpdate is true.
    /// </summary>
    public void modifyDailyQuest(int id, int state, int count, bool isCanUpdate = false)
    {
        for (int i = 0; i < dailyQuests_Curr.Count; i++) {
            if(dailyQuests_Curr[i].id == id) {
                dailyQuests_Curr[i].state = state;
                dailyQuests_Curr[i].count = count;
            }
        }

        if (isCanUpdate) {
            updateData();
        }
    }

    /// <summary>
    /// Only quests of type t that are in state 1 advance. If count 4 of 5 gets 3 more, it is
    /// clamped to 5 and the quest turns to state 2. Nothing is saved here.
    /// </summary>
    public void modifyDailyQuestFromGame(DailyQuestType t, int count = 1)
    {
        for (int i = 0; i < dailyQuests_Curr.Count; i++) {
            if(dailyQuests_Curr[i].typeQuest == t && dailyQuests_Curr[i].state == 1) {
                dailyQuests_Curr[i].count += count;
                if(dailyQuests_Curr[i].count >= dailyQuests_Curr[i].countMax) {
                    dailyQuests_Curr[i].count = dailyQuests_Curr[i].countMax;
                    dailyQuests_Curr[i].state = 2;
                }
            }
        }
    }

    private void addDailyQuest(string title, DailyQuestType typeQuest, int countMax, int money)
    {
        DailyQuest item = new DailyQuest();

        // The id equals the quest's future index in dailyQuests_All.
        item.id = dailyQuests_All.Count;

        item.title = title;
        item.typeQuest = typeQuest;
        item.count = 0;
        item.countMax = countMax;
        item.money = money;

        dailyQuests_All.Add(item);
    }

    /// <summary>
    /// Adds one random free quest per call and then calls itself again until five are current. When
    /// five are current, it restarts the window at the current time and saves if isCanUpdate is
    /// set. With isReset, the current list is emptied and every pool quest goes back to count 0 and
    /// state 0 first.
    /// </summary>
    public void resetQuest(bool isCanUpdate = true, bool isReset = false)
    {
        if (isReset) {
            Debug.Log("ДЕЛАЕМ РЕСТАРТ ЕЖЕДНЕВНЫХ ЗАДАНИЙ");
            dailyQuests_Curr = new List<DailyQuest>();

            for (int i = 0; i < dailyQuests_All.Count; i++) {
                dailyQuests_All[i].count = 0;
                dailyQuests_All[i].state = 0;
            }
        }

        // Biased draw over 0 to Count+1, which is 0 to 10 for nine quests. isAddIDFree wraps
        // values past the last index to 0.
        addID = getRandom(dailyQuests_All.Count + 2);

        bool isFree = false;
        // Steps addID forward past ids already in the current list. It ends because five slots can
        // never take all nine ids.
        do {
            isFree = isAddIDFree();
        } while (isFree == false);

        if (dailyQuests_Curr.Count < 5) {
            dailyQuests_All[addID].state = 1;
            dailyQuests_Curr.Add(dailyQuests_All[addID]);
            resetQuest(isCanUpdate, false);
        } else {
            // Truncates the new end time to whole seconds and sets it 24 hours after now, then
            // zeroes the elapsed counter.
            timer_Start = DailyRewards.instance.now;
            timer_End = new DateTime(DailyRewards.instance.now.Year, DailyRewards.instance.now.Month, DailyRewards.instance.now.Day, DailyRewards.instance.now.Hour, DailyRewards.instance.now.Minute, DailyRewards.instance.now.Second);
            timer_End = timer_End.AddSeconds(timeForAdd);

            Debug.Log("timer_Start: " + timer_Start.ToLongDateString() + " and " + timer_Start.ToLongTimeString());
            Debug.Log("timer_End: " + timer_End.ToLongDateString() + " and " + timer_End.ToLongTimeString());
            timer = 0;

            if (isCanUpdate) {
                updateData();
            }
        }
    }

    /// <summary>
    /// Marks the matching current quest as done and saves.
    /// </summary>
    public void endQuest(DailyQuest quest)
    {
        for (int i = 0; i < dailyQuests_Curr.Count; i++) {
            if(dailyQuests_Curr[i].id == quest.id) {
                dailyQuests_Curr[i].state = 2;
            }
        }

        updateData();
    }

    /// <summary>
    /// State 0 hides the quest as unavailable until the next reset, so its reward cannot be claimed
    /// twice.
    /// </summary>
    public void getRewardQuest(DailyQuest quest)
    {
        for (int i = 0; i < dailyQuests_Curr.Count; i++) {
            if (dailyQuests_Curr[i].id == quest.id) {
                dailyQuests_Curr[i].state = 0;
            }
        }

        updateData();
    }

    private void updateData(bool isResetTimer = false)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        // Stored value is ">" plus the start time as six "/"-separated numbers, then the
        // id/state/count triples, then "<".
        data.Add("DailyQuest", ">" + timer_Start.Year + "/" + timer_Start.Month + "/" + timer_Start.Day + "/" + timer_Start.Hour + "/" + timer_Start.Minute + "/" + timer_Start.Second + "/" + getIdAndStatesForDB() + "<");
        // Pushes the data to the account first, then redraws the quest cells.
        AccountManager.instance.updateData(data);
        UI_DailyQuest.instance.updateItems();
    }

    /// <summary>
    /// Each current quest adds "id/state/count/", so id 3 in state 1 with count 2 adds "3/1/2/".
    /// </summary>
    public string getIdAndStatesForDB()
    {
        string state = string.Empty;

        for (int i = 0; i < dailyQuests_Curr.Count; i++) {
            state += string.Empty + dailyQuests_Curr[i].id + "/" + dailyQuests_Curr[i].state + "/" + dailyQuests_Curr[i].count + "/";
        }

        return state;
    }

    private bool isAddIDFree()
    {
        // Wraps an index past the end of the pool back to 0 before testing it.
        if (addID > dailyQuests_All.Count - 1) {
            addID = 0;
        }

        for (int i = 0; i < dailyQuests_Curr.Count; i++) {
            if (dailyQuests_Curr[i].id == addID) {
                // On a clash, moves to the next id and reports not free, so the caller's loop
                // tests again.
                addID++;
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Matches by title and returns the position in the current list, or -1 if no quest matches.
    /// </summary>
    private int getQuestID(DailyQuest quest)
    {
        for (int i = 0; i < dailyQuests_Curr.Count; i++) {
            if(dailyQuests_Curr[i].title == quest.title) {
                return i;
            }
        }

        return -1;
    }

    private int[] getIDsCurr()
    {
        // Always five slots, so any slot past the current count stays 0.
        int[] ids = new int[5];
        for (int i = 0; i < dailyQuests_Curr.Count; i++) {
            ids[i] = dailyQuests_Curr[i].id;
        }

        return ids;
    }

    private int getRandom(int range)
    {
        // 1 − √u makes low values likelier. With u = 0.25 and range 11, (1 − 0.5) × 11 = 5.5
        // truncates to 5.
        return (int)((1 - Mathf.Sqrt(UnityEngine.Random.value)) * range);
    }
}
