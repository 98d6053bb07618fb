// Stand-in for the engine's rendering types: they keep their properties (materials, textures,
// cameras, lights, meshes, particles); drawing calls do nothing. Cameras project points for real
// and call the image-effect and render callbacks of their scripts each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Nothing = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height;
            pixels = new Color[Math.Max(0, width * height)];
        }

        /// <summary>A texture from PNG or JPEG bytes: the size is read from the header; pixels are not decoded.</summary>
        internal static Texture2D FromBytes(string name, byte[] data)
        {
            Texture2D t = new Texture2D(2, 2) { name = name };
            t.LoadImage(data);
            return t;
        }

        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) break;
                    int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC2) { h = (data[i + 5] << 8) | data[i + 6]; w = (data[i + 7] << 8) | data[i + 8]; break; }
                    i += 2 + len;
                }
            }
            if (w <= 0 || h <= 0) { width = 8; height = 8; pixels = new Color[64]; return false; }
            width = w; height = h;
            // The pixel buffer is only sized and keeps default colours, unlike Unity, which
            // decodes the image into the texture's pixels.
            pixels = new Color[w * h];
            return true;
        }
        /// <summary>
        /// Coordinates outside the texture are always clamped to the edge in this stub, whatever
        /// wrapMode holds; Unity clamps or repeats them according to the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        /// <summary>
        /// Reads the single texel at the scaled coordinates, clamped, where Unity blends the four
        /// texels around the point and wraps by wrapMode; for example, u = 0.5 on a width of 8
        /// reads column 4 alone.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * width), (int)(v * height)); }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            Color[] c = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) c[j * w + i] = GetPixel(x + i, y + j);
            return c;
        }
        /// <summary>
        /// Always 1 here, even for textures made with a mip chain; in Unity a mipmapped texture
        /// counts every level of its chain.
        /// </summary>
        public int mipmapCount { get { return 1; } }
        /// <summary>The engine reads no pixel past this texture's edge; it logs an error instead.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            // No pixel is copied in this stub, so the texture keeps its old contents; Unity copies
            // the rectangle from the active render target into the texture.
            if (destX + (int)source.width > width || destY + (int)source.height > height) Debug.LogError("Trying to read pixel out of bounds");
        }
        public void SetPixels(Color[] c) { pixels = (Color[])c.Clone(); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public int renderQueue;

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            props = new Dictionary<string, object>(source.props);
        }
        public Material(string contents) { shader = new Shader { name = contents }; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public int passCount { get { return 1; } }

        T Get<T>(string key, T fallback) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
        /// <summary>
        /// Answers from properties set through this class plus three fixed names; in Unity the
        /// answer depends on the properties the material's shader declares.
        /// </summary>
        public bool HasProperty(string property) { return props.ContainsKey(property) || property == "_Color" || property == "_MainTex" || property == "_TintColor"; }
        public Color GetColor(string property) { return Get(property, Color.white); }
        public void SetColor(string property, Color c) { props[property] = c; }
        public float GetFloat(string property) { return Get(property, 0f); }
        public void SetFloat(string property, float f) { props[property] = f; }
        public Vector4 GetVector(string property) { return Get(property, Vector4.zero); }
        public void SetVector(string property, Vector4 v) { props[property] = v; }
        public Texture GetTexture(string property) { return Get<Texture>(property, null); }
        public void SetTexture(string property, Texture t) { props[property] = t; }
        public Vector2 GetTextureOffset(string property) { return Get(property + "_ST_offset", Vector2.zero); }
        public void SetTextureOffset(string property, Vector2 v) { props[property + "_ST_offset"] = v; }
        public Vector2 GetTextureScale(string property) { return Get(property + "_ST_scale", Vector2.one); }
        public void SetTextureScale(string property, Vector2 v) { props[property + "_ST_scale"] = v; }
        public void SetMatrix(string property, Matrix4x4 m) { props[property] = m; }
        public bool SetPass(int pass) { return true; }
        public void CopyPropertiesFromMaterial(Material m) { foreach (KeyValuePair<string, object> kv in m.props) props[kv.Key] = kv.Value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterialsArray = new Material[0];
        [NonSerialized] bool instanced;
        public int lightmapIndex = -1;

        public Material sharedMaterial
        {
            get { return sharedMaterialsArray.Length > 0 ? sharedMaterialsArray[0] : null; }
            set { if (sharedMaterialsArray.Length == 0) sharedMaterialsArray = new Material[1]; sharedMaterialsArray[0] = value; }
        }
        public Material[] sharedMaterials { get { return sharedMaterialsArray; } set { sharedMaterialsArray = value ?? new Material[0]; } }
        /// <summary>The first access gives this renderer its own copies, as the engine does.</summary>
        public Material material { get { return Instanced().Length > 0 ? sharedMaterialsArray[0] : null; } set { sharedMaterial = value; instanced = true; } }
        public Material[] materials { get { return Instanced(); } set { sharedMaterialsArray = value ?? new Material[0]; instanced = true; } }
        Material[] Instanced()
        {
            if (!instanced)
            {
                instanced = true;
                for (int i = 0; i < sharedMaterialsArray.Length; i++)
                    if (sharedMaterialsArray[i] != null) sharedMaterialsArray[i] = new Material(sharedMaterialsArray[i]) { name = sharedMaterialsArray[i].name + " (Instance)" };
            }
            return sharedMaterialsArray;
        }

        /// <summary>World bounds: the mesh's bounds (a unit box when there is none) moved and scaled by the transform.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                Bounds local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return Physics.WorldBounds(transform, local);
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleRenderer : Renderer { }
    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[0];
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        Bounds? explicitBounds;

        public Bounds bounds
        {
            get
            {
                if (explicitBounds.HasValue) return explicitBounds.Value;
                if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Bounds b = new Bounds(vertices[0], Vector3.zero);
                foreach (Vector3 v in vertices) b.Encapsulate(v);
                return b;
            }
            set { explicitBounds = value; }
        }
        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        /// <summary>
        /// mergeSubMeshes is ignored here and all triangles go into one list; Unity, when it is
        /// false, keeps one submesh for each combined instance.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> v = new List<Vector3>();
            List<int> t = new List<int>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh == null) continue;
                int start = v.Count;
                foreach (Vector3 p in c.mesh.vertices) v.Add(useMatrices ? c.transform.MultiplyPoint3x4(p) : p);
                foreach (int i in c.mesh.triangles) t.Add(i + start);
            }
            vertices = v.ToArray();
            triangles = t.ToArray();
            explicitBounds = null;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] bool instanced;
        public Mesh mesh
        {
            get
            {
                if (!instanced && sharedMesh != null) { sharedMesh = Object.Instantiate(sharedMesh); instanced = true; }
                return sharedMesh;
            }
            set { sharedMesh = value; instanced = true; }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth, aspect = 4f / 3f, orthographicSize = 5f;
        public bool orthographic;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = Color.black;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
        public static Camera current { get; internal set; }

        public float pixelWidth { get { return Screen.width * rect.width; } }
        public float pixelHeight { get { return Screen.height * rect.height; } }
        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }
        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }
        public Matrix4x4 projectionMatrix
        {
            get
            {
                float a = pixelWidth / Math.Max(1f, pixelHeight);
                return orthographic ? Matrix4x4.Ortho(-orthographicSize * a, orthographicSize * a, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
                    : Matrix4x4.Perspective(fieldOfView, a, nearClipPlane, farClipPlane);
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(p);
            Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
            float w = clip.w == 0f ? 1e-6f : clip.w;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(pixelRect.x + v.x * pixelWidth, pixelRect.y + v.y * pixelHeight, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Matrix4x4 inv = projectionMatrix.inverse;
            Vector4 near = inv * new Vector4(v.x * 2f - 1f, v.y * 2f - 1f, -1f, 1f);
            Vector3 dir = new Vector3(near.x / near.w, near.y / near.w, near.z / near.w);
            Vector3 camPoint = orthographic ? new Vector3(dir.x, dir.y, -v.z) : dir * (v.z / Math.Max(1e-6f, -dir.z));
            return cameraToWorldMatrix.MultiplyPoint3x4(camPoint);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3((p.x - pixelRect.x) / pixelWidth, (p.y - pixelRect.y) / pixelHeight, p.z); }

        /// <summary>Calls the render callbacks of the scripts on this camera's object (nothing is drawn).</summary>
        public void Render()
        {
            Camera previous = current;
            current = this;
            foreach (string m in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) if (mb.enabled && mb.awoken) Engine.Send(mb, m);
            foreach (MonoBehaviour mb in Engine.Behaviours()) Engine.Send(mb, "OnRenderObject");
            RenderTexture src = new RenderTexture(Screen.width, Screen.height, 24) { name = "source" };
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                if (!mb.enabled || !mb.awoken) continue;
                RenderTexture dst = new RenderTexture(Screen.width, Screen.height, 0) { name = "destination" };
                if (Engine.SendImage(mb, src, dst)) src = dst;
            }
            current = previous;
        }

        internal static void RenderAll()
        {
            List<Camera> cams = new List<Camera>();
            foreach (Object o in FindObjectsOfType(typeof(Camera))) if (((Camera)o).enabled) cams.Add((Camera)o);
            cams.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (Camera c in cams) if (c) c.Render();
        }
        internal static void Reset() { current = null; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Projector : Behaviour { }

    public class GUIElement : Behaviour
    {
        public Rect GetScreenRect(Camera camera) { return GetScreenRect(); }
        /// <summary>Where the element sits on the screen (its position in 0..1 viewport units), sized by its content.</summary>
        public virtual Rect GetScreenRect() { return new Rect(transform.position.x * Screen.width, transform.position.y * Screen.height, 0f, 0f); }
    }

    public class GUIText : GUIElement
    {
        public string text = "";
        public Font font;
        public Material material = new Material((Shader)null);
        public int fontSize;
        public Vector2 pixelOffset;
        public float lineSpacing = 1f;

        /// <summary>An estimate, as GUIStyle.CalcSize makes: 0.6 of the font size a character, 1.2 a line.</summary>
        public override Rect GetScreenRect()
        {
            Rect r = base.GetScreenRect();
            string[] lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Math.Max(longest, l.Length);
            float size = fontSize > 0 ? fontSize : font != null && font.fontSize > 0 ? font.fontSize : 13;
            return new Rect(r.x + pixelOffset.x, r.y + pixelOffset.y, longest * size * 0.6f, lines.Length * size * 1.2f * lineSpacing);
        }
    }

    public struct Particle
    {
        public Vector3 position, velocity;
        public float energy, size;
    }

    public class ParticleEmitter : Component
    {
        public bool enabled = true, emit = true, useWorldSpace = true;
        public float maxSize = 0.1f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
        public Vector3 worldVelocity;
        public Particle[] particles = new Particle[0];

        public int particleCount { get { return particles.Length; } }
        public void Emit(int count)
        {
            Particle[] more = new Particle[count];
            for (int i = 0; i < count; i++)
                more[i] = new Particle { position = transform.position, velocity = worldVelocity, energy = maxEnergy, size = maxSize };
            Emit(more);
        }
        void Emit(Particle[] more)
        {
            Particle[] all = new Particle[particles.Length + more.Length];
            particles.CopyTo(all, 0);
            more.CopyTo(all, particles.Length);
            particles = all;
        }

        [NonSerialized] float toEmit;
        [NonSerialized] internal bool hadParticles;

        /// <summary>Each frame: emits at its rate while emit is on, moves the particles and lets them run out of energy.</summary>
        internal void Tick(float dt)
        {
            if (enabled && emit)
            {
                toEmit += (minEmission + maxEmission) * 0.5f * dt;
                if (toEmit >= 1f) { Emit((int)toEmit); toEmit -= (int)toEmit; }
            }
            List<Particle> alive = new List<Particle>(particles.Length);
            foreach (Particle p in particles)
            {
                Particle q = p;
                q.energy -= dt;
                q.position += q.velocity * dt;
                if (q.energy > 0f) alive.Add(q);
            }
            hadParticles |= particles.Length > 0;
            particles = alive.ToArray();
        }
    }

    public class ParticleAnimator : Component
    {
        /// <summary>Destroys the object once its emitter has stopped and its last particle is gone.</summary>
        internal void Tick()
        {
            ParticleEmitter e = GetComponent<ParticleEmitter>();
            if (autodestruct && e != null && e.hadParticles && !e.emit && e.particles.Length == 0) Destroy(gameObject);
        }

        public bool autodestruct;
    }

    public class SkinnedCloth : Component
    {
        public bool enabled = true;
        public float worldVelocityScale = 0.5f, worldAccelerationScale = 1f;
    }

    public class Terrain : Component
    {
        // A flat terrain: its surface is at its own position's height.
        public float SampleHeight(Vector3 worldPosition) { return 0f; }
    }

    public static class GL
    {
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
        public static void Color(Color c) { }
        public static void TexCoord(Vector3 v) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Does nothing, so dest keeps what it held; Unity draws source into dest through the
        /// material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
