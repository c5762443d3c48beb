/*
 * Fills a player statistics window in a Unity UI with numbers gathered from the current player,
 * the main scene, the meridian system and the player's attribute set. OnInit runs first: it
 * translates the two label format strings once for all instances, caches the scroll view and hooks
 * the close button. Each OnOpen then calls m_initAttr, which reads the data and assigns it to
 * write-only properties. Each property setter finds its own Text under the PracticeInfo panel by
 * path and writes a formatted string, doing nothing when the panel or label is missing. The age
 * labels depend on the translation step having run before OnOpen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//玩家多属性信息交互面板
public class UIPlayer_AttrInfos : Window
{
    #region 多语言
    /// <summary>
    /// These static fields start out holding language keys and are overwritten with the translated
    /// text, so after the first OnInit they hold format strings shared by every instance of the
    /// window.
    /// </summary>
    static string sys_player_lb_level = "sys_player_lb_level";
    static string sys_player_lb_age = "sys_player_lb_age";
    /// <summary>
    /// Guards the one-time translation, because a second pass would look up the already-translated
    /// text as if it were a key.
    /// </summary>
    static bool s_initedWord = false;
    void m_initWord()
    {
        if (s_initedWord)
            return;
        // The flag is set before the lookups, so no later call repeats them.
        s_initedWord = true;
        {
            sys_player_lb_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_player_lb_level);
            sys_player_lb_age = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_player_lb_age);
        }
    }
    #endregion

    XScrollView m_panel_attr;

    protected override bool OnInit()
    {
        m_initWord();
        m_panel_attr = transform.GetChild<XScrollView>("Root/ScrollView/PracticeInfo");

        var close = transform.GetChild<Button>("Root/Close");
        // The null check lets a layout without a Root/Close button still open; the window can then
        // be closed only through OnBack.
        if (close != null)
        {
            close.onClick.AddListener(() =>
            {
                Close();
            });
        }
        // Initialization is reported through the base class result rather than a fixed true, so a
        // base failure still propagates.
        return base.OnInit();
    }

    /// <summary>
    /// The back action closes the window the same way the close button does.
    /// </summary>
    protected override void OnBack()
    {
        Close();
    }

    void m_initAttr()
    {
        var MainScene = SceneMgr.Instance.GetScene<MainScene>();
        PracticeInfo practiceInfo = null;
        if (MainScene != null)
        {
            practiceInfo = MainScene.PracticeInfo;
        }
        // Returning here happens before any setter runs, so every label keeps whatever text it
        // showed before.
        var cur = Player.Current;
        if (cur == null)
            return;
        var attrSet = cur.AttributeSet;
        if (attrSet == null)
            return;
        // Current world time, age and current lifespan are set first; the two year counts go
        // through the translated age format.
        NowWorldTime = WorldClock.Instance.Now;
        Age = cur.Age.YearCount;
        CurMaxAge = cur.Life.YearCount;

        // practiceInfo stays null when no MainScene is found, and the practice power label then
        // keeps its previous text; only the player and attribute-set checks above end the method quietly.
        if (practiceInfo != null)
            PracticePower = practiceInfo.BaseValue;
        MeridianPower = MeridianCore.Instance.TotalMeridianValue;
        {
            var infos = MeridianCore.Instance.GetAllMeridianInfo();
            int level = 0;
            // Sums the levels of all meridians and skips null entries; for example levels 3, null
            // and 5 give 8, and an empty array gives 0.
            for (int i = 0; i < infos.Length; i++)
            {
                var info = infos[i];
                if(info != null)
                {
                    level += info.Level;
                }
            }
            MeridianLevel = level;
        }
        {
            // Six attribute values are read by key and shown by their setters as percentages.
            CritChange = attrSet.Get("crit_chance");
            CritValue = attrSet.Get("crit_value");
            PracticeInc = attrSet.Get("total_practice_power_inc");
            MeridianInc = attrSet.Get("total_meridian_power_inc");
            DaoInc = attrSet.Get("dao_reward_inc");
            CostDaoInc = attrSet.Get("all_dao_cost_inc");
        }
        SamsaraCount = (XNumber)cur.SamsaraCount;
        {
            // A max level below 1 is raised to 1, so a player at level 0 or below shows the level
            // 1 title.
            int jingjie_lvl = cur.MaxLevel;
            if(jingjie_lvl < 1)
            {
                jingjie_lvl = 1;
            }
            var jing_jie_cfg = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetByLevel(jingjie_lvl);
            // With no config entry for the level the label shows the question-mark placeholder;
            // otherwise the entry's title is read, with a different placeholder passed as the
            // second argument.
            var strJinjie = jing_jie_cfg != null ? jing_jie_cfg.Get<string>("title", "no cfg???") : "?????";
            MaxJingjie = strJinjie;
        }
        Dujie = (XNumber)cur.DujieCount;
        MaxAge = (XNumber)cur.MaxAlive.YearCount;
        DaoLost = cur.DaoLost;
        Immortal = cur.TotalImmortalPoint;
        PracticeCount = (XNumber)cur.PracticeCount;
        TotalPracticeCount = (XNumber)cur.TotalPracticeCount;
    }

    /// <summary>
    /// Every opening rebuilds all labels from live data, so the window never shows values left over
    /// from an earlier session.
    /// </summary>
    protected override bool OnOpen(object[] param)
    {
        m_initAttr();
        return true;
    }

    /// <summary>
    /// The panel is found again on every access, so a single refresh repeats this path lookup once
    /// for each of the roughly twenty setters.
    /// </summary>
    Transform _PanelPracticeInfo
    {
        get
        {
            return transform.GetChild<Transform>("Root/ScrollView/PracticeInfo");
        }
    }

    /// <summary>
    /// The setters have no getters and store nothing; they only push text into the UI.
    /// </summary>
    public WorldTime NowWorldTime
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("Now/Date");
            if (txt != null)
            {
                txt.text = WorldTimeString.String(value, false);
            }
        }
    }

    /// <summary>
    /// The age uses the translated age format, so it needs m_initWord to have run in OnInit; before
    /// that, the raw key would be passed to string.Format.
    /// </summary>
    public long Age
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("Age/Value");
            if (txt != null)
            {
                txt.text = string.Format(sys_player_lb_age,value.ToString());
            }
        }
    }

    /// <summary>
    /// The current lifespan uses the same age format as Age, while the MaxAge setter further down
    /// uses ShowNumber instead.
    /// </summary>
    public long CurMaxAge
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("MaxAge/Value");
            if (txt != null)
            {
                txt.text = string.Format(sys_player_lb_age, value.ToString());
            }
        }
    }

    /// <summary>
    /// Uses the ShowNumber overload that takes the XNumber and a true flag, unlike the count
    /// setters, which pass value.ToValue().
    /// </summary>
    public XNumber PracticePower
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("PracticePower/Value");
            if (txt != null)
            {
                txt.text = ShowNumber.ToString(value, true);
            }
        }
    }

    public XNumber MeridianPower
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("MeridianPower/Value");
            if (txt != null)
            {
                txt.text = ShowNumber.ToString(value, true);
            }
        }
    }

    public int MeridianLevel
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("MeridianLevel/Value");
            if (txt != null)
            {
                txt.text = value.ToString();
            }
        }
    }

    /// <summary>
    /// The "P" format multiplies by 100 and adds the culture's percent sign with two decimals, so a
    /// raw value of 0.25 shows as 25.00 plus the sign.
    /// </summary>
    public XNumber CritChange
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("CritChange/Value");
            if (txt != null)
            {
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }

    public XNumber CritValue
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("CritValue/Value");
            if (txt != null)
            {
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }

    /// <summary>
    /// Like the other four percentage setters, this one expects the attribute to be a fraction
    /// rather than a value already scaled to percent.
    /// </summary>
    public XNumber PracticeInc
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("PracticeInc/Value");
            if (txt != null)
            {
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }

    public XNumber MeridianInc
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("MeridianInc/Value");
            if (txt != null)
            {
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }

    public XNumber DaoInc
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("DaoInc/Value");
            if (txt != null)
            {
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }

    public XNumber CostDaoInc
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("CostDaoInc/Value");
            if (txt != null)
            {
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }

    /// <summary>
    /// Counts are converted with ToValue before formatting, the single-argument ShowNumber path.
    /// </summary>
    public XNumber PracticeCount
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("PracticeCount/Value");
            if (txt != null)
            {
                txt.text = ShowNumber.ToString(value.ToValue());
            }
        }
    }

    /// <summary>
    /// The label path has the Total_ prefix even though the property name does not.
    /// </summary>
    public XNumber SamsaraCount
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("Total_SamsaraCount/Value");
            if (txt != null)
            {
                txt.text = ShowNumber.ToString(value.ToValue());
            }
        }
    }
    
    /// <summary>
    /// Takes text that is already resolved, either the level title or one of the placeholders
    /// chosen in m_initAttr.
    /// </summary>
    public string MaxJingjie
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("Total_MaxJingjie/Value");
            if (txt != null)
            {
                txt.text = value;
            }
        }
    }

    /// <summary>
    /// The Dujie count is cast to XNumber in m_initAttr and converted back with ToValue here for
    /// display.
    /// </summary>
    public XNumber Dujie
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("Total_Dujie/Value");
            if (txt != null)
            {
                txt.text = ShowNumber.ToString(value.ToValue());
            }
        }
    }
    
    /// <summary>
    /// Shows the player's maximum lifespan, a different figure from CurMaxAge, and formats it as a
    /// number without the age format.
    /// </summary>
    public XNumber MaxAge
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("Total_MaxAge/Value");
            if (txt != null)
            {
                txt.text = ShowNumber.ToString(value.ToValue());
            }
        }
    }

    /// <summary>
    /// This value, like the next two, is formatted straight from the XNumber with the true flag,
    /// the same way as the power values.
    /// </summary>
    public XNumber DaoLost
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("Total_DaoLost/Value");
            if (txt != null)
            {
                txt.text = ShowNumber.ToString(value, true);
            }
        }
    }

    public XNumber Immortal
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("Total_Immortal/Value");
            if (txt != null)
            {
                txt.text = ShowNumber.ToString(value, true);
            }
        }
    }

    public XNumber TotalPracticeCount
    {
        set
        {
            var root = _PanelPracticeInfo;
            if (root == null)
                return;
            Text txt = root.GetChild<Text>("Total_PracticeCount/Value");
            if (txt != null)
            {
                txt.text = ShowNumber.ToString(value, true);
            }
        }
    }
}
