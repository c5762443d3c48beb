/// <summary>
/// Drives the main-window tutorial. It looks up six function buttons on the given window, sets each
/// to the "normal" or "gray" state, and runs one GuideAgent at a time for the step held in the
/// inherited state field. Start picks the step, forcing meridian once the player's level is above
/// 5, and calls the matching guide method. Each guide method builds a new agent in ga with awake
/// and sleep checks plus an action that opens a UIGuide tip, then calls Standby. The agent's
/// Welldone advances state and starts the next method, in the order m_guide0, m_guide1, m_guide1_1,
/// m_guide2, m_guide2_1, m_guide3.
/// </summary>
public class Guide4UIMain : GuideBase {

    private UIButton m_btnPlayer;
    private UIButton m_btnMeridian;
    private UIButton m_btnWorld;
    private UIButton m_btnImmortal;
    private UIButton m_btnElixir;
    private UIButton m_btnXueYu;

    private GuideAgent ga;

    public Guide4UIMain(Window uimain) : base(GuideType.UIMain)
    {
        // Each lookup is a child path under the window's transform. Every state change below is
        // guarded by a null check, so a missing child path leaves that button unchanged.
        m_btnPlayer = uimain.transform.GetChild<UIButton>("FunctionalList/Player");
        m_btnMeridian = uimain.transform.GetChild<UIButton>("FunctionalList/Meridian");
        m_btnWorld = uimain.transform.GetChild<UIButton>("FunctionalList/World");
        m_btnImmortal = uimain.transform.GetChild<UIButton>("FunctionalList/Immortal");
        m_btnElixir = uimain.transform.GetChild<UIButton>("FunctionalList/Elixir");
        m_btnXueYu = uimain.transform.GetChild<UIButton>("FunctionalList/XueYu");   
    }

    /// <summary>
    /// Opens or grays the World, Immortal and XueYu buttons by level. A positive SamsaraCount opens
    /// all three whatever the level. Otherwise each is compared on its own with its core's
    /// OpenLevel: level 10 against an OpenLevel of 15 leaves that button gray, and against 10 turns
    /// it normal. The other three buttons are not touched here.
    /// </summary>
    public void CheckFeature(long level)
    {
        if (Player.Current.SamsaraCount > 0)
        {
            if (m_btnWorld != null)
            {
                m_btnWorld.CurState = "normal";
            }
            if (m_btnImmortal != null)
            {
                m_btnImmortal.CurState = "normal";
            }
            if (m_btnXueYu != null)
            {
                m_btnXueYu.CurState = "normal";
            }
        }
        else
        {
            if (level >= WorldCore.Instance.OpenLevel)
            {
                if (m_btnWorld != null)
                {
                    m_btnWorld.CurState = "normal";
                }
            }
            else
            {
                if (m_btnWorld != null)
                {
                    m_btnWorld.CurState = "gray";
                }
            }

            if (level >= ImmortalCore.Instance.OpenLevel)
            {
                if (m_btnImmortal != null)
                {
                    m_btnImmortal.CurState = "normal";
                }
            }
            else
            {
                if (m_btnImmortal != null)
                {
                    m_btnImmortal.CurState = "gray";
                }
            }

            if (level >= XueYuCore.Instance.OpenLevel)
            {
                if (m_btnXueYu != null)
                {
                    m_btnXueYu.CurState = "normal";
                }
            }
            else
            {
                if (m_btnXueYu != null)
                {
                    m_btnXueYu.CurState = "gray";
                }
            }
        }
    }

