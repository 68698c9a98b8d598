using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// The whole array as one line for the log, e.g. "[a, b, c]".
    /// </summary>
    public static string ToStringFull(this string[] array)
    {
        return array == null ? "null" : "[" + string.Join(", ", array) + "]";
    }

    public static bool GetActive(this GameObject go)
    {
        return go.activeSelf;
    }
}
