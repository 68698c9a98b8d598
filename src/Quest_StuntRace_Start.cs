/*
 * Marks the zone where players join the stunt race and shows or hides the quest button. Entering
 * sets a flag that Update consumes once. It shows the button only while the race is waiting and
 * hides it once a race runs. Leaving closes the UI, and toExitForce makes the next exit a no-op.
 */
using System.Collections.Generic;
using UnityEngine;

public class Quest_StuntRace_Start : MonoBehaviour
{
    public static Quest_StuntRace_Start instance;
    public string idQuest;
    public bool isPlayerInTrigger;
    public List<Quest_StuntRace_Track> tracks = new List<Quest_StuntRace_Track>();
    private bool isCanTrigger = true;

    // Use this for initialization
    void Start()
    {
        // The controller reads this instance to get the tracks and quest ID.
        instance = this;
    }

    public void disableAllTracks()
    {
        for (int i = 0; i < tracks.Count; i++)
        {
            tracks[i].gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Quest_StuntRace_Controller.instance == null)
            return;

        if (isPlayerInTrigger)
        {
            // The flag is cleared at once, so each entry updates the button only once.
            isPlayerInTrigger = false;

            if (!UI_Controller.instance.btnQuest.activeSelf && Quest_StuntRace_Controller.instance.state == Quest_StuntRace_Controller.StuntRaceState.none)
            {
                UI_Controller.instance.viewbtnQuest(true, idQuest);
            }

            if (UI_Controller.instance.btnQuest.activeSelf && Quest_StuntRace_Controller.instance.state != Quest_StuntRace_Controller.StuntRaceState.none)
            {
                UI_Controller.instance.viewbtnQuest(false, idQuest);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (isCanTrigger)
            isPlayerInTrigger = toEnter(other.gameObject);
    }

    void OnTriggerExit(Collider other)
    {
        // While the main quest is one whose ID does not start with "Stunt", leaving the zone does
        // nothing.
        if (Quest_Player.instance.quest_main != null && Quest_Player.instance.quest_main.id.Substring(0, 5) != "Stunt")
            return;

        if (isCanTrigger)
            toExit(other.gameObject, true);
        else
            isCanTrigger = true;
    }

    public bool toEnter(GameObject player)
    {
        // Entry counts only for the local player's object, with no main quest, no UI_Level click
        // pending and the other race controller idle.
        if (!UI_Level.instance.isClick && Quest_Player.instance && Quest_Race_controller.instance && Quest_Player.instance.quest_main == null && player && player.GetComponent<PhotonView>() && player.GetComponent<PhotonView>().isMine && Quest_Race_controller.instance.state == Quest_Race_controller.RaceState.none)
        {
            isPlayerInTrigger = true;
            return true;
        }

        return false;
    }

    public bool toExit(GameObject player, bool isCanCheck = false)
    {
        if (player.GetComponent<PhotonView>() && player.GetComponent<PhotonView>().isMine)
        {
            isPlayerInTrigger = false;

            if (isCanCheck)
                if (Quest_Window.instance.gameObject.activeSelf)
                    return false;

            UI_Controller.instance.closeUI(false);
            UI_Controller.instance.viewbtnQuest(false, idQuest);
            return true;
        }

        return false;
    }

    public void toExitForce(GameObject player, bool isCanCheck = false)
    {
        Debug.LogError("toExitForce");

        if (player.GetComponent<PhotonView>() && player.GetComponent<PhotonView>().isMine)
        {
            Debug.LogError("toExitForce OK");

            // Clearing isCanTrigger ignores entries and swallows the next exit, which re-arms it.
            isCanTrigger = false;
            isPlayerInTrigger = false;
            UI_Controller.instance.closeUI(false);
            UI_Controller.instance.viewbtnQuest(false, idQuest);
        }
    }
}
