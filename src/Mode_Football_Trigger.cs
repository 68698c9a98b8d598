using UnityEngine;

/// <summary>
/// Holds settings only; it has no behaviour of its own.
/// </summary>
public class Mode_Football_Trigger : MonoBehaviour {

    public bool isForGoal;
    public int team;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
