/*
 * Builds a full-screen player window with a header (level title, name, dao count, portrait), five
 * phase bars and three tabbed panels: a cultivation record, a list of level-name ranges, and a
 * one-at-a-time weapon list. OnInit localizes the shared text once per process and wires the
 * buttons that never change. OnOpen fills the header and phase bars, binds the tab buttons, and
 * picks the starting tab from its first parameter. m_showPanel switches tabs. The record panel is
 * refilled on every switch, while the level list and weapon list are built only once per window
 * instance. The write-only properties find a Text by hierarchy path and write the formatted value
 * into it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayer : Window {

    /// <summary>
    /// Each of these starts out holding its own language key, and m_initWord replaces it with
    /// localized text. Later code uses several of them as format strings, so the localized text
    /// must keep the placeholders that each call site fills.
    /// </summary>
    static string sys_player_box_phase_desc = "sys_player_box_phase_desc";
    static string sys_player_box_phase_title = "sys_player_box_phase_title";

    static string sys_player_lb_lv_range = "sys_player_lb_lv_range";

    static string sys_player_tips_weapon_create = "sys_player_tips_weapon_create";

    static string sys_player_btn_weapon_level = "sys_player_btn_weapon_level";
    static string sys_player_btn_weapon_create = "sys_player_btn_weapon_create";
    static string sys_player_btn_create_need = "sys_player_btn_create_need";

    static string sys_player_lb_level = "sys_player_lb_level";
    static string sys_player_lb_age = "sys_player_lb_age";

    static string sys_giftcode_err_used = "sys_giftcode_err_used";
    static string sys_giftcode_err_no_goods = "sys_giftcode_err_no_goods";
    static string sys_giftcode_err_no_bad = "sys_giftcode_err_no_bad";
    static string game_name_yuanshen_xiangxing = "game_name_yuanshen_xiangxing";

    /// <summary>
    /// The tab buttons are looked up in OnOpen, not OnInit. They stay null until the first open,
    /// and m_showPanel does nothing until all three are found.
    /// </summary>
    UIButton m_btn_attr;
    UIButton m_btn_jingjie;
    UIButton m_btn_weapon;

    /// <summary>
    /// These are found in OnInit. For the weapon tab, the parent of m_panel_weapon is shown and
    /// hidden as a whole, so the arrow buttons beside the list appear and disappear with it.
    /// </summary>
    XScrollView m_panel_attr;
    XScrollView m_panel_jingjie;
    XScrollView m_panel_weapon;

    // 兵器图鉴 上一个 下一个
    UnityEngine.UI.Button m_weaponArrawLeft;
    UnityEngine.UI.Button m_weaponArrawRight;

    /// <summary>
    /// The flag is static, so localization runs once for every instance for the life of the
    /// process. Each field is overwritten with translated text, so a second run would pass that
    /// text back in as a key. This guard prevents that.
    /// </summary>
    static bool s_initedWord = false;
    void m_initWord() {
        if ( s_initedWord ) {
            return;
        }
        s_initedWord = true;
        sys_player_box_phase_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_player_box_phase_desc");
        sys_player_box_phase_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_player_box_phase_title");
        sys_player_lb_lv_range = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_player_lb_lv_range");
        sys_player_tips_weapon_create = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_player_tips_weapon_create");
        sys_player_btn_weapon_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_player_btn_weapon_level");
        sys_player_btn_weapon_create = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_player_btn_weapon_create");
        sys_player_btn_create_need = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_player_btn_create_need");
        sys_player_lb_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_player_lb_level");
        sys_player_lb_age = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_player_lb_age");
        sys_giftcode_err_used = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_giftcode_err_used");
        sys_giftcode_err_no_goods = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_giftcode_err_no_goods");
        sys_giftcode_err_no_bad = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("sys_giftcode_err_no_bad");
        game_name_yuanshen_xiangxing = Configs<LanguageConfigs, LanguageConfig>.Instance.Text("game_name_yuanshen_xiangxing");
    }

    /// <summary>
    /// Each phase button gets a message describing its phase. Then the arrow, gift, close, setting
    /// and head buttons are wired, and the window is marked full-screen before the base
    /// initialization runs.
    /// </summary>
    protected override bool OnInit() {
        m_initWord();
        // phase button
        var phase = transform.Find("Root/Phase");
        if ( phase != null ) {
            // Buttons are matched to phase numbers by child order: the i-th button found becomes
            // phase i+1. Reordering the children under Root/Phase changes which description each
            // button shows.
            var btns = phase.GetComponentsInChildren<UnityEngine.UI.Button>();
            for ( int i = 0; i < btns.Length; i++ ) {
                // The phase names are looked up here and captured by the closure, so the message
                // text is fixed at init. For example, i = 0 gives phase 1, paired with the name of
                // the phase that GetBeiKezhi(1) returns.
                int phaseNo = i + 1;
                var config = Configs<PhaseConfigs, PhaseConfig>.Instance.Get(phaseNo);
                string pname = config.Get<string>("name");
                int kePhaseNo = Configs<PhaseConfigs, PhaseConfig>.Instance.GetBeiKezhi(phaseNo);
                var kecfg = Configs<PhaseConfigs, PhaseConfig>.Instance.Get(kePhaseNo);
                string kename = kecfg.Get<string>("name");
                btns[i].onClick.AddListener( () => {
                    // The description format takes {0} as this phase's name and {1} as the paired
                    // phase's name, with the localized title as the box heading.
                    UIMessageBox.Message(string.Format(sys_player_box_phase_desc, pname, kename), sys_player_box_phase_title);
                });
            }
        }
        m_panel_attr = this.GetChild<XScrollView>("Root/ScrollView/PracticeInfo");
        m_panel_jingjie = this.GetChild<XScrollView>("Root/ScrollView/Jingjie");
        m_panel_weapon = this.GetChild<XScrollView>("Root/ScrollView/Weapon/List");

        // The arrows step the weapon list back or forward by one item. Their visibility is managed
        // separately by m_weaponShowStart and m_weaponShowEnd once the list reports its shown
        // index.
        m_weaponArrawLeft = GetChild<Button>("Root/ScrollView/Weapon/Arrow/L");
        if ( m_weaponArrawLeft != null ) {
            m_weaponArrawLeft.onClick.AddListener(() => {
                m_showNextWeapon(false);
            });
        }
        m_weaponArrawRight = GetChild<Button>("Root/ScrollView/Weapon/Arrow/R");
        if ( m_weaponArrawRight != null ) {
            m_weaponArrawRight.onClick.AddListener(() => {
                m_showNextWeapon(true);
            });
        }

        var btnGift = this.GetChild<UnityEngine.UI.Button>("Root/Gif/Button");
        if ( btnGift != null ) {
            btnGift.onClick.AddListener(() => {
                WindowsRoot.Open<UIGiftCodeBox>();
                //这里是角色的礼包界面开启按钮 
            });
        }

        var btnClose = this.GetChild<UnityEngine.UI.Button>("Root/TableButton/Close");
        if ( btnClose != null ) {
            btnClose.onClick.AddListener(() => {
                Close();
            });
        }
        // The setting button and the head portrait both open the same settings window.
        var btnSetting = this.GetChild<UnityEngine.UI.Button>("Root/PlayerInfo/Setting");
        if ( btnSetting != null ) {
            btnSetting.onClick.AddListener(() => {
                WindowsRoot.Open<UIPlayerSetting>();
            });
        }

        var btnHead = this.GetChild<UnityEngine.UI.Button>("Root/PlayerInfo/Head");
        if ( btnHead != null ) {
            btnHead.onClick.AddListener(() => {
                WindowsRoot.Open<UIPlayerSetting>();
            });
        }

        FullWindow = true;
        return base.OnInit();
    }

    protected override void OnBack() {
        Close();
    }

    /// <summary>
    /// Types 1, 2 and 3 select the record, level list and weapon tabs. Any other value, including
    /// the 0 that OnOpen passes when no parameter is given, falls back to the record tab. Every tab
    /// is first reset to state "n" and hidden, then the chosen one is set to "s" and shown. Tab
    /// clicks only react in state "n", so clicking the tab that is already selected does nothing.
    /// </summary>
    void m_showPanel(int type) {
        if ( m_btn_attr == null || m_btn_jingjie == null || m_btn_weapon == null 
            || m_panel_attr == null || m_panel_jingjie == null || m_panel_weapon == null ) {
            return;
        }
        m_btn_attr.CurState = "n";
        m_btn_jingjie.CurState = "n";
        m_btn_weapon.CurState = "n";
        m_panel_attr.gameObject.SetActive(false);
        m_panel_jingjie.gameObject.SetActive(false);
        m_panel_weapon.transform.parent.gameObject.SetActive(false);

        if ( type == 1 ) {
            m_btn_attr.CurState = "s";
            m_panel_attr.gameObject.SetActive(true);
            // The record panel is refilled every time it is shown. The other two init methods
            // return early after their first run.
            m_initAttr();
        } else if ( type == 2 ) {
            m_btn_jingjie.CurState = "s";
            m_panel_jingjie.gameObject.SetActive(true);
            m_initJingjie();
        } else if ( type == 3 ) {
            m_btn_weapon.CurState = "s";
            m_panel_weapon.transform.parent.gameObject.SetActive(true);
            m_initWeapon();
        } else {
            m_btn_attr.CurState = "s";
            m_panel_attr.gameObject.SetActive(true);
            m_initAttr();
        }
    }

    // 每次都需要流程
    void m_initAttr() {
        // When the current scene is not a MainScene, practiceInfo stays null.
        var mainScene = SceneMgr.Instance.Current as MainScene;
        PracticeInfo practiceInfo = null;
        if ( mainScene != null ) {
            practiceInfo = mainScene.PracticeInfo;
        }
        var player = Player.Current;
        // With no player or no attribute set, the method returns before any setter runs, so the
        // panel keeps whatever values it showed last.
        if ( player == null ) {
            return;
        }
        var attrs = player.AttributeSet;
        if ( attrs == null ) {
            return;
        }
        // Each assignment below goes through a property setter that writes into a Text under
        // Root/ScrollView/PracticeInfo.
        NowWorldTime = WorldClock.Instance.Now;
        Age = player.Age.YearCount;
        CurMaxAge = player.Life.YearCount;
        PracticePower = practiceInfo.BaseValue;

        var core = MeridianCore.Instance;
        MeridianPower = core.TotalMeridianValue;
        MeridianInfo[] arrs = core.GetAllMeridianInfo();
        // MeridianLevel is the sum of Level over every non-null meridian entry. For example,
        // levels 3, null and 5 give 8.
        int total = 0;
        for (int i = 0; i < arrs.Length; i++) {
            var m = arrs[i];
            if ( m != null ) {
                total += m.Level;
            }
        }
        MeridianLevel = total;
        // These six attribute values are shown through "{0:P}". A value of 0.25 therefore displays
        // as twenty-five percent with two decimals, formatted in the current culture.
        CritChange = attrs.Get("crit_chance");
        CritValue = attrs.Get("crit_value");
        PracticeInc = attrs.Get("total_practice_power_inc");
        MeridianInc = attrs.Get("total_meridian_power_inc");
        DaoInc = attrs.Get("dao_reward_inc");
        CostDaoInc = attrs.Get("all_dao_cost_inc");

        SamsaraCount = player.SamsaraCount;
        var maxLevel = player.MaxLevel;
        // Clamping to 1 means the level-name lookup is never asked for level 0 or below.
        if (maxLevel < 1) {
            maxLevel = 1;
        }
        var levelNameCfg = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetByLevel(maxLevel);
        // "no cfg???" is shown when the config exists but has no title. "?????" is shown when no
        // config matches the level.
        string levelTitle = levelNameCfg != null ? levelNameCfg.Get<string>("title", "no cfg???") : "?????";
        MaxJingjie = levelTitle;

        Dujie = player.DujieCount;
        MaxAge = player.MaxAlive.Year;
        DaoLost = player.DaoLost;
        Immortal = player.TotalImmortalPoint;

        PracticeCount = player.PracticeCount;
        TotalPracticeCount = player.TotalPracticeCount;
    }

    //////////////////// 境界列表
    struct jingjieInfo {
        public string title;
        public string name;
        public int minLv;
        public int maxLv;
    }
    bool m_jingjieInited = false;
    RectTransform jingjieTemp;
    RectTransform jingjieProcessTemp;
    void m_initJingjie() {
        if ( m_jingjieInited ) {
            return;
        }
        if ( m_panel_jingjie == null ) {
            return;
        }
        // The flag is set before the templates are looked up. If either template is missing, the
        // method returns and is never retried for this window instance.
        m_jingjieInited = true;
        jingjieTemp = m_panel_jingjie.transform.Find("JingjieTemp") as RectTransform;
        jingjieProcessTemp = m_panel_jingjie.transform.Find("ProcessTemp") as RectTransform;
        if ( jingjieTemp == null || jingjieProcessTemp == null ) {
            return;
        }
        // The templates are removed from the panel's hierarchy and kept as prototypes for Add, one
        // for header rows and one for range rows.
        jingjieTemp.parent = null;
        jingjieProcessTemp.parent = null;
        m_panel_jingjie.OnShow = (item) => {
            var obj = (jingjieInfo)item.Data;
            if ( string.IsNullOrEmpty( obj.title ) ) {
                var name = item.UI.GetChild<Text>("Desc");
                if ( name != null ) {
                    name.text = obj.name;
                }
                var value = item.UI.GetChild<Text>("Value");
                if ( value != null ) {
                    // The range format takes {0} as the minimum level and {1} as the maximum, for
                    // example 1 and 10.
                    value.text = string.Format( sys_player_lb_lv_range, obj.minLv, obj.maxLv );
                }
            } else {
                var name = item.UI.GetChild<Text>("Desc");
                if ( name != null ) {
                    name.text = obj.title;
                }
            }
        };
        // Configs are read in GetAll order. A header row is added whenever the title differs from
        // the previous config's title, followed by one range row per config. Titles A, A, B give
        // header A, two rows, header B, one row. A title that comes back after a different one
        // gets a second header. Because title starts empty, a config with an empty title adds no
        // header at the start.
        var all = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetAll();
        string title = string.Empty;
        for ( int i = 0; i < all.Length; i++ ) {
            var cfg = all[i];
            string t = cfg.Get<string>("title");
            string n = cfg.Get<string>("name");
            int min = cfg.Get<int>("min_level");
            int max = cfg.Get<int>("max_level");
            if ( title != t ) {
                var obj = new jingjieInfo();
                obj.title = t;
                m_panel_jingjie.Add( obj, jingjieTemp );
                title = t;
            }
            var o = new jingjieInfo();
            o.name = n;
            o.minLv = min;
            o.maxLv = max;
            m_panel_jingjie.Add( o, jingjieProcessTemp );
        }
    }
    //////////////////// 兵器列表
    void m_showWeaponInfo( XScrollItem item ) {
        var weapon = item.Data as WeaponInfo;
        var ui = item.UI;
        var name = ui.GetChild<Text>("Name");
        if ( name != null ) {
            name.text = weapon.Name;
        }
        var aniparent = ui.Find("Ani");
        if ( aniparent != null ) {
            // Old children are cleared first, so showing an item again does not stack a second
            // animation.
            aniparent.RemoveChilds();
            var ani = ResourceMgr.Load<GameObject>(weapon.Ani);
            if ( ani != null ) {
                // The layer is set before Instantiate, so the copy gets the same layer as the Ani
                // container.
                ani.layer = aniparent.gameObject.layer;
                var gobj = GameObject.Instantiate(ani);
                gobj.transform.parent = aniparent;
                gobj.transform.localPosition = Vector3.zero;
                gobj.transform.localScale = Vector3.one;
                var aniplayer = gobj.GetComponentInChildren<XYZAnimation>();
                if ( aniplayer != null ) {
                    aniplayer.Play();
                    // A sorting order one above the window's Order is applied on show and again on
                    // every refresh.
                    aniplayer.SetSortingOrder( Order + 1 );
                }
            }
        }
        var xcroll = ui.GetChild<XScrollView>("Attr");
        // Rows in the nested list are rendered through EffectDesc from the EffectInfo's ID. Rows
        // whose data is not an EffectInfo are left untouched.
        xcroll.OnShow = ( xitem ) => {
            if ( xitem.UI != null ) {
                var obj = xitem.Data as EffectInfo;
                if ( obj == null ) {
                    return;
                }
                var desc = EffectDesc.GetEffectDesc( obj.ID );
                var attrName = xitem.UI.GetChild<Text>("Desc");
                if ( attrName != null ) {
                    attrName.text = desc.Name;
                }
                var attrValue = xitem.UI.GetChild<Text>("Value");
                if ( attrValue != null ) {
                    attrValue.text = desc.ValueString( obj.Value );
                }
            }
        };
        var unlock = ui.GetChild<UIButton>("Unlock");
        if ( unlock != null ) {
            // State "g" is ignored; refresh sets it when the lock condition is not met. A locked
            // weapon is unlocked through WeaponCore, and on completion a tip is shown and the item
            // is refreshed. An unlocked weapon opens the level-up window, and the item is
            // refreshed when that window closes.
            unlock.ClickAction = (s) => {
                if ( s == "g" ) {
                    return;
                }
                if ( weapon.IsLock ) {
                    WeaponCore.Instance.Unlock( weapon.ID, () => {
                        UIFlyTips.ShowTips( sys_player_tips_weapon_create, Color.green);
                        m_refreshWeaponInfo( item );
                    } );
                } else {
                    var win = WindowsRoot.Open<UIWeaponLevelUpInfo>(weapon);
                    win.OnCloseAction = () => {
                        m_refreshWeaponInfo(item);
                    };
                }
            };
        }
        m_refreshWeaponInfo( item );
    }
    /// <summary>
    /// This is also the list's OnRefresh handler. Button states: unlocked gives "u" with the level
    /// text; locked with its condition met gives "n" with the create text; locked with the
    /// condition unmet gives "g" with the condition's description. The effect list is cleared and
    /// refilled from weapon.Effects so rows do not pile up across refreshes.
    /// </summary>
    void m_refreshWeaponInfo( XScrollItem item ) {
        var weapon = item.Data as WeaponInfo;
        var ui = item.UI;
        var unlock = ui.GetChild<UIButton>("Unlock");
        var aniparent = ui.Find("Ani");
        var aniplayer = aniparent.GetComponentInChildren<XYZAnimation>();
        if ( aniplayer != null ) {
            aniplayer.Play();
            aniplayer.SetSortingOrder( Order + 1 );
        }
        if ( unlock != null ) {
            unlock.gameObject.SetActive(true);
            if ( !weapon.IsLock ) {
                unlock.CurState = "u";
                unlock.Text = sys_player_btn_weapon_level;
            } else {
                if ( weapon.LockCondition.Value ) {
                    unlock.CurState = "n";
                    unlock.Text = sys_player_btn_weapon_create;
                } else {
                    unlock.CurState = "g";
                    unlock.Text = weapon.LockCondition.Desc;
                }
            }
        }
        var xcroll = ui.GetChild<XScrollView>("Attr");
        if ( xcroll != null ) {
            xcroll.Clear();
            for ( int i = 0; i < weapon.Effects.Length; i++ ) {
                var info = weapon.Effects[i];
                xcroll.Add( info );
            }
        }
    }
    /// <summary>
    /// The left arrow is hidden only while the first item, index 0, is shown.
    /// </summary>
    void m_weaponShowStart(int index) {
        if ( m_weaponArrawLeft != null ) {
            m_weaponArrawLeft.gameObject.SetActive( index != 0 );
        }
    }
    /// <summary>
    /// The right arrow is hidden on the last index. With 4 weapons, it is hidden when index 3 is
    /// shown. m_weaponCount is 0 until m_initWeapon has run.
    /// </summary>
    void m_weaponShowEnd(int index) {
        if ( m_weaponArrawRight != null ) {
            m_weaponArrawRight.gameObject.SetActive( index != m_weaponCount - 1 );
        }
    }
    void m_showNextWeapon(bool next = true) {
        if ( next ) {
            m_panel_weapon.ShowNext();
        } else {
            m_panel_weapon.ShowPre();
        }
    }
    bool m_weaponInited = false;
    int m_weaponCount = 0;
    /// <summary>
    /// The list is built once per window instance. The callbacks are assigned before any item is
    /// added.
    /// </summary>
    void m_initWeapon() {
        if ( m_weaponInited ) {
            return;
        }
        if ( m_panel_weapon == null ) {
            return;
        }
        m_panel_weapon.Init();
        m_panel_weapon.OnShow = m_showWeaponInfo;
        m_panel_weapon.OnRefresh = m_refreshWeaponInfo;
        m_panel_weapon.OnShowStartIndex = m_weaponShowStart;
        m_panel_weapon.OnShowEndIndex = m_weaponShowEnd;

        // 显示
        var infos = new System.Collections.Generic.List<WeaponInfo>( WeaponCore.Instance.GetAllWeaponInfo() );
        infos.Sort((w1, w2) => {
            return w1.ID - w2.ID;
        });
        for ( int i = 0; i < infos.Count; i++ ) {
            m_panel_weapon.Add( infos[i] );
        }
        // The right arrow is compared against this count to decide when the last item is shown.
        m_weaponCount = infos.Count;
        m_weaponInited = true;
    }

    /// <summary>
    /// The header name and portrait are taken from the current player again on every refresh.
    /// </summary>
    protected override void OnRefresh() {
        this.Name = Player.Current.Name;
        Icon = Player.Current.Mode;
        base.OnRefresh();
    }

    /// <summary>
    /// The header level is read from the current MainScene's LevelInfo and mapped to a title with
    /// the same fallbacks used by the record panel. After that the phase bars are filled, the tabs
    /// are bound, and the starting tab is shown. It always returns true.
    /// </summary>
    protected override bool OnOpen( params object[] param ) {
        MainScene mainScene = SceneMgr.Instance.Current as MainScene;
        LevelInfo info = mainScene.LevelInfo;
        Level = info.Level;
        var cfg = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetByLevel(info.Level);
        string jingjie = cfg != null ? cfg.Get<string>("title", "no cfg???") : "?????";
        Jingjie = jingjie;
        var player = Player.Current;
        DaoNum = player.MaxDao;
        this.Name = player.Name;
        var attrs = player.AttributeSet;
        // phase
        XNumber total = 0;
        // There are five fixed phases, read from attributes "phase_1" to "phase_5". A missing
        // phase config leaves that name null.
        string[] names = new string[5];
        XNumber[] values = new XNumber[5];
        for ( int i = 0; i < 5; i++ ) {
            int phaseCfg = i + 1;
            values[i] = attrs.Get(string.Format("phase_{0}", phaseCfg));
            var cfgObj = Configs<PhaseConfigs, PhaseConfig>.Instance.Get(phaseCfg);
            if ( cfgObj != null ) {
                names[i] = cfgObj.Get<string>("name");
            }
            total += values[i];
        }
        for ( int i = 0; i < 5; i++ ) {
            // Each bar's fill is the phase's share of the total plus 0.3, so even a zero phase
            // shows a partial bar. With values 10, 30, 0, 40 and 20 (total 100), the second bar
            // gets 0.6 and the third gets 0.3. When the total is zero or less, every bar gets 0.3.
            float percent = (float)( total <= 0 ? (XNumber)0 : values[i] / total ) + 0.3f;
            SetPhase(i + 1, names[i], values[i], percent);
        }
        // ClickAction is assigned with "=", so reopening the window replaces these handlers rather
        // than adding more.
        m_btn_attr = this.GetChild<UIButton>("Root/TableButton/Attr");
        if ( m_btn_attr != null ) {

            m_btn_attr.ClickAction = (s) => {
                if ( s == "n" ) {
                    m_showPanel(1);
                }
            };
        }
        m_btn_jingjie = this.GetChild<UIButton>("Root/TableButton/Jingjie");
        if ( m_btn_jingjie != null ) {

            m_btn_jingjie.ClickAction = (s) => {
                if ( s == "n" ) {
                    m_showPanel(2);
                }
            };
        }
        m_btn_weapon = this.GetChild<UIButton>("Root/TableButton/Weapon");
        if ( m_btn_weapon != null ) {

            m_btn_weapon.ClickAction = (s) => {
                if ( s == "n" ) {
                    m_showPanel(3);
                }
            };
        }
        // The first parameter is parsed through ToString, so both 2 and "2" select tab 2. A
        // missing, null or unparsable parameter leaves 0, which shows the record tab.
        int showPanel = 0;
        if ( param != null && param.Length > 0 && param[0] != null ) {
            int.TryParse( param[0].ToString(), out showPanel );
        }
        m_showPanel( showPanel );
        return true;
    }

    /// <summary>
    /// The setters in this section are write-only. Each looks up its target on every assignment and
    /// silently skips a missing node.
    /// </summary>
    public long Level {
        set {
            var txt = this.GetChild<Text>("Root/PlayerInfo/Level");
            if ( txt != null ) {
                // The localized level label takes the level as {0}.
                string lv =  string.Format( sys_player_lb_level, value );
                txt.text = lv;
            }
        }
    }
    public string Jingjie {
        set {
            var txt = this.GetChild<Text>("Root/PlayerInfo/Title");
            if ( txt != null ) {
                txt.text = value;
            }
        }
    }
    public string Name {
        set {
            var txt = GetChild<Text>("Root/PlayerInfo/Name");
            if ( txt != null ) {
                txt.text = value;
            }
        }
    }
    /// <summary>
    /// Here, like the other large values, the number is rendered by ShowNumber.ToString with true
    /// as its second argument.
    /// </summary>
    public XNumber DaoNum {
        set {
            var txt = GetChild<Text>("Root/PlayerInfo/Dao");
            if ( txt != null ) {
                txt.text = ShowNumber.ToString(value,true);
            }
        }
    }

    /// <summary>
    /// A null value is ignored. The sprite named by value.icon goes into the head Image, and the
    /// mode view attaches itself under Root/Image through AddToUI.
    /// </summary>
    public RoleModeView Icon {
        set {
            if ( value == null ) {
                return;
            }
            var txt = this.GetChild<Image>("Root/PlayerInfo/Head");
            var spr = this.GetChild<RectTransform>("Root/Image");
            var icon = ResourceMgr.Load<Sprite>(value.icon);
            if ( txt != null ) {
                txt.sprite = icon;
            }
            if ( spr != null ) {
                value.AddToUI(spr);
            }
        }
    }

    /// <summary>
    /// type picks the child Root/Phase/1 to Root/Phase/5. The label uses the localized format with
    /// the phase name as {0}. The value is shown as text, and p becomes the Image fill amount.
    /// </summary>
    public void SetPhase(int type, string name, XNumber value, float p) {
        var desc = this.GetChild<Text>(string.Format("Root/Phase/{0}/Desc", type));
        if ( desc != null ) {
            desc.text = string.Format(game_name_yuanshen_xiangxing, name);
        }
        var val = this.GetChild<Text>(string.Format("Root/Phase/{0}/Value", type));
        if ( val != null ) {
            val.text = ShowNumber.ToString(value, true);
        }
        var image = this.GetChild<Image>(string.Format("Root/Phase/{0}/Image", type));
        if ( image != null ) {
            image.fillAmount = p;
        }
    }

    #region 修真记录

    /// <summary>
    /// This resolves to the same node as m_panel_attr, but is looked up again on each access.
    /// </summary>
    Transform _PanelPracticeInfo {
        get {
            return GetChild<Transform>("Root/ScrollView/PracticeInfo");
        }
    }

    public WorldTime NowWorldTime {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var date = trans.GetChild<Text>("Now/Date");
            if ( date != null ) {
                date.text = WorldTimeString.String( value, false );
            }
        }
    }
    public long Age {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("Age/Value");
            if ( txt != null ) {
                // Current age and lifespan share one localized format, with the year count as {0}.
                txt.text = string.Format(sys_player_lb_age, value.ToString());
            }
        }
    }
    public long CurMaxAge {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("MaxAge/Value");
            if ( txt != null ) {
                txt.text = string.Format(sys_player_lb_age, value.ToString());
            }
        }
    }
    public XNumber PracticePower {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("PracticePower/Value");
            if ( txt != null ) {
                txt.text = ShowNumber.ToString(value, true);
            }
        }
    }
    public XNumber MeridianPower {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("MeridianPower/Value");
            if ( txt != null ) {
                txt.text = ShowNumber.ToString(value, true);
            }
        }
    }
    public int MeridianLevel {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("MeridianLevel/Value");
            if ( txt != null ) {
                txt.text = value.ToString();
            }
        }
    }
    public XNumber CritChange {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("CritChange/Value");
            if ( txt != null ) {
                // This and the next four setters pass the plain value to "{0:P}" after converting
                // the XNumber with ToValue.
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }
    public XNumber CritValue {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("CritValue/Value");
            if ( txt != null ) {
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }
    public XNumber PracticeInc {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("PracticeInc/Value");
            if ( txt != null ) {
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }
    public XNumber MeridianInc {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("MeridianInc/Value");
            if ( txt != null ) {
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }
    public XNumber DaoInc {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("DaoInc/Value");
            if ( txt != null ) {
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }
    public XNumber CostDaoInc {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("CostDaoInc/Value");
            if ( txt != null ) {
                txt.text = string.Format("{0:P}", value.ToValue());
            }
        }
    }

    public XNumber PracticeCount {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("PracticeCount/Value");
            if ( txt != null ) {
                // PracticeCount, SamsaraCount, Dujie and MaxAge pass value.ToValue() to the
                // single-argument ShowNumber.ToString. The setters that pass the XNumber itself
                // with true are rendered through the other overload.
                txt.text = ShowNumber.ToString(value.ToValue());
            }
        }
    }
    public XNumber SamsaraCount {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("Total_SamsaraCount/Value");
            if ( txt != null ) {
                txt.text = ShowNumber.ToString(value.ToValue());
            }
        }
    }
    public string MaxJingjie {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            // The title string arrives already resolved, including the fallback text from
            // m_initAttr, and is written unchanged.
            var txt = trans.GetChild<Text>("Total_MaxJingjie/Value");
            if ( txt != null ) {
                txt.text = value;
            }
        }
    }
    public XNumber Dujie {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("Total_Dujie/Value");
            if ( txt != null ) {
                txt.text = ShowNumber.ToString(value.ToValue());
            }
        }
    }
    public XNumber MaxAge {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("Total_MaxAge/Value");
            if ( txt != null ) {
                txt.text = ShowNumber.ToString(value.ToValue());
            }
        }
    }
    /// <summary>
    /// DaoLost, Immortal and TotalPracticeCount use the same rendering as the dao count in the
    /// header.
    /// </summary>
    public XNumber DaoLost {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("Total_DaoLost/Value");
            if ( txt != null ) {
                txt.text = ShowNumber.ToString(value, true);
            }
        }
    }
    public XNumber Immortal {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("Total_Immortal/Value");
            if ( txt != null ) {
                txt.text = ShowNumber.ToString(value, true);
            }
        }
    }
    public XNumber TotalPracticeCount {
        set {
            var trans = _PanelPracticeInfo;
            if ( trans == null ) {
                return;
            }
            var txt = trans.GetChild<Text>("Total_PracticeCount/Value");
            if ( txt != null ) {
                txt.text = ShowNumber.ToString(value, true);
            }
        }
    }

    #endregion
}
