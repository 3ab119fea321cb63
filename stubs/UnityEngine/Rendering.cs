// Stand-in for the Unity engine (UnityEngine): textures with CPU-side pixels, render textures, materials and shaders
// (properties kept by name), meshes, renderers, cameras with real projection math, lights, layers, fog, fonts.
// There is no GPU here: drawing calls only do what can be done on the CPU (clear, plain copy), shaders never run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps texture texels, material properties and mesh data in CPU arrays so game code can write
    /// them and read them back. Cameras build projection and view matrices to convert points
    /// between world, viewport and screen space. The drawing calls act only on the CPU pixels of
    /// render textures.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum RenderTextureFormat { ARGB32 = 0, RGB565 = 4 }
    public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4 }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Nothing = 4 }
    public enum LightType { Directional = 1, Point = 2 }
    public enum FontStyle { Normal }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }

        // CPU copy of the texels, row 0 at the bottom as in Unity.
        internal Color[] m_Pixels;
        internal Color[] Pixels => m_Pixels ?? (m_Pixels = new Color[Math.Max(0, m_Width * m_Height)]);
        internal void Allocate(int w, int h) { m_Width = w; m_Height = h; m_Pixels = new Color[Math.Max(0, w * h)]; }

        internal Color Texel(int x, int y)
        {
            if (m_Width <= 0 || m_Height <= 0) return default;
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % m_Width) + m_Width) % m_Width; y = ((y % m_Height) + m_Height) % m_Height; }
            else { x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1); }
            return Pixels[y * m_Width + x];
        }

        internal Color Bilinear(float u, float v)
        {
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(Texel(x0, y0), Texel(x0 + 1, y0), tx), b = Color.Lerp(Texel(x0, y0 + 1), Texel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }

        internal override Object CloneAsset()
        {
            var t = (Texture)base.CloneAsset();
            if (m_Pixels != null) t.m_Pixels = (Color[])m_Pixels.Clone();
            return t;
        }

        internal void CopyScaledFrom(Texture src)
        {
            if (src == null) return;
            var p = Pixels;
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                    p[y * m_Width + x] = src.Bilinear((x + 0.5f) / m_Width, (y + 0.5f) / m_Height);
        }
    }

    public class Texture2D : Texture
    {
        TextureFormat format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.format = format; Allocate(width, height); }

        public Color GetPixelBilinear(float u, float v) => Bilinear(u, v);
        public Color[] GetPixels() => (Color[])Pixels.Clone();
        Color32[] Pixels32() => Pixels.Select(c => (Color32)c).ToArray();
        /// <summary>
        /// A coordinate outside the texture is dropped here. Unity instead wraps or clamps it
        /// according to wrapMode and writes that texel.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = Store(c); }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Width * m_Height) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < m_Width * m_Height; i++) Pixels[i] = Store(colors[i]);
        }
        // An Alpha8 texture keeps only alpha; the colour channels read back as white.
        Color Store(Color c) => format == TextureFormat.Alpha8 ? new Color(1, 1, 1, c.a) : (Color)(Color32)c;

        /// <summary>Uploads to the GPU in Unity; the pixels here are already where readers look.</summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>Like Unity: the size changes and the contents are undefined afterwards (here: cleared).</summary>
        public bool Resize(int width, int height) { Allocate(width, height); return true; }

        /// <summary>Copies from the active render texture (the screen has no pixels here, so it reads as black).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    Color c = src != null && sx >= 0 && sy >= 0 && sx < src.width && sy < src.height ? src.Pixels[sy * src.width + sx] : Color.black;
                    SetPixel(destX + i, destY + j, c);
                }
        }

        public byte[] EncodeToPNG() => ImageCodec.EncodePng(m_Width, m_Height, Pixels32());
        /// <summary>JPEG at Unity's default quality, 75.</summary>
        public byte[] EncodeToJPG() => ImageCodec.EncodeJpg(m_Width, m_Height, Pixels32(), 75);
        /// <summary>Decodes PNG data and resizes the texture to the image; false (texture untouched) for data it can't read.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// markNonReadable is ignored, so the decoded pixels stay readable through GetPixels; in
        /// Unity, true leaves the texture non-readable after upload.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (!ImageCodec.TryDecodePng(data, out int w, out int h, out Color32[] px)) return false;
            Allocate(w, h);
            SetPixels32(px);
            return true;
        }
    }

    public enum CubemapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

    /// <summary>Six square faces of texels, kept on the CPU like Texture2D's.</summary>
    public class Cubemap : Texture
    {
        readonly Color[][] m_Faces = new Color[6][];
        public Cubemap(int width, TextureFormat format, bool mipmap)
        {
            m_Width = m_Height = width;
            for (int i = 0; i < 6; i++) m_Faces[i] = new Color[width * width];
        }
        public void SetPixels(Color[] colors, CubemapFace face)
        {
            if (colors == null || colors.Length < m_Width * m_Width) throw new ArgumentException("Array size must be at least width*width");
            for (int i = 0; i < m_Width * m_Width; i++) m_Faces[(int)face][i] = (Color)(Color32)colors[i];
        }
        /// <summary>Uploads to the GPU in Unity; nothing to do here.</summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();

        bool m_Created;
        public RenderTextureFormat format { get; set; }
        readonly int depth;
        public int antiAliasing { get; set; } = 1;
        public bool autoGenerateMips { get; set; } = true;
        public bool isPowerOfTwo { get; set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format;
        }
        public override int width { get => m_Width; set { m_Width = value; m_Pixels = null; } }
        public override int height { get => m_Height; set { m_Height = value; m_Pixels = null; } }

        public bool Create() { m_Created = true; return true; }
        public bool IsCreated() => m_Created;
        public void DiscardContents() { m_Pixels = null; }
        public void DiscardContents(bool discardColor, bool discardDepth) { if (discardColor) m_Pixels = null; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            lock (s_Pool)
            {
                var rt = s_Pool.FirstOrDefault(r => r && r.width == width && r.height == height && r.depth == depthBuffer && r.format == format);
                if (rt != null) { s_Pool.Remove(rt); return rt; }
            }
            var t = new RenderTexture(width, height, depthBuffer, format);
            t.Create();
            return t;
        }
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            lock (s_Pool) if (!s_Pool.Contains(temp)) s_Pool.Add(temp);
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        internal static readonly MaterialProperties Globals = new MaterialProperties();

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) { id = s_Names.Count; s_Names.Add(name); s_Ids[name] = id; }
                return id;
            }
        }
        internal static string IdToName(int id) { lock (s_Ids) return id >= 0 && id < s_Names.Count ? s_Names[id] : null; }

        /// <summary>No shader sources are built in here; every name gives the one Shader object standing for it.</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Shaders)
            {
                if (!s_Shaders.TryGetValue(name, out var s) || !s) s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }

        public static void SetGlobalColor(string name, Color v) => Globals.Set(name, v);
        public static void SetGlobalColor(int id, Color v) => Globals.Set(IdToName(id), v);
        public static void SetGlobalFloat(int id, float v) => Globals.Set(IdToName(id), v);
        public static void SetGlobalVector(string name, Vector4 v) => Globals.Set(name, v);
        public static void SetGlobalVector(int id, Vector4 v) => Globals.Set(IdToName(id), v);
        public static void SetGlobalMatrix(string name, Matrix4x4 v) => Globals.Set(name, v);
        public static void SetGlobalMatrix(int id, Matrix4x4 v) => Globals.Set(IdToName(id), v);
        public static void SetGlobalTexture(string name, Texture v) => Globals.Set(name, v);
        public static void SetGlobalTexture(int id, Texture v) => Globals.Set(IdToName(id), v);
        public static void SetGlobalVectorArray(int id, Vector4[] v) => Globals.Set(IdToName(id), (Vector4[])v.Clone());
        public static void SetGlobalMatrixArray(int id, Matrix4x4[] v) => Globals.Set(IdToName(id), (Matrix4x4[])v.Clone());
    }

    /// <summary>Named shader property values (what a material or a property block holds).</summary>
    internal class MaterialProperties
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal void Set(string name, object v) { if (name != null) Values[name] = v; }
        internal T Get<T>(string name) => name != null && Values.TryGetValue(name, out var v) && v is T t ? t : default;
        internal bool Has(string name) => name != null && Values.ContainsKey(name);
        internal MaterialProperties Clone() { var c = new MaterialProperties(); foreach (var kv in Values) c.Values[kv.Key] = kv.Value; return c; }
    }

    public class Material : Object
    {
        internal MaterialProperties m_Props = new MaterialProperties();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        Material() : this((Shader)null) { }   // one that a shipped prefab holds
        public Material(Material source)
        {
            shader = source.shader; renderQueue = source.renderQueue; m_Props = source.m_Props.Clone(); name = source.name;
        }
        internal override Object CloneAsset() => new Material(this);

        public Color color { get => m_Props.Get<Color>("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => m_Props.Get<Vector2>("_MainTex_ST.offset"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => m_Props.Has("_MainTex_ST.scale") ? m_Props.Get<Vector2>("_MainTex_ST.scale") : Vector2.one; set => SetTextureScale("_MainTex", value); }

        /// <summary>
        /// True only for a property that has been set on this material or copied from another.
        /// Unity's HasProperty instead answers from the properties that the shader declares,
        /// whether or not a value was set.
        /// </summary>
        public bool HasProperty(string name) => m_Props.Has(name);
        public bool HasProperty(int id) => m_Props.Has(Shader.IdToName(id));
        public void SetColor(string name, Color v) => m_Props.Set(name, v);
        public void SetColor(int id, Color v) => m_Props.Set(Shader.IdToName(id), v);
        public void SetFloat(string name, float v) => m_Props.Set(name, v);
        public void SetFloat(int id, float v) => m_Props.Set(Shader.IdToName(id), v);
        public void SetVector(string name, Vector4 v) => m_Props.Set(name, v);
        public void SetVector(int id, Vector4 v) => m_Props.Set(Shader.IdToName(id), v);
        public void SetMatrix(string name, Matrix4x4 v) => m_Props.Set(name, v);
        public void SetMatrix(int id, Matrix4x4 v) => m_Props.Set(Shader.IdToName(id), v);
        public void SetMatrixArray(int id, Matrix4x4[] v) => m_Props.Set(Shader.IdToName(id), (Matrix4x4[])v.Clone());
        public void SetTexture(string name, Texture v) => m_Props.Set(name, v);
        public void SetTexture(int id, Texture v) => m_Props.Set(Shader.IdToName(id), v);
        public Texture GetTexture(string name) => m_Props.Get<Texture>(name);
        public Texture GetTexture(int id) => GetTexture(Shader.IdToName(id));
        public void SetTextureOffset(string name, Vector2 v) => m_Props.Set(name + "_ST.offset", v);
        public void SetTextureScale(string name, Vector2 v) => m_Props.Set(name + "_ST.scale", v);

        /// <summary>Activates a pass for immediate drawing; true when the pass exists. Shaders have no passes to check here.</summary>
        public bool SetPass(int pass) => pass >= 0;
    }

    public class MaterialPropertyBlock
    {
        internal readonly MaterialProperties m_Props = new MaterialProperties();
        public void Clear() => m_Props.Values.Clear();
        public void SetFloat(string name, float v) => m_Props.Set(name, v);
        public void SetVector(string name, Vector4 v) => m_Props.Set(name, v);
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Bounds bounds { get; set; }
        public int vertexCount => m_Vertices.Length;
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Vector2[] uv2 { get => (Vector2[])m_Uv2.Clone(); set => m_Uv2 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])(value ?? new Color[0]).Clone(); }
        public Color32[] colors32 { get => m_Colors.Select(c => (Color32)c).ToArray(); set => m_Colors = (value ?? new Color32[0]).Select(c => (Color)c).ToArray(); }

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set { while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]); if (value >= 0 && value < m_SubMeshes.Count) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); }
        }
        /// <summary>All submeshes' triangles in order; setting makes it a single submesh.</summary>
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(s => s).ToArray();
            set { CheckIndices(value); m_SubMeshes = new List<int[]> { (int[])value.Clone() }; RecalculateBounds(); }
        }
        public int[] GetTriangles(int submesh) => (int[])SubMesh(submesh).Clone();
        public void SetTriangles(int[] triangles, int submesh)
        {
            SubMesh(submesh);
            CheckIndices(triangles);
            m_SubMeshes[submesh] = (int[])triangles.Clone();
            RecalculateBounds();
        }
        int[] SubMesh(int i) { if (i < 0 || i >= m_SubMeshes.Count) throw new IndexOutOfRangeException("Submesh index out of bounds: " + i); return m_SubMeshes[i]; }
        void CheckIndices(int[] t)
        {
            if (t == null) throw new ArgumentNullException(nameof(triangles));
            if (t.Length % 3 != 0) throw new ArgumentException("Triangle index count must be a multiple of 3");
            foreach (int i in t) if (i < 0 || i >= m_Vertices.Length) throw new ArgumentException("Triangle index out of bounds: " + i);
        }

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0]; m_Colors = new Color[0];
            m_SubMeshes = new List<int[]> { new int[0] }; bounds = default;
        }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>Area-weighted face normals summed per vertex, then normalized.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var s in m_SubMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    Vector3 a = m_Vertices[s[i]], b = m_Vertices[s[i + 1]], c = m_Vertices[s[i + 2]];
                    var f = Vector3.Cross(b - a, c - a);
                    n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
        /// <summary>GPU upload hints; the mesh data already lives on the CPU here.</summary>
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }

        internal override Object CloneAsset()
        {
            var m = new Mesh { name = name, m_Vertices = m_Vertices, m_Normals = m_Normals, m_Uv = m_Uv, m_Uv2 = m_Uv2, m_Colors = m_Colors, bounds = bounds };
            m.m_SubMeshes = m_SubMeshes.Select(s => s).ToList();
            return m;
        }
    }

    public class Renderer : Component
    {
        bool m_RendererEnabled = true;
        internal Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public bool enabled { get => m_RendererEnabled; set => m_RendererEnabled = value; }
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])(value ?? new Material[0]).Clone(); }
        /// <summary>First use makes copies of the shared materials that belong to this renderer alone, as Unity does.</summary>
        public Material material { get { Instance(); return sharedMaterial; } set { m_Instanced = true; sharedMaterial = value; } }
        public Material[] materials { get { Instance(); return sharedMaterials; } set { m_Instanced = true; sharedMaterials = value; } }
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }
        /// <summary>
        /// The block is dropped and the renderer keeps no copy. Unity stores the block's values for
        /// later draws of this renderer.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
        /// <summary>World-space box around the mesh this renderer draws.</summary>
        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                var mesh = mf != null ? mf.sharedMesh : null;
                return WorldBounds(mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero));
            }
        }
        Bounds WorldBounds(Bounds local)
        {
            var m = transform.localToWorldMatrix;
            Vector3 c = local.center, e = local.extents;
            var b = new Bounds(m.MultiplyPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Instanced;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Instanced = false; } }
        /// <summary>First read copies the shared mesh for this filter alone, as Unity does.</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_Instanced) { m_Mesh = m_Mesh != null ? (Mesh)m_Mesh.CloneAsset() : new Mesh(); m_Instanced = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }

    public class Camera : Behaviour
    {
        public static Camera current { get; internal set; }
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.depth).ToArray();
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")).OrderBy(c => c.depth).FirstOrDefault();

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }

        float? m_Aspect;
        public float aspect { get => m_Aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => m_Aspect = value; }
        Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                var r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;

        Matrix4x4? m_Projection, m_WorldToCamera;
        public Matrix4x4 projectionMatrix
        {
            get => m_Projection ?? (orthographic
                ? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
                : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane));
            set => m_Projection = value;
        }
        /// <summary>View matrix: camera space looks down -Z (OpenGL convention), as in Unity.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get => m_WorldToCamera ?? (Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix);
            set => m_WorldToCamera = value;
        }
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        Vector3 WorldToViewportPoint(Vector3 p)
        {
            var v = worldToCameraMatrix.MultiplyPoint(p);
            var c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            float w = Math.Abs(c.w) > 1e-12f ? c.w : 1e-12f;
            return new Vector3(c.x / w * 0.5f + 0.5f, c.y / w * 0.5f + 0.5f, -v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p); var r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        /// <summary>z is the distance in front of the camera along its view axis.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var inv = (projectionMatrix * worldToCameraMatrix).inverse;
            var ndc = new Vector3(p.x * 2f - 1f, p.y * 2f - 1f, 0f);
            var near = inv.MultiplyPoint(new Vector3(ndc.x, ndc.y, -1f));
            var far = inv.MultiplyPoint(new Vector3(ndc.x, ndc.y, 1f));
            var fwd = transform.forward;
            float dn = Vector3.Dot(near - transform.position, fwd), df = Vector3.Dot(far - transform.position, fwd);
            float t = Math.Abs(df - dn) > 1e-12f ? (p.z - dn) / (df - dn) : 0f;
            return near + (far - near) * t;
        }
        Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        Ray ViewportPointToRay(Vector3 p)
        {
            var a = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            var b = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane + 1f));
            return new Ray(a, (b - a).normalized);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));

        /// <summary>Renders nothing (no GPU); the callbacks a render would make are not faked.</summary>
        public void Render() { }
        /// <summary>
        /// The shader and tag are not stored; with Render doing nothing, there is no later draw for
        /// them to change.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; depth = other.depth; cullingMask = other.cullingMask;
            clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; rect = other.rect; targetTexture = other.targetTexture;
            m_Aspect = other.m_Aspect; m_Projection = other.m_Projection; m_WorldToCamera = other.m_WorldToCamera;
            // Only settings and pose are copied; the camera's GameObject layer is left as it is.
            // Unity's CopyFrom also sets this camera's layer to match the other camera's.
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    /// <summary>Layer masks. The project's layer table (its settings asset) is not here: besides Unity's built-in layers,
    /// each user layer name gets the next free slot from 8 up the first time it is asked for, so numbers and masks agree
    /// within a run; -1 once all 32 are taken.</summary>
    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];
        static LayerMask() { s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI"; }

        int m_Mask;
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Names)
            {
                int i = Array.IndexOf(s_Names, layerName);
                if (i >= 0) return i;
                i = Array.FindIndex(s_Names, 8, n => n == null);
                if (i >= 0) s_Names[i] = layerName;
                return i;
            }
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; } = 0f;
        public static float fogEndDistance { get; set; } = 300f;
    }

    /// <summary>Immediate drawing. Only what needs no shader happens: clearing and plain copies between CPU-side textures.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            RenderTexture.active = dest;
            if (dest != null && source != null && source != dest) dest.CopyScaledFrom(source);
        }
        /// <summary>With a material the output is what its shader computes; no shader runs here, so the target is left as it was.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest, mat, -1);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { if (mat == null) Blit(source, dest); else RenderTexture.active = dest; }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera) { }
    }

    public static class GL
    {
        /// <summary>Clears the active render target's colour (depth is not kept here).</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) => Clear(clearDepth, clearColor, backgroundColor, 1f);
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
        {
            var rt = RenderTexture.active;
            if (clearColor && rt != null) { var p = rt.Pixels; for (int i = 0; i < p.Length; i++) p[i] = backgroundColor; }
        }
    }

    public class Gradient { }

    public struct CharacterInfo
    {
        public Rect uv;
        public bool flipped;
    }

    /// <summary>A font asset. No glyph rasteriser is here: a requested character gets a plain box in the font texture,
    /// half the size wide and the size tall, placed left to right in rows; its texels are not drawn. When the texture is
    /// full it is rebuilt with the characters of that request alone, the others dropped, and textureRebuilt is raised.</summary>
    public class Font : Object
    {
        readonly Dictionary<(char, int, FontStyle), CharacterInfo> m_Chars = new Dictionary<(char, int, FontStyle), CharacterInfo>();
        int m_X, m_Y, m_RowHeight;
        public Material material { get; set; }
        public static event Action<Font> textureRebuilt;
        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
            if (Place(characters, size, style)) return;
            m_Chars.Clear();
            m_X = m_Y = m_RowHeight = 0;
            Place(characters, size, style);
            textureRebuilt?.Invoke(this);
        }
        bool Place(string characters, int size, FontStyle style)
        {
            var texture = material.mainTexture;
            foreach (var ch in characters)
            {
                if (m_Chars.ContainsKey((ch, size, style))) continue;
                int w = size / 2, h = size;
                if (m_X + w > texture.width) { m_X = 0; m_Y += m_RowHeight; m_RowHeight = 0; }
                if (m_Y + h > texture.height) return false;
                m_Chars[(ch, size, style)] = new CharacterInfo { uv = new Rect((float)m_X / texture.width, (float)m_Y / texture.height, (float)w / texture.width, (float)h / texture.height) };
                m_X += w;
                m_RowHeight = Math.Max(m_RowHeight, h);
            }
            return true;
        }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style) => m_Chars.TryGetValue((ch, size, style), out info);
    }
}
