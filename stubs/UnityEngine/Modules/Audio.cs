// Stand-in for UnityEngine audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio mixers): silent, keeps what is set.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }
    public enum AudioReverbPreset
    {
        Off = 0, Generic = 1, PaddedCell = 2, Room = 3, Bathroom = 4, Livingroom = 5, Stoneroom = 6, Auditorium = 7, Concerthall = 8,
        Cave = 9, Arena = 10, Hangar = 11, CarpetedHallway = 12, Hallway = 13, StoneCorridor = 14, Alley = 15, Forest = 16, City = 17,
        Mountains = 18, Quarry = 19, Plain = 20, ParkingLot = 21, SewerPipe = 22, Underwater = 23, Drugged = 24, Dizzy = 25, Psychotic = 26, User = 27
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public AudioClipLoadType loadType { get; set; }
        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    // Silent: "playing" lasts the clip's length (times pitch) of game time, or forever when looping.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float spread { get; set; }
        public int priority { get; set; } = 128;
        public float maxDistance { get; set; } = 500f;

        bool m_Playing, m_Paused, m_Started;
        float m_Start, m_PausedAt;

        float Now => ignoreListenerPause ? Time.unscaledTime : Time.time;
        float Length => clip != null ? clip.length / Math.Max(Math.Abs(pitch), 1e-4f) : 0f;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || !isActiveAndEnabled) return false;
                if (loop || Now - m_Start < Length) return true;
                m_Playing = false; return false;
            }
        }
        public float time
        {
            get { if (!m_Playing) return 0f; float t = ((m_Paused ? m_PausedAt : Now) - m_Start) * pitch; float len = clip != null ? clip.length : 0f; return len > 0f ? (loop ? t % len : Math.Min(t, len)) : 0f; }
            set { m_Start = (m_Paused ? m_PausedAt : Now) - value / Math.Max(Math.Abs(pitch), 1e-4f); }
        }

        public void Play() { m_Playing = true; m_Paused = false; m_Start = Now; }
        public void Play(ulong delay) => PlayDelayed(delay / 44100f);
        public void PlayDelayed(float delay) { Play(); m_Start = Now + delay; }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { if (m_Playing && !m_Paused) { m_Paused = true; m_PausedAt = Now; } }

        void OnEnable() { if (playOnAwake && clip != null && !m_Started) Play(); m_Started = true; }
        void OnDisable() { m_Playing = false; m_Paused = false; m_Started = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public AudioMixerUpdateMode updateMode { get; set; }
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }

        /// <summary>
        /// Any non-null name is accepted and stored, while Unity returns false unless the mixer
        /// exposes a parameter of that name.
        /// </summary>
        public bool SetFloat(string name, float value) { if (name == null) return false; values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { if (name != null && values.TryGetValue(name, out value)) return true; value = 0f; return false; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }
        /// <summary>
        /// The switch is immediate and timeToReach is ignored, while Unity blends the mixer toward
        /// the snapshot over that many seconds.
        /// </summary>
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.CurrentSnapshot = this; }
    }
}
