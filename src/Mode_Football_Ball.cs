/*
 * Makes a networked ball remember the PlayFab ID of the last car it touched. On the master it
 * reports a goal for that player when it enters a goal trigger.
 */
using UnityEngine;

public class Mode_Football_Ball : Photon.MonoBehaviour {

    public string playerID;

	void Start () {
        if (!photonView.isMine)
            GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.None;
    }
	
	void Update () {
		
	}

    void OnTriggerEnter(Collider other)
    {
        // Some car must have touched the ball first. The goal goes to the trigger's team.
        if (PhotonNetwork.isMasterClient && photonView.isMine && other.gameObject.GetComponent<Mode_Football_Trigger>() && other.gameObject.GetComponent<Mode_Football_Trigger>().isForGoal && playerID.Length > 0)
        {
            Mode_Football_Controller.instance.sendGoal(other.gameObject.GetComponent<Mode_Football_Trigger>().team, playerID);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<CarInnerCharacteristics>())
        {
            playerID = collision.gameObject.GetComponent<CarInnerCharacteristics>().playfabID;
        }
    }

}
