// Stand-in for Photon PUN classic's PhotonHandler: the "PhotonMono" object whose Update dispatches what
// came from the server. Here that is the local player's own RaiseEvent copies, which the server echoes, and
// the FindFriends answer: what is sent in a frame comes back in the next one.
using System.Collections.Generic;
using UnityEngine;

internal class PhotonHandler : MonoBehaviour
{
    static PhotonHandler instance;
    static readonly List<KeyValuePair<int, System.Action>> incoming = new List<KeyValuePair<int, System.Action>>();

    static PhotonHandler()
    {
        EngineHost.Resetting += () => { Clear(); instance = null; };
    }

    internal static void Post(System.Action dispatch)
    {
        incoming.Add(new KeyValuePair<int, System.Action>(Time.frameCount, dispatch));
        if (instance == null)
        {
            GameObject go = new GameObject("PhotonMono");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PhotonHandler>();
        }
    }

    /// <summary>Drops what has not been dispatched (the room was left).</summary>
    internal static void Clear()
    {
        incoming.Clear();
    }

    void Update()
    {
        while (this == instance && incoming.Count > 0 && incoming[0].Key < Time.frameCount)
        {
            System.Action dispatch = incoming[0].Value;
            incoming.RemoveAt(0);
            dispatch();
        }
    }
}
