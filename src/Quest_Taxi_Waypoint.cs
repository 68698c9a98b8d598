/*
 * Acts as a taxi destination under a start point: when the local player's object enters its
 * trigger, it hides itself and has the parent end the quest as a success.
 */
using UnityEngine;

public class Quest_Taxi_Waypoint : MonoBehaviour 
{
	private Quest_Taxi_Start myParent;
	private MapTarget mapTarget;
	//
	public int time;

	void Start () 
	{
		// Must sit directly under a Quest_Taxi_Start, or complete has no parent to report to.
		myParent = transform.parent.GetComponent<Quest_Taxi_Start>();
	}

	void Update () 
	{
	
	}

	private void OnTriggerEnter(Collider other) 
	{
		if(other.gameObject.GetComponent<PhotonView>() && other.gameObject.GetComponent<PhotonView>().isMine)
		{
			complete();
		}
	}

	private void complete()
	{
		view(false);
		myParent.complete();
	}
	//
	//
	//
	public void view(bool isView)
	{
		// Hiding also removes the map icon; showing adds it when none is held.
		this.gameObject.SetActive(isView);
	
		if(isView == false)
		{
			if(mapTarget) UI_Map.instance.removeTargetFromMap(mapTarget);
		}
		else if(mapTarget == null)
		{
			mapTarget = this.gameObject.AddComponent<MapTarget>();
			mapTarget.isCanInit = true;
			mapTarget.iconType = 12;
		}
	}
}
