/*
 * Counts a cargo piece for the running job when it enters this trigger, but only if the piece's
 * stored PhotonView matches the view two levels above this trigger, which is the car it belongs
 * to.
 */
using UnityEngine;

public class Quest_Gruz_Trigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter (Collider other) {
		if (Quest_Gruz_Controller.instance && Quest_Gruz_Controller.instance.local_Quest != null && Quest_Player.instance.quest_main != null) {
			if (other.gameObject.GetComponent<Quest_Gruz_Item_Dynamic> ()) {
                if (other.gameObject.GetComponent<Quest_Gruz_Item_Dynamic> ().photonView.viewID == transform.parent.parent.GetComponent<PhotonView> ().viewID) {
					Quest_Gruz_Controller.instance.calcGruz (other.gameObject);
				}
			}
		}
	}

}
