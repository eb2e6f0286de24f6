// Stand-in for MLPAS (MireZo.MultiAudioSource): a silent source that tracks playing, delay, fades and channel.
using UnityEngine;

namespace MireZo
{
    public class MultiAudioSource : MonoBehaviour
    {
        public AudioObject AudioObject;
        public float MasterVolume = 1f;
        public bool IgnoreListenerPause;
        public bool LocalPause;
        public MultiAudioManager.UpdateModes PlayUpdateMode;

        float pitchOverride;
        bool overridePitch;
        public float PitchOverride
        {
            get => overridePitch ? pitchOverride : (AudioObject != null ? AudioObject.pitch : 1f);
            set { pitchOverride = value; overridePitch = true; }
        }

        internal int Channel = -1;
        internal Transform TargetToFollow;
        internal Vector3 Position;

        AudioClip overrideClip;
        bool playing, disableOnStop;
        float elapsed, delay, fadeVolume = 1f, fadeRate;

        public bool IsPlaying => playing;

        public void Play() => Begin(0f, 0f);
        public void PlayFadeIn(float fadeInTime) => Begin(0f, fadeInTime);
        public void PlayOverride(AudioObject audioObject) { AudioObject = audioObject; Begin(0f, 0f); }
        public void PlayOverride(AudioClip clip) => Begin(0f, 0f, clip);

        public void Stop(bool disableObject = false)
        {
            playing = false;
            fadeRate = 0f;
            if (disableObject) enabled = false;
        }

        public void FadeOut(float fadeOutTime = 1f, bool disableObject = false)
        {
            if (!playing) return;
            disableOnStop = disableObject;
            if (fadeOutTime <= 0f) { Stop(disableObject); return; }
            fadeRate = -fadeVolume / fadeOutTime;
        }

        internal void ResetForPool()
        {
            MasterVolume = 1f; IgnoreListenerPause = false; LocalPause = false; overridePitch = false;
            PlayUpdateMode = default; TargetToFollow = null; Channel = -1;
        }

        internal void Begin(float startDelay, float fadeInTime, AudioClip clip = null)
        {
            overrideClip = clip;
            playing = AudioObject != null || clip != null;
            elapsed = 0f;
            delay = Mathf.Max(0f, startDelay);
            disableOnStop = false;
            fadeVolume = fadeInTime > 0f ? 0f : 1f;
            fadeRate = fadeInTime > 0f ? 1f / fadeInTime : 0f;
            if (playing) MultiAudioManager.Track(this);
        }

        internal bool Tick(float unscaledDt, float scaledDt, bool paused)
        {
            if (!playing) return false;
            if (AudioObject == null && overrideClip == null) { playing = false; return false; }
            if (TargetToFollow != null) Position = TargetToFollow.position;
            if ((paused && !IgnoreListenerPause) || LocalPause) return true;
            float dt = PlayUpdateMode == MultiAudioManager.UpdateModes.ScaledTime ? scaledDt : unscaledDt;
            if (delay > 0f) { delay -= dt; return true; }
            if (fadeRate != 0f)
            {
                fadeVolume = Mathf.Clamp01(fadeVolume + fadeRate * dt);
                if (fadeRate < 0f && fadeVolume <= 0f) { Stop(disableOnStop); return false; }
                if (fadeRate > 0f && fadeVolume >= 1f) fadeRate = 0f;
            }
            elapsed += dt * Mathf.Abs(PitchOverride);
            bool loop = overrideClip == null && AudioObject.loop;
            if (!loop && elapsed >= (overrideClip != null ? overrideClip.length : AudioObject.Length)) { playing = false; return false; }
            return true;
        }
    }
}
