/*
 * Runs the forging tab on top of DuanZaoCore, which holds the forging level, the learned formulas
 * and the strikes made so far. OnShow fills the formula list and keeps the chosen formula.
 * m_showFormula draws what the formula makes, its materials and its quality chances. m_strike
 * grades one hammer strike at the swinging mark's value. m_forge checks level, materials and
 * strike count before asking the core to forge. Strikes are cleared when another formula is picked
 * or the tab closes, and after a forge the tab is shown again so the new chances and counts
 * appear.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 锻造 tab: pick a learned formula, strike the hammer as often as the formula counts (each strike
/// graded by where the swinging mark stops), then forge: the materials go, a new piece comes with
/// its rolled quality and attributes.
/// </summary>
public class UIDuanZao_DuanZaoPanel : UIDuanZao_PanelBase
{
    static string sys_dzao_label_formula_level = "sys_dzao_label_formula_level";
    static string sys_dzao_label_rate = "sys_dzao_label_rate";
    static string sys_dzao_label_strikes = "sys_dzao_label_strikes";
    static string sys_dzao_tip_no_material = "sys_dzao_tip_no_material";
    static string sys_dzao_tip_strike_more = "sys_dzao_tip_strike_more";
    static string sys_dzao_tip_strike_done = "sys_dzao_tip_strike_done";
    static string sys_dzao_tip_forged = "sys_dzao_tip_forged";
    static string[] s_strikeNames = { "sys_dzao_strike_1", "sys_dzao_strike_2", "sys_dzao_strike_3", "sys_dzao_strike_4" };

    /// <summary>
    /// This is static so the keys, strike names included, are replaced by their text once for all
    /// instances; running it twice would look up already translated text.
    /// </summary>
    private static bool s_initedWord = false;
    private void m_initWord()
    {
        if (s_initedWord) return;
        s_initedWord = true;
        var lang = Configs<LanguageConfigs, LanguageConfig>.Instance;
        sys_dzao_label_formula_level = lang.Text(sys_dzao_label_formula_level);
        sys_dzao_label_rate = lang.Text(sys_dzao_label_rate);
        sys_dzao_label_strikes = lang.Text(sys_dzao_label_strikes);
        sys_dzao_tip_no_material = lang.Text(sys_dzao_tip_no_material);
        sys_dzao_tip_strike_more = lang.Text(sys_dzao_tip_strike_more);
        sys_dzao_tip_strike_done = lang.Text(sys_dzao_tip_strike_done);
        sys_dzao_tip_forged = lang.Text(sys_dzao_tip_forged);
        for (int i = 0; i < s_strikeNames.Length; i++)
            s_strikeNames[i] = lang.Text(s_strikeNames[i]);
    }

    XScrollView m_formulaList;
    UIIcon m_target;
    /// <summary>
    /// There are five material slots: a formula with fewer sources hides the rest, and one with
    /// more shows only its first five.
    /// </summary>
    UIIcon[] m_sources = new UIIcon[5];
    UIIcon m_result;
    Text m_rate;
    Text m_strikes;
    Slider m_mark;
    EquipFormula m_curFormula;

    protected override bool OnInit()
    {
        m_initWord();
        m_formulaList = transform.GetChild<XScrollView>("FormulaList");
        if (m_formulaList != null)
        {
            m_formulaList.OnShow = m_showFormulaItem;
            m_formulaList.OnRefresh = m_showFormulaItem;
            m_formulaList.Init();
        }
        m_target = transform.GetChild<UIIcon>("Target");
        m_result = transform.GetChild<UIIcon>("Result");
        for (int i = 0; i < m_sources.Length; i++)
        {
            m_sources[i] = transform.GetChild<UIIcon>("Source/" + i);
            if (m_sources[i] != null) m_sources[i].Init();
        }
        if (m_target != null) m_target.Init();
        if (m_result != null) m_result.Init();
        m_rate = transform.GetChild<Text>("Rate");
        m_strikes = transform.GetChild<Text>("Strikes");
        m_mark = transform.GetChild<Slider>("Mark");

        Button strike = transform.GetChild<Button>("BtnStrike");
        if (strike != null)
            strike.onClick.AddListener(m_strike);
        Button forge = transform.GetChild<Button>("BtnDuanZao");
        if (forge != null)
            forge.onClick.AddListener(m_forge);
        return true;
    }

    protected override void OnShow()
    {
        EquipFormula[] formulas = DuanZaoCore.Instance.Formulas;
        // Formulas are made anew when the forging level changes; the choice is kept by id.
        long id = m_curFormula == null ? 0 : m_curFormula.ID;
        // With nothing chosen the id is 0. If no formula has that id, or the old one is gone, the
        // first formula is taken, and with no formulas the choice stays null.
        m_curFormula = System.Array.Find(formulas, (x) => x.ID == id);
        if (m_curFormula == null && formulas.Length > 0)
            m_curFormula = formulas[0];
        if (m_formulaList != null)
        {
            m_formulaList.Clear();
            for (int i = 0; i < formulas.Length; i++)
                m_formulaList.Add(formulas[i]);
        }
        m_showFormula();
    }

    /// <summary>
    /// Leaving the tab drops any strikes made.
    /// </summary>
    protected override void OnClose()
    {
        DuanZaoCore.Instance.ClearStrikes();
    }

    void m_showFormulaItem(XScrollItem xitem)
    {
        EquipFormula f = xitem.Data as EquipFormula;
        RectTransform t = xitem.UI;
        if (f == null || t == null)
            return;
        UIIcon icon = t.GetComponent<UIIcon>();
        if (icon != null)
        {
            icon.Init();
            icon.Set(f.Equip);
            icon.OnClick = () =>
            {
                // Strikes belong to the formula they were made for, so picking a different one
                // clears them, while clicking the chosen one again keeps them.
                if (m_curFormula != f)
                    DuanZaoCore.Instance.ClearStrikes();
                m_curFormula = f;
                m_showFormula();
            };
        }
        Text level = t.GetChild<Text>("Level");
        if (level != null)
        {
            level.text = string.Format(sys_dzao_label_formula_level, f.Level);
            // Red marks a formula above the forging level, which m_forge refuses.
            level.color = f.Level > DuanZaoCore.Instance.Level ? Color.red : Color.white;
        }
    }

    /// <summary>
    /// The chosen formula: what it makes, its materials (have/need), the quality chances and the
    /// strikes made so far.
    /// </summary>
    void m_showFormula()
    {
        EquipFormula f = m_curFormula;
        if (m_target != null)
            m_target.Set(f == null ? null : f.Equip);
        Warehouse wh = Player.Current.Warehouse;
        for (int i = 0; i < m_sources.Length; i++)
        {
            if (m_sources[i] == null)
                continue;
            bool has = f != null && f.Source != null && i < f.Source.Length;
            m_sources[i].gameObject.SetActive(has);
            // Shows what is held against what is needed, for example 3 held of 5 needed for that
            // material.
            if (has)
                m_sources[i].Set(GoodsManager.Instance.Get(f.Source[i].id), wh.Count(f.Source[i].id), f.Source[i].count);
        }
        if (m_rate != null)
        {
            string s = string.Empty;
            if (f != null)
            {
                float[] rates = { f.Color2Rate, f.Color3Rate, f.Color4Rate, f.Color5Rate };
                for (int q = 0; q < rates.Length; q++)
                    s += string.Format(sys_dzao_label_rate, GoodsQualityColor.ColorName((GoodsQuality)(q + 2), true), rates[q]);
            }
            m_rate.text = s;
        }
        m_showStrikes();
    }

    void m_showStrikes()
    {
        if (m_strikes == null)
            return;
        DuanZaoCore core = DuanZaoCore.Instance;
        m_strikes.text = string.Format(sys_dzao_label_strikes, core.StrikeCount, m_curFormula == null ? 0 : m_curFormula.Count,
            core.NormalCount, core.GoodCount, core.GreatCount, core.PerfectCount);
    }

    void m_strike()
    {
        if (m_curFormula == null)
            return;
        // Striking needs the materials on hand, and they are checked again before forging.
        if (!m_curFormula.CheckSource(Player.Current.Warehouse))
        {
            UIFlyTips.ShowTips(sys_dzao_tip_no_material, Color.red);
            return;
        }
        // Strikes stop once the formula's count is reached.
        if (DuanZaoCore.Instance.StrikeCount >= m_curFormula.Count)
        {
            UIFlyTips.ShowTips(sys_dzao_tip_strike_done);
            return;
        }
        // Without a mark slider, a random value in 0..1 is struck instead. The grade returned
        // picks one of the four strike names, grade 1 being the first.
        int grade = DuanZaoCore.Instance.Strike(m_mark == null ? Random.value : m_mark.value);
        UIFlyTips.ShowTips(s_strikeNames[grade - 1]);
        m_showStrikes();
    }

    void m_forge()
    {
        EquipFormula f = m_curFormula;
        if (f == null)
            return;
        // The checks run in this order: level, materials, strikes. The first one that fails shows
        // its tip and stops the forge.
        if (f.Level > DuanZaoCore.Instance.Level)
        {
            UIFlyTips.ShowTips(string.Format(sys_dzao_label_formula_level, f.Level), Color.red);
            return;
        }
        if (!f.CheckSource(Player.Current.Warehouse))
        {
            UIFlyTips.ShowTips(sys_dzao_tip_no_material, Color.red);
            return;
        }
        if (DuanZaoCore.Instance.StrikeCount < f.Count)
        {
            UIFlyTips.ShowTips(sys_dzao_tip_strike_more, Color.red);
            return;
        }
        // A null result leaves the result icon as it was and shows no tip.
        EquipInfo equip = DuanZaoCore.Instance.Forge(f);
        if (equip != null)
        {
            if (m_result != null)
                m_result.Set(equip);
            UIFlyTips.ShowTips(string.Format(sys_dzao_tip_forged, equip.Name), GoodsQualityColor.ToColor(equip.Quality));
        }
        // The forge can raise the forging level, so the window's title level is updated from the
        // core.
        UIDuanZao win = WindowsRoot.GetOpened<UIDuanZao>();
        if (win != null)
            win.TitleLevel = DuanZaoCore.Instance.Level;
        // The level may have changed the formulas' chances.
        OnShow();
    }

    /// <summary>
    /// The mark swings from one end to the other and back every two seconds.
    /// </summary>
    void Update()
    {
        // Time.time modulo 2 runs from 0 to 2, and values above 1 are folded back. So t = 0.25
        // gives 0.25 and t = 1.5 gives 0.5, a sweep up and down every two seconds.
        float t = Time.time % 2f;
        if (m_mark != null)
            m_mark.value = t > 1f ? 2f - t : t;
    }
}
