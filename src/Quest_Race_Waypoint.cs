/*
 * A race checkpoint: when the locally owned car enters it and it is neither ignored nor complete,
 * it reports itself to its parent track.
 */
using UnityEngine;

public class Quest_Race_Waypoint : MonoBehaviour {

	public bool isIgnore = false;
	public bool isFinish = false;
	[HideInInspector]
	public bool isComplete = false;


	private Quest_Race_track track;



	void Start () {
		track = transform.parent.gameObject.GetComponent<Quest_Race_track>();
	}
	
	void OnTriggerEnter(Collider other){
		if(!isIgnore && !isComplete && other.gameObject.GetComponent<PhotonView>() && other.gameObject.GetComponent<PhotonView>().isMine){
			track.completeWaypoint(this);
		}
	}
}
