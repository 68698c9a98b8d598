using UnityEngine;

/// <summary>
/// Marker component.
/// </summary>
public class Carcass : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
