/*
 * Runs a repeating, timed quest cycle for a multiplayer room using Photon events. On the locally
 * owned copy, Update counts a timer down about once per second. When it reaches zero, the master
 * client either starts a random quest or ends the current one by raising room-cached events.
 * OnEventHandler sends each received event code to addQuest, finishQuest, or the waypoint, case
 * and hunt handlers. These handlers share the players list, the waypoint and case lists,
 * currentQuest and the hunted player's ID, so an add event must arrive before that quest's
 * waypoint, case or finish events mean anything. finishQuest ranks players, shows and pays
 * results, and clears state for the next cycle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EasyRoads3D;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Most of the work runs only on the copy whose photonView is owned by this client. Other copies
/// return early from Start, Update and the event handler.
/// </summary>
public class Quest_BG_Controller : Photon.MonoBehaviour
{
    /// <summary>
    /// Set in Update to the first owned copy seen while connected. Quest_BG_Player reaches the
    /// controller through this field to report a finished hunt.
    /// </summary>
    public static Quest_BG_Controller instance;

    /// <summary>
    /// Null between quests. Update uses null versus non-null to decide whether the next timer
    /// expiry starts a quest or finishes one.
    /// </summary>
    public Quest currentQuest;
    /// <summary>
    /// Filled in by finishQuest. getRandomQuest compares the drawn quest with it and moves one
    /// index forward on a match, so the same quest is not picked twice in a row.
    /// </summary>
    public Quest prevQuest;

    /// <summary>
    /// Adds up deltaTime. Each time it passes 1 second it is zeroed and time drops by one tick, so
    /// a tick lasts a little over one second.
    /// </summary>
    float time_Loop;
    /// <summary>
    /// Countdown in ticks. The master client decreases it and broadcasts it, and other clients
    /// overwrite it from eventCode_time. It is set back to time_default at every start and finish,
    /// so the idle phase and a quest phase each last about 100 ticks.
    /// </summary>
    public int time;

    /// <summary>
    /// Pool of quests to draw from, loaded from Quest_Data in Start.
    /// </summary>
    public List<Quest> listQuest = new List<Quest>();

    /// <summary>
    /// One entry per PlayFab ID, filled by updatePlayersData while a quest runs and replaced with
    /// an empty list by finishQuest.
    /// </summary>
    public List<Quest_Player_Data> players = new List<Quest_Player_Data>();

    /// <summary>
    /// Each waypoint and case list is rebuilt from the children of a named scene object. Each
    /// item's id is its child index, and the ids in completion events refer to these indices.
    /// </summary>
    public List<Quest_BG_Waypoint> waypoints = new List<Quest_BG_Waypoint>();
    public List<Quest_BG_Case> cases = new List<Quest_BG_Case>();
    public List<Quest_BG_Waypoint> waypoints_Hunt = new List<Quest_BG_Waypoint>();

    /// <summary>
    /// Event codes shared by every client. Each value from 20 to 33 is used once, so OnEventHandler
    /// can test them independently.
    /// </summary>
    byte eventCode_addQuest = 20;
    byte eventCode_finishQuest = 21;
    byte eventCode_time = 26;
    byte eventCode_addPlayer = 22;
    byte eventCode_removePlayer = 23;
    byte eventCode_finishPlayer = 24;
    byte eventCode_updatePlayer = 25;
    byte eventCode_completeWaypoint = 27;
    byte eventCode_addCase = 28;
    byte eventCode_completeCase = 29;
    byte eventCode_addQuestHunt = 30;
    byte eventCode_completeWaypointHunt = 31;
    byte eventCode_finishQuestHunt = 32;
    byte eventCode_completeHunt = 33;

    /// <summary>
    /// Ticks per phase. Example: with 100 ticks, a quest ends about 100 seconds after it starts
    /// unless it is completed earlier.
    /// </summary>
    int time_default = 100;

    /// <summary>
    /// Separate one-second accumulator that refreshes the players list during a quest, so players
    /// who join mid-quest get an entry.
    /// </summary>
    float time_Loop_UpdatePlayersData;

    /// <summary>
    /// Cached in Start. Update returns early for the garage, football and derby scenes or the
    /// tutorial, just as Start does.
    /// </summary>
    string sceneName;

    /// <summary>
    /// Every event that passes the ownership check is appended here as a code/content pair, in
    /// arrival order.
    /// </summary>
    public List<KeyValuePair<byte, object>> listCache = new List<KeyValuePair<byte, object>>();

    void Start()
    {
        // In the excluded scenes and the tutorial, Start returns before subscribing to events, so
        // the quest cycle never runs there.
        sceneName = SceneManager.GetActiveScene().name;

        if (sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial)
        {
            return;
        }

        if (this == null || gameObject == null || !photonView.isMine)
        {
            return;
        }
        // Clears scene markers before any quest starts, so waypoints and cases begin hidden with
        // ids set to their child index.
        resetWaypoints(false);
        resetWaypointsHunt(false);
        resetCases();

        listQuest = Quest_Data.instance.getBGQuests();

        if (!photonView.isMine)
        {
            if (SceneManager.GetActiveScene().name != "Garage" && !PlayerData.isTutorial)
            {
                GetComponent<RCC_CarControllerV3>().enabled = false;
            }
        }

        // From here on, live events reach OnEventHandler directly; earlier ones are replayed by
        // checkBuffer.
        PhotonNetwork.OnEventCall += this.OnEventHandler;

        // setupHUD
        if (Quest_HUD.instance_BG){
            Quest_HUD.instance_BG.setup();
        }

        // The first quest starts after one full idle phase of time_default ticks.
        time = time_default;

        // One-second delay before the pending buffered events are replayed.
        Invoke("checkBuffer", 1f);
    }

    /// <summary>
    /// Replays the pairs collected in Quest_Window.questBG_buffer in their stored order, as though
    /// they had just arrived with sender 0. Setting the buffer to null afterwards makes later
    /// events rely only on the live subscription.
    /// </summary>
    void checkBuffer() {
        if(this == null || gameObject == null || !photonView.isMine)
        {
            return;
        }

        if(Quest_Window.instance.questBG_buffer != null && Quest_Window.instance.questBG_buffer.Count > 0)
        {
            for(int i = 0; i < Quest_Window.instance.questBG_buffer.Count; i++)
            {
                OnEventHandler(Quest_Window.instance.questBG_buffer[i].Key, Quest_Window.instance.questBG_buffer[i].Value, 0);
            }
        }

        Quest_Window.instance.questBG_buffer = null;
    }

    /// <summary>
    /// Receives every raised event, including this client's own, because getEventOptions sends to
    /// all receivers. Content formats: a quest id string for add/finish, a number for time,
    /// waypoint and case, a PlayFab ID for completeCase, and a two-string array {quest id, PlayFab
    /// ID} for the hunt codes. Numbers are read through ToString and Int32.Parse, so boxed ints
    /// arrive correctly.
    /// </summary>
    void OnEventHandler(byte eventCode, object content, int senderId)
    {
        if (this == null || gameObject == null || !photonView.isMine)
        {
            return;
        }

        // Logs the event before dispatch, so events of any code, known or not, are kept.
        listCache.Add(new KeyValuePair<byte, object>(eventCode, content));

        if (eventCode == eventCode_addQuest)
        { // квест запущен
            addQuest(content.ToString());
        }

        if (eventCode == eventCode_finishQuest)
        { // квест выполнен
            finishQuest(content.ToString());
        }

        // Обновляем индикатор до конца квеста на всех клиентах
        if (eventCode == eventCode_time)
        {
            time = Int32.Parse(content.ToString());
        }

        // отмечаем выполнение задачи по прибитию в точку (Tranzit)
        if (eventCode == eventCode_completeWaypoint)
        {
            completeWaypoint(Int32.Parse(content.ToString()));
        }

        // открытие ящика с предметом (Loot)
        if (eventCode == eventCode_addCase)
        {
            addCase(Int32.Parse(content.ToString()));
        }

        // закрытие ящика с предметом (Loot)
        if (eventCode == eventCode_completeCase)
        {
            completeCase(content.ToString());
        }

        // Начало охоты
        if (eventCode == eventCode_addQuestHunt)
        {
            // For a hunt start, str[0] is the quest id and str[1] is the PlayFab ID of the player
            // chosen as the animal.
            string[] str = content as string[];
            addQuestHunt(str[0], str[1]);
        }

        // отмечаем выполнение задачи по прибитию в точку (Hunt)
        if (eventCode == eventCode_completeWaypointHunt)
        {
            completeWaypointHunt(Int32.Parse(content.ToString()));
        }

        // Завершение охоты
        if (eventCode == eventCode_finishQuestHunt)
        {
            string[] str = content as string[];
            // For a hunt finish, the second string is the winner: the animal when all hunt
            // waypoints were reached, or the hunter when completeHunt fired.
            finishQuestHunt(str[0], str[1]);
        }

        // Завершение Hunt
        if (eventCode == eventCode_completeHunt)
        {
            string[] str = content as string[];
            finishQuestHunt(str[0], str[1]);
        }
    }

    /// <summary>
    /// True from addQuest until finishQuest. It gates the per-second player refresh and the hunt
    /// icon timer, so neither runs between quests.
    /// </summary>
    bool isCanUpdate = false;
    void Update()
    {
        if (sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial)
        {
            return;
        }

        if (this == null || gameObject == null || !photonView.isMine)
        {
            return;
        }

        // Claims the static instance for the locally owned copy once a Photon connection exists.
        if (instance == null)
        {
            if (PhotonNetwork.connected)
            {
                if (photonView)
                {
                    if (photonView.isMine)
                    {
                        if (instance != null)
                        {
                            Destroy(instance);
                        }
                        instance = this;
                    }
                }
            }
        }

        if (photonView.isMine)
        {
            if (isCanUpdate)
            {
                // Example: at 60 fps the accumulator passes 1 after about 61 frames. Then it
                // resets and calls updatePlayersData(false), which adds only new IDs and keeps
                // existing scores.
                if (time_Loop_UpdatePlayersData <= 1f)
                {
                    time_Loop_UpdatePlayersData += Time.deltaTime;
                }
                else
                {
                    time_Loop_UpdatePlayersData = 0;
                    updatePlayersData(false);
                }

                // After a hunt waypoint, every icon is shown for 5 seconds. When the timer runs
                // out, the animal's map icon is hidden again and all the others are shown.
                if (hunt_Animal_isViewAnim)
                {
                    if (hunt_Animal_timer > 0)
                    {
                        hunt_Animal_timer -= Time.deltaTime;
                    }
                    else
                    {
                        hunt_Animal_timer = 5f;
                        hunt_Animal_isViewAnim = false;

                        for(int i = 0; i < players.Count; i++)
                        {
                            if(players[i].playfabID == animal_playfabID)
                            {
                                players[i].go.GetComponent<MapTarget>().icon.gameObject.SetActive(false);
                            }
                            else
                            {
                                players[i].go.GetComponent<MapTarget>().icon.gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }

        // Only the master client drives the quest clock. Other clients only receive time and quest
        // events.
        if (PhotonNetwork.isMasterClient)
        {
            if (photonView)
            {
                if (photonView.isMine)
                {
                    if (time_Loop <= 1f)
                    {
                        time_Loop += Time.deltaTime;
                    }
                    else
                    {
                        time_Loop = 0f;

                        // The tick goes only to the other clients, without room caching, because
                        // the master already holds the value. Example: from 1, the tick makes time
                        // 0 and the zero branch below runs in the same frame.
                        if (time > 0)
                        {
                            time--;

                            RaiseEventOptions eventOptions = new RaiseEventOptions();
                            eventOptions.CachingOption = EventCaching.DoNotCache;
                            eventOptions.Receivers = ReceiverGroup.Others;
                            eventOptions.TargetActors = null; // You would have to set the Array to the actorNumbers you want to address.
                            eventOptions.InterestGroup = 0; // Set this to an interest-group you want to send this to. 
                            PhotonNetwork.RaiseEvent(eventCode_time, time, true, eventOptions);
                        }

                        // On expiry the timer is reset first, so the next phase gets a full count,
                        // and then the current state decides between starting and finishing.
                        if (time <= 0)
                        {
                            time = time_default;

                            if (currentQuest == null)
                            { // если квест не запущен
                                currentQuest = getRandomQuest();
                                Debug.Log("Начинаем квест " + currentQuest.id);
                                // typeCheck 6 is the hunt. A random player's PlayFab ID is chosen
                                // as the animal and sent with the quest id under a separate event
                                // code.
                                if(currentQuest.typeCheck != 6)
                                {
                                    PhotonNetwork.RaiseEvent(eventCode_addQuest, currentQuest.id, true, getEventOptions());
                                }
                                else
                                {
                                    animal_playfabID = getRandomPlayfabID();
                                    string[] strArray = new string[] { currentQuest.id, animal_playfabID};
                                    PhotonNetwork.RaiseEvent(eventCode_addQuestHunt, strArray, true, getEventOptions());
                                }
                            }
                            else
                            { // если квест запущен
                                Debug.Log("Заканчиваем квест " + currentQuest.id);
                                // The finish event is cached and sent to all, so the master also
                                // runs finishQuest through its own handler.
                                if (currentQuest.typeCheck != 6)
                                {
                                    PhotonNetwork.RaiseEvent(eventCode_finishQuest, currentQuest.id, true, getEventOptions());
                                }
                                else
                                {
                                    string[] strArray = new string[] { currentQuest.id, animal_playfabID };
                                    PhotonNetwork.RaiseEvent(eventCode_finishQuestHunt, strArray, true, getEventOptions());
                                }
                            }
                        }
                    }
                }
            }
        }

        // ++++++++++++
        // TEST
        // ++++++++++++
        if (PhotonNetwork.isMasterClient)
        {
            if (photonView)
            {
                if (photonView.isMine)
                {
                    // End key: the master forces the current quest to finish and restarts the
                    // timer.
                    if (Input.GetKeyDown(KeyCode.End))
                    {
                        time = time_default;
                        Debug.Log("Заканчиваем квест " + currentQuest.id);
                        // Заканчиваем квест
                        if (currentQuest.typeCheck != 6)
                        {
                            PhotonNetwork.RaiseEvent(eventCode_finishQuest, currentQuest.id, true, getEventOptions());
                        }
                        else
                        {
                            string[] strArray = new string[] { currentQuest.id, animal_playfabID };
                            PhotonNetwork.RaiseEvent(eventCode_finishQuestHunt, strArray, true, getEventOptions());
                        }
                    }

                    // Home key: the master forces a new random quest to start, using the same hunt
                    // branching as the timer.
                    if (Input.GetKeyDown(KeyCode.Home))
                    {
                        time = time_default;
                        currentQuest = getRandomQuest();
                        Debug.Log("Начинаем квест " + currentQuest.id);
                        // Начинаем квест
                        if (currentQuest.typeCheck != 6)
                        {
                            PhotonNetwork.RaiseEvent(eventCode_addQuest, currentQuest.id, true, getEventOptions());
                        }
                        else
                        {
                            // Если это Hunt
                            animal_playfabID = getRandomPlayfabID();
                            string[] strArray = new string[] { currentQuest.id, animal_playfabID };
                            PhotonNetwork.RaiseEvent(eventCode_addQuestHunt, strArray, true, getEventOptions());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Announces the local player as the one who completed the case. Room caching lets late joiners
    /// replay it.
    /// </summary>
    public void completeCaseEvent() {
        PhotonNetwork.RaiseEvent(eventCode_completeCase, PlayerData.PlayFabId, true, getEventOptions());
    }

    /// <summary>
    /// Only the first case completion per quest counts: isCompleteCase blocks repeats until
    /// addQuest clears it for the next case quest. The winner's score becomes 1 and everyone else's
    /// 0, so only the winner passes the positive-score reward check in finishQuest.
    /// </summary>
    public void completeCase(string playfabID) {
        if(isCompleteCase)
        {
            return;
        }

        isCompleteCase = true;

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                players[i].score = 1;
            }
            else
            {
                players[i].score = 0;
            }
        }

        // Деактивируем все кейсы
        for (int i = 0; i < cases.Count; i++)
        {
            // Every case object gets its complete call, not just the active one.
            cases[i].complete();
        }

        // Removes the case HUD markers of type QuestStroika.
        for(int i = 0; i < bl_HudManager.instance.Huds.Count; i++)
        {
            if(bl_HudManager.instance.Huds[i].iconType == IconTypes.QuestStroika)
            {
                bl_HudManager.instance.Huds[i].Hide = true;
                bl_HudManager.instance.RemoveHud(i);
            }
        }

        // The master ends the quest at once and restarts the timer, so the following idle phase
        // runs the full time_default ticks.
        if (PhotonNetwork.isMasterClient)
        {
            if (photonView)
            {
                if (photonView.isMine)
                {
                    time = time_default;
                    PhotonNetwork.RaiseEvent(eventCode_finishQuest, currentQuest.id, true, getEventOptions());
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds cases from the children of Quest_BG_Cases in child order and deactivates each case.
    /// It then takes their areas off the map and removes the QuestStroika HUD markers, leaving no
    /// case visible until addCase picks one.
    /// </summary>
    void resetCases() {
        cases = new List<Quest_BG_Case>();
        GameObject cs = GameObject.Find("Quest_BG_Cases");
        for (int i = 0; i < cs.transform.childCount; i++)
        {
            cases.Add(cs.transform.GetChild(i).GetComponent<Quest_BG_Case>());
            cs.transform.GetChild(i).gameObject.SetActive(false);
        }

        for (int i = 0; i < cases.Count; i++)
        {
            if (cases[i].area.GetComponent<MapTarget>())
            {
                UI_Map.instance.removeTargetFromMap(cases[i].area.GetComponent<MapTarget>());
            }
        }


        for (int i = 0; i < bl_HudManager.instance.Huds.Count; i++)
        {
            if (bl_HudManager.instance.Huds[i].iconType == IconTypes.QuestStroika)
            {
                bl_HudManager.instance.Huds[i].Hide = true;
                bl_HudManager.instance.RemoveHud(i);
            }
        }
    }

    /// <summary>
    /// Lets only the first addCase of a quest act. finishQuest clears it.
    /// </summary>
    bool isAddCase = false;
    /// <summary>
    /// Renumbers each case by its list index, then activates and initializes only the case whose
    /// index equals id. Example: with 4 cases and id 2, child 2 is shown and children 0, 1 and 3
    /// are hidden.
    /// </summary>
    void addCase(int id)
    {
        if(isAddCase)
        {
            return;
        }

        isAddCase = true;

        for (int i = 0; i < cases.Count; i++)
        {
            cases[i].id = i;
            if (cases[i].id == id)
            {
                cases[i].gameObject.SetActive(true);
                cases[i].init();
            }
            else
            {
                cases[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Broadcasts a reached transit waypoint by index. Each client's completeWaypoint marks it.
    /// </summary>
    public void completeWaypointEvent(int id)
    {
        PhotonNetwork.RaiseEvent(eventCode_completeWaypoint, id, true, getEventOptions());
    }

    public void completeWaypointHuntEvent(int id)
    {
        PhotonNetwork.RaiseEvent(eventCode_completeWaypointHunt, id, true, getEventOptions());
    }


    /// <summary>
    /// Called by a hunter's Quest_BG_Player within 5 units of the animal. isCompleteHunt stops the
    /// once-per-second checks from sending again until the next addQuestHunt. The sent PlayFab ID
    /// becomes the winner in finishQuestHunt.
    /// </summary>
    public void completeHunt(string playfabID) {
        if(!photonView.isMine)
        {
            return;
        }

        if(isCompleteHunt)
        {
            return;
        }

        isCompleteHunt = true;
        Debug.Log("completeHunt");
        string[] strArray = new string[] { currentQuest.id, playfabID };
        PhotonNetwork.RaiseEvent(eventCode_completeHunt, strArray, true, getEventOptions());
    }

    /// <summary>
    /// Marks the hunt waypoint with the given index and counts completed ones. Example with 3
    /// waypoints: after the second one the count is 2, so map icons are revealed for 5 seconds;
    /// after the third the count is 3, and the master finishes the hunt with the animal as the
    /// winner.
    /// </summary>
    void completeWaypointHunt(int id) {
        Debug.Log("completeWaypointHunt: " + id);
        int count = 0;
        for (int i = 0; i < waypoints_Hunt.Count; i++)
        {
            if (waypoints_Hunt[i].id == id)
            {
                waypoints_Hunt[i].complete();
            }

            if (waypoints_Hunt[i].isComplete)
            {
                count++;
            }
        }

        if (count == waypoints_Hunt.Count)
        {
            hunt_Animal_isViewAnim = false;
            string[] strArray = new string[] { currentQuest.id, animal_playfabID };
            if (PhotonNetwork.isMasterClient)
                PhotonNetwork.RaiseEvent(eventCode_finishQuestHunt, strArray, true, getEventOptions());
        }
        else {
            // Зверь бежит
            hunt_Animal_timer = 5f;
            // Restarts the 5-second reveal window that Update counts down before hiding the
            // animal's icon again.
            hunt_Animal_isViewAnim = true;

            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].playfabID == animal_playfabID)
                {
                    players[i].go.GetComponent<MapTarget>().icon.gameObject.SetActive(true);
                }
                else
                {
                    players[i].go.GetComponent<MapTarget>().icon.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Marks the transit waypoint with the given index, then counts completed waypoints. When every
    /// waypoint is complete, the master sends the finish event. With an empty list the count check
    /// passes on the first call.
    /// </summary>
    void completeWaypoint(int id) {
        Debug.Log("completeWaypoint: " + id);
        int count = 0;
        for (int i = 0; i < waypoints.Count; i++)
        {
            if (waypoints[i].id == id)
            {
                waypoints[i].complete();
            }

            if (waypoints[i].isComplete)
            {
                count++;
            }
        }

        // Only the master raises the finish, so one event is sent even though every client runs
        // this count.
        if (count == waypoints.Count && PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.RaiseEvent(eventCode_finishQuest, currentQuest.id, true, getEventOptions());
        }
    }

    /// <summary>
    /// Collects Quest_BG_Waypoints children, sets each id to its child index, and resets each
    /// waypoint. addQuest passes true for a transit quest; Start and finishQuest pass false.
    /// </summary>
    void resetWaypoints(bool isView)
    {
        waypoints = new List<Quest_BG_Waypoint>();
        GameObject ws = GameObject.Find("Quest_BG_Waypoints");
        for (int i = 0; i < ws.transform.childCount; i++)
        {
            waypoints.Add(ws.transform.GetChild(i).GetComponent<Quest_BG_Waypoint>());
        }

        for (int i = 0; i < waypoints.Count; i++)
        {
            waypoints[i].id = i;
            waypoints[i].reset(isView);
        }
    }

    /// <summary>
    /// True during the 5-second reveal after a hunt waypoint. hunt_Animal_timer counts that window
    /// down in Update.
    /// </summary>
    bool hunt_Animal_isViewAnim = false;
    float hunt_Animal_timer = 5f;
    /// <summary>
    /// Same rebuild as resetWaypoints, for Quest_BG_Waypoints_Hunt. addQuestHunt passes true only
    /// on the animal's own client, so only the animal is shown the waypoints.
    /// </summary>
    void resetWaypointsHunt(bool isView)
    {
        if (!photonView.isMine)
        {
            return;
        }

        Debug.Log("resetWaypointsHunt isView: " + isView);

        waypoints_Hunt = new List<Quest_BG_Waypoint>();
        GameObject ws = GameObject.Find("Quest_BG_Waypoints_Hunt");
        for (int i = 0; i < ws.transform.childCount; i++)
        {
            waypoints_Hunt.Add(ws.transform.GetChild(i).GetComponent<Quest_BG_Waypoint>());
        }

        for (int i = 0; i < waypoints_Hunt.Count; i++)
        {
            waypoints_Hunt[i].id = i;
            waypoints_Hunt[i].reset(isView);
        }
    }


    /// <summary>
    /// The winner gets 10000 and everyone else 0. Only the winner can then pass the positive-score
    /// check for a reward in finishQuest, whatever stats were collected.
    /// </summary>
    void finishQuestHunt(string idQuest, string playfabID) {
        Debug.Log("finishQuestHunt: " + idQuest + " winner: " + playfabID);
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                players[i].score = 10000;
            }
            else
            {
                players[i].score = 0;
            }
        }
        finishQuest(idQuest);
    }

    void finishQuest(string idQuest)
    {
        // Stops the player refresh first, so no new entries are added while the list is ranked and
        // cleared.
        isCanUpdate = false;

        // очищаем кэш
        animal_playfabID = String.Empty;

        Debug.Log("finishQuest " + idQuest);
        // Отображаем результаты
        if (Quest_Player.instance.quest_main == null && !Quest_Window.instance.gameObject.activeSelf && !UI_Controller.instance.btnQuest.gameObject.activeSelf)
        {// если нет текущего квеста, и панель с квестами закрыта, показываем
            // The result panel opens only when the player has no main quest and the quest window
            // and quest button are both hidden.
            UI_Controller.instance.viewQuestPanel(true);
            UI_Controller.instance.BG_Texture.SetActive(false);
        }

        // The list is sorted with Quest_Player_Data's own comparison and then reversed. The local
        // player's index in this order is the rank shown.
        players.Sort();
        players.Reverse();
        // Example: local player at index 1 with score 40 gets panel mode 2 with place 2 plus the
        // quest money; at index 3, or with score 0, panel mode 3 with no place.
        for (int i = 0; i < players.Count; i++)
        {
            if (PlayerData.PlayFabId == players[i].playfabID)
            {
                if (i < 3 && players[i].score > 0)
                {
                    Quest_Panel.instance.setup(idQuest, 2, i + 1);
                    // The reward that the result panel shows is paid here.
                    AccountManager.instance.addVC(Quest_Data.instance.getQuest(idQuest).money, "SC");
                }
                else
                {
                    Quest_Panel.instance.setup(idQuest, 3, 0);
                }
            }
        }

        // Only the controller's references are dropped. Each Quest_BG_Player keeps its own
        // myPlayerData reference until its next setup.
        for (int i = 0; i < players.Count; i++)
        {
            players[i] = null;
        }
        players = new List<Quest_Player_Data>();

        // prevQuest is looked up again by id for getRandomQuest. Transit and case quests also hide
        // their scene objects again.
        if (currentQuest != null)
        {
            prevQuest = Quest_Data.instance.getQuest(currentQuest.id);
            if (currentQuest.typeCheck == 3)
            {
                resetWaypoints(false);
            }
            if (currentQuest.typeCheck == 5)
            {
                resetCases();
            }
        }

        for(int i = 0; i < bl_HudManager.instance.Huds.Count; i++)
        {
            if(bl_HudManager.instance.Huds[i].iconType == IconTypes.QuestStroika)
            {
                bl_HudManager.instance.Huds[i].Hide = true;
                bl_HudManager.instance.RemoveHud(i);
            }
        }

        // Clearing currentQuest makes the next timer expiry start a new quest. Clearing isAddCase
        // lets the next case quest activate a case.
        isAddCase = false;
        currentQuest = null;
    }

    /// <summary>
    /// Shows the intro panel when the player is idle and sets currentQuest. It then rebuilds
    /// players with a reset, so each Quest_BG_Player is linked to a fresh entry with zeroed stats.
    /// Transit waypoints are shown for type 3, and for type 5 the master picks the case.
    /// </summary>
    void addQuest(string idQuest)
    {
        Debug.Log("addQuest " + idQuest);

        if (Quest_Player.instance.quest_main == null && !Quest_Window.instance.gameObject.activeSelf && !UI_Controller.instance.btnQuest.gameObject.activeSelf){ // если нет текущего квеста, и панель с квестами закрыта, показываем
            UI_Controller.instance.viewQuestPanel(true);
            UI_Controller.instance.BG_Texture.SetActive(false);
            Quest_Panel.instance.setup(idQuest, 1, 0);
        }

        currentQuest = Quest_Data.instance.getQuest(idQuest);

        isCanUpdate = true;
        updatePlayersData(true);

        if (currentQuest.typeCheck == 3)
        {
            resetWaypoints(true);
        }

        // Кейсы для Осмотрщика улик
        if (currentQuest.typeCheck == 5)
        {
            isCompleteCase = false; 
            if (PhotonNetwork.isMasterClient && photonView && photonView.isMine)
            {
                // The draw is clamped to the last index. Example with 4 cases: getRandom(5)
                // returning 4 becomes 3.
                int randID = Case.getRandom(cases.Count + 1);
                if (randID > cases.Count - 1)
                {
                    randID = cases.Count - 1;
                }
                Debug.Log("randID: " + randID);
                PhotonNetwork.RaiseEvent(eventCode_addCase, randID, true, getEventOptions());
            }
        }
    }

    /// <summary>
    /// addQuest runs first so the players list exists before the animal's object is looked up. Each
    /// player then learns whether it is a hunter and which transform to chase.
    /// </summary>
    void addQuestHunt(string idQuest, string playfabID)
    {
        if(!photonView.isMine)
        {
            return;
        }

        Debug.Log("addQuestHunt зверь " + playfabID);
        animal_playfabID = playfabID;

        isCompleteHunt = false;
        addQuest(idQuest);

        Transform tr = null;

        // If several entries share the ID, the last match provides the animal's transform.
        for(int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == playfabID)
            {
                tr = players[i].go.transform;
            }
        }

        for (int i = 0; i < players.Count; i++)
        {
            bool isHunt = players[i].playfabID != playfabID;
            Debug.Log("устанавливаем этому: " + players[i].playfabID + ", это охотник? " + isHunt);
            Debug.Log("устанавливаем " + players[i].go.name + " зверя для счета дистанции: " + tr.name);

            players[i].go.GetComponent<Quest_BG_Player>().setupHunt(isHunt, tr);
        }

        // Hunt waypoints are made visible only when the local player is the animal.
        resetWaypointsHunt(PlayerData.PlayFabId == playfabID);


        Quest_Panel.instance.setup(idQuest, 1, 0);


        // Hides the animal's map icon and shows everyone else's, the same state Update returns to
        // after each reveal window.
        for(int i = 0; i < players.Count; i++)
        {
            if (players[i].playfabID == animal_playfabID)
            {
                players[i].go.GetComponent<MapTarget>().icon.gameObject.SetActive(false);
            }
            else
            {
                players[i].go.GetComponent<MapTarget>().icon.gameObject.SetActive(true);
            }
        }
    }

    // Создаем и обновляем данные по игрокам в комнатах.
    void updatePlayersData(bool isReset){
        // Scans objects tagged Player and PlayerAvatar and makes an entry for each one that has
        // Quest_BG_Player, keyed by its MapTarget playerID. An ID already in the list is skipped,
        // so existing entries and scores stay. A new entry during a quest is linked with setup,
        // and isReset is passed on: addQuest resets stats, while the per-second refresh leaves a
        // late joiner's stats as they are.
        GameObject[] playerGOs = GameObject.FindGameObjectsWithTag("Player");
        GameObject[] playerAvatars = GameObject.FindGameObjectsWithTag("PlayerAvatar");
        for (int i = 0; i < playerGOs.Length; i++){
            if (playerGOs[i].GetComponent<Quest_BG_Player>())
            {
                Quest_Player_Data playerData = new Quest_Player_Data();
                if (isReset)
                {
                    playerData.score = 0;
                }
                playerData.playfabID = playerGOs[i].GetComponent<MapTarget>().playerID;
                playerData.username = playerGOs[i].GetComponent<MapTarget>().playerName;
                playerData.go = playerGOs[i];

                // Linear duplicate check by PlayFab ID, so an object found under both tags or in a
                // later scan is added once.
                bool isNew = true;
                for (int k = 0; k < this.players.Count; k++)
                {
                    if (playerData.playfabID == this.players[k].playfabID)
                    {
                        isNew = false;
                    }
                }
                if (isNew)
                {
                    this.players.Add(playerData);

                    if (currentQuest != null)
                    {
                        playerGOs[i].GetComponent<Quest_BG_Player>().setup(currentQuest, playerData, isReset);
                    }
                }
            }
        }

        for (int i = 0; i < playerAvatars.Length; i++)
        {
            if (playerAvatars[i].GetComponent<Quest_BG_Player>())
            {
                Quest_Player_Data playerData = new Quest_Player_Data();
                if (isReset)
                {
                    playerData.score = 0;
                }
                playerData.playfabID = playerAvatars[i].GetComponent<MapTarget>().playerID;
                playerData.username = playerAvatars[i].GetComponent<MapTarget>().playerName;
                playerData.go = playerAvatars[i];

                bool isNew = true;
                for (int k = 0; k < this.players.Count; k++)
                {
                    if (playerData.playfabID == this.players[k].playfabID)
                    {
                        isNew = false;
                    }
                }
                if (isNew)
                {
                    this.players.Add(playerData);

                    if (currentQuest != null)
                    {
                        playerAvatars[i].GetComponent<Quest_BG_Player>().setup(currentQuest, playerData, isReset);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gathers the MapTarget playerIDs of all Player and PlayerAvatar objects, without checking for
    /// Quest_BG_Player, and returns one chosen at random through Case.getRandom.
    /// </summary>
    string getRandomPlayfabID() {
        GameObject[] playerGOs = GameObject.FindGameObjectsWithTag("Player");
        GameObject[] playerAvatars = GameObject.FindGameObjectsWithTag("PlayerAvatar");

        List<string> playfabIDs = new List<string>();

        for (int i = 0; i < playerGOs.Length; i++)
        {
            playfabIDs.Add(playerGOs[i].GetComponent<MapTarget>().playerID);
        }

        for (int i = 0; i < playerAvatars.Length; i++)
        {
            playfabIDs.Add(playerAvatars[i].GetComponent<MapTarget>().playerID);
        }

        int rnd = Case.getRandom(playfabIDs.Count);

        return playfabIDs[rnd];
    }

    /// <summary>
    /// Draws an index, clamps it to the last index, then moves one place forward if the drawn quest
    /// repeats prevQuest. It moves one more place if the drawn quest is a hunt and the room has at
    /// most one player, wrapping past the end to 0. Example with 5 quests: drawing index 3, which
    /// is both the previous quest and a hunt in a solo room, gives 5, which wraps to 0. The quest
    /// landed on is not checked again.
    /// </summary>
    Quest getRandomQuest()
    {
        int rand = Case.getRandom(listQuest.Count + 1);
        if (rand > listQuest.Count - 1)
        {
            rand = listQuest.Count - 1;
        }

        if (listQuest.Count - 1 < rand)
        {
            listQuest = Quest_Data.instance.getBGQuests();
            rand = Case.getRandom(listQuest.Count + 1);
            if (rand > listQuest.Count - 1)
            {
                rand = listQuest.Count - 1;
            }
        }

        Quest quest = listQuest[rand];

        if (prevQuest != null)
        {
            if (quest.id == prevQuest.id)
            {
                rand++;
            }
        }

        // Не беремся охотиться на зверей в одиночку
        if(quest.typeCheck == 6 && PhotonNetwork.playerList.Length <= 1)
        {
            rand++;
        }


        if (rand > listQuest.Count - 1)
        {
            rand = 0;
        }
        quest = listQuest[rand];
        return quest;
    }

    /// <summary>
    /// Events go to every client including the sender, so the master handles its own events through
    /// OnEventHandler. They are stored in the global room cache, so clients that join later receive
    /// the earlier events.
    /// </summary>
    RaiseEventOptions getEventOptions()
    {
        RaiseEventOptions re = new RaiseEventOptions
        {
            CachingOption = EventCaching.AddToRoomCacheGlobal,
            Receivers = ReceiverGroup.All,
            TargetActors = null, // You would have to set the Array to the actorNumbers you want to address.
            InterestGroup = 0, // Set this to an interest-group you want to send this to. 
        };

        return re;
    }
    /// <summary>
    /// Set by the first completeCase of a quest and cleared in addQuest when a case quest starts.
    /// </summary>
    public bool isCompleteCase = false;

    /// <summary>
    /// Blocks duplicate hunt completions until the next addQuestHunt.
    /// </summary>
    bool isCompleteHunt = false;
    /// <summary>
    /// PlayFab ID of the player being hunted. finishQuest empties it, and hunt icon and waypoint
    /// handling compare against it.
    /// </summary>
    string animal_playfabID = string.Empty;
}
