/*
 * Shows one row of a friends list and displays one of four state panels, chosen by the integer
 * state field each time init is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsItem : MonoBehaviour
{
    public Image avatar;
    public Image clanAvatar;
    public Text friendName;
    public Text clan;
    public Text level;

    public int state;//0-add; 1-offline; 2-online; 3-connect

    public Button btnAdd;
    public Button btnConnect;

    public GameObject state_ForAdd;
    public GameObject state_Offline;
    public GameObject state_Online;
    public GameObject state_ForConnect;

    /// <summary>
    /// Filled in by the list builder and matched against pending online IDs when rows are updated
    /// in place.
    /// </summary>
    public string playfabID;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Hides all four panels first, so a row that is redrawn with a new state never keeps an old
    /// panel visible; the switch then turns on the matching panel, e.g. state 3 shows only
    /// state_ForConnect, and a value outside 0 to 3 leaves every panel hidden.
    /// </summary>
    public void init()
    {
        state_ForAdd.SetActive(false);
        state_ForConnect.SetActive(false);
        state_Offline.SetActive(false);
        state_Online.SetActive(false);

        switch (state)
        {
            case 0:
                state_ForAdd.SetActive(true);
                state_ForConnect.SetActive(false);
                state_Offline.SetActive(false);
                state_Online.SetActive(false);
                break;
            case 1:
                state_ForAdd.SetActive(false);
                state_ForConnect.SetActive(false);
                state_Offline.SetActive(true);
                state_Online.SetActive(false);
                break;
            case 2:
                state_ForAdd.SetActive(false);
                state_ForConnect.SetActive(false);
                state_Offline.SetActive(false);
                state_Online.SetActive(true);
                break;
            case 3:
                state_ForAdd.SetActive(false);
                state_ForConnect.SetActive(true);
                state_Offline.SetActive(false);
                state_Online.SetActive(false);
                break;
        }
    }
}
