using UnityEngine;

/// <summary>
/// A background that takes the size of its sibling "Text" plus Padding when told to Resize.
/// </summary>
public class UIAutoResize : MonoBehaviour
{
    public Vector2 Padding = new Vector2(20, 10);

    public void Resize()
    {
        RectTransform text = transform.parent != null ? transform.parent.GetChild<RectTransform>("Text") : null;
        if (text != null)
            ((RectTransform)transform).sizeDelta = text.sizeDelta + Padding;
    }
}
