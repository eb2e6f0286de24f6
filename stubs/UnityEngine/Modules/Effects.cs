// Stand-in for UnityEngine lights, projectors, reflection probes, particle systems and render settings: plain data holders.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
        public LightShadowResolution shadowResolution { get; set; } = LightShadowResolution.FromQualitySettings;
        public int cullingMask { get; set; } = -1;
        public int renderingLayerMask { get; set; } = 1;
        public LightRenderMode renderMode { get; set; }
    }

    public class Projector : Behaviour
    {
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 10f;
        public Material material { get; set; }
    }

    public class ReflectionProbe : Behaviour
    {
        int m_Render;
        public float intensity { get; set; } = 1f;
        public ReflectionProbeMode mode { get; set; } = ReflectionProbeMode.Baked;
        public ReflectionProbeClearFlags clearFlags { get; set; } = ReflectionProbeClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public Vector3 center { get; set; }
        public int resolution { get; set; } = 128;
        public bool hdr { get; set; } = true;
        public int cullingMask { get; set; } = -1;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float shadowDistance { get; set; } = 100f;
        public Texture bakedTexture { get; set; }
        public RenderTexture realtimeTexture { get; set; }
        public Texture texture => realtimeTexture != null ? (Texture)realtimeTexture : bakedTexture;
        public Bounds bounds => new Bounds(transform.position + center, size);
        /// <summary>
        /// Nothing is rendered, and the result is only an incrementing counter. Unity renders the
        /// probe and returns a render ID.
        /// </summary>
        public int RenderProbe(RenderTexture targetTexture = null) => ++m_Render;
        public void Reset() { }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }

    public struct ParticleCollisionEvent
    {
        internal Vector3 m_Intersection, m_Normal, m_Velocity; internal Component m_Collider;
        public Vector3 intersection => m_Intersection;
        public Vector3 normal => m_Normal;
        public Vector3 velocity => m_Velocity;
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
    }

    // Nothing is simulated: playing state and time follow game time from Play, using duration, loop and lifetime.
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set { constantMax = value; constantMin = value; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public AnimationCurve curve { get; set; }
            public MinMaxCurve(float constant) : this() { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            /// <summary>
            /// The curve is never evaluated. TwoConstants gives the midpoint, for example 2 and 6
            /// give 4, and every other mode gives constantMax. Unity evaluates the curve in the
            /// curve modes.
            /// </summary>
            public float Evaluate(float time) => mode == ParticleSystemCurveMode.TwoConstants ? (constantMin + constantMax) * 0.5f : constantMax;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get => colorMax; set { colorMax = value; colorMin = value; } }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) : this() { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            /// <summary>
            /// Always returns colorMax regardless of mode or time, unlike Unity, which evaluates
            /// the gradient.
            /// </summary>
            public Color Evaluate(float time) => colorMax;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct Burst
        {
            public float time { get; set; }
            public MinMaxCurve count { get; set; }
            public Burst(float time, short count) : this() { this.time = time; this.count = count; }
            public Burst(float time, float count) : this() { this.time = time; this.count = count; }
        }

        public struct MainModule
        {
            internal ParticleSystem s;
            public float duration { get => s.m_Duration; set => s.m_Duration = value; }
            public bool loop { get => s.m_Loop; set => s.m_Loop = value; }
            public bool playOnAwake { get => s.m_PlayOnAwake; set => s.m_PlayOnAwake = value; }
            public MinMaxCurve startDelay { get => s.m_StartDelay; set => s.m_StartDelay = value; }
            public MinMaxGradient startColor { get => s.m_StartColor; set => s.m_StartColor = value; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.m_ShapeOn; set => s.m_ShapeOn = value; }
            public float radius { get => s.m_Radius; set => s.m_Radius = value; }
            public float angle { get => s.m_Angle; set => s.m_Angle = value; }
            public Vector3 position { get => s.m_ShapePos; set => s.m_ShapePos = value; }
            public Vector3 rotation { get => s.m_ShapeRot; set => s.m_ShapeRot = value; }
            public Vector3 scale { get => s.m_ShapeScale; set => s.m_ShapeScale = value; }
        }

        internal float m_Duration = 5f, m_SimSpeed = 1f, m_Radius = 1f, m_Angle = 25f;
        internal bool m_Loop = true, m_PlayOnAwake = true, m_Unscaled, m_ShapeOn = true;
        internal MinMaxCurve m_StartDelay, m_StartLifetime = 5f;
        internal MinMaxGradient m_StartColor = Color.white;
        internal Vector3 m_ShapePos, m_ShapeRot, m_ShapeScale = Vector3.one;

        bool m_Playing, m_Paused, m_Emitting;
        float m_Start, m_PausedAt, m_StopAt;
        int m_Emitted;

        public MainModule main => new MainModule { s = this };
        public ShapeModule shape => new ShapeModule { s = this };

        float Now => m_Unscaled ? Time.unscaledTime : Time.time;
        float Elapsed => (m_Paused ? m_PausedAt : Now) - m_Start;
        float Life => m_StartLifetime.constantMax;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (!m_Emitting) { if (Now - m_StopAt < Life) return true; m_Playing = false; return false; }
                if (m_Loop || Elapsed < m_Duration + Life) return true;
                m_Playing = false; return false;
            }
        }
        public bool isStopped => !m_Playing && !m_Paused;
        public float time
        {
            get { float e = Elapsed * m_SimSpeed; return m_Loop && m_Duration > 0f ? e % m_Duration : Math.Min(e, m_Duration); }
            set { m_Start = Now - value / Math.Max(m_SimSpeed, 1e-4f); }
        }

        IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Tree(withChildren)) p.PlaySelf(); }
        void PlaySelf()
        {
            if (m_Paused) { m_Start += Now - m_PausedAt; m_Paused = false; m_Playing = true; m_Emitting = true; return; }
            if (m_Playing && m_Emitting && isPlaying) return;
            m_Playing = true; m_Emitting = true; m_Start = Now; m_Emitted = 0;
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var p in Tree(withChildren))
            {
                p.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear || !p.m_Playing) { p.m_Playing = false; p.m_Emitted = 0; }
                else if (p.m_Emitting) { p.m_Emitting = false; p.m_StopAt = p.Now; }
            }
        }
        public void Pause(bool withChildren = true) { foreach (var p in Tree(withChildren)) if (p.m_Playing && !p.m_Paused) { p.m_Paused = true; p.m_PausedAt = p.Now; } }
        public void Clear(bool withChildren = true) { foreach (var p in Tree(withChildren)) { p.m_Emitted = 0; if (!p.m_Emitting) p.m_Playing = false; } }
        /// <summary>
        /// No particles are stepped in this stub. Only the start clock moves back by t and the
        /// system is left paused, so time reads the advanced value.
        /// </summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true) { foreach (var p in Tree(withChildren)) { if (restart) p.m_Start = p.Now; p.m_Start -= t; p.m_Playing = true; p.m_Paused = true; p.m_PausedAt = p.Now; } }
        /// <summary>
        /// Always clears the list and returns 0, since no collisions are simulated. Unity fills in
        /// the particle collision events.
        /// </summary>
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents) { collisionEvents?.Clear(); return 0; }
    }
}
