// Stand-in for Code Stage Anti-Cheat Toolkit's ObscuredPrefs: the same calls over
// UnityEngine.PlayerPrefs, values kept plainly under their own keys (a Vector3 as the string
// "x|y|z"), so PlayerPrefs.DeleteKey and DeleteAll clear them too.
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetVector3(string key, Vector3 value)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            PlayerPrefs.SetString(key, value.x.ToString("R", c) + "|" + value.y.ToString("R", c) + "|" + value.z.ToString("R", c));
        }

        public static Vector3 GetVector3(string key, Vector3 defaultValue)
        {
            string[] parts = PlayerPrefs.GetString(key, string.Empty).Split('|');
            float x, y, z;
            if (parts.Length == 3
                && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
            {
                return new Vector3(x, y, z);
            }
            return defaultValue;
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
