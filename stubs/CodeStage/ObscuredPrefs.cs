// Stand-in for Code Stage Anti-Cheat Toolkit's ObscuredPrefs: the same calls over
// UnityEngine.PlayerPrefs, values kept plainly (a Vector3 as the string "x|y|z"). As the real
// toolkit stores each value under an encrypted key name, the stand-in stores it under a name of its
// own, so PlayerPrefs.DeleteKey(key) leaves it and only ObscuredPrefs.DeleteKey or DeleteAll clear it.
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private static string Stored(string key)
        {
            return "obscured:" + key;
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(Stored(key));
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(Stored(key));
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(Stored(key), value);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(Stored(key), defaultValue);
        }

        public static void SetVector3(string key, Vector3 value)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            PlayerPrefs.SetString(Stored(key), value.x.ToString("R", c) + "|" + value.y.ToString("R", c) + "|" + value.z.ToString("R", c));
        }

        public static Vector3 GetVector3(string key, Vector3 defaultValue)
        {
            string[] parts = PlayerPrefs.GetString(Stored(key), string.Empty).Split('|');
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
