/*
 * Lets the player pick an equipment item from a filtered, sorted list, shows its current and
 * next-level attributes and the refine-item cost, and sends single or to-max refine requests to
 * EquipManager. OnInit wires every control once, and OnShow resets the panel to the "select"
 * state. Picking a row calls m_setEquip, which drives m_updateEquipInfo and then m_updateCost. A
 * successful refine sets a swing count and swing time; Update spins the hammer each frame, and the
 * forge effect's end callback uses up the count, blocking new requests until it reaches zero.
 * EquipTypeName separately maps equipment types to localized names.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// 锻造，强化界面
/// </summary>
public class UIDuanZao_RefinePanel : UIDuanZao_PanelBase
{
    #region 锻造界面控件
    /// <summary>
    /// 目标装备展示
    /// </summary>
    private UIIcon m_target;
    /// <summary>
    /// 锤子
    /// </summary>
    private Image m_ChuiZi;
    /// <summary>
    /// 装备选择列表界面
    /// </summary>
    private RectTransform m_panelEquipList;
    /// <summary>
    /// 单次强化按钮
    /// </summary>
    private Button m_btnRefineOnece;
    /// <summary>
    /// 直接强化至上限
    /// </summary>
    private Button m_btnRefineToMax;
    /// <summary>
    /// 锤子动画时间
    /// </summary>
    private float m_chuiZiAniTime = 0.1f;
    /// <summary>
    /// 动画执行次数
    /// </summary>
    private int m_aniPlayCount = 1;
    /// <summary>
    /// 默认旋转角度
    /// </summary>
    private float m_defChuiZiAngle;

    /// <summary>
    /// 锻造动画
    /// </summary>
    private XYZAnimation m_duanZaoAni;
    /// <summary>
    /// 属性信息
    /// </summary>
    private XScrollView m_attrInfos;
    #endregion

    /// <summary>
    /// 消耗物品
    /// </summary>
    private UIIcon m_costIcon;
    /// <summary>
    /// 当前最高强化等级
    /// </summary>
    private Text m_maxLevel;

    /// <summary>
    /// 词条已初始化
    /// </summary>
    private static bool s_initedWord = false;
    /// <summary>
    /// These statics start out holding language keys, and m_initWord overwrites them in place with
    /// localized text; being static, every panel instance shares the translated values.
    /// </summary>
    private static string sys_dzao_label_refine_select = "sys_dzao_label_refine_select";
    private static string sys_dzao_label_refine_equiped = "sys_dzao_label_refine_equiped";
    private static string sys_dzao_label_refine_max = "sys_dzao_label_refine_max";
    private static string sys_dzao_label_refine_level = "sys_dzao_label_refine_level";
    private static string sys_dzao_label_equip_level = "sys_dzao_label_equip_level";
    private static string sys_dzao_label_equip_max = "sys_dzao_label_equip_max";
    private static string ui_eqp_info_make_rate = "ui_eqp_info_make_rate";
    /// <summary>
    /// 播放锤子动画
    /// </summary>
    private bool m_bPlayChuiZiAni = false;

    /// <summary>
    /// Selection list whose rows are drawn by m_showEquipItem; m_showEquipType holds one on/off
    /// filter flag per equipment type slot 0..6.
    /// </summary>
    private XScrollView m_equipList;
    /// <summary>
    /// 装备类型过滤显示
    /// </summary>
    private bool[] m_showEquipType = new bool[7];
    /// <summary>
    /// Shown by m_showEquip only when the filtered list ends up empty.
    /// </summary>
    private Text m_nonFormulaTips;
    private UIButton[] m_btnEquipType = new UIButton[7];
    /// <summary>
    /// 当前选择的装备
    /// </summary>
    private EquipInfo m_curEquip;

    /// <summary>
    /// 初始化词条
    /// </summary>
    private void m_initWord()
    {
        // Guard needed because the keys are replaced by their translations; a second pass would
        // look up already-translated text as if it were a key.
        if (s_initedWord == true)
        {
            return;
        }
        s_initedWord = true;
        sys_dzao_label_refine_select = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_label_refine_select);
        sys_dzao_label_refine_equiped = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_label_refine_equiped);
        sys_dzao_label_refine_max = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_label_refine_max);
        sys_dzao_label_refine_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_label_refine_level);
        sys_dzao_label_equip_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_label_equip_level);
        sys_dzao_label_equip_max = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_label_equip_max);
        ui_eqp_info_make_rate = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_eqp_info_make_rate);
    }

    protected override bool OnInit()
    {
        // Labels must be localized before any row or target label is drawn with them.
        m_initWord();
        m_target = transform.GetChild<UIIcon>("Target");
        if (m_target != null)
        {
            m_target.Init();
            // Clicking the target slot opens the equipment picker.
            m_target.OnClick = m_showEquipList;
        }
        m_costIcon = transform.GetChild<UIIcon>("Cost");
        if (m_costIcon != null)
        {
            m_costIcon.Init();
        }
        m_attrInfos = transform.GetChild<XScrollView>("AttrInfo/AttrList");
        if (m_attrInfos != null)
        {
            m_attrInfos.OnShow = m_showEquipAttr;
        }

        m_panelEquipList = transform.GetChild<RectTransform>("EquipList");
        Button btn = transform.GetChild<Button>("EquipList/Close");
        if (btn != null)
        { 
            btn.onClick.AddListener(m_closeEquipList);
        }
        m_ChuiZi = transform.GetChild<Image>("ChuiZi");
        if (m_ChuiZi != null)
        {
            // Stores the hammer's resting rotation, which Update spins away from up to 360 and the
            // end callbacks snap back to.
            m_defChuiZiAngle = m_ChuiZi.rectTransform.localEulerAngles.z;
        }

        // The forge effect is parented under AniRoot with a local z offset of -20.
        m_duanZaoAni = XYZAnimationManager.Get("Package/Prefabs/DuanZao");
        if (m_duanZaoAni != null)
        {
            Transform ani = transform.GetChild<Transform>("AniRoot");
            m_duanZaoAni.transform.SetParent(ani);
            m_duanZaoAni.transform.localPosition = new Vector3(0,0,-20.0f);
            // Runs each time the forge effect finishes: resets the hammer, uses up one swing, and
            // clears the play flag at zero, which stops Update's spin and lets the refine buttons
            // respond again.
            m_duanZaoAni.OnEndCallback = () =>
            {
                m_ChuiZi.rectTransform.localEulerAngles = new Vector3(0, 0, m_defChuiZiAngle);
                m_aniPlayCount--;
                if ( m_aniPlayCount <= 0)
                {
                    m_bPlayChuiZiAni = false;
                }
            };
        }

        m_initEquipList();
        m_btnRefineOnece = transform.GetChild<Button>("BtnRefine");
        if (m_btnRefineOnece != null)
        {
            m_btnRefineOnece.onClick.AddListener(() =>
           {
               // Clicks are ignored while swings remain, so a new request cannot start before the
               // current swing count runs out.
               if ( m_bPlayChuiZiAni == true)
               {
                   return;
               }
               if (m_curEquip != null)
               {
                   // Only after the server-side refine reports back is the view refreshed and one
                   // swing queued at 0.1 s per swing.
                   EquipManager.Instance.RefineOnece(m_curEquip.ID, (leveladd) =>
                   {
                       m_updateEquipInfo();
                       m_aniPlayCount = 1;
                       m_chuiZiAniTime = 0.1f;
                       m_bPlayChuiZiAni = true;
                   });
               }
           });
        }
        m_btnRefineToMax = transform.GetChild<Button>("BtnRefineMax");
        if (m_btnRefineToMax != null)
        {
            m_btnRefineToMax.onClick.AddListener(() =>
            {
                if (m_bPlayChuiZiAni == true)
                {
                    return;
                }
                if (m_curEquip != null)
                {
                    EquipManager.Instance.RefineToMax(m_curEquip.ID, (leveladd) =>
                    {
                        m_updateEquipInfo();
                        // leveladd is used as the swing count, capped at 5, so gaining 12 levels
                        // plays 5 swings; each swing is also twice as fast at 0.05 s. A gain of 0
                        // still plays one swing, because the count is only checked after a swing
                        // ends.
                        m_aniPlayCount = (int)leveladd;
                        if (m_aniPlayCount > 5)
                        {
                            m_aniPlayCount = 5;
                        }
                        m_chuiZiAniTime = 0.05f;
                        m_bPlayChuiZiAni = true;
                    });
                }
            });
        }
        m_maxLevel = transform.GetChild<Text>("MaxLevel");
        return true;
    }

    /// <summary>
    /// Draws one picker row: Desc shows the equipped label only for worn items, and Level shows the
    /// max label in red or the formatted make rate in white.
    /// </summary>
    void m_showEquipItem(XScrollItem xitem)
    {
        EquipInfo equip = xitem.Data as EquipInfo;
        RectTransform t = xitem.UI;
        if (t == null || equip == null)
        {
            return;
        }
        UIIcon icon = t.GetChild<UIIcon>("Icon");
        icon.Set(equip);
        Text desc = t.GetChild<Text>("Desc");
        if (desc != null)
        {
            string str = string.Empty;
            if (equip.IsEquiped == true)
            {
                str = sys_dzao_label_refine_equiped;
            }
            desc.text = str;
        }
        Text level = t.GetChild<Text>("Level");
        if( level != null)
        {
            string str = string.Empty;
            if (equip.Level >= equip.MaxLevel)
            {
                str = sys_dzao_label_refine_max;
                level.color = Color.red;
            }
            else
            {
                level.color = Color.white;
                // The localized make-rate text is a format string whose {0} receives
                // equip.MakeRate.
                str = string.Format(ui_eqp_info_make_rate, equip.MakeRate);
            }
            level.text = str;
        }
        Button btn = t.GetComponent<Button>();
        if (btn != null)
        {
            // Existing listeners are removed first so that redrawing the same row does not stack
            // handlers from earlier items on one click.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                // Items already at max level cannot be chosen; a red tip appears and the list
                // stays open.
                if (equip.Level >= equip.MaxLevel)
                {
                    UIFlyTips.ShowTips(sys_dzao_label_refine_max, Color.red);
                    return;
                }
                m_setEquip(equip);
                m_closeEquipList();
            });
        }
    }

    /// <summary>
    /// Opening the picker always rebuilds the list with the current type filters.
    /// </summary>
    void m_showEquipList()
    {
        if (m_panelEquipList != null)
        {
            m_panelEquipList.gameObject.SetActive(true);
        }
        m_showEquip();
    }
    void m_closeEquipList()
    {
        if (m_panelEquipList != null)
        {
            m_panelEquipList.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (m_bPlayChuiZiAni == true && m_ChuiZi != null)
        {
            // Degrees per second needed to cover the span from the rest angle to 360 within
            // m_chuiZiAniTime, scaled to this frame. Example: rest 300, time 0.1 gives 600 per
            // second, about 10 degrees per frame at 60 fps, so a swing takes about 6 frames.
            float speed = (360.0f - m_defChuiZiAngle) / (m_chuiZiAniTime) * Time.deltaTime;
            Vector3 angle = m_ChuiZi.rectTransform.localEulerAngles;
            angle.z += speed;
            // On reaching 360 the angle is clamped and a swing counts as done: with the forge
            // effect present it is played and its end callback handles the count; without it the
            // count is used up right here.
            if (angle.z >= 360.0f)
            {
                angle.z = 360.0f;
                if (m_duanZaoAni != null)
                {
                    m_duanZaoAni.Play();
                }
                else
                { 
                    m_aniPlayCount--;
                    if (m_aniPlayCount <= 0)
                    {
                        m_bPlayChuiZiAni = false;
                        m_ChuiZi.rectTransform.localEulerAngles = new Vector3(0, 0, m_defChuiZiAngle);
                    }
                }
            }
            m_ChuiZi.rectTransform.localEulerAngles = angle;
        }
    }

    /// <summary>
    /// 初始化装备选择列表界面
    /// </summary>
    void m_initEquipList()
    {
        if (m_panelEquipList == null)
        {
            return;
        }
        m_equipList = m_panelEquipList.GetChild<XScrollView>("EquipList");
        m_nonFormulaTips = m_panelEquipList.GetChild<Text>("NonList");
        if (m_equipList != null)
        {
            m_equipList.OnShow = m_showEquipItem;
        }
        // Binds the seven toggles named E1..E7 to filter slots 0..6; missing buttons are skipped,
        // leaving their slot false.
        for (int i = 0; i < 7; i++)
        {
            UIButton btn = m_panelEquipList.GetChild<UIButton>("EquipType/E" + (i + 1));
            if (btn == null)
            {
                continue;
            }
            // A per-iteration copy, so each closure flips its own slot rather than the final loop
            // value.
            int index = i;
            btn.ClickAction = (s) =>
            {
                // State "s" means the filter is on; a click flips both the button state and the
                // flag, then rebuilds the list.
                if (s == "s")
                {
                    btn.CurState = "n";
                    m_showEquipType[index] = false;
                }
                else
                {
                    btn.CurState = "s";
                    m_showEquipType[index] = true;
                }
                m_showEquip();
            };
            // Every filter starts on, so all types are listed at first.
            btn.CurState = "s";
            m_showEquipType[index] = true;
        }
    }

    /// <summary>
    /// Resets the panel every time it opens: picker closed, no selection, target showing the select
    /// prompt with quality 1 and count -1, cost count 0, max-level label hidden, and the attribute
    /// table empty.
    /// </summary>
    protected override void OnShow()
    {
        m_closeEquipList();
        m_curEquip = null;
        m_target.Icon = string.Empty;
        m_target.Name = sys_dzao_label_refine_select;
        m_target.Quality = 1;
        m_target.Count = -1;

        // The cost slot always shows the refine item configured in DuanZaoCore, even before an
        // item is chosen.
        IItem costItem = GoodsManager.Instance.Get(DuanZaoCore.Instance.RefineItemID);
        if (m_costIcon != null)
        {
            m_costIcon.Set(costItem);
            m_costIcon.Count = 0;
        }
        if (m_maxLevel != null)
        {
            m_maxLevel.gameObject.SetActive(false);
        }
        m_attrInfos.Clear();
    }

    /// <summary>
    /// 更新花费物品数量
    /// </summary>
    void m_updateCost() 
    {
        if (m_curEquip == null)
            return;

        // Needed vs owned amount of the refine item: for example, cost 5 with 3 owned shows the
        // count in red, while cost 5 with 5 owned shows it in white.
        XNumber cost = m_curEquip.LevelUpCost;
        XNumber curNum = Player.Current.Warehouse.Count(DuanZaoCore.Instance.RefineItemID);
        if (m_costIcon != null)
        {
            m_costIcon.SetCount(curNum, cost);
            if (cost <= curNum)
            {
                m_costIcon.CountColor = Color.white;
            }
            else
            {
                m_costIcon.CountColor = Color.red;
            }
        }
    }
    protected override void OnClose()
    {
    }

    /// <summary>
    /// 显示锻造所选择的装备
    /// </summary>
    void m_showEquip()
    {
        if (m_equipList == null)
        {
            return;
        }
        // The list is only cleared when GetAll returns an array, so a null result leaves the old
        // rows in place.
        EquipInfo[] list = EquipManager.Instance.GetAll();
        List<EquipInfo> canRefine = new List<EquipInfo>();
        if (list != null)
        {
            m_equipList.Clear();
            for (int i = 0; i < list.Length; i++)
            {
                EquipInfo equip = list[i];
                // EquipType values 1..7 map to filter slots 0..6; any type with a value below 1 or
                // above 7 is never listed.
                int type = (int)equip.Type - 1;
                if (type >= 0 && type < 7 && m_showEquipType[type] == true)
                {
                    canRefine.Add(equip);
                }
            }
        }
        // Order: equipped items first, then higher Quality first, then higher MakeRate first.
        canRefine.Sort((info1, info2)=>{
            if (info1.IsEquiped == true && info2.IsEquiped == false)
            {
                return -1;
            }
            if (info1.IsEquiped == false && info2.IsEquiped == true)
            {
                return 1;
            }
            if (info1.Quality == info2.Quality)
            {
                return (info1.MakeRate - info2.MakeRate) > 0.0f ? -1 : 1;
            }
            return info2.Quality - info1.Quality;
        });

        for (int i = 0; i < canRefine.Count; i++)
        {
            EquipInfo equip = canRefine[i];
            m_equipList.Add(equip);
        }
        if (m_equipList.Count == 0)
        {
            m_nonFormulaTips.gameObject.SetActive(true);
        }
        else
        {
            m_nonFormulaTips.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 选择了要强化的装备
    /// </summary>
    /// <param name="equip">装备信息</param>
    void m_setEquip(EquipInfo equip)
    {
        // Choosing an item updates the target slot and rebuilds the attribute table and cost.
        m_curEquip = equip;
        m_target.Set(equip);
        m_updateEquipInfo();
    }

    /// <summary>
    /// 更新装备信息
    /// </summary>
    void m_updateEquipInfo()
    {
        // The table is cleared first, so deselecting leaves it empty; its first row is the level,
        // followed by one row per base attribute.
        m_attrInfos.Clear();
        if (m_curEquip == null)
        {
            return;
        }
        if (m_maxLevel != null)
        {
            // The max-level text is refreshed for the current item, but the label itself stays
            // hidden.
            m_maxLevel.gameObject.SetActive(false);
            m_maxLevel.text = string.Format(sys_dzao_label_equip_max, m_curEquip.MaxLevel);
        }
        EquipAttrInfo[] curAttrs = m_curEquip.BaseAttr;
        // Placeholder of matching length; when below max it is replaced by the preview, which is
        // indexed in step with curAttrs, so the preview needs at least as many entries.
        EquipAttrInfo[] nextAttrs = new EquipAttrInfo[curAttrs.Length];

        // Level row: label, current level, next level; for example, level 3 with a max of 10 gives
        // "3" and "4", while an item at max gets "MAX".
        string[] level = new string[]
        {  sys_dzao_label_equip_level, m_curEquip.Level.ToString(), null };
        if (m_curEquip.Level < m_curEquip.MaxLevel)
        {
            nextAttrs = EquipManager.Instance.GetRefineAttrPreview(m_curEquip.ID);
            level[2] = (m_curEquip.Level + 1).ToString();
        }
        else
        {
            level[2] = "MAX";
        }
        m_attrInfos.Add(level);

        for (int i = 0; i < curAttrs.Length; i++)
        {
            string[] attrs = new string[]
            {
                null, null, null
            };
            EquipAttrInfo curAttr = curAttrs[i];
            BattleAttributeDesc desc = BattleAttributeDesc.GetEffectDesc(curAttr.AttrID);
            attrs[0] = desc.Name;
            attrs[1] = desc.ValueString(curAttr.Value);
            if (m_curEquip.Level < m_curEquip.MaxLevel)
            {
                EquipAttrInfo nextAttr = nextAttrs[i];
                attrs[2] = desc.ValueString(nextAttr.Value);
            }
            else
            {
                attrs[2] = "MAX";
            }
            m_attrInfos.Add(attrs);
        }
        // Cost is refreshed last, after the table, using the same m_curEquip.
        m_updateCost();
    }

    /// <summary>
    /// Draws both the level row and the attribute rows from three strings (name, current, next);
    /// the next value is red when it reads "MAX" and green otherwise.
    /// </summary>
    private void m_showEquipAttr(XScrollItem xitem)
    {
        string[] attrs = xitem.Data as string[];
        if (attrs == null || attrs.Length < 3)
        {
            return;
        }
        if (xitem.UI == null)
        {
            return;
        }
        Transform t = xitem.UI;
        Text name = t.GetChild<Text>("Name");
        Text curValue = t.GetChild<Text>("CurValue");
        Text nextValue = t.GetChild<Text>("NextValue");
        if (name != null)
        {
            name.text = attrs[0];
        }
        if (curValue != null)
        {
            curValue.text = attrs[1];
        }
        if (nextValue != null)
        {
            nextValue.text = attrs[2];
            if(attrs[2] == "MAX")
            {
                nextValue.color = Color.red;
            }
            else
            {
                nextValue.color = Color.green;
            }
        }
    }
}
/// <summary>
/// Maps equipment types to localized names, built once on first use from keys of the form
/// "eqp_tname_" plus the lower-cased enum name; for example, Hand gives the key "eqp_tname_hand".
/// </summary>
public class EquipTypeName
{
    private struct t2n
    {
        public EquipType type;
        public string name;
    }
    private static List<t2n> names = new List<t2n>();
    static bool inited = false;
    private static void m_init()
    {
        if (inited == true)
        {
            return;
        }
        inited = true;
        names.Add(new t2n() { type = EquipType.Wepon, name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(string.Format("eqp_tname_{0}", EquipType.Wepon.ToString().ToLower())) });
        names.Add(new t2n() { type = EquipType.Armer_in_down, name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(string.Format("eqp_tname_{0}", EquipType.Armer_in_down.ToString().ToLower())) });
        names.Add(new t2n() { type = EquipType.Armer_in_up, name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(string.Format("eqp_tname_{0}", EquipType.Armer_in_up.ToString().ToLower())) });
        names.Add(new t2n() { type = EquipType.Armer_out_down, name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(string.Format("eqp_tname_{0}", EquipType.Armer_out_down.ToString().ToLower())) });
        names.Add(new t2n() { type = EquipType.Armer_out_up, name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(string.Format("eqp_tname_{0}", EquipType.Armer_out_up.ToString().ToLower())) });
        names.Add(new t2n() { type = EquipType.Hand, name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(string.Format("eqp_tname_{0}", EquipType.Hand.ToString().ToLower())) });
        names.Add(new t2n() { type = EquipType.Jewelry, name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(string.Format("eqp_tname_{0}", EquipType.Jewelry.ToString().ToLower())) });
        names.Add(new t2n() { type = EquipType.Shoose, name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(string.Format("eqp_tname_{0}", EquipType.Shoose.ToString().ToLower())) });
    }
    /// <summary>
    /// Linear search over the eight built entries; a type that is not in the list returns null.
    /// </summary>
    public static string Name(EquipType t)
    {
        m_init();
        for (int i = 0; i < names.Count; ++i)
        {
            if (names[i].type == t)
            {
                return names[i].name;
            }
        }
        return null;
    }
}
