/*
 * Holds one course made of its child waypoints. setup collects them and takes the first waypoint's
 * children as spawn points. It leaves waypoints 0 and 1 active, points waypoint_curr at waypoint 2
 * and waypoint_forCheck at waypoint 1, then hides the course, so a course needs at least three
 * waypoints. completeWaypoint scores each pass through the controller and either finishes the race
 * or moves on.
 */
using System.Collections.Generic;
using UnityEngine;

public class Quest_StuntRace_Track : MonoBehaviour
{
    public Transform waypoint_curr;
    public Transform waypoint_forCheck;

    public List<Quest_StuntRace_Waypoint> waypoints = new List<Quest_StuntRace_Waypoint>();
    public List<Transform> spawnPoints = new List<Transform>();

    public int time = 120;

    // Use this for initialization
    void Start()
    {
        setup();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void setup()
    {
        waypoints = new List<Quest_StuntRace_Waypoint>();
        spawnPoints = new List<Transform>();

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<Quest_StuntRace_Waypoint>())
            {
                waypoints.Add(transform.GetChild(i).GetComponent<Quest_StuntRace_Waypoint>());
            }
        }

        for (int i = 0; i < waypoints[0].transform.childCount; i++)
        {
            spawnPoints.Add(waypoints[0].transform.GetChild(i));
        }

        for (int i = 0; i < waypoints.Count; i++)
        {
            waypoints[i].isComplete = false;

            // Worked through, i = 0 sets curr to 1 and check to 0, and i = 1 overwrites them with
            // 2 and 1.
            if (i > 1)
            {
                waypoints[i].gameObject.SetActive(false);
            }
            else
            {
                waypoint_curr = waypoints[i + 1].transform;
                waypoints[i].gameObject.SetActive(true);
                waypoint_forCheck = waypoints[i].transform;
            }
        }
        // Callers must reactivate the course after setup.
        gameObject.SetActive(false);
    }

    public void completeWaypoint(Quest_StuntRace_Waypoint waypoint)
    {
        Quest_StuntRace_Controller.instance.wpPlayer(PlayerData.PlayFabId); // Результат переносим в контроллер и обрабатываем его там
        waypoints[waypoints.IndexOf(waypoint)].gameObject.SetActive(false);
        if (waypoint.isFinish)
        {
            Quest_StuntRace_Controller.instance.completePlayer();
        }
        else
        {
            // After a pass, respawns go to the waypoint just passed and face the next one, which
            // is then shown.
            waypoint_curr = waypoints[waypoints.IndexOf(waypoint)].transform;
            waypoint_forCheck = waypoints[waypoints.IndexOf(waypoint) + 1].transform;
            waypoints[waypoints.IndexOf(waypoint) + 1].gameObject.SetActive(true);
        }
    }
}