    public override void Start()
    {
        // Players above level 5 skip the tutorial. The step is forced to meridian, so a level 6
        // player lands in the last branch, where every button is opened or level-gated by
        // CheckFeature.
        if (Player.Current.Level > 5)
        {
            state = GuideStep.meridian;
        }

        // The qigong and skill branches gray all six buttons so the guided tap is the only way
        // forward. They differ only in which guide they start.
        if (state == GuideStep.qigong)
        {
            // 入口
            if (m_btnPlayer != null)
            {
                m_btnPlayer.CurState = "gray";
            }
            if (m_btnMeridian != null)
            {
                m_btnMeridian.CurState = "gray";
            }
            if (m_btnWorld != null)
            {
                m_btnWorld.CurState = "gray";
            }
            if (m_btnImmortal != null)
            {
                m_btnImmortal.CurState = "gray";
            }
            if (m_btnElixir != null)
            {
                m_btnElixir.CurState = "gray";
            }
            if (m_btnXueYu != null)
            {
                m_btnXueYu.CurState = "gray";
            }

            // Starts at the first guide, the two-tap practice prompt.
            m_guide0();
        }
        else if (state == GuideStep.skill)
        {
            // 主界面引导
            if (m_btnPlayer != null)
            {
                m_btnPlayer.CurState = "gray";
            }
            if (m_btnMeridian != null)
            {
                m_btnMeridian.CurState = "gray";
            }
            if (m_btnWorld != null)
            {
                m_btnWorld.CurState = "gray";
            }
            if (m_btnImmortal != null)
            {
                m_btnImmortal.CurState = "gray";
            }
            if (m_btnElixir != null)
            {
                m_btnElixir.CurState = "gray";
            }
            if (m_btnXueYu != null)
            {
                m_btnXueYu.CurState = "gray";
            }

            // Resumes at the skill guide, which reopens the Player button once enough Dao is held.
            m_guide1();
        }
        else if (state == GuideStep.skill_learn)
        {
            // A saved skill_learn step opens the Player button and leaves World and Immortal in
            // whatever state they already had. It resumes at the meridian guide, not at
            // m_guide1_1.
            if (m_btnPlayer != null)
            {
                m_btnPlayer.CurState = "normal";
            }
            if (m_btnMeridian != null)
            {
                m_btnMeridian.CurState = "gray";
            }
            if (m_btnElixir != null)
            {
                m_btnElixir.CurState = "gray";
            }
            if (m_btnXueYu != null)
            {
                m_btnXueYu.CurState = "gray";
            }

            m_guide2();
        }
        else if (state == GuideStep.meridian)
        {
            if (m_btnPlayer != null)
            {
                m_btnPlayer.CurState = "normal";
            }
            if (m_btnMeridian != null)
            {
                m_btnMeridian.CurState = "normal";
            }
            if (m_btnElixir != null)
            {
                m_btnElixir.CurState = "normal";
            }
            if (m_btnXueYu != null)
            {
                m_btnXueYu.CurState = "normal";
            }

            // Applies the level gates last, so the three gated buttons follow OpenLevel rather
            // than the blanket "normal" above.
            CheckFeature(Player.Current.Level);
        }
    }

    /// <summary>
    /// 引导打坐
    /// </summary>
    private void m_guide0()
    {
        // This agent has no sleep checks, so it ends only through Done from the second tap in
        // Action.
        ga = new GuideAgent("uimain_tap");

        // Each awake check serves two callers. Standby passes null to test the current top window,
        // and a window message passes its sender, which must be a UIMain.
        ga.ToAwake("Window_Top", (msg) =>
        {
            if (msg == null)
            {
                if (WindowsRoot.TopWindow is UIMain)
                {
                    return true;
                }
            }
            else
            {
                Window win = msg.Sender as UIMain;
                if (win != null && win is UIMain)
                {
                    return true;
                }
            }

            return false;
        });

        ga.ToAwake("Window_Open", (msg) =>
        {
            if (msg == null)
            {
                if (WindowsRoot.TopWindow is UIMain)
                {
                    return true;
                }
            }
            else
            {
                Window win = msg.Sender as UIMain;
                if (win != null && win is UIMain)
                {
                    return true;
                }
            }

            return false;
        });

        // Two taps are needed. The first tap's handler opens UIGuide again with a second tip, and
        // only the second tap calls Done, which leads to Welldone.
        ga.Action = () =>
        {
            UIGuide win = WindowsRoot.Open<UIGuide>();
            win.Tips("点击开始修炼");
            win.OnTap = () =>
            {
                win = WindowsRoot.Open<UIGuide>();
                win.Tips("再次点击修炼");
                win.OnTap = ga.Done;

            };
        };

        // Runs inside this agent's sleep, so ga is replaced by the skill guide's agent before the
        // role bubble is shown. The bubble is skipped if UIMain is not open.
        ga.Welldone = () =>
        {
            // 进入下一步
            state = GuideStep.skill;
            m_guide1();

            UIMain win = WindowsRoot.GetOpened<UIMain>();
            if (win != null)
            {
                win.RoleBubble("点我继续进行修炼哦");
            }
        };

        ga.Standby();
    }

