/*
 * Holds a track's checkpoints, taken from its direct children, and its spawn points, taken from
 * the first checkpoint's children. setup rebuilds both lists, shows only the first two checkpoints
 * and then hides the whole track. completeWaypoint scores each passed checkpoint, then either
 * finishes the player or reveals the next checkpoint.
 */
using UnityEngine;
using System.Collections.Generic;

public class Quest_Race_track : MonoBehaviour {

	public List<Quest_Race_Waypoint> waypoints = new List<Quest_Race_Waypoint>();
	public List<Transform> spawnPoints = new List<Transform>();

	void Start () {
        setup();
    }

	public void completeWaypoint(Quest_Race_Waypoint waypoint)
	{
		Quest_Race_controller.instance.wpPlayer(PlayerData.PlayFabId);
		waypoints[waypoints.IndexOf(waypoint)].gameObject.SetActive(false);

		if(waypoint.isFinish)
		{
			Quest_Race_controller.instance.completePlayer();
		} else
		{
			// Checkpoint order is child order, so the next one shown is the next child holding a
			// Quest_Race_Waypoint.
			waypoints[waypoints.IndexOf(waypoint) + 1].gameObject.SetActive(true);
		}

	}

    public void setup()
    {
        waypoints = new List<Quest_Race_Waypoint>();
        spawnPoints = new List<Transform>();

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<Quest_Race_Waypoint>())
            {
                waypoints.Add(transform.GetChild(i).GetComponent<Quest_Race_Waypoint>());
            }
        }

        for (int i = 0; i < waypoints[0].transform.childCount; i++)
        {
                spawnPoints.Add(waypoints[0].transform.GetChild(i));
        }

        for (int i = 0; i < waypoints.Count; i++)
        {
            waypoints[i].isComplete = false;

            if (i > 1)
            {
                waypoints[i].gameObject.SetActive(false);
            }
            else {
                waypoints[i].gameObject.SetActive(true);
            }
           
        }

        // Start also runs setup, so every track begins hidden until the race controller activates
        // the chosen one.
        gameObject.SetActive(false);
    }
}
