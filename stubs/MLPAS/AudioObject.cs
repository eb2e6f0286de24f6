// Stand-in for MLPAS (MireZo.AudioObject): a sound definition asset; nothing is played.
using UnityEngine;

namespace MireZo
{
    public class AudioObject : ScriptableObject
    {
        public AudioClip[] clips = new AudioClip[0];
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        public float Length
        {
            get
            {
                if (clips == null) return 0f;
                for (int i = 0; i < clips.Length; i++) if (clips[i] != null) return clips[i].length;
                return 0f;
            }
        }
    }
}
