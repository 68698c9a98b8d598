/*
 * Returns the local car to its last waypoint when it touches an object named "Floor" during a
 * race. While state is 2, each frame it pulls the current and check waypoints from the controller
 * and measures the distance to the check waypoint.
 */
using UnityEngine;
using Photon;

public class Quest_StuntRace_Respawn : Photon.MonoBehaviour
{
    public Transform waypoint;
    public Transform waypointForCheck;
    public bool isCanCheck;
    public float dist_curr;
    public float dist_max = 75;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Runs only after a waypoint has been assigned, which the controller does in toStart and
        // wpPlayer.
        if (waypoint != null && Quest_StuntRace_Controller.instance && Quest_StuntRace_Controller.instance.state == 2 && photonView.isMine)
        {
            waypoint = Quest_StuntRace_Controller.instance.getCurrWP();

            waypointForCheck = Quest_StuntRace_Controller.instance.getCurrWPCheck();
            dist_curr = Vector3.Distance(transform.position, waypointForCheck.position);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "Floor" && waypoint != null && Quest_StuntRace_Controller.instance && Quest_StuntRace_Controller.instance.state == 2 && photonView.isMine)
        {
            respawn();
        }
    }

    void respawn()
    {
        Debug.LogError("УПАЛИ");

        GetComponent<Rigidbody>().isKinematic = true;
        transform.position = waypoint.position;
        // Moves the car with physics suspended and faces it toward the next checkpoint.
        transform.LookAt(waypointForCheck);
        GetComponent<Rigidbody>().isKinematic = false;
    }
}