    /// <summary>
    /// 引导修炼心法
    /// </summary>
    private void m_guide1()
    {
        // The first skill's cost is read once before the checks are built and captured by all
        // three of them, so this agent compares against that value for its whole life.
        ga = new GuideAgent("uimain_tap");
        
        // 心法信息
        var skillInfoArr = PlayerSkillCore.Instance.GetAllSkillInfo();

        // 需要道行
        XNumber needDao = skillInfoArr[0].LevelUpCost;

        // Awakes only when UIMain is on top and CurDao has reached needDao. With needDao 100 and
        // CurDao 80, it stays idle until Dao reaches 100.
        ga.ToAwake("Window_Top", (msg) =>
        {
            if (msg == null)
            {
                if (!(WindowsRoot.TopWindow is UIMain))
                {
                    return false;
                }
            }
            else
            {
                Window win = msg.Sender as UIMain;
                if (win == null || !(win is UIMain))
                {
                    return false;
                }
            }

            XNumber curDao = Player.Current.CurDao;
            if (curDao >= needDao)
            {
                return true;
            }

            return false;
        });

        ga.ToAwake("Window_Open", (msg) =>
        {
            if (msg == null)
            {
                if (!(WindowsRoot.TopWindow is UIMain))
                {
                    return false;
                }
            }
            else
            {
                Window win = msg.Sender as UIMain;
                if (win == null || !(win is UIMain))
                {
                    return false;
                }
            }

            XNumber curDao = Player.Current.CurDao;
            if (curDao >= needDao)
            {
                return true;
            }

            return false;
        });



        // Covers Dao gained while the main window stays on top, when no window message would fire.
        // Standby's null message also reaches this check, which reads the top window directly.
        ga.ToAwake("Player_OnAddDao", (msg) =>
        {
            // 判断是否在主界面
           
            if (!(WindowsRoot.TopWindow is UIMain))
            {
                return false;
            }

            XNumber curDao = Player.Current.CurDao;
            if (curDao >= needDao)
            {
                return true;
            }

            return false;
        });

        // Opens the Player button that Start grayed and points the tip at it. Tapping the tip
        // calls Done.
        ga.Action = () =>
        {
            if (m_btnPlayer != null)
            {
                m_btnPlayer.CurState = "normal";
            }
            UIGuide win = WindowsRoot.Open<UIGuide>();
            win.Tips("学习心法");
            win.Target = m_btnPlayer.transform;
            win.OnTap = ga.Done;

        };

        // Records skill_learn before starting the panel guide. A later Start at that step goes on
        // to m_guide2.
        ga.Welldone = () =>
        {
            state = GuideStep.skill_learn;
            m_guide1_1();
        };

        ga.Standby();
    }

