/*
 * Holds one hard-area course: its start trigger, track object, start marker and end point. Trigger
 * callbacks from the locally owned car set flags, and once the controller exists, Update acts on
 * them by handing this course to Quest_HardArea_Controller and toggling the quest button. Outside
 * the trigger, the start marker shows only while no main quest runs, and the track shows only
 * while this course's quest is the main one. Quest_HardArea_Waypoint calls complete() to end a run
 * as a success.
 */
using UnityEngine;
using UnityEngine.UI;

public class Quest_HardArea_Start : MonoBehaviour 
{
    public string idQuest;
    public GameObject track;
    public GameObject startPoint;
    public Transform endPoint;

    public bool isPlayerInTrigger;
    public bool isPlayerInTrigger_Btn;

    bool isCanTrigger = true;


    public Quest_HardArea_Start()
    {
    }


    private void Start()
    {
    }


    private void Update()
    {
        // Nothing happens until the local controller has claimed its static instance in its own
        // Update.
        if (Quest_HardArea_Controller.instance == null)
        {
            return;
        }

        if (isPlayerInTrigger)
        {
            // The button check runs once per entry, because the flag is cleared here. Each entry
            // also hands this course to the controller, so an area passed through or abandoned
            // before does not keep it.
            if (isPlayerInTrigger_Btn)
            {
                isPlayerInTrigger_Btn = false;
                Quest_HardArea_Controller.instance.endPoint = endPoint;
                Quest_HardArea_Controller.instance.startPoint = startPoint;
                Quest_HardArea_Controller.instance.hardArea = this;
                // The button is offered only while no main quest runs and is withdrawn if one
                // does; the activeSelf checks avoid re-sending a state already shown.
                if (UI_Controller.instance.btnQuest.activeSelf == false && Quest_Player.instance.quest_main == null)
                {
                    UI_Controller.instance.viewbtnQuest(true, idQuest);
                }
                if (UI_Controller.instance.btnQuest.activeSelf == true && Quest_Player.instance.quest_main != null)
                {
                    UI_Controller.instance.viewbtnQuest(false, idQuest);
                }
            }

            // Inside the trigger the track stays visible whatever quest is running.
            track.SetActive(true);
        }
        else
        {
            startPoint.SetActive(Quest_Player.instance.quest_main == null);
            track.SetActive(Quest_Player.instance.quest_main != null && Quest_Player.instance.quest_main.id == idQuest);
        }
    }


    private void OnTriggerEnter(Collider other)
    {
        this.toEnter(other.gameObject);
    }

    private void OnTriggerExit(Collider other)
    {
        // Only the local car leaving clears the state.
        this.toExit(other.gameObject);
    }


    public bool toEnter(GameObject player)
    {
        // Entry counts only when no UI click is pending, both singletons exist, no main quest runs
        // and the collider belongs to this client's PhotonView. The return value reports whether
        // the flags were set.
        if (UI_Level.instance.isClick == false && Quest_Player.instance && Quest_HardArea_Controller.instance && Quest_Player.instance.quest_main == null && 
            player && player.GetComponent<PhotonView>() && player.GetComponent<PhotonView>().isMine)
        {
            isPlayerInTrigger = true;
            isPlayerInTrigger_Btn = true;

            return true;
        }
        else
        {
            return false;
        }
    }


    public bool toExit(GameObject player, bool isCanCheck = false)
    {
        if (player.GetComponent<PhotonView>() && player.GetComponent<PhotonView>().isMine)
        {
            isPlayerInTrigger = false;
            isPlayerInTrigger_Btn = false;

            // With isCanCheck set and the quest window open, the flags are still cleared but the
            // UI and button stay, and false is returned.
            if (isCanCheck && Quest_Window.instance.gameObject.activeSelf)
            {
                return false;
            }

            UI_Controller.instance.closeUI(false);
            UI_Controller.instance.btnQuest.SetActive(false);
            
            return true;
        }
        else
        {
            return false;
        }
    }

    public void toExitForce(GameObject player, bool isCanCheck = false)
    {
        Debug.LogError("toExitForce");

        if (player.GetComponent<PhotonView>() && player.GetComponent<PhotonView>().isMine)
        {
            Debug.LogError("toExitForce OK");

            // Unlike toExit, this leaves isPlayerInTrigger_Btn unchanged and closes the UI without
            // the quest-window check.
            isCanTrigger = false;
            isPlayerInTrigger = false;

            UI_Controller.instance.closeUI(false);
            UI_Controller.instance.btnQuest.SetActive(false);
        }
    }


    public void complete()
    {
        Quest_HardArea_Controller.instance.endQuest(idQuest);
    }


}
