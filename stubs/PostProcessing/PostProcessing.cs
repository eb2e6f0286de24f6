// Stand-in for Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): volumes and layer as plain data.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1f;
    }

    public class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, SubpixelMorphologicalAntialiasing }
        public Antialiasing antialiasingMode;
    }
}
