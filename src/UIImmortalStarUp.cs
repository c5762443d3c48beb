/*
 * Builds a star-up window for one immortal. OnOpen binds the card and the cost goods icon, and
 * OnRefresh redraws star, power, growth cap and cost from the immortal's current values. The OK
 * button asks ImmortalCore to raise the star. A successful star up refreshes from its callback, so
 * the same window shows the new star right away.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 升阶: raises an owned immortal (param 0, from UIImmortalInfomation) by one star for
/// StarUpCostNum of its compose goods. Shows the star, the per-level power now and after the
/// star, and the growth cap now and after (StarGrowFactor more).
/// </summary>
public class UIImmortalStarUp : Window
{
    /// <summary>
    /// Static, so the keys are translated only once per run and shared by later windows.
    /// </summary>
    static bool s_initedWord = false;

    static string ui_imm_star_now = "ui_imm_star_now";
    static string ui_imm_star_grow = "ui_imm_star_grow";
    static string ui_imm_star_tips_max = "ui_imm_star_tips_max";
    static string ui_imm_star_tips_no_cost = "ui_imm_star_tips_no_cost";
    static string ui_imm_star_tips_ok = "ui_imm_star_tips_ok";

    void m_initWord()
    {
        if (s_initedWord) return;
        s_initedWord = true;

        ui_imm_star_now = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_imm_star_now);
        ui_imm_star_grow = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_imm_star_grow);
        ui_imm_star_tips_max = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_imm_star_tips_max);
        ui_imm_star_tips_no_cost = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_imm_star_tips_no_cost);
        ui_imm_star_tips_ok = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_imm_star_tips_ok);
    }

    ImmortalInfo m_info = null;
    ImmortalItem m_item = null;
    UIIcon m_cost = null;
    UIButton m_btnOK = null;

    protected override bool OnInit()
    {
        m_initWord();

        m_item = UnityEx.GetChild<ImmortalItem>(this.transform, "Root/Card");
        if (m_item != null) m_item.Init();

        m_cost = UnityEx.GetChild<UIIcon>(this.transform, "Root/Cost");
        if (m_cost != null) m_cost.Init();

        m_btnOK = UnityEx.GetChild<UIButton>(this.transform, "Root/Buttons/OK");
        if (m_btnOK != null)
        {
            m_btnOK.ClickAction = (s) =>
            {
                if (m_info == null) return;
                // The success callback shows the tip and refreshes; the return code reports only
                // failure, 1 for missing goods and 2 for the highest star.
                int ret = ImmortalCore.Instance.StarUp(m_info.ID, () =>
                {
                    UIFlyTips.ShowTips(string.Format(ui_imm_star_tips_ok, m_info.Name), Color.green);
                    this.Refresh();
                });
                if (ret == 1)
                    UIFlyTips.ShowTips(ui_imm_star_tips_no_cost, Color.red);
                else if (ret == 2)
                    UIFlyTips.ShowTips(ui_imm_star_tips_max, Color.red);
            };
            m_btnOK.CurState = "n";
        }

        Button close = UnityEx.GetChild<Button>(this.transform, "Close");
        if (close != null)
        {
            close.onClick.AddListener(this.Close);
        }
        // Base init runs last, after the children are found and the words translated.
        return base.OnInit();
    }

    protected override void OnBack()
    {
        this.Close();
    }

    protected override bool OnOpen(object[] param)
    {
        m_info = GetParamAt(param, 0) as ImmortalInfo;
        // Locked immortals and wrong parameters stop the window from opening.
        if (m_info == null || m_info.IsLock) return false;

        if (m_item != null) m_item.SetInfo(m_info);
        if (m_cost != null) m_cost.Set(GoodsManager.Instance.Get(m_info.ComposeGoodsID));
        return base.OnOpen(param);
    }

    protected override void OnRefresh()
    {
        if (m_info == null) return;

        if (m_item != null) m_item.Refresh();

        bool canUp = m_info.CanStarUp;
        Text t = UnityEx.GetChild<Text>(this.transform, "Root/Star/Now");
        if (t != null) t.text = string.Format(ui_imm_star_now, m_info.Star, m_info.MaxStarCount);

        EffectDesc ed = EffectDesc.GetEffectDesc(EFFECTIDS.EFFECT_ATTR_All_POWER);
        t = UnityEx.GetChild<Text>(this.transform, "Root/Star/Power");
        if (t != null) t.text = ed.ValueDesc(m_info.LevelPowerIncValue);
        t = UnityEx.GetChild<Text>(this.transform, "Root/Star/NextPower");
        if (t != null)
        {
            // The next power is hidden, not cleared, when no star can be added.
            t.gameObject.SetActive(canUp);
            t.text = ed.ValueString(m_info.NextStarLevelPowerIncValue, true);
            t.color = Color.green;
        }
        t = UnityEx.GetChild<Text>(this.transform, "Root/Star/Grow");
        if (t != null)
        {
            // With no star to add both numbers are equal; cap 100 and factor 20 shows 100 and 120
            // when a star can be added.
            int next = canUp ? m_info.MaxGrowValue + m_info.StarGrowFactor : m_info.MaxGrowValue;
            t.text = string.Format(ui_imm_star_grow, m_info.MaxGrowValue, next);
        }

        if (m_cost != null)
        {
            long has = (long)Player.Current.Warehouse.Count(m_info.ComposeGoodsID);
            long need = m_info.StarUpCostNum;
            m_cost.SetCount((XNumber)has, (XNumber)need);
            // Green when the warehouse holds at least StarUpCostNum; e.g. 3 of 5 shows red.
            m_cost.CountColor = has >= need ? Color.green : Color.red;
            // The cost is hidden when no star can be added.
            m_cost.gameObject.SetActive(canUp);
        }
        // State n when a star can be added, g otherwise.
        if (m_btnOK != null) m_btnOK.CurState = canUp ? "n" : "g";
    }
}
