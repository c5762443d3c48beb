using UnityEngine;

/// <summary>
/// The XScrollView's own handle on an entry: the view moves it in the list, lends it a UI from
/// its pool while it is in sight and takes the UI back when it scrolls out.
/// </summary>
public class XScrollItemAgent : XScrollItem
{
    bool m_static;

    public XScrollItemAgent(object data, RectTransform temp)
    {
        Data = data;
        TempUI = temp;
    }

    public void SetIndex(int index)
    {
        Index = index;
    }

    public void SetUI(RectTransform ui)
    {
        UI = ui;
    }

    public void SetVisable(bool visable)
    {
        Visbale = visable;
    }

    /// <summary>
    /// A static entry is one of the view's own children: it is shown and hidden, never pooled.
    /// </summary>
    public void SetStatic(bool isStatic)
    {
        m_static = isStatic;
    }
}
