/*
 * Shows the current daily quests in fixed cells. Once a second while isCanUpdateTimer is set, it
 * refreshes the countdown on the timer label and on each cell's unavailable text.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UI_DailyQuest : MonoBehaviour
{
    public static UI_DailyQuest instance;

    public UI_DailyQuest_Item[] items;
    public Text timer;

    public bool isCanUpdateTimer;
    public float timerForUpdate;

    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (isCanUpdateTimer) {
            if (timerForUpdate > 1f) {
                timerForUpdate = 0f;

                for (int i = 0; i < items.Length; i++) {
                    items[i].unAvailableText.text = Localisation.instanceLocalisation.GetText("т_будетДоступноЧерез") + DailyQuestController.instance.getTimeLeft();
                }

                timer.text = DailyQuestController.instance.getTimeLeft();
            } else {
                timerForUpdate += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Called by DailyQuestController after each save. items must have at least as many cells as
    /// there are current quests, and extra cells keep their old contents.
    /// </summary>
    public void updateItems()
    {
        Debug.Log("updateItems dailyQuests_Curr.Count: " + DailyQuestController.instance.dailyQuests_Curr.Count + " items.Length: " + items.Length);

        for (int i = 0; i < DailyQuestController.instance.dailyQuests_Curr.Count; i++) {
            items[i].setup(DailyQuestController.instance.dailyQuests_Curr[i]);
        }
    }
}
