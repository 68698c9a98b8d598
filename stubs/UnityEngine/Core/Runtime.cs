// Stand-in for Unity's Time, Debug, Application, PlayerPrefs, Resources and TextAsset. Time follows
// the frame loop (never the wall clock); PlayerPrefs keep int, float and string apart and are saved
// to a file in Application.persistentDataPath; Resources.Load reads the text files under
// src/Resources (copied beside the build) and the assets a host registered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unity reads a real clock that keeps moving within a frame; this value only steps when a
        /// frame advances and always equals unscaledTime.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        private static void Write(string level, object message)
        {
            string line = level + (message == null ? "Null" : message.ToString());
            EngineHost.Log.Add(line);
            if (EngineHost.EchoLog)
                Console.WriteLine(line);
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void Log(object message, Object context)
        {
            // The context object is ignored; Unity uses it to point at that object from the editor
            // console.
            Write("", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("", string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        /// <summary>
        /// Draws nothing; in Unity the line shows in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// A fixed value, not the identifier from the project's player settings that Unity returns.
        /// </summary>
        public static string bundleIdentifier { get { return "com.game.offroad"; } }
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>The stand-in services answer locally, so the device counts as on a local network.</summary>
        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>GAME_DATA_PATH when set (tests use a temporary folder), else a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".offroad-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string loadedLevelName
        {
            get { return SceneManagement.SceneManager.GetActiveScene().name; }
        }

        public static void LoadLevel(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
        }

        public static void LoadLevel(int index)
        {
            SceneManagement.SceneManager.LoadScene(index);
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened: the address is only recorded in OpenedUrls and logged, where
            // Unity hands it to the system to open.
            OpenedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            // Only logs, so the process keeps running, whereas a built Unity player exits.
            Debug.Log("Application.Quit");
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] p = line.Split('\t');
                            string key = Uri.UnescapeDataString(p[1]), value = Uri.UnescapeDataString(p[2]);
                            if (p[0] == "i")
                                s_Values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                            else if (p[0] == "f")
                                s_Values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                            else
                                s_Values[key] = value;
                        }
                }
                return s_Values;
            }
        }

        internal static void Unload()
        {
            s_Values = null;
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            // Only this call writes the file; Unity also writes preferences when the application
            // quits, which Quit here does not do.
            File.WriteAllLines(FilePath, Values.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t"
                + Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }
    }

    public static class Resources
    {
        private static readonly string[] s_ArtTypes = { "Sprite", "Texture", "Texture2D", "AudioClip", "Material" };

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>A registered asset, else a text file under Resources, else a blank placeholder for
        /// missing art, else null as Unity answers for a missing path.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (EngineHost.s_Resources.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset))
                return asset;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
            {
                string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
                if (file != null)
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            // Unity gives null for a missing asset of these types as well, so a null check in game
            // code will not notice missing art here.
            if (Array.IndexOf(s_ArtTypes, systemTypeInstance.Name) >= 0)
            {
                Object art = (Object)Activator.CreateInstance(systemTypeInstance);
                art.name = Path.GetFileName(path);
                return art;
            }
            return null;
        }
    }
}
