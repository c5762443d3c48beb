using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech bubble in UI space. Its corner sits at Position and the bubble opens towards
/// hDirect/vDirect; Alpha fades the whole bubble (every Graphic under it).
/// </summary>
public class UIChatBubble : ToBehaviour
{
    public enum HDirect
    {
        Left,
        Right,
    }

    public enum VDirect
    {
        Up,
        Down,
    }

    public HDirect hDirect = HDirect.Right;
    public VDirect vDirect = VDirect.Up;

    public Vector2 Position
    {
        set
        {
            RectTransform rt = (RectTransform)transform;
            rt.pivot = new Vector2(hDirect == HDirect.Right ? 0f : 1f, vDirect == VDirect.Up ? 0f : 1f);
            rt.anchoredPosition = value;
        }
    }

    public string Text
    {
        set
        {
            UnityEngine.UI.Text t = GetComponentInChildren<UnityEngine.UI.Text>(true);
            if (t != null)
            {
                t.text = value;
            }
        }
    }

    public float Alpha
    {
        set
        {
            Graphic[] gs = GetComponentsInChildren<Graphic>(true);
            for (int i = 0; i < gs.Length; i++)
            {
                Color c = gs[i].color;
                c.a = value;
                gs[i].color = c;
            }
        }
    }
}
