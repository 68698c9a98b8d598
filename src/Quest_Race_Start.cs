/*
 * Marks the place where a race is joined. It shows its start mesh and hides every track while the
 * race controller is idle, and hides the mesh once a race runs or the player holds any main quest.
 * Entering its trigger with the locally owned car, while the race is idle and no quest is held,
 * sets isPlayerInTrigger. The next Update clears that flag and shows the quest button for idQuest.
 * Leaving the trigger, or calling toExitForce, closes the UI and hides the button.
 */
using UnityEngine;
using System.Collections.Generic;

public class Quest_Race_Start : MonoBehaviour {

	public static Quest_Race_Start instance;
	public string idQuest;

	public MeshRenderer myMesh;

	public bool isPlayerInTrigger = false;
	public List<Quest_Race_track> tracks = new List<Quest_Race_track>();

	private bool isCanTrigger = true;

	void Start () {
		instance = this;
	}
	
	void Update () {

		if(Quest_Race_controller.instance == null){
			return;
		}
		//while player stays ina  trigger c state = 0
		// показать область старта гонки
		if(!myMesh.enabled && Quest_Race_controller.instance.state == Quest_Race_controller.RaceState.none)
		{
			myMesh.enabled = true;
			
			for (int i = 0; i < tracks.Count; i++) {
				tracks[i].gameObject.SetActive(false);
			}
		}

		// скрыть область старта гонки
		if (myMesh.enabled && Quest_Race_controller.instance.state != Quest_Race_controller.RaceState.none || Quest_Player.instance.quest_main != null)
		{
			// Because && binds before || in the condition above, this block runs on every frame
			// where the player has any main quest, even with the mesh already hidden.
			myMesh.enabled = false;

			// Tracks are left as they are only when the player's main quest is this race; for
			// anyone else they are switched off.
			if(Quest_Player.instance == null || Quest_Player.instance.quest_main == null || Quest_Player.instance.quest_main.id != idQuest)
			{
				for (int i = 0; i < tracks.Count; i++) {
					tracks[i].gameObject.SetActive(false);
				}
			}
		}

		// if player is in race start trigger
		if(isPlayerInTrigger)
		{
			// The flag lasts one frame and is cleared before the button check, since
			// OnTriggerEnter sets it only once per entry.
			isPlayerInTrigger = false;
			
			if(!UI_Controller.instance.btnQuest.activeSelf && Quest_Race_controller.instance.state == Quest_Race_controller.RaceState.none)
			{
                UI_Controller.instance.viewbtnQuest(true, idQuest);
            }
			if(UI_Controller.instance.btnQuest.activeSelf && Quest_Race_controller.instance.state != Quest_Race_controller.RaceState.none)
			{
				UI_Controller.instance.viewbtnQuest(false, idQuest);
			}
		}
	}

    void OnTriggerEnter(Collider other)
    {
        if (isCanTrigger)
        {
            toEnter(other.gameObject);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (isCanTrigger)
        {
            toExit(other.gameObject, true);
        }
        else {
            // After toExitForce, the next exit is swallowed here and triggering is turned back on,
            // so enter events are ignored until the car has left.
            isCanTrigger = true;
        }
    }
	
	public bool toEnter(GameObject player)
	{
		if(!UI_Level.instance.isClick)
		{
			if(Quest_Player.instance && Quest_Race_controller.instance && player && player.GetComponent<PhotonView>() 
			   && Quest_Player.instance.quest_main == null
			   && player.GetComponent<PhotonView>()
			   && player.GetComponent<PhotonView>().isMine && Quest_Race_controller.instance.state == Quest_Race_controller.RaceState.none)
			{
				isPlayerInTrigger = true;
				
				return true;
			}
		}
		
		return false;
	}
	
	public bool toExit(GameObject player, bool isCanCheck = false)
	{
		if(player.GetComponent<PhotonView>() && player.GetComponent<PhotonView>().isMine)
		{			
			isPlayerInTrigger = false;
			
			if(isCanCheck && Quest_Window.instance.gameObject.activeSelf)
			{
				return false;
			} else
			{
				UI_Controller.instance.closeUI(false);
				UI_Controller.instance.viewbtnQuest(false, idQuest);
				return true;
			}

			
		}
		
		return false;
	}

    public void toExitForce(GameObject player, bool isCanCheck = false)
    {
        Debug.LogError("toExitForce");
        if (player.GetComponent<PhotonView>() && player.GetComponent<PhotonView>().isMine)
        {
            Debug.LogError("toExitForce OK");
            isCanTrigger = false;
            isPlayerInTrigger = false;
            UI_Controller.instance.closeUI(false);
            UI_Controller.instance.viewbtnQuest(false, idQuest);
        }
    }
}
