/*
 * Presents newly obtained immortals. With 10 or fewer infos, it shows each one as a card that
 * spins in, reveals the matching fixed icon slot, and advances on a card click or three seconds
 * after the spin ends. The close button appears after the last card. With more than 10 infos, it
 * shows only the first card and lists the infos grouped by ID, with counts, in a scroll view.
 * m_showCardIndex is the cursor shared by opening, card display, advancing, icon filling and
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIGetImmortal : Window {

    RectTransform m_iconsPanel;
    RectTransform m_cardPanel;
    Button m_close;

    UIIcon[] m_icons;
    XScrollView m_scrollView;
    ImmortalInfo[] m_infos;


    int m_showCardIndex;
    float m_autoCloseCardTime;
    float m_showCardAniTime;
    float m_showCardAniTimeLength = 0.5f;
    bool m_showCradAni;
    Button m_btnCloseCard;

    static string box_imm_change = "sys_imm_box_imm_change";
    static bool s_initedWord = false;

    /// <summary>
    /// Replaces the key held in the static box_imm_change with its localized text once. The static
    /// flag stops later windows from looking up the translated string as if it were a key.
    /// </summary>
    private void m_initWord()
    {
        if (s_initedWord)
        {
            return;
        }
        s_initedWord = true;

        box_imm_change = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(box_imm_change);
    }

    /// <summary>
    /// Init always succeeds, and missing children just leave fields null. However, m_close and
    /// m_cardPanel are used later without null checks, so the Icons/Close and Card nodes must
    /// exist.
    /// </summary>
    protected override bool OnInit()
    {
        m_initWord();
        base.OnInit();
        m_iconsPanel = UnityEx.GetChild<RectTransform>(transform,"Icons");
        if (m_iconsPanel != null)
        {
            // Includes inactive children, so the hidden fixed slots are found.
            m_icons = m_iconsPanel.GetComponentsInChildren<UIIcon>(true);
            if(m_icons != null)
            {
                for(int i = 0;i < m_icons.Length; ++i)
                {
                    m_icons[i].Init();
                }
            }
        }
        m_scrollView = UnityEx.GetChild<XScrollView>(transform, "Icons/XScrollView");
        if(m_scrollView != null)
        {
            m_scrollView.OnShow = m_showScrollItem;
        }
        m_cardPanel = UnityEx.GetChild<RectTransform>(transform, "Card");
        m_close = UnityEx.GetChild<Button>(transform, "Icons/Close");
        if(m_close != null)
        {
            m_close.onClick.AddListener(Close);
        }
        // The card panel itself acts as the button that advances to the next card.
        m_btnCloseCard = UnityEx.GetChild<Button>(transform, "Card");
        if(m_btnCloseCard != null)
        {
            m_btnCloseCard.onClick.AddListener(m_closeCard);
        }
        return true;
    }

    protected override bool OnOpen(object[] param)
    {
        // Anything other than an ImmortalInfo array (or one ImmortalInfo) closes the window at once.
        m_infos = param as ImmortalInfo[];
        if (m_infos == null && GetParamAt(param) is ImmortalInfo)
            m_infos = new ImmortalInfo[] { (ImmortalInfo)GetParamAt(param) };
        if(m_infos == null)
        {
            Close();
            return false;
        }
        // All fixed slots are hidden first, and each card then reveals one.
        if(m_icons != null)
        {
            for(int i = 0;i < m_icons.Length; ++i)
            {
                m_icons[i].gameObject.SetActive(false);
            }
        }

        // The card sequence can fill at most as many infos as there are fixed icon slots.
        if(m_infos.Length > 10)
        {
            if (m_scrollView != null)
            {
                m_scrollView.gameObject.SetActive(true);

                // Shows only the first card, without an icon callback. Moving the cursor to Length
                // afterwards makes the next card click hide the card and reveal the close button,
                // and it keeps Update from auto-advancing.
                m_showCardIndex = 0;
                m_showCard(null);
                m_showCardIndex = m_infos.Length;

                m_scrollView.Clear();
                // Groups by ID in first-seen order with a linear scan. For example, IDs 5, 7, 5
                // become 5 with count 2 and 7 with count 1. scrollItem is a struct, so the changed
                // copy must be written back into the list.
                List<scrollItem> infoList = new List<scrollItem>();
                for (int i = 0; i < m_infos.Length; ++i)
                {
                    ImmortalInfo info = m_infos[i];
                    bool add = true;
                    for(int j = 0;j < infoList.Count; ++j)
                    {
                        scrollItem sitem = infoList[j];
                        if(sitem.id == info.ID)
                        {
                            sitem.count++;
                            infoList[j] = sitem;
                            add = false;
                            break;
                        }
                    }
                    if (add)
                    {
                        scrollItem sitem = new scrollItem();
                        sitem.id = info.ID;
                        sitem.count = 1;
                        sitem.type = info.Type;
                        // Display fields come from the first info with that ID, and later
                        // duplicates only raise the count.
                        sitem.item = new ItemBase()
                        {
                            Icon = info.Icon,
                            Name = info.Name,
                            Quality = info.Color,
                            Desc = info.Desc
                        };
                        infoList.Add(sitem);
                    }
                }

                for(int i = 0;i < infoList.Count; ++i)
                {
                    m_scrollView.Add(infoList[i]);
                }
            }
        }
        else
        {
            if(m_scrollView != null)
            {
                m_scrollView.gameObject.SetActive(false);
            }
            // Starts the sequence at the first info. The close button stays hidden until
            // m_closeCard passes the last card.
            m_showCardIndex = 0;
            m_close.gameObject.SetActive(false);
            m_showCard(m_addIcon);
        }

        return true;
    }

    /// <summary>
    /// Fills the fixed slot at the cursor from the current info, and sets the race-type badge from
    /// RaceTypeConfig when the slot has a Type child. It does nothing if the cursor is past the
    /// slots or the infos, or if the info is null.
    /// </summary>
    void m_addIcon()
    {
        if (m_icons == null || m_icons.Length <= m_showCardIndex)
        {
            return;
        }
        if(m_infos == null || m_infos.Length <= m_showCardIndex)
        {
            return;
        }
        ImmortalInfo info = m_infos[m_showCardIndex];
        if (info == null)
        {
            return;
        }
        UIIcon ic = m_icons[m_showCardIndex];
        ItemBase ib = new ItemBase();
        ib.Icon = info.Icon;
        ib.Name = info.Name;
        ib.Quality = info.Color;
        ib.Desc = info.Desc;
        Image tip = UnityEx.GetChild<Image>(ic.transform, "Type");
        if (tip != null)
        {
            RaceTypeConfig rc = Configs<RaceTypeConfigs, RaceTypeConfig>.Instance.Get(info.Type);
            if(rc != null)
            {
                Sprite sp = ResourceMgr.Load<Sprite>(rc.Icon);
                tip.sprite = sp;
            }
        }
        ic.Set(ib);
        ic.gameObject.SetActive(true);
    }

    /// <summary>
    /// Uses the same badge lookup as m_addIcon. A count of 1 passes -1 to Count, while larger
    /// counts are passed as they are.
    /// </summary>
    void m_showScrollItem(XScrollItem item)
    {
        scrollItem si = (scrollItem)item.Data;
        RectTransform ui = item.UI;
        if (ui == null)
        {
            return;
        }
        UIIcon icon = ui.GetComponent<UIIcon>();
        if (icon == null)
        {
            return;
        }
        // Init runs each time a row is shown, not once per row.
        icon.Init();
        Image tip = UnityEx.GetChild<Image>(ui, "Type");
        if (tip != null)
        {
            RaceTypeConfig rc = Configs<RaceTypeConfigs, RaceTypeConfig>.Instance.Get(si.type);
            if(rc != null)
            {
                Sprite sp = ResourceMgr.Load<Sprite>(rc.Icon);
                tip.sprite = sp;
            }
        }
        icon.Set(si.item);
        if(si.count > 1)
        {
            icon.Count = si.count;
        }
        else
        {
            icon.Count = -1;
        }
        icon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills the card from the info at the cursor and restarts the spin-in, disabling the card
    /// button and clearing the auto-advance until Update finishes. cb runs right after setup, so
    /// the matching icon appears with its card. The method stops before showing anything if the
    /// cursor is out of range or the info is null.
    /// </summary>
    void m_showCard(System.Action cb)
    {
        if(m_infos == null || m_infos.Length <= m_showCardIndex)
        {
            return;
        }
        ImmortalInfo info = m_infos[m_showCardIndex];
        if (info == null)
        {
            return;
        }
        if(m_btnCloseCard != null)
        {
            m_btnCloseCard.enabled = false;
        }
        m_autoCloseCardTime = 0;
        m_showCardAniTime = m_showCardAniTimeLength;
        SetMode(info);
        SetTypeIcon(info.Type);
        SetName(info.Name, info.Color);
        SetDesc(info.Desc);
        // The localized format receives ChangeImmortalCount and ComposeGoodsCount as its two
        // arguments.
        if (info.SameCount == 0)
        {
            SetTips(string.Empty);
        }
        else
        {
            SetTips(string.Format(box_imm_change, info.ChangeImmortalCount, info.ComposeGoodsCount));
        }
        m_showCradAni = true;
        m_cardPanel.gameObject.SetActive(true);
        if(cb != null)
        {
            cb();
        }
    }
    /// <summary>
    /// Called by a card click or by Update's timer. For example, with 3 infos, the cursor advances
    /// from index 0 and 1, and at index 2 the card hides and the close button shows.
    /// </summary>
    void m_closeCard()
    {
        if(m_infos != null && m_showCardIndex < m_infos.Length - 1)
        {
            m_showCardIndex++;
            m_showCard(m_addIcon);
        }
        else
        {
            if (m_cardPanel != null)
            {
                m_cardPanel.gameObject.SetActive(false);
            }
            if (m_close != null)
            {
                m_close.gameObject.SetActive(true);
            }
        }
    }

    void Update()
    {
        if (m_showCradAni && m_cardPanel != null)
        {
            // rate falls from 1 to 0 over 0.5 s, and scale is 1 - rate². At rate 0.5 the card is
            // at 0.75 scale, with 180° of its Y turn left.
            float rate = m_showCardAniTime / m_showCardAniTimeLength;
            // The frame that reaches 0 re-enables the card button and starts a 3 second
            // auto-advance. Because the clamp comes after, the same frame snaps the card to full
            // scale and zero rotation.
            if (rate <= 0)
            {
                if (m_btnCloseCard != null)
                {
                    m_btnCloseCard.enabled = true;
                }
                m_autoCloseCardTime = 3;
                m_showCradAni = false;
            }
            rate = Mathf.Clamp01(rate);
            
            Vector3 s = new Vector3(1 - rate * rate, 1 - rate * rate, 1);
            float angle = 360 * rate;
            Vector3 r = new Vector3(0, angle, 0);
            m_cardPanel.localScale = s;
            m_cardPanel.localEulerAngles = r;

            m_showCardAniTime -= Time.deltaTime;
        }
        // On the last card the timer just runs out, and the panel waits for a click.
        if(m_autoCloseCardTime > 0)
        {
            m_autoCloseCardTime -= Time.deltaTime;
            if(m_autoCloseCardTime <= 0 && m_infos != null && m_showCardIndex < m_infos.Length - 1)
            {
                m_closeCard();
            }
        }
    }

    /// <summary>
    /// Grouped scroll entry: one per distinct ID, with the number of times that ID appeared.
    /// </summary>
    struct scrollItem
    {
        public long id;
        public int count;
        public ItemBase item;
        public int type;
    }

    /// <summary>
    /// Passes Card/Image to the info's RoleModeView.AddToUI and tints the returned image black when
    /// locked, white otherwise. Nothing is added when Mode is null.
    /// </summary>
    public void SetMode(ImmortalInfo info)
    {
        RectTransform nodeTransform = UnityEx.GetChild<RectTransform>(transform, "Card/Image");
        if (nodeTransform == null)
        {
            return;
        }
        RoleModeView mode = info.Mode;
        if (mode != null)
        {
            Image img = mode.AddToUI(nodeTransform);
            if (info.IsLock)
            {
                img.color = Color.black;
            }
            else
            {
                img.color = Color.white;
            }
        }
    }

    /// <summary>
    /// The type number, as text, selects the Card/Icon button's state.
    /// </summary>
    public void SetTypeIcon(int type)
    {
        UIButton btn = UnityEx.GetChild<UIButton>(transform, "Card/Icon");
        if(btn == null)
        {
            return;
        }
        btn.CurState = type.ToString();
    }

    /// <summary>
    /// q selects the GoodsQualityColor used for the name and the WenLi tint. As text, it also
    /// selects the FG button's state.
    /// </summary>
    public void SetName(string name, int q)
    {
        Text text = UnityEx.GetChild<Text>(transform, "Card/Name");
        Color c = GoodsQualityColor.ToColor(q);
        if (text != null)
        {
            text.text = name;
            text.color = c;
        }
        UIButton btn = UnityEx.GetChild<UIButton>(transform, "Card/FG");
        if(btn != null)
        {
            btn.CurState = q.ToString();
        }
        Image img = UnityEx.GetChild<Image>(transform, "Card/WenLi");
        if (img != null)
        {
            img.color = c;
        }
    }

    public void SetDesc(string desc)
    {
        Text text = UnityEx.GetChild<Text>(transform, "Card/Desc");
        if (text != null)
        {
            text.text = desc;
        }
    }

    public void SetTips(string tips)
    {
        Text text = UnityEx.GetChild<Text>(transform, "Card/Tips");
        if (text != null)
        {
            text.text = tips;
        }
    }
}
