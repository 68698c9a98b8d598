/*
 * Moves a trigger child along the car's local z axis in proportion to speed. On the owning client,
 * it reports ball contact to the controller at most once per timeHit_Max seconds. The car's body,
 * view and controller are fetched from the controller's object on first need.
 */
using UnityEngine;

public class Mode_Football_HitSensor : MonoBehaviour
{

    public Mode_Football_Controller controller;
    public Rigidbody rigid;
    public PhotonView photonView;
    public RCC_CarControllerV3 carController;

    public float timeHit = 0;
    public float timeHit_Max = 0.25f;
    public bool isTimeHit = false;
    public float speedSensor = 1;
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // time check 
        if (isTimeHit)
        {
            // Cooldown: after a reported hit, isTimeHit stays true for timeHit_Max seconds, then
            // clears.
            if (timeHit < timeHit_Max)
            {
                timeHit += Time.deltaTime;
            }
            else
            {
                timeHit = 0;
                isTimeHit = false;
            }
        }

        // component check
        if (controller)
        {
            if (rigid == null)
            {
                rigid = controller.gameObject.GetComponent<Rigidbody>();
            }
            if (photonView == null)
            {
                photonView = controller.gameObject.GetComponent<PhotonView>();
            }
            if (carController == null)
            {
                carController = controller.gameObject.GetComponent<RCC_CarControllerV3>();
            }
            if (rigid && photonView && photonView.isMine)
            {
                // The sensor sits ahead or behind by direction * speed * speedSensor along z, so
                // with direction 1, a speed of 10 and speedSensor 1 it sits at z = 10.
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, (carController.direction * rigid.velocity.magnitude) * speedSensor);
            }
        }
    }

    /// <summary>
    /// Only the owning client reports, using the car's speed as the force and the sensor's world
    /// position as the hit point.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (photonView.isMine)
        {
            if (!isTimeHit)
            {
                if (other.gameObject.name.StartsWith("Ball", System.StringComparison.Ordinal) && Mode_Football_Controller.instance != null)
                {
                    // Only a ball hit starts the pause; other colliders in the sensor do not.
                    isTimeHit = true;
                    Mode_Football_Controller.instance.hitBallSend(rigid.velocity.magnitude, transform.position);
                }
            }
        }

    }
}
