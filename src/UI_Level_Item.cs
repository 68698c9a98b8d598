/*
 * A phone list button for one quest category: setup fills in its icon, title, target and quest id,
 * and click turns it into a started quest. click asks UI_Level to pick a target of this button's
 * category, the nearest one for most quests and a random one for Hard quests. That pick also sets
 * this button up again with the chosen target. If the target's start component accepts the
 * player's car, click opens the quest window, hides the phone and records this button in
 * UI_Level.curr, which toExit later uses to leave the quest.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Level_Item : MonoBehaviour {

    public Image img;
    public Text txt;
    public string id;
    public GameObject phone;

    public MapTarget mapTarget;
    public UI_Level par;
    public bool isCategory;
    public int category;

    public UI_Level_Item() {
    }

    void Start() {
    }

    void Update() {
    }

    /// <summary>
    /// Called by UI_Level both when the list is built and when a target is picked, so id, title and
    /// mapTarget describe the latest pick.
    /// </summary>
    public void setup(UI_Level par_, MapTarget mapTarget_, Sprite icon, string title, string id_, bool isCategory_, int category_) {
        par = par_;
        mapTarget = mapTarget_;
        img.sprite = icon;
        txt.text = title;
        id = id_;
        isCategory = isCategory_;
        category = category_;
    }

    public void click() {
        // Set before the start components below are asked to enter.
        Quest_Data.instance.fromPhone = true;

        Debug.LogError("id.Substring(0,4): " + id.Substring(0, 4));
        // The prefix is checked on the id from the previous setup. The call below then overwrites
        // id with the picked target's quest id, and that id is the one clickBtnOpenWindow
        // receives.
        if (id.Substring(0, 4) != "Hard") {
            mapTarget = UI_Level.instance.getTargetOfDist(category, this);
        }
        else {
            mapTarget = UI_Level.instance.getTargetOfRandom(category, this);
        }
        Debug.LogError("mapTarget: " + mapTarget.questID);

        bool isActive = false;
        // Each start component present is tried on its own. Gruz, Taxi and HardArea starts decide
        // through their toEnter, while Race and StuntRace only need the car's PhotonView to belong
        // to this client. Without a Quest_BG_Controller nothing starts.
        if (Quest_BG_Controller.instance) {
            GameObject carBG = Quest_BG_Controller.instance.gameObject;
            if (mapTarget.GetComponent<Quest_Gruz_Start>() && mapTarget.GetComponent<Quest_Gruz_Start>().toEnter(carBG, false)) {
                isActive = true;
            }
            if (mapTarget.GetComponent<Quest_Race_Start>() && carBG && carBG.GetComponent<PhotonView>() && carBG.GetComponent<PhotonView>().isMine) {
                isActive = true;
            }
            if (mapTarget.GetComponent<Quest_StuntRace_Start>() && carBG && carBG.GetComponent<PhotonView>() && carBG.GetComponent<PhotonView>().isMine) {
                isActive = true;
            }
            if (mapTarget.GetComponent<Quest_Taxi_Start>() && mapTarget.GetComponent<Quest_Taxi_Start>().toEnter(carBG)) {
                isActive = true;
            }
            if (mapTarget.GetComponent<Quest_HardArea_Start>() && mapTarget.GetComponent<Quest_HardArea_Start>().toEnter(carBG)) {
                isActive = true;
            }
        }

        if (isActive) {
            par.curr = this;
            UI_Controller.instance.clickBtnOpenWindow(id);
            if (UI_Level.instance) {
                UI_Level.instance.phone.SetActive(false);
                UI_Level.instance.isClick = true;
            }
        }
        // Runs whether or not a quest started, hiding the quest button.
        UI_Controller.instance.viewbtnQuest(false, string.Empty);
    }

    /// <summary>
    /// Force-exits whichever of the start components that click can start the target has.
    /// </summary>
    public void toExit() {
        // Does nothing without a Quest_BG_Controller instance; mapTarget must already be set, as
        // it is after click.
        if (Quest_BG_Controller.instance) {
            GameObject carBG = Quest_BG_Controller.instance.gameObject;
            if (mapTarget.GetComponent<Quest_Gruz_Start>()) {
                mapTarget.GetComponent<Quest_Gruz_Start>().toExitForce(carBG, false);
            }
            if (mapTarget.GetComponent<Quest_Race_Start>()) {
                mapTarget.GetComponent<Quest_Race_Start>().toExitForce(carBG, false);
            }
            if (mapTarget.GetComponent<Quest_Taxi_Start>()) {
                mapTarget.GetComponent<Quest_Taxi_Start>().toExitForce(carBG, false);
            }
            if (mapTarget.GetComponent<Quest_StuntRace_Start>()) {
                mapTarget.GetComponent<Quest_StuntRace_Start>().toExitForce(carBG, false);
            }
            if (mapTarget.GetComponent<Quest_HardArea_Start>()) {
                mapTarget.GetComponent<Quest_HardArea_Start>().toExitForce(carBG, false);
            }
        }
    }

}
