/*
 * Replaces a fence with its broken version when a car drives into its trigger. It plays a random
 * crash clip at a random pitch, hides the fence's own collider and mesh, deactivates its children
 * and enables destroyedFence.
 */
using UnityEngine;

public class DestroyFence : MonoBehaviour {

	public GameObject destroyedFence;

	public AudioClip[] ac;

	Transform[] children;

	// Use this for initialization
	void Start () {
	
	}

	void OnTriggerEnter (Collider other) {

		// The hit object must have RCC_CarControllerV3 on its root, and a collider named
		// FuelingRepairDetector never counts.
		if(other.gameObject.name != "FuelingRepairDetector" && other.transform.root.GetComponent<RCC_CarControllerV3>()){
			AudioSource audio = GetComponent<AudioSource>();
			audio.clip = ac[Random.Range(0, ac.Length)];
			audio.pitch = Random.Range(.8f, 1.1f);
			audio.Play();
			
			GetComponent<BoxCollider>().enabled = false;
			GetComponent<MeshRenderer>().enabled = false;
			
			children = GetComponentsInChildren<Transform>();
			
			foreach(Transform child in children){
				if(gameObject != child.gameObject){
					child.gameObject.SetActive(false);
				}
			}
			
			if(destroyedFence){
				destroyedFence.SetActive(true);
			}
		}
		
	}


}
