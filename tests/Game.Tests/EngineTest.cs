using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts from a reset engine and its own empty save folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        private readonly string dataPath;

        protected EngineTest()
        {
            dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
            EngineHost.Reset();
            ResetStatics(typeof(PlayerData), typeof(FPlayerPrefs), typeof(LanleRex.DailyRewards));
        }

        private static readonly Dictionary<FieldInfo, object> s_FirstValues = new Dictionary<FieldInfo, object>();

        /// <summary>The game's static state back to a fresh start, as a new run of the app has it:
        /// each field gets a copy of the value it had before the first test.</summary>
        protected static void ResetStatics(params Type[] types)
        {
            foreach (Type type in types)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsLiteral || f.IsInitOnly)
                        continue;
                    if (!s_FirstValues.ContainsKey(f))
                        s_FirstValues[f] = Copy(f.GetValue(null));
                    f.SetValue(null, Copy(s_FirstValues[f]));
                }
        }

        private static object Copy(object value)
        {
            if (value is Array)
                return ((Array)value).Clone();
            if (value is IList && value.GetType().IsGenericType)
                return Activator.CreateInstance(value.GetType(), value);
            return value;
        }

        public void Dispose()
        {
            EngineHost.Reset();
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
        }

        protected static GameObject Child(Transform parent, string name, bool active = true)
        {
            GameObject g = new GameObject(name);
            g.SetActive(active);
            if (parent != null)
                g.transform.SetParent(parent);
            return g;
        }

        /// <summary>Gives every empty UnityEngine field (GameObject, Text, Image, Button, ...) its own child,
        /// as the scene's inspector would.</summary>
        protected static T Fill<T>(T c) where T : Component
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                if ((UnityEngine.Object)(f.GetValue(c) as UnityEngine.Object) != null || t.Namespace == null || !t.Namespace.StartsWith("UnityEngine"))
                    continue;
                if (t == typeof(GameObject))
                    f.SetValue(c, Child(c.transform, f.Name));
                else if (t == typeof(Transform))
                    f.SetValue(c, Child(c.transform, f.Name).transform);
                else if (typeof(Component).IsAssignableFrom(t))
                    f.SetValue(c, Child(c.transform, f.Name).AddComponent(t));
            }
            return c;
        }

        /// <summary>A component on a new object, filled while the object is inactive.</summary>
        protected static T Part<T>(Transform parent, string name, bool active = true) where T : Component
        {
            GameObject g = Child(parent, name, false);
            T c = Fill(g.AddComponent<T>());
            g.SetActive(active);
            return c;
        }

        /// <summary>Another player enters the Photon room, with the game's player properties.</summary>
        public static PhotonPlayer PutPlayer(string room, string playfabID, string name)
        {
            ExitGames.Client.Photon.Hashtable p = new ExitGames.Client.Photon.Hashtable { { "PlayfabID", playfabID }, { "DisplayName", name }, { "Avatar", "0" } };
            return PhotonNetwork.AddPlayer(room, playfabID, playfabID, p);
        }

        /// <summary>A new object with the component added, as a scene would hold it.</summary>
        protected static T Make<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }
    }
}
