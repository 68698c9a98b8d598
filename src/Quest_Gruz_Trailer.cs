/*
 * Holds one trailer variant and its cargo types and restores its physics parts. Start records the
 * local pose of the Physic_Trailer and Physic_Joint children, and reset puts them back, re-finding
 * them first if either is missing. setup shows only the chosen cargo type, and shows the trailer
 * only when isView is true. setupToStart resets the pieces of the type that was set last.
 */
using UnityEngine;

public class Quest_Gruz_Trailer : MonoBehaviour {

	public Quest_Gruz_Item[] items;

	public bool isCanUpdateTimer;
	public float timerForUpdate;

	public Vector3 start_pos_phys;
	public Vector3 star_rot_phys;
	public Vector3 start_pos_joint;
	public Vector3 star_rot_joint;

	private Transform tr_phys;
	private Transform tr_joint;
	private int itemType;
	private bool isView;

	void Start () {
		init ();
	}

	void init () {
		tr_phys = transform.FindChild ("Physic_Trailer");
		tr_joint = transform.FindChild ("Physic_Joint");
		if (tr_phys != null) {
			start_pos_phys = tr_phys.localPosition;
			star_rot_phys = tr_phys.localRotation.eulerAngles;
		}
		if (tr_joint != null) {
			start_pos_joint = tr_joint.localPosition;
			star_rot_joint = tr_joint.localRotation.eulerAngles;
		}
	}

	public void reset () {
		if (!tr_phys || !tr_joint) {
			init ();
		}
		if (tr_phys != null) {
			tr_phys.localPosition = start_pos_phys;
			tr_phys.localRotation = Quaternion.Euler (star_rot_phys);
		}
		if (tr_joint != null) {
			tr_joint.localPosition = start_pos_joint;
			tr_joint.localRotation = Quaternion.Euler (star_rot_joint);
		}
	}

	void Update () {
	}

	public void setup (int itemType_, bool isView_) {
		Debug.Log (itemType_);
		itemType = itemType_;
		isView = isView_;
		timerForUpdate = 0;
		for (int i = 0; i < items.Length; i++) {
			items [i].gameObject.SetActive (false);
		}
		// itemType must be a valid index into items; viewKuzov clamps it to at most 3.
		items [itemType].gameObject.SetActive (isView);
		gameObject.SetActive (isView_);
	}

	public void setupToStart () {
		items [itemType].reset();
	}

}
