// Stand-in for UnityEngine.Camera and GeometryUtility: a simple perspective/orthographic projection model, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Left = 0, Right = 1, Mono = 2 }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        float m_Aspect = -1f;

        public int pixelWidth => targetTexture != null ? targetTexture.width : Math.Max(1, (int)(Screen.width * rect.width));
        public int pixelHeight => targetTexture != null ? targetTexture.height : Math.Max(1, (int)(Screen.height * rect.height));
        public float aspect { get => m_Aspect > 0f ? m_Aspect : pixelWidth / (float)pixelHeight; set => m_Aspect = value; }
        /// <summary>
        /// Always zero here, whereas Unity reports how fast the camera moved over the last frame.
        /// </summary>
        public Vector3 velocity => Vector3.zero;

        public static Camera current => null;
        /// <summary>
        /// When no active camera is tagged MainCamera, this stub falls back to the first active
        /// camera it finds. Unity returns null in that case.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (var c in Object.FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.isActiveAndEnabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (any == null) any = c;
                }
                return any;
            }
        }

        /// <summary>
        /// Draws nothing in this stub; Unity renders the camera's view on demand.
        /// </summary>
        public void Render() { }
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; cullingMask = other.cullingMask;
            depth = other.depth; orthographic = other.orthographic; orthographicSize = other.orthographicSize; backgroundColor = other.backgroundColor;
            clearFlags = other.clearFlags; rect = other.rect; targetTexture = other.targetTexture;
        }

        float TanHalf => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 l = Quaternion.Inverse(t.rotation) * (position - t.position);
            if (orthographic)
                return new Vector3(l.x / (orthographicSize * aspect) * 0.5f + 0.5f, l.y / orthographicSize * 0.5f + 0.5f, l.z);
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3(l.x / (z * TanHalf * aspect) * 0.5f + 0.5f, l.y / (z * TanHalf) * 0.5f + 0.5f, l.z);
        }
        /// <summary>
        /// The eye argument is ignored and the mono projection is used, unlike Unity, which
        /// projects for the given stereo eye.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position, MonoOrStereoscopicEye eye) => WorldToViewportPoint(position);

        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth + rect.x * Screen.width, position.y * pixelHeight + rect.y * Screen.height, position.z);
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 WorldToScreenPoint(Vector3 position, MonoOrStereoscopicEye eye) => WorldToScreenPoint(position);

        // Frustum planes as (normal.xyz, distance): a point p is inside a plane when dot(n, p) + d >= 0.
        internal Vector4[] FrustumPlanes()
        {
            Transform t = transform;
            Vector3 pos = t.position, f = t.forward, r = t.right, u = t.up;
            var planes = new Vector4[6];
            Vector4 P(Vector3 n, Vector3 through) { n = n.normalized; return new Vector4(n.x, n.y, n.z, -Vector3.Dot(n, through)); }
            if (orthographic)
            {
                float h = orthographicSize, w = h * aspect;
                planes[0] = P(r, pos - r * w); planes[1] = P(-r, pos + r * w);
                planes[2] = P(u, pos - u * h); planes[3] = P(-u, pos + u * h);
            }
            else
            {
                float th = TanHalf, tw = th * aspect;
                planes[0] = P(Vector3.Cross(u, f - r * tw), pos);
                planes[1] = P(Vector3.Cross(f + r * tw, u), pos);
                planes[2] = P(Vector3.Cross(f - u * th, r), pos);
                planes[3] = P(Vector3.Cross(r, f + u * th), pos);
            }
            planes[4] = P(f, pos + f * nearClipPlane);
            planes[5] = P(-f, pos + f * farClipPlane);
            return planes;
        }
    }

    public static class GeometryUtility
    {
        public static Vector4[] CalculateFrustumPlanes(Camera camera) => camera != null ? camera.FrustumPlanes() : new Vector4[0];

        public static bool TestPlanesAABB(Vector4[] planes, Bounds bounds)
        {
            Vector3 mn = bounds.min, mx = bounds.max;
            foreach (var p in planes)
            {
                Vector3 v = new Vector3(p.x >= 0f ? mx.x : mn.x, p.y >= 0f ? mx.y : mn.y, p.z >= 0f ? mx.z : mn.z);
                if (p.x * v.x + p.y * v.y + p.z * v.z + p.w < 0f) return false;
            }
            return true;
        }
    }
}