    /// <summary>
    /// 检查心法界面
    /// </summary>
    private void m_guide1_1()
    {
        // One local panel is shared by the awake check, the sleep check and KeepAction. Whichever
        // check ran last decides which panel KeepAction searches.
        ga = new GuideAgent("uimain_skill_learn");

        PanelManager panel = null;

        // A MainUI_ShowPanel message carries the panel in Param[0] and a shown flag in Param[1],
        // parsed from its string form. Without a message, the check reads UIMain's current panel.
        // It awakes only when the panel named Player is shown.
        ga.ToAwake("MainUI_ShowPanel", (msg) =>
        {
            if (msg != null)
            {
                panel = msg.Param[0] as PanelManager;
                if (panel == null || panel.name != "Player")
                {
                    return false;
                }
                return bool.Parse(msg.Param[1].ToString());
            }

            UIMain win = WindowsRoot.GetOpened<UIMain>();
            if (win == null)
            {
                return false;
            }

            panel = win.CurPanel;
            if (panel == null)
            {
                return false;
            }

            return panel.name == "Player";
        });

        // Mirrors the awake check: sleep when another panel is reported, when the Player panel is
        // hidden, or when UIMain or its current panel is gone. Sleeping this way also runs
        // Welldone, so leaving the panel moves on to m_guide2 just as a tap would.
        ga.ToSleep("MainUI_ShowPanel", (msg) =>
        {
            if (msg != null)
            {
                panel = msg.Param[0] as PanelManager;
                if (panel == null || panel.name != "Player")
                {
                    return true;
                }
                return !bool.Parse(msg.Param[1].ToString());
            }

            UIMain win = WindowsRoot.GetOpened<UIMain>();
            if (win == null)
            {
                return true;
            }

            panel = win.CurPanel;
            if (panel == null)
            {
                return true;
            }

            return panel.name != "Player";
        });

        // The first scroll item's button may not exist yet when the panel opens. Returning 2 makes
        // the agent call this again on the next tick, and returning 0 after the tip is opened
        // stops the retries.
        ga.KeepAction = () =>
        {
            if (panel == null)
            {
                return 2;
            }

            XScrollView sv = panel.transform.GetChild<XScrollView>("ScrollView");
            if (sv == null)
            {
                return 2;
            }

            // Only the first item of the list is guided.
            XScrollItem item = sv.Get(0);
            if (item == null || item.UI == null)
            {
                return 2;
            }

            var btn = item.UI.transform.GetChild<UIButton>("UIButton");

            if (btn == null)
            {
                return 2;
            }

            UIGuide win = WindowsRoot.Open<UIGuide>();
            win.Tips("学习心法");
            win.Target = btn.transform;
            win.OnTap = ga.Done;

            return 0;
        };

        // Runs on any sleep, whether from the tip tap or from the panel closing.
        ga.Welldone = () =>
        {
            m_guide2();
        };

        ga.Standby();
    }

    /// <summary>
    /// 引导打通经脉
    /// </summary>
    private void m_guide2()
    {
        ga = new GuideAgent("uimain_tap");

        // 经脉信息
        var meridianInfoArr = MeridianCore.Instance.GetAllMeridianInfo();
        // An already unlocked first meridian means this step is finished. The guide opens the
        // Meridian button and goes straight to the elixir step, without putting the agent built
        // above on standby.
        if (!meridianInfoArr[0].IsLock)
        {
            if (m_btnMeridian != null)
            {
                m_btnMeridian.CurState = "normal";
            }
            state = GuideStep.meridian;
            m_guide3();
            return;
        }

        // 需要道行
        XNumber needDao = meridianInfoArr[0].LevelUpCost;

        // Uses the same Dao gate as the skill guide, checked against the first meridian's
        // LevelUpCost.
        ga.ToAwake("Window_Top", (msg) =>
        {
            if (msg == null)
            {
                if (!(WindowsRoot.TopWindow is UIMain))
                {
                    return false;
                }
            }
            else
            {
                Window win = msg.Sender as UIMain;
                if (win == null || !(win is UIMain))
                {
                    return false;
                }
            }

            XNumber curDao = Player.Current.CurDao;
            if (curDao >= needDao)
            {
                return true;
            }

            return false;
        });

        ga.ToAwake("Window_Open", (msg) =>
        {
            if (msg == null)
            {
                if (!(WindowsRoot.TopWindow is UIMain))
                {
                    return false;
                }
            }
            else
            {
                Window win = msg.Sender as UIMain;
                if (win == null || !(win is UIMain))
                {
                    return false;
                }
            }

            XNumber curDao = Player.Current.CurDao;
            if (curDao >= needDao)
            {
                return true;
            }

            return false;
        });

        ga.ToAwake("Player_OnAddDao", (msg) =>
        {
            // 判断是否在主界面

            if (!(WindowsRoot.TopWindow is UIMain))
            {
                return false;
            }

            XNumber curDao = Player.Current.CurDao;
            if (curDao >= needDao)
            {
                return true;
            }

            return false;
        });

        // Opens the Meridian button and points the tip at it.
        ga.Action = () =>
        {
            if (m_btnMeridian != null)
            {
                m_btnMeridian.CurState = "normal";
            }
            UIGuide win = WindowsRoot.Open<UIGuide>();
            win.Tips("打通经脉");
            win.Target = m_btnMeridian.transform;
            win.OnTap = ga.Done;

        };

        // Records meridian before the panel step. Start treats meridian as the final state and
        // only applies button states for it.
        ga.Welldone = () =>
        {
            state = GuideStep.meridian;
            m_guide2_1();
        };

        ga.Standby();
    }

