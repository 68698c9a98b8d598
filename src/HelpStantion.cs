using UnityEngine;

public class HelpStantion : MonoBehaviour {
	
	public bool isFuel;
	public bool isRepair;

	public MapTarget mapTarget;

	// Use this for initialization
	void Start () {

		// Adds a map marker at start; icon type 15 is shared by fuel and repair stations alike.
		mapTarget = gameObject.AddComponent<MapTarget>();

		mapTarget.isCanInit = true;

		mapTarget.iconType = 15;

	}
	
	// Update is called once per frame
	void Update () {
	
	}

 
}
