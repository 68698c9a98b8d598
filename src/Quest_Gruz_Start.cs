/*
 * Acts as a cargo pickup point. When the local car enters the trigger, it offers the job, picks a
 * random delivery point and shows the trailer; leaving withdraws the offer unless this job is the
 * one running. Children named PointEnd are collected as destinations, and the point adds itself to
 * listPointStart once the controller exists. After toExitForce clears isCanTrigger, the next exit
 * event or a two-second delay restores normal handling.
 */
using UnityEngine;
using System.Collections.Generic;

public class Quest_Gruz_Start : MonoBehaviour {

	public string idQuest;

	public int damageVehicle_Max;
	public int damageVehicle_Curr;

	public GameObject goForVisible;

	public List<Quest_Gruz_Waypoint> listPointEnd;

	public Quest_Gruz_Waypoint currentPoint;

	private MapTarget mapTarget;

	private int priceGruz = 1;

	private bool isCanTrigger = true;

	// Use this for initialization
	void Start () {
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild (i).name.StartsWith ("PointEnd")) {
				listPointEnd.Add (transform.GetChild (i).GetComponent<Quest_Gruz_Waypoint> ());
				transform.GetChild (i).gameObject.SetActive (false);
			}
		}
		view (true);
		// The controller's static instance is set only in its Update, so registration is retried
		// every three seconds until it exists.
		Invoke ("init", 3f);
	}

	private void init () {
		if (Quest_Gruz_Controller.instance == null) {
			Invoke ("init", 3f);
			return;
		}
		if (Quest_Gruz_Controller.instance.listPointStart == null) {
			Quest_Gruz_Controller.instance.listPointStart = new List<Quest_Gruz_Start> ();
		}
		Quest_Gruz_Controller.instance.listPointStart.Add (this);
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter (Collider other) {
		// While triggering is suspended, entering only shows the current end point again.
		if (isCanTrigger) {
			toEnter (other.gameObject, true);
		} else {
			currentPoint.gameObject.SetActive (true);
			currentPoint.view (true);
		}
	}

	void OnTriggerExit (Collider other) {
		if (isCanTrigger) {
			toExit (other.gameObject, true);
		} else {
			isCanTrigger = true;
		}
	}

	public bool toEnter (GameObject player, bool isViewKuzov = true) {
		// The job is offered only when the UI is not mid-click, no main quest is active, the
		// object is the local player's with Towing.isCanGetQuest set, and this point is visible.
		if (UI_Level.instance != null && Quest_Player.instance != null && player != null && goForVisible != null && !UI_Level.instance.isClick && Quest_Player.instance.quest_main == null) {
			if (player.GetComponent<PhotonView> ()) {
				if (player.GetComponent<PhotonView> ().isMine) {
					if (player.GetComponent<Towing> ().isCanGetQuest) {
						if (goForVisible.activeSelf) {
							setupRandomPoint ();
							UI_Controller.instance.viewbtnQuest (true, idQuest);
							Quest_Gruz_Controller.instance.viewKuzovBegin (isViewKuzov, idQuest);
							Quest_Gruz_Controller.instance.currPointStart = this;
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	public bool toExit(GameObject player, bool isCanCheck = false) {
		if (player.GetComponent<PhotonView> ()) {
			if (player.GetComponent<PhotonView> ().isMine) {
				if (player.GetComponent<Towing> ().isCanGetQuest) {
					if (goForVisible.activeSelf) {
						if (Quest_Player.instance.quest_main == null || Quest_Player.instance.quest_main != null && Quest_Player.instance.quest_main.id != idQuest) {
							Quest_Gruz_Controller.instance.viewKuzovBegin (false, idQuest);
							if (currentPoint) {
								currentPoint.view (false);
							}
						}
						// With isCanCheck set and the quest window open, it returns false before
						// closing the UI.
						if (isCanCheck && Quest_Window.instance.gameObject.activeSelf) {
							return false;
						}
						if (Quest_Player.instance.quest_main == null) {
							UI_Controller.instance.closeUI (false);
							UI_Controller.instance.viewbtnQuest (false, idQuest);
						}
						return true;
					}
				}
			}
		}
		return false;
	}

	public void toExitForce (GameObject player, bool isCanCheck=false) {
		Debug.LogError ("toExitForce");
		if (player.GetComponent<PhotonView> () && player.GetComponent<PhotonView> ().isMine) {
			Debug.LogError ("toExitForce OK");
			isCanTrigger = false;
			Quest_Gruz_Controller.instance.viewKuzovBegin (false, idQuest);
			currentPoint.view (false);
			if (Quest_Player.instance.quest_main == null) {
				UI_Controller.instance.closeUI (false);
				UI_Controller.instance.viewbtnQuest (false, idQuest);
			}
			Invoke ("isCanTriggerTrue", 2f);
		}
	}

	void isCanTriggerTrue () {
		isCanTrigger = true;
	}

	public void complete () {
		Quest_Gruz_Controller.instance.endQuest (idQuest);
	}

	public void view (bool isView) {
		goForVisible.SetActive (isView);
		if (isView) {
			// A MapTarget is added only while the field is null. Hiding removes the icon from the
			// map but keeps the reference.
			if (mapTarget == null) {
				mapTarget = gameObject.AddComponent<MapTarget> ();
				mapTarget.isCanInit = true;
				mapTarget.iconType = 13;
			}
		} else {
			if (mapTarget) {
				UI_Map.instance.removeTargetFromMap (mapTarget);
			}
		}
	}

	public void setupRandomPoint () {
		// A draw past the last index is clamped to it. At least one PointEnd child is needed.
		int curr = Case.getRandom (listPointEnd.Count+1);
		if (curr > listPointEnd.Count - 1) {
			curr = listPointEnd.Count - 1;
		}
		currentPoint = listPointEnd [curr];
		currentPoint.gameObject.SetActive (true);
		currentPoint.view (true);
		Quest q = Quest_Data.instance.getQuest (idQuest);
		// Writes the chosen end point's time into the shared Quest, which startQuest then reads as
		// this run's limit.
		q.time = currentPoint.time;
		Quest_Gruz_Controller.instance.local_PointEnd = currentPoint;
		Quest_Window.instance.target = currentPoint.transform;
		Quest_Window.instance.checkArrow ();
		Quest_Window.instance.arrowCar.GetComponent<ArrowCar> ().target = Quest_Window.instance.target;
		Quest_Window.instance.arrowCar.SetActive (true);
		UI_Controller.instance.btnQuest.SetActive (false);
	}

	public void addDamage (int Damage) {
		damageVehicle_Curr += Damage;
		// Damage adds up from the reset in startQuest. Reaching the maximum ends the job as failed
		// with the damage message.
		if (damageVehicle_Curr >= damageVehicle_Max) {
			Quest_Gruz_Controller.instance.endQuest (idQuest, true, false, true);
		}
	}
}