    /// <summary>
    /// 引导进入经脉
    /// </summary>
    private void m_guide2_1()
    {
        // Uses the same panel-following pattern as m_guide1_1, matching the panel named Meridian
        // and ending in m_guide3.
        ga = new GuideAgent("uimain_skill_learn");

        PanelManager panel = null;

        ga.ToAwake("MainUI_ShowPanel", (msg) =>
        {
            if (msg != null)
            {
                panel = msg.Param[0] as PanelManager;
                if (panel == null || panel.name != "Meridian")
                {
                    return false;
                }
                return bool.Parse(msg.Param[1].ToString());
            }

            UIMain win = WindowsRoot.GetOpened<UIMain>();
            if (win == null)
            {
                return false;
            }

            panel = win.CurPanel;
            if (panel == null)
            {
                return false;
            }

            return panel.name == "Meridian";
        });

        ga.ToSleep("MainUI_ShowPanel", (msg) =>
        {
            if (msg != null)
            {
                panel = msg.Param[0] as PanelManager;
                if (panel == null || panel.name != "Meridian")
                {
                    return true;
                }
                return !bool.Parse(msg.Param[1].ToString());
            }

            UIMain win = WindowsRoot.GetOpened<UIMain>();
            if (win == null)
            {
                return true;
            }

            panel = win.CurPanel;
            if (panel == null)
            {
                return true;
            }

            return panel.name != "Meridian";
        });

        // Retries every tick until the Meridian panel's first item button exists, then shows the
        // tip once.
        ga.KeepAction = () =>
        {
            if (panel == null)
            {
                return 2;
            }

            XScrollView sv = panel.transform.GetChild<XScrollView>("ScrollView");
            if (sv == null)
            {
                return 2;
            }

            XScrollItem item = sv.Get(0);
            if (item == null || item.UI == null)
            {
                return 2;
            }

            var btn = item.UI.transform.GetChild<UIButton>("UIButton");

            if (btn == null)
            {
                return 2;
            }

            UIGuide win = WindowsRoot.Open<UIGuide>();
            win.Tips("打通经脉");
            win.Target = btn.transform;
            win.OnTap = ga.Done;

            return 0;
        };

        ga.Welldone = () =>
        {
            m_guide3();
        };

        ga.Standby();
    }

    /// <summary>
    /// Final step: it only enables the Elixir button. No agent is created here, so ga keeps the
    /// last one built.
    /// </summary>
    private void m_guide3()
    {
        // 引导使用丹药
        if (m_btnElixir != null)
        {
            m_btnElixir.CurState = "normal";
        }
    }
}
