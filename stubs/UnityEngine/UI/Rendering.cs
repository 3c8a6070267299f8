// Stand-in for the engine's drawing holders (Renderer, SpriteRenderer, MeshRenderer, MeshFilter, Mesh, Sprite,
// Texture2D, Material, Shader, SortingLayer, Gizmos): plain data that the scripts set and tests read; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        [NonSerialized] private readonly HashSet<Material> _own = new HashSet<Material>();

        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        public string sortingLayerName
        {
            get => SortingLayer.IDToName(sortingLayerID);
            set => sortingLayerID = SortingLayer.NameToID(value);
        }

        public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = (Material[])value.Clone(); }

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set
            {
                if (_materials.Length == 0) _materials = new Material[1];
                _materials[0] = value;
            }
        }

        public Material material { get => materials.FirstOrDefault(); set => sharedMaterial = value; }

        /// <summary>Reading gives this renderer its own copy of each material it does not own yet, as the engine does.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++)
                {
                    Material m = _materials[i];
                    if (m == null || _own.Contains(m)) continue;
                    _materials[i] = new Material(m) { name = m.name + " (Instance)" };
                    _own.Add(_materials[i]);
                }
                return sharedMaterials;
            }
            set => sharedMaterials = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        private Vector2? _size;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>The sprite's size in world units unless set.</summary>
        public Vector2 size
        {
            get => _size ?? (sprite == null ? Vector2.zero : sprite.rect.size / sprite.pixelsPerUnit);
            set => _size = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// The getter hands out the stored array itself and there is no public setter, whereas
        /// Unity's vertices returns a fresh copy and can be assigned.
        /// </summary>
        public Vector3[] vertices { get; private set; } = new Vector3[0];
        public int[] triangles { get; private set; } = new int[0];
        public Color32[] colors32 { get; private set; } = new Color32[0];
        public Vector2[] uv { get; private set; } = new Vector2[0];

        public void MarkDynamic() { }
        /// <summary>
        /// Does nothing here, while Unity sends the data to the graphics card and, with
        /// markNoLongerReadable true, frees the script-side copy so the arrays can no longer be
        /// read.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) => uv = Checked(uvs, "UVs");
        public void SetColors(List<Color32> inColors) => colors32 = Checked(inColors, "colors");

        public void SetTriangles(List<int> inTriangles, int submesh)
        {
            if (inTriangles.Count % 3 != 0 || inTriangles.Any(i => i < 0 || i >= vertices.Length))
            {
                Debug.LogError("Failed setting triangles: indices out of bounds or count not a multiple of 3");
                return;
            }
            triangles = inTriangles.ToArray();
        }

        private T[] Checked<T>(List<T> values, string what)
        {
            if (values.Count == vertices.Length) return values.ToArray();
            Debug.LogError("Mesh." + what + " is out of bounds: its size must match the vertex count");
            return new T[0];
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { RGBA32 = 4, DXT1 = 10 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// textureFormat and mipChain are ignored here; Unity uses them to pick the pixel format
        /// and whether mipmaps are made.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size from a PNG header; other data leaves the texture as it is and gives false.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG is recognised here, so JPG data gives false, while Unity loads both PNG and
            // JPG.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = BigEndian(data, 16);
            height = BigEndian(data, 20);
            return true;
        }

        private static int BigEndian(byte[] d, int at) => d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3];
    }

    public class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>In pixels from the rect's bottom left corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>pivot is given relative to the rect (0..1).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = "" };
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name yields a shader here, made on first request and reused after; Unity returns
            // null for a shader it cannot find.
            if (!Shaders.TryGetValue(name, out Shader shader)) Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string propertyName, Color value) => _colors[propertyName] = value;
        public Color GetColor(string propertyName) => _colors.TryGetValue(propertyName, out Color c) ? c : default;
    }

    /// <summary>Sorting layers get ids in the order their names are first seen ("Default" is 0); ids stay for the process.</summary>
    public static class SortingLayer
    {
        private static readonly List<string> Names = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            lock (Names)
            {
                if (!Names.Contains(name)) Names.Add(name);
                return Names.IndexOf(name);
            }
        }

        public static string IDToName(int id) => id >= 0 && id < Names.Count ? Names[id] : "<unknown layer>";
    }

    /// <summary>Editor drawing: nothing to draw here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing here; Unity draws in the Scene view when called from OnDrawGizmos.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.Rendering
{
    // Named by a using in SpriteHelper; nothing in it is called.
    internal static class RenderingNamespace { }
}
