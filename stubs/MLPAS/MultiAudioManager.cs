// Stand-in for MLPAS (MireZo.MultiAudioManager): hands out silent pooled sources per channel and ticks them.
using System.Collections.Generic;
using UnityEngine;

namespace MireZo
{
    public class MultiAudioManager : MonoBehaviour
    {
        public enum UpdateModes { UnscaledTime, ScaledTime }

        static MultiAudioManager instance;
        public static bool Paused { get; set; }

        readonly List<MultiAudioSource> active = new List<MultiAudioSource>();
        readonly List<MultiAudioSource> pool = new List<MultiAudioSource>();

        public static MultiAudioManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("MultiAudioManager");
                    instance = go.AddComponent<MultiAudioManager>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        void Awake() { if (instance == null) instance = this; }
        void OnDestroy() { if (instance == this) instance = null; }

        void Update()
        {
            float u = Time.unscaledDeltaTime, s = Time.deltaTime;
            for (int i = active.Count - 1; i >= 0; i--)
            {
                var src = active[i];
                if (src == null || !src.Tick(u, s, Paused)) active.RemoveAt(i);
            }
        }

        internal static void Track(MultiAudioSource src)
        {
            var list = Instance.active;
            if (!list.Contains(src)) list.Add(src);
        }

        MultiAudioSource Take(AudioObject ao, int channel, Vector3 position, Transform follow)
        {
            if (channel >= 0) StopChannel(channel, false);
            MultiAudioSource src = null;
            for (int i = 0; i < pool.Count; i++)
                if (pool[i] != null && !pool[i].IsPlaying && !active.Contains(pool[i])) { src = pool[i]; break; }
            if (src == null)
            {
                src = gameObject.AddComponent<MultiAudioSource>();
                pool.Add(src);
            }
            src.ResetForPool();
            src.AudioObject = ao;
            src.Channel = channel;
            src.TargetToFollow = follow;
            src.Position = follow != null ? follow.position : position;
            return src;
        }

        void StopChannel(int channel, bool fade, float fadeTime = 0f)
        {
            for (int i = 0; i < active.Count; i++)
            {
                var src = active[i];
                if (src == null || src.Channel != channel || !src.IsPlaying) continue;
                if (fade) src.FadeOut(fadeTime); else src.Stop();
            }
        }

        static MultiAudioSource Launch(AudioObject ao, int channel, Vector3 position, Transform follow, float delay, float fadeIn)
        {
            var src = Instance.Take(ao, channel, position, follow);
            src.Begin(delay, fadeIn);
            return src;
        }

        public static MultiAudioSource PlayAudioObject(AudioObject audioObject, Vector3 position) => Launch(audioObject, -1, position, null, 0f, 0f);
        public static MultiAudioSource PlayAudioObject(AudioObject audioObject, Transform targetToFollow) => Launch(audioObject, -1, Vector3.zero, targetToFollow, 0f, 0f);
        public static MultiAudioSource PlayAudioObject(AudioObject audioObject, int channel, Vector3 position) => Launch(audioObject, channel, position, null, 0f, 0f);
        public static MultiAudioSource PlayAudioObject(AudioObject audioObject, int channel, Transform targetToFollow) => Launch(audioObject, channel, Vector3.zero, targetToFollow, 0f, 0f);

        public static MultiAudioSource PlayDelayedAudioObject(AudioObject audioObject, float delay, Vector3 position) => Launch(audioObject, -1, position, null, delay, 0f);
        public static MultiAudioSource PlayDelayedAudioObject(AudioObject audioObject, float delay, Transform targetToFollow) => Launch(audioObject, -1, Vector3.zero, targetToFollow, delay, 0f);
        public static MultiAudioSource PlayDelayedAudioObject(AudioObject audioObject, float delay, int channel, Vector3 position) => Launch(audioObject, channel, position, null, delay, 0f);
        public static MultiAudioSource PlayDelayedAudioObject(AudioObject audioObject, float delay, int channel, Transform targetToFollow) => Launch(audioObject, channel, Vector3.zero, targetToFollow, delay, 0f);

        public static MultiAudioSource FadeInAudioObject(AudioObject audioObject, int channel, Vector3 position, float fadeInTime) => Launch(audioObject, channel, position, null, 0f, fadeInTime);
        public static MultiAudioSource FadeInAudioObject(AudioObject audioObject, int channel, Transform targetToFollow, float fadeInTime) => Launch(audioObject, channel, Vector3.zero, targetToFollow, 0f, fadeInTime);

        public static void FadeOutAudioSource(int channel, float fadeOutTime) { if (instance != null) instance.StopChannel(channel, true, fadeOutTime); }
        public static void StopAudioSource(int channel, bool fadeOut = false) { if (instance != null) instance.StopChannel(channel, fadeOut, 1f); }
    }
}
