// Stand-in for Unity's audio types (AudioClip, AudioSource, AudioListener): data only, no sound.
// Play sets isPlaying and Stop clears it; a clip plays until stopped (no clip has a length here).

namespace UnityEngine
{
    /// <summary>AudioClip() is a blank placeholder for missing sound (Unity has no such constructor).</summary>
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool isPlaying { get; private set; }

        /// <summary>As in Unity, nothing plays without a clip or on a disabled source.</summary>
        public void Play()
        {
            if (clip != null && isActiveAndEnabled)
                isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AudioListener : Behaviour
    {
        static AudioListener()
        {
            EngineHost.Resetting += () => volume = 1f;
        }

        public static float volume { get; set; } = 1f;
    }
}
