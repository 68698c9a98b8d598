using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Has no behaviour: Start and Update are empty.
/// </summary>
public class InitGame : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
