using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small info panel with a head picture ("Head"); tapping the head calls OnClickHead. One is
/// open at a time: CloseCurrent closes it (XueYuScene does so on a tap on the world).
/// </summary>
public abstract class UIInfo : Window
{
    static UIInfo s_current;
    Image m_head;

    public Sprite HeadIcon
    {
        get { return m_head != null ? m_head.sprite : null; }
        set { if (m_head != null) m_head.sprite = value; }
    }

    protected override bool OnInit()
    {
        m_head = GetChild<Image>("Head");
        Button btn = GetChild<Button>("Head");
        if (btn != null)
            btn.onClick.AddListener(OnClickHead);
        return base.OnInit();
    }

    protected virtual void OnClickHead() { }

    void OnEnable()
    {
        if (s_current != null && s_current != this)
            s_current.Close();
        s_current = this;
    }

    void OnDisable()
    {
        if (s_current == this)
            s_current = null;
    }

    public static void CloseCurrent()
    {
        if (s_current != null)
            s_current.Close();
    }
}
