/*
 * Keeps the four phrase slots the player has equipped and mirrors them to the slot views and to
 * the account. setSlotForChange picks a slot, and installSlot or deinstallSlot then change its
 * phrase id. Each change is followed by updateSlots, which redraws every slot and sends the id
 * list when isUpd is set. playPhrase plays a slot's phrase locally in the Garage scene and through
 * HornsAndPhrases_UI elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UI_SetupPhrase : MonoBehaviour {

    public static UI_SetupPhrase instance;
    public UI_Sound soundPlayer;
    public UI_SetupPhraseSlot[] slots = new UI_SetupPhraseSlot[4];
    public int slot_current;

    public string[] slotsIds;
    public UI_AvatarIcon avatar;

    public bool isUpd;

    // Use this for initialization
    void Start () {
        instance = this;
        // Four empty ids, so every slot starts empty; slots is indexed in step with this array.
        slotsIds = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Builds "&gt;id/id/0/id/&lt;" with "0" for empty slots (string.Empty). The server gets it only
    /// when isUpd was set, and the flag is cleared after one send.
    /// </summary>
    public void updateSlots ()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["phrases_current"] = ">";
        for (int i = 0; i < slots.Length; i++) {

            if (slotsIds[i] != string.Empty) {

                Horn h = SoundData.instance.getSound(slotsIds[i], SoundData.SoundType.Phrases);
                slots[i].setup(h.nameDisplay, h.state);
                // Example: phrases with ids h1 and h2 in slots 0 and 3 produce ">h1/0/0/h2/<".
                data["phrases_current"] += h.id + "/";
            }
            else {
                // State 0 makes the slot view show its add state.
                slots[i].setup(string.Empty, 0);
                data["phrases_current"] += "0" + "/";
            }
        }
        data["phrases_current"] += "<";

        if (isUpd) {
            isUpd = false;
            AccountManager.instance.updateData(data);
        }
    }

    public void playPhrase (int slot_)
    {
        // Outside the Garage the phrase is synced to other players and the UI closes; in the
        // Garage it is only previewed.
        if (SceneManager.GetActiveScene().name != "Garage") {
            HornsAndPhrases_UI.instance.sync("playPhrase", slotsIds[slot_]);
            UI_Controller.instance.closeUI(false);
        }
        else {
            soundPlayer.playSoundTest(slotsIds[slot_]);
        }
    }

    public void setSlotForChange (int slot_)
    {
        slot_current = slot_;
    }

    public void installSlot (string id, int slot_current_ = -1)
    {
        // -1 means the slot chosen earlier by setSlotForChange.
        if (slot_current_ == -1) {
            slot_current_ = slot_current;
        }

        // A different phrase that is being replaced has its state lowered from 3 to 2;
        // reinstalling the same id leaves the state alone.
        if (slotsIds[slot_current_] != string.Empty && slotsIds[slot_current_] != id ) {
            if (SoundData.instance.getSound(slotsIds[slot_current_], SoundData.SoundType.Phrases).state == 3) {
                SoundData.instance.getSound(slotsIds[slot_current_], SoundData.SoundType.Phrases).state = 2;
            }
        }

        slotsIds[slot_current_] = id;
        updateSlots();
    }

    public void deinstallSlot()
    {
        slotsIds[slot_current] = string.Empty;
        updateSlots();
    }

}
