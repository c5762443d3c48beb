// Stands in for UnityEngine.UI's Graphic, Text, Image and GraphicRegistry: they keep their state, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        internal Color m_Color = Color.white;
        internal bool m_RaycastTarget = true;
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetMaterialDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        internal string m_Text = "";
        internal int m_FontSize = 14;
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        internal Sprite m_Sprite;
        internal float m_FillAmount = 1;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
        // The sprite's own pixel size.
        public override void SetNativeSize()
        {
            if (m_Sprite != null) rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public static class GraphicRegistry
    {
        // Unity drops the graphic from the canvas's raycast list; nothing here raycasts graphics, so there is no list to leave.
        public static void UnregisterGraphicForCanvas(Canvas c, Graphic graphic) { }
    }
}
