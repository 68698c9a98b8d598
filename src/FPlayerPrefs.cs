/*
 * Keeps a typed key registry on top of Unity's PlayerPrefs and the anti-cheat ObscuredPrefs. Each
 * Set call stores the value, then records its key in a '|'-joined list held under one of four
 * reserved PlayerPrefs names, so the keys of each type can be listed later. GetSaveData walks
 * those lists to build one snapshot string of key=value pairs, and LoadSaveData replays such a
 * snapshot through the same Set calls. The static caches only spare repeated list lookups within a
 * session; the stored lists are the lasting record.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class FPlayerPrefs
{
    /// <summary>
    /// Selects the formatting branch in getKeysWithData and the parsing branch in loadKeysWithData.
    /// </summary>
    private enum DataType
    {
        Int = 0,
        Float = 1,
        String = 2,
        Vector3 = 3
    }

    /// <summary>
    /// PlayerPrefs names under which each type's key list is kept; isAllowKey reserves them so
    /// callers cannot overwrite a list.
    /// </summary>
    private const string KEY_INT = "fplayerprefs_int";
    private const string KEY_FLOAT = "fplayerprefs_float";
    private const string KEY_STRING = "fplayerprefs_string";
    private const string KEY_VECTOR3 = "fplayerprefs_vector3";

    private const char SEPARATOR = '|';
    private const char TYPE_SEPARATOR = '&';

    /// <summary>
    /// Keys already recorded during this session; they start empty on each run, so writeToString's
    /// own duplicate check covers keys saved in earlier runs.
    /// </summary>
    private static List<string> _cacheInt = new List<string>();

    private static List<string> _cacheFloat = new List<string>();

    private static List<string> _cacheString = new List<string>();

    private static List<string> _cacheVector3 = new List<string>();


    /// <summary>
    /// With no list stored, GetString returns "" and Split yields a one-element array holding "",
    /// not an empty array.
    /// </summary>
    public static string[] IntKeys {
        get {
            string dataFromString = PlayerPrefs.GetString(KEY_INT);
            string[] parsedData = dataFromString.Split(SEPARATOR);
            return parsedData;
        }
    }

    public static string[] FloatKeys {
        get {
            string dataFromString = PlayerPrefs.GetString(KEY_FLOAT);
            string[] parsedData = dataFromString.Split(SEPARATOR);
            return parsedData;
        }
    }

    public static string[] StringKeys {
        get {
            string dataFromString = PlayerPrefs.GetString(KEY_STRING);
            string[] parsedData = dataFromString.Split(SEPARATOR);
            return parsedData;
        }
    }

    public static string[] Vector3Keys {
        get {
            string dataFromString = PlayerPrefs.GetString(KEY_VECTOR3);
            string[] parsedData = dataFromString.Split(SEPARATOR);
            return parsedData;
        }
    }
    
    public static void SetInt(string key, int value)
    {
        if (!isAllowKey(key))
        {
            return;
        }
        // The value is written before the key is recorded; a reserved name is ignored without any
        // error.
        PlayerPrefs.SetInt(key, value);
        addIntKey(key);
    }

    public static void SetFloat(string key, float value)
    {
        if (!isAllowKey(key))
        {
            return;
        }
        PlayerPrefs.SetFloat(key, value);
        addFloatKey(key);
    }

    public static void SetString(string key, string value)
    {
        if (!isAllowKey(key))
        {
            return;
        }
        PlayerPrefs.SetString(key, value);
        addStringKey(key);
    }

    public static void SetVector3(string key, Vector3 value)
    {
        if (!isAllowKey(key))
        {
            return;
        }
        // Vector3 values live in ObscuredPrefs while their key list stays in PlayerPrefs, so they
        // must be read back through GetVector3.
        ObscuredPrefs.SetVector3(key, value);
        addVector3Key(key);
    }

    /// <summary>
    /// The getters skip isAllowKey, so GetString on a reserved name returns that raw key list.
    /// </summary>
    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static float GetFloat(string key, float defaultValue = 0)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static Vector3 GetVector3(string key, Vector3 defaultValue = default(Vector3))
    {
        return ObscuredPrefs.GetVector3(key, defaultValue);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The type of the key is not known here, so it is removed from all four caches and all four
    /// lists, and its value from both PlayerPrefs and ObscuredPrefs.
    /// </summary>
    public static void DeleteKey(string key)
    {
        if (!isAllowKey(key))
        {
            return;
        }
        PlayerPrefs.DeleteKey(key);
        ObscuredPrefs.DeleteKey(key);
        _cacheInt.Remove(key);
        _cacheFloat.Remove(key);
        _cacheString.Remove(key);
        _cacheVector3.Remove(key);
        removeFromString(KEY_INT, key);
        removeFromString(KEY_FLOAT, key);
        removeFromString(KEY_STRING, key);
        removeFromString(KEY_VECTOR3, key);
    }

    public static void DeleteAll()
    {
        // This also wipes the four key lists, so the caches are emptied to match.
        PlayerPrefs.DeleteAll();
        _cacheInt.Clear();
        _cacheFloat.Clear();
        _cacheString.Clear();
        _cacheVector3.Clear();
    }

    /// <summary>
    /// Snapshot layout: four sections joined by '&amp;', each holding '|' separated "key=value"
    /// pairs. For example, "coins=5&amp;&amp;name==Bob&amp;" has one int and one string. A string
    /// value is escaped after a second '=', so its '=', '|' and '&amp;' survive; one without it, as
    /// older snapshots wrote, is read as it stands. Section order must match LoadSaveData.
    /// </summary>
    public static string GetSaveData()
    {
		// Sections are read back by position, so a missing or extra section shifts every later
		// type.
		string data = getKeysWithData(KEY_INT, DataType.Int) + TYPE_SEPARATOR +
            getKeysWithData(KEY_FLOAT, DataType.Float) + TYPE_SEPARATOR +
            getKeysWithData(KEY_STRING, DataType.String) + TYPE_SEPARATOR +
            getKeysWithData(KEY_VECTOR3, DataType.Vector3);
        return data;
    }

    public static void LoadSaveData(string data)
    {
        // Caches and lists are emptied before replay so the lists end up holding only snapshot
        // keys; values of keys absent from the snapshot remain stored but unlisted.
        _cacheInt.Clear();
        _cacheFloat.Clear();
        _cacheString.Clear();
        _cacheVector3.Clear();

        PlayerPrefs.DeleteKey(KEY_INT);
        PlayerPrefs.DeleteKey(KEY_FLOAT);
        PlayerPrefs.DeleteKey(KEY_STRING);
        PlayerPrefs.DeleteKey(KEY_VECTOR3);

        string[] parsed = data.Split(TYPE_SEPARATOR);
        // If this returns early, the key lists have already been deleted.
        if (parsed.Length < 4)
        {
            Debug.LogError("LoadSaveData: PARSING ERROR");
            return;
        }
        loadKeysWithData(parsed[0], DataType.Int);
        loadKeysWithData(parsed[1], DataType.Float);
        loadKeysWithData(parsed[2], DataType.String);
        loadKeysWithData(parsed[3], DataType.Vector3);
    }

    private static void loadKeysWithData(string nonParsedString, DataType type)
    {
        // An empty section splits to [""], which the '=' check below then skips.
        string[] parsedArr = nonParsedString.Split(SEPARATOR);
        if (parsedArr.Length == 0)
        {
            return;
        }
        foreach (string entry in parsedArr)
        {
            // Entries with no '=' are skipped; the value is all that follows the first '='.
            string[] keyAndValue = entry.Split(new char[] { '=' }, 2);
            if (keyAndValue.Length != 2)
            {
                continue;
            }
            switch (type)
            {
                case DataType.Int:
                    int intValue;
                    // Unparsable numbers are dropped without notice.
                    if (int.TryParse(keyAndValue[1], out intValue))
                    {
                        SetInt(keyAndValue[0], intValue);
                    }
                    break;
                case DataType.Float:
                    float floatValue;
                    if (float.TryParse(keyAndValue[1], out floatValue))
                    {
                        SetFloat(keyAndValue[0], floatValue);
                    }
                    break;
                case DataType.String:
                    // For "name==a%7Cb", the value part is "=a%7Cb", which unescapes to "a|b";
                    // "name=Bob" stays "Bob".
                    SetString(keyAndValue[0], keyAndValue[1].StartsWith("=") ? Uri.UnescapeDataString(keyAndValue[1].Substring(1)) : keyAndValue[1]);
                    break;
                case DataType.Vector3:
                    Vector3 vectorValue = Vector3.zero;
                    // Expects the "(x, y, z)" text that getKeysWithData writes.
                    if (Lib.getVector3(keyAndValue[1], out vectorValue))
                    {
                        SetVector3(keyAndValue[0], vectorValue);
                    }
                    break;
            }
        }
    }

    private static string getKeysWithData(string key, DataType type)
    {
        string dataString = string.Empty;
        string dataFromString = PlayerPrefs.GetString(key);
        string[] parsedData = dataFromString.Split(SEPARATOR);
        foreach (string parsed in parsedData)
        {
            // Skips the single "" from an empty list and any gap left by adjacent separators.
            if (parsed.Length == 0)
            {
                continue;
            }
            string value = string.Empty;
            switch (type)
            {
                case DataType.Int:
                    // Ints and floats use the default ToString here and TryParse on load, both in
                    // the current culture.
                    value = GetInt(parsed).ToString();
                    break;
                case DataType.Float:
                    value = GetFloat(parsed).ToString();
                    break;
                case DataType.String:
                    // The extra '=' marks the value as escaped; "a|b" becomes "=a%7Cb", so no
                    // separator leaks into the snapshot.
                    value = "=" + Uri.EscapeDataString(GetString(parsed));
                    break;
                case DataType.Vector3:
                    value = GetVector3(parsed).ToString("R");
                    break;
            }

            // Adds '|' before every pair except the first.
            if (dataString.Length != 0)
            {
                dataString += SEPARATOR;
            }
            dataString += parsed + '=' + value;
        }
		return dataString;
    }

    /// <summary>
    /// Checks the cache first, then appends the key to the stored list.
    /// </summary>
    private static void addIntKey(string key)
    {
        if (_cacheInt.IndexOf(key) != -1)
        {
            return;
        }
        _cacheInt.Add(key);
        writeToString(KEY_INT, key);
    }

    private static void addFloatKey(string key)
    {
        if (_cacheFloat.IndexOf(key) != -1)
        {
            return;
        }
        _cacheFloat.Add(key);
        writeToString(KEY_FLOAT, key);
    }

    private static void addStringKey(string key)
    {
        if (_cacheString.IndexOf(key) != -1)
        {
            return;
        }
        _cacheString.Add(key);
        writeToString(KEY_STRING, key);
    }

    private static void addVector3Key(string key)
    {
        if (_cacheVector3.IndexOf(key) != -1)
        {
            return;
        }
        _cacheVector3.Add(key);
        writeToString(KEY_VECTOR3, key);
    }

    /// <summary>
    /// For a stored "a|b", adding "c" stores "a|b|c"; an empty list stores just "c".
    /// </summary>
    private static void writeToString(string key, string data, bool searchRetries = true)
    {
        string storedList = PlayerPrefs.GetString(key);
        if (storedList.Length == 0)
        {
            PlayerPrefs.SetString(key, data);
        }
        else
        {
            // With searchRetries set, a key already in the stored list from an earlier session is
            // not added a second time.
            if (searchRetries && (Array.IndexOf(storedList.Split(SEPARATOR), data) != -1)) return;
            PlayerPrefs.SetString(key, storedList + SEPARATOR + data);
        }
    }

    /// <summary>
    /// For "a|b|c", removing "b" stores "a|c"; only the first match goes, and nothing is written if
    /// the key is absent.
    /// </summary>
    private static void removeFromString(string key, string data)
    {
        string storedList = PlayerPrefs.GetString(key);
        List<string> parts = new List<string>(storedList.Split(SEPARATOR));
        if (!parts.Remove(data))
        {
            return;
        }
        PlayerPrefs.SetString(key, string.Join(SEPARATOR.ToString(), parts.ToArray()));
    }

    private static bool isAllowKey(string key)
    {
        // Rejects the four list names so user data cannot replace a registry.
        if (key == KEY_INT || key == KEY_FLOAT || key == KEY_STRING || key == KEY_VECTOR3)
        {
            return false;
        }
        return true;
    }
}
