// Stand-in for Unity's device types (Input, KeyCode, Touch, TouchPhase, Screen, Ping, WWW): no
// devices and no network. Nothing is pressed or touched; the screen has a size that SetResolution
// changes; a WWW request finishes at once with an error, as with no connection.
using System;
using System.Net;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        C = 99,
        F = 102,
        Home = 278,
        End = 279,
        F3 = 284,
        Mouse1 = 324
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }

    /// <summary>1920x1080 at start and after EngineHost.Reset.</summary>
    public static class Screen
    {
        static Screen()
        {
            EngineHost.Resetting += () => SetResolution(1920, 1080, true);
        }

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>No network: the ping never answers.</summary>
    public sealed class Ping
    {
        public Ping(string address)
        {
            ip = address;
        }

        public string ip { get; private set; }
    }

    /// <summary>No network: the request is done at once, with an error and no texture.</summary>
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            error = "Cannot connect to destination host (no network in this build): " + url;
        }

        public string error { get; private set; }
        public Texture2D texture { get { return null; } }

        public override bool keepWaiting
        {
            get { return false; }
        }
    }
}
