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

	void OnEnable () {
		
	}

	public void reset () {
	}

}
