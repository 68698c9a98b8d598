/*
 * reset does nothing by default; with true it makes the Rigidbody non-kinematic and moves the car
 * to carPosition with Euler angles carRotation.
 */
using UnityEngine;

public class SetCarInGarage : MonoBehaviour {
    public Vector3 carPosition;
    public Vector3 carRotation;
    // Use this for initialization
    void Start () {
	
	}

    public void reset(bool isCanReset = false)
    {
        if (isCanReset)
        {
            GetComponent<Rigidbody>().isKinematic = false;
            transform.position = carPosition;
            transform.eulerAngles = carRotation;
        }
    }
}
