/*
 * Runs a timed, networked race cycle over Photon events. The master client's locally owned
 * controller counts time down about once a second and sends time, state and track to the other
 * clients. When time reaches zero, state moves through 0 idle (60 s), 1 ready (10 s), 2 racing
 * (120 s) and 3 finished (3 s). State changes, joins, leaves, scores and finishes are raised as
 * events, and OnEventHandler turns each one into a method call. Those methods return unless this
 * photonView is mine, so only the local controller applies them.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using UnityEngine.SceneManagement;

/// <summary>
/// One race entrant. CompareTo orders entrants by score ascending, so Sort followed by Reverse puts
/// the highest score first and list index plus one becomes the place.
/// </summary>
public class Quest_Player_Data: System.IComparable {
    public string playfabID;
    public string username;
    public string avatar;
    public int score;
    public bool isEnd;

    public int playerTeam;
    public int playerTeam_Pos;
    public GameObject go;
    public bool isReady;

    public int CompareTo(object obj)
    {
        if (obj == null) return 1;

        Quest_Player_Data otherPlayer = obj as Quest_Player_Data;
        if (otherPlayer != null)
            return this.score.CompareTo(otherPlayer.score);
        else
            throw new System.ArgumentException("Object is not a Quest_Player_Data");

    }
}

public class Quest_Race_controller : Photon.MonoBehaviour {
    // The value of state while no race runs.
    public static class RaceState { public const int none = 0; }


	/// <summary>
	/// Update sets this to the controller whose photonView is mine, so other scripts reach the
	/// local player's race state.
	/// </summary>
	public static Quest_Race_controller instance;

    public Quest_Race_Start raceTrigger;

    public List<Quest_Player_Data> players = new List<Quest_Player_Data>();

	public int state = 0;
	public int time = 0;
	public int track = 0;
	public int track_prev = 0;
	
	private float time_Loop = 0f;

    private RaiseEventOptions eventOptions_cache = null;
    private RaiseEventOptions eventOptions_all = null;
    private RaiseEventOptions eventOptions_other = null;
    
	private string sceneName;

	/// <summary>
	/// These codes match the case labels in OnEventHandler, 1 to 10.
	/// </summary>
	private byte eventCode_timeTicker = 1;
	private byte eventCode_Reset = 2;
	private byte eventCode_toReady = 3;
	private byte eventCode_toStart = 4;
	private byte eventCode_toFinish = 5;
	private byte eventCode_changeTrack = 6;
	private byte eventCode_addPlayer = 7;
	private byte eventCode_removePlayer = 8;
	private byte eventCode_finishPlayer = 9;
	private byte eventCode_updatePlayer = 10;

	private bool isAddFootball = false;
	private bool isAddDerbi = false;

	void Start () {
		sceneName = SceneManager.GetActiveScene().name;

		// In these scenes and in the tutorial no race runs, so nothing is set up and no event
		// handler is subscribed.
		if(sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial)
		{
			return;
		}

        if (Quest_Window.instance.players.Count > 0)
        {
            for (int i = 0; i < Quest_Window.instance.players.Count; i++)
            {
                Quest_Player_Data p = new Quest_Player_Data();
                p.playfabID = Quest_Window.instance.players[i].playfabID;
                p.username = Quest_Window.instance.players[i].username;
                p.score = Quest_Window.instance.players[i].score;
                p.isEnd = Quest_Window.instance.players[i].isEnd;

                players.Add(p);
            }
            
        }
        // A car owned by another client gets no local control or physics. For the locally owned
        // car, Quest_Window's list is emptied once it has been copied.
        if (!photonView.isMine && SceneManager.GetActiveScene().name != "Garage" && !PlayerData.isTutorial)
		{
			GetComponent<RCC_CarControllerV3>().enabled = false;
			GetComponent<Rigidbody>().isKinematic = true;
		} else
		{
			Quest_Window.instance.players = new List<Quest_Player_Data>();
		}

		// Cached events are kept in the room cache, so clients that join later also receive them.
		// The all and other options send without caching, either to everyone or to everyone except
		// the sender.
		eventOptions_cache = new RaiseEventOptions();
		eventOptions_cache.CachingOption = EventCaching.AddToRoomCache;
		eventOptions_cache.Receivers = ReceiverGroup.All;
		eventOptions_cache.TargetActors = null;
		eventOptions_cache.InterestGroup= 0;

		eventOptions_all = new RaiseEventOptions();
		eventOptions_all.Receivers = ReceiverGroup.All;

		eventOptions_other = new RaiseEventOptions();
		eventOptions_other.Receivers = ReceiverGroup.Others;

		PhotonNetwork.OnEventCall += this.OnEventHandler;

		raceTrigger = Quest_Race_Start.instance;

		time = 60;

		if(Quest_HUD.instance)
		{
			Quest_HUD.instance.setup();
		}
	}

	void OnDestroy()
	{
		PhotonNetwork.OnEventCall -= this.OnEventHandler;
	}

	private void OnEventHandler(byte eventCode, object content, int senderId){

		switch(eventCode)
		{
		case 1:
			int[] timeData = content as int[];
			if(timeData == null || timeData.Length < 3)
			{
				break;
			}
			time = timeData[0];
			state = timeData[1];
			// A track index outside raceTrigger.tracks is ignored, while time and state still
			// apply.
			if(isValidTrack(timeData[2]))
			{
				track = timeData[2];
			}
			timeTick(time, state);
			break;
		case 2:
			reset(int.Parse(content.ToString()));
			break;
		case 3:
			toReady(int.Parse(content.ToString()));
			break;
		case 4:
			toStart(int.Parse(content.ToString()));
			break;
		case 5:
			toFinish(int.Parse(content.ToString()));
			break;
		case 6:
			int[] trackData = content as int[];
			if(trackData == null || trackData.Length < 2)
			{
				break;
			}
			changeTrack(trackData[0], trackData[1]);
			break;
		case 7:
			string[] playerData = content as string[];
			if(playerData == null || playerData.Length < 2)
			{
				break;
			}
			addPlayer(playerData[0], playerData[1]);
			break;
		case 8:
			removePlayer(content.ToString());
			break;
		case 9:
			string[] finishData = content as string[];
			if(finishData == null || finishData.Length < 3)
			{
				break;
			}
			finishPlayer(finishData[0], int.Parse(finishData[1]), int.Parse(finishData[2]));
			break;
		case 10:
			string[] updateScore = content as string[];
			if(updateScore == null || updateScore.Length < 3)
			{
				break;
			}
			updatePlayer(updateScore[0], int.Parse(updateScore[1]), int.Parse(updateScore[2]));
			break;
		}
	}

	/// <summary>
	/// With no start trigger known every index passes; otherwise the index must fit
	/// raceTrigger.tracks, for example only 0 to 2 with 3 tracks.
	/// </summary>
	private bool isValidTrack(int track_)
	{
		return raceTrigger == null || (track_ >= 0 && track_ < raceTrigger.tracks.Count);
	}

	void Update () {

		if(sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial)
		{
			// The is-added flags ensure each mode controller is added at most once, even while its
			// instance is still null.
			if(sceneName == "football" && Mode_Football_Controller.instance == null && PhotonNetwork.connected && photonView && photonView.isMine && !isAddFootball)
			{
				isAddFootball = true;
				gameObject.AddComponent<Mode_Football_Controller>();
			}
			
			if(sceneName == "derbi" && Mode_Derbi_Controller.instance == null && PhotonNetwork.connected && photonView && photonView.isMine && !isAddDerbi)
			{
				isAddDerbi = true;
				gameObject.AddComponent<Mode_Derbi_Controller>();
			}
			
			return;
		}

		if(instance == null && PhotonNetwork.connected && photonView && photonView.isMine)
		{
			instance = this;
		}

		if(Quest_StuntRace_Controller.instance == null && PhotonNetwork.connected && photonView && photonView.isMine)
		{
			Quest_StuntRace_Controller.instance = gameObject.AddComponent<Quest_StuntRace_Controller>();
		}

		if(Quest_HardArea_Controller.instance == null && PhotonNetwork.connected && photonView && photonView.isMine)
		{
			Quest_HardArea_Controller.instance = gameObject.AddComponent<Quest_HardArea_Controller>();
		}

		// Only the master client's own controller drives the clock; other clients follow its
		// ticks.
		if (PhotonNetwork.isMasterClient && photonView && photonView.isMine)
		{
			// Because the check is <= 1, a tick fires only once the accumulated time exceeds one
			// second, so ticks come slightly more than a second apart.
			if(time_Loop <= 1)
			{
				time_Loop += Time.deltaTime;
			} else
			{
				time_Loop = 0f;

				if(time > 0)
				{
					time--;
					int[]timeData = new int[]{time, state, track};
					PhotonNetwork.RaiseEvent(this.eventCode_timeTicker, timeData, false, eventOptions_other);
				}
				
				if(time <= 0)
				{
					time = 0;
					
					// An idle race starts only with at least two entrants; otherwise the 60-second
					// wait begins again.
					if(state == RaceState.none)
					{
						if(players.Count > 1)
						{
							nextState();
						} else
						{
							time = 60;
						}
						
					} else 
					{
						// In states 1 to 3, reaching zero always advances, so a race ends after
						// 120 s even if some entrants have not finished.
						nextState();
					}
				}
			}
		}
	}

	private void timeTick(int time_, int state_)
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

		time = time_;
		state = state_;
	}

	private void nextState()
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

		// Example: from state 3 the value becomes 4 and wraps to 0, and the round's cached events
		// are cleared before reset is raised.
		state++;

		if(state > 3)
		{
			state = 0;
		}

		switch(state)
		{
		case 0:
			// The last round's state and track events leave the room cache, so a late joiner replays only this round's.
			for(byte code = this.eventCode_Reset; code <= this.eventCode_changeTrack; code++)
			{
				PhotonNetwork.RaiseEvent(code, null, true, new RaiseEventOptions { CachingOption = EventCaching.RemoveFromRoomCache });
			}
			// Each state change is raised to all receivers, including this client, so the master's
			// own controller also runs reset, toReady, toStart or toFinish through OnEventHandler.
			PhotonNetwork.RaiseEvent(this.eventCode_Reset, state, true, eventOptions_cache);
			time = 60;
			break;
		case 1:
			PhotonNetwork.RaiseEvent(this.eventCode_toReady, state, true, eventOptions_cache);
			time = 10;
			break;
		case 2:
			PhotonNetwork.RaiseEvent(this.eventCode_toStart, state, true, eventOptions_cache);
			time = 120;
			break;
		case 3:
			PhotonNetwork.RaiseEvent(this.eventCode_toFinish, state, true, eventOptions_cache);
			time = 3;
			break;
		}
	}

	/// <summary>
	/// Enters the local player into the race by raising their PlayFab ID and name to everyone.
	/// Unlike the other cached events here, this one uses the global room cache.
	/// </summary>
	public void subscribe()
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

		string[] playerData = new string[]{PlayerData.PlayFabId, PlayerData.username};
		RaiseEventOptions eventOptions = new RaiseEventOptions();
		eventOptions.CachingOption = EventCaching.AddToRoomCacheGlobal;
		eventOptions.Receivers = ReceiverGroup.All;
		eventOptions.TargetActors = null;
		eventOptions.InterestGroup= 0;
		PhotonNetwork.RaiseEvent(eventCode_addPlayer, playerData, true, eventOptions);
	}

	public void unscribe()
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}
		
		// The removal is cached like the state events, and each receiver drops the ID in
		// removePlayer.
		PhotonNetwork.RaiseEvent(this.eventCode_removePlayer, PlayerData.PlayFabId, true, eventOptions_cache);
	}

	public void addPlayer(string playfabID, string username)
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

        Quest_Player_Data p = new Quest_Player_Data();
        p.playfabID = playfabID;
        p.username = username;
        Debug.Log("addPlayer: "+ playfabID + " OK!");
        Debug.Log("players == null: " + (players == null));

		// Duplicates are skipped, so a replayed or repeated join leaves one entry per PlayFab ID.
		bool isCanAdd = true;

		for(int i = 0; i < players.Count; i++)
		{
			if(players[i].playfabID == playfabID)
            {
				isCanAdd = false;
            }
        }

		if(isCanAdd)
        {
            players.Add(p);
        }

    }

    public void removePlayer(string playfabID)
    {
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

		Debug.Log("removePlayer: "+ playfabID);

        for (int i = 0; i < players.Count; i++)
        {
			if (players[i].playfabID == playfabID)
            {
				Debug.Log("removePlayer: "+ playfabID + " OK!");

                players.Remove(players[i]);
            }
        }
    }

	/// <summary>
	/// place is received but only score is stored; the list is then re-sorted so that indexes match
	/// places.
	/// </summary>
	public void updatePlayer(string playfabID, int place, int score)
    {
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                players[i].score = score;
            }
        }

        // Sort is ascending by score and Reverse makes the order descending; for example, scores
        // 3, 7, 5 become 7, 5, 3.
        players.Sort();
        players.Reverse();
    }
	/// <summary>
	/// Called for each checkpoint passed. It adds one point to the given player in this client's
	/// list, then sends the local player's score and list position to all clients. The list is not
	/// sorted here, but each receiving updatePlayer re-sorts it.
	/// </summary>
	public void wpPlayer(string playfabID)
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

		
        for (int i = 0; i < players.Count; i++)
        {
			if (players[i].playfabID == playfabID)
            {
				players[i].score++;
            }
        }
        int place = 0;
        int playerScore = 0;
		for (int i = 0; i < players.Count; i++)
        {
			if (players[i].playfabID == PlayerData.PlayFabId)
            {
				place = i + 1;
				playerScore = players[i].score;
			}
		}
		string[] updateScore = new string[]{PlayerData.PlayFabId, place.ToString(), playerScore.ToString()};
		PhotonNetwork.RaiseEvent(this.eventCode_updatePlayer, updateScore, true, eventOptions_all);
	}

	public void completePlayer()
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

		// Only a player whose main quest is this race reports a result.
		if(Quest_Player.instance == null || Quest_Player.instance.quest_main == null ||
           Quest_Player.instance.quest_main.id != raceTrigger.idQuest)
        {
            return;
        }

        int place = 0;
        int playerScore = 0;
		for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == PlayerData.PlayFabId)
            {
                place = i + 1;
				playerScore = players[i].score;
			}
		}

        // The place goes to Quest_Player.complete, and the finish is then raised so that every
        // client marks this player as ended.
        Quest_Player.instance.complete(true, 0, place);

		string[] finishData = new string[]{PlayerData.PlayFabId, place.ToString(), playerScore.ToString()};
		PhotonNetwork.RaiseEvent(this.eventCode_finishPlayer, finishData, true, eventOptions_cache);
	}

	public void finishPlayer(string playfabID, int place, int score)
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

		Debug.Log("Игрок " + playfabID + " завершил гонку на "+ place + " месте, очки "+score);

		int finished = 0;

		for (int i = 0; i < players.Count; i++)
        {
			if (players[i].playfabID == playfabID)
            {
                players[i].isEnd = true;
            }

			if(players[i].isEnd)
            {
				finished++;
            }
		}

		// When every entrant has finished during the race, the master moves to state 3 at once. An
		// empty list also counts as all finished, since 0 equals 0.
		if (state == 2 && PhotonNetwork.isMasterClient && finished == players.Count)
        {
            Debug.Log("Гонку закончили все игроки, так что завершаем ее");
            nextState();
        }
	}

	/// <summary>
	/// Brings a race participant to the start. It shows the countdown panel and activates the
	/// chosen track. It then places the car at the spawn point matching its list index and freezes
	/// the car until toStart.
	/// </summary>
	private void toReady(int state_)
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

        if (Quest_Player.instance == null || Quest_Player.instance.quest_main == null ||
            Quest_Player.instance.quest_main.id != raceTrigger.idQuest)
        {
            return;
        }
		Debug.Log ("гонка скоро начнется, приводим всех к старту");

		if(Quest_HUD.instance.isView){
			Quest_HUD.instance.clickView();
		}

		UI_Controller.instance.viewQuestPanel_Race(true);
		UI_Controller.instance.BG_Texture.SetActive(false);
		
		Quest_Panel_Race.instance.setup(1);
		UI_Controller.instance.btnQuest.SetActive(false);
        // setup ends by deactivating the track, so the track is activated again right after it and
        // once more a second later by setActiveTrack.
        raceTrigger.tracks[track].gameObject.SetActive(true);
        raceTrigger.tracks[track].setup();
        raceTrigger.tracks[track].gameObject.SetActive(true);
        Invoke("setActiveTrack", 1f);

        state = state_;
		time = 10;

        // The position is the player's index in players; if the player is not found it stays 0,
        // which is the first spawn point.
        int myPos = 0;

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == PlayerData.PlayFabId)
            {
                myPos = i;
            }
        }

		if(myPos < raceTrigger.tracks[track].spawnPoints.Count)
		{
			transform.position = raceTrigger.tracks[track].spawnPoints[myPos].position;
			transform.rotation = raceTrigger.tracks[track].spawnPoints[myPos].rotation;
		}

		
		GetComponent<RCC_CarControllerV3>().canControl = false;
		GetComponent<Rigidbody>().isKinematic = true;

		raceTrigger.isPlayerInTrigger = false;
		raceTrigger.gameObject.SetActive(false);
	}

    private void setActiveTrack()
    {
       
       
        raceTrigger.tracks[track].gameObject.SetActive(true);
        
        
    }

    private void toStart(int state_)
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

		Debug.Log ("старт гонки!");
		
		// state and time are set on every local controller, so non-participants also follow the
		// race clock.
		state = state_;
		time = 120;

		
		// Only a player in this race is released at its start, as toReady only brings them to it.
		if(Quest_Player.instance == null || Quest_Player.instance.quest_main == null ||
           Quest_Player.instance.quest_main.id != raceTrigger.idQuest)
        {
            return;
        }
		GetComponent<RCC_CarControllerV3>().canControl = true;
		GetComponent<RCC_CarControllerV3>().maxspeed = 120f;
		GetComponent<Rigidbody>().isKinematic = false;
		
	}

	private void toFinish(int state_)
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

		players.Sort();
		players.Reverse();
		
		int place = 0;
		int score = 0;
		for (int i = 0; i < players.Count; i++)
        {
			if(players[i].playfabID == PlayerData.PlayFabId)
			{
				place = (i + 1);
				score = players[i].score;
			}
		}
		
		Debug.Log ("конец гонки! Мое место: " + place +", очки: "+score);
		state = state_;
		time = 3;

		if (Quest_Player.instance.quest_main != null)
        {
			completePlayer();
		}
		
		// Every local player, entrant or not, raises a removal for their own ID when the race
		// ends.
		unscribe();
		
		UI_Controller.instance.btnQuest.SetActive(false);

        if (GoogleAnalyticsV3.instance)
        {
            GoogleAnalyticsV3.instance.LogEvent("game", "task", "Race_end", 1);
        }
	}

	/// <summary>
	/// Runs on each client's own controller when state returns to 0. It shows the start trigger,
	/// empties the entrant list, picks a new track and raises that track as a cached change for all
	/// clients.
	/// </summary>
	private void reset(int state_)
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

		Debug.Log("рестарт всех параметров гонки");

		raceTrigger.gameObject.SetActive(true);

		state = state_;
		time = 60;
		players = new List<Quest_Player_Data>();

		track_prev = track;
		// A repeat of the previous track is bumped to the next index and wrapped. For example,
		// with 3 tracks and previous track 2, a pick of 2 becomes 3 and then 0.
		track = Mathf.RoundToInt(AccountManager.GetRandom(raceTrigger.tracks.Count));

		if(track == track_prev)
		{
			track++;
		}

		if(track > raceTrigger.tracks.Count - 1)
		{
			track = 0;
		}

		int[] trackData = new int[]{track, track_prev};

		// Each client raises its own pick. The master's ticks also carry track, so clients take
		// the master's value on the next tick.
		PhotonNetwork.RaiseEvent(this.eventCode_changeTrack, trackData, true, eventOptions_cache);
	}

	public void changeTrack(int track_, int track_prev_)
	{
		if(!this || !photonView || !photonView.isMine)
		{
			return;
		}

		if(!isValidTrack(track_))
		{
			return;
		}

		track_prev = track_prev_;

		track = track_;

		Debug.Log ("Поменяли трек на: "+track);
	}

	/// <summary>
	/// Controllers for other players' cars only refresh the chat list. The locally owned controller
	/// also drops a leaver who had not finished and raises that removal for everyone. On the
	/// master, it also ends a race in which everyone left has finished.
	/// </summary>
	void OnPhotonPlayerDisconnected (PhotonPlayer otherPlayer)
    {
		if(!this || !photonView)
		{
			return;
		}

        if (!photonView.isMine)
        {
            
            UI_Chat.instance.updatePlayersInvoke();
            return;
        }

		UI_Chat.instance.updatePlayersInvoke();
		
		// The leaver is matched by the PlayfabID custom property on their Photon player.
		string playfabID = otherPlayer.CustomProperties["PlayfabID"].ToString();

		for(int i = 0; i < players.Count; i++)
		{

			if(players[i].playfabID == playfabID && !players[i].isEnd)
            {
				removePlayer(playfabID);
				PhotonNetwork.RaiseEvent(this.eventCode_removePlayer, playfabID, true, eventOptions_cache);
            }
		}

        int finished = 0;

        for (int i = 0; i < players.Count; i++)
        {


            if (players[i].isEnd)
            {
                finished++;
            }
        }

        if (state == 2 && PhotonNetwork.isMasterClient && finished == players.Count)
        {
            nextState();
            
        }

        UI_Map.instance.removeTargetFromMap(otherPlayer.CustomProperties["PlayfabID"].ToString());

    }
}
