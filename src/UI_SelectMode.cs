/*
 * Starts a game mode from a garage button by its name, logging the choice to Google Analytics when
 * an instance exists.
 */
using UnityEngine;

public class UI_SelectMode : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void click (string btnName)
    {
        if (GoogleAnalyticsV3.instance)
        {
            GoogleAnalyticsV3.instance.LogEvent("garage", "mode", btnName, 1);
        }

        // Names other than these three are logged but start nothing.
        switch (btnName)
        {
            case "Derbi":
                UI_Controller.instance.jointRandomRoom_Mode("derbi");
                break;
            case "Football":
                UI_Controller.instance.jointRandomRoom_Mode("football");
                break;
            case "OpenWorld":
                UI_Controller.instance.jointRandomRoom();
                break;
        }
    }
}
