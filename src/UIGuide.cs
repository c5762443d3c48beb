/*
 * Shows a guide overlay that darkens the screen except for one rectangular hot area, plays a tap
 * animation and an optional tip over it, and closes when the user taps inside that area. Setting
 * Rect or Target stores the area and runs layout, which sizes four background panels around it.
 * click acts only while this window is the top window, and after closing it invokes OnTap.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGuide : Window
{
    Text m_tips;
    XYZAnimation m_ani;
    /// <summary>
    /// Defaults to a 200×200 area at the origin until Rect or Target sets it.
    /// </summary>
    Rect m_rect = new Rect(0, 0, 200, 200);

    public System.Action OnTap;

    protected override bool OnInit()
    {
        base.OnInit();
        m_ani = XYZAnimationManager.Get("Package/Prefabs/TapCircle");
        m_ani.transform.parent = transform;
        m_ani.transform.SetAsLastSibling();
        m_ani.SetColor(Color.green);
        m_tips = UnityEx.GetChild<Text>(transform, "HotArea/Tips/text");
        area = UnityEx.GetChild<RectTransform>(transform, "HotArea");
        return true;
    }

    protected override bool OnOpen(object[] param)
    {
        m_ani.SetSortingOrder(m_canvas.sortingOrder);
        m_ani.Play();
        Tips(string.Empty);
        GameApplication.Instance.OnScreenTap += click;
        return true;
    }

    protected override void OnClose()
    {
        base.OnClose();

        GameApplication.Instance.OnScreenTap -= click;
    }

    protected override void OnRefresh()
    {
        base.OnRefresh();

        layout();
    }

    void click(Vector2 spos)
    {
        // Taps are ignored while another window is on top.
        if(WindowsRoot.TopWindow != this)
        {
            return;
        }
        Vector2 pos = MonoSingleton<WindowsRoot>.Instance.ScreenToUIPoint(spos);

        // The tap is shifted into the rect's space. With UISize 1000×800 and the default rect, the
        // UI point (450,350) moves by (400,300) to (50,50), which is inside.
        Vector2 size = UISize;
        pos.x -= size.x * 0.5f - m_rect.width * 0.5f;
        pos.y -= size.y * 0.5f - m_rect.height * 0.5f;
        if (m_rect.Contains(pos))
        {
            Close();
            if(OnTap != null)
            {
                OnTap();
            }
        }
    }

    RectTransform area;

    void layout()
    {
        Vector2 size = UISize;
        RectTransform top = UnityEx.GetChild<RectTransform>(transform, "BG/Top");
        RectTransform down = UnityEx.GetChild<RectTransform>(transform, "BG/Down");
        RectTransform left = UnityEx.GetChild<RectTransform>(transform, "BG/Left");
        RectTransform right = UnityEx.GetChild<RectTransform>(transform, "BG/Right");

        area.anchoredPosition = new Vector2(m_rect.xMin, m_rect.yMin);
        m_ani.transform.position = new Vector3(area.transform.position.x, area.transform.position.y, area.transform.position.z - 1);
        area.sizeDelta = m_rect.size;

        // With UISize 1000×800 and rect (0,0,200,200): lx=-100, rx=100, ly=-100 and ry=100. Down
        // and Top become 300 high and Left and Right 400 wide, framing a 200×200 hole.
        float lx = m_rect.xMin - m_rect.size.x * 0.5f;
        float rx = lx + m_rect.size.x;
        float ly = m_rect.yMin - m_rect.size.y * 0.5f;
        float ry = ly + m_rect.size.y;
        
        Vector2 v;

        v = new Vector2();
        v = down.sizeDelta;
        v.y = size.y * 0.5f + ly;
        down.sizeDelta = v;

        v = top.sizeDelta;
        v.y = size.y * 0.5f - ry;
        top.sizeDelta = v;

        v = m_rect.size;
        v.x = size.x * 0.5f + lx;
        left.sizeDelta = v;
        left.anchoredPosition = new Vector2(0, m_rect.yMin);

        v = m_rect.size;
        v.x = size.x * 0.5f - rx;
        right.sizeDelta = v;
        right.anchoredPosition = new Vector2(0, m_rect.yMin);
    }

    public void Tips(string text)
    {
        // An empty or null text hides the tip's whole parent panel.
        if(string.IsNullOrEmpty(text))
        {
            m_tips.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            m_tips.transform.parent.gameObject.SetActive(true);
            m_tips.text = text;
        }
    }

    public Rect Rect
    {
        set
        {
            m_rect = value;
            layout();
        }
    }

    public Transform Target
    {
        set
        {
            // Targets that are not RectTransforms are ignored and leave the area unchanged.
            if (value is RectTransform)
            {
                RectTransform rect = value as RectTransform;
                Rect rValue = rect.rect;
                Vector2 center = WorldToUIPoint(value.position);
                Rect = new Rect(center.x - UISize.x * 0.5f, center.y - UISize.y * 0.5f, rValue.width, rValue.height);
            }
        }
    }

    public void SetBG(bool show)
    {
        RectTransform bg = UnityEx.GetChild<RectTransform>(transform, "BG");
        bg.gameObject.SetActive(show);
    }
}
