/*
 * Runs a coroutine for code that has no MonoBehaviour of its own. Each call creates a new
 * GameObject carrying a CoroutinerInstance, which survives scene loads, runs the given iterator
 * and destroys its host when the iterator ends.
 */
using UnityEngine;
using System.Collections;

public class Coroutiner {
	
	public static Coroutine  StartCoroutine(IEnumerator iterationResult){
		
		GameObject routiner = new GameObject("Coroutiner");
		
		CoroutinerInstance coroutinerInstance = routiner.AddComponent<CoroutinerInstance>();
		
		return coroutinerInstance.ProcessWork(iterationResult);
	
	}
}

public class CoroutinerInstance : MonoBehaviour {
	
	void Awake (){
		DontDestroyOnLoad(this);		
	}
	
	public Coroutine ProcessWork(IEnumerator iterationResult){
		
		return StartCoroutine(DestroyWhenComplete(iterationResult));
	}
	
	public IEnumerator DestroyWhenComplete(IEnumerator iterationResult){
		
		// The host is destroyed only after the nested coroutine finishes.
		yield return StartCoroutine(iterationResult);
		
		Destroy (gameObject);
	}
}
