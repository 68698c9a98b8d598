/*
 * Marks a battleground waypoint done when the local player's object enters its trigger, reports it
 * to Quest_BG_Controller and Quest_BG_Player, and then hides its mesh and map icon. complete()
 * hides it without reporting anything, and reset() re-arms it and shows or hides it along with its
 * map icon.
 */
using UnityEngine;

public class Quest_BG_Waypoint : MonoBehaviour {

	public MeshRenderer mesh;

	public GameObject meshGO;

	public MapTarget mapTarget;

	public bool isComplete;

	public int id;

	public bool isHunt;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other) {
		// Only the first entry by an object whose PhotonView is locally owned counts; isComplete
		// blocks any repeat until reset is called.
		if (!isComplete && other.gameObject.GetComponent<PhotonView> () && other.gameObject.GetComponent<PhotonView> ().isMine) {
			if (!isHunt) {
				Quest_BG_Controller.instance.completeWaypointEvent (id);
			} else {
				// On a hunt waypoint, the hunter's entry is not reported, but completeWaypoint
				// below still runs.
				if (!Quest_BG_Player.instance.isHunter) {
					Quest_BG_Controller.instance.completeWaypointHuntEvent (id);
				}
			}
			Quest_BG_Player.instance.completeWaypoint ();
			if (mapTarget) {
				UI_Map.instance.removeTargetFromMap (mapTarget);
			}

			isComplete = true;
			mesh.enabled = false;
			meshGO.SetActive (false);
		}
	}

	public void complete() {
		isComplete = true;
		mesh.enabled = false;
		meshGO.SetActive (false);
		if (mapTarget) {
			UI_Map.instance.removeTargetFromMap (mapTarget);
		}
	}

	public void reset(bool isView) {
		isComplete = false;
		mesh.enabled = isView;
		meshGO.SetActive (isView);

		if (isView) {
			if (mapTarget == null) {
				addIconToMap ();
			}
		} else {
			if (mapTarget) {
				UI_Map.instance.removeTargetFromMap (mapTarget);
			}
		}
	}

	private void addIconToMap (){
		mapTarget = gameObject.AddComponent<MapTarget> ();
		mapTarget.isCanInit = true;
		mapTarget.iconType = 9;
	}
}
