// Stand-in for MLPAS (MireZo.MultiAudioListener): listener settings kept as data.
using UnityEngine;

namespace MireZo
{
    public class MultiAudioListener : MonoBehaviour
    {
        public Vector3 OverrideForward;
        public AudioReverbPreset ReverbPreset;
    }
}
