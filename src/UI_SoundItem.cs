/*
 * Fills one sound tile with the item's name and price. The price is yellow with a gold icon when
 * the currency VC is "GC", and green with a money icon otherwise. It then shows a state overlay:
 * horns use the stored state directly, while phrases apply the same current-slot rule as UI_Sound,
 * but only when the previous window was "Setup_Phrase".
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SoundItem : MonoBehaviour {
    [HideInInspector]
    public Horn info;

    public Text nameDisplay;
    public Text price;
    public GameObject iconGold;
    public GameObject iconMoney;
    public GameObject state_forBuy;
    public GameObject state_forInstall;
    public GameObject state_Installed;
    public Button btnPlay;

    public void init(Horn info_, SoundData.SoundType soundType = SoundData.SoundType.Horns) {
        info = info_;
        nameDisplay.text = info.nameDisplay;
        price.text = info.price.ToString();
        if (info.VC == "GC") {
            price.color = Color.yellow;
        } else {
            price.color = Color.green;
        }
        iconGold.SetActive(info.VC == "GC");
        iconMoney.SetActive(!(info.VC == "GC"));

        // The buy overlay depends only on state 1, for every sound type.
        state_forBuy.SetActive(info.state == 1);
        switch (soundType) {
            case SoundData.SoundType.Horns:
                state_forInstall.SetActive(info.state == 2);
                state_Installed.SetActive(info.state == 3);
                break;
            default:
                // Reads the second-to-last entry of windowsPath, so that list needs at least two
                // entries. Outside phrase setup, only the buy overlay can show.
                if (UI_Controller.instance.windowsPath[UI_Controller.instance.windowsPath.Count - 2] != "Setup_Phrase") {
                    state_forInstall.SetActive(false);
                    state_Installed.SetActive(false);
                } else {
                    int currentState = info.state;
                    // For example, state 2 with this id in the current slot becomes 3 and shows
                    // the installed overlay.
                    if (currentState > 1) {
                        if (UI_SetupPhrase.instance.slotsIds[UI_SetupPhrase.instance.slot_current] == info.id) {
                            currentState = 3;
                        } else {
                            currentState = 2;
                        }
                    }
                    state_forInstall.SetActive(currentState == 2);
                    state_Installed.SetActive(currentState == 3);
                }
                break;
        }
    }
}
