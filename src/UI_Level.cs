/*
 * Builds the phone's quest list from the map targets and picks the concrete target that a list
 * button starts. showQuests makes one button per quest category (icon type) found in UI_Map's
 * target list. When clicked, each button calls back into getTargetOfDist or getTargetOfRandom,
 * which pick a target of its category and set the button up again with it. The chosen target is
 * kept in mapTarget and the clicked button in curr, so toCancel can exit its quest. Start
 * publishes the component as the static instance that the buttons reach.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Level : MonoBehaviour {

    public static UI_Level instance;
    public RectTransform scroll;
    public GameObject prefabItem;
    public Transform itemParent;
    public List<GameObject> itemListGO;
    public List<UI_Level_Item> itemList;
    public List<string> questIDs;
    public GameObject phone;
    /// <summary>
    /// Set by UI_Level_Item.click only when a quest start succeeds; toCancel needs it to be
    /// non-null.
    /// </summary>
    public UI_Level_Item curr;
    public bool isClick;
    int currCategory;
    List<int> instCategory;
    bool isCategory = true;

    public MapTarget mapTarget;

    public UI_Level()
    {
    }

    void Start() {
        instance = this;
    }

    void Update() {
    }

    public void click() {
        showQuests(true);
    }

    private void OnDisable() {
    }

    public void showQuests(bool isCategory_, int currCategory_ = 0) {
        // Destroys the buttons of the previous call first, so repeated calls do not stack items
        // under itemParent.
        disableQuests();

        isCategory = isCategory_;
        currCategory = currCategory_;
        itemListGO = new List<GameObject>();
        itemList = new List<UI_Level_Item>();
        questIDs = new List<string>();
        instCategory = new List<int>();

        // Lets at most one long Gruz quest per call get its own button even when its icon type is
        // already listed.
        bool isGruz = false;

        for (int i = 0; i < UI_Map.instance.list_MapTarget.Count; i++) {
            if (UI_Map.instance.list_MapTarget[i] != null) {
                Quest quest = Quest_Data.instance.getQuest(UI_Map.instance.list_MapTarget[i].questID);
                // Targets whose quest Quest_Data does not know are skipped, and with isCategory
                // false no button is created at all.
                if (isCategory && quest != null) {
                    // Example: icon types 3, 3, 5 give two buttons, for the first 3 and for the 5;
                    // a later type-3 target whose questID starts with Gruz and is longer than 8
                    // characters still adds one more button.
                    if (!instCategory.Contains(UI_Map.instance.list_MapTarget[i].iconType) || (!isGruz && UI_Map.instance.list_MapTarget[i].questID.Substring(0, 4) == "Gruz" && UI_Map.instance.list_MapTarget[i].questID.Length > 8)) {
                        if (UI_Map.instance.list_MapTarget[i].questID.Substring(0, 4) == "Gruz" && UI_Map.instance.list_MapTarget[i].questID.Length > 8) {
                            isGruz = true;
                        }
                        instCategory.Add(UI_Map.instance.list_MapTarget[i].iconType);
                        questIDs.Add(quest.id);
                        GameObject item = Instantiate(prefabItem);
                        itemListGO.Add(item);
                        item.transform.SetParent(itemParent);
                        item.transform.localScale = Vector3.one;
                        UI_Level_Item levelItem = item.GetComponent<UI_Level_Item>();
                        levelItem.setup(this, UI_Map.instance.list_MapTarget[i], UI_Map.instance.list_MapTarget[i].icon.icon.sprite, quest.title, quest.id, isCategory, UI_Map.instance.list_MapTarget[i].iconType);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans every live target of the given icon type that has a known quest and keeps the one
    /// closest to the Quest_Gruz_Controller instance. btn is set up again on each closer find, so
    /// it ends up showing the nearest target.
    /// </summary>
    public MapTarget getTargetOfDist(int currCategory_, UI_Level_Item btn) {
        currCategory = currCategory_;

        Quest quest_ = null;
        // Only targets nearer than 100000 units can win; if none does, the field mapTarget keeps
        // its earlier value and that value is returned.
        float lastDist = 100000f;
        float dist = 0;

        for (int i = 0; i < UI_Map.instance.list_MapTarget.Count; i++) {
            if (UI_Map.instance.list_MapTarget[i] && UI_Map.instance.list_MapTarget[i].transform) {
                quest_ = Quest_Data.instance.getQuest(UI_Map.instance.list_MapTarget[i].questID);
                if (quest_ != null && currCategory == UI_Map.instance.list_MapTarget[i].iconType) {
                    dist = Vector3.Distance(Quest_Gruz_Controller.instance.transform.position, UI_Map.instance.list_MapTarget[i].transform.position);
                    if (dist < lastDist) {
                        lastDist = dist;
                        mapTarget = UI_Map.instance.list_MapTarget[i];
                        btn.setup(this, mapTarget, mapTarget.icon.icon.sprite, quest_.title, quest_.id, isCategory, mapTarget.iconType);

                    }
                }
            }
        }

        return mapTarget;
    }

    /// <summary>
    /// Collects matching targets with the same filter as getTargetOfDist, then picks one by index
    /// from AccountManager.GetRandom(list.Count).
    /// </summary>
    public MapTarget getTargetOfRandom(int currCategory_, UI_Level_Item btn) {
        currCategory = currCategory_;

        Quest quest_ = null;

        List<MapTarget> list = new List<MapTarget>();

        for (int i = 0; i < UI_Map.instance.list_MapTarget.Count; i++) {
            if (UI_Map.instance.list_MapTarget[i] && UI_Map.instance.list_MapTarget[i].transform) {
                quest_ = Quest_Data.instance.getQuest(UI_Map.instance.list_MapTarget[i].questID);
                if (quest_ != null && currCategory == UI_Map.instance.list_MapTarget[i].iconType) {
                    list.Add(UI_Map.instance.list_MapTarget[i]);
                }
            }
        }

        int numRand = Mathf.RoundToInt(AccountManager.GetRandom(list.Count));
        // Rounding can reach list.Count. Example: three targets and a draw of 2.7 round to 3,
        // which is clamped to index 2. At least one target must match for list[numRand] to exist.
        if (numRand > list.Count - 1) numRand = list.Count - 1;

        mapTarget = list[numRand];
        quest_ = Quest_Data.instance.getQuest(mapTarget.questID);
        // btn is optional here; without it the target is still picked and returned.
        if (btn) {
            btn.setup(this, mapTarget, mapTarget.icon.icon.sprite, quest_.title, quest_.id, isCategory, mapTarget.iconType);
        }
        return mapTarget;
    }


    /// <summary>
    /// Exits the quest started by the last button that succeeded in click.
    /// </summary>
    public void toCancel() {
        curr.toExit();
    }

    /// <summary>
    /// Destroys the instantiated button objects and resets both lists to empty.
    /// </summary>
    void disableQuests() {
        for (int i = 0; i < itemListGO.Count; i++) {
            Destroy(itemListGO[i]);
        }
        for (int i = 0; i < itemList.Count; i++) {
            Destroy(itemList[i]);
        }
        itemListGO = new List<GameObject>();
        itemList = new List<UI_Level_Item>();
    }


}
