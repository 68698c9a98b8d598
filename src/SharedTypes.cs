/*
 * Declares the enums, constants, interfaces and a delegate that the game shares: Photon networking
 * options, game states such as daily quest kinds and character movement, terrain change scopes and
 * Google Play Games ids. None of these declarations holds logic. Their numeric values are what
 * other code stores and compares.
 */
using UnityEngine;

public enum ApplyChanges
{
    Terrain = 0,
    TerrainArea = 1,
    AllTerrainAreas = 2,
}

public enum AuthModeOption
{
    Auth = 0,
    AuthOnce = 1,
    AuthOnceWss = 2,
}

public enum CharacterState
{
    Idle = 0,
    Walking = 1,
    Trotting = 2,
    Running = 3,
    Jumping = 4,
}

public enum ConnectionState
{
    Disconnected = 0,
    Connecting = 1,
    Connected = 2,
    Disconnecting = 3,
    InitializingApplication = 4,
}

public enum DailyQuestType
{
    Distance = 0,
    DistanceGruz = 1,
    FuelPlayer = 2,
    RepairPlayer = 3,
    QuestMain = 4,
    QuestBG = 5,
    QuestTaxiPeople = 6,
    QuestRace = 7,
    QuestGruz = 8,
}

/// <summary>
/// These are plain byte constants rather than enum members, so each can be passed where a byte is
/// expected without a cast.
/// </summary>
public static class EncryptionDataParameters
{
    public const byte Mode = 0;
    public const byte Secret1 = 1;
    public const byte Secret2 = 2;
}

public enum EncryptionMode
{
    PayloadEncryption = 0,
    /// <summary>
    /// The values are not contiguous: 1 through 9 are unused.
    /// </summary>
    DatagramEncryption = 10,
}

/// <summary>
/// The member names differ only in their underscore count, so each must be referenced exactly as
/// spelled.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard__ = "LEADERBOARD_ID_PLACEHOLDER_1";
    public const string achievement_ = "ACHIEVEMENT_ID_PLACEHOLDER_1";
    public const string leaderboard___ = "LEADERBOARD_ID_PLACEHOLDER_2";
    public const string achievement___ = "ACHIEVEMENT_ID_PLACEHOLDER_2";
    public const string achievement__ = "ACHIEVEMENT_ID_PLACEHOLDER_3";
}

/// <summary>
/// Implemented by components whose state is synchronized through the given PhotonStream.
/// </summary>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

/// <summary>
/// Lets creation and destruction by prefab id be routed through a custom pool instead of plain
/// instantiation.
/// </summary>
public interface IPunPrefabPool
{
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    void Destroy(GameObject gameObject);
}

/// <summary>
/// Byte-backed, like LobbyType, MatchmakingMode, ReceiverGroup and PropertyTypeFlag, so each value
/// takes one byte.
/// </summary>
public enum JoinMode : byte
{
    Default = 0,
    CreateIfNotExists = 1,
    JoinOrRejoin = 2,
    RejoinOnly = 3,
}

internal enum JoinType
{
    CreateRoom = 0,
    JoinRoom = 1,
    JoinRandomRoom = 2,
    JoinOrCreateRoom = 3,
}

public enum LobbyType : byte
{
    Default = 0,
    /// <summary>
    /// The value 1 is unused, so casting 1 to LobbyType gives an unnamed value.
    /// </summary>
    SqlLobby = 2,
    AsyncRandomLobby = 3,
}

public enum MatchmakingMode : byte
{
    FillRoom = 0,
    SerialMatching = 1,
    RandomMatching = 2,
}

public enum OSNotificationPermission
{
    NotDetermined = 0,
    Authorized = 1,
    Denied = 2,
}

public enum OnSerializeRigidBody
{
    OnlyVelocity = 0,
    OnlyAngularVelocity = 1,
    All = 2,
}

public enum OnSerializeTransform
{
    OnlyPosition = 0,
    OnlyRotation = 1,
    OnlyScale = 2,
    PositionAndRotation = 3,
    All = 4,
}

public enum OwnershipOption
{
    Fixed = 0,
    Takeover = 1,
    Request = 2,
}

public enum PhotonLogLevel
{
    ErrorsOnly = 0,
    Informational = 1,
    Full = 2,
}

public enum PickupCharacterState
{
    Idle = 0,
    Walking = 1,
    Trotting = 2,
    Running = 3,
    Jumping = 4,
}

public delegate void ProgressDelegate(float progress);

/// <summary>
/// GameAndActor is 3, the bitwise OR of Game (1) and Actor (2), so a HasFlag check for either part
/// succeeds on it.
/// </summary>
[System.Flags]
public enum PropertyTypeFlag : byte
{
    None = 0,
    Game = 1,
    Actor = 2,
    GameAndActor = 3,
}

public enum ReceiverGroup : byte
{
    Others = 0,
    All = 1,
    MasterClient = 2,
}

public enum ServerConnection
{
    MasterServer = 0,
    GameServer = 1,
    NameServer = 2,
}

public enum TypeHud
{
    Increasing = 0,
    Decreasing = 1,
}

public enum ViewSynchronization
{
    Off = 0,
    ReliableDeltaCompressed = 1,
    Unreliable = 2,
    UnreliableOnChange = 3,
}
