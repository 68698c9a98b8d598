/*
 * Controls the football mode's lobby, goal, time-up and end-game screens by switching their
 * GameObjects on and off. Player names go into fixed text slots per team, where team 1 is blue and
 * team 2 is red, indexed by slot position. The end-game screen credits the reward at once and
 * keeps the amount. A finished rewarded ad then credits it a second time and displays the doubled
 * sum. Start sets the static instance and clears the name slots.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UI_FootBall : MonoBehaviour {

	public static UI_FootBall instance;

	public GameObject lobby;
	public Text[] team_blue;
	public Text[] team_red;
	public Text message;

	public GameObject endGame;
	public GameObject win_blue;
	public GameObject win_red;
	public GameObject win_game;
	public GameObject win_game_StandOff;
	public Text playerName;
	public Image playerAvatar;
	public Text goals;
	public Text money;
	public Text moneyInBtn;
	public Text money_added;
	public GameObject btnAD;
	public GameObject money_added_GO;
	public GameObject money_def_GO;

	public GameObject panelGoal;
	public GameObject panelGoal_blue;
	public GameObject panelGoal_red;
	public Text panelGoal_playerName;
	public Image panelGoal_playerAvatar;
	public Text panelGoal_playerNumGoal;

	public GameObject panelAutoGoal;
	public GameObject panelAutoGoal_blue;
	public GameObject panelAutoGoal_red;
	public Text panelAutoGoal_playerName;
	public Image panelAutoGoal_playerAvatar;

	public GameObject panelEndTime;
	public Text panelEndMessage;

	private AdsManager ads;

	public AudioSource audioSource;
	public AudioClip sound_startGame;
	public AudioClip sound_startTime;
	public AudioClip sound_Goal;

	public GameObject arrowCarPrefab;

	private int moneyForAdd;

	void Start(){
		instance = this;
		resetPlayersText();
		ads = FindObjectOfType<AdsManager>();
	}

	void Update () {

	}

	/// <summary>
	/// Only the names Lobby and EndGame turn a panel on; any other name hides both, and the
	/// auto-goal panel is always hidden.
	/// </summary>
	public void viewWindow(string windowName){
		lobby.SetActive(windowName == "Lobby");
		endGame.SetActive(windowName == "EndGame");
		panelAutoGoal.SetActive(false);
	}

	public void setMessageInLobby(string str){
		message.text = str;
	}

	/// <summary>
	/// Has an empty body, so in-game time updates change nothing here.
	/// </summary>
	public void updateTimerInGame(int time){
	}

	/// <summary>
	/// Players with a team other than 1 or 2 are skipped; playerTeam_Pos must fall within that
	/// team's text array.
	/// </summary>
	public void updatePlayers(List<Quest_Player_Data> players){
		resetPlayersText();

		for (int a = 0; a < players.Count; a++) {
			if (players[a].playerTeam == 1)
				team_blue[players[a].playerTeam_Pos].text = players[a].username;
			if (players[a].playerTeam == 2)
				team_red[players[a].playerTeam_Pos].text = players[a].username;
		}
	}

	private void resetPlayersText(){
		for (int a = 0; a < team_blue.Length; a++)
			team_blue[a].text = string.Empty;
		for (int b = 0; b < team_red.Length; b++)
			team_red[b].text = string.Empty;
	}

	/// <summary>
	/// Hides every other panel, then shows the scorer with the team colour, avatar and score.
	/// </summary>
	public void viewGoal(Quest_Player_Data playerData){
		panelAutoGoal.SetActive(false);
		lobby.SetActive(false);
		panelEndTime.SetActive(false);
		endGame.SetActive(false);
		panelGoal.SetActive(true);

		panelGoal_blue.SetActive(playerData.playerTeam == 1);
		panelGoal_red.SetActive(playerData.playerTeam == 2);

		panelGoal_playerName.text = playerData.username;
		panelGoal_playerAvatar.sprite = SoundData.instance.getAvatar(playerData.avatar).img;
		panelGoal_playerNumGoal.text = string.Empty + playerData.score;
	}

	public void viewAutoGoal(Quest_Player_Data playerData){
		lobby.SetActive(false);
		panelEndTime.SetActive(false);
		endGame.SetActive(false);
		panelAutoGoal.SetActive(true);

		panelAutoGoal_blue.SetActive(playerData.playerTeam == 1);
		panelAutoGoal_red.SetActive(playerData.playerTeam == 2);

		panelAutoGoal_playerName.text = playerData.username;
		panelAutoGoal_playerAvatar.sprite = SoundData.instance.getAvatar(playerData.avatar).img;
	}

	public void viewEndTime(int prevTime){
		lobby.SetActive(false);
		panelEndTime.SetActive(true);
		endGame.SetActive(false);
		panelGoal.SetActive(false);
		panelAutoGoal.SetActive(false);

		panelEndMessage.text = string.Empty + prevTime;
	}

	/// <summary>
	/// teamWin 0 shows the stand-off view, while 1 or 2 shows the win view for that team. The
	/// reward is credited here, before any ad.
	/// </summary>
	public void viewEndGame(int teamWin, Quest_Player_Data bestPlayer, int numMoney){
		lobby.SetActive(false);
		panelEndTime.SetActive(false);
		endGame.SetActive(true);
		panelGoal.SetActive(false);
		panelAutoGoal.SetActive(false);

		win_blue.SetActive(teamWin == 1);
		win_red.SetActive(teamWin == 2);
		win_game_StandOff.SetActive(teamWin == 0);
		win_game.SetActive(teamWin != 0);

		playerName.text = bestPlayer.username;
		playerAvatar.sprite = SoundData.instance.getAvatar(bestPlayer.avatar).img;
		goals.text = string.Empty + bestPlayer.score;
		money.text = string.Empty + numMoney;
		moneyInBtn.text = "+" + numMoney;

		moneyForAdd = numMoney;
		AccountManager.instance.addVC(moneyForAdd, "SC");
	}

	public void toGarage(){
		UI_Controller.instance.openMenu(true);
	}

	/// <summary>
	/// The handler is added once however often the button is pressed before the ad finishes.
	/// </summary>
	public void viewAD(){
		ads.AdsFinished -= GetMoreReward;
		ads.AdsFinished += GetMoreReward;
		ads.ShowRewardedAd();

		// The analytics event is logged only when its instance exists.
		if (GoogleAnalyticsV3.instance)
			GoogleAnalyticsV3.instance.LogEvent("game", "task", "x2", 1L);
	}

	/// <summary>
	/// Credits moneyForAdd once more, so the player ends with double, e.g. 50 becomes 100 in total,
	/// then unsubscribes.
	/// </summary>
	private void GetMoreReward(){
		money_def_GO.SetActive(false);
		btnAD.gameObject.SetActive(false);
		money_added_GO.SetActive(true);
		money_added.text = string.Empty + moneyForAdd * 2;
		AccountManager.instance.addVC(moneyForAdd, "SC");
		ads.AdsFinished -= GetMoreReward;
	}

	/// <summary>
	/// An unrecognized name keeps the previous clip, which is then replayed.
	/// </summary>
	public void playSound(string nameSound){
		switch (nameSound) {
		case "startGame":
			audioSource.clip = sound_startGame;
			break;
		case "startTime":
			audioSource.clip = sound_startTime;
			break;
		case "goal":
			audioSource.clip = sound_Goal;
			break;
		}
		audioSource.Play();
	}

}
