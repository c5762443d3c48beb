/*
 * Item icon widget that shows an item's name, icon sprite, count and quality styling on child UI
 * elements found by path. Set stores the item and count and pushes them through the Name, Icon,
 * Quality and Count setters. Those setters do nothing until initialization has run, which is why
 * Start applies the stored values right after Init. Quality drives the name color, the border
 * color and the choice among seven background sprites preloaded in OnInit. A click runs OnClick
 * when one is assigned; otherwise it opens an info window for the item.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIIcon : ToBehaviour
{
    private Text name;
    private Text count;
    private Image border;
    private Image icon;
    private Image bg;
    public Button ButtonPanel;
    private bool m_showBorder = false;
    /// <summary>
    /// Changing this toggles the border object at once; a later Quality set reads the flag again to
    /// decide the border's color and visibility.
    /// </summary>
    public bool ShowBorder
    {
        get { return m_showBorder; }
        set
        {
            m_showBorder = value;
            if(border != null)
            {
                border.gameObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Only consulted when OnClick is null; false suppresses the default info window.
    /// </summary>
    public bool ShowItemInfo = true;
    public System.Action OnClick;
    public System.Action OnPress;
    private IItem m_item;

    void Start()
    {
        // If something already initialized the widget before Start, the stored item is not
        // re-applied here.
        if (!Inited)
        {
            Init();
            m_set();
        }
    }

    private void m_onClick()
    {
        Debug.Log("m_onClick");

        // An assigned OnClick replaces the default behavior entirely. Otherwise an EquipInfo item
        // opens UIEquipInfo and any other item opens UIDefItemInfo, each given the item.
        if(OnClick != null)
        {
            OnClick();
            return;
        }
        else if (ShowItemInfo && m_item != null)
        {
            if (m_item is EquipInfo)
                WindowsRoot.Open<UIEquipInfo>(m_item);
            else
                WindowsRoot.Open<UIDefItemInfo>(m_item);
        }
    }

    protected override bool OnInit()
    {
        name = transform.GetChild<Text>("Name");
        count = transform.GetChild<Text>("Count/Num");
        border = transform.GetChild<Image>("Border");
        icon = transform.GetChild<Image>("Icon");
        bg = transform.GetChild<Image>("BG");

        // For a background taller than 64 units, the icon becomes a square 5 units smaller than
        // the background's height; a 100-high background gives a 95 by 95 icon. Shorter
        // backgrounds keep the icon's own size.
        if (bg != null)
        {
            if (bg.rectTransform.rect.height > 64)
            {
                float f = bg.rectTransform.rect.height - 5;
                if (icon != null)
                    icon.rectTransform.sizeDelta = new Vector2(f, f);
            }
        }

        // Resets the display: null hides the name and disables the icon, while a count of 0 still
        // shows the count box with zero.
        Icon = null;
        Name = null;
        Count = 0;

        // Uses a Button assigned in the inspector first, then one on this object, then the first
        // one among the children. With none found, clicks are not handled.
        if (ButtonPanel == null)
        {
            ButtonPanel = transform.GetComponent<Button>();
        }

        if (ButtonPanel == null)
        {
            ButtonPanel = transform.GetComponentInChildren<Button>();
        }

        if (ButtonPanel != null)
        {
            ButtonPanel.onClick.AddListener(m_onClick);
        }

        // Entries 0 and 1 share one sprite path, so each array index matches its quality value.
        for(int i=0;i<QualityBGName.Length;i++)
        {
            Sprite s = ResourceMgr.Load<Sprite>(QualityBGName[i]);
            QualityBGImage[i] = s;
        }

        return true;
    }

    private string[] QualityBGName = {
        "Package/Images/UIBase/windowsBase:iconBg_color1",
        "Package/Images/UIBase/windowsBase:iconBg_color1",
        "Package/Images/UIBase/windowsBase:iconBg_color2",
        "Package/Images/UIBase/windowsBase:iconBg_color3",
        "Package/Images/UIBase/windowsBase:iconBg_color4",
        "Package/Images/UIBase/windowsBase:iconBg_color5",
        "Package/Images/UIBase/windowsBase:iconBg_color6",
    };
    private Sprite[] QualityBGImage = new Sprite[7];

    /// <summary>
    /// -1 means no count: the Count setter hides the count box for any negative value.
    /// </summary>
    private XNumber m_count = -1;

    private void m_set()
    {
        if (!Inited)
            return;

        // A null item blanks the name and icon and applies quality 0.
        if (m_item == null)
        {
            Name = string.Empty;
            Icon = string.Empty;
            Quality = 0;
        }
        else
        {
            Name = m_item.Name;
            Icon = m_item.Icon;
            Quality = m_item.Quality;
        }
        Count = m_count;
    }
    public void Set(IItem item, XNumber count)
    {
        m_item = item;
        m_count = count;
        m_set();
    }

    /// <summary>
    /// m_set runs before m_count is updated, so it shows the previous count; SetCount then replaces
    /// that text with "count/need".
    /// </summary>
    public void Set(IItem item, XNumber count, XNumber need)
    {
        m_item = item;
        m_set();

        m_count = count;
        SetCount(count, need);
    }

    public void Set(IItem item)
    {
        // Passing -1 hides the count box.
        Set(item, -1);
    }

    public IItem Item
    {
        get { return m_item; }
    }

    public string Name
    {
        set
        {
            if (Inited && name != null)
            {
                if (string.IsNullOrEmpty(value))
                {
                    name.gameObject.SetActive(false);
                }
                else
                {
                    name.text = value;
                    name.gameObject.SetActive(true);
                }
            }
        }
    }

    public XNumber Count
    {
        set
        {
            if (Inited && count != null)
            {
                // Negative values deactivate the parent of the Num text, which hides the whole
                // Count container.
                if (value < 0)
                {
                    count.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    count.text = ShowNumber.ToString(value, true);
                    count.transform.parent.gameObject.SetActive(true);
                }
            }
        }
    }

    public void SetCount(XNumber cur, XNumber max)
    {
        if (Inited && count != null)
        {
            // Always shows the box, with each number formatted by ShowNumber and the two joined by
            // a slash.
            count.text = string.Format("{0}/{1}", ShowNumber.ToString(cur, true), ShowNumber.ToString(max, true));
            count.transform.parent.gameObject.SetActive(true);
        }
    }

    public void SetCountText(string text)
    {
        if (Inited && count != null)
        {
            if (string.IsNullOrEmpty(text))
            {
                count.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                count.text = text;
                count.transform.parent.gameObject.SetActive(true);
            }
        }
    }

    public string Icon
    {
        set
        {
            if (Inited && icon != null)
            {
                if (string.IsNullOrEmpty(value))
                {
                    icon.enabled = false;
                }
                else
                {
                    // A path that loads no sprite disables the icon rather than leaving the
                    // previous sprite showing.
                    Sprite s = ResourceMgr.Load<Sprite>(value);
                    if (s == null)
                    {
                        icon.enabled = false;
                    }
                    else
                    {
                        icon.sprite = s;
                        icon.enabled = true;
                    }
                }
            }
        }
    }

    public Color BorderColor
    {
        set
        {
            // Has no effect while ShowBorder is false.
            if (ShowBorder && border != null)
            {
                border.color = value;
            }
        }
    }

    public int Quality
    {
        set
        {
            // Needs the icon child to be present even though this setter only styles the name,
            // border and background.
            if (Inited && icon != null)
            {
                Color c = GoodsQualityColor.ToColor(value);
                if (name != null)
                {
                    name.color = c;
                }

                if (border != null)
                {
                    if (ShowBorder)
                    {
                        border.color = c;
                        border.gameObject.SetActive(true);
                    }
                    else
                    {
                        border.gameObject.SetActive(false);
                    }
                }

                if (bg != null)
                {
                    // An out-of-range quality still colors the name and border with the fallback
                    // color, but leaves the background sprite unchanged.
                    if (value < 0 || value >= QualityBGImage.Length)
                        return;
                    Sprite bgName = QualityBGImage[value];
                    if (bgName != null)
                    {
                        bg.sprite = bgName;
                    }
                }
            }
        }
    }

    public Color CountColor
    {
        set
        {
            if (Inited)
            {
                count.color = value;
            }
        }
    }

    public Color IconColor
    {
        set
        {
            if (icon != null)
            {
                icon.color = value;
            }
        }
    }

    public Color NameColor
    {
        set
        {
            if (name != null)
            {
                name.color = value;
            }
        }
    }
}
