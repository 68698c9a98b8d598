// Stand-in for Unity's device types (Input, KeyCode, Touch, TouchPhase, Screen, Ping, WWW): no
// devices and no network. Input answers what the host gives (EngineHost.PressKey, SetPointer,
// SetTouches); the screen has a size that SetResolution changes; a WWW request finishes at once
// with a blank placeholder picture, as missing art is.
using System;
using System.Collections.Generic;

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

    /// <summary>Keys and touches last one frame (the next one run); the pointer stays where the host put it.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        internal static Touch[] s_Touches = new Touch[0];
        internal static Vector3 s_Mouse;

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Touches = new Touch[0];
        }

        public static Vector3 mousePosition
        {
            get { return s_Mouse; }
        }

        public static int touchCount
        {
            get { return s_Touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length)
                throw new ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }
    }

    /// <summary>The device's display: its native size is 1920x1080, whatever Screen.SetResolution renders at.</summary>
    public class Display
    {
        public static readonly Display main = new Display();

        public int systemWidth { get { return 1920; } }
        public int systemHeight { get { return 1080; } }
    }

    /// <summary>1920x1080 at start and after EngineHost.Reset.</summary>
    public static class Screen
    {
        static Screen()
        {
            EngineHost.Resetting += () => SetResolution(Display.main.systemWidth, Display.main.systemHeight, true);
        }

        public static int width { get; private set; } = Display.main.systemWidth;
        public static int height { get; private set; } = Display.main.systemHeight;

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

    /// <summary>No network: the request is done at once, with no error and a blank placeholder picture.</summary>
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            texture = new Texture2D { name = url };
        }

        public string error { get; private set; }
        public Texture2D texture { get; private set; }

        public override bool keepWaiting
        {
            get { return false; }
        }
    }
}
