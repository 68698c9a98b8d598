// Stand-in for Unity's rendering types (Renderer and its kinds, MeshFilter, Mesh, Material, Shader,
// Texture, Texture2D, Sprite, Camera, TextMesh, Font, Terrain, Gizmos, RenderSettings,
// QualitySettings): data only, nothing is drawn. Materials keep their property values; textures keep
// their pixels; the camera does its projection maths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                Material[] copy = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                copy[0] = value;
                m_Materials = copy;
            }
        }

        /// <summary>A copy of the array: a change to it takes effect only when assigned back.</summary>
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>As in Unity, reading material makes this renderer's own copy of the shared
        /// material first (named "... (Instance)"), so changes touch this object only.</summary>
        public Material material
        {
            get { return m_Materials.Length > 0 ? OwnInstance(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                    OwnInstance(i);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        private Material OwnInstance(int index)
        {
            Material m = m_Materials[index];
            if (m != null && !ReferenceEquals(m.m_Owner, this))
            {
                m = new Material(m);
                m.name = m_Materials[index].name + " (Instance)";
                m.m_Owner = this;
                m_Materials[index] = m;
            }
            return m;
        }

        /// <summary>World-space box around the MeshFilter's mesh; an empty box at the position
        /// when there is no mesh.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                if (mesh == null)
                    return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + new Vector3(
                        (i & 1) == 0 ? -local.extents.x : local.extents.x,
                        (i & 2) == 0 ? -local.extents.y : local.extents.y,
                        (i & 4) == 0 ? -local.extents.z : local.extents.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];

        /// <summary>Copies in and out, as Unity does; setting the vertices recalculates the bounds.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                Bounds b = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
                foreach (Vector3 v in m_Vertices)
                    b.Encapsulate(v);
                bounds = b;
            }
        }

        public Bounds bounds { get; set; }
    }

    public class Shader : Object
    {
    }

    /// <summary>Keeps colors, floats and textures by property name. Material() makes a blank
    /// placeholder (Unity has no such constructor). Object.Instantiate of a material gives a blank
    /// one; new Material(source) copies the properties.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        [NonSerialized] internal Renderer m_Owner;

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }

        public Color GetColor(string name)
        {
            Color value;
            return m_Colors.TryGetValue(name, out value) ? value : default(Color);
        }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(name, out value) ? value : 0f;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            return m_Textures.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>Replaces every property value with the other material's; the shader stays.</summary>
        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (ReferenceEquals(mat, this))
                return;
            m_Colors.Clear();
            m_Floats.Clear();
            m_Textures.Clear();
            foreach (KeyValuePair<string, Color> p in mat.m_Colors)
                m_Colors[p.Key] = p.Value;
            foreach (KeyValuePair<string, float> p in mat.m_Floats)
                m_Floats[p.Key] = p.Value;
            foreach (KeyValuePair<string, Texture> p in mat.m_Textures)
                m_Textures[p.Key] = p.Value;
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    /// <summary>Keeps its pixels (row by row from the bottom left). Texture2D() is a 4x4 blank
    /// placeholder for missing art.</summary>
    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D() : this(4, 4)
        {
        }

        public Texture2D(int width, int height)
        {
            if (width < 0 || height < 0)
                throw new ArgumentException("Texture2D size must not be negative");
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(m_Pixels, (y + row) * m_Width + x, block, row * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        /// <summary>Uploads to the GPU in Unity; the pixels set are already what GetPixels reads here.</summary>
        public void Apply()
        {
        }
    }

    /// <summary>Sprite() is a blank placeholder over a blank texture (Unity has no such constructor).</summary>
    public class Sprite : Object
    {
        public Sprite()
        {
            texture = new Texture2D();
            rect = new Rect(0f, 0f, texture.width, texture.height);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null)
                throw new ArgumentNullException("texture");
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            return sprite;
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>Sprites here are never packed into an atlas, so this is the rect.</summary>
        public Rect textureRect
        {
            get { return rect; }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }

        /// <summary>The ray from the near plane through a screen pixel (Screen size as the viewport).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
            float nx = Screen.width > 0 ? position.x / Screen.width * 2f - 1f : 0f;
            float ny = Screen.height > 0 ? position.y / Screen.height * 2f - 1f : 0f;
            if (orthographic)
            {
                Vector3 local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
                return new Ray(transform.TransformPoint(local), transform.forward);
            }
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
            Vector3 dir = new Vector3(nx * tanHalf * aspect, ny * tanHalf, 1f);
            return new Ray(transform.position + transform.rotation * (dir * nearClipPlane), transform.rotation * dir);
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public class Font : Object
    {
        public Material material { get; set; }
    }

    /// <summary>Legacy 3D text; adding it adds the MeshRenderer that draws it, as in Unity.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Terrain : Behaviour
    {
        public float heightmapPixelError { get; set; } = 5f;
        public float treeDistance { get; set; } = 5000f;
        public float detailObjectDistance { get; set; } = 80f;
        public float basemapDistance { get; set; } = 1000f;
    }

    /// <summary>Gizmos draw only in the editor's scene view; here they keep the colour and draw nothing.</summary>
    public static class Gizmos
    {
        static Gizmos()
        {
            EngineHost.Resetting += () => color = Color.white;
        }

        public static Color color { get; set; } = Color.white;

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class RenderSettings
    {
        static RenderSettings()
        {
            EngineHost.Resetting += () => fogEndDistance = 300f;
        }

        public static float fogEndDistance { get; set; } = 300f;
    }

    public static class QualitySettings
    {
        static QualitySettings()
        {
            EngineHost.Resetting += () =>
            {
                lodBias = 1f;
                masterTextureLimit = 0;
            };
        }

        public static float lodBias { get; set; } = 1f;
        public static int masterTextureLimit { get; set; }
    }
}
