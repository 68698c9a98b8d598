// Stand-in for Photon PUN classic's data types (PhotonPlayer, Room, RoomInfo, RoomOptions, TypedLobby,
// FriendInfo, RaiseEventOptions, EventCaching, PhotonTargets, AuthenticationValues, PunRPC) and
// ExitGames.Client.Photon.Hashtable: plain data kept in memory, no network.
using System;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a Dictionary whose indexer answers null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

public enum EventCaching : byte
{
    DoNotCache = 0,
    MergeCache = 1,
    ReplaceCache = 2,
    RemoveCache = 3,
    AddToRoomCache = 4,
    AddToRoomCacheGlobal = 5,
    RemoveFromRoomCache = 6,
    RemoveFromRoomCacheForActorsLeft = 7,
    SliceIncreaseIndex = 10,
    SliceSetIndex = 11,
    SlicePurgeIndex = 12,
    SlicePurgeUpToIndex = 13
}

public class RaiseEventOptions
{
    public static readonly RaiseEventOptions Default = new RaiseEventOptions();
    public EventCaching CachingOption;
    public byte InterestGroup;
    /// <summary>When set, the event goes to these actor numbers and Receivers is ignored.</summary>
    public int[] TargetActors;
    public ReceiverGroup Receivers;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
    public string Name;
    public LobbyType Type;

    public TypedLobby()
    {
        Name = string.Empty;
        Type = LobbyType.Default;
    }

    public TypedLobby(string name, LobbyType type)
    {
        Name = name;
        Type = type;
    }
}

public class RoomOptions
{
    public bool IsVisible = true;
    public bool IsOpen = true;
    public byte MaxPlayers;
    /// <summary>Milliseconds an empty room stays on the server (0: it closes when the last player leaves).</summary>
    public int EmptyRoomTtl;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class RoomInfo
{
    public string Name { get; internal set; }
    public int PlayerCount { get; internal set; }
    public byte MaxPlayers { get; set; }
    public bool IsOpen { get; set; }
    public bool IsVisible { get; set; }
    public Hashtable CustomProperties { get; internal set; }
    internal int emptyRoomTtl;
    internal float closesAt = float.MaxValue;

    internal RoomInfo(string name, RoomOptions options)
    {
        if (options == null)
        {
            options = new RoomOptions();
        }
        Name = name;
        MaxPlayers = options.MaxPlayers;
        IsOpen = options.IsOpen;
        IsVisible = options.IsVisible;
        emptyRoomTtl = options.EmptyRoomTtl;
        CustomProperties = new Hashtable();
        if (options.CustomRoomProperties != null)
        {
            foreach (KeyValuePair<object, object> pair in options.CustomRoomProperties)
            {
                CustomProperties[pair.Key] = pair.Value;
            }
        }
    }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", Name, IsVisible ? "visible" : "hidden", IsOpen ? "open" : "closed", MaxPlayers, PlayerCount);
    }
}

public class Room : RoomInfo
{
    /// <summary>The players other than the local one, put here by the host part.</summary>
    internal readonly List<PhotonPlayer> others = new List<PhotonPlayer>();
    /// <summary>Host side: the events kept for players who join later (code and content), as
    /// AddToRoomCache(Global) adds them and RemoveFromRoomCache drops them by code (0: any).</summary>
    public readonly List<KeyValuePair<byte, object>> CachedEvents = new List<KeyValuePair<byte, object>>();

    internal Room(string name, RoomOptions options) : base(name, options)
    {
    }

    /// <summary>Merges the properties into the room's (a null value removes the key).</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        PhotonPlayer.Merge(CustomProperties, propertiesToSet);
        if (PhotonNetwork.room == this)
        {
            PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
        }
    }
}

public class FriendInfo
{
    public string UserId { get; internal set; }
    [Obsolete("Use UserId.")]
    public string Name { get { return UserId; } }
    public bool IsOnline { get; internal set; }
    public string Room { get; internal set; }
    public bool IsInRoom { get { return IsOnline && !string.IsNullOrEmpty(Room); } }

    public override string ToString()
    {
        return string.Format("{0}\t is: {1}", UserId, !IsOnline ? "offline" : IsInRoom ? "playing" : "on master");
    }
}

public class AuthenticationValues
{
    public string UserId { get; set; }

    public AuthenticationValues()
    {
    }

    public AuthenticationValues(string userId)
    {
        UserId = userId;
    }
}

public class PhotonPlayer
{
    /// <summary>Actor number in the room: 1 for the local player while in a room (or offline), -1 otherwise.</summary>
    public int ID { get; internal set; }
    public readonly bool IsLocal;
    private string nickName = string.Empty;
    public Hashtable CustomProperties { get; internal set; }
    public string UserId { get; internal set; }

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        IsLocal = isLocal;
        ID = actorID;
        nickName = name;
        CustomProperties = new Hashtable();
    }

    public string NickName
    {
        get { return nickName; }
        set
        {
            if (!IsLocal)
            {
                UnityEngine.Debug.LogError("Error: Cannot change the name of a remote player!");
                return;
            }
            nickName = value ?? string.Empty;
        }
    }

    [Obsolete("Use NickName.")]
    public string name
    {
        get { return NickName; }
        set { NickName = value; }
    }

    [Obsolete("Use IsLocal.")]
    public bool isLocal { get { return IsLocal; } }

    public bool IsMasterClient { get { return IsLocal && PhotonNetwork.isMasterClient; } }

    [Obsolete("Use IsMasterClient.")]
    public bool isMasterClient { get { return IsMasterClient; } }

    [Obsolete("Use CustomProperties.")]
    public Hashtable customProperties { get { return CustomProperties; } }

    /// <summary>Merges the properties into the player's (a null value removes the key); in a room it sends OnPhotonPlayerPropertiesChanged.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        Merge(CustomProperties, propertiesToSet);
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", this, propertiesToSet);
        }
    }

    /// <summary>The player in the room with that actor number (the local player also offline).</summary>
    public static PhotonPlayer Find(int ID)
    {
        PhotonPlayer local = PhotonNetwork.player;
        return ID > 0 && local.ID == ID ? local : Array.Find(PhotonNetwork.otherPlayers, p => p.ID == ID);
    }

    internal static void Merge(Hashtable target, Hashtable changes)
    {
        foreach (KeyValuePair<object, object> pair in changes)
        {
            if (pair.Value == null)
            {
                target.Remove(pair.Key);
            }
            else
            {
                target[pair.Key] = pair.Value;
            }
        }
    }

    public override string ToString()
    {
        return string.IsNullOrEmpty(NickName) ? string.Format("#{0:00}", ID) : string.Format("'{0}'", NickName);
    }
}
