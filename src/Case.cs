/*
 * Holds a case's reward numbers, optionally filled at random, plus a skewed random helper.
 */
using UnityEngine;

public class Case : MonoBehaviour
{
	public int[] content;

	void Start ()
	{

	}

	void Update ()
	{

	}

	public void init(bool isRand){
		if (isRand) {
			content = new int[] { Random.Range(0,2), Random.Range(0,7), Random.Range(0,700), Random.Range(0,5), Random.Range(0,6) };
		}
	}

	public static int getRandom( int range ){
		// Skews toward low results: a Random.value of 0.25 gives (1 - 0.5) * range.
		return (int)((1f - Mathf.Sqrt (Random.value)) * range);
	}
}
