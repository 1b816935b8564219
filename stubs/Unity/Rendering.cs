// Stand-in for the engine's rendering types. Nothing is drawn: textures hold real pixels (PNG in
// and out, Blit, ReadPixels), materials hold their property values, meshes their arrays, renderers
// their materials and blend shape weights, cameras their view for screen-to-world maths.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        internal Color[] pixels = new Color[0];
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The format is only recorded and mipChain is ignored: pixels are always kept as float
        /// Colors, so values are not rounded to the format's precision as Unity does, e.g. to 8
        /// bits per channel for RGBA32.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.format = format;
            Allocate(width, height);
        }

        private void Allocate(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped, whatever wrapMode is; Unity repeats them
        /// when the wrap mode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color32[] GetPixels32() => pixels.Select(c => (Color32)c).ToArray();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, colors.Length);
        }

        public void SetPixels32(Color32[] colors) => SetPixels(colors.Select(c => (Color)c).ToArray());
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Resize(int w, int h) { Allocate(w, h); return true; }
        public bool Reinitialize(int w, int h) => Resize(w, h);

        public bool LoadImage(byte[] data)
        {
            // Data that is not an 8-bit, non-interlaced PNG makes Png.Decode throw, where Unity's
            // LoadImage returns false; Unity also decodes JPG data, which throws here.
            if (data == null || data.Length == 0) return false;
            Color32[] p = Png.Decode(data, out int w, out int h);
            Allocate(w, h);
            SetPixels32(p);
            format = TextureFormat.RGBA32;
            return true;
        }

        public byte[] EncodeToPNG() => Png.Encode(GetPixels32(), width, height);

        /// <summary>Copies from the active render texture into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture src = RenderTexture.active ?? throw new InvalidOperationException("No active render texture");
            for (int y = 0; y < (int)source.height; y++)
            for (int x = 0; x < (int)source.width; x++)
            {
                int sx = (int)source.x + x, sy = (int)source.y + y;
                if (sx < src.width && sy < src.height) SetPixel(destX + x, destY + y, src.pixels[sy * src.width + sx]);
            }
        }

        public static Texture2D whiteTexture
        {
            get
            {
                // This makes a new texture on every read; Unity returns one shared white texture.
                var t = new Texture2D(4, 4);
                t.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
                return t;
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            pixels = new Color[width * height];
        }

        public bool Create() => true;
        public void Release() { }
    }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels (resampled to the target's size) and makes the target active.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
            for (int x = 0; x < dest.width; x++)
            {
                // Sampling is nearest-pixel whatever filterMode is, with no shader pass, unlike
                // Unity's Blit, which renders the source through a material.
                int sx = x * source.width / Math.Max(1, dest.width), sy = y * source.height / Math.Max(1, dest.height);
                dest.pixels[y * dest.width + x] = source.pixels.Length == 0 ? Color.clear : source.pixels[sy * source.width + sx];
            }
            RenderTexture.active = dest;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        /// <summary>
        /// The bounds are always centred on the origin, whatever the pivot; Unity's sprite bounds
        /// are offset by the pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class Font : Object { }

    public enum ShaderPropertyType { Color, Vector, Float, Range, Texture }

    /// <summary>A shader is its list of properties (name id and type).</summary>
    public class Shader : Object
    {
        private static readonly List<string> ids = new List<string>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        internal readonly List<(int id, ShaderPropertyType type)> properties = new List<(int, ShaderPropertyType)>();

        public static int PropertyToID(string name)
        {
            int i = ids.IndexOf(name);
            if (i >= 0) return i;
            ids.Add(name);
            return ids.Count - 1;
        }

        /// <summary>
        /// Any name, known or not, gives a shader with the same four properties; Unity returns null
        /// for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (shaders.TryGetValue(name, out Shader s)) return s;
            s = new Shader { name = name };
            s.properties.Add((PropertyToID("_Color"), ShaderPropertyType.Color));
            s.properties.Add((PropertyToID("_MainTex"), ShaderPropertyType.Texture));
            s.properties.Add((PropertyToID("_Glossiness"), ShaderPropertyType.Range));
            s.properties.Add((PropertyToID("_Metallic"), ShaderPropertyType.Range));
            return shaders[name] = s;
        }

        public int GetPropertyCount() => properties.Count;
        public int GetPropertyNameId(int index) => properties[index].id;
        public string GetPropertyName(int index) => ids[properties[index].id];
        public ShaderPropertyType GetPropertyType(int index) => properties[index].type;
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { this.shader = shader; name = ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source._values) _values[kv.Key] = kv.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        /// <summary>Material fields of a .mat asset: its color and main texture.</summary>
        internal Texture2D _mainTex { set => mainTexture = value; }
        internal Color _color { set => color = value; }

        private T Get<T>(int id, T fallback) => _values.TryGetValue(id, out object v) && v is T t ? t : fallback;
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        /// <summary>
        /// This is also true for any id a value was set under, while Unity answers only from the
        /// shader's properties.
        /// </summary>
        public bool HasProperty(int id) => _values.ContainsKey(id) || shader.properties.Any(p => p.id == id);
        public void SetColor(string name, Color c) => SetColor(Shader.PropertyToID(name), c);
        public void SetColor(int id, Color c) => _values[id] = c;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => _values.TryGetValue(id, out object v) ? v is Vector4 vec ? new Color(vec.x, vec.y, vec.z, vec.w) : Get(id, Color.white) : Color.white;
        public void SetVector(string name, Vector4 v) => SetVector(Shader.PropertyToID(name), v);
        public void SetVector(int id, Vector4 v) => _values[id] = new Color(v.x, v.y, v.z, v.w);
        public Vector4 GetVector(int id) { Color c = GetColor(id); return new Vector4(c.r, c.g, c.b, c.a); }
        public void SetFloat(string name, float f) => SetFloat(Shader.PropertyToID(name), f);
        public void SetFloat(int id, float f) => _values[id] = f;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => Get(id, 0f);
        public void SetTexture(string name, Texture t) => SetTexture(Shader.PropertyToID(name), t);
        public void SetTexture(int id, Texture t) => _values[id] = t;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => Get<Texture>(id, null);
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }

    public struct BoneWeight
    {
        public float weight0, weight1, weight2, weight3;
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public Bounds bounds { get; set; }
        public int vertexCount => vertices.Length;
        public int blendShapeCount { get; set; }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// Every normal is set to up, unlike Unity, which computes them from the triangles.
        /// </summary>
        public void RecalculateNormals() => normals = vertices.Select(_ => Vector3.up).ToArray();
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// This returns the shared mesh itself; Unity's mesh getter gives the filter its own copy
        /// on first use.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = new Material[0];
        /// <summary>
        /// True when enabled and active; Unity's is true only while some camera renders the
        /// renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { if (sharedMaterials.Length == 0) sharedMaterials = new[] { value }; else sharedMaterials[0] = value; }
        }

        /// <summary>Like the engine, the first use gives this renderer its own copies of its materials.</summary>
        public Material material
        {
            get { MakeOwn(); return sharedMaterial; }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get { MakeOwn(); return sharedMaterials; }
            set => sharedMaterials = value;
        }

        [EngineState] private bool _own;

        private void MakeOwn()
        {
            if (_own) return;
            _own = true;
            sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }

        /// <summary>
        /// A box at the position sized by the lossy scale, not the world bounds of a mesh or sprite
        /// as in Unity.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> _blend = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public Bounds localBounds { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public void SetBlendShapeWeight(int index, float value) => _blend[index] = value;
        public float GetBlendShapeWeight(int index) => _blend.TryGetValue(index, out float v) ? v : 0;
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10;
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    /// <summary>A perspective camera: its view maps screen points to world points and rays.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
            => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        /// <summary>
        /// This always maps as a perspective camera over the whole Screen: orthographic,
        /// orthographicSize and targetTexture are not read.
        /// </summary>
        private Vector3 ViewDirection(Vector3 screen)
        {
            float aspect = (float)Screen.width / Screen.height;
            float h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float nx = (screen.x / Screen.width) * 2 - 1, ny = (screen.y / Screen.height) * 2 - 1;
            return new Vector3(nx * h * aspect, ny * h, 1);
        }

        public Ray ScreenPointToRay(Vector3 screen) => new Ray(transform.position, transform.TransformDirection(ViewDirection(screen)));

        /// <summary>The point at depth screen.z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen) => transform.TransformPoint(ViewDirection(screen) * screen.z);

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 local = transform.InverseTransformPoint(world);
            float aspect = (float)Screen.width / Screen.height;
            float h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            if (Mathf.Abs(local.z) < 1e-6f) return new Vector3(0, 0, local.z);
            float nx = local.x / local.z / (h * aspect), ny = local.y / local.z / h;
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, local.z);
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1;
    }
}
