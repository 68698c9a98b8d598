/*
 * Shows the in-match scoreboard, the timer text and the health bar. Mode_Derbi_Controller
 * refreshes it on kills and when play starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Derbi_Stat : MonoBehaviour {

    public static UI_Derbi_Stat instance;

    public Text timer;
    public UI_Derbi_Player[] playersStatUI;
    public RectTransform   health;

	void Start () {
        instance = this;
	}
	
	void Update () {
		
	}

    public void updatePlayersStatUI()
    {
        if (Mode_Derbi_Controller.instance == null)
        {
            return;
        }

        // Sorts and reverses the controller's own list in place, so the order changes for every
        // reader of players. Rows beyond the player count stay hidden, and the local player's row
        // is highlighted.
        Mode_Derbi_Controller.instance.players.Sort();
        Mode_Derbi_Controller.instance.players.Reverse();

        for (int i = 0; i < playersStatUI.Length; i++)
        {
            playersStatUI[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < Mode_Derbi_Controller.instance.players.Count; i++)
        {
            playersStatUI[i].gameObject.SetActive(true);
            playersStatUI[i].playerName.text = Mode_Derbi_Controller.instance.players[i].username;
            playersStatUI[i].playerScore.text = string.Empty + Mode_Derbi_Controller.instance.players[i].score;
            playersStatUI[i].playerBG.SetActive(PlayerData.PlayFabId == Mode_Derbi_Controller.instance.players[i].playfabID);
        }
    }

    public void updateHealth(float percent)
    {
        // The value becomes the bar's x scale directly, so 1 is full width.
        health.localScale = new Vector3(percent, 1, 1);
    }

}
