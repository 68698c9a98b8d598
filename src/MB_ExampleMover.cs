/*
 * Each frame puts the object at (5,5,5) with the component picked by axis (0 to 2) scaled by
 * sin(time), so it swings between -5 and 5.
 */
using UnityEngine;

public class MB_ExampleMover : MonoBehaviour
{
	public int axis = 0;

	void Update () {
		Vector3 p = new Vector3(5,5,5);
		p[axis] *= Mathf.Sin(Time.time);
		transform.position = p;
	}
}
