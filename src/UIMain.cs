/*
 * Drives the main in-game HUD window. It looks up child UI elements by path the first time they
 * are needed and keeps them. Change-checking setters push level, experience, dao, power and gold
 * values into those elements. OnInit runs first: it translates the text keys, builds the
 * functional panels into m_panels, gives the panel buttons a normal/selected/locked state machine
 * and subscribes to MessageCenter events. OnOpen then binds the scene view and buff events. After
 * that the scene calls OnUpdateLevelInfo, OnUpdateLevelExp, OnThunder, OnLevelEnd and the other
 * On* methods, while Update runs the per-frame scale, fly and bubble-fade animations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class UIMain : Window
{
    /// <summary>
    /// Each of these static fields starts as a language key, and m_initWord replaces it with the
    /// translated text. Most of the results are then used as string.Format patterns, so a
    /// translation must keep the placeholders the callers fill in. One example is {0} for the level
    /// number.
    /// </summary>
    private static string sys_main_level_num = "sys_main_level_num";
    private static string sys_main_bl_not_world = "sys_main_bl_not_world";
    private static string sys_main_bl_not_imm = "sys_main_bl_not_imm";
    private static string sys_main_bl_not_xy = "sys_main_bl_not_xy";
    private static string sys_main_bl_not_lv = "sys_main_bl_not_lv";
    private static string sys_main_bl_new_imm = "sys_main_bl_new_imm";
    private static string sys_main_bl_imm_levelup = "sys_main_bl_imm_levelup";
    private static string sys_main_bl_skill_levelup = "sys_main_bl_skill_levelup";
    private static string sys_main_bl_skill_new = "sys_main_bl_skill_new";
    private static string sys_main_bl_mrd_levelup = "sys_main_bl_mrd_levelup";
    private static string sys_main_bl_mrd_new = "sys_main_bl_mrd_new";
    private static string sys_main_bl_mrd_skill = "sys_main_bl_mrd_skill";
    private static string sys_main_box_sam = "sys_main_box_sam";
    private static string sys_main_bl_more_level = "sys_main_bl_more_level";
    private static string sys_main_bl_mrd_hurt = "sys_main_bl_mrd_hurt";
    private static string sys_main_bl_thd_good = "sys_main_bl_thd_good";
    private static string sys_main_bl_thd_def = "sys_main_bl_thd_def";
    private static string sys_main_bl_thd_faild = "sys_main_bl_thd_faild";
    private static string sys_main_tips_phase_add = "sys_main_tips_phase_add";
    private static string sys_main_btn_choke_cancel = "sys_main_btn_choke_cancel";
    private static string sys_main_txt_thunder_desc = "sys_main_txt_thunder_desc";
    private static string sys_main_spells_desc = "sys_main_spells_desc";
    /// <summary>
    /// Pairs a float time with an XNumber value.
    /// </summary>
    private struct RunInfo
    {
        public float time;
        public XNumber value;

        public RunInfo(float t, XNumber v)
        {
            time = t;
            value = v;
        }
    }
    #region UI attributes
    /// <summary>
    /// Starts at -1 so that the first real level always differs from it and gets written to the
    /// text. Every setter below follows the same pattern. It returns early when the value is
    /// unchanged, finds its UI element by path once and caches it, and skips the write quietly if
    /// that element is absent.
    /// </summary>
    private long __curlevel = -1;
    public long CurLevel
    {
        set
        {
            if (__curlevel == value)
                return;

            __curlevel = value;
            if (__tx_curLevel == null)
                __tx_curLevel = UnityEx.GetChild<Text>(transform, "PlayerInfo/Level");

            if (__tx_curLevel != null)
            {
                // After translation, sys_main_level_num is a format pattern, and the level fills
                // its {0}.
                var str = string.Format(sys_main_level_num, value);
                __tx_curLevel.text = str;
            }
        }
    }

    private XNumber __lvDao = -1;
    public XNumber LevelExp
    {
        set
        {
            if (__lvDao == value)
                return;

            __lvDao = value;

            if (__tx_lvDao == null)
                __tx_lvDao = UnityEx.GetChild<Text>(transform, "Stage/Bar/Exp");

            if (__tx_lvDao != null)
                __tx_lvDao.text = ShowNumber.ToString(value < 0 ? 0 : XNumber.Ceiling(value), true);
        }
    }

    private string __daoName = string.Empty;
    public string DaoName
    {
        set
        {
            if (__daoName == value)
                return;

            __daoName = value;
            if (__tx_daoName == null)
                __tx_daoName = UnityEx.GetChild<Text>(transform, "Title/Title");

            if (__tx_daoName != null)
                __tx_daoName.text = value;
        }
    }

    private string __processName = string.Empty;
    public string ProcessName
    {
        set
        {
            if (__processName == value)
                return;

            __processName = value;

            if (__tx_processName == null)
                __tx_processName = UnityEx.GetChild<Text>(transform, "PlayerInfo/Title1");

            if (__tx_processName != null)
                __tx_processName.text = value;
        }
    }

    private XNumber __DaoNum = -1;
    public XNumber DaoNum
    {
        set
        {
            if (__DaoNum == value)
                return;

            __DaoNum = value;

            if (__tx_DaoNum == null)
                __tx_DaoNum = UnityEx.GetChild<Text>(transform, "Dao/Num");

            if (__tx_DaoNum != null)
                __tx_DaoNum.text = ShowNumber.ToString(value, true);
        }
    }

    /// <summary>
    /// Starts at -1, so the first assignment of 0 still counts as a change.
    /// </summary>
    private float __lvTime = -1;
    public float LevelTime
    {
        set
        {
            if (__lvTime == value)
                return;

            __lvTime = value;
            if (__tx_lvTime == null)
                __tx_lvTime = UnityEx.GetChild<Text>(transform, "Stage/TimeBar/Time");

            if (__tx_lvTime != null)
                __tx_lvTime.text = value.ToString("f2") + "秒";
        }
    }

    /// <summary>
    /// The value feeds Image.fillAmount, which covers 0 (empty) to 1 (full). OnUpdateLevelInfo and
    /// OnUpdateLevelExp pass CurExp / Exp.
    /// </summary>
    private float __expPercent = -1;
    public float ExpPercent
    {
        set
        {
            if (__expPercent == value)
                return;

            __expPercent = value;

            if (__im_expPercent == null)
                __im_expPercent = UnityEx.GetChild<Image>(transform, "Stage/Bar/Process");

            if (__im_expPercent == null)
                return;

            __im_expPercent.fillAmount = value;
        }
    }

    /// <summary>
    /// Returns the world position of the experience fill's leading edge, at the bar's bottom edge.
    /// The offset is measured from the rect's centre. For a bar 200 wide and 20 high at fill 0.75,
    /// x = 200 × (0.75 − 0.5) = 50 and y = −10. That local point is then converted through
    /// UIToWorldPoint. If the bar cannot be found, it returns Vector2.zero.
    /// </summary>
    public Vector2 GetExpCurPos()
    {
        if (__im_expPercent == null)
            __im_expPercent = UnityEx.GetChild<Image>(transform, "Stage/Bar/Process");

        if (__im_expPercent == null)
            return Vector2.zero;

        var rect = __im_expPercent.rectTransform.rect;
        var pos = rect.size;
        pos.x = pos.x * (__im_expPercent.fillAmount - 0.5f);
        pos.y = -pos.y * 0.5f;
        return UIToWorldPoint(pos, __im_expPercent.rectTransform);
    }

    private float __timePercent = -1;
    public float TimePercent
    {
        set
        {
            if (__timePercent == value)
                return;

            __timePercent = value;

            if (__im_timePercent == null)
                __im_timePercent = UnityEx.GetChild<Image>(transform, "Stage/TimeBar/Process");

            if (__im_timePercent == null)
                return;

            // A value of zero or less hides the whole time-bar parent instead of showing an empty
            // fill. OnUpdateLevelInfo passes 0 for every level that is not a timed boss level.
            if (value <= 0)
            {
                __im_timePercent.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                __im_timePercent.transform.parent.gameObject.SetActive(true);
                __im_timePercent.fillAmount = value;
            }
        }
    }

    /// <summary>
    /// Like the other setters it starts at -1 to force the first write. Unlike the text setters
    /// above, it dereferences the found Text without a null check.
    /// </summary>
    private XNumber __basePower = -1.0f;
    public XNumber BasePower
    {
        set
        {
            if (__basePower == value)
                return;

            __basePower = value;

            if (__tx_basePower == null)
                __tx_basePower = UnityEx.GetChild<Text>(transform, "PowerInfo/Base/Num");

            __tx_basePower.text = ShowNumber.ToString(value, true);
        }
    }

    private XNumber __meriPower = -1.0f;
    public XNumber MeridianPower
    {
        set
        {
            if (__meriPower == value)
                return;

            __meriPower = value;

            if (__tx_meriPower == null)
                __tx_meriPower = UnityEx.GetChild<Text>(transform, "PowerInfo/Skill/Num");

            __tx_meriPower.text = ShowNumber.ToString(value, true);

        }
    }

    /// <summary>
    /// Nothing is cached here: every assignment looks up the head image and loads the sprite
    /// through ResourceMgr. If either is missing, the old sprite stays.
    /// </summary>
    public string Icon
    {
        set
        {
            Image playerIcon = UnityEx.GetChild<Image>(transform, "PlayerInfo/Head");
            Sprite iconResource = ResourceMgr.Load<Sprite>(value);
            if (playerIcon != null && iconResource != null)
                playerIcon.sprite = iconResource;
        }
    }

    public string Name
    {
        set
        {
            Text txtPlayerName = UnityEx.GetChild<Text>(transform, "PlayerInfo/Name");
            if (txtPlayerName != null)
                txtPlayerName.text = value;
        }
    }

    private Text m_goldCount;
    /// <summary>
    /// There is no equality check, so every assignment rewrites the text. Callers pass
    /// Player.Current.Gold cast to int.
    /// </summary>
    public int Gold
    {
        set
        {
            if (m_goldCount == null)
                m_goldCount = UnityEx.GetChild<Text>(transform, "Gold/Num");

            m_goldCount.text = value.ToString();
        }
    }
    #endregion

    // 帧率功能
    private Text __tx_FPS;
    /// <summary>
    /// Update assigns this every frame from GameFPS.FPS, shown with two decimals.
    /// </summary>
    private float FPS
    {
        set
        {
            if (__tx_FPS == null)
                __tx_FPS = UnityEx.GetChild<Text>(transform, "FPS");

            if (__tx_FPS != null)
                __tx_FPS.text = "FPS:" + value.ToString("f2");
        }
    }
    // 增加金币
    void m_showAddGoldUI()
    {
        WindowsRoot.Open<UICharge>( 1);
    }
    #region i18n translate
    static bool s_initedWord = false;
    /// <summary>
    /// s_initedWord is static, so the translation runs once per process however many UIMain
    /// instances are created. A second pass would look up the already-translated text as if it were
    /// a key.
    /// </summary>
    private void m_initWord()
    {
        if (s_initedWord)
            return;
        s_initedWord = true;

        sys_main_level_num = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_level_num);
        sys_main_bl_not_world = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_not_world);
        sys_main_bl_not_imm = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_not_imm);
        sys_main_bl_not_xy = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_not_xy);
        sys_main_bl_not_lv = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_not_lv);
        sys_main_bl_new_imm = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_new_imm);
        sys_main_bl_imm_levelup = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_imm_levelup);
        sys_main_bl_skill_levelup = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_skill_levelup);
        sys_main_bl_skill_new = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_skill_new);
        sys_main_bl_mrd_levelup = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_mrd_levelup);
        sys_main_bl_mrd_new = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_mrd_new);
        sys_main_bl_mrd_skill = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_mrd_skill);
        sys_main_box_sam = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_box_sam);
        sys_main_bl_more_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_more_level);
        sys_main_bl_mrd_hurt = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_mrd_hurt);
        sys_main_bl_thd_good = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_thd_good);
        sys_main_bl_thd_def = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_thd_def);
        sys_main_tips_phase_add = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_tips_phase_add);
        sys_main_btn_choke_cancel = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_btn_choke_cancel);
        sys_main_txt_thunder_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_txt_thunder_desc);

        sys_main_bl_thd_faild = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_bl_thd_faild);
        sys_main_spells_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_main_spells_desc);
    }
    #endregion
    #region WindowBase
    /// <summary>
    /// The order matters. Words are translated before any format call. The panel root is hidden
    /// before panels are added to it. If SkillButtonList is missing, the method returns false
    /// before any panel, button or message listener is set up.
    /// </summary>
    protected override bool OnInit()
    {
        m_initWord();
        // 功能界面
        m_functionalPanel = transform.Find("FunctionalPanel");
        m_functionalPanel.gameObject.SetActive(false);
        //// 功能按钮
        m_functionalButtons = transform.Find("FunctionalList");
        //// 渡劫按钮
        m_retryBtn = UnityEx.GetChild<UIButton>(transform, "Stage/Retry");
        // The retry button dispatches on its CurState. OnUpdateLevelInfo sets it to "retry" for a
        // failed level and to "cancel" for a boss level. Any other state does nothing.
        m_retryBtn.ClickAction = (string state) =>
        {
            if (state == "retry")
                MainSceneView.LevelRetry();
            else if (state == "cancel")
                MainSceneView.LevelCancel();
        };
        
        // 返回
        m_btnHome = UnityEx.GetChild<Button>(transform, "Home");
        if (m_btnHome != null)
        { m_btnHome.onClick.AddListener(() => { WindowsRoot.Open<UIHome>();}); }

        m_retryBtn.gameObject.SetActive(false);


        // 角色属性
        Button headButton = UnityEx.GetChild<Button>(transform, "PlayerInfo/Head");
        if (headButton != null)
        {
            // Hides the open functional panel before opening the player window, but leaves
            // m_currentPanel and IsBusy as they are.
            headButton.onClick.AddListener(() =>
            {
                if (m_currentPanel != null)
                    m_currentPanel.Hide();
                WindowsRoot.Open<UIPlayer1>();
            });
        }

        // 充值
        m_Gold = UnityEx.GetChild<Button>(transform, "Gold");
        if (m_Gold != null)
        {
            m_Gold.onClick.AddListener(m_showAddGoldUI);
        }

        // 技能
        Transform t = transform.Find("SkillButtonList");
        // Returning false here ends OnInit early, and base.OnInit is never reached.
        if (t == null)
            return false;

        m_skillButtons = t.gameObject.AddComponent<SkillButtonList>();
        m_skillButtons.Init();

        // 添加所有技能
        PlayerSkillInfo[] allskill = PlayerSkillCore.Instance.GetAllSkillInfo();
        for (int i = 0; i < allskill.Length; i++)
            m_skillButtons.AddSkill(allskill[i]);

        // 添加功能界面
        // 玩家
        t = m_functionalPanel.Find("Player");
        // Each panel is stored in m_panels under its GameObject name. The functional buttons look
        // panels up by their own names, so each button must be named like its panel: Player,
        // Meridian, World, Immortal or XueYu.
        if (t != null)
        {
            var panelPlayer = t.gameObject.AddComponent<PlayerSkillPanel>();
            panelPlayer.Init();
            m_panels.Add(t.name, panelPlayer);
            panelPlayer.Action_SkillLevelUp += on_skillLevelUp;
            panelPlayer.Action_SkillUnlock += on_skillUnlock;
            panelPlayer.Action_SkillLevelUpALL += on_skillLevelUpAll;
            panelPlayer.Action_Samsara += on_samsara;
            panelPlayer.OnClose = m_closeCurPanel;
            panelPlayer.Hide();
        }

        // 经脉
        t = m_functionalPanel.Find("Meridian");
        if (t != null)
        {
            var panelMeridian = t.gameObject.AddComponent<MeridianPanel>();
            panelMeridian.Init();
            m_panels.Add(t.name, panelMeridian);
            panelMeridian.Action_LevelUp += on_meridianLevelUp;
            panelMeridian.Action_LevelUpAll += on_meridianLevelUpAll;
            panelMeridian.Action_UnlockSkillAll += on_meridianUnlockSkillAll;
            panelMeridian.Action_EvolveAll += on_meridianEvolveAll;
            panelMeridian.Action_Unlock += on_meridianUnlock;
            panelMeridian.Action_UnlockSkill += on_meridianUnlockSkill;
            panelMeridian.OnClose = m_closeCurPanel;
            panelMeridian.Hide();
        }
        // 界面
        t = m_functionalPanel.Find("World");
        if (t != null)
        {
            var panelWorld = t.gameObject.AddComponent<WorldPanel>();
            panelWorld.Init();
            m_panels.Add(t.name, panelWorld);
            panelWorld.OnWorldProcess = m_worldProcess;
            panelWorld.OnClose = m_closeCurPanel;
            panelWorld.Hide();
        }
        // 仙体界面
        t = m_functionalPanel.Find("Immortal");
        if (t != null)
        {
            var panelImmortal = t.gameObject.AddComponent<ImmortalPanel>();
            panelImmortal.Init();
            m_panels.Add(t.name, panelImmortal);
            panelImmortal.Action_LevelUp += m_immortalLevelup;
            panelImmortal.Action_New += m_immortalNew;
            panelImmortal.OnClose = m_closeCurPanel;
            panelImmortal.Hide();
        }

        // 玄玉界面
        t = m_functionalPanel.Find("XueYu");
        if (t != null)
        {
            var panel = t.gameObject.AddComponent<XueYuPanel>();
            panel.Init();
            m_panels.Add(t.name, panel);
            panel.OnClose = m_closeCurPanel;
            panel.Hide();
        }
        // -------------------
        // true: OnInit runs while the window is still hidden (inactive)
        UIButton[] btns = m_functionalButtons.GetComponentsInChildren<UIButton>(true);
        if (btns != null)
        {
            for (int i = 0; i < btns.Length; ++i)
            {
                var btn = btns[i];
                // Every button is set to "normal" here. A button can end up in another state, such
                // as "gray", only if something else sets it. m_closeCurPanel preserves "gray".
                btn.CurState = "normal";
                var name = btns[i].name;
                // btn and name are declared inside the loop, so each closure keeps its own button.
                // "normal" opens the panel and turns any other selected button back to normal.
                // "selected" closes the panel again. Any other state is treated as locked and only
                // shows a bubble.
                btn.ClickAction = (state) =>
                {
                    if (state == "normal")
                    {
                        m_showPanel(name, true);

                        btn.CurState = "selected";
                        // 关掉其它界面
                        for (int ii = 0; ii < btns.Length; ++ii)
                        {
                            if (btn.name != btns[ii].name && btns[ii].CurState == "selected")
                                btns[ii].CurState = "normal";
                        }
                    }
                    else if (state == "selected")
                    {
                        m_showPanel(name, false);
                        btn.CurState = "normal";
                    }
                    else
                    {
                        // For World, Immortal and XueYu, the bubble fills in the OpenLevel from
                        // that feature's core. Other locked buttons get the generic message.
                        if (btn.name == "World")
                            RoleBubble(string.Format(sys_main_bl_not_world, WorldCore.Instance.OpenLevel));
                        else if (btn.name == "Immortal")
                            RoleBubble(string.Format(sys_main_bl_not_imm, ImmortalCore.Instance.OpenLevel));
                        else if (btn.name == "XueYu")
                        {
                            RoleBubble(string.Format(sys_main_bl_not_xy, XueYuCore.Instance.OpenLevel));
                        }
                        else
                        {
                            RoleBubble(sys_main_bl_not_lv);
                        }
                    }

                };
            }
        }



        m_closeCurPanel();
        // 监听道行变化事件
        MessageCenter.Instance.AddListener("Player_OnCostDao", m_daoListener);
        MessageCenter.Instance.AddListener("Player_OnAddDao", m_daoListener);
        MessageCenter.Instance.AddListener("Player_OnSubGold", m_goldListener);
        MessageCenter.Instance.AddListener("Player_OnAddGold", m_goldListener);
        MessageCenter.Instance.AddListener("Player_GoodsCount", m_goodsCountChange);
        MessageCenter.Instance.AddListener("Charge_OnSuccess", m_charge);
        MessageCenter.Instance.AddListener("Buff_OnStart", m_onbuff);
        MessageCenter.Instance.AddListener("Buff_OnEnd", m_onbuff);

        // 显示帧率
        gameObject.AddComponent<GameFPS>();

        // Shows the starting gold, because the gold listeners fire only on later changes.
        Gold = (int)Player.Current.Gold;


        Transform t1 = transform.Find("FlyExp");
        if (t1 != null)
            m_expFly = new PracticeExpFly(t1);

        m_chatBubble = UnityEx.GetChild<UIChatBubble>(transform, "UIChatBubble");

        m_collectDaoPanel = UnityEx.GetChild<RectTransform>(transform, "CollectDaoPanel");

        if (m_chatBubble != null)
            m_chatBubble.Init();

        //排行榜按钮
        m_btnLeaderboard = UnityEx.GetChild<Button>(transform, "Leaderboard");
        if (m_btnLeaderboard != null)
        {
            m_btnLeaderboard.onClick.AddListener(() =>
            {
                CommonGameServer.ShowLeaderboardUI();
            });
        }

        //每日元宝按钮
        m_btnDailySuangua = UnityEx.GetChild<Button>(transform, "DailySuangua");
        if (m_btnDailySuangua != null)
        {
            m_btnDailySuangua.onClick.AddListener(() =>
            {
                WindowsRoot.Open<UIActivity>();
            });
        }

        // 充值按钮
        m_btnCharge = UnityEx.GetChild<Button>(transform, "Shop");
        if (m_btnCharge != null)
        {
            m_btnCharge.onClick.AddListener(() =>
            {
                WindowsRoot.Open<UICharge>();
            });
        }

        m_vip = UnityEx.GetChild<UIButton>(transform, "Vip");
        if (m_vip != null)
        {
            // The VIP button is visible only when the VIP level is above 0. m_vipMessage
            // re-applies this rule whenever the VIP events fire.
            m_vip.gameObject.SetActive(VipCore.Instance.Level > 0);
            m_vip.ClickAction = (s) => 
            {
                WindowsRoot.Open<UIVIP>();                
            };
        }

        m_spellsPanel = UnityEx.GetChild<RectTransform>(transform, "Spells");
        if (m_spellsPanel != null)
            m_spellsPanel.gameObject.SetActive(false);


        m_initBuffIcons();

        // Registers the message name that m_showPanel and m_closeCurPanel send whenever a panel
        // opens or closes.
        MessageCenter.Instance.RegisterMessage("MainUI_ShowPanel");
        MessageCenter.Instance.AddListener("VIP_OnLevel", m_vipMessage);
        MessageCenter.Instance.AddListener("VIP_OnLoad", m_vipMessage);
        return base.OnInit();
    }

    /// <summary>
    /// Only hides the panel; m_currentPanel and IsBusy keep their values.
    /// </summary>
    protected override void OnBack()
    {
        if (CurPanel != null)
        {
            CurPanel.Hide();
        }
    }

    /// <summary>
    /// The message argument is never read, so OnOpen can call this with null. CurState receives the
    /// level as text, such as "3", so the button's states are named by VIP level.
    /// </summary>
    void m_vipMessage(GameMessage msg)
    {
        if (m_vip != null)
        {
            m_vip.gameObject.SetActive(VipCore.Instance.Level > 0);
            m_vip.CurState = VipCore.Instance.Level.ToString();
        }
    }


    void m_onbuff(GameMessage msg)
    {
        if (m_skillButtons != null)
            m_skillButtons.Refresh();
    }

    // 充值成功
    void m_charge(GameMessage msg)
    {
        // 刷新金币
        Gold = (int)Player.Current.Gold;
    }

    /// <summary>
    /// Param[0] is expected to be a GoodsItem. The gold text is redrawn only when the changed item
    /// is the gold item.
    /// </summary>
    void m_goodsCountChange(GameMessage msg)
    {
        var goods = msg.Param[0] as GoodsItem;
        if (goods.ID == GoodsManager.Instance.GoldID)
            Gold = (int)Player.Current.Gold;
    }

    /// <summary>
    /// Does nothing if no panel is open. Otherwise it resets every non-gray button to normal,
    /// broadcasts MainUI_ShowPanel with false for the closing panel, hides the panel root, brings
    /// back and refreshes the skill bar, and clears IsBusy. Unlike OnInit, GetComponentsInChildren
    /// is called here without true, so inactive buttons are skipped.
    /// </summary>
    private void m_closeCurPanel()
    {
        if (m_currentPanel == null)
            return;

        UIButton[] btns = m_functionalButtons.GetComponentsInChildren<UIButton>();
        if (btns != null)
        {
            for (int i = 0; i < btns.Length; ++i)
            {
                var btn = btns[i];
                if (btn.CurState != "gray")
                    btn.CurState = "normal";
            }
        }

        MessageCenter.Instance.SendMessage(this, "MainUI_ShowPanel", m_currentPanel, false);
        m_currentPanel = null;
        m_functionalPanel.gameObject.SetActive(false);
        m_skillButtons.gameObject.SetActive(true);
        m_skillButtons.Refresh();
        IsBusy = false;
    }

    void m_daoListener(GameMessage msg)
    {
        OnUpdateDaoInfo();
    }

    void m_goldListener(GameMessage msg)
    {
        Gold = (int)Player.Current.Gold;
    }

    /// <summary>
    /// Undoes the buff subscriptions made in OnOpen. The MessageCenter listeners added in OnInit
    /// stay in place.
    /// </summary>
    protected override void OnClose()
    {
        BuffCore.Instance.OnBuffStart -= m_addBuff;
        BuffCore.Instance.OnBuffStop -= m_delBuff;
    }

    protected override bool OnOpen(object[] param)
    {
        this.Name = Player.Current.Name;
        Icon = Player.Current.Icon;
        // Null if the first parameter is missing or is not a MainSceneView. RoleBubble and the
        // retry button both use this field.
        MainSceneView = GetParamAt(param, 0) as MainSceneView;
        MeridianPower = MeridianCore.Instance.TotalMeridianValue;
        // Each handler is removed before it is added again, so repeated opens never attach it
        // twice. Removing a handler that is not attached is a no-op for C# events.
        BuffCore.Instance.OnBuffStart -= m_addBuff;
        BuffCore.Instance.OnBuffStop -= m_delBuff;
        BuffCore.Instance.OnBuffStart += m_addBuff;
        BuffCore.Instance.OnBuffStop += m_delBuff;
        m_vipMessage(null);
        if (m_skillButtons != null)
            m_skillButtons.gameObject.SetActive(true);
        // A fresh guide is created and started on every open. OnNewLevel hands it each new level.
        m_guide = new Guide4UIMain(this);
        m_guide.Start();

        return true;
    }

    #region 仙录协调
    void m_immortalNew(ImmortalInfo info)
    {
        OnRefresh();
        RoleBubble(string.Format(sys_main_bl_new_imm, info.Name));
    }

    void m_immortalLevelup(ImmortalInfo info)
    {
        OnRefresh();
        RoleBubble(string.Format(sys_main_bl_imm_levelup, info.Name));
    }
    #endregion

    #region 世界协调
    /// <summary>
    /// Base power can only be updated once OnUpdatePracticeInfo has stored practice info. Meridian
    /// power is always re-read from MeridianCore.
    /// </summary>
    private void m_worldProcess(WorldInfo info)
    {
        // 更新基础仙力
        if (m_pracitceInfo != null)
            BasePower = m_pracitceInfo.BaseValue;

        MeridianPower = MeridianCore.Instance.TotalMeridianValue;

    }
    #endregion

    /// <summary>
    /// Besides redrawing powers, name and icon, this refreshes the open panel. The immortal
    /// handlers call it after a level-up or a new immortal.
    /// </summary>
    protected override void OnRefresh()
    {
        base.OnRefresh();
        // 更新基础仙力
        if (m_pracitceInfo != null)
            BasePower = m_pracitceInfo.BaseValue;

        MeridianPower = MeridianCore.Instance.TotalMeridianValue;

        if (m_currentPanel != null)
        {
            m_currentPanel.Refresh();
        }

        this.Name = Player.Current.Name;
        Icon = Player.Current.Icon;
    }
    #endregion
    #region Logic

    private PracticeInfo m_pracitceInfo;
    private LevelInfo m_level;

    private Dictionary<string, PanelManager> m_panels = new Dictionary<string, PanelManager>();

    /// <summary>
    /// True while a functional panel or the spells view is open. It is set by m_showPanel,
    /// m_closeCurPanel and ShowSpells.
    /// </summary>
    public bool IsBusy { get; private set; }


    public PanelManager CurPanel { get { return m_currentPanel; } }

    /// <summary>
    /// Maps 0 to Player, 1 to Meridian, 2 to World and 3 to Immortal. Any other index, XueYu
    /// included, does nothing.
    /// </summary>
    public void ShowPanel(int index)
    {
        if (index == 0)
            m_showPanel("Player", true);
        else if (index == 1)
            m_showPanel("Meridian", true);
        else if (index == 2)
            m_showPanel("World", true);
        else if (index == 3)
            m_showPanel("Immortal", true);
    }

    /// <summary>
    /// If the name is not in m_panels, only IsBusy is cleared. When showing, it hides a different
    /// panel that is already open, shows the selected one, makes it current, turns on the panel
    /// root, hides the skill bar and broadcasts MainUI_ShowPanel. When hiding, it only hides that
    /// panel and broadcasts. In both cases IsBusy then matches bshow.
    /// </summary>
    private void m_showPanel(string name, bool bshow)
    {
        PanelManager selectedPanel;
        if (m_panels.TryGetValue(name, out selectedPanel))
        {
            if (bshow)
            {
                if (m_currentPanel != null && m_currentPanel != selectedPanel)
                {
                    m_currentPanel.Hide();
                }

                selectedPanel.Show();
                m_currentPanel = selectedPanel;
                
                if (m_functionalPanel != null)
                    m_functionalPanel.gameObject.SetActive(true);
		// 技能按钮隐藏
                if (m_skillButtons != null)
                    m_skillButtons.gameObject.SetActive(false);

                MessageCenter.Instance.SendMessage(this, "MainUI_ShowPanel", selectedPanel, bshow);
            }
            else
            {
                selectedPanel.Hide();

                MessageCenter.Instance.SendMessage(this, "MainUI_ShowPanel", selectedPanel, bshow);
            }
            IsBusy = bshow;
        }
        else
            IsBusy = false;
    }
    /// <summary>
    /// Only shows a bubble. on_skillUnlock and on_skillLevelUpAll are the handlers that refresh the
    /// skill bar.
    /// </summary>
    void on_skillLevelUp(PlayerSkillInfo skill)
    {
        RoleBubble(string.Format(sys_main_bl_skill_levelup, skill.Name));
    }

    void on_skillLevelUpAll()
    {
        m_skillButtons.Refresh();
    }

    void on_skillUnlock(PlayerSkillInfo skill)
    {
        m_skillButtons.Refresh();
        RoleBubble(string.Format(sys_main_bl_skill_new, skill.Name));
    }

    void on_meridianLevelUp(MeridianInfo info)
    {
        MeridianPower = MeridianCore.Instance.TotalMeridianValue;
        RoleBubble(string.Format(sys_main_bl_mrd_levelup, info.Name));
    }

    /// <summary>
    /// The level-up-all bubble fills the name placeholder with an empty string.
    /// </summary>
    void on_meridianLevelUpAll()
    {
        MeridianPower = MeridianCore.Instance.TotalMeridianValue;
        RoleBubble(string.Format(sys_main_bl_mrd_levelup, string.Empty));
    }

    void on_meridianUnlock(MeridianInfo info)
    {
        MeridianPower = MeridianCore.Instance.TotalMeridianValue;
        RoleBubble(string.Format(sys_main_bl_mrd_new, info.Name));
    }
    void on_meridianUnlockSkill(MeridianInfo info)
    {
        MeridianPower = MeridianCore.Instance.TotalMeridianValue;
        RoleBubble(string.Format(sys_main_bl_mrd_skill, info.Name));
    }
    void on_meridianUnlockSkillAll()
    {
        MeridianPower = MeridianCore.Instance.TotalMeridianValue;
    }
    void on_meridianEvolveAll()
    {
        MeridianPower = MeridianCore.Instance.TotalMeridianValue;
    }
    /// <summary>
    /// Samsara rebuilds state: every panel reloads its list and the skill bar reloads before the
    /// message box appears.
    /// </summary>
    void on_samsara(SamsaraInfo info)
    {
        // 刷新下面板
        foreach (var v in m_panels.Values)
            v.ReLoadList();
        m_skillButtons.ReLoad();

        UIMessageBox.Message(sys_main_box_sam);
    }
    /// <summary>
    /// 界面的道行更新方法
    /// </summary>
    public void OnUpdateDaoInfo()
    {
        // The open panel is refreshed so it re-reads values that depend on the new dao total.
        DaoNum = Player.Current.CurDao;
        if (m_currentPanel != null)
            m_currentPanel.Refresh();
    }
    /// <summary>
    /// 修炼的消息
    /// </summary>
    /// <param name="info"></param>
    public void OnUpdatePracticeInfo(PracticeInfo info)
    {
        // Null info is ignored, and the last stored info stays in use by OnRefresh and
        // m_worldProcess.
        if (info == null)
            return;
        m_pracitceInfo = info;

        BasePower = info.BaseValue;
        MeridianPower = MeridianCore.Instance.TotalMeridianValue;
    }

    public void OnLevelEnd(LevelInfo info)
    {
        m_flyLevelDao(info);
    }

    public void OnNewLevel(LevelInfo info)
    {
        OnUpdateLevelInfo(info);

        // The guide is created in OnOpen, so a level reported before that skips the feature check.
        if(m_guide != null)
        {
            m_guide.CheckFeature( info.Level);
        }
    }

    /// <summary>
    /// Flies the dao reward, then may show a bubble with the remaining process count. For example,
    /// MaxProcess 10 and CurProcess 7 give 3. UnityEngine.Random.value lies in [0, 1], so the
    /// bubble appears on roughly 30% of calls.
    /// </summary>
    public void OnProcesslEnd(LevelInfo info)
    {
        m_flyLevelDao(info);

        // 气泡显示
        int diffProcess = info.MaxProcess - info.CurProcess;
        if (diffProcess > 0 && UnityEngine.Random.value > 0.7f)
            RoleBubble(string.Format(sys_main_bl_more_level, (diffProcess)));
    }

    /// <summary>
    /// The markers are used up in child order: the first marker still active is hidden. The bubble
    /// then follows a fixed priority. A hurt meridian comes first, then a goods drop (only if the
    /// goods exist), then a phase reward, and otherwise the failed message. Finally the description
    /// moves to the next thunder. m_setThunderDesc hides it once the index passes the end of the
    /// list.
    /// </summary>
    public void OnThunder(ThunderInfo info, MeridianInfo m, long goodid, long reward)
    {
        var thunders = UnityEx.GetChild<Transform>(transform, "Stage/Thunders");
        if (thunders == null)
            return;

        // 检查标记是否用过
        for (int i = 0; i < thunders.childCount; ++i)
        {
            var thunder = thunders.GetChild(i);
            if (thunder.gameObject.activeSelf)
            {
                thunder.gameObject.SetActive(false);
                break;
            }
        }

        if (m != null)
        { RoleBubble(string.Format(sys_main_bl_mrd_hurt, m.Name)); }
        else if (goodid > 0)
        {
            var goods = GoodsManager.Instance.Get(goodid);
            if (goods != null)
                RoleBubble(string.Format(sys_main_bl_thd_good, goods.Name));
        }
        else if (reward > 0)
        {
            // The reward bubble names the thunder's phase from PhaseConfigs.
            PhaseConfig info_phase = Configs<PhaseConfigs, PhaseConfig>.Instance.Get(info.Phase);
            string name = info_phase.Get<string>("name");
            RoleBubble(string.Format(sys_main_bl_thd_def, name));
        }
        else
        {
            RoleBubble(sys_main_bl_thd_faild);
        }

        m_setThunderDesc(++m_nextThunderIndex);

    }

    /// <summary>
    /// Non-boss levels, and boss levels without thunders, hide the markers and the description.
    /// Otherwise one marker is set up per thunder, named by its index, and the description starts
    /// at thunder 0.
    /// </summary>
    private void m_showThunder()
    {
        var thunders = UnityEx.GetChild<Transform>(transform, "Stage/Thunders");
        var infos = m_level.Thunders;
        if (!m_level.IsBoss || infos == null || infos.Length == 0)
        {
            if (thunders != null)
                thunders.gameObject.SetActive(false);
            m_setThunderDesc(-1);
            return;
        }

        if (thunders == null)
            return;

        thunders.gameObject.SetActive(true);

        // Every child is hidden and renamed "temp". A marker left over from an earlier level can
        // then never match the index-name lookup in m_setThunderDesc.
        for (int i = 0; i < thunders.childCount; ++i)
        {
            var thunder = thunders.GetChild(i);
            thunder.gameObject.SetActive(false);
            thunder.name = "temp";
        }

        // Missing markers are cloned from the first child, so the Thunders container must hold at
        // least one template. Children beyond the thunder count stay hidden as "temp".
        if (thunders.childCount < infos.Length)
        {
            var thunder = thunders.GetChild(0);
            for (int i = thunders.childCount; i < infos.Length; ++i)
            {
                Instantiate(thunder.gameObject, thunders);
            }
        }

        var rect = thunders as RectTransform;
        var size = rect.sizeDelta;
        var width = size.x;
        var maxTime = m_level.LimitTime;
        for (int i = 0; i < infos.Length; ++i)
        {

            var info = infos[i];

            var pos = Vector2.zero;
            // The x position is proportional to the thunder's time within the level time limit.
            // With Time 30, LimitTime 60 and a container 400 wide, x = 30 / 60 × 400 = 200.
            pos.x = (info.Time / maxTime) * width;


            var thunder = thunders.GetChild(i);
            var img = thunder.GetComponent<Image>();

            img.color = m_getThunderColor(info.Phase);
            img.rectTransform.anchoredPosition = pos;
            img.name = i.ToString();

            thunder.gameObject.SetActive(true);
        }
        m_nextThunderIndex = 0;
        m_setThunderDesc(0);
    }

    /// <summary>
    /// Shows the phase name and the power, cast to long, for thunder `index` in that phase's
    /// colour. The text is placed 20 units left of the marker named after the index. If no such
    /// marker exists, x is 0. An index of -1 or one past the end hides the text.
    /// </summary>
    private void m_setThunderDesc(int index)
    {
        var text = UnityEx.GetChild<Text>(transform, "Stage/TimeBar/ThunderDesc");
        var thunders = UnityEx.GetChild<Transform>(transform, "Stage/Thunders");

        if (text == null)
            return;

        var infos = m_level.Thunders;


        if (infos == null || infos.Length == 0 || index < 0 || index >= infos.Length)
        {
            text.gameObject.SetActive(false);
            return;
        }

        var info = infos[index];
        if (info == null)
        {
            // 没有描述
            text.gameObject.SetActive(false);
            return;
        }

        text.gameObject.SetActive(true);

        PhaseConfig info_phase = Configs<PhaseConfigs, PhaseConfig>.Instance.Get(info.Phase);
        string name = info_phase.Get<string>("name");
        text.text = string.Format(sys_main_txt_thunder_desc,
            name, (long)info.Power);

        text.color = m_getThunderColor(info.Phase);
        var pos = text.rectTransform.anchoredPosition;
        if (thunders != null)
        {
            var img = UnityEx.GetChild<Image>(thunders, index.ToString());
            if (img != null)
            {
                pos.x = img.rectTransform.anchoredPosition.x - 20;
                text.rectTransform.anchoredPosition = pos;
                return;
            }
        }
        pos.x = 0;
        text.rectTransform.anchoredPosition = pos;
    }

    /// <summary>
    /// Phases 1 to 5 get fixed colours, and every other phase falls back to red. The markers and
    /// the description share this mapping, so they always match.
    /// </summary>
    private Color m_getThunderColor(int phase)
    {
        if (phase == 1)
            return new Color(0, 0, 1);
        if (phase == 2)
            return new Color(1, 0, 0);
        if (phase == 3)
            return new Color(0, 1, 0);
        if (phase == 4)
            return new Color(1, 1, 0);
        if (phase == 5)
            return new Color(0.3f, 0.3f, 0.15f);

        return Color.red;
    }

    /// <summary>
    /// m_level must be set before m_showThunder runs, because m_showThunder and m_setThunderDesc
    /// read it. LevelExp is the experience still needed: Exp 120 with CurExp 30 shows 90.
    /// </summary>
    public void OnUpdateLevelInfo(LevelInfo info)
    {
        m_level = info;
        LevelExp = info.Exp - info.CurExp;
        CurLevel = info.Level;

        LevelNameConfig info_levelname = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetByLevel(info.Level);

        // A failed level shows the retry button in its "retry" state. The label comes from
        // choke_desc in the level-name config, with a default when the config or key is missing. A
        // boss level prepares the "cancel" state but keeps the button hidden.
        if (info.IsFaild)
        {
            if (info_levelname != null)
                m_retryBtn.Text = info_levelname.Get<string>("choke_desc", "突破");
            else
                m_retryBtn.Text = "突破";
            m_retryBtn.CurState = "retry";
            m_retryBtn.gameObject.SetActive(true);
        }
        else if (info.IsBoss)
        {
            m_retryBtn.Text = sys_main_btn_choke_cancel;
            m_retryBtn.CurState = "cancel";
            m_retryBtn.gameObject.SetActive(false);
        }
        else
            m_retryBtn.gameObject.SetActive(false);


        m_showThunder();


        // A boss level with a time limit starts with a full time bar. Any other level gets 0,
        // which hides the bar.
        if (info.IsBoss && info.LimitTime > 0)
            TimePercent = 1.0f;
        else
            TimePercent = 0;

        // This ratio becomes the fill, so CurExp 30 of Exp 120 fills 0.25 of the bar.
        ExpPercent = (float)(info.CurExp / info.Exp);

        if (info_levelname != null)
        {
            string name = info_levelname.Get<string>("name", "no cfg???");
            string title = info_levelname.Get<string>("title", "no cfg???");
            Vector2 levelrange = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetTitleLevelRange(title);

            // The title from the level-name config goes to the header, and the name goes to the
            // player-info line. Both fall back to placeholder text when no config exists for the
            // level.
            DaoName = title;
            ProcessName = name;
        }
        else
        {
            DaoName = "no cfg???";
            ProcessName = "no cfg???";
        }
    }

    public void OnUpdateLevelExp(LevelInfo info, XNumber addExp)
    {
        ExpPercent = (float)(info.CurExp / info.Exp);
        LevelExp = info.Exp - info.CurExp;
        AddExp(addExp);
    }

    /// <summary>
    /// Enlarges the remaining-experience number to 1.2. Update shrinks it by 0.8 per second, so it
    /// is back to 1 after about 0.25 s.
    /// </summary>
    public void AddExp(XNumber exp)
    {

        Text tx = UnityEx.GetChild<Text>(transform, "Stage/Bar/Exp");
        if (tx != null)
        {
            m_addExpNumScale = 1.2f;
            tx.transform.localScale = Vector3.one * m_addExpNumScale;
        }
    }

    public void OnPracticeRun(PracticeInfo info)
    {
        if (info == null)
            return;
        if (m_expFly != null)
            m_expFly.Add(info.RunResult , info.CritType );
        
    }
    #endregion
    #region 飞行道行
    /// <summary>
    /// Runs every frame. It shows the FPS and shrinks any scaled-up experience number, dao icon and
    /// dao increment text back toward 1. It then advances the experience fly effect and fades and
    /// hides the chat bubble.
    /// </summary>
    void Update()
    {
        // 帧率
        FPS = GameFPS.FPS;
        if (__tx_lvDao == null)
            __tx_lvDao = UnityEx.GetChild<Text>(transform, "Stage/Bar/Exp");

        if (__tx_lvDao != null && m_addExpNumScale > 1)
        {
            m_addExpNumScale -= Time.deltaTime * 0.8f;
            __tx_lvDao.transform.localScale = Vector3.one * m_addExpNumScale;
        }


        if (__daoimg == null)
            __daoimg = UnityEx.GetChild<Image>(transform, "Dao/Icon");

        if (__daoAdd == null)
            __daoAdd = UnityEx.GetChild<Text>(transform, "Dao/AddNum");

        if (__daoimg != null)
        {
            Vector3 pos = __daoimg.transform.localScale;
            // The dao icon is set to 1.2 when a fly arrives and shrinks by 0.6 per second, about
            // 0.33 s in total. It stops once it reaches 1 or less, so it can end a little below 1.
            if (pos.x > 1)
            {
                float x = pos.x - Time.deltaTime * 0.6f;
                float y = pos.y - Time.deltaTime * 0.6f;

                __daoimg.transform.localScale = new Vector3(x, y, pos.z);
            }
        }

        if (__daoAdd != null)
        {
            Vector3 pos = __daoAdd.transform.localScale;
            // The +amount text stays visible only while it is scaled above 1. It appears when a
            // fly arrives and hides itself after about 0.33 s.
            if (pos.x > 1)
            {
                __daoAdd.gameObject.SetActive(true);

                float x = pos.x - Time.deltaTime * 0.6f;
                float y = pos.y - Time.deltaTime * 0.6f;

                __daoAdd.transform.localScale = new Vector3(x, y, pos.z);
            }
            else
            {
                __daoAdd.gameObject.SetActive(false);
            }
        }

        if (m_expFly != null)
            m_expFly.Update(Time.deltaTime);

        // RoleBubble sets the timer to 4 s. During the last second the alpha equals the time left,
        // fading from 1 to 0, and at 0 the bubble is hidden.
        m_bubbleShowTime -= Time.deltaTime;
        if (m_chatBubble != null)
        {
            if (m_bubbleShowTime < 1f)
                m_chatBubble.Alpha = m_bubbleShowTime;
            if (m_bubbleShowTime <= 0)
            {
                m_chatBubble.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Splits the level's dao into equal flights. A normal level uses 2. A boss level uses
    /// Level_CopeParam(level) + 2, so a parameter of 3 gives 5 flights of one fifth each.
    /// </summary>
    void m_flyLevelDao(LevelInfo info)
    {
        if (info == null)
            return;

        int count = 2;
        if (info.IsBoss)
            count = (int)(GameFormula.Level_CopeParam(info.Level)) + 2;

        for (int i = 0; i < count; i++)
            FlyDao(info.Dao / (XNumber)count);
    }

    /// <summary>
    /// The flight starts at the scene's elixir position, jittered by −10 to 10 in x and −2 to 5 in
    /// y. It starts from the origin when the current scene is not a MainScene. It ends at the dao
    /// icon. On arrival, the icon and the +amount text are scaled to 1.2 for Update to shrink back.
    /// </summary>
    public void FlyDao(XNumber dao)
    {
        var scene = SceneMgr.Instance.Current as MainScene;
        var pstart = scene == null ? Vector3.zero : scene.SceneView.GetElixirPos(1);
        pstart.x += UnityEngine.Random.Range(-10.0f, 10.0f);
        pstart.y += UnityEngine.Random.Range(-2.0f, 5.0f);

        if (__daoimg == null)
            __daoimg = UnityEx.GetChild<Image>(transform, "Dao/Icon");

        if (__daoAdd == null)
            __daoAdd = UnityEx.GetChild<Text>(transform, "Dao/AddNum");
        var pend = __daoimg.transform.position;
        FlyDaoManager.Instance.FlyDao(
            pstart,
            pend,
             () =>
             {
                 if (__daoimg != null)
                     __daoimg.transform.localScale = new Vector3(1.2f, 1.2f, 1);
                 if (__daoAdd != null)
                     __daoAdd.transform.localScale = new Vector3(1.2f, 1.2f, 1);

                 if (__daoAdd != null)
                     __daoAdd.text = string.Format("+{0}", ShowNumber.ToString(dao, true));
             });
    }

    /// <summary>
    /// The same as the other overload, except the caller supplies the start point and no jitter is
    /// added.
    /// </summary>
    public void FlyDao(Vector3 pstart,XNumber dao)
    {
        if (__daoimg == null)
            __daoimg = UnityEx.GetChild<Image>(transform, "Dao/Icon");

        if (__daoAdd == null)
            __daoAdd = UnityEx.GetChild<Text>(transform, "Dao/AddNum");

        var pend = __daoimg.transform.position;
        FlyDaoManager.Instance.FlyDao(
           pstart,
           pend,
            () =>
            {
                __daoimg.transform.localScale = new Vector3(1.2f, 1.2f, 1);
                __daoAdd.transform.localScale = new Vector3(1.2f, 1.2f, 1);

                if (__daoAdd != null)
                    __daoAdd.text = string.Format("+{0}", ShowNumber.ToString(dao, true));
            });
    }

    /// <summary>
    /// Anchors the bubble at the player's mouth when one exists, and at the world origin otherwise.
    /// </summary>
    public void RoleBubble(string text)
    {
        var pos = Vector3.zero;
        if (this.MainSceneView.PlayerMode.Mouth != null)
            pos = this.MainSceneView.PlayerMode.Mouth.position;

        RoleBubble(pos, text, UIChatBubble.HDirect.Right, UIChatBubble.VDirect.Up);
    }
    public void RoleBubble(Vector3 pos, string text)
    {
        RoleBubble(pos, text, UIChatBubble.HDirect.Right, UIChatBubble.VDirect.Up);
    }
    public void RoleBubble(Vector3 pos, string text, UIChatBubble.HDirect hdirect, UIChatBubble.VDirect vdirect)
    {
        if (m_chatBubble == null)
            return;

        // A new bubble is dropped while the current one has more than 3 s left, which is its first
        // second. Otherwise the text is replaced and the 4 s timer restarts.
        if (m_bubbleShowTime > 3.0f)
            return;
        m_bubbleShowTime = 4.0f;

        var uiPos = WindowsRoot.Instance.WorldToUIPoint(pos);

        m_chatBubble.hDirect = hdirect;
        m_chatBubble.vDirect = vdirect;
        m_chatBubble.Position = uiPos;
        m_chatBubble.Text = text;
        m_chatBubble.Alpha = 1.0f;
        m_chatBubble.gameObject.SetActive(true);
    }
    #endregion

    #region 功能界面模块
    #region Buff灯
    /// <summary>
    /// The number of buff icon slots. Any further buffs are reached through the Next button.
    /// </summary>
    private int m_maxBuffIconCount = 5;
    /// <summary>
    /// Makes sure there are at least m_maxBuffIconCount icon slots, cloning the first child for any
    /// that are missing. Every slot and the Next button open the buff list. RemoveAllListeners
    /// keeps repeated calls from stacking handlers.
    /// </summary>
    void m_initBuffIcons()
    {
        if (m_buffIcons == null)
            m_buffIcons = UnityEx.GetChild<RectTransform>(transform, "BuffIcons/Icons");

        if (m_buffIcons == null)
            return;

        var btnNext = UnityEx.GetChild<Button>(transform, "BuffIcons/Next");
        if (btnNext != null)
        {
            btnNext.onClick.RemoveAllListeners();
            btnNext.onClick.AddListener(() =>
            {
                WindowsRoot.Open<UIBuffList>();
            });
            btnNext.gameObject.SetActive(false);
        }

        for (int i = 0; i < m_maxBuffIconCount; ++i)
        {
            Button btn = null;
            if (i >= m_buffIcons.childCount)
            {
                var firstIcon = m_buffIcons.GetChild(0).gameObject;
                var icon = Instantiate(firstIcon);
                icon.transform.SetParent(m_buffIcons);
                // SetParent keeps the world transform by default, so the clone's scale is reset to
                // 1 under the new parent.
                icon.transform.localScale = Vector3.one;
                icon.SetActive(false);
                btn = icon.GetComponent<Button>();
            }
            else
            {
                var child = m_buffIcons.GetChild(i);
                btn = child.GetComponent<Button>();
                child.gameObject.SetActive(false);
            }
            if (btn != null)
            {
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    WindowsRoot.Open<UIBuffList>();
                 });
            }
        }

        m_updateBuffIconsCount(false);
    }

    private void m_addBuff(BuffInfo b)
    {
        m_updateBuffIconsCount(true);
    }
    private void m_delBuff(BuffInfo b)
    {
        m_updateBuffIconsCount(false);
    }

    /// <summary>
    /// Adding a buff while more than m_maxBuffIconCount already exist returns early: all slots are
    /// full and Next is already shown. Otherwise every slot is hidden and the first buffs are
    /// shown, up to the slot count. For example, 3 buffs fill 3 slots and hide Next, while 7 buffs
    /// fill all 5 slots and show Next.
    /// </summary>
    void m_updateBuffIconsCount(bool add)
    {
        var bs = BuffCore.Instance.GetAllBuffInfo();
        if (add && bs.Length > m_maxBuffIconCount)
            return;
        var btnNext = UnityEx.GetChild<Button>(transform, "BuffIcons/Next");

        for (int i = 0; i < m_buffIcons.childCount; ++i)
        {
            m_buffIcons.GetChild(i).gameObject.SetActive(false);
        }

        if (btnNext != null)
        {
            if (bs == null || bs.Length == 0 || bs.Length < m_maxBuffIconCount)
            {
                btnNext.gameObject.SetActive(false);
            }
            else
                btnNext.gameObject.SetActive(true);
        }

        for (int i = 0; i < bs.Length && i < m_maxBuffIconCount; ++i)
        {
            var icon = m_buffIcons.GetChild(i);
            var img = icon.GetComponent<Image>();
            if (img != null)
            {
                var sprite = ResourceMgr.Load<Sprite>(bs[i].Icon);
                if (sprite != null)
                    img.sprite = sprite;
            }
            icon.gameObject.SetActive(true);
        }
    }
    #endregion

    #region Spells
    /// <summary>
    /// Showing spells first closes any open panel. It then hides the HUD buttons and info blocks,
    /// sets IsBusy and shows the spells panel with rate filled into its description. Hiding spells
    /// reverses each of these toggles.
    /// </summary>
    public void ShowSpells(bool bshow,float rate)
    {
        // 关闭Panel
        if (bshow) m_closeCurPanel();

        if (m_functionalButtons != null)
            m_functionalButtons.gameObject.SetActive(!bshow);

        if (m_btnHome != null)
            m_btnHome.gameObject.SetActive(!bshow);

        var t = transform.Find("PlayerInfo");
        if (t != null)
            t.gameObject.SetActive(!bshow);

        t = transform.Find("PowerInfo");
        if (t != null)
            t.gameObject.SetActive(!bshow);

        if (m_btnLeaderboard != null)
            m_btnLeaderboard.gameObject.SetActive(!bshow);

        if (m_btnDailySuangua != null)
            m_btnDailySuangua.gameObject.SetActive(!bshow);

        if (m_btnCharge != null)
            m_btnCharge.gameObject.SetActive(!bshow);

        if (m_vip != null)
            m_vip.gameObject.SetActive(!bshow);

        IsBusy = bshow;
        if (m_Gold != null)
            m_Gold.gameObject.SetActive(!bshow);

        if (m_spellsPanel != null)
        {

            m_spellsPanel.gameObject.SetActive(bshow);
            var desc = UnityEx.GetChild<Text>(m_spellsPanel, "Desc");
            if (desc != null)
            {
                desc.text = string.Format(sys_main_spells_desc, rate);
            }
        }
    }
    #endregion
    #endregion
}
