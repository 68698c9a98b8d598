/*
 * Detects a car that is stuck and shows an SOS panel. Once the Quest_BG_Controller car appears, it
 * runs 15-second windows that add up the time gas or brake is held. If that total reaches 7.5
 * seconds, check compares the car's position with where the window started. A stuck car gets the
 * panel plus a one-second poll that hides it once the car has moved more than dist_min.
 */
using UnityEngine;

public class UI_SOS_Check : MonoBehaviour {

    public static UI_SOS_Check instance;

    public GameObject sos_plashka;
    public GameObject sos_help_1;
    public GameObject sos_help_2;

    public float dist_min = 10f;
    public Transform player;
    public Vector3 pos_prev;
    public float dist;

    public bool isTimer;
    public float timer_curr;
    public RCC_UIController btn_Gas;
    public RCC_UIController btn_Brake;
    public float numGasPressed;


    public bool isCheckHide;
    public float timer_checkHide;
    // Use this for initialization
    void Start () {
        instance = this;
    }
	
	// Update is called once per frame
	void Update () {
        if (player == null) {
            if (Quest_BG_Controller.instance != null) {
                player = Quest_BG_Controller.instance.transform;
                // The first window measures from the position the car has when it is found.
                pos_prev = player.position;
                isTimer = true;
            }
        }

        if (player == null) {
            return;
        }

        if (isTimer)
        {
            if(timer_curr < 15f)
            {
                timer_curr += Time.deltaTime;
                if (btn_Gas.pressing || btn_Brake.pressing)
                {
                    numGasPressed += Time.deltaTime;
                }
            }
            else
            {
                isTimer = false;
                timer_curr = 0;
                // Example: 8 s of pedal in a 15 s window triggers check, while 5 s simply starts a
                // new window.
                if (numGasPressed >= 7.5f)
                {
                    check();
                }
                else
                {
                    isTimer = true;
                }
                numGasPressed = 0;
                // Set after check, so while the panel is shown, distances are measured from the
                // position at the end of the triggering window.
                pos_prev = player.position;
            }
        }

        if (isCheckHide)
        {
            if(timer_checkHide < 1)
            {
                timer_checkHide += Time.deltaTime;
            }
            else
            {
                timer_checkHide = 0;
                check();
            }
        }

    }

    void check ()
    {
        Debug.LogError("check()");
        dist = Vector3.Distance (pos_prev, player.position);
        // Pedal use while staying within dist_min counts as stuck. Message 7 announces it once and
        // message 8 withdraws it.
        if (dist <= dist_min) {

            if (!isCheckHide) viewSos ();
        }
        else
        {
            Debug.LogError("dist > dist_min");
            hideSos ();
        }
    }

    void viewSos () {
        Debug.LogError("viewSos()");
        // The panel needs a ready ad; otherwise sos_help_1 is shown in its place.
        sos_plashka.SetActive (AdsManager.instance.adsReady);
        sos_help_1.SetActive (!AdsManager.instance.adsReady);
        isCheckHide = true;

        Quest_Player.instance.viewMessage(7, PlayerData.username, string.Empty);
    }

    void hideSos () {
        Debug.LogError("hideSos()");
        sos_plashka.SetActive (false);
        sos_help_1.SetActive (false);
        // Restarts the 15-second windows that the triggering check had stopped.
        isTimer = true;
        isCheckHide = false;
        Quest_Player.instance.viewMessage(8, PlayerData.username, string.Empty);
    }

    public void click_Phone ()
    {
        Debug.LogError("click_Phone()");
        // sos_help_2 appears only if sos_help_1 was showing.
        sos_help_2.SetActive (sos_help_1.activeSelf);
        sos_help_1.SetActive (false);
    }

}
