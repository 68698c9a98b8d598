// Stand-in for Photon PUN classic's PhotonView, Photon.MonoBehaviour, Photon.PunBehaviour, PhotonStream
// and PhotonMessageInfo. One local player: an RPC runs here when its targets include that player.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Photon
{
    /// <summary>A MonoBehaviour with a cached photonView (the PhotonView on the same GameObject).</summary>
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null)
                {
                    pvCache = PhotonView.Get(this);
                }
                return pvCache;
            }
        }
    }

    /// <summary>Photon.MonoBehaviour with PUN's callbacks as virtual methods (sent by name by PhotonNetwork).</summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnUpdatedFriendList() { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
    }
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;
    private readonly double time;

    /// <summary>
    /// Takes the send time as a double in seconds and timestamp returns it unchanged. In PUN, the
    /// constructor takes the server time as an int in milliseconds, and timestamp divides it by
    /// 1000.
    /// </summary>
    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        time = timestamp;
        photonView = view;
    }

    public double timestamp { get { return time; } }

    public override string ToString()
    {
        return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", timestamp, sender);
    }
}

/// <summary>What OnPhotonSerializeView writes (isWriting) or reads (isReading), item by item in order.</summary>
public class PhotonStream
{
    private readonly bool write;
    private readonly List<object> writeData;
    private readonly object[] readData;
    private int currentItem;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        if (write)
        {
            writeData = new List<object>();
        }
        else
        {
            readData = incomingData ?? new object[0];
        }
    }

    public bool isWriting { get { return write; } }
    public bool isReading { get { return !write; } }
    public int Count { get { return write ? writeData.Count : readData.Length; } }

    public object[] ToArray()
    {
        return write ? writeData.ToArray() : readData;
    }

    public void Serialize(ref bool value) { SerializeItem(ref value); }
    public void Serialize(ref int value) { SerializeItem(ref value); }
    public void Serialize(ref float value) { SerializeItem(ref value); }
    public void Serialize(ref string value) { SerializeItem(ref value); }
    public void Serialize(ref Vector3 value) { SerializeItem(ref value); }
    public void Serialize(ref Quaternion value) { SerializeItem(ref value); }

    private void SerializeItem<T>(ref T value)
    {
        if (write)
        {
            writeData.Add(value);
        }
        else if (readData.Length > currentItem)
        {
            value = (T)readData[currentItem];
            currentItem++;
        }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    /// <summary>Actor number of the owner (viewID / 1000); 0 for a scene view, which the master client controls.</summary>
    public int ownerId;
    public byte group;
    public int prefix = -1;
    public object[] instantiationData;
    public ViewSynchronization synchronization;
    public OnSerializeTransform onSerializeTransformOption = OnSerializeTransform.PositionAndRotation;
    public OnSerializeRigidBody onSerializeRigidBodyOption = OnSerializeRigidBody.All;
    public OwnershipOption ownershipTransfer = OwnershipOption.Fixed;
    public List<Component> ObservedComponents;
    private int viewIdField;

    public int viewID
    {
        get { return viewIdField; }
        set
        {
            // Only derives ownerId and stores the id. In PUN, a view that has woken with id 0 is
            // also registered with the networking peer when it gets its first id.
            ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
            viewIdField = value;
        }
    }

    public bool isSceneView { get { return CreatorActorNr == 0; } }
    public int CreatorActorNr { get { return viewIdField / PhotonNetwork.MAX_VIEW_IDS; } }

    /// <summary>The local player's own view, or a scene view (owner 0) while the local player is master client.
    /// A view given another owner id stands for a remote player's object and is not mine.</summary>
    public bool isMine
    {
        get { return (ownerId != 0 && ownerId == PhotonNetwork.player.ID) || (ownerId == 0 && PhotonNetwork.isMasterClient); }
    }

    /// <summary>The local player when it owns the view; null for a scene view or a remote owner.</summary>
    public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }

    public static PhotonView Get(Component component)
    {
        return component.GetComponent<PhotonView>();
    }

    public static PhotonView Get(GameObject gameObj)
    {
        return gameObj.GetComponent<PhotonView>();
    }

    public void TransferOwnership(PhotonPlayer newOwner)
    {
        TransferOwnership(newOwner.ID);
    }

    public void TransferOwnership(int newOwnerId)
    {
        // Only sets the local field. PUN also sends the ownership change to the other clients in
        // the room.
        ownerId = newOwnerId;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, false, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, targetPlayer, false, parameters);
    }

    /// <summary>Runs the [PunRPC] methods of that name on every MonoBehaviour of this GameObject whose
    /// parameters fit the arguments (optionally followed by a PhotonMessageInfo), as PUN's ExecuteRpc.</summary>
    internal void ExecuteRpc(string methodName, object[] parameters, PhotonPlayer sender)
    {
        if (parameters == null)
        {
            parameters = new object[0];
        }
        int calls = 0;
        foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }
            foreach (MethodInfo method in RpcMethods(behaviour.GetType()))
            {
                if (method.Name != methodName)
                {
                    continue;
                }
                ParameterInfo[] declared = method.GetParameters();
                object[] args = null;
                if (declared.Length == parameters.Length && Fits(declared, parameters))
                {
                    args = parameters;
                }
                else if (declared.Length == parameters.Length + 1 && declared[declared.Length - 1].ParameterType == typeof(PhotonMessageInfo) && Fits(declared, parameters))
                {
                    args = new object[parameters.Length + 1];
                    Array.Copy(parameters, args, parameters.Length);
                    args[parameters.Length] = new PhotonMessageInfo(sender, PhotonNetwork.time, this);
                }
                else if (declared.Length == 1 && declared[0].ParameterType.IsArray && declared[0].ParameterType.IsInstanceOfType(parameters))
                {
                    args = new object[] { parameters };
                }
                if (args != null)
                {
                    calls++;
                    Call(method, behaviour, args);
                }
            }
        }
        if (calls == 0)
        {
            UnityEngine.Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + string.Join(", ", Array.ConvertAll(parameters, p => p == null ? "null" : p.GetType().Name)));
        }
    }

    private static readonly Dictionary<Type, List<MethodInfo>> rpcCache = new Dictionary<Type, List<MethodInfo>>();

    private static List<MethodInfo> RpcMethods(Type type)
    {
        List<MethodInfo> list;
        if (!rpcCache.TryGetValue(type, out list))
        {
            list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.IsDefined(typeof(PunRPC), true) && !list.Exists(m => m.GetBaseDefinition() == method.GetBaseDefinition()))
                    {
                        list.Add(method);
                    }
                }
            }
            rpcCache[type] = list;
        }
        return list;
    }

    private static bool Fits(ParameterInfo[] declared, object[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            Type type = declared[i].ParameterType;
            bool fits = values[i] == null ? !type.IsValueType : type.IsInstanceOfType(values[i])
                || (type.IsEnum && Enum.GetUnderlyingType(type) == values[i].GetType());
            if (!fits)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Invokes by reflection and lets the method's own exception through unwrapped.</summary>
    internal static void Call(MethodInfo method, object target, object[] args)
    {
        try
        {
            method.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    public override string ToString()
    {
        return string.Format("View ({3}){0} on {1} {2}", viewID, this ? gameObject.name : "GO==null", isSceneView ? "(scene)" : string.Empty, prefix);
    }
}
