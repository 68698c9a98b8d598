/*
 * Marks a place where the local player can pick up a taxi passenger and owns the destinations
 * beneath it. Child objects whose names begin with PointEnd become destinations. Entering the
 * trigger with no main quest active picks one, points the quest arrow at it and offers the quest
 * button. Visibility and availability are set through view, driven by controller events and
 * reapplied every three seconds, and a reached destination reports back through complete.
 */
using System.Collections.Generic;
using UnityEngine;

public class Quest_Taxi_Start : MonoBehaviour 
{
	public string idQuest;
	public bool isAvailable, isView;
	public GameObject goForVisible;
	public List<Quest_Taxi_Waypoint> listPointEnd;
	public Quest_Taxi_Waypoint currentPoint;

	private MapTarget mapTarget;
	private float time;

	private int priceTaxi = 1;

	/// <summary>
	/// After a forced exit, trigger entry and exit are ignored for two seconds so a teleported
	/// player does not set off the quest again.
	/// </summary>
	private bool isCanTrigger = true; //if player teleport, so need for delay


	void Start () 
	{
		for(int i=0; i<transform.childCount; i++)
		{
			if(transform.GetChild(i).name.StartsWith("PointEnd")) 
			{
				// Destinations start hidden and are shown only once setupRandomPoint picks one.
				listPointEnd.Add(transform.GetChild(i).GetComponent<Quest_Taxi_Waypoint>());
				transform.GetChild(i).gameObject.SetActive(false);
			}
		}
	}

	void Update () 
	{
		if(time > 0) time -= Time.deltaTime;
		else
		{
			time = 3;
			// Reapplies the stored visibility and availability every three seconds.
			view(isView, isAvailable, true);
		}
	}

	private void OnTriggerEnter(Collider other) 
	{
		if(isCanTrigger) toEnter(other.gameObject);
		else
		{
			// During the delay, entering only re-shows the destination already chosen instead of
			// picking a new one.
			currentPoint.gameObject.SetActive(true);
			currentPoint.view(true);
		}
	}
	public bool toEnter(GameObject player)
	{
		// Requires no UI click in progress, no main quest, the local player's own object and a
		// visible start point.
		if(UI_Level.instance.isClick == false && Quest_Player.instance.quest_main == null && player.GetComponent<PhotonView>() && player.GetComponent<PhotonView>().isMine && goForVisible.activeSelf)
		{
			setupRandomPoint();
			//
			UI_Controller.instance.viewbtnQuest(true, idQuest);
			
			return true;
		}
		else return false;
	}
	public bool toExit(GameObject player, bool isCanCheck = false)
	{
		if(player.GetComponent<PhotonView>() && player.GetComponent<PhotonView>().isMine)
		{
			// Hides the destination unless the local player's main quest is this one, so it stays
			// visible while the quest runs.
			if(Quest_Player.instance.quest_main == null && currentPoint || (Quest_Player.instance.quest_main != null && Quest_Player.instance.quest_main.id != idQuest ) && currentPoint) currentPoint.view(false);
			//
			if(isCanCheck && Quest_Window.instance.gameObject.activeSelf) return false;
			
			if(Quest_Player.instance.quest_main == null) {UI_Controller.instance.closeUI(false); UI_Controller.instance.viewbtnQuest(false, idQuest);}
			//
			return true;
		}
		else return false;
	}
	public void toExitForce(GameObject player, bool isCanCheck = false)
	{
		Debug.LogError("toExitForce ");
		if(player.GetComponent<PhotonView>() && player.GetComponent<PhotonView>().isMine)
		{
			Debug.LogError("toExitForce OK");
			//
			isCanTrigger = false;
			Invoke("isCanTriggerTrue", 2f);
			//
			currentPoint.view(false);
			//
			if(Quest_Player.instance.quest_main == null) {UI_Controller.instance.closeUI(false); UI_Controller.instance.viewbtnQuest(false, idQuest);}
		}
	}
	private void isCanTriggerTrue()
	{
		isCanTrigger = true;
	}

	private void OnTriggerExit(Collider other) 
	{
		if(isCanTrigger) toExit(other.gameObject, true);
		else Invoke("isCanTriggerTrue", 2f);
	}
	//
	//
	//

	public void complete()
	{
		Quest_Taxi_Controller.instance.endQuest(idQuest);
	}
	//
	//
	//
	public void view(bool isView_, bool isAvailable_, bool isCanChange = true)
	{
		// With isCanChange false, only visibility changes and availability is kept.
		if(isCanChange) isAvailable = isAvailable_;
		isView = isView_;

		goForVisible.SetActive(isView);
		//
		if(isView && isAvailable)
		{
			if(mapTarget == null)
			{
				// The map icon component is added only when none is held, then reused.
				mapTarget = this.gameObject.AddComponent<MapTarget>();
				mapTarget.isCanInit = true;
				mapTarget.iconType = 11;//taxiGroup;
			}
		}
		else if(mapTarget) UI_Map.instance.removeTargetFromMap(mapTarget);
	}
	//
	//
	//
	public void setupRandomPoint()
	{
		int random = Case.getRandom(listPointEnd.Count+1);
		// Same clamp as the controller's pick: an out-of-range draw maps to the last destination.
		if(random > listPointEnd.Count-1) random = listPointEnd.Count-1;

		currentPoint = listPointEnd[random];
		currentPoint.gameObject.SetActive(true);
		currentPoint.view(true);

		Quest local_Quest = Quest_Data.instance.getQuest(idQuest);
		// The quest's time value is taken from the chosen destination.
		local_Quest.time = currentPoint.time;
		// Hands the destination to the controller so endQuest can hide it later.
		Quest_Taxi_Controller.instance.local_PointEnd = currentPoint;

		Quest_Window.instance.target = currentPoint.transform;
		Quest_Window.instance.checkArrow();
		Quest_Window.instance.arrowCar.GetComponent<ArrowCar>().target = Quest_Window.instance.target;
		Quest_Window.instance.arrowCar.SetActive(true);

		UI_Controller.instance.btnQuest.SetActive(false);
	}


}
