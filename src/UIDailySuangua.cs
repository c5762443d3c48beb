/*
 * Draws the daily divination tab and forwards its two buttons to DailySuanguaCore, which holds the
 * day's state. A click on the gift or divination button calls the core. It opens UIReward with the
 * rewards when the call returns 0, otherwise it shows a red tip, and then it redraws with Refresh.
 * OnRefresh reads the gift, day count, luck, divinations left and next cost from the core each
 * time. The labels come from the language table and are looked up once for all instances.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 每日卜卦 tab of UIActivity: today's login gift (once a day) and the divinations (one free a day,
/// then paid in gold up to the day's count), each giving a weighted reward and the day's luck.
/// </summary>
public class UIDailySuangua : UIActivityPanelBase
{
    static string sys_sgua_title = "sys_sgua_title";
    static string sys_sgua_label_days = "sys_sgua_label_days";
    static string sys_sgua_label_done = "sys_sgua_label_done";
    static string sys_sgua_label_luck = "sys_sgua_label_luck";
    static string sys_sgua_label_count = "sys_sgua_label_count";
    static string sys_sgua_btn_free = "sys_sgua_btn_free";
    static string sys_sgua_btn_cost = "sys_sgua_btn_cost";
    static string sys_sgua_tip_geted = "sys_sgua_tip_geted";
    static string sys_sgua_tip_no_count = "sys_sgua_tip_no_count";
    static string sys_sgua_tip_no_gold = "sys_sgua_tip_no_gold";

    /// <summary>
    /// This is static so the keys are turned into text only once for every instance; a second pass
    /// would look up the already translated text as a key.
    /// </summary>
    private static bool s_initedWord = false;
    private void m_initWord()
    {
        if (s_initedWord) return;
        s_initedWord = true;
        var lang = Configs<LanguageConfigs, LanguageConfig>.Instance;
        sys_sgua_title = lang.Text(sys_sgua_title);
        sys_sgua_label_days = lang.Text(sys_sgua_label_days);
        sys_sgua_label_done = lang.Text(sys_sgua_label_done);
        sys_sgua_label_luck = lang.Text(sys_sgua_label_luck);
        sys_sgua_label_count = lang.Text(sys_sgua_label_count);
        sys_sgua_btn_free = lang.Text(sys_sgua_btn_free);
        sys_sgua_btn_cost = lang.Text(sys_sgua_btn_cost);
        sys_sgua_tip_geted = lang.Text(sys_sgua_tip_geted);
        sys_sgua_tip_no_count = lang.Text(sys_sgua_tip_no_count);
        sys_sgua_tip_no_gold = lang.Text(sys_sgua_tip_no_gold);
    }

    UIIcon m_gift;
    Text m_giftDesc;
    Text m_luck;
    Text m_count;
    Text m_btnText;

    protected override bool OnInit()
    {
        m_initWord();
        m_gift = UnityEx.GetChild<UIIcon>(transform, "Gift");
        if (m_gift != null) m_gift.Init();
        m_giftDesc = UnityEx.GetChild<Text>(transform, "GiftDesc");
        m_luck = UnityEx.GetChild<Text>(transform, "Luck");
        m_count = UnityEx.GetChild<Text>(transform, "Count");
        m_btnText = UnityEx.GetChild<Text>(transform, "BtnSuangua/Text");

        Button gift = UnityEx.GetChild<Button>(transform, "BtnGift");
        if (gift != null)
        {
            gift.onClick.AddListener(() =>
            {
                RewardItem[] rwd;
                // Any result other than 0 is shown as the gift having been taken already.
                if (DailySuanguaCore.Instance.GetDailyGift(out rwd) == 0)
                    WindowsRoot.Open<UIReward>(rwd);
                else
                    UIFlyTips.ShowTips(sys_sgua_tip_geted, Color.red);
                Refresh();
            });
        }
        Button suangua = UnityEx.GetChild<Button>(transform, "BtnSuangua");
        if (suangua != null)
        {
            suangua.onClick.AddListener(() =>
            {
                RewardItem[] rwd;
                int ret = DailySuanguaCore.Instance.Suangua(out rwd);
                // A result of 0 gives the rewards, 2 means too little gold, and every other result
                // is shown as no divinations left.
                if (ret == 0)
                    WindowsRoot.Open<UIReward>(rwd);
                else if (ret == 2)
                    UIFlyTips.ShowTips(sys_sgua_tip_no_gold, Color.red);
                else
                    UIFlyTips.ShowTips(sys_sgua_tip_no_count, Color.red);
                Refresh();
            });
        }
        return true;
    }

    protected override void OnOpen()
    {
        // Sets the window title to this tab's localized title.
        m_title = sys_sgua_title;
    }

    protected override void OnRefresh()
    {
        DailySuanguaCore core = DailySuanguaCore.Instance;
        if (m_gift != null)
            m_gift.Set(core.TodayGift, 1);
        if (m_giftDesc != null)
            m_giftDesc.text = core.TodayDone ? sys_sgua_label_done : string.Format(sys_sgua_label_days, core.TotalDays + 1);
        if (m_luck != null)
            m_luck.text = string.Format(sys_sgua_label_luck, core.LuckDayValue);
        if (m_count != null)
            m_count.text = string.Format(sys_sgua_label_count, core.SuanguaLeft);
        if (m_btnText != null)
        {
            int cost = core.SuanguaCost;
            // A cost of 0 shows the free label, a negative cost shows the no-count tip, and any
            // other cost fills the cost label, so 50 shows the cost label with 50.
            m_btnText.text = cost == 0 ? sys_sgua_btn_free : (cost < 0 ? sys_sgua_tip_no_count : string.Format(sys_sgua_btn_cost, cost));
        }
    }
}
