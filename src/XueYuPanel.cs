/*
 * Opens XueYuScene instead of showing a panel. If the "XueYuScene" config is missing, Show does
 * nothing. When that config's visit_count is positive and the player owns no food item, a message
 * box appears whose callback hides the panel. Otherwise the scene is opened.
 */
using UnityEngine;

public class XueYuPanel : PanelManager
{
    static string uimain_msg_xueyu_no_dan = "uimain_msg_xueyu_no_dan";
    static string uimain_msg_xueyu_no_dan_title = "uimain_msg_xueyu_no_dan_title";

    static bool s_initedWord;
    void m_initWord()
    {
        if (s_initedWord) return;
        s_initedWord = true;
        uimain_msg_xueyu_no_dan = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uimain_msg_xueyu_no_dan);
        uimain_msg_xueyu_no_dan_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uimain_msg_xueyu_no_dan_title);
    }

    public override void Show()
    {
        m_initWord();
        var config = XueYuCore.Instance.GetConfig("XueYuScene");
        if (config == null) return;
        int count = config.Get<int>("visit_count");
        // The food check applies only when visit_count is above zero. A zero or negative count
        // opens the scene directly.
        if (count > 0)
        {
            var food = Player.Current.Warehouse.Count(GoodsManager.Instance.FoodID);
            if (food <= 0)
            {
                UIMessageBox.Message(uimain_msg_xueyu_no_dan, uimain_msg_xueyu_no_dan_title, () => 
                {
                    Hide();
                });
                return;
            }
        }

        SceneMgr.Instance.Open<XueYuScene>();
    }
}
