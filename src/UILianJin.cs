/*
 * Drives the alchemy window around LianJinCore. OnOpen lists the formulas and keeps or picks the
 * chosen one. OnRefresh draws level, target, materials and rates for the formula being brewed, or
 * else the chosen one, and Brew starts a brew. While a brew runs, Update redraws the countdown
 * every frame and calls m_collect, which shows the outcome once LianJinCore reports one. Opening
 * collects first, so a brew that ended while the window was closed is reported on open.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 炼金 window (UIHome's alchemy button): the alchemy level and exp, the learned formulas, and
/// for the chosen one what it makes, its materials (have/need), its success rate, time and exp.
/// Brew puts the materials in; when the time is over the brew succeeds or fails by the rate.
/// </summary>
public class UILianJin : Window
{
    static string sys_ljin_title_level = "sys_ljin_title_level";
    static string sys_ljin_label_formula_level = "sys_ljin_label_formula_level";
    static string sys_ljin_label_info = "sys_ljin_label_info";
    static string sys_ljin_label_left = "sys_ljin_label_left";
    static string sys_ljin_tip_brewing = "sys_ljin_tip_brewing";
    static string sys_ljin_tip_no_material = "sys_ljin_tip_no_material";
    static string sys_ljin_tip_ok = "sys_ljin_tip_ok";
    static string sys_ljin_tip_fail = "sys_ljin_tip_fail";

    /// <summary>
    /// Static flag so the keys are swapped for translated text only once per run.
    /// </summary>
    private static bool s_initedWord = false;
    private void m_initWord()
    {
        if (s_initedWord) return;
        s_initedWord = true;
        var lang = Configs<LanguageConfigs, LanguageConfig>.Instance;
        sys_ljin_title_level = lang.Text(sys_ljin_title_level);
        sys_ljin_label_formula_level = lang.Text(sys_ljin_label_formula_level);
        sys_ljin_label_info = lang.Text(sys_ljin_label_info);
        sys_ljin_label_left = lang.Text(sys_ljin_label_left);
        sys_ljin_tip_brewing = lang.Text(sys_ljin_tip_brewing);
        sys_ljin_tip_no_material = lang.Text(sys_ljin_tip_no_material);
        sys_ljin_tip_ok = lang.Text(sys_ljin_tip_ok);
        sys_ljin_tip_fail = lang.Text(sys_ljin_tip_fail);
    }

    Text m_title;
    XScrollView m_formulaList;
    UIIcon m_target;
    /// <summary>
    /// Five material icons; a formula with fewer sources hides the rest, and sources past five are
    /// not shown.
    /// </summary>
    UIIcon[] m_res = new UIIcon[5];
    Text m_info;
    Text m_left;
    Slider m_progress;
    /// <summary>
    /// Kept across closes, so reopening shows the formula picked last time.
    /// </summary>
    LianJinFormula m_curFormula;

    protected override bool OnInit()
    {
        m_initWord();
        m_title = UnityEx.GetChild<Text>(transform, "Root/Title");
        m_formulaList = UnityEx.GetChild<XScrollView>(transform, "Root/List");
        if (m_formulaList != null)
        {
            m_formulaList.OnShow = m_showFormulaItem;
            m_formulaList.OnRefresh = m_showFormulaItem;
            m_formulaList.Init();
        }
        m_target = UnityEx.GetChild<UIIcon>(transform, "Root/Info/Target");
        if (m_target != null) m_target.Init();
        for (int i = 0; i < m_res.Length; i++)
        {
            m_res[i] = UnityEx.GetChild<UIIcon>(transform, "Root/Info/Res/" + i);
            if (m_res[i] != null) m_res[i].Init();
        }
        m_info = UnityEx.GetChild<Text>(transform, "Root/Info/Desc");
        m_left = UnityEx.GetChild<Text>(transform, "Root/Info/Left");
        m_progress = UnityEx.GetChild<Slider>(transform, "Root/Info/Progress");

        Button brew = UnityEx.GetChild<Button>(transform, "Root/Info/Brew");
        if (brew != null)
            brew.onClick.AddListener(m_brew);
        Button close = UnityEx.GetChild<Button>(transform, "Root/Close");
        if (close != null)
            close.onClick.AddListener(Close);
        return true;
    }

    protected override void OnBack()
    {
        Close();
    }

    protected override bool OnOpen(object[] param)
    {
        LianJinFormula[] formulas = LianJinCore.Instance.Formulas;
        // The first formula is chosen only when nothing was picked before and the list isn't
        // empty.
        if (m_curFormula == null && formulas.Length > 0)
            m_curFormula = formulas[0];
        if (m_formulaList != null)
        {
            m_formulaList.Clear();
            for (int i = 0; i < formulas.Length; i++)
                m_formulaList.Add(formulas[i]);
        }
        m_collect();
        OnRefresh();
        return true;
    }

    protected override void OnRefresh()
    {
        LianJinCore core = LianJinCore.Instance;
        if (m_title != null)
            m_title.text = string.Format(sys_ljin_title_level, core.Level, core.Exp, core.MaxExp);
        // While a brew runs the panel shows the brewing formula, not the one clicked in the list.
        LianJinFormula f = core.Brewing != null ? core.Brewing : m_curFormula;
        if (m_target != null)
            m_target.Set(f == null ? null : GoodsManager.Instance.Get(f.Target.id), f == null ? 0 : f.Target.count);
        Warehouse wh = Player.Current.Warehouse;
        for (int i = 0; i < m_res.Length; i++)
        {
            if (m_res[i] == null)
                continue;
            // A slot shows only when the formula has a source at that index; e.g. three sources
            // leave slots 3 and 4 hidden.
            bool has = f != null && f.Source != null && i < f.Source.Length;
            m_res[i].gameObject.SetActive(has);
            if (has)
                m_res[i].Set(GoodsManager.Instance.Get(f.Source[i].id), wh.Count(f.Source[i].id), f.Source[i].count);
        }
        if (m_info != null)
            m_info.text = f == null ? string.Empty : string.Format(sys_ljin_label_info, core.SuccessRate(f) / 100f, f.Time / 1000, f.Exp);
        m_showLeft();
    }

    void m_showFormulaItem(XScrollItem xitem)
    {
        LianJinFormula f = xitem.Data as LianJinFormula;
        RectTransform t = xitem.UI;
        if (f == null || t == null)
            return;
        UIIcon icon = t.GetComponent<UIIcon>();
        if (icon != null)
        {
            icon.Init();
            icon.Set(GoodsManager.Instance.Get(f.Target.id));
            icon.OnClick = () =>
            {
                // Picking a formula only changes the view; it does not start a brew.
                m_curFormula = f;
                OnRefresh();
            };
        }
        Text level = t.GetChild<Text>("Level");
        if (level != null)
        {
            level.text = string.Format(sys_ljin_label_formula_level, f.Level);
            // Red marks a formula above the current alchemy level, which Brew answers with code 2.
            level.color = f.Level > LianJinCore.Instance.Level ? Color.red : Color.white;
        }
    }

    void m_brew()
    {
        if (m_curFormula == null)
            return;
        int ret = LianJinCore.Instance.Brew(m_curFormula);
        // 1 means a brew is already running, 2 that the formula's level is too high (shown with
        // the formula-level text), 3 missing materials.
        if (ret == 1)
            UIFlyTips.ShowTips(sys_ljin_tip_brewing, Color.red);
        else if (ret == 2)
            UIFlyTips.ShowTips(string.Format(sys_ljin_label_formula_level, m_curFormula.Level), Color.red);
        else if (ret == 3)
            UIFlyTips.ShowTips(sys_ljin_tip_no_material, Color.red);
        OnRefresh();
    }

    /// <summary>
    /// Ends a brew whose time is over and tells how it went.
    /// </summary>
    void m_collect()
    {
        // The brewing formula is read before Collect so the tip can name its target and exp.
        LianJinFormula f = LianJinCore.Instance.Brewing;
        int ret = LianJinCore.Instance.Collect();
        // A negative result means there is nothing to report yet, and nothing is redrawn.
        if (ret < 0)
            return;
        if (ret == 1)
            UIFlyTips.ShowTips(string.Format(sys_ljin_tip_ok, GoodsManager.Instance.Get(f.Target.id).Name, f.Exp), Color.green);
        else
            UIFlyTips.ShowTips(sys_ljin_tip_fail, Color.red);
        OnRefresh();
    }

    void m_showLeft()
    {
        LianJinCore core = LianJinCore.Instance;
        long left = core.Brewing == null ? 0 : core.BrewEndTS - DateTimeManager.Now;
        if (m_left != null)
            m_left.text = core.Brewing == null ? string.Empty : string.Format(sys_ljin_label_left, (left + 999) / 1000);
        if (m_progress != null)
            m_progress.value = core.Brewing == null ? 0 : 1f - (float)left / core.Brewing.Time;
    }

    void Update()
    {
        // Nothing runs per frame while no brew is going on.
        if (LianJinCore.Instance.Brewing == null)
            return;
        m_showLeft();
        // Called every frame, so the result tip shows on the first frame Collect reports one.
        m_collect();
    }
}
