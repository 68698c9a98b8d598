/*
 * Drives the derby lobby and the end-of-match screen. The lobby has name slots indexed by team
 * position and a status message, and the end screen shows the winner panel with the reward. The
 * end screen credits the reward once, and a finished rewarded ad credits the same amount again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Derbi : MonoBehaviour {

    public static UI_Derbi instance;

    public GameObject lobby;
    public Text[] players;
    public Text message;

    public GameObject endGame;
    public Text playerName;
    public Image   playerAvatar;
    public Text kills;
    public Text money;
    public Text moneyInBtn;
    public Text money_added;
    public GameObject btnAD;
    public GameObject money_added_GO;
    public GameObject money_def_GO;
    private AdsManager ads;

    public AudioSource audioSource;
    public AudioClip sound_startGame;
    public AudioClip sound_endGame;

    void Start()
    {
        instance = this;
        resetPlayersText();
        ads = FindObjectOfType<AdsManager>();
    }

    private void resetPlayersText()
    {
        for (int i = 0; i < players.Length; i++)
        {
            players[i].text = string.Empty;
        }
    }

    public void viewWindow(string windowName)
    {
        lobby.SetActive(windowName == "Lobby");
        endGame.SetActive(windowName == "EndGame");
    }

    public void setMessageInLobby(string str)
    {
        message.text = str;
    }

    public void updatePlayers(List<Quest_Player_Data> playersData)
    {
        resetPlayersText();

        for (int i = 0; i < playersData.Count; i++)
        {   
            // Each name goes into the slot at its playerTeam_Pos. A position at or beyond
            // players.Length throws.
            players[playersData[i].playerTeam_Pos].text = playersData[i].username;
        }
    }

    public void viewEndGame(Quest_Player_Data bestPlayer, int numMoney)
    {
        lobby.SetActive(false);
        endGame.SetActive(true);

        playerName.text = bestPlayer.username;
        playerAvatar.sprite = SoundData.instance.getAvatar(bestPlayer.avatar).img;
        kills.text = string.Empty + bestPlayer.score;
        money.text = string.Empty + numMoney;
        moneyInBtn.text = "+" + numMoney;
        moneyForAdd = numMoney;

        // Credits the base reward now. viewAD can add it one more time.
        AccountManager.instance.addVC(moneyForAdd, "SC");
    }

    private int moneyForAdd;

    public void toGarage()
    {
        UI_Controller.instance.openMenu(true);
    }

    public void viewAD()
    {
        // Removing before adding keeps repeated taps from attaching the reward handler twice.
        ads.AdsFinished -= GetMoreReward;
        ads.AdsFinished += GetMoreReward;
        ads.ShowRewardedAd();
        if (GoogleAnalyticsV3.instance)
        {
            GoogleAnalyticsV3.instance.LogEvent("game", "task", "x2", 1);
        }
    }

    void GetMoreReward()
    {
        money_def_GO.SetActive(false);
        btnAD.gameObject.SetActive(false);
        money_added_GO.SetActive(true);

        // A second credit of moneyForAdd doubles the total, and the label shows that total: 2000
        // becomes 4000. Unsubscribing stops later ads from paying again.
        money_added.text = string.Empty + moneyForAdd * 2;
        AccountManager.instance.addVC(moneyForAdd, "SC");

        ads.AdsFinished -= GetMoreReward;
    }

    public void playSound(string nameSound)
    {
        switch (nameSound)
        {
            case "startGame":
                audioSource.clip = sound_startGame;
                break;
            case "endGame":
                audioSource.clip = sound_endGame;
                break;
            default:
                break;
        }    
        // An unknown name replays whatever clip was set last.
        audioSource.Play();
    }

}
