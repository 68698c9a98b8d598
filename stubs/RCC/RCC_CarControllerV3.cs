// Stand-in for the Realistic Car Controller asset's RCC_CarControllerV3: keeps the values the game
// reads and writes; no driving physics runs.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool canControl = true;
    // Turned off by Optimizer for far cars; kept as a value, there is no simulation to pause.
    public bool activatePhysics = true;

    public float engineTorque = 2000f;
    public float maxspeed = 220f;
    public float brakeTorque = 2000f;
    public float downForce = 25f;
    public float antiRollFrontHorizontal = 5000f;
    public float antiRollRearHorizontal = 5000f;

    // 1 when moving forward or standing, -1 when the body moves backwards.
    public int direction = 1;

    public RCC_WheelCollider FrontLeftWheelCollider;
    public RCC_WheelCollider FrontRightWheelCollider;
    public RCC_WheelCollider RearLeftWheelCollider;
    public RCC_WheelCollider RearRightWheelCollider;

    public Transform FrontLeftWheelTransform;
    public Transform FrontRightWheelTransform;
    public Transform RearLeftWheelTransform;
    public Transform RearRightWheelTransform;

    // Every RCC_WheelCollider under the car, inactive ones included (the game hides and shows them).
    public RCC_WheelCollider[] allWheelColliders
    {
        get { return GetComponentsInChildren<RCC_WheelCollider>(true); }
    }

    void FixedUpdate()
    {
        Rigidbody rigid = GetComponent<Rigidbody>();
        if (rigid != null)
        {
            direction = Vector3.Dot(rigid.velocity, transform.forward) < -0.1f ? -1 : 1;
        }
    }
}
