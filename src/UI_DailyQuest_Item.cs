/*
 * Draws one daily-quest cell from a DailyQuest and pays its reward when the claim button is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UI_DailyQuest_Item : MonoBehaviour
{
    public Text title;
    public Text count;
    public Text money;
    public Text unAvailableText;
    public GameObject available;
    public GameObject unAvailable;
    public GameObject btnGetReward;
    public DailyQuest quest;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setup(DailyQuest quest_)
    {
        quest = quest_;

        title.text = quest.title;
        count.text = "" + quest.count + "/" + quest.countMax;
        money.text = "" + quest.money;

        // State 0 shows the unavailable panel. States 1 and 2 show progress, and only state 2
        // shows the claim button.
        available.SetActive(quest.state != 0);
        unAvailable.SetActive(quest.state == 0);
        
        btnGetReward.SetActive(quest.state == 2);
    }

    /// <summary>
    /// Adds the money as "SC" currency, then sets the quest back to state 0 through the controller,
    /// which saves and redraws the cells.
    /// </summary>
    public void clickGetReward()
    {
        AccountManager.instance.addVC(quest.money, "SC");
        AccountManager_UI.instance.viewAlert(Localisation.instanceLocalisation.GetText("т_НаградаПолучена"));
        DailyQuestController.instance.getRewardQuest(quest);
    }
}
