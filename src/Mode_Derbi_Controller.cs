/*
 * Runs a multiplayer car derby round over Photon room events. The master client gives each joining
 * player a spawn slot, steps the match through lobby, countdown, play and end states, and ticks
 * the shared timer. Every client applies the same events to its own players list, scores and UI.
 * Hits, deaths and repairs travel as events that name players by PlayFab ID, and each client
 * matches those IDs against the cars it finds in the scene. Start must lead to start_continue,
 * which builds the event options and subscribes the handler, before Update calls init, which
 * publishes the static instance that gates event handling.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using System.Linq;

public class Mode_Derbi_Controller : Photon.MonoBehaviour {

    /// <summary>
    /// Set only by init. While it is null, Update only attempts init and OnEventHandler ignores
    /// every event.
    /// </summary>
    public static Mode_Derbi_Controller instance;

    /// <summary>
    /// The local player's entry in players, matched on PlayerData.PlayFabId. endGame(string) reads
    /// its score for the reward.
    /// </summary>
    private Quest_Player_Data myPlayer;
    public List<Quest_Player_Data> players;
    /// <summary>
    /// When true, the master starts the countdown without waiting for a second player, and one
    /// remaining player does not end the match.
    /// </summary>
    public bool isTest_ForAlone;
    /// <summary>
    /// Scales the raw hit force before it is sent.
    /// </summary>
    public float damageK = 0.25f;
    /// <summary>
    /// Reward per kill at the end of the match. A player with no kills is still paid as if for one.
    /// </summary>
    public int money_def = 1000;

    //GameStates - 1-Wait players; 2-Wait to start; 3-Game; 5-End Game

    public int timer;
    /// <summary>
    /// Seconds the master has gathered toward the next one-second tick.
    /// </summary>
    public float timer_Loop;
    /// <summary>
    /// Match length in ticks for state 3. The lobby countdown uses a fixed 60 instead.
    /// </summary>
    public int time_Timer_Max = 100;
    /// <summary>
    /// Turns on the master's countdown in Update. It is cleared when the timer reaches zero.
    /// </summary>
    public bool isTimer;
    public int gameState;
    /// <summary>
    /// Built in start_continue. The two cache options keep events in the room cache for players who
    /// join later, and the global one keeps them after the sender leaves. The all option includes
    /// the sender, and the other option skips the sender.
    /// </summary>
    private RaiseEventOptions eventOptions_cache;
    private RaiseEventOptions eventOptions_cache_global;
    private RaiseEventOptions eventOptions_all;
    private RaiseEventOptions eventOptions_other;
    /// <summary>
    /// Event codes shared by every client. Each one matches a case in OnEventHandler.
    /// </summary>
    private const byte eventCode_timeTicker = 80;
    private const byte eventCode_addPlayer = 81;
    private const byte eventCode_removePlayer = 82;
    private const byte eventCode_setState = 83;
    private const byte eventCode_endGame = 84;
    private const byte eventCode_HitPlayer = 85;
    private const byte eventCode_DeadPlayer = 86;
    private const byte eventCode_RepairPlayer = 87;
    /// <summary>
    /// Seconds between a local death and the respawn at mySpawnPoint.
    /// </summary>
    public float timeRespawn = 5;
    /// <summary>
    /// The child of the scene's spawn-point parent, picked by the local player's playerTeam_Pos.
    /// </summary>
    public Transform mySpawnPoint;
    /// <summary>
    /// True while a non-master waits its three seconds in Start. It keeps Update from calling init
    /// before start_continue has built the event options that init sends with.
    /// </summary>
    private bool isWaitForGetCacheInfo;

    private bool isAfterContinue;

    /// <summary>
    /// Scene cars, looked up again with FindObjectsOfType on state 3, on deaths and on repairs. Hit
    /// events find the attacker's car here.
    /// </summary>
    private CarInnerCharacteristics[] cars;

    void Start()
    {
        // Non-masters repair their car and put setup off by three seconds. The master sets up at
        // once.
        if (!PhotonNetwork.isMasterClient)
        {
            isWaitForGetCacheInfo = true;

            GetComponent<VehicleDamage>().Repair(string.Empty);
            Invoke("start_continue", 3);
        }
        else
        {
            start_continue();
        }

    }

    public void start_continue()
    {
        // Cancels the deferred call, so a direct call does not run setup a second time.
        CancelInvoke("start_continue");

        cars = FindObjectsOfType<CarInnerCharacteristics>();

        players = new List<Quest_Player_Data>();
        // Copies saved derby players, state and timer from Quest_Window when there are any.
        // resetDerbi runs in either case.
        if (Quest_Window.instance.derbi_players.Count > 0)
        {
            for (int i = 0; i < Quest_Window.instance.derbi_players.Count; i++)
            {
                Quest_Player_Data player = new Quest_Player_Data();
                player.playfabID = Quest_Window.instance.derbi_players[i].playfabID;
                player.username = Quest_Window.instance.derbi_players[i].username;
                player.avatar = Quest_Window.instance.derbi_players[i].avatar;
                player.score = Quest_Window.instance.derbi_players[i].score;
                player.playerTeam_Pos = Quest_Window.instance.derbi_players[i].playerTeam_Pos;
                players.Add(player);
            }
            setState(Quest_Window.instance.derbi_state);
            timer = Quest_Window.instance.derbi_timer;
        }
        Quest_Window.instance.resetDerbi();

        // When the restored state is 3, setState(3) above has already looked up myPlayer.
        if (gameState < 3)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].playfabID == PlayerData.PlayFabId)
                {
                    myPlayer = players[i];
                }
            }
        }


        // A car owned by another client gets no local controller or physics, except in the garage
        // scene and the tutorial.
        if (!photonView.isMine)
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

        // Events are still ignored after this until init sets instance.
        PhotonNetwork.OnEventCall += OnEventHandler;

        // Lets Update call init on a later frame.
        isWaitForGetCacheInfo = false;
        isAfterContinue = true;

        // Joining during a match closes the menus right away.
        if (gameState == 3)
        {
            UI_Controller.instance.closeUI();
        }
    }

    private void init()
    {
        
    
        // On the master this also announces the master itself as a player with the lowest free
        // slot. It then opens the lobby, or the countdown in solo test mode. Both events go to the
        // global room cache, so later joiners replay them.
        instance = this;

        if (PhotonNetwork.isMasterClient && PhotonNetwork.playerList.Length >= 1)
        {

            string[] sendContent = new string[] { PlayerData.PlayFabId, PlayerData.username, PlayerData.avatar, getAvailablePos().ToString() };
            Debug.LogError("add me");
            PhotonNetwork.RaiseEvent(eventCode_addPlayer, sendContent, true, eventOptions_cache_global);

            if (!isTest_ForAlone)
                PhotonNetwork.RaiseEvent(eventCode_setState, 1, false, eventOptions_cache_global);
            else
                PhotonNetwork.RaiseEvent(eventCode_setState, 2, false, eventOptions_cache_global);
        }
    }

    void OnEventHandler(byte eventCode, object content, int senderId)
    {
        // Unity's overloaded bool test is false for a destroyed component, so a callback that
        // arrives after destruction returns here.
        if (!this || !gameObject)
        {
            return;
        }

        if (instance == null)
        {
            return;
        }

        Debug.LogError("OnEventHandler " + eventCode);

        switch (eventCode)
        {
            case eventCode_timeTicker:
                // Non-master clients take the master's tick value as it is.
                timer = (int)content;
                updateTimer();
                break;
            case eventCode_addPlayer:
                // Content is ID, name, avatar and slot text. addPlayer ignores an ID that is
                // already listed.
                string[] info = content as string[];
                addPlayer(info[0], info[1], info[2], info[3]);
                                
                if (gameState < 3)
                {
                    for (int i = 0; i < players.Count; i++)
                    {
                        if (players[i].playfabID == PlayerData.PlayFabId)
                        {
                            myPlayer = players[i];
                        }
                    }
                }

                break;
            case eventCode_removePlayer:
                removePlayer((string)content);
                // Only a game in play ends; in the lobby removePlayer goes back to waiting.
                if (!isTest_ForAlone && players.Count <= 1 && gameState == 3)
                {
                    endGame();
                }
                break;
            case eventCode_setState:
                setState((int)content);
                break;
            case eventCode_endGame:
                // Content holds only the best player's ID. State 5 is set after the end screen
                // opens.
                string[] data = content as string[];
                endGame(data[0]);
                gameState = 5;
                break;
            case eventCode_HitPlayer:

                // Content is attacker ID, victim ID, the sender's own ID and damage text. Only the
                // victim applies it, and it uses the sender's car position as the hit origin. The
                // damage is parsed with the same invariant culture it was written in, so 12.5
                // stays 12.5 under a comma-decimal locale.
                string[] hitPlayerInfo = content as string[];

                Debug.LogError("hitPlayerGet " + hitPlayerInfo[0] + ", " + hitPlayerInfo[1] + ", " + hitPlayerInfo[2] + ", " + hitPlayerInfo[3]);

                if (PlayerData.PlayFabId == hitPlayerInfo[1] && GetComponent<VehicleDamage>() && cars != null && cars.Length > 1)
                {
                    for (int i = 0; i < cars.Length; i++)
                    {
                        if (cars[i].playfabID == hitPlayerInfo[2])
                        {
                            GetComponent<VehicleDamage>().fromPlayer = hitPlayerInfo[0];
                            GetComponent<VehicleDamage>().hitPlayer(float.Parse(hitPlayerInfo[3], CultureInfo.InvariantCulture), cars[i].transform.position);
                        }
                    }
                }

                break;
            case eventCode_DeadPlayer:
                // Content is the dead player's ID, then the killer's. The car list is looked up
                // again so that newly spawned cars count.
                string[] deadInfo = content as string[];

                cars = FindObjectsOfType<CarInnerCharacteristics>();

                Debug.LogError("bang: " + deadInfo[0] + ", " + deadInfo[1]);

                if (cars != null && cars.Length >= 1)
                {
                    for (int i = 0; i < cars.Length; i++)
                    {
                        if (cars[i].playfabID == deadInfo[0])
                        {
                            cars[i].GetComponent<VehicleDamage>().viewBang(true);
                        }
                        // The killer's score rises by one and the scoreboard is redrawn.
                        if (cars[i].playfabID == deadInfo[1])
                        {
                            getPlayer(cars[i].playfabID).score++;
                            UI_Derbi_Stat.instance.updatePlayersStatUI();
                        }
                        // This check sits inside the loop, so one respawn is queued per car. The
                        // first one to run cancels the rest with CancelInvoke.
                        if (PlayerData.PlayFabId == deadInfo[0])
                        {
                            Invoke("resetPositionAfterDead", timeRespawn);
                        }
                    }
                }

                break;
            case eventCode_RepairPlayer:

                // Content is the repaired player's ID. Every client hides that car's explosion.
                string repairedID = content as string;

                Debug.LogError("repair: " + repairedID);

                cars = FindObjectsOfType<CarInnerCharacteristics>();

                for (int i = 0; i < cars.Length; i++)
                {
                    if (cars[i].playfabID == repairedID)
                    {
                        Debug.LogError("repair OK!");
                        cars[i].GetComponent<VehicleDamage>().viewBang(false);
                    }
                }

                break;
        }
    }

    public void hitPlayerSend(string fromPlayer, string toPlayer, float force)
    {
        // Sent only to the other clients. The third element is the sender's ID, so the victim can
        // find the car the hit came from. Example: a force of 40 with damageK 0.25 is sent as
        // "10".
        Debug.LogError("hitPlayerSend " + force);
        string[] sendContent = new string[] { fromPlayer, toPlayer, PlayerData.PlayFabId, (force * damageK).ToString(CultureInfo.InvariantCulture) };
        PhotonNetwork.RaiseEvent(eventCode_HitPlayer, sendContent, true, eventOptions_other);
    }

    public void deadPlayerSend(string fromPlayer)
    {
        // Names the local player as dead and fromPlayer as the killer. It goes to all clients, so
        // the local handler also queues the respawn.
        string[] sendContent = new string[] { PlayerData.PlayFabId, fromPlayer };
        PhotonNetwork.RaiseEvent(eventCode_DeadPlayer, sendContent, true, eventOptions_all);
    }

    public void repairPlayerSend()
    {
        // Tells every client to hide the local car's explosion after a respawn.
        string sendContent = PlayerData.PlayFabId;
        PhotonNetwork.RaiseEvent(eventCode_RepairPlayer, sendContent, true, eventOptions_all);
    }

    public void setState(int state)
    {
        // State 1 shows the lobby waiting message. State 2 shows the lobby and starts a 60-second
        // countdown. State 3 prepares the cars and starts the match. Any other value only sets
        // gameState.
        gameState = state;
        switch (gameState)
        {
            case 1:
                UI_Controller.instance.openWindow("DerbiMode");

                UI_Derbi.instance.viewWindow("Lobby");
                UI_Derbi.instance.setMessageInLobby(SmartLocalization.Localisation.instanceLocalisation.GetText("т_ожидаемИгроков"));

                break;
            case 2:

                UI_Controller.instance.openWindow("DerbiMode");

                UI_Derbi.instance.viewWindow("Lobby");

                // Only the master counts this down. Other clients get the value from tick events.
                timer = 60;
                isTimer = true;

                break;
            case 3:


                UI_Derbi_Stat.instance.updatePlayersStatUI();

                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].playfabID == PlayerData.PlayFabId)
                    {
                        myPlayer = players[i];
                    }
                }

                Debug.LogError("check myPlayer: " + (myPlayer != null));

                // When PlayerData.isWeapon is set, each car with VehicleDamage gets a weapon. The
                // local car's marker turns blue, and every other car with VehicleDamage gets a
                // health bar under its Player child.
                cars = FindObjectsOfType<CarInnerCharacteristics>();

                if (cars.Length >= 1)
                {
                    for (int i = 0; i < cars.Length; i++)
                    {
                        if (PlayerData.isWeapon && cars[i].GetComponent<VehicleDamage>())
                            addWeapon(cars[i].transform);

                        if (cars[i].playfabID == PlayerData.PlayFabId)
                        {
                            cars[i].transform.FindChild("Player/GameObject").GetComponent<SpriteRenderer>().color = Color.blue;
                        }
                        else if (cars[i].GetComponent<VehicleDamage>())
                        {
                            cars[i].GetComponent<VehicleDamage>().health = Instantiate(Resources.Load("Other/Health")) as GameObject;
                            cars[i].GetComponent<VehicleDamage>().health.transform.parent = cars[i].transform.FindChild("Player");
                            cars[i].GetComponent<VehicleDamage>().health.transform.localPosition = new Vector3(0, -5, 0);
                            cars[i].GetComponent<VehicleDamage>().health.transform.localRotation = Quaternion.identity;
                            cars[i].GetComponent<VehicleDamage>().health.transform.localScale = new Vector3(10, 1, 1);
                        }
                    }
                }

                UI_Derbi.instance.playSound("startGame");

                // Only the owned car moves to its slot's spawn point and gets its controls back.
                if (photonView.isMine)
                {
                    checkPosition();

                }

                // The match length comes from time_Timer_Max, which is 100 by default.
                timer = time_Timer_Max;
                isTimer = true;

                UI_Controller.instance.closeUI();

                if (photonView.isMine)
                {
                    GetComponent<RCC_CarControllerV3>().canControl = true;
                    GetComponent<Rigidbody>().isKinematic = false;
                }

                break;
            default:
                break;
        }
    }

    private void addWeapon(Transform player)
    {
        // Mounts the weapon prefab as a child of the car at a fixed local offset and gives it the
        // current cars array as its targets.
        GameObject gun = Instantiate(Resources.Load("Other/WeaponPrefab"), player) as GameObject;
        gun.transform.localPosition = new Vector3(0, 0.15f, 1.5f);
        gun.transform.localRotation = Quaternion.identity;

        gun.GetComponent<Weapon_Controller>().targets = cars;
    }

    private void checkPosition()
    {
        // Finds the local entry and takes its spawn point from playerTeam_Pos. It teleports there
        // and points the camera at this car only during play.
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == PlayerData.PlayFabId)
            {
                mySpawnPoint = RCC_PhotonDemo.instance.spawnPoint.GetChild(players[i].playerTeam_Pos);
                if (gameState == 3)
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

    void Update()
    {
        // Until instance is set, Update only tries init. init needs a connection, an owned view
        // and finished setup.
        if (instance == null && !isWaitForGetCacheInfo)
        {
            if (PhotonNetwork.connected && photonView && photonView.isMine)
            {
                init();
            }
            return;
        }

        ///  MasterClient Mode

        //  TimeTicker
        if (PhotonNetwork.connected && PhotonNetwork.isMasterClient && photonView && photonView.isMine && isTimer)
        {
            // A tick fires on the first frame after more than one second, then timer_Loop restarts
            // from zero. Each tick therefore lasts one second plus part of a frame.
            if (timer_Loop <= 1)
            {
                timer_Loop += Time.deltaTime;
            }
            else
            {
                timer_Loop = 0;

                if (timer > 0)
                {
                    timer--;
                    updateTimer();
                    // Others receive the value without caching. The master has already updated its
                    // own UI above.
                    PhotonNetwork.RaiseEvent(eventCode_timeTicker, timer, false, eventOptions_other);
                }

                // This also runs on the tick that reaches zero. Example: timer 1 drops to 0, is
                // sent, and the state moves on in the same frame.
                if (timer <= 0)
                {
                    timer = 0;
                    isTimer = false;

                    if (gameState == 2)
                    {
                        // Cached with Receivers All, so the master also enters play through its
                        // own handler.
                        PhotonNetwork.RaiseEvent(eventCode_setState, 3, false, eventOptions_cache);
                    }
                    if (gameState == 3)
                    {
                        endGame();
                    }
                }
            }
        }
    }

    private void endGame()
    {
        // Announces the top scorer to every client through the cached endGame event.
        Quest_Player_Data bestPlayer = getBestPlayer();
        // With no player left there is nobody to show as the best, and no end to send.
        if (bestPlayer == null)
            return;
        Debug.LogError("bestPlayer: " + bestPlayer.username);
        string[] sendContent = new string[] { bestPlayer.playfabID };
        PhotonNetwork.RaiseEvent(eventCode_endGame, sendContent, false, eventOptions_cache);
    }

    public void updateTimer()
    {
        // Shows the countdown in the lobby message in state 2 and on the scoreboard in state 3.
        // Other states show nothing.
        if (gameState == 2)
        {
            UI_Derbi.instance.setMessageInLobby(SmartLocalization.Localisation.instanceLocalisation.GetText("т_началоЧерез") + timer);
        }
        if (gameState == 3)
        {
            UI_Derbi_Stat.instance.timer.text = string.Empty + timer;
        }
    }

    public void addPlayer(string playfabID, string username, string avatar, string team_pos)
    {
        // Adds one entry per ID, and a repeated ID only redraws the lobby. The slot text must
        // parse as an int.
        Quest_Player_Data player = new Quest_Player_Data();
        player.playfabID = playfabID;
        player.username = username;
        player.avatar = avatar;
        player.playerTeam_Pos = int.Parse(team_pos);

        if (getPlayer(playfabID) == null)
        {
            Debug.LogError("addPlayer " + playfabID + ", " + username + ", " + team_pos);
            players.Add(player);
            // For the local player, the slot also picks the spawn point and moves the car there at
            // once.
            if (player.playfabID == PlayerData.PlayFabId)
            {
                mySpawnPoint = RCC_PhotonDemo.instance.spawnPoint.GetChild(player.playerTeam_Pos);
                if (mySpawnPoint && transform)
                {
                    transform.position = mySpawnPoint.position;
                    transform.rotation = mySpawnPoint.rotation;
                }

                myPlayer = player;
            }
        }

        UI_Derbi.instance.updatePlayers(players);

        // The master moves the lobby on to the countdown once two players have joined.
        if (PhotonNetwork.isMasterClient && photonView.isMine && gameState == 1 && players.Count >= 2)
        {
            PhotonNetwork.RaiseEvent(eventCode_setState, 2, false, eventOptions_cache);
        }
    }

    public void removePlayer(string playfabID)
    {
        // Drops the entry with this ID and then redraws the lobby.
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                players.Remove(players[i]);
            }
        }

        UI_Derbi.instance.updatePlayers(players);

        // Goes back to waiting if the countdown loses its second player. A match in play is
        // handled in OnEventHandler.
        if (PhotonNetwork.isMasterClient && photonView.isMine && gameState == 2 && players.Count <= 1)
        {
            PhotonNetwork.RaiseEvent(eventCode_setState, 1, false, eventOptions_cache);
        }
    }

    private int getAvailablePos()
    {
        // The lowest place that no player holds: after a leave the count can name a taken one.
        int result = 0;
        // Example: with slots 0 and 2 taken the result is 1, and with no players it is 0.
        if (players != null)
            while (players.Exists(p => p.playerTeam_Pos == result))
                result++;
        return result;
    }

    void OnPhotonPlayerConnected(PhotonPlayer other)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Photon callback on the master. It reads the joiner's custom properties, picks a free
        // slot and broadcasts addPlayer into the global cache, so the joiner and later joiners
        // replay it.
        string playfabID = other.CustomProperties["PlayfabID"].ToString();
        string username = other.CustomProperties["DisplayName"].ToString();
        string avatar = other.CustomProperties["Avatar"].ToString();

        string[] sendContent = new string[] { playfabID, username, avatar, getAvailablePos().ToString() };

        PhotonNetwork.RaiseEvent(eventCode_addPlayer, sendContent, true, eventOptions_cache_global);
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer other)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // The master broadcasts the leaver's ID, and every client removes that player.
        string playfabID = other.CustomProperties["PlayfabID"].ToString();

        PhotonNetwork.RaiseEvent(eventCode_removePlayer, playfabID, true, eventOptions_cache_global);
    }

    public Quest_Player_Data getPlayer(string playfabID)
    {
        // Linear scan that returns the last entry with this ID, or null.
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

    public Quest_Player_Data getBestPlayer()
    {
        // The highest score wins. The strict > keeps the first of equal scores, and the -1 start
        // lets a list of zero scores still return its first player. Example: scores 2, 3, 3 return
        // the second entry. The result is null only for an empty list.
        Quest_Player_Data result = null;
        int bestScore = -1;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].score > bestScore)
            {
                bestScore = players[i].score;
                result = players[i];

            }
        }
        return result;
    }

    private void resetPositionAfterDead()
    {
        // Clears the duplicate respawns that the death event loop queued.
        CancelInvoke("resetPositionAfterDead");
        GetComponent<Rigidbody>().isKinematic = true;
        // The car is teleported to mySpawnPoint with its Rigidbody kinematic. The camera is
        // retargeted, the car is repaired, and all clients are told to hide its explosion.
        transform.position = mySpawnPoint.position;
        transform.rotation = mySpawnPoint.rotation;
        GetComponent<Rigidbody>().isKinematic = false;

        if (FindObjectOfType<RCC_Camera>())
        {
            FindObjectOfType<RCC_Camera>().SetPlayerCar(gameObject);
        }

        GetComponent<VehicleDamage>().Repair(string.Empty);
        GetComponent<VehicleDamage>().viewBang(false);
        repairPlayerSend();
    }

    private void endGame(string bestPlayer_ID)
    {
        GoogleAnalyticsV3.instance.LogEvent("garage", "mode", "derby_end", 1);
                
        // The reward is kills times money_def, with a floor of one kill. At the default, 3 kills
        // pay 3000 and 0 kills pay 1000.
        int point = myPlayer.score; 
        if (point == 0)
            point = 1;

        // A pending respawn would otherwise make the car non-kinematic again and move it after the
        // match.
        CancelInvoke("resetPositionAfterDead");
        Debug.LogError("endGame bestPlayer_username: " + bestPlayer_ID);
        UI_Controller.instance.openWindow("DerbiMode");
        UI_Derbi.instance.viewEndGame(getPlayer(bestPlayer_ID), point * money_def);
        GetComponent<RCC_CarControllerV3>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;
    }
}
