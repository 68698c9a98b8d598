/*
 * Runs a networked stunt race on each player's car through Photon events. The master client's own
 * copy counts down time and steps state through 0 to 3, raising a cached event for each step, and
 * every client's own copy applies the events it receives. Player entries are added and removed by
 * cached room events, re-sorted on each score update, and used for spawn slots and places.
 * Handlers act only where photonView.isMine, so remote copies of a car ignore the events. track
 * indexes Quest_StuntRace_Start.tracks, and the Respawn, Track and Waypoint components read it and
 * feed progress back during a race.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon;

public class Quest_StuntRace_Controller : Photon.MonoBehaviour
{
    // The value of state while no race runs.
    public static class StuntRaceState { public const int none = 0; }

    /// <summary>
    /// Set in Update to the first controller whose view is the local player's while connected, so
    /// it refers to the local car's controller. It stays null in Garage, football, derbi and the
    /// tutorial, where Update returns early.
    /// </summary>
    public static Quest_StuntRace_Controller instance;

    public int state; // 0 - ожидание ( переодически проверяем кол-во игроков, если игроков в квесте нет, то прокручиваем таймер на минуту и проверяем еще раз, если есть, то переходим дальше ), 1 - все кампо (ты можешь проехать по карте и какое-то время потусить), 2 - в гонках, 3 - конец гонки
    /// <summary>
    /// Seconds left in the current state; the master decrements it once per tick and moves to the
    /// next state at zero.
    /// </summary>
    public int time;
    /// <summary>
    /// Index into raceTrigger.tracks for this round; a value from the network is accepted only when
    /// isTrackIndex holds.
    /// </summary>
    public int track;
    public int track_prev;

    public List<Quest_Player_Data> players = new List<Quest_Player_Data>();

    public Quest_StuntRace_Start raceTrigger;
    /// <summary>
    /// Accumulates frame time so that the master ticks about once a second.
    /// </summary>
    private float time_Loop;
    /// <summary>
    /// Cached in the room and sent to all, so later joiners replay state, track and roster events.
    /// eventOptions_all also reaches all but is not cached, and eventOptions_other skips the
    /// sender.
    /// </summary>
    private RaiseEventOptions eventOptions_cache;
    private RaiseEventOptions eventOptions_all;
    private RaiseEventOptions eventOptions_other;
    /// <summary>
    /// OnEventHandler matches these same numbers as literals, so a change here must be made there
    /// too. nextState clears the cache for the contiguous range 61 to 65.
    /// </summary>
    private byte eventCode_timeTicker = 60;
    private byte eventCode_Reset = 61;
    private byte eventCode_toReady = 62;
    private byte eventCode_toStart = 63;
    private byte eventCode_toFinish = 64;
    private byte eventCode_changeTrack = 65;
    private byte eventCode_addPlayer = 66;
    private byte eventCode_removePlayer = 67;
    private byte eventCode_finishPlayer = 68;
    private byte eventCode_updatePlayer = 69;
    private string sceneName;
    /// <summary>
    /// Copied from players.Count every Update; finishPlayer compares the finished count against it.
    /// </summary>
    public int playersCount;

    // Use this for initialization
    void Start()
    {
        // The scene name is cached and checked again in Update, so the race stays inert in these
        // scenes and in the tutorial.
        sceneName = SceneManager.GetActiveScene().name;

        if (sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial)
            return;

        // Copies the roster kept on Quest_Window into new entries, so the car starts with the
        // players known before it existed.
        if (Quest_Window.instance.players_StuntRace.Count > 0)
        {
            for (int i = 0; i < Quest_Window.instance.players_StuntRace.Count; i++)
            {
                Quest_Player_Data p = new Quest_Player_Data();

                p.playfabID = Quest_Window.instance.players_StuntRace[i].playfabID;
                p.username = Quest_Window.instance.players_StuntRace[i].username;
                p.score = Quest_Window.instance.players_StuntRace[i].score;
                p.isEnd = Quest_Window.instance.players_StuntRace[i].isEnd;

                players.Add(p);
            }
        }

        // Copies owned by other players lose car control and physics. The owned copy instead
        // empties the Quest_Window roster it has just copied.
        if (!photonView.isMine && SceneManager.GetActiveScene().name != "Garage" && !PlayerData.isTutorial)
        {
            GetComponent<RCC_CarControllerV3>().enabled = false;
            GetComponent<Rigidbody>().isKinematic = true;
        }
        else
        {
            Quest_Window.instance.players_StuntRace = new List<Quest_Player_Data>();
        }

        eventOptions_cache = new RaiseEventOptions();
        eventOptions_cache.CachingOption = EventCaching.AddToRoomCache;
        eventOptions_cache.Receivers = ReceiverGroup.All;
        eventOptions_cache.TargetActors = null;
        eventOptions_cache.InterestGroup = 0;

        eventOptions_all = new RaiseEventOptions();
        eventOptions_all.Receivers = ReceiverGroup.All;

        eventOptions_other = new RaiseEventOptions();
        eventOptions_other.Receivers = ReceiverGroup.Others;

        // Every copy subscribes, remote ones included, and OnDestroy unsubscribes so that a
        // destroyed car stops receiving events.
        PhotonNetwork.OnEventCall += this.OnEventHandler;

        raceTrigger = Quest_StuntRace_Start.instance;

        // The waiting state starts with a 60-second countdown.
        time = 60;



        if (Quest_HUD.instance)
            Quest_HUD.instance.setup();
    }

    void OnDestroy()
    {
        PhotonNetwork.OnEventCall -= this.OnEventHandler;
    }

    /// <summary>
    /// Array payloads are checked for type, length and nulls, and number strings go through
    /// TryParse, so a malformed event of those codes is dropped. Codes 61 to 64 carry the new state
    /// number as their content.
    /// </summary>
    void OnEventHandler(byte eventCode, object content, int senderId)
    {
        switch (eventCode)
        {
            // Master tick {time, state, track}: time and state are taken even when the track index
            // is rejected.
            case 60:
                int[] timeData = content as int[];
                if (timeData == null || timeData.Length < 3)
                    break;
                time = timeData[0];
                state = timeData[1];
                if (isTrackIndex(timeData[2]))
                    track = timeData[2];

                timeTick(time, state);
                break;
            case 61:
                reset(int.Parse(content.ToString()));
                break;
            case 62:
                toReady(int.Parse(content.ToString()));
                break;
            case 63:
                toStart(int.Parse(content.ToString()));
                break;
            case 64:
                toFinish(int.Parse(content.ToString()));
                break;
            case 65:
                int[] trackData = content as int[];
                if (trackData == null || trackData.Length < 2)
                    break;
                changeTrack(trackData[0], trackData[1]);
                break;
            case 66:
                string[] playerData = content as string[];
                if (playerData == null || playerData.Length < 2 || playerData[0] == null || playerData[1] == null)
                    break;
                addPlayer(playerData[0], playerData[1]);
                break;
            case 67:
                if (content == null)
                    break;
                removePlayer(content.ToString());
                break;
            case 68:
                string[] finish = content as string[];
                int finishPlace, finishScore;
                if (finish == null || finish.Length < 3 || finish[0] == null || !int.TryParse(finish[1], out finishPlace) || !int.TryParse(finish[2], out finishScore))
                    break;
                finishPlayer(finish[0], finishPlace, finishScore);
                break;
            case 69:
                string[] update = content as string[];
                int updatePlace, updateScore;
                if (update == null || update.Length < 3 || update[0] == null || !int.TryParse(update[1], out updatePlace) || !int.TryParse(update[2], out updateScore))
                    break;
                updatePlayer(update[0], updatePlace, updateScore);
                break;
            default:
                break;
        }
    }

    private bool isTrackIndex(int index)
    {
        // False until the start trigger is known; with three tracks, only 0, 1 and 2 pass.
        return raceTrigger != null && index >= 0 && index < raceTrigger.tracks.Count;
    }

    // Update is called once per frame
    void Update()
    {
        if (sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial)
            return;

        if (instance == null && (PhotonNetwork.connected && photonView && photonView.isMine))
            instance = this;

        if (players != null)
            playersCount = players.Count;

        // Only the master's own car drives the clock, and the other clients follow it through code
        // 60.
        if (PhotonNetwork.isMasterClient && photonView && photonView.isMine)
        {
            // A tick fires once time_Loop passes one second and then resets it to zero, dropping
            // the overshoot, so ticks come a little over a second apart.
            if (time_Loop <= 1f)
                time_Loop += Time.deltaTime;
            else
            {
                time_Loop = 0f;

                if (time > 0)
                {
                    time--;

                    // Sent unreliably, uncached and to the others only; each tick carries the full
                    // values, so the next tick replaces a lost one.
                    int[] timetick = new int[] { time, state, track };
                    PhotonNetwork.RaiseEvent(eventCode_timeTicker, timetick, false, eventOptions_other);
                }
                if (time <= 0)
                {
                    time = 0;

                    // While waiting, a round starts only once someone has subscribed; otherwise
                    // the 60-second wait restarts. Any other state advances as soon as its time
                    // runs out.
                    if (state == StuntRaceState.none)
                    {
                        if (players.Count > 0)
                            nextState(); // готовим гонку
                        else
                            time = 60;

                    }
                    else
                        nextState();
                }
            }
        }
    }

    void timeTick(int time_, int state_)
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        time = time_;
        state = state_;
    }

    void nextState()
    {
        // Moves state up by one, wrapping 3 back to 0, and raises the matching cached event to
        // all, the master included. It sets that state's length: 60 s waiting, 10 s getting ready,
        // the track's own time racing, and 3 s after the finish.
        if (!this || !photonView || !photonView.isMine)
            return;

        state++;
        if (state > 3)
            state = 0;

        switch (state)
        {
            case 0:
                // The last round's state and track events leave the room cache, so a late joiner replays only this round's.
                for (byte code = eventCode_Reset; code <= eventCode_changeTrack; code++)
                    PhotonNetwork.RaiseEvent(code, null, true, new RaiseEventOptions { CachingOption = EventCaching.RemoveFromRoomCache });
                PhotonNetwork.RaiseEvent(eventCode_Reset, state, true, eventOptions_cache);
                time = 60;
                break;
            case 1:
                PhotonNetwork.RaiseEvent(eventCode_toReady, state, true, eventOptions_cache);
                time = 10;
                break;
            case 2:
                PhotonNetwork.RaiseEvent(eventCode_toStart, state, true, eventOptions_cache);
                // The race length comes from the track chosen for this round.
                time = raceTrigger.tracks[track].time;
                break;
            case 3:
                PhotonNetwork.RaiseEvent(eventCode_toFinish, state, true, eventOptions_cache);
                time = 3;
                break;
        }
    }

    // Юзер заходит на поле
    public void subscribe()
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        // {PlayFab ID, username} is the shape the code 66 handler requires.
        string[] strings = new string[] {
            PlayerData.PlayFabId,
            PlayerData.username
        };

        // Global room caching keeps this join in the room cache for later arrivals; unscribe
        // undoes it with a code 67 event.
        RaiseEventOptions opt = new RaiseEventOptions();
        opt.CachingOption = EventCaching.AddToRoomCacheGlobal;
        opt.Receivers = ReceiverGroup.All;
        opt.TargetActors = null;
        opt.InterestGroup = 0;

        PhotonNetwork.RaiseEvent(eventCode_addPlayer, strings, true, opt);
    }

    // Юзер выходит с поля
    public void unscribe()
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        // Cached too, so late joiners also see the player leave.
        PhotonNetwork.RaiseEvent(eventCode_removePlayer, PlayerData.PlayFabId, true, eventOptions_cache);
    }

    public void addPlayer(string playfabID, string username)
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        Quest_Player_Data player = new Quest_Player_Data();
        player.playfabID = playfabID;
        player.username = username;

        Debug.Log("addPlayer: " + playfabID + " OK!");
        Debug.Log("players == null: " + (players == null));
        // A PlayFab ID already in the list is skipped, so a replayed or repeated join adds only
        // one entry.
        bool isAdd = true;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
                isAdd = false;
        }
        if (isAdd)
            players.Add(player);
    }

    public void removePlayer(string playfabID)
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        Debug.Log("removePlayer: " + playfabID);

        // Removes the entry matching the PlayFab ID; an unknown ID leaves the list unchanged.
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                Debug.Log("removePlayer: " + playfabID + " OK!");
                players.Remove(players[i]);
            }
        }
    }

    public void updatePlayer(string playfabID, int place, int score)
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
                players[i].score = score;
        }

        // Sort uses Quest_Player_Data's default ordering and Reverse flips it. List index plus one
        // then serves as the place in wpPlayer, completePlayer and toFinish, and as the spawn slot
        // in spawnBeforeStart.
        players.Sort();
        players.Reverse(); // переворачиваем
    }

    public void wpPlayer(string playfabID)
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        // The track calls this when the local player passes a waypoint. It adds one point, then
        // reports the local place and score to all with an uncached code 69 event, whose handler
        // re-sorts each list.
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                players[i].score++;
            }
        }

        int place = 0;
        int score = 0;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == PlayerData.PlayFabId)
            {
                // The place is the 1-based list index, and 0 if the local player is missing from
                // the list.
                place = i + 1;
                score = players[i].score;

                GetComponent<Quest_StuntRace_Respawn>().waypoint = raceTrigger.tracks[track].waypoint_curr;
            }
        }
        string[] strings = new string[] {
            PlayerData.PlayFabId,
            place.ToString(),
            score.ToString()
        };
        PhotonNetwork.RaiseEvent(eventCode_updatePlayer, strings, true, eventOptions_all);
    }

    /// <summary>
    /// Both getters need raceTrigger and a valid track; Quest_StuntRace_Respawn polls them every
    /// frame during a race.
    /// </summary>
    public Transform getCurrWP()
    {
        return raceTrigger.tracks[track].waypoint_curr;
    }

    public Transform getCurrWPCheck()
    {
        return raceTrigger.tracks[track].waypoint_forCheck;
    }

    public void completePlayer()
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        // Only a player whose main quest is this race's quest completes it; anyone else sends
        // nothing.
        if (Quest_Player.instance == null || Quest_Player.instance.quest_main == null || Quest_Player.instance.quest_main.id != raceTrigger.idQuest)
            return;

        int place = 0;
        int score = 0;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == PlayerData.PlayFabId)
            {
                place = i + 1;
                score = players[i].score;
            }
        }

        // Passes the place taken from list order to the quest system.
        Quest_Player.instance.complete(true, 0, place);

        string[] strings = new string[] {
            PlayerData.PlayFabId,
            place.ToString(),
            score.ToString()
        };
        // The cached finish event lets every client, and any later joiner, mark this player done.
        PhotonNetwork.RaiseEvent(eventCode_finishPlayer, strings, true, eventOptions_cache);
    }

    public void finishPlayer(string playfabID, int place, int score)
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        Debug.Log("Игрок " + playfabID + " завершил гонку на " + place + " месте, очки " + score);

        // One pass marks the finisher, returns the local player to the world if it is them, and
        // counts the finished entries.
        int completeCount = 0;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                players[i].isEnd = true;

                if (players[i].playfabID == PlayerData.PlayFabId)
                    spawnAfterFinish();
            }
            if (players[i].isEnd)
                completeCount++;
        }

        // The track stays visible until the count reaches playersCount; with 3 players and 2 done
        // it stays active, and with 3 done it is hidden.
        raceTrigger.tracks[track].gameObject.SetActive(completeCount != playersCount);
        // When the last racer finishes, the master ends the race without waiting out the track
        // time, and nextState moves from 2 to 3.
        if (state == 2 && PhotonNetwork.isMasterClient && completeCount == playersCount)
        {
            Debug.Log("Гонку закончили все игроки, так что завершаем ее");
            nextState(); // если игрок финишировал и он последний, то принудительно запускаем след state(тут state = 3)
        }
    }

    // готовимся к гонке
    private void toReady(int state_)
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        // Players outside the race quest ignore the ready step, so only participants are moved to
        // the start.
        if (Quest_Player.instance == null || Quest_Player.instance.quest_main == null || Quest_Player.instance.quest_main.id != raceTrigger.idQuest)
            return;

        Debug.LogError("гонка скоро начнется, приводим всех к старту");

        if (Quest_HUD.instance.isView)
            Quest_HUD.instance.clickView();

        UI_Controller.instance.viewQuestPanel_Race(true);
        UI_Controller.instance.BG_Texture.SetActive(false);
        Quest_Panel_Race.instance.setup(2);

        UI_Controller.instance.btnQuest.SetActive(false);
        // setup ends by deactivating the track object, so it is switched on again at once.
        // setActiveTrack repeats the same sequence one second later.
        raceTrigger.tracks[track].gameObject.SetActive(true);
        raceTrigger.tracks[track].setup();
        raceTrigger.tracks[track].gameObject.SetActive(true);

        Invoke("setActiveTrack", 1f);

        state = state_;
        time = 10;

        // Puts the car on the spawn slot matching its list index and freezes it until toStart.
        spawnBeforeStart();

        // The start trigger is hidden during the race, and reset shows it again.
        raceTrigger.isPlayerInTrigger = false;
        raceTrigger.gameObject.SetActive(false);
    }

    void setActiveTrack()
    {
        raceTrigger.tracks[track].gameObject.SetActive(true);
        raceTrigger.tracks[track].setup();
        raceTrigger.tracks[track].gameObject.SetActive(true);
    }

    // запускаем гонку
    private void toStart(int state_)
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        Debug.Log("старт гонки!");

        state = state_;
        time = raceTrigger.tracks[track].time;

        // Only a player in this race is released at its start, as toReady only brings them to it.
        if (Quest_Player.instance == null || Quest_Player.instance.quest_main == null || Quest_Player.instance.quest_main.id != raceTrigger.idQuest)
            return;

        // Gives control back, sets the maximum speed to 120 and re-enables physics.
        GetComponent<RCC_CarControllerV3>().canControl = true;
        GetComponent<RCC_CarControllerV3>().maxspeed = 120f;
        GetComponent<Rigidbody>().isKinematic = false;

        raceTrigger.tracks[track].gameObject.SetActive(true);
        // setup marks all waypoints incomplete and shows only the first two, so each race starts
        // from the first checkpoint.
        raceTrigger.tracks[track].setup();
        raceTrigger.tracks[track].gameObject.SetActive(true);

        GetComponent<Quest_StuntRace_Respawn>().waypoint = raceTrigger.tracks[track].waypoint_curr;
    }

    // заканчиваем гонку
    private void toFinish(int state_)
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        // Orders the list the same way updatePlayer does. The place found here is only logged, and
        // completePlayer works it out again.
        players.Sort();
        players.Reverse(); // переворачиваем

        int place = 0;
        int score = 0;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == PlayerData.PlayFabId)
            {
                place = i + 1;
                score = players[i].score;
            }
        }

        Debug.Log("конец гонки! Мое место: " + place + ", очки: " + score);

        state = state_;
        time = 3;

        // completePlayer checks the quest itself, so a non-participant sends no finish event.
        if (Quest_Player.instance.quest_main != null)
            completePlayer(); // если выполнил квест, то завершаем его

        // Takes this player off every client's roster with a cached code 67 event.
        unscribe(); // завершаем свое участие в гонке

        UI_Controller.instance.btnQuest.SetActive(false);

        if (GoogleAnalyticsV3.instance)
            GoogleAnalyticsV3.instance.LogEvent("game", "task", "Stun_end", 1);
    }

    void spawnBeforeStart()
    {
        Debug.LogError("spawnBeforeStart");

        // Adds a Respawn component for falls during the race, and spawnAfterFinish removes it.
        gameObject.AddComponent<Quest_StuntRace_Respawn>();

        int myPos = 0;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == PlayerData.PlayFabId)
            {
                myPos = i;
            }
        }
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<RCC_CarControllerV3>().canControl = false;
        // The spawn slot is the player's list index, and a player absent from the list takes slot
        // 0. The track needs at least as many spawn points as players; these are the children of
        // its first waypoint.
        transform.position = raceTrigger.tracks[track].spawnPoints[myPos].position;
        transform.rotation = raceTrigger.tracks[track].spawnPoints[myPos].rotation;
    }

    void spawnAfterFinish()
    {
        Debug.LogError("spawnAfterFinish");

        if (gameObject.GetComponent<Quest_StuntRace_Respawn>())
            Destroy(gameObject.GetComponent<Quest_StuntRace_Respawn>());

        raceTrigger.disableAllTracks();
        ChooserMat[] chooserMats = FindObjectsOfType<ChooserMat>();

        Vector3 pos = RCC_PhotonDemo.instance.spawnPoint.GetChild(0).position;
        Quaternion quat = Quaternion.identity;
        bool isFree = true;

        // Takes the first child of the demo spawn point that is at least 10 units from every
        // ChooserMat. If child 0 is 4 units from one, child 1 is tried; if none is free, the last
        // child is used.
        for (int i = 0; i < RCC_PhotonDemo.instance.spawnPoint.childCount; i++)
        {
            pos = RCC_PhotonDemo.instance.spawnPoint.GetChild(i).position;
            quat = RCC_PhotonDemo.instance.spawnPoint.GetChild(i).rotation;

            isFree = true;
            for (int j = 0; j < chooserMats.Length && isFree; j++)
            {
                if (Vector3.Distance(pos, chooserMats[j].transform.position) < 10f)
                    isFree = false;
                else
                    isFree = true;
            }

            if (isFree)
                break;
        }

        // The body is made kinematic for the teleport and then released.
        GetComponent<Rigidbody>().isKinematic = true;
        transform.position = pos;
        transform.rotation = quat;
        GetComponent<Rigidbody>().isKinematic = false;
    }

    // рестарт гонки
    private void reset(int state_)
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        Debug.Log("рестарт всех параметров гонки");

        raceTrigger.gameObject.SetActive(true);

        state = state_;
        time = 60;



        // A new round starts with an empty roster.
        players = new List<Quest_Player_Data>();


        track_prev = track;
        // A random track is drawn and stepped past the previous one. With 3 tracks, a previous
        // track of 2 and a draw of 2 give 3, which wraps to 0.
        track = Mathf.RoundToInt(AccountManager.GetRandom(raceTrigger.tracks.Count));

        if (track == track_prev)
            track++;

        if (track > raceTrigger.tracks.Count - 1)
            track = 0;


        int[] trackData = new int[] { track, track_prev };
        // Caches {track, previous track} for all clients, and changeTrack applies it when the
        // index is valid.
        PhotonNetwork.RaiseEvent(eventCode_changeTrack, trackData, true, eventOptions_cache);
    }

    public void changeTrack(int track_, int track_prev_)
    {
        if (!this || !photonView || !photonView.isMine)
            return;

        // An index outside tracks is ignored, and so is any index before the start trigger is
        // known.
        if (!isTrackIndex(track_))
            return;

        track_prev = track_prev_;
        track = track_;

        Debug.Log("Поменяли трек на: " + track);
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (!this || !photonView)
            return;

        // Remote car copies only refresh the chat's player list.
        if (!photonView.isMine)
        {
            UI_Chat.instance.updatePlayersInvoke();
            return;
        }


        // проверяем игроков квеста, если кто-то из игроков отсутствует, то принудительно удаляем его
        UI_Chat.instance.updatePlayersInvoke();

        // The leaver's PlayFab ID comes from its custom property. An unfinished entry is removed
        // locally and its removal is cached for all. A finished entry stays in the list, so it
        // still counts.
        string playfabID = otherPlayer.CustomProperties["PlayfabID"].ToString();

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                if (!players[i].isEnd)
                {
                    removePlayer(playfabID);
                    PhotonNetwork.RaiseEvent(eventCode_removePlayer, playfabID, true, eventOptions_cache);
                }
            }
        }

        int completeCount = 0;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].isEnd)
                completeCount++;
        }

        // Compares with players.Count directly, because playersCount changes only in Update.
        if (state == 2 && PhotonNetwork.isMasterClient && completeCount == players.Count)
        {
            nextState(); // если игрок финишировал и он последний, то принудительно запускаем след state(тут state = 3)
        }






        // Only the owned copy removes the leaver's map marker.
        UI_Map.instance.removeTargetFromMap(otherPlayer.CustomProperties["PlayfabID"].ToString());
    }

}
