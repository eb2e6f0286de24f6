// Stand-in for UnityEngine rendering: renderers, meshes, materials, shaders, textures and sprites as plain data holders.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum ReflectionProbeMode { Baked = 0, Realtime = 1, Custom = 2 }
    public enum ReflectionProbeClearFlags { Skybox = 1, SolidColor = 2 }
    public enum LightShadowResolution { FromQualitySettings = -1, Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
}

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public uint renderingLayerMask { get; set; } = 1;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { var m = (Material[])m_Materials.Clone(); if (m.Length == 0) m = new Material[1]; m[0] = value; m_Materials = m; }
        }
        // Like Unity, reading material gives this renderer its own copies of its materials.
        [NonSerialized] bool m_Instanced;
        [NonSerialized] Renderer m_InstancedFor;
        public Material[] materials
        {
            get
            {
                if (!m_Instanced || !ReferenceEquals(m_InstancedFor, this))
                {
                    var m = new Material[m_Materials.Length];
                    for (int i = 0; i < m.Length; i++) m[i] = m_Materials[i] != null ? new Material(m_Materials[i]) : null;
                    m_Materials = m; m_Instanced = true; m_InstancedFor = this;
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; m_Instanced = true; m_InstancedFor = this; }
        }
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; m_Instanced = true; m_InstancedFor = this; }
        }

        /// <summary>
        /// Property blocks are ignored in this stub, so nothing set through them reaches the
        /// renderer, unlike Unity, which applies the block's values when the renderer is drawn.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => SetPropertyBlock(properties);

        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.one);
        public Bounds localBounds { get => LocalBounds(); set { } }
        public Bounds bounds
        {
            get
            {
                Bounds lb = LocalBounds();
                Transform t = transform;
                var b = new Bounds(t.TransformPoint(lb.center), Vector3.zero);
                Vector3 e = lb.extents;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(lb.center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                return b;
            }
            set { }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            var mf = GetComponent<MeshFilter>();
            return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        internal override Bounds LocalBounds() => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// This stub hands back the shared mesh itself, so edits through mesh change every filter
        /// using it, unlike Unity, where reading mesh first gives the filter its own copy.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        int[] m_Triangles = new int[0];
        Bounds m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
        public Mesh() { }
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = value != null ? (int[])value.Clone() : new int[0]; }
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }
        public void Clear() { m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Uv = new Vector2[0]; m_Triangles = new int[0]; m_Bounds = new Bounds(Vector3.zero, Vector3.zero); }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        /// <summary>
        /// Clear does nothing in this stub, unlike Unity, where it removes all points of the trail.
        /// </summary>
        public void Clear() { }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<int, float> gFloats = new Dictionary<int, float>();
        static readonly HashSet<string> keywords = new HashSet<string>();
        public int renderQueue { get; set; } = 2000;

        internal static void ResetGlobals() { gFloats.Clear(); keywords.Clear(); }

        public static int PropertyToID(string name)
        {
            if (name == null) name = "";
            lock (ids) { if (!ids.TryGetValue(name, out int id)) { id = ids.Count + 1; ids[name] = id; } return id; }
        }
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any name yields a shader in this stub, created on first request and cached under
            // that name, unlike Unity, where Find returns null for a shader it cannot find.
            if (!shaders.TryGetValue(name, out var s)) { s = new Shader { name = name }; shaders[name] = s; }
            return s;
        }
        public static void SetGlobalFloat(string name, float value) => gFloats[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int id, float value) => gFloats[id] = value;
    }

    // Stored property values shared by Material and MaterialPropertyBlock.
    internal class PropertyStore
    {
        public Dictionary<int, float> floats = new Dictionary<int, float>();
        public Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        public Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        public Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();
        public Dictionary<int, Vector2> scales = new Dictionary<int, Vector2>();
        public bool Empty => floats.Count == 0 && vectors.Count == 0 && textures.Count == 0;
        public PropertyStore Copy() => new PropertyStore
        {
            floats = new Dictionary<int, float>(floats), vectors = new Dictionary<int, Vector4>(vectors), textures = new Dictionary<int, Texture>(textures),
            offsets = new Dictionary<int, Vector2>(offsets), scales = new Dictionary<int, Vector2>(scales)
        };
        public void Clear() { floats.Clear(); vectors.Clear(); textures.Clear(); offsets.Clear(); scales.Clear(); }
    }

    public class Material : Object
    {
        internal PropertyStore p = new PropertyStore();
        readonly HashSet<string> keywords = new HashSet<string>();
        static readonly int colorId = Shader.PropertyToID("_Color");
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader; name = source.name; renderQueue = source.renderQueue; p = source.p.Copy();
            foreach (var k in source.keywords) keywords.Add(k);
        }
        public Material() { name = "Material"; }

        public Color color { get => GetColor(colorId); set => SetColor(colorId, value); }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => p.floats[id] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => p.floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int id, int value) => SetFloat(id, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int id) => (int)GetFloat(id);
        public void SetInteger(string name, int value) => SetFloat(name, value);
        public void SetInteger(int id, int value) => SetFloat(id, value);
        public int GetInteger(string name) => (int)GetFloat(name);
        public int GetInteger(int id) => (int)GetFloat(id);
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int id, Vector4 value) => p.vectors[id] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => p.vectors.TryGetValue(id, out var v) ? v : Vector4.zero;
        public void SetColor(string name, Color value) => SetVector(name, value);
        public void SetColor(int id, Color value) => SetVector(id, value);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => p.vectors.TryGetValue(id, out var v) ? (Color)v : (id == colorId ? Color.white : Color.clear);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int id, Texture value) => p.textures[id] = value;
        public void Lerp(Material start, Material end, float t)
        {
            if (start == null || end == null) return;
            foreach (var kv in end.p.floats) p.floats[kv.Key] = Mathf.Lerp(start.GetFloat(kv.Key), kv.Value, t);
            foreach (var kv in end.p.vectors) p.vectors[kv.Key] = Vector4.Lerp(start.GetVector(kv.Key), kv.Value, t);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal PropertyStore p = new PropertyStore();
        public void Clear() => p.Clear();
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => p.floats[id] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => p.floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int id, int value) => SetFloat(id, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int id) => (int)GetFloat(id);
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int id, Vector4 value) => p.vectors[id] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => p.vectors.TryGetValue(id, out var v) ? v : Vector4.zero;
        public void SetColor(string name, Color value) => SetVector(name, value);
        public void SetColor(int id, Color value) => SetVector(id, value);
        public Color GetColor(string name) => GetVector(name);
        public Color GetColor(int id) => GetVector(id);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int id, Texture value) => p.textures[id] = value;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        /// <summary>
        /// This stub copies no pixels, unlike Unity, which reads them from the active render target
        /// into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        /// <summary>
        /// Compress leaves the format unchanged in this stub, unlike Unity, where it converts the
        /// texture to a compressed format.
        /// </summary>
        public void Compress(bool highQuality) { }
        public bool Resize(int width, int height) { this.width = width; this.height = height; return true; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        public RenderTexture(RenderTexture other) : this(other.width, other.height, other.depth, other.format) { }
        /// <summary>
        /// Create reports success without allocating anything, and Release frees nothing, unlike
        /// Unity, which creates and destroys the GPU resource.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        /// <summary>
        /// The bounds here are always centred on zero whatever the pivot, unlike Unity, where the
        /// pivot shifts the sprite's bounds centre.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, border = border, name = texture != null ? texture.name : "" };
    }

    public static class Graphics
    {
        /// <summary>
        /// Each Blit and DrawMesh overload in this stub renders and copies nothing, unlike Unity,
        /// which draws on the GPU.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void Blit(Texture source, Material mat, int pass = -1) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// These gizmo calls draw nothing in this stub, unlike Unity, which draws them in the
        /// editor's scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawMesh(Mesh mesh, Vector3 position = default, Quaternion rotation = default, Vector3 scale = default) { }
    }
}
