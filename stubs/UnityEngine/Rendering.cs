// Stands in for Unity's renderers, meshes, materials, shaders, textures, sprites, TextMesh and audio: plain holders, nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        internal Material m_Material;
        /// <summary>
        /// Both properties share one field, so editing material changes the shared one too, unlike
        /// Unity, whose material getter hands out a per-renderer copy.
        /// </summary>
        public Material material { get { return m_Material; } set { m_Material = value; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        internal Color m_Color = Color.white;
        public Sprite sprite { get; set; }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class TrailRenderer : Renderer
    {
        internal Color m_StartColor = Color.white;
        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        // Drops the trail's points; there are none to drop where nothing moves on a screen.
        public void Clear() { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        Color32[] m_Colors = new Color32[0];
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        // Unity hands out a copy; the caller assigns the edited array back.
        public Color32[] colors32 { get { return (Color32[])m_Colors.Clone(); } set { m_Colors = (Color32[])value.Clone(); } }
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Every name gives a new Shader here, unlike Unity, which returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { m_Name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public void SetInt(string name, int value) { m_Values[name] = value; }
        public void SetTexture(string name, Texture value) { m_Values[name] = value; }
        public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
    }

    public class Texture : Object
    {
        internal int m_Width = 100, m_Height = 100;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
    }

    public sealed class Sprite : Object
    {
        Sprite() { texture = new Texture2D(100, 100); rect = new Rect(0, 0, 100, 100); pixelsPerUnit = 100; }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public sealed class TextMesh : Component
    {
        internal string m_Text;
        internal Color m_Color = Color.white;
        public string text { get { return m_Text; } set { m_Text = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        internal float m_Volume = 1;
        [System.NonSerialized] bool m_Playing;
        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool isPlaying { get { return m_Playing; } }
        /// <summary>
        /// Playing only records that a clip is set and never ends by itself, unlike Unity, where
        /// isPlaying turns false when the clip finishes.
        /// </summary>
        public void Play() { m_Playing = clip != null; }
        public void Stop() { m_Playing = false; }
    }
}
