/*
 * Helpers for Unix time, minute:second text and parsing Vector3 text.
 */
using System;
using System.Globalization;
using UnityEngine;

public class Lib
{
    public static int GetCurrentUnixTime()
    {
        // Whole seconds since 1970 UTC; the fraction is truncated.
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    public static string SecondsTimestamp(int seconds, char separator)
    {
        int minutes = 0;
        int rest = seconds;
        // Counts whole minutes; 125 gives "02:05" with ':', and 3700 gives "61:40", never hours.
        for (; rest >= 60; rest -= 60)
        {
            minutes++;
        }
        return (minutes < 10 ? "0" : string.Empty) + minutes.ToString() + separator + (rest < 10 ? "0" : string.Empty) + rest.ToString();
    }

    /// <summary>
    /// Reads back the text that Vector3.ToString writes, "(x, y, z)".
    /// </summary>
    public static bool getVector3(string text, out Vector3 value)
    {
        value = Vector3.zero;
        // NumberStyles.Float allows the space after each comma; any parse failure returns false
        // with zero.
        string[] parts = text.Trim().TrimStart('(').TrimEnd(')').Split(',');
        float x, y, z;
        if (parts.Length != 3
            || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
            || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
        {
            return false;
        }
        value = new Vector3(x, y, z);
        return true;
    }
}
