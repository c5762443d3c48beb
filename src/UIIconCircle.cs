/*
 * Round variant of the item icon: it shows an item's name, icon, count and quality background,
 * with the icon placed under a Mask child. Set stores the item and count and applies them through
 * property setters that only act once initialized. Start calls Init and then applies whatever was
 * stored. Clicks come from a Button on the BG child and go only to OnClick, with no default info
 * window. The name is hidden by disabling its Text component rather than deactivating its object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIIconCircle : ToBehaviour
{
    private Text name;
    private Text count;
    private Image border;
    private Image icon;
    private Image bg;
    /// <summary>
    /// Read only when Quality is set, so a change takes effect on the next Quality assignment.
    /// </summary>
    public bool ShowBorder = false;

    public System.Action OnClick;
    public System.Action OnPress;
    private IItem m_item;

    void Start()
    {
        // Runs Init every time, then applies whatever Set stored earlier, since the setters
        // ignored it while the widget was uninitialized.
        Init();
        m_set();
    }

    private void m_onClick()
    {
        Debug.Log("m_onClick");

        // With no OnClick assigned, a click does nothing beyond logging.
        if (OnClick != null)
        {
            OnClick();
            return;
        }
    }

    protected override bool OnInit()
    {
        name = transform.GetChild<Text>("Name");
        count = transform.GetChild<Text>("Count/Num");
        border = transform.GetChild<Image>("Border");
        icon = transform.GetChild<Image>("Mask/Icon");
        bg = transform.GetChild<Image>("BG");

        // Initial state: name hidden, icon disabled, and the count box showing zero.
        Icon = null;
        Name = null;
        Count = 0;

        // Only a Button on the BG child is bound; without one, clicks are not handled.
        Button buttonEvent = transform.GetChild<Button>("BG");
        if (buttonEvent != null)
        {
            buttonEvent.onClick.AddListener(m_onClick);
        }

        for (int i = 0; i < QualityBGName.Length; i++)
        {
            Sprite s = ResourceMgr.Load<Sprite>(QualityBGName[i]);
            QualityBGImage[i] = s;
        }

        return true;
    }

    private string[] QualityBGName = {
        "Package/Images/UIBase/windowsBase:iconCBg_color1",
        "Package/Images/UIBase/windowsBase:iconCBg_color1",
        "Package/Images/UIBase/windowsBase:iconCBg_color2",
        "Package/Images/UIBase/windowsBase:iconCBg_color3",
        "Package/Images/UIBase/windowsBase:iconCBg_color4",
        "Package/Images/UIBase/windowsBase:iconCBg_color5",
        "Package/Images/UIBase/windowsBase:iconCBg_color6",
    };
    private Sprite[] QualityBGImage = new Sprite[7];

    /// <summary>
    /// Starts at 0, so m_set applies nothing until Set supplies a nonzero count.
    /// </summary>
    private XNumber m_count = 0;

    private void m_set()
    {
        // A null item or a count of exactly 0 leaves the current display as it is, with no
        // blanking. Set(item) passes -1, so it still applies the item and hides the count.
        if (!Inited || m_item == null || m_count == 0)
            return;

        Name = m_item.Name;
        Icon = m_item.Icon;
        Quality = m_item.Quality;
        Count = m_count;
    }

    public void Set(IItem item, XNumber count)
    {
        m_item = item;
        m_count = count;
        m_set();
    }

    public void Set(IItem item)
    {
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
                // Empty text disables only the Text component and keeps its object active, so
                // ShowName can turn the old text back on.
                if (string.IsNullOrEmpty(value))
                {
                    name.enabled = false;
                }
                else
                {
                    name.text = value;
                    name.enabled = true;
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


    public int Quality
    {
        set
        {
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
                    // An out-of-range quality keeps the existing background sprite after the name
                    // and border have been colored.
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

    public bool ShowName
    {
        set
        {
            if (name != null)
            {
                name.enabled = value;
            }
        }
    }
    /// <summary>
    /// Toggles the Count container directly, regardless of the count value last set.
    /// </summary>
    public bool ShowCount
    {
        set
        {
            if (count != null)
            {
                count.transform.parent.gameObject.SetActive(value);
            }
        }
    }
}
