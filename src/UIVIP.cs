/*
 * Shows the player's VIP status from VipCore: current and next level, the experience bar and
 * remaining experience, month-card day text, and a paged list of per-level descriptions. OnInit
 * fills the list once from VipCore.Instance.AllInfo, starting at index 1. OnOpen pages the list to
 * the player's level and recomputes every other value, so the data is read once per open rather
 * than updated live. Arrow buttons page the list, and m_showLevelInfo hides whichever arrow has no
 * page beyond it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UIVIP : Window
{
    XScrollView             m_panel_Info;     // vip的描述


    Button                  m_arrawLeft;
    Button                  m_arrawRight;

    UIButton                m_curLevel;
    UIButton                m_nextLevel;

    UIButton                m_level;
    Image                   m_expbar;
    Text                    m_expDesc;
    Text                    m_moonDesc;
    Text                    m_moonTime;
    Button                  m_moonGet;
    Text                    m_expValue;

    // words
    static string sys_vip_right_level       = "sys_vip_right_level";
    static string sys_vip_max_level         = "sys_vip_max_level";
    static string sys_vip_level_up_exp      = "sys_vip_level_up_exp";
    static string sys_vip_get_moon_desc     = "sys_vip_get_moon_desc";
    static string sys_vip_get_moon_desc1    = "sys_vip_get_moon_desc1";
    static string sys_vip_moon_time         = "sys_vip_moon_time";
    /// <summary>
    /// Shared by all instances; it guards the one-time in-place translation below.
    /// </summary>
    static bool s_initedWord = false;
    /// <summary>
    /// Overwrites each static key with its translated text, so it runs once per process; afterwards
    /// the statics no longer hold keys.
    /// </summary>
    void m_initWord()
    {
        if( s_initedWord )
            return;

        s_initedWord             = true;
        sys_vip_right_level      = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vip_right_level);
        sys_vip_max_level        = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vip_max_level);
        sys_vip_level_up_exp     = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vip_level_up_exp);
        sys_vip_get_moon_desc    = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vip_get_moon_desc);
        sys_vip_get_moon_desc1   = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vip_get_moon_desc1);
        sys_vip_moon_time        = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vip_moon_time);
    }

    protected override bool OnInit()
    {
        m_initWord();

        m_panel_Info            = this.transform.GetChild<XScrollView>("Desc/List");
        m_arrawLeft             = this.transform.GetChild<Button>("Desc/Arrow/L");
        m_arrawRight            = this.transform.GetChild<Button>("Desc/Arrow/R");

        m_curLevel              = this.transform.GetChild<UIButton>("Info/Exp/NowLv");
        m_nextLevel             = this.transform.GetChild<UIButton>("Info/Exp/NextLv");
        m_expbar                = this.transform.GetChild<Image>("Info/Exp/Bar");
        m_expDesc               = this.transform.GetChild<Text>("Info/Exp/Info");

        m_level                 = this.transform.GetChild<UIButton>("Info/Vip/Value");
        m_moonDesc              = this.transform.GetChild<Text>("Info/Moon/Desc");
        m_moonTime              = this.transform.GetChild<Text>("Info/Moon/Time");
        m_moonGet               = this.transform.GetChild<Button>("Info/Moon/Get");
        if( m_moonGet != null)
        {
            m_moonGet.onClick.AddListener(()=>{
                WindowsRoot.Open<UIActivity>(UIActivity.ActivityType.VipMoon);
            });
        }
        m_expValue              = this.transform.GetChild<Text>("Info/Exp/Value");

        // Arrows, callbacks and entries are wired only when the list exists. m_showInfo serves
        // both to show and to refresh a page.
        if( m_panel_Info != null)
        {
            if( m_arrawLeft != null )
                m_arrawLeft.onClick.AddListener(m_panel_Info.ShowPre);
            if( m_arrawRight != null )
                m_arrawRight.onClick.AddListener(m_panel_Info.ShowNext);

            m_panel_Info.Init();
            m_panel_Info.OnShow   = this.m_showInfo;
            m_panel_Info.OnRefresh= this.m_showInfo;
            m_panel_Info.OnShowStartIndex = m_showLevelInfo;
            m_panel_Info.OnShowEndIndex = m_showLevelInfo;

            var arrInfo       = VipCore.Instance.AllInfo;
            // Starts at 1, so AllInfo[0] never becomes a page and page i holds AllInfo[i + 1].
            for( int i = 1; i < arrInfo.Length; ++i)
                m_panel_Info.Add(arrInfo[i]);
        }


        Button    buyclose = this.transform.GetChild<Button>("Frame/UIClose");
        if( buyclose != null)
            buyclose.onClick.AddListener(this.Close);
    
        Button x = this.transform.GetChild<Button>("Charge");
        if (x != null)
        {
            x.onClick.AddListener(() =>
            {
                WindowsRoot.Open<UICharge>(1);
            });
        }

        return true;
    }

    /// <summary>
    /// Back closes the window.
    /// </summary>
    protected override void OnBack()
    {
        this.Close();
    }


    /// <summary>
    /// Called with the first and last shown index. The left arrow is hidden at index 0 and the
    /// right arrow at the last entry, e.g. index 9 of 10 entries.
    /// </summary>
    void m_showLevelInfo(int index)
    {
        if( m_arrawLeft != null )
            m_arrawLeft.gameObject.SetActive((index == 0) ? false : true);
        if( m_arrawRight != null )
            m_arrawRight.gameObject.SetActive((index == m_panel_Info.Count - 1) ? false : true );
    }
    /// <summary>
    /// Fills one description page. Entries with ID 0 are hidden; others get the level heading, and
    /// their description has each "|" turned into a line break.
    /// </summary>
    void m_showInfo(XScrollItem item)
    {
        VipInfo info        = item.Data as VipInfo;
        RectTransform cu    = item.UI;

        Text                txt  = cu.GetChild<Text>("Desc");
        Text                vip  = cu.GetChild<Text>("Vip");

        string  desc = info.Desc;
        int   lv     = info.ID;

        if( lv == 0)
        {
            cu.gameObject.SetActive(false);
            return;
        }

        cu.gameObject.SetActive(true);

        if( vip != null)
        {
            vip.text = string.Format(sys_vip_right_level, lv);
        }

         


        string d     = desc;
        d            = d.Replace("|", "\n");
        if( txt != null)
        {
            txt.text     = d;
        }
    }

    protected override bool OnOpen(object[] param)
    {
        
        int     curLevel  = VipCore.Instance.Level;
        // At max level, next equals current; the bar and text below treat that as the max-level
        // case.
        int     nextLevel = VipCore.Instance.IsMaxLevel ? curLevel : (curLevel+1);
        int     maxExp    = VipCore.Instance.MaxExp;
        int     curExp     = VipCore.Instance.Exp;


        if( m_panel_Info != null)
        {
            // Level 3 goes to index 2, which holds AllInfo[3] because the list starts at
            // AllInfo[1]; level 0 or below goes to index 0.
            int index     = (curLevel < 1) ? 0 : (curLevel - 1);
            m_panel_Info.ShowIndex(index);
        }

        // 显示VIP经验
        if( m_level != null )
        {
            m_level.CurState = curLevel.ToString();
        }


        if( m_curLevel != null )
            m_curLevel.CurState     = curLevel.ToString();
        if( m_nextLevel!= null)
            m_nextLevel.CurState    = nextLevel.ToString();
        if( m_expbar  != null)
        {
            // The bar is full at max level; otherwise it shows curExp/maxExp, e.g. 30 of 120 gives
            // 0.25, and the text below asks for 90 more.
            if( curLevel == nextLevel)
                m_expbar.fillAmount = 1;
            else
                m_expbar.fillAmount     = (curExp*1.0f)/maxExp;
        }
        if( m_expValue != null)
        {
            m_expValue.text         = string.Format("{0}/{1}", curExp, maxExp);
        }
        if( m_expDesc  != null)
        {
            if( curLevel == nextLevel)
                m_expDesc.text      = sys_vip_max_level;
            else
                m_expDesc.text      = string.Format(sys_vip_level_up_exp, (maxExp-curExp));
        }

        // 月卡时间
        if( m_moonTime != null)
        {
            // Positive values show the days left. At 0 or below, a MoonTS of 0 or below gives the
            // plain prompt; otherwise the number shown is 1 − m, e.g. m = −2 shows 3.
            int m   = VipCore.Instance.MoonLeftDay;

            if (m <= 0)
            {
                if( VipCore.Instance.MoonTS <= 0 )
                    m_moonTime.text = string.Format (sys_vip_get_moon_desc);
                else
                    m_moonTime.text = string.Format (sys_vip_get_moon_desc1, (m * -1 + 1));
            }
            else
                m_moonTime.text = string.Format (sys_vip_moon_time, m);
        }

        return true;
    }
}
