using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Group of cargo pieces for one cargo type. Turning it off also turns off its loose pieces,
/// including those moved under goParent.
/// </summary>
public class Quest_Gruz_Item : MonoBehaviour {

	private PhotonView photonView;

	public bool isPhysicItems;

	public List<Quest_Gruz_Item_Dynamic> itemsDynamic = new List<Quest_Gruz_Item_Dynamic> ();

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnDisable () {
		if (itemsDynamic.Count > 0) {
			for (int i = 0; i < itemsDynamic.Count; i++) {
				if (itemsDynamic [i] != null) {
					itemsDynamic [i].gameObject.SetActive (false);
				}
			}
		}
	}

	// Showing a cargo type brings its pieces back and hands them the car's PhotonView once.
	void OnEnable () {
		if (photonView == null) {
			photonView = transform.root.GetComponent<PhotonView> ();
		}
		for (int i = 0; i < itemsDynamic.Count; i++) {
			if (itemsDynamic [i] != null) {
				itemsDynamic [i].gameObject.SetActive (true);
				itemsDynamic [i].checkInit (photonView);
			}
		}
	}

	// Puts every piece back at its first recorded place when a cargo job starts.
	public void reset () {
		for (int i = 0; i < itemsDynamic.Count; i++) {
			if (itemsDynamic [i] != null) {
				itemsDynamic [i].gameObject.SetActive (true);
				itemsDynamic [i].reset (true);
			}
		}
	}

}
