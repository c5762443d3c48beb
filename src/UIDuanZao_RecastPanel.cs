/*
 * Drives the recast tab: the player picks a source piece and fills four material slots through one
 * shared pick list, and the panel previews and then performs the recast through EquipManager.
 * m_sourceEquip, m_costs and m_pickSlot are the shared state. Every pick or slot click writes
 * them, then m_showInfo redraws the icons, preview and ranges from them. The list is refilled by
 * m_candidates on each open, and m_pickSlot tells it which kind of piece to offer. Closing the
 * panel clears the choice; showing it hides the list and redraws.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 重铸 tab: a piece (quality Green..Yellow, make rate at least MinMakeRateCanCast) and four
/// unworn pieces of its quality become one piece a quality higher (EquipManager.Recast). Shows the
/// piece it becomes and the range of make rate and added attributes.
/// </summary>
public class UIDuanZao_RecastPanel : UIDuanZao_PanelBase
{
    /// <summary>
    /// Each field holds a language key until m_initWord swaps in the translated text; the values
    /// are the formats and tips used by m_showInfo and m_recast.
    /// </summary>
    static string sys_dzao_label_recast_info = "sys_dzao_label_recast_info";
    static string sys_dzao_tip_recast_need = "sys_dzao_tip_recast_need";
    static string sys_dzao_tip_recast_ok = "sys_dzao_tip_recast_ok";
    static string sys_dzao_tip_recast_fail = "sys_dzao_tip_recast_fail";

    /// <summary>
    /// Static, so the keys are translated only once per run; without it a second panel would pass
    /// the already translated text to lang.Text as if it were a key.
    /// </summary>
    private static bool s_initedWord = false;
    private void m_initWord()
    {
        if (s_initedWord) return;
        s_initedWord = true;
        var lang = Configs<LanguageConfigs, LanguageConfig>.Instance;
        sys_dzao_label_recast_info = lang.Text(sys_dzao_label_recast_info);
        sys_dzao_tip_recast_need = lang.Text(sys_dzao_tip_recast_need);
        sys_dzao_tip_recast_ok = lang.Text(sys_dzao_tip_recast_ok);
        sys_dzao_tip_recast_fail = lang.Text(sys_dzao_tip_recast_fail);
    }

    UIIcon m_source;
    UIIcon[] m_costIcons = new UIIcon[4];
    UIIcon m_preview;
    Text m_info;
    RectTransform m_panelEquipList;
    XScrollView m_equipList;

    EquipInfo m_sourceEquip;
    /// <summary>
    /// Materials by slot; null marks an empty slot, and m_recast refuses to run while any is null.
    /// </summary>
    EquipInfo[] m_costs = new EquipInfo[4];
    /// <summary>
    /// What the open list picks: -1 the source, 0..3 a material slot.
    /// </summary>
    int m_pickSlot = -1;

    protected override bool OnInit()
    {
        m_initWord();
        m_source = transform.GetChild<UIIcon>("Source");
        if (m_source != null)
        {
            m_source.Init();
            m_source.OnClick = () => m_showEquipList(-1);
        }
        for (int i = 0; i < m_costIcons.Length; i++)
        {
            // Copy of i for the lambda: a for loop shares one variable, so capturing i would make
            // every click see 4 and index past the array.
            int slot = i;
            m_costIcons[i] = transform.GetChild<UIIcon>("Cost/" + i);
            if (m_costIcons[i] == null)
                continue;
            m_costIcons[i].Init();
            // A filled slot is emptied by a click, an empty one opens the list.
            m_costIcons[i].OnClick = () =>
            {
                if (m_costs[slot] != null)
                {
                    m_costs[slot] = null;
                    m_showInfo();
                }
                else if (m_sourceEquip != null)
                {
                    m_showEquipList(slot);
                }
            };
        }
        m_preview = transform.GetChild<UIIcon>("Preview");
        if (m_preview != null) m_preview.Init();
        m_info = transform.GetChild<Text>("Info");

        m_panelEquipList = transform.GetChild<RectTransform>("EquipList");
        m_equipList = transform.GetChild<XScrollView>("EquipList/List");
        if (m_equipList != null)
        {
            m_equipList.OnShow = m_showEquipItem;
            m_equipList.OnRefresh = m_showEquipItem;
            m_equipList.Init();
        }
        Button close = transform.GetChild<Button>("EquipList/Close");
        if (close != null)
            close.onClick.AddListener(m_closeEquipList);

        Button recast = transform.GetChild<Button>("BtnRecast");
        if (recast != null)
            recast.onClick.AddListener(m_recast);
        return true;
    }

    protected override void OnShow()
    {
        // Hides a list left open from the last visit before drawing.
        m_closeEquipList();
        m_showInfo();
    }

    protected override void OnClose()
    {
        m_sourceEquip = null;
        m_costs = new EquipInfo[4];
    }

    void m_showInfo()
    {
        if (m_source != null)
            m_source.Set(m_sourceEquip);
        for (int i = 0; i < m_costIcons.Length; i++)
        {
            if (m_costIcons[i] != null)
                m_costIcons[i].Set(m_costs[i]);
        }
        EquipManager em = EquipManager.Instance;
        if (m_preview != null)
            m_preview.Set(em.GetRecastPreviewEquip(m_sourceEquip));
        if (m_info != null)
        {
            // Cleared first so that with no source the text stays empty instead of keeping the
            // last ranges.
            m_info.text = string.Empty;
            if (m_sourceEquip != null)
            {
                // The ranges are computed from the source and the slots as they are now, empty
                // ones included.
                var c = em.GetRecastAttr(m_sourceEquip, m_costs);
                m_info.text = string.Format(sys_dzao_label_recast_info, c.MakeRateMin, c.MakeRateMax, c.AddAttribureCountMin, c.AddAttribureCountMax);
            }
        }
    }

    /// <summary>
    /// For the source: every piece of a quality that can be recast with make rate enough. For a
    /// material: unworn pieces of the source's quality not chosen yet.
    /// </summary>
    List<EquipInfo> m_candidates()
    {
        EquipManager em = EquipManager.Instance;
        List<EquipInfo> list = new List<EquipInfo>();
        EquipInfo[] all = em.GetAll();
        if (all == null)
            return list;
        foreach (EquipInfo e in all)
        {
            // -1 (the source) filters by quality range and make rate only, so worn pieces are
            // offered as sources too.
            if (m_pickSlot < 0)
            {
                if (e.Quality >= (int)em.MinRecastQuality && e.Quality <= (int)em.MaxRecastQuality && e.MakeRate >= em.MinMakeRateCanCast)
                    list.Add(e);
            }
            else if (e != m_sourceEquip && !e.IsEquiped && e.Quality == m_sourceEquip.Quality && System.Array.IndexOf(m_costs, e) < 0)
            {
                // A material reaches here only when it isn't the source, isn't worn, matches the
                // source's quality and isn't already in another slot, so one piece can't fill two
                // slots.
                list.Add(e);
            }
        }
        return list;
    }

    void m_showEquipList(int slot)
    {
        // Set before m_candidates runs, since it decides which filter applies and where a pick
        // lands.
        m_pickSlot = slot;
        if (m_panelEquipList != null)
            m_panelEquipList.gameObject.SetActive(true);
        if (m_equipList == null)
            return;
        // Cleared and refilled on every open, so pieces chosen since the last open drop out of the
        // list.
        m_equipList.Clear();
        foreach (EquipInfo e in m_candidates())
            m_equipList.Add(e);
    }

    void m_closeEquipList()
    {
        if (m_panelEquipList != null)
            m_panelEquipList.gameObject.SetActive(false);
    }

    /// <summary>
    /// Serves both OnShow and OnRefresh of the list, so OnClick is set again each time and a reused
    /// row always picks the piece it now shows.
    /// </summary>
    void m_showEquipItem(XScrollItem xitem)
    {
        EquipInfo equip = xitem.Data as EquipInfo;
        RectTransform t = xitem.UI;
        if (equip == null || t == null)
            return;
        UIIcon icon = t.GetComponent<UIIcon>();
        if (icon == null)
            return;
        icon.Init();
        icon.Set(equip);
        icon.OnClick = () =>
        {
            if (m_pickSlot < 0)
            {
                // Another source leaves the chosen materials unfit.
                m_sourceEquip = equip;
                m_costs = new EquipInfo[4];
            }
            else
            {
                // m_pickSlot is still the slot that opened the list, and only an empty slot opens
                // it, so nothing is replaced.
                m_costs[m_pickSlot] = equip;
            }
            m_closeEquipList();
            m_showInfo();
        };
    }

    void m_recast()
    {
        // IndexOf finds a null while any slot is empty, e.g. with three materials chosen it
        // returns 3 and the tip asks for more.
        if (m_sourceEquip == null || System.Array.IndexOf(m_costs, null) >= 0)
        {
            UIFlyTips.ShowTips(sys_dzao_tip_recast_need, Color.red);
            return;
        }
        int ret = EquipManager.Instance.Recast(m_sourceEquip.ID, m_costs, (equip) =>
        {
            UIFlyTips.ShowTips(string.Format(sys_dzao_tip_recast_ok, equip.Name), GoodsQualityColor.ToColor(equip.Quality));
            m_sourceEquip = equip;
        });
        if (ret != 0)
            UIFlyTips.ShowTips(sys_dzao_tip_recast_fail, Color.red);
        // Slots are emptied whether Recast returned 0 or not, and m_showInfo then redraws from
        // that state.
        m_costs = new EquipInfo[4];
        m_showInfo();
    }
}
