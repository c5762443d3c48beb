/*
 * Drives the weapon upgrade window. OnOpen takes a WeaponInfo from the first parameter. OnRefresh
 * fills the level and max-level labels, replaces the animation under "Ani", lists the growth
 * effects scaled by the current level, and shows the upgrade material with the amount owned.
 * OnRefresh also sets the level-up button's state to "n" or "g" depending on whether the warehouse
 * holds enough material, and the click handler reads that state. After a successful
 * WeaponCore.LevelUp, the callback calls Refresh. m_nowLevel caches the level last drawn so
 * OnRefresh skips redrawing at the same level, and OnClose resets it to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWeaponLevelUpInfo : Window
{
    UIIcon m_icon;
    GridLayoutGroup m_iconsGroup;
    UIButton m_levelup;

    WeaponInfo m_weapon;
    Text m_level;
    Text m_nowCount;
    Text m_maxLevel;

    /// <summary>
    /// These start as language keys, and m_initWord replaces each one with its localized text.
    /// Being static, all instances share the translated values.
    /// </summary>
    static string sys_wp_tips_max = "sys_wp_tips_max";
    static string sys_wp_tips_level = "sys_wp_tips_level";
    static string sys_wp_tips_no_cost = "sys_wp_tips_no_cost";
    static string sys_wp_label_level = "sys_wp_label_level";
    static string sys_wp_label_maxlevel = "sys_wp_label_maxlevel";
    static string sys_wp_label_mat_count = "sys_wp_label_mat_count";
    /// <summary>
    /// Level last drawn by OnRefresh. OnRefresh returns early while the weapon's level still equals
    /// it. OnClose sets it back to zero so the next open draws again.
    /// </summary>
    int m_nowLevel;
    static bool s_initedWord;
    /// <summary>
    /// The flag is set before the lookups, so later instances keep the already translated strings
    /// instead of passing translated text back in as a key.
    /// </summary>
    void m_initWord()
    {
        if (s_initedWord) return;
        s_initedWord = true;
        sys_wp_tips_max = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_wp_tips_max);
        sys_wp_tips_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_wp_tips_level);
        sys_wp_tips_no_cost = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_wp_tips_no_cost);
        sys_wp_label_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_wp_label_level);
        sys_wp_label_maxlevel = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_wp_label_maxlevel);
        sys_wp_label_mat_count = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_wp_label_mat_count);
    }
    protected override bool OnInit()
    {
        m_initWord();
        base.OnInit();
        m_iconsGroup = this.transform.GetChild<GridLayoutGroup>("Icons");
        // The single material icon is cloned from a resource and parented to the "Icons" grid with
        // worldPositionStays false, so the grid lays it out in local space. Its scale is then
        // reset to one.
        m_icon = ResourceMgr.Instantiate<UIIcon>("UIElement/Icon");
        var t = m_icon.transform;
        t.SetParent(m_iconsGroup.transform, false);
        t.SetAsLastSibling();
        t.localScale = Vector3.one;
        m_icon.gameObject.SetActive(true);
        m_level = this.transform.GetChild<Text>("Level");
        m_maxLevel = this.transform.GetChild<Text>("MaxLevel");
        m_nowCount = this.transform.GetChild<Text>("NowCount");

        if (m_icon == null) return false;

        var close = this.transform.GetChild<Button>("Close");
        if (close != null)
        {
            close.onClick.AddListener(Close);
        }

        m_levelup = this.transform.GetChild<UIButton>("LevelUp");
        if (m_levelup != null)
        {
            // The handler receives the button's current state string. "n" is set by OnRefresh only
            // when enough material is owned. Any other state shows the not-enough-material tip.
            m_levelup.ClickAction = (s) =>
            {
                if (s == "n")
                {
                    if (m_weapon != null)
                    {
                        // A weapon already at MaxLevel only shows the max tip and never reaches
                        // WeaponCore.
                        if (m_weapon.Level >= m_weapon.MaxLevel) UIFlyTips.ShowTips(sys_wp_tips_max, Color.red);
                        else
                        {
                            // The upgrade is requested by weapon ID. On success, the callback
                            // shows the green tip and then calls Refresh so the new level and
                            // costs are drawn.
                            WeaponCore.Instance.LevelUp(m_weapon.ID, () => 
                            { 
                                UIFlyTips.ShowTips(sys_wp_tips_level, Color.green);
                                Refresh();
                            });
                        }
                    }
                }
                else UIFlyTips.ShowTips(sys_wp_tips_no_cost, Color.red);
            };
        }
        return true;
    }
    protected override void OnBack()
    {
        Close();
    }
    /// <summary>
    /// Clones the m_icon template into the same grid with the given goods and count. It returns
    /// false for a null reward without adding anything.
    /// </summary>
    protected bool AddIcon(RewardItem reward)
    {
        if (reward == null) return false;
        UIIcon icon = GameObject.Instantiate(m_icon) as UIIcon;
        icon.Set(reward.item, reward.count);
        var t = icon.transform;
        t.SetParent(m_iconsGroup.transform, false);
        t.SetAsLastSibling();
        t.localScale = Vector3.one;
        icon.gameObject.SetActive(true);
        return true;
    }
    protected override bool OnOpen(object[] param)
    {
        // A missing or non-WeaponInfo first parameter closes the window and makes OnOpen return
        // false.
        m_weapon = GetParamAt(param, 0) as WeaponInfo;
        if (m_weapon == null)
        {
            Close();
            return false;
        }
        OnRefresh();
        return true;
    }
    FrameAnimationByPlist m_weaponAni;
    protected override void OnOrder(int o)
    {
        // Keeps the weapon animation one sorting order above the window's own order so it renders
        // on top. This is skipped when the animation was not a FrameAnimationByPlist.
        if (m_weaponAni != null) m_weaponAni.SetSortingOrder(o + 1);
    }
    protected override void OnClose()
    {
        base.OnClose();
        m_nowLevel = 0;
    }
    protected override void OnRefresh()
    {
        if (m_weapon == null) return;
        if (m_nowLevel == m_weapon.Level) return;
        m_nowLevel = m_weapon.Level;
        // The localized template receives the level as its first argument. For level 3, a "{0}"
        // placeholder becomes "3".
        if (m_level != null) m_level.text = string.Format(sys_wp_label_level, m_nowLevel);
        if (m_maxLevel != null) m_maxLevel.text = string.Format(sys_wp_label_maxlevel, m_weapon.MaxLevel);
        var ad = this.transform.Find("Ani");
        if (ad != null)
        {
            // Old animation children are removed first so repeated redraws do not stack copies.
            ad.RemoveChilds();
            var p = ResourceMgr.Load<GameObject>(m_weapon.Ani);
            if (p != null)
            {
                // The layer is set on the loaded prefab before cloning so the instance is created
                // on the container's layer.
                p.layer = ad.gameObject.layer;
                var a = GameObject.Instantiate(p) as GameObject;
                a.transform.parent = ad;
                a.transform.localPosition = Vector3.zero;
                a.transform.localScale = Vector3.one;
                var ani = a.GetComponentInChildren<XYZAnimation>();
                if (ani != null)
                {
                    ani.Play();
                    m_weaponAni = ani as FrameAnimationByPlist;
                }
            }
        }

        var attrs = this.transform.GetChild<XScrollView>("Attr");
        // Each visible row shows the effect name and its value, computed as the per-level Value
        // times m_nowLevel. For example, 5 per level at level 4 is displayed as 20.
        attrs.OnShow = (xitem) =>
        {
            if (xitem.UI == null) return;
            var info = xitem.Data as EffectInfo;
            if (info == null) return;
            var desc = EffectDesc.GetEffectDesc(info.ID);
            var descT = xitem.UI.GetChild<Text>("Desc");
            if (descT != null)
            {
                descT.text = desc.Name;
            }
            var valueT = xitem.UI.GetChild<Text>("Value");
            if (valueT != null)
            {
                valueT.text = desc.ValueString(info.Value * m_nowLevel, true);
            }
        };
        if (attrs != null)
        {
            // The list is rebuilt from EffectsGrow on every redraw, so entries are not duplicated.
            attrs.Clear();
            for (int i = 0; i < m_weapon.EffectsGrow.Length; i++)
            {
                var item = m_weapon.EffectsGrow[i];
                attrs.Add(item);
            }
        }
        m_icon.Init();
        m_icon.Set(m_weapon.GradeGoods, m_weapon.GradeCost);
        XNumber count = Player.Current.Warehouse.Count(m_weapon.GradeGoods.ID);
        // The owned count is compared with GradeCost. For example, owning 8 against a cost of 10
        // colours the count red and puts the button in state "g".
        if (count < m_weapon.GradeCost)
        {
            m_icon.CountColor = Color.red;
            m_levelup.CurState = "g";
        }
        else
        {
            m_icon.CountColor = Color.white;
            m_levelup.CurState = "n";
        }
        if (m_nowCount != null)
        {
            m_nowCount.text = string.Format(sys_wp_label_mat_count, count);
        }
    }
}
