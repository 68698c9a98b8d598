/*
 * A checkpoint that reports itself to its parent track when the local player's object enters it,
 * unless it is ignored or already complete.
 */
using UnityEngine;

public class Quest_StuntRace_Waypoint : MonoBehaviour
{
    public bool isIgnore;
    public bool isFinish;
    public bool isComplete;

    private Quest_StuntRace_Track track;

    // Use this for initialization
    void Start()
    {
        track = transform.parent.gameObject.GetComponent<Quest_StuntRace_Track>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (!isIgnore && !isComplete && other.gameObject.GetComponent<PhotonView>() && other.gameObject.GetComponent<PhotonView>().isMine)
        {
            track.completeWaypoint(this);
        }
    }
}
