/*
 * Runs a networked car-football match over Photon room events. The master client gives each
 * joining player a team and a slot, runs the countdown, and broadcasts state changes, ticks,
 * goals, half ends and the result. Every client applies these in OnEventHandler. gameState goes
 * from 1 (waiting for players) to 2 (pre-game countdown) to 3 (in play); 4 is the pause after a
 * goal or a half, and 5 follows the end. A non-master restores cached match data from Quest_Window
 * in start_continue, while Update calls init once the owned view is connected. Ball hits go to the
 * master, which applies the force, and car hits go to the hit player's client.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SceneManagement;


public class Mode_Football_Controller : Photon.MonoBehaviour
{

    /// <summary>
    /// Set only in init. OnEventHandler ignores events while it is null, and Update uses null as
    /// the signal to call init.
    /// </summary>
    public static Mode_Football_Controller instance;

    /// <summary>
    /// The entry in players whose playfabID equals the local PlayerData.PlayFabId.
    /// endGame(int,string) and the two reset methods read it directly.
    /// </summary>
    Quest_Player_Data myPlayer;
    public List<Quest_Player_Data> players;

    /// <summary>
    /// Reward per point in endGame(int,string). A player with 3 goals gets 3 * 1000 = 3000, and one
    /// with 0 goals is counted as 1 point, so gets 1000.
    /// </summary>
    public int money_def = 1000;

    /// <summary>
    /// time is the current half, counted from 1, and time_max is the number of halves.
    /// time_Timer_Max is the number of seconds loaded into timer at kick-off and after each half.
    /// </summary>
    public int time = 1, time_max = 2, time_Timer_Max = 100;

    /// <summary>
    /// Whole seconds left in the lobby countdown or the half. Only the master decrements it; other
    /// clients receive it through eventCode_timeTicker.
    /// </summary>
    public int timer;
    /// <summary>
    /// Collects Time.deltaTime until it passes 1, so each tick of timer comes a little over one
    /// second after the last.
    /// </summary>
    public float timer_Loop;
    public bool isTimer;

    /// <summary>
    /// score[0] is team 1, shown as blue, and score[1] is team 2, shown as red. getWinner compares
    /// the two.
    /// </summary>
    public int[] score = new int[2];

    /// <summary>
    /// Lets only the first goal event after a restart count. addGoal, addAutoGoal, endTime and
    /// endGame clear it, and the reset methods set it again.
    /// </summary>
    public bool isCanAddGoal = true;
    public List<string> playerNameGoals;

    public Transform ballSpawn;
    public GameObject ball;

    /// <summary>
    /// Each RaiseEvent in this class uses one of these codes, and OnEventHandler switches on the
    /// same constants.
    /// </summary>
    const byte eventCode_timeTicker = 70, eventCode_addPlayer = 71, eventCode_removePlayer = 72, eventCode_setState = 73, eventCode_goal = 74, eventCode_endTime = 75, eventCode_endGame = 76, eventCode_AutoGoal = 77, eventCode_HitBall = 78, eventCode_HitPlayer = 79;

    public int gameState;

    /// <summary>
    /// Built in start_continue. The cache options keep events in the room so players who join later
    /// replay them. With AddToRoomCacheGlobal, cached events stay after the sender leaves.
    /// eventOptions_other excludes the sender.
    /// </summary>
    RaiseEventOptions eventOptions_cache, eventOptions_cache_global, eventOptions_all, eventOptions_other;

 /// <summary>
 /// The master sets up at once. Another client marks itself as waiting for cached info, which keeps
 /// Update from calling init, repairs its car and returns, leaving setup to a later start_continue
 /// call.
 /// </summary>
 void Start()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            isWaitForGetCacheInfo = true;
            GetComponent<VehicleDamage>().Repair(string.Empty); // авто ремонт при начале матча.
            return;
        }

        start_continue();
    }

    /// <summary>
    /// Does the shared setup. It restores any cached match from Quest_Window, builds the event
    /// options, subscribes OnEventHandler, then clears isWaitForGetCacheInfo so Update may call
    /// init.
    /// </summary>
    public void start_continue()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            // Only a non-master builds the hit-sensor child here, placed at the car's origin and
            // linked back to this controller.
            hitSensorPrefab = Resources.Load("Other/HitSensor") as GameObject;
            hitSensorGO = Instantiate(hitSensorPrefab);
            hitSensorGO.transform.parent = transform;
            hitSensorGO.transform.localPosition = Vector3.zero;
            hitSensorGO.GetComponent<Mode_Football_HitSensor>().controller = this; // контролер с всеми данны
        }
        ballSpawn = GameObject.Find("ballSpawnPos").transform;

        players = new List<Quest_Player_Data>();
        score = new int[2];
        playerNameGoals = new List<string>();

        // Copies each cached player into a new entry, then restores score, timer and half before
        // setState, as the existing comment notes.
        if (Quest_Window.instance.football_players.Count > 0)
        {
            for(int i = 0; i < Quest_Window.instance.football_players.Count; i++)
            {
                Quest_Player_Data player = new Quest_Player_Data();
                player.playfabID = Quest_Window.instance.football_players[i].playfabID;
                player.username = Quest_Window.instance.football_players[i].username;
                player.avatar = Quest_Window.instance.football_players[i].avatar;
                player.score = Quest_Window.instance.football_players[i].score;

                player.playerTeam = Quest_Window.instance.football_players[i].playerTeam;
                player.playerTeam_Pos = Quest_Window.instance.football_players[i].playerTeam_Pos;

                players.Add(player);
            }
            // The score and the half are taken first, so that the game state shows them.
            if (Quest_Window.instance.football_score.Length > 0)
            {
                score = Quest_Window.instance.football_score;
            }

            timer = Quest_Window.instance.football_timer;
            time = Quest_Window.instance.football_time;
            setState(Quest_Window.instance.football_state);
        }

        // Clears the cached football data so it is not applied a second time.
        Quest_Window.instance.resetFootball();

        // Before play starts, the local player's entry is marked ready. During play, addPlayer
        // leaves newcomers not ready.
        if (gameState < 3)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if(players[i].playfabID == PlayerData.PlayFabId)
                {
                    players[i].isReady = true;
                    myPlayer = players[i];
                }
            }
        }

        // Outside the garage and the tutorial, another player's car is not simulated here: its
        // controller is off and its body kinematic.
        if (!photonView.isMine) // if other player car
        {
            if (SceneManager.GetActiveScene().name != "Garage" && !PlayerData.isTutorial)
            {
                GetComponent<RCC_CarControllerV3>().enabled = false;
                GetComponent<Rigidbody>().isKinematic = true;
            }
        }

        eventOptions_cache = new RaiseEventOptions();
        eventOptions_cache.CachingOption = EventCaching.AddToRoomCache;
        eventOptions_cache.Receivers = ReceiverGroup.All;
        eventOptions_cache.TargetActors = null;
        eventOptions_cache.InterestGroup = 0;

        eventOptions_cache_global = new RaiseEventOptions();
        eventOptions_cache_global.CachingOption = EventCaching.AddToRoomCacheGlobal;
        eventOptions_cache_global.Receivers = ReceiverGroup.All;
        eventOptions_cache_global.TargetActors = null;
        eventOptions_cache_global.InterestGroup = 0;

        eventOptions_all = new RaiseEventOptions();
        eventOptions_all.Receivers = ReceiverGroup.All;

        eventOptions_other = new RaiseEventOptions();
        eventOptions_other.Receivers = ReceiverGroup.Others;

        // Subscribed only after the option objects exist, because handlers such as addPlayer may
        // raise events with them.
        PhotonNetwork.OnEventCall += this.OnEventHandler;

        isWaitForGetCacheInfo = false;
        // Lets resetPositionAfterGoal and resetPositionAfterTime mark myPlayer ready.
        isAfterContinue = true;

        if(gameState == 3)
        {
            UI_Controller.instance.closeUI();
        }
    }

    /// <summary>
    /// Sets instance. If this client is the master and the only player in the room, it registers
    /// itself with a team and slot from getAvailableTeamAndPos. It then sets state 1, or state 2
    /// straight away when isTest_ForAlone is set. Both go to the global room cache so later joiners
    /// replay them.
    /// </summary>
    private void init()
    {
        instance = this;
        if (PhotonNetwork.isMasterClient && PhotonNetwork.playerList.Length == 1)
        {
            int[] team = getAvailableTeamAndPos();

            string[] param = new string[5] { PlayerData.PlayFabId, PlayerData.username, PlayerData.avatar, team[0].ToString(), team[1].ToString()};
            Debug.LogError("add me");
            PhotonNetwork.RaiseEvent(eventCode_addPlayer, param, true, eventOptions_cache_global);

            if (!isTest_ForAlone)
                PhotonNetwork.RaiseEvent(eventCode_setState, 1, false, eventOptions_cache_global);
            else
                PhotonNetwork.RaiseEvent(eventCode_setState, 2, false, eventOptions_cache_global);
        }


    }

    /// <summary>
    /// Called for every Photon event, including cached ones replayed on join. It returns if this
    /// object is destroyed or init has not yet set instance.
    /// </summary>
    private void OnEventHandler(byte eventCode, object content, int senderId)
    {
        if (!this || !this.gameObject) { return; }

        if (instance == null) { return; }
        switch (eventCode)
        {
            case eventCode_timeTicker: // time ticker
                // Ticks are sent to others only, because the master already updated its own timer
                // in Update.
                timer = (int)content;
                updateTimer();
                break;

            case eventCode_addPlayer: // player connect
                string[] info = content as string[];
                // The array holds playfabID, username, avatar, team and slot, in the order built
                // by init and OnPhotonPlayerConnected.
                addPlayer(info[0], info[1], info[2], info[3], info[4]);

                if (gameState < 3)
                {
                    for (int i = 0; i < players.Count; i++)
                    {
                        if (players[i].playfabID == PlayerData.PlayFabId)
                        {
                            players[i].isReady = true;
                            myPlayer = players[i];
                        }
                    }
                }

                break;
            case eventCode_removePlayer: // player disconnect
                removePlayer((string)content);
                // Any player not on team 1 is counted as team 2 here.
                int countTeam1 = 0;
                int countTeam2 = 0;
                for(int i = 0; i < players.Count; i++)
                {
                    if (players[i].playerTeam == 1)
                        countTeam1++;
                    else countTeam2++;
                }

                // The master alone ends a game in play (3, or 4 after a goal or a half), as endGame
                // sends a cached event to all; in the lobby removePlayer goes back to waiting.
                if (!isTest_ForAlone && PhotonNetwork.isMasterClient && (gameState == 3 || gameState == 4))
                if(players.Count == 1 || ( countTeam2 == 0 || countTeam1 == 0))
                {
                    endGame();
                }

                // A master without a ball reference spawns the ball over the network and then
                // places it at (0, 15, 0). ballPos, the last seen ball position, is only the spawn
                // argument.
                if (PhotonNetwork.isMasterClient && ball == null)
                {
                    ball = PhotonNetwork.Instantiate("PhotonObjs/Ball", ballPos, ballSpawn.rotation, 0);
                    ball.transform.position = new Vector3(0, 15, 0);
                    ball.GetComponent<Rigidbody>().isKinematic = false;
                }
                break;
            case eventCode_setState: // game state change
                setState((int)content);
                break;
            case eventCode_goal: // goal
                addGoal((string)content);
                UI_FootBall.instance.playSound("goal");
                break;
            case eventCode_AutoGoal: // autogoal
                addAutoGoal((string)content);
                UI_FootBall.instance.playSound("goal");
                break;
            case eventCode_endTime: // time end
                endTime((int)content);
                break;
            case eventCode_endGame: // game end
                string[] data = content as string[];
                endGame(int.Parse(data[0]), data[1]);
                // Set after the end screen. The Update timer branches test only states 2 and 3, so
                // state 5 stops them.
                gameState = 5;
                break;
            case eventCode_HitBall: // Ball Hit
                string[] hitInfo = content as string[];
                if (PhotonNetwork.isMasterClient)
                {
                    // The array holds force, hitter ID, then x, y and z. Each is parsed with the
                    // invariant culture to match how hitBallSend formatted it. Only the master
                    // moves the ball.
                    hitBall(float.Parse(hitInfo[0], CultureInfo.InvariantCulture), hitInfo[1], new Vector3(float.Parse(hitInfo[2], CultureInfo.InvariantCulture), float.Parse(hitInfo[3], CultureInfo.InvariantCulture), float.Parse(hitInfo[4], CultureInfo.InvariantCulture)));
                }
                break;

            case eventCode_HitPlayer: // Player Hit
                string[] hitPlayerInfo = content as string[];

                // Only the client named first in the array reacts. It finds the hitter's car in
                // cars, filled at kick-off, and applies damage from that car's position. This
                // needs at least two cars.
                if(PlayerData.PlayFabId == hitPlayerInfo[0])
                if (GetComponent<VehicleDamage>() && cars != null && cars.Length > 1)
                {
                    for (int i = 0; i < cars.Length; i++)
                    {
                        if(cars[i].playfabID == hitPlayerInfo[1])
                        {
                            GetComponent<VehicleDamage>().hitPlayer(float.Parse(hitPlayerInfo[2], CultureInfo.InvariantCulture), cars[i].transform.position);
                        }
                    }
                }
                break;
        }
    }


    /// <summary>
    /// Sends the target ID, this player's ID and the force to everyone else, so the sender never
    /// damages itself.
    /// </summary>
    public void hitPlayerSend(string toPlayer, float force)
    {
        string[] param = new string[3] { toPlayer, PlayerData.PlayFabId, force.ToString(CultureInfo.InvariantCulture)};
        PhotonNetwork.RaiseEvent(eventCode_HitPlayer, param, true, eventOptions_other);
    }

    /// <summary>
    /// A non-master rounds force and position to whole numbers before sending: a force of 12.6
    /// becomes "13" and x = -3.4 becomes "-3". The master calls hitBall directly with full
    /// precision.
    /// </summary>
    public void hitBallSend(float force, Vector3 pos)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            string[] param = new string[5] { Mathf.RoundToInt(force).ToString(CultureInfo.InvariantCulture), PlayerData.PlayFabId, Mathf.RoundToInt(pos.x).ToString(CultureInfo.InvariantCulture), Mathf.RoundToInt(pos.y).ToString(CultureInfo.InvariantCulture), Mathf.RoundToInt(pos.z).ToString(CultureInfo.InvariantCulture) };
            PhotonNetwork.RaiseEvent(eventCode_HitBall, param, true, eventOptions_other);
        }
        else
        {
            hitBall(force, PlayerData.PlayFabId, pos);
        }
    }

    /// <summary>
    /// Records the last player to touch the ball, then applies an explosion force of force *
    /// hitForceK at hitPos with radius 10. A speed of 12 gives 12 * 1000 = 12000. ball must already
    /// be set.
    /// </summary>
    private void hitBall(float force, string playfabID, Vector3 hitPos)
    {
        ball.GetComponent<Mode_Football_Ball>().playerID = playfabID;
        ball.GetComponent<Rigidbody>().AddExplosionForce(force*hitForceK, hitPos, 10);
    }

    /// <summary>
    /// State 1 shows the lobby with a waiting message. State 2 shows the lobby and starts a
    /// 60-second countdown. State 3 starts play. Any other value is only stored.
    /// </summary>
    public void setState(int state)
    {
        gameState = state;

        switch (gameState)
        {
            case 1:
                UI_Controller.instance.openWindow("FootballMode");
                UI_FootBall.instance.viewWindow("Lobby");

                UI_FootBall.instance.setMessageInLobby("ОЖИДАЕМ ИГРОКОВ");
                break;
            case 2:
                UI_Controller.instance.openWindow("FootballMode");
                UI_FootBall.instance.viewWindow("Lobby");
                timer = 60;
                isTimer = true;
                break;
            case 3:
                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].playfabID == PlayerData.PlayFabId)
                    {
                        players[i].isReady = true;
                        myPlayer = players[i];
                    }
                }
                Debug.LogError("check myPlayer: " + (myPlayer != null));

                // Every car in the scene is collected. If there are two or more, each car's marker
                // sprite is coloured blue for the local player's team and red for the other.
                cars = FindObjectsOfType<CarInnerCharacteristics>();

                 if (cars.Length > 1)
                   for (int i = 0; i < cars.Length; i++)
                    {
                        // A car whose player is not listed (or with no player of mine yet) keeps its colour.
                        if (getPlayer(cars[i].playfabID) == null || myPlayer == null)
                        {
                            continue;
                        }
                        if (getPlayer(cars[i].playfabID).playerTeam == myPlayer.playerTeam)
                        {
                            cars[i].transform.FindChild("Player/GameObject").GetComponent<SpriteRenderer>().color = Color.blue;
                        }
                        else
                        {
                            cars[i].transform.FindChild("Player/GameObject").GetComponent<SpriteRenderer>().color = Color.red;
                        }
                    }

                UI_FootBall.instance.playSound("startGame");
                // Only the owner of this car moves it to its slot.
                if (photonView.isMine)
                {
                    checkPosition();
                }
                timer = time_Timer_Max;
                isTimer = true;
                UI_FootBall_Stat.instance.time.text = "" + time + "/" + time_max;
                UI_FootBall_Stat.instance.score_blue.text = "" + score[0];
                UI_FootBall_Stat.instance.score_red.text = "" + score[1];
                UI_Controller.instance.closeUI();
                // Driving is enabled only for a registered, ready local player. A late joiner
                // waits until a reset after a goal or a half marks it ready.
                if (myPlayer != null && myPlayer.isReady)
                {
                    GetComponent<RCC_CarControllerV3>().canControl = true;
                    if (photonView.isMine)
                    {
                        GetComponent<Rigidbody>().isKinematic = false;
                    }
                }

                // Only the master creates the ball, and only while it has none.
                if (PhotonNetwork.isMasterClient && ball == null)
                {
                    ball = PhotonNetwork.Instantiate("PhotonObjs/Ball", ballPos, ballSpawn.rotation, 0);
                    ball.transform.position = new Vector3(0, 15, 0);
                    ball.GetComponent<Rigidbody>().isKinematic = false;
                }
                break;
        }
    }

    /// <summary>
    /// Finds the local player's spawn point as child 3 * (team - 1) + slot, so team 2 slot 1 is
    /// child 4. The car moves there only in state 3 and only when the player is ready.
    /// </summary>
    private void checkPosition()
    {
        for (int i = 0; i < players.Count; i++)
        {
            if(players[i].playfabID == PlayerData.PlayFabId)
            {
                mySpawnPoint = RCC_PhotonDemo.instance.spawnPoint.GetChild((3 * (players[i].playerTeam - 1)) + players[i].playerTeam_Pos);

                if (gameState == 3 && players[i].isReady)
                {
                    transform.position = mySpawnPoint.position;
                    transform.rotation = mySpawnPoint.rotation;
                    if (FindObjectOfType<RCC_Camera>())
                    {
                        FindObjectOfType<RCC_Camera>().SetPlayerCar(gameObject);
                    }
                }

                myPlayer = players[i];
            }
        }
    }

    public Transform mySpawnPoint;

    bool isWaitForGetCacheInfo;
    /// <summary>
    /// Until instance is set, Update only tries init. After that, the master's own view runs the
    /// countdown, and every copy tracks the ball and its arrow.
    /// </summary>
    void Update()
    {
        if (instance == null && !isWaitForGetCacheInfo)
        {
            if (PhotonNetwork.connected
            && photonView && photonView.isMine)
            {
                init();
            }
            return;
        }

        if(PhotonNetwork.connected && PhotonNetwork.isMasterClient && photonView && photonView.isMine)
        if (isTimer)
        {

            if (timer_Loop <= 1)
                timer_Loop += Time.deltaTime;

            else
            {
                timer_Loop = 0;

                if (timer > 0)
                {
                    timer--;
                    updateTimer();
                    PhotonNetwork.RaiseEvent(eventCode_timeTicker, timer, false, eventOptions_other);
                }
                // Runs once at zero, because isTimer is cleared. A finished countdown broadcasts
                // state 3. A half with halves left broadcasts endTime with the current half, and
                // the last half ends the game.
                if (timer <= 0)
                {
                    timer = 0;
                    isTimer = false;
                    if (gameState == 2)
                    {
                        PhotonNetwork.RaiseEvent(eventCode_setState, 3, false, eventOptions_cache);
                    }
                    if (gameState == 3 && time < time_max)
                    {
                        PhotonNetwork.RaiseEvent(eventCode_endTime, time, false, eventOptions_cache);
                    }

                    if (gameState == 3 && time >= time_max)
                    {
                        endGame();
                    }

                }
            }
        }

        // A non-master finds the ball the master spawned by looking for its component.
        if (!PhotonNetwork.isMasterClient && photonView && photonView.isMine)
        if (ball == null)
        {
            if (FindObjectOfType<Mode_Football_Ball>())
            {
                ball = FindObjectOfType<Mode_Football_Ball>().gameObject;
            }
        }

        // Keeps ballPos current and creates the arrow above this car, 2 units up, on first use.
        // The arrow is then turned toward the ball every frame.
        if (ball != null)
        {
            ballPos = ball.transform.position;

            if (arrowCar == null)
            {
                arrowCar = Instantiate(UI_FootBall.instance.arrowCarPrefab, transform);
                arrowCar.transform.localPosition = new Vector3(0, 2, 0);
                arrowCar.transform.localRotation = Quaternion.identity;
            }
            arrowCar.transform.LookAt(ball.transform);
        }
    }

    /// <summary>
    /// Only the master runs this. getWinner gives 0 on a draw. It returns without sending anything
    /// when players is empty.
    /// </summary>
    private void endGame()
    {
        Quest_Player_Data bestPlayer = getBestPlayer();
        // With no player left there is nobody to show as the best, and no end to send.
        if (bestPlayer == null)
            return;

        Debug.LogError("teamWin: " + getWinner() + " bestPlayer: "+ bestPlayer.username);
        string[] param = new string[2] { getWinner().ToString(), bestPlayer.playfabID };
        PhotonNetwork.RaiseEvent(eventCode_endGame, param, false, eventOptions_cache);
    }

    /// <summary>
    /// In state 2 the countdown is written into the lobby message; in state 3 it goes to the match
    /// HUD.
    /// </summary>
    public void updateTimer()
    {
        if(gameState == 2) // before game
        {
            UI_FootBall.instance.setMessageInLobby(SmartLocalization.Localisation.instanceLocalisation.GetText("т_началоЧерез") + timer);
        }

        if(gameState == 3) // in game
        {
            UI_FootBall_Stat.instance.timer.text = "" + timer;
        }
    }

    /// <summary>
    /// New entries are ready unless a match is in play. A duplicate ID is not added again, but the
    /// UI refresh and the state check still run. The local player's car moves to its slot at once.
    /// </summary>
    public void addPlayer(string playfabID, string username, string avatar, string team, string team_pos)
    {
        Quest_Player_Data player = new Quest_Player_Data();
        player.playfabID = playfabID;
        player.username = username;
        player.avatar = avatar;

        player.playerTeam = int.Parse(team);
        player.playerTeam_Pos = int.Parse(team_pos);

        player.isReady = gameState != 3;

        if (getPlayer(playfabID) == null)
        {
            Debug.LogError("addPlayer " + playfabID+", "+username+", "+team+", "+team_pos);
            players.Add(player);

            if (player.playfabID == PlayerData.PlayFabId)
            {
                mySpawnPoint = RCC_PhotonDemo.instance.spawnPoint.GetChild((3 * (player.playerTeam - 1)) + player.playerTeam_Pos);

                if (mySpawnPoint && transform)
                {
                    transform.position = mySpawnPoint.position;
                    transform.rotation = mySpawnPoint.rotation;
                }

                myPlayer = player;
            }
        }

        UI_FootBall.instance.updatePlayers(players);

        // The master starts the countdown once at least two players wait in state 1.
        if (PhotonNetwork.isMasterClient && photonView.isMine)
            if (gameState == 1 && players.Count >= 2)
            {
                PhotonNetwork.RaiseEvent(eventCode_setState, 2, false, eventOptions_cache);
            }
    }

    /// <summary>
    /// Drops entries with the given ID, refreshes the list, and sends a countdown with one player
    /// or none back to state 1.
    /// </summary>
    public void removePlayer(string playfabID)
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                players.Remove(players[i]);
            }
        }

        UI_FootBall.instance.updatePlayers(players);

        if (PhotonNetwork.isMasterClient && photonView.isMine)
            if (gameState == 2 && players.Count <= 1)
            {
                PhotonNetwork.RaiseEvent(eventCode_setState, 1, false, eventOptions_cache);
            }
    }


    /// <summary>
    /// Team 1 is chosen unless it has more players than team 2: counts of 1 and 1 give team 1, and
    /// 2 and 1 give team 2. The slot starts at 0.
    /// </summary>
    private int[] getAvailableTeamAndPos()
    {
        int[] result = new int[2];
        int countTeam1 = 0, countTeam2 = 0;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playerTeam == 1) countTeam1++;
            if (players[i].playerTeam == 2) countTeam2++;

          
        }

        if (countTeam1 < countTeam2 || countTeam1 == countTeam2)
        {
            result[0] = 1;
        }
        else
        {
            result[0] = 2;
        }

        // The lowest place in the team that no player holds: after a leave the team's count can
        // name a taken one.
        while (players.Exists(p => p.playerTeam == result[0] && p.playerTeam_Pos == result[1]))
            result[1]++;

        return result;
    }


    /// <summary>
    /// Only the master registers a newcomer, using the PlayfabID, DisplayName and Avatar custom
    /// properties. It assigns a team from its own players list and caches the event globally.
    /// </summary>
    private void OnPhotonPlayerConnected(PhotonPlayer other)
    {
        if (!PhotonNetwork.isMasterClient) { return; }

        string playfabID = other.CustomProperties["PlayfabID"].ToString();
        string username = other.CustomProperties["DisplayName"].ToString();
        string avatar = other.CustomProperties["Avatar"].ToString();

        int[] team = getAvailableTeamAndPos();

        string[] param = new string[5] { playfabID, username, avatar, team[0].ToString(), team[1].ToString()};
        PhotonNetwork.RaiseEvent(eventCode_addPlayer, param, true, eventOptions_cache_global);
    }

    /// <summary>
    /// Only the master announces a leave, by playfabID, to all clients and later joiners.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer other)
    {
        if (!PhotonNetwork.isMasterClient) { return; }

        string playfabID = other.CustomProperties["PlayfabID"].ToString();

        PhotonNetwork.RaiseEvent(eventCode_removePlayer, playfabID, true, eventOptions_cache_global);
    }

    /// <summary>
    /// Returns the last entry with the given ID, or null if none has it.
    /// </summary>
    public Quest_Player_Data getPlayer(string playfabID)
    {
        Quest_Player_Data result = null;

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                result = players[i];
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first entry with the highest score, because the comparison is strict; ties keep
    /// the earlier player. It returns null for an empty list.
    /// </summary>
    public Quest_Player_Data getBestPlayer()
    {
        Quest_Player_Data result = null;
        int bestScore = -1;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].score > bestScore)
            {
                result = players[i];
                bestScore = players[i].score;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns 1 if blue leads, 2 if red leads, and 0 on a draw.
    /// </summary>
    public int getWinner() // number of winner team 
    {
        if(score[0] > score[1])
        {
            return 1;
        }
        if (score[0] < score[1])
        {
            return 2;
        }
        return 0;
    }

    /// <summary>
    /// When team equals the scorer's own team, the event is sent as an own goal; otherwise it is a
    /// normal goal. The event is cached so joiners see the score.
    /// </summary>
    public void sendGoal(int team, string playfabID)
    {
        byte eventCode = eventCode_AutoGoal;

        if (team != getPlayer(playfabID).playerTeam)
        {
            eventCode = eventCode_goal;
        }

        PhotonNetwork.RaiseEvent(eventCode, playfabID, true, eventOptions_cache);
    }

    /// <summary>
    /// The scorer's own score and its team's score[team - 1] both rise. Play resumes through
    /// resetPositionAfterGoal after 3 seconds.
    /// </summary>
    public void addGoal(string playerID)
    {
        if (!isCanAddGoal) return;

        isCanAddGoal = false;
        Quest_Player_Data player = getPlayer(playerID);
        player.score++;
        UI_Controller.instance.openWindow("FootballMode");
        UI_FootBall.instance.viewGoal(player);
        score[player.playerTeam - 1]++;
        UI_FootBall_Stat.instance.score_blue.text = "" + score[0];
        UI_FootBall_Stat.instance.score_red.text = "" + score[1];
        Invoke("resetPositionAfterGoal", 3);
    }

    /// <summary>
    /// The scorer's personal score still rises, but the point goes to the other team: team 1
    /// scoring adds to score[1]. Play resumes after 3 seconds.
    /// </summary>
    public void addAutoGoal(string playerID)
    {
        if (!isCanAddGoal) return;

        isCanAddGoal = false;
        gameState = 4;
        Quest_Player_Data player = getPlayer(playerID);
        player.score++;
        UI_Controller.instance.openWindow("FootballMode");
        UI_FootBall.instance.viewAutoGoal(player);
        if (player.playerTeam == 1) score[1]++;
        if (player.playerTeam == 2) score[0]++;
        UI_FootBall_Stat.instance.score_blue.text = "" + score[0];
        UI_FootBall_Stat.instance.score_red.text = "" + score[1];
        Invoke("resetPositionAfterGoal", 3);
    }

    /// <summary>
    /// Resumes play after a goal. It returns this car to mySpawnPoint; on the master it also puts
    /// the ball back at ballSpawn. The half timer is not reset.
    /// </summary>
    private void resetPositionAfterGoal()
    {
        if(isAfterContinue)
            myPlayer.isReady = true;

        gameState = 3;
        isCanAddGoal = true;
        isTimer = true;
        UI_Controller.instance.closeUI();
        UI_FootBall.instance.panelGoal.SetActive(false);
        UI_FootBall.instance.panelEndTime.SetActive(false);
        GetComponent<Rigidbody>().isKinematic = true;
        transform.position = mySpawnPoint.position;
        transform.rotation = mySpawnPoint.rotation;
        GetComponent<Rigidbody>().isKinematic = false;
        if (PhotonNetwork.isMasterClient)
        {
            ball.GetComponent<Rigidbody>().isKinematic = true;
            ball.transform.position = ballSpawn.position;
            ball.GetComponent<Rigidbody>().isKinematic = false;
        }

        UI_FootBall_Stat.instance.time.text = "" + time + "/" + time_max;
        UI_FootBall_Stat.instance.score_blue.text = "" + score[0];
        UI_FootBall_Stat.instance.score_red.text = "" + score[1];
        if (FindObjectOfType<RCC_Camera>())
        {
            FindObjectOfType<RCC_Camera>().SetPlayerCar(gameObject);
        }
    }

    /// <summary>
    /// Starts the next half. It resets timer to time_Timer_Max, then returns this car and, on the
    /// master, the ball to their spawn points.
    /// </summary>
    private void resetPositionAfterTime()
    {
        if(isAfterContinue)
            myPlayer.isReady = true;

        UI_FootBall.instance.playSound("startTime");
        gameState = 3;
        isCanAddGoal = true;
        timer = time_Timer_Max;
        isTimer = true;
        UI_Controller.instance.closeUI();
        UI_FootBall.instance.panelGoal.SetActive(false);
        UI_FootBall.instance.panelEndTime.SetActive(false);
        GetComponent<Rigidbody>().isKinematic = true;
        transform.position = mySpawnPoint.position;
        transform.rotation = mySpawnPoint.rotation;
        GetComponent<Rigidbody>().isKinematic = false;
        if (PhotonNetwork.isMasterClient)
        {
            ball.GetComponent<Rigidbody>().isKinematic = true;
            ball.transform.position = ballSpawn.position;
            ball.GetComponent<Rigidbody>().isKinematic = false;
        }
        UI_FootBall_Stat.instance.time.text = "" + time + "/" + time_max;
        UI_FootBall_Stat.instance.score_blue.text = "" + score[0];
        UI_FootBall_Stat.instance.score_red.text = "" + score[1];
        if (FindObjectOfType<RCC_Camera>())
        {
            FindObjectOfType<RCC_Camera>().SetPlayerCar(gameObject);
        }
    }


    /// <summary>
    /// prevTime is the half that just ended, so the next is prevTime + 1: the end of half 1 shows
    /// "2/2" with two halves. Play resumes after 3 seconds.
    /// </summary>
    private void endTime(int prevTime) // timer end
    {
        gameState = 4;
        isCanAddGoal = false;
        UI_Controller.instance.openWindow("FootballMode");
        UI_FootBall.instance.viewEndTime(prevTime);
        time = prevTime + 1;
        UI_FootBall_Stat.instance.time.text = "" + time + "/" + time_max;
        Invoke("resetPositionAfterTime", 3);
    }

    /// <summary>
    /// The reward is money_def times myPlayer's goals, with a minimum of one point. Pending resets
    /// are cancelled so play cannot resume, and this car is frozen.
    /// </summary>
    private void endGame(int teamWin, string bestPlayer_ID)
    {
        GoogleAnalyticsV3.instance.LogEvent("garage", "mode", "football_end", 1);
        int point = myPlayer.score;
        if(point == 0)
        {
            point = 1;
        }

        CancelInvoke("resetPositionAfterGoal");
        CancelInvoke("resetPositionAfterTime");
        isCanAddGoal = false;
        Debug.LogError("endGame teamWin: " + getWinner()+" bestPlayer_username: " + bestPlayer_ID);

        UI_Controller.instance.openWindow("FootballMode");
        UI_FootBall.instance.viewEndGame(teamWin, getPlayer(bestPlayer_ID), point*money_def);

        GetComponent<RCC_CarControllerV3>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;
    }

    Vector3 ballPos;



    CarInnerCharacteristics[] cars;

    /// <summary>
    /// Lets a lone master go straight to the countdown. It also stops the master from ending a game
    /// in play when a team is left empty.
    /// </summary>
    public bool isTest_ForAlone = false;


    GameObject hitSensorPrefab, hitSensorGO ;

    bool isAfterContinue = false;

    public GameObject arrowCar;

    /// <summary>
    /// Multiplier from hit speed to the explosion force applied to the ball.
    /// </summary>
    public float hitForceK = 1000;



}
