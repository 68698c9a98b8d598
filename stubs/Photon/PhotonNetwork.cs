// Stand-in for Photon PUN classic's PhotonNetwork: an in-memory server with one local player, no network;
// the host part may put other players into rooms (AddPlayer). Calls answer at once, except the local
// player's own RaiseEvent copy and the FindFriends answer, which come on the next frame (PhotonHandler);
// callbacks (OnJoinedRoom, ...) go by name to every active MonoBehaviour, as PUN's SendMonoMessage does.
// A room exists while the player is in it and then for RoomOptions.EmptyRoomTtl (0 by default, as in PUN)
// or while other players are in it; JoinRoom / JoinRandomRoom fail with their callbacks when no such room
// is there. In a room (or offline mode) the local player has actor number 1 and
// is the master client, unless the host part sets MasterIsRemote (a player who joins a room whose master is
// elsewhere); the players the host puts in a room get 2, 3, ...
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
    public const int MAX_VIEW_IDS = 1000;

    public delegate void EventCallback(byte eventCode, object content, int senderId);

    /// <summary>Receives RaiseEvent events whose receivers include the local player.</summary>
    public static EventCallback OnEventCall;

    public static bool autoJoinLobby;
    public static bool automaticallySyncScene;
    public static int sendRate;
    public static int sendRateOnSerialize;
    public static PhotonLogLevel logLevel;
    public static AuthenticationValues AuthValues;
    public static string gameVersion;
    public static PhotonPlayer player { get; private set; }
    /// <summary>The answer of the last FindFriends; null before any.</summary>
    public static List<FriendInfo> Friends { get; internal set; }
    /// <summary>Host side: the room's master client is another (absent) player, so the local player is not master.</summary>
    public static bool MasterIsRemote;
    /// <summary>Host side: the events RaiseEvent sent to other players (code and content), as the server saw them.</summary>
    public static readonly List<KeyValuePair<byte, object>> EventsToOthers = new List<KeyValuePair<byte, object>>();

    private static bool online;
    private static bool everConnected;
    private static bool offline;
    private static bool lobby;
    private static Room currentRoom;
    private static readonly Dictionary<string, Room> serverRooms = new Dictionary<string, Room>();
    private static readonly List<GameObject> instantiated = new List<GameObject>();
    private static int lastViewSubId;
    private static readonly Dictionary<string, MethodInfo> callbackCache = new Dictionary<string, MethodInfo>();

    static PhotonNetwork()
    {
        ResetState();
        EngineHost.Resetting += ResetState;
    }

    private static void ResetState()
    {
        OnEventCall = null;
        autoJoinLobby = true;
        automaticallySyncScene = false;
        sendRate = 20;
        sendRateOnSerialize = 10;
        logLevel = PhotonLogLevel.ErrorsOnly;
        AuthValues = null;
        gameVersion = null;
        player = new PhotonPlayer(true, -1, string.Empty);
        Friends = null;
        MasterIsRemote = false;
        EventsToOthers.Clear();
        online = false;
        everConnected = false;
        offline = false;
        lobby = false;
        currentRoom = null;
        serverRooms.Clear();
        instantiated.Clear();
        lastViewSubId = 0;
    }

    public static bool connected { get { return offline || online; } }
    /// <summary>
    /// PUN's connectedAndReady is false while an operation such as joining a room is under way; as
    /// every call here completes at once, it always equals connected.
    /// </summary>
    public static bool connectedAndReady { get { return connected; } }
    public static bool insideLobby { get { return lobby; } }
    public static bool inRoom { get { return currentRoom != null; } }
    public static bool isMasterClient { get { return offline || (currentRoom != null && !MasterIsRemote); } }
    public static Room room { get { return currentRoom; } }
    /// <summary>
    /// PUN's time is the server's clock, shared by all players in the room; here it is the local
    /// Time.time, which starts near zero with the app and stops while Time.timeScale is 0.
    /// </summary>
    public static double time { get { return Time.time; } }

    public static PhotonPlayer[] playerList
    {
        get
        {
            List<PhotonPlayer> all = new List<PhotonPlayer>(otherPlayers);
            if (currentRoom != null)
            {
                all.Insert(0, player);
            }
            return all.ToArray();
        }
    }

    /// <summary>The players the host part put in the current room.</summary>
    public static PhotonPlayer[] otherPlayers { get { return currentRoom != null ? currentRoom.others.ToArray() : new PhotonPlayer[0]; } }

    public static string playerName
    {
        get { return player.NickName; }
        set { player.NickName = value; }
    }

    public static string NickName
    {
        get { return player.NickName; }
        set { player.NickName = value; }
    }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
            {
                return;
            }
            if (value && connected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            offline = value;
            player.ID = -1;
            if (value)
            {
                SendMonoMessage("OnConnectedToMaster");
            }
            else
            {
                LeaveCurrentRoom();
            }
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (online)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: connected");
            return false;
        }
        if (offline)
        {
            offline = false;
            LeaveCurrentRoom();
            Debug.LogWarning("ConnectToMaster() disabled the offline mode. No longer offline.");
        }
        PhotonNetwork.gameVersion = gameVersion;
        Connect();
        return true;
    }

    public static bool Reconnect()
    {
        if (!everConnected)
        {
            Debug.LogWarning("Reconnect() failed. It seems the client wasn't connected before?! Current state: disconnected");
            return false;
        }
        if (connected)
        {
            Debug.LogWarning("Reconnect() failed. Client is not disconnected. Current state: connected");
            return false;
        }
        Connect();
        return true;
    }

    /// <summary>
    /// PUN reads the app id and region from its server settings and waits for the server to answer;
    /// this reads no settings and is online at once, with no way to fail to connect.
    /// </summary>
    private static void Connect()
    {
        online = true;
        everConnected = true;
        if (AuthValues != null && !string.IsNullOrEmpty(AuthValues.UserId))
        {
            player.UserId = AuthValues.UserId;
        }
        else if (string.IsNullOrEmpty(player.UserId))
        {
            player.UserId = Guid.NewGuid().ToString();
        }
        SendMonoMessage("OnConnectedToPhoton");
        OnMaster();
    }

    /// <summary>On the master server: joins the lobby if autoJoinLobby, else reports OnConnectedToMaster.</summary>
    private static void OnMaster()
    {
        if (autoJoinLobby)
        {
            JoinLobby();
        }
        else
        {
            SendMonoMessage("OnConnectedToMaster");
        }
    }

    public static void Disconnect()
    {
        if (!connected)
        {
            return;
        }
        LeaveCurrentRoom();
        offline = false;
        online = false;
        lobby = false;
        SendMonoMessage("OnDisconnectedFromPhoton");
    }

    public static bool JoinLobby()
    {
        return JoinLobby(null);
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!online || currentRoom != null)
        {
            return false;
        }
        lobby = true;
        SendMonoMessage("OnJoinedLobby");
        SendMonoMessage("OnReceivedRoomListUpdate");
        return true;
    }

    public static bool CreateRoom(string roomName)
    {
        return CreateRoom(roomName, null, null, null);
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return CreateRoom(roomName, roomOptions, typedLobby, null);
    }

    /// <summary>
    /// typedLobby and expectedUsers are ignored here, while PUN files the room in that lobby and
    /// reserves slots for the expected users.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
    {
        if (!CanEnterRoom("CreateRoom"))
        {
            return false;
        }
        if (offline)
        {
            EnterRoom(new Room(roomName ?? "offline room", roomOptions), true);
            return true;
        }
        PurgeRooms();
        if (string.IsNullOrEmpty(roomName))
        {
            roomName = Guid.NewGuid().ToString();
        }
        if (serverRooms.ContainsKey(roomName))
        {
            SendMonoMessage("OnPhotonCreateRoomFailed", (short)32766, "A game with the specified id already exist.");
            return true;
        }
        Room created = new Room(roomName, roomOptions);
        serverRooms[roomName] = created;
        EnterRoom(created, true);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!CanEnterRoom("JoinRoom"))
        {
            return false;
        }
        if (offline)
        {
            EnterRoom(new Room(roomName, null), true);
            return true;
        }
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?");
            return false;
        }
        PurgeRooms();
        Room found;
        if (!serverRooms.TryGetValue(roomName, out found))
        {
            SendMonoMessage("OnPhotonJoinRoomFailed", (short)32758, "Game does not exist");
        }
        else if (!found.IsOpen)
        {
            SendMonoMessage("OnPhotonJoinRoomFailed", (short)32764, "Game closed");
        }
        else
        {
            // MaxPlayers is not checked, so a full room is still joined; PUN fails such a join
            // with OnPhotonJoinRoomFailed and code 32765 (game full).
            EnterRoom(found, false);
        }
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanEnterRoom("JoinOrCreateRoom"))
        {
            return false;
        }
        PurgeRooms();
        if (offline || string.IsNullOrEmpty(roomName) || !serverRooms.ContainsKey(roomName))
        {
            return CreateRoom(roomName, roomOptions, typedLobby);
        }
        return JoinRoom(roomName);
    }

    public static bool JoinRandomRoom()
    {
        return JoinRandomRoom(null, 0);
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        return JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, MatchmakingMode.FillRoom, null, null);
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!CanEnterRoom("JoinRandomRoom"))
        {
            return false;
        }
        if (offline)
        {
            EnterRoom(new Room("offline room", null), true);
            return true;
        }
        PurgeRooms();
        foreach (Room r in serverRooms.Values)
        {
            // PUN also skips full rooms, chooses by matchingType, and searches only the given
            // typed lobby and SQL filter; here the first open, visible room that fits MaxPlayers
            // and the properties is taken, full or not, and those arguments and expectedUsers are
            // ignored.
            if (r.IsOpen && r.IsVisible && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers) && HasProperties(r, expectedCustomRoomProperties))
            {
                EnterRoom(r, false);
                return true;
            }
        }
        SendMonoMessage("OnPhotonRandomJoinFailed", (short)32760, "No match found");
        return true;
    }

    private static bool HasProperties(Room r, Hashtable expected)
    {
        if (expected != null)
        {
            foreach (KeyValuePair<object, object> pair in expected)
            {
                if (!Equals(r.CustomProperties[pair.Key], pair.Value))
                {
                    return false;
                }
            }
        }
        return true;
    }

    private static bool CanEnterRoom(string operation)
    {
        if (offline && currentRoom != null)
        {
            Debug.LogError(operation + " failed. In offline mode you still have to leave a room to enter another.");
            return false;
        }
        if (!offline && (!online || currentRoom != null))
        {
            Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        return true;
    }

    private static void EnterRoom(Room r, bool created)
    {
        lobby = false;
        currentRoom = r;
        r.PlayerCount = r.others.Count + 1;
        r.closesAt = float.MaxValue;
        player.ID = 1;
        if (created)
        {
            SendMonoMessage("OnCreatedRoom");
        }
        SendMonoMessage("OnJoinedRoom");
    }

    /// <summary>Rooms whose EmptyRoomTtl ran out close.</summary>
    private static void PurgeRooms()
    {
        List<string> closed = new List<string>();
        foreach (Room r in serverRooms.Values)
        {
            if (r != currentRoom && r.closesAt <= Time.time)
            {
                closed.Add(r.Name);
            }
        }
        foreach (string name in closed)
        {
            serverRooms.Remove(name);
        }
    }

    public static bool LeaveRoom()
    {
        if (currentRoom == null)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
            return false;
        }
        LeaveCurrentRoom();
        SendMonoMessage("OnLeftRoom");
        if (online)
        {
            OnMaster();
        }
        return true;
    }

    /// <summary>Leaves the room without callbacks: the room empties (and closes unless it has an EmptyRoomTtl)
    /// and the objects this client instantiated are destroyed, as PUN's autoCleanUpPlayerObjects does.</summary>
    private static void LeaveCurrentRoom()
    {
        if (currentRoom == null)
        {
            return;
        }
        Room left = currentRoom;
        currentRoom = null;
        player.ID = -1;
        PhotonHandler.Clear();
        left.PlayerCount = left.others.Count;
        // Players who stay keep the room open.
        if (left.PlayerCount == 0 && left.emptyRoomTtl > 0)
        {
            left.closesAt = Time.time + left.emptyRoomTtl / 1000f;
        }
        else if (left.PlayerCount == 0 && serverRooms.ContainsKey(left.Name) && serverRooms[left.Name] == left)
        {
            serverRooms.Remove(left.Name);
        }
        foreach (GameObject go in instantiated)
        {
            if (go != null)
            {
                UnityEngine.Object.Destroy(go);
            }
        }
        instantiated.Clear();
    }

    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null)
        {
            customProperties = new Hashtable();
            foreach (object key in player.CustomProperties.Keys)
            {
                customProperties[key] = null;
            }
        }
        player.SetCustomProperties(customProperties);
    }

    /// <summary>Host side: another player enters the room of that name (made open and visible when the server has
    /// none); in the local player's room OnPhotonPlayerConnected is sent.</summary>
    public static PhotonPlayer AddPlayer(string roomName, string nickName, string userId, Hashtable customProperties)
    {
        PurgeRooms();
        Room r = currentRoom;
        if (r == null || r.Name != roomName)
        {
            if (!serverRooms.TryGetValue(roomName, out r))
            {
                r = serverRooms[roomName] = new Room(roomName, null);
            }
        }
        PhotonPlayer other = new PhotonPlayer(false, r.others.Count + 2, nickName);
        other.UserId = userId;
        PhotonPlayer.Merge(other.CustomProperties, customProperties);
        r.others.Add(other);
        r.PlayerCount++;
        if (r == currentRoom)
        {
            SendMonoMessage("OnPhotonPlayerConnected", other);
        }
        return other;
    }

    /// <summary>Answers on the next frame, as the server does: the local player's id and the ids of players in rooms
    /// are online, in their room.</summary>
    public static bool FindFriends(string[] friendsToFind)
    {
        if (!online || friendsToFind == null)
        {
            return false;
        }
        PurgeRooms();
        List<FriendInfo> found = new List<FriendInfo>();
        foreach (string id in friendsToFind)
        {
            bool me = id == player.UserId;
            FriendInfo info = new FriendInfo { UserId = id, IsOnline = me, Room = me && currentRoom != null ? currentRoom.Name : string.Empty };
            foreach (Room r in serverRooms.Values)
            {
                if (r.others.Exists(p => p.UserId == id))
                {
                    info.IsOnline = true;
                    info.Room = r.Name;
                }
            }
            found.Add(info);
        }
        PhotonHandler.Post(() =>
        {
            Friends = found;
            SendMonoMessage("OnUpdatedFriendList");
        });
        return true;
    }

    /// <summary>
    /// automaticallySyncScene has no effect here: only this client loads the scene, whereas with it
    /// set PUN's master client also makes every other client in the room load it.
    /// </summary>
    public static void LoadLevel(int levelNumber)
    {
        SceneManager.LoadScene(levelNumber);
    }

    public static void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    /// <summary>Clones the prefab registered under prefabName; its PhotonViews (or one added to the root when
    /// it has none) get fresh view ids of the local player, the group and the data.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || currentRoom == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        // As PUN does, the prefab's views carry the new ids while it is cloned, so the clone's Awake sees them.
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        int[] ids = new int[Math.Max(1, prefabViews.Length)];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = player.ID * MAX_VIEW_IDS + ++lastViewSubId;
        }
        for (int i = 0; i < prefabViews.Length; i++)
        {
            SetUp(prefabViews[i], ids[i], group, data);
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        for (int i = 0; i < prefabViews.Length; i++)
        {
            SetUp(prefabViews[i], 0, 0, null);
        }
        PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
        if (views.Length == 0)
        {
            views = new PhotonView[] { go.AddComponent<PhotonView>() };
        }
        for (int i = 0; i < views.Length && i < ids.Length; i++)
        {
            SetUp(views[i], ids[i], group, data);
        }
        // Other players never get a copy of this object, whereas PUN sends an instantiation event
        // to the room so each client makes its own.
        instantiated.Add(go);
        PhotonMessageInfo info = new PhotonMessageInfo(player, time, null);
        foreach (UnityEngine.MonoBehaviour behaviour in go.GetComponents<UnityEngine.MonoBehaviour>())
        {
            SendTo(behaviour, "OnPhotonInstantiate", new object[] { info });
        }
        return go;
    }

    private static void SetUp(PhotonView view, int viewID, byte group, object[] data)
    {
        view.viewID = viewID;
        view.group = group;
        view.instantiationData = data;
    }

    /// <summary>Delivers to OnEventCall on the next frame when the receivers include the local player (All,
    /// MasterClient, or TargetActors listing its actor number; not Others), and keeps in EventsToOthers what goes to other
    /// players. Only in a room, for event codes below 200. Cached events also go to the room's CachedEvents; a
    /// RemoveFromRoomCache event only drops cached ones.</summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        // sendReliable is ignored; nothing sent here can be lost or resent.
        if (currentRoom == null || eventCode >= 200)
        {
            Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
            return false;
        }
        if (options == null)
        {
            options = RaiseEventOptions.Default;
        }
        if (options.CachingOption == EventCaching.RemoveFromRoomCache)
        {
            currentRoom.CachedEvents.RemoveAll(e => eventCode == 0 || e.Key == eventCode);
            return true; // the server only drops the cached events: nothing is sent
        }
        if (options.CachingOption == EventCaching.AddToRoomCache || options.CachingOption == EventCaching.AddToRoomCacheGlobal)
        {
            // Stored only: players added later through AddPlayer get nothing replayed, whereas the
            // server sends cached events to each player who joins.
            currentRoom.CachedEvents.Add(new KeyValuePair<byte, object>(eventCode, eventContent));
        }
        bool toMe = options.TargetActors != null ? Array.IndexOf(options.TargetActors, player.ID) >= 0 : options.Receivers != ReceiverGroup.Others && (options.Receivers != ReceiverGroup.MasterClient || !MasterIsRemote);
        bool toOthers = options.TargetActors != null ? Array.Exists(options.TargetActors, a => a != player.ID) : options.Receivers != ReceiverGroup.MasterClient || MasterIsRemote;
        if (toOthers)
        {
            EventsToOthers.Add(new KeyValuePair<byte, object>(eventCode, eventContent));
        }
        if (toMe)
        {
            int sender = player.ID;
            PhotonHandler.Post(() =>
            {
                if (OnEventCall != null)
                {
                    OnEventCall(eventCode, eventContent, sender);
                }
            });
        }
        return true;
    }

    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, bool encrypt, params object[] parameters)
    {
        if (!CanSendRpc(methodName))
        {
            return;
        }
        // Calls to Others or OthersBuffered are dropped, and buffered calls are not kept for
        // players who join later as PUN's server keeps them; only the local copy runs, and encrypt
        // is ignored.
        if (target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered)
        {
            view.ExecuteRpc(methodName, parameters, player);
        }
    }

    internal static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, bool encrypt, params object[] parameters)
    {
        if (!CanSendRpc(methodName))
        {
            return;
        }
        if (targetPlayer == null)
        {
            Debug.LogError("RPC - targetPlayer is null. Cannot send RPC \"" + methodName + "\".");
            return;
        }
        // A targetPlayer other than the local player gets nothing, as that player's client does
        // not exist here.
        if (targetPlayer == player)
        {
            view.ExecuteRpc(methodName, parameters, player);
        }
    }

    private static bool CanSendRpc(string methodName)
    {
        if (!connected)
        {
            Debug.LogError("Could not execute RPC " + methodName + ". Not connected. Either connect to Photon OR use offline mode!");
            return false;
        }
        if (currentRoom == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
        }
        return true;
    }

    /// <summary>PUN's SendMonoMessage: calls the method of that name on every active MonoBehaviour that has one,
    /// without arguments if it takes none, with the one argument, or with all of them as one object[].</summary>
    internal static void SendMonoMessage(string methodName, params object[] parameters)
    {
        foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            if (behaviour != null)
            {
                SendTo(behaviour, methodName, parameters);
            }
        }
    }

    private static void SendTo(UnityEngine.MonoBehaviour behaviour, string methodName, object[] parameters)
    {
        MethodInfo method = FindCallback(behaviour.GetType(), methodName);
        if (method == null)
        {
            return;
        }
        ParameterInfo[] declared = method.GetParameters();
        object[] args = null;
        if (declared.Length == 1)
        {
            object arg = parameters.Length == 1 ? parameters[0] : parameters;
            if (arg == null ? declared[0].ParameterType.IsValueType : !declared[0].ParameterType.IsInstanceOfType(arg))
            {
                return;
            }
            args = new object[] { arg };
        }
        PhotonView.Call(method, behaviour, args);
    }

    private static MethodInfo FindCallback(Type type, string methodName)
    {
        string key = type.FullName + ":" + methodName;
        MethodInfo found;
        if (callbackCache.TryGetValue(key, out found))
        {
            return found;
        }
        for (Type t = type; t != null && found == null; t = t.BaseType)
        {
            foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (method.Name == methodName && method.GetParameters().Length <= 1)
                {
                    found = method;
                    break;
                }
            }
        }
        callbackCache[key] = found;
        return found;
    }
}
