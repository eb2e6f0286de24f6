// Stand-in for MLPAS (MireZo): the non-positional play shortcuts that src calls without a position.
using UnityEngine;

namespace MireZo
{
    public static class MLPASExtraOverloads
    {
        public static void Play(this AudioObject ao) => MultiAudioManager.PlayAudioObject(ao, Vector3.zero);
        public static void PlayIgnoringPause(this AudioObject ao) => MultiAudioManager.PlayAudioObject(ao, Vector3.zero).IgnoreListenerPause = true;
        public static void PlayIgnoringPause(this AudioObject ao, int channel) => MultiAudioManager.PlayAudioObject(ao, channel, Vector3.zero).IgnoreListenerPause = true;
    }
}
