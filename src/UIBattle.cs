/*
 * Runs the battle screen for a BattleCore passed in when the window opens. It binds five UI slots
 * per side to the core's roles and subscribes to the core's events. The player's action buttons
 * appear only while the core waits for a choice. Actions reported by the core are queued in
 * m_actionList and played one at a time by m_playRoleAction. Each animation's completion callback
 * calls m_playRoleAction again, and an empty queue asks the core for its next Round, so UI
 * playback sets the pace of the fight. Every played action also adds a coloured text line to the
 * record list, and static strings are localized once on the first OnInit.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIBattle : Window
{
    // ------------------------------------------------------------------------------
    static void m_initWorld()
    {
        if (m_initedWorld) return;
        m_initedWorld = true;

        uibtl_btn_auto_select = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uibtl_btn_auto_select);
        uibtl_btn_user_select = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uibtl_btn_user_select);
        uibtl_btn_xplay = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uibtl_btn_xplay);
        uibtl_btn_attack = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uibtl_btn_attack);
        uibtl_btn_cancel = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uibtl_btn_cancel);
        uibtl_btn_skill = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uibtl_btn_skill);
        uibtl_btn_call = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uibtl_btn_call);
        uibtl_btn_pos = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uibtl_btn_pos);
        uibtl_tips_select_action_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uibtl_tips_select_action_time);
        uibtl_tips_target_error = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(uibtl_tips_target_error);

        // The battle_record values become string.Format templates used by m_addRecode; their
        // placeholder counts must match the arguments passed there.
        battle_record_doge = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_doge);
        battle_record_ignore = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_ignore);
        battle_record_damage0 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_damage0);
        battle_record_act_attack = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_act_attack);
        battle_record_act_doge_damage = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_act_doge_damage);
        battle_record_act_ignore_damage = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_act_ignore_damage);
        battle_record_damage_info = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_damage_info);
        battle_record_crit = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_crit);
        battle_record_body_dead = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_body_dead);
        battle_record_soul_dead = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_soul_dead);
        battle_record_end = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_end);
        battle_record_call_imm = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_call_imm);
        battle_record_leave = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_leave);
        battle_record_leave_r1 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_leave_r1);
        battle_record_callback = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_callback);
        battle_record_position = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_position);
        battle_record_positionex = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(battle_record_positionex);
    }

    /// <summary>
    /// Set once and never reset, so localization runs once for all UIBattle instances.
    /// </summary>
    static bool m_initedWorld = false;

    /// <summary>
    /// Each field starts out holding its own config key and is overwritten with translated text by
    /// m_initWorld; until OnInit runs, a label would show the raw key.
    /// </summary>
    static string uibtl_btn_auto_select = "uibtl_btn_auto_select";
    static string uibtl_btn_user_select = "uibtl_btn_user_select";
    static string uibtl_btn_xplay = "uibtl_btn_xplay";
    static string uibtl_btn_attack = "uibtl_btn_attack";
    static string uibtl_btn_cancel = "uibtl_btn_cancel";
    static string uibtl_btn_skill = "uibtl_btn_skill";
    static string uibtl_btn_call = "uibtl_btn_call";
    static string uibtl_btn_pos = "uibtl_btn_pos";
    static string uibtl_tips_select_action_time = "uibtl_tips_select_action_time";
    static string uibtl_tips_target_error = "uibtl_tips_target_error";

    static string battle_record_doge = "battle_record_doge";
    static string battle_record_ignore = "battle_record_ignore";
    static string battle_record_damage0 = "battle_record_damage0";
    static string battle_record_act_attack = "battle_record_act_attack";
    static string battle_record_act_doge_damage = "battle_record_act_doge_damage";
    static string battle_record_act_ignore_damage = "battle_record_act_ignore_damage";
    static string battle_record_damage_info = "battle_record_damage_info";
    static string battle_record_crit = "battle_record_crit";
    static string battle_record_body_dead = "battle_record_body_dead";
    static string battle_record_soul_dead = "battle_record_soul_dead";
    static string battle_record_end = "battle_record_end";
    static string battle_record_call_imm = "battle_record_call_imm";
    static string battle_record_leave = "battle_record_leave";
    static string battle_record_leave_r1 = "battle_record_leave_r1";
    static string battle_record_callback = "battle_record_callback";
    static string battle_record_position = "battle_record_position";
    static string battle_record_positionex = "battle_record_positionex";

    // ------------------------------------------------------------------------------
    enum XPlayMode
    {
        /// <summary>
        /// The underlying integer is the speed factor itself: XPlayScale and the animation code
        /// cast m_xplay to int, so X4 yields 4.
        /// </summary>
        X1 = 1,
        X2 = 2,
        X4 = 4,
        X10 = 10,
    }

    /// <summary>
    /// Cycled by BtnXPlay from 1 to 2, 4, 10 and back to 1. OnOpen does not reset it, so the chosen
    /// speed carries over to the next battle shown by this window.
    /// </summary>
    XPlayMode m_xplay = XPlayMode.X1;

    // ------------------------------------------------------------------------------

    RectTransform m_fAniPanel = null;

    /// <summary>
    /// Found by child name in OnInit. OnInit leaves a panel null when its child is absent.
    /// </summary>
    public RectTransform SelfSidePanel { get; private set; }
    public RectTransform EnemySidePanel { get; private set; }
    /// <summary>
    /// Call and position panels are hidden at init and on every open; they are handed to the call
    /// and position behaviours.
    /// </summary>
    public RectTransform CallPanel { get; private set; }
    public RectTransform PositionPanel { get; private set; }

    /// <summary>
    /// Parent of the action buttons; OnWaitingAction shows it when the core asks for a choice.
    /// </summary>
    RectTransform BtnPanel;

    /// <summary>
    /// Each button is driven by a string state. OnState lambdas set the label for a state, and
    /// ClickAction lambdas branch on the state string they receive.
    /// </summary>
    public UIButton BtnAuto { get; private set; }
    public UIButton BtnSkill { get; private set; } // 技能
    public UIButton BtnAttack { get; private set; }
    public UIButton BtnCallPet { get; private set; } // 召唤
    public UIButton BtnChangePos { get; private set; } // 换位
    public UIButton BtnXPlay { get; private set; } // 加速
    /// <summary>
    /// Returns the multiplier as a float, e.g. XPlayMode.X10 gives 10f.
    /// </summary>
    public float XPlayScale { get { return (int)m_xplay; } }

    // ------------------------------------------------------------------------------
    protected override bool OnInit()
    {
        // Must run before any button text below is assigned from the static strings.
        m_initWorld();

        m_waitingAction = UnityEx.GetChild<RectTransform>(transform, "WaitingAction");

        // Both selection panels start hidden and are shown only by their behaviours.
        CallPanel = UnityEx.GetChild<RectTransform>(transform, "CallPanel");
        if (CallPanel != null) CallPanel.gameObject.SetActive(false);

        PositionPanel = UnityEx.GetChild<RectTransform>(transform, "PosPanel");
        if (PositionPanel != null) PositionPanel.gameObject.SetActive(false);

        // Exactly five slots per side are expected, named Position/item0 to item4; a missing slot
        // makes OnInit return false.
        SelfSidePanel = UnityEx.GetChild<RectTransform>(transform, "AreaSelf");
        if (SelfSidePanel != null)
        {
            // The count 5 matches the fixed length of m_selfRoles and m_enemyRoles.
            for (int i = 0; i < 5; i++)
            {
                var ur = UnityEx.GetChild<UIBattleRole>(SelfSidePanel, string.Format("Position/item{0}", i));
                if (ur != null)
                {
                    ur.Init();
                    m_selfRoles[i] = ur;
                }
                else
                {
                    return false;
                }
            }

            // Only the panel's background Image is turned off; the panel itself stays active so
            // its slots render.
            var img = SelfSidePanel.GetComponent<Image>();
            if (img != null) img.enabled = false;

            SelfSidePanel.gameObject.SetActive(true);
        }

        // Same five-slot binding as the self side, filling m_enemyRoles.
        EnemySidePanel = UnityEx.GetChild<RectTransform>(transform, "AreaEnemy");
        if (EnemySidePanel != null)
        {
            for (int i = 0; i < 5; i++)
            {
                var ur = UnityEx.GetChild<UIBattleRole>(EnemySidePanel, string.Format("Position/item{0}", i));
                if (ur != null)
                {
                    ur.Init();
                    m_enemyRoles[i] = ur;
                }
                else
                {
                    return false;
                }
            }

            var img = EnemySidePanel.GetComponent<Image>();
            if (img != null) img.enabled = false;

            EnemySidePanel.gameObject.SetActive(true);
        }

        // Parent for the pooled attack projectiles and the summon effect.
        m_fAniPanel = UnityEx.GetChild<RectTransform>(transform, "FAniPanel");
        
        var btnclose = UnityEx.GetChild<Button>(transform, "Close");
        if (btnclose != null)
        {
            // Closing stops the core first; m_close then opens a win or lose window, and this
            // window closes when that one does.
            btnclose.onClick.AddListener(() =>
            {
                if (m_battle != null)
                {
                    m_battle.Stop();
                }
                m_close();
            });
        }

        // 操作按钮面板
        BtnPanel = UnityEx.GetChild<RectTransform>(transform, "ButtonList");

        // 自动战斗
        BtnAuto = UnityEx.GetChild<UIButton>(transform, "ButtonList/Auto");
        // The auto button has two states: "cancel" means auto play is on and the icon spins, while
        // "auto" means manual play and the icon rests at zero rotation.
        if (BtnAuto != null)
        {
            var icon = UnityEx.GetChild<RectTransform>(BtnAuto.transform, "Icon");

            // Created lazily on the first "cancel" state, then reused through this closure.
            XTimeToDoBehaviour timer = null;

            BtnAuto.OnState = (s) =>
            {
                if (s == "cancel")
                {
                    BtnAuto.Text = uibtl_btn_user_select;

                    if (timer == null && icon != null)
                   {
                        timer = XTimeToDoBehaviour.Attach(icon.transform);
                    }

                    if (timer != null)
                    {
                        // StopAll runs before the new action, so repeated "cancel" states never
                        // stack spinners; each timer call lowers the icon's z rotation by 2
                        // degrees.
                        timer.StopAll();
                        timer.TimeAction((info) =>
                        {
                            if (icon != null)
                            {
                                var angles = icon.transform.localEulerAngles;
                                angles.z -= 2;
                                icon.transform.localEulerAngles = angles;
                            }
                        }, 0, 0.04f, 0);
                    }
                }
                else if (s == "auto")
                {
                    BtnAuto.Text = uibtl_btn_auto_select;
                    if (timer != null)
                    {
                        timer.StopAll();
                    }
                    if (icon != null) icon.transform.localEulerAngles = Vector3.zero;
                }
            };

            BtnAuto.ClickAction = (s) =>
            {
                // Needs a player slot bound by m_addRole, meaning a role that is a BattlePlayer.
                if (m_self != null && m_self.Role != null)
                {
                    // The core's return value, not the requested value, becomes m_bSelfAuto, so a
                    // refused switch leaves the button and layout unchanged.
                    m_bSelfAuto = m_battle.SetRoleHehaviourByGame(m_self.Role.BID, !m_bSelfAuto);

                    if (m_bSelfAuto)
                    {
                        BtnAuto.CurState = "cancel";
                    }
                    else
                    {
                        BtnAuto.CurState = "auto";
                    }

                    ShowActionButtons();
                }
            };

            // Starts as "auto" even though m_bSelfAuto starts true; ShowActionButtons switches it
            // to "cancel" while auto is on.
            BtnAuto.CurState = "auto";
        }

        // Skill only shows a fly tip and stays hidden here and in every branch of
        // ShowActionButtons.
        BtnSkill = UnityEx.GetChild<UIButton>(transform, "ButtonList/Skill");
        if (BtnSkill != null)
        {
            BtnSkill.ClickAction = (s) =>
            {
                UIFlyTips.ShowTips("玩法暂未开启");
            };
            BtnSkill.gameObject.SetActive(false);
        }

        BtnAttack = UnityEx.GetChild<UIButton>(transform, "ButtonList/Attack");
        if (BtnAttack != null)
        {
            // "attack" means idle and "cancel" means target selection is in progress.
            BtnAttack.OnState = (s) =>
            {
                if (s == "cancel")
                {
                    BtnAttack.Text = uibtl_btn_cancel;
                }
                else if (s == "attack")
                {
                    BtnAttack.Text = uibtl_btn_attack;
                }
            };

            BtnAttack.ClickAction = (s) =>
            {
                // Ignored unless the core is waiting for the player's choice.
                if (!BWaitingSelectAction)
                {
                    return;
                }

                if (s == "cancel")
                {
                    if (m_behaviourAttack != null)
                    {
                        // Clearing m_behaviour sends later role clicks back to the info window
                        // instead of targeting.
                        m_behaviourAttack.Cancel();
                        m_behaviour = null;
                        BtnAttack.CurState = "attack";
                    }
                }
                else if (s == "attack")
                {
                    if (m_behaviourAttack != null)
                    {
                        // Any other running selection is cancelled first, so only one behaviour is
                        // active; ChangePos is reset to its idle "n" state to match.
                        if (m_behaviour != null) m_behaviour.Cancel();
                        if (BtnChangePos != null) BtnChangePos.CurState = "n";
                        m_behaviourAttack.Start();
                        m_behaviour = m_behaviourAttack;
                        BtnAttack.CurState = "cancel";
                    }
                }
            };

            BtnAttack.CurState = "attack";
        }

        BtnXPlay = UnityEx.GetChild<UIButton>(transform, "ButtonList/XPlay");
        if (BtnXPlay != null)
        {
            BtnXPlay.OnState = (s) =>
            {
                if (s == "1")
                {
                    // uibtl_btn_xplay is a format template that takes the multiplier, e.g. 2 for
                    // state "2".
                    BtnXPlay.Text = string.Format(uibtl_btn_xplay, 1);
                }
                else if (s == "2")
                {
                    BtnXPlay.Text = string.Format(uibtl_btn_xplay, 2);
                }
                else if (s == "4")
                {
                    BtnXPlay.Text = string.Format(uibtl_btn_xplay, 4);
                }
                else if(s == "10")
                {
                    BtnXPlay.Text = string.Format(uibtl_btn_xplay, 10);
                }
            };

            // Each click moves to the next speed, e.g. state "4" sets X10 and state "10" wraps
            // back to X1. A running projectile reads m_xplay on every tick, so the change applies
            // mid-flight.
            BtnXPlay.ClickAction = (s) =>
            {
                if (s == "1")
                {
                    m_xplay = XPlayMode.X2;
                    BtnXPlay.CurState = "2";
                }
                else if (s == "2")
                {
                    m_xplay = XPlayMode.X4;
                    BtnXPlay.CurState = "4";
                }
                else if (s == "4")
                {
                    m_xplay = XPlayMode.X10;
                    BtnXPlay.CurState = "10";
                }
                else if (s == "10")
                {
                    m_xplay = XPlayMode.X1;
                    BtnXPlay.CurState = "1";
                }
            };

            BtnXPlay.CurState = "1";
        }

        BtnCallPet = UnityEx.GetChild<UIButton>(transform, "ButtonList/CallPet");
        if (BtnCallPet != null)
        {
            // Has no cancel state; its label is set once below and never changes.
            BtnCallPet.ClickAction = (s) =>
            {
                if (!BWaitingSelectAction)
                {
                    return;
                }

                if (m_behaviourCall != null)
                {
                    // The call behaviour becomes the target of later role clicks through
                    // OnSelectRole.
                    m_behaviourCall.Start();
                    m_behaviour = m_behaviourCall;
                }
            };
            BtnCallPet.Text = uibtl_btn_call;
        }

        BtnChangePos = UnityEx.GetChild<UIButton>(transform, "ButtonList/ChangePos");
        if (BtnChangePos != null)
        {
            // "n" means idle and "s" means a position swap is being chosen.
            BtnChangePos.OnState = (s) =>
            {
                if (s == "s")
                {
                    BtnChangePos.Text = uibtl_btn_cancel;
                }
                else if (s == "n")
                {
                    BtnChangePos.Text = uibtl_btn_pos;
                }
            };

            BtnChangePos.ClickAction = (s) =>
            {
                if (!BWaitingSelectAction)
                {
                    return;
                }

                if (s == "s")
                {
                    if (m_behaviourPosition != null)
                    {
                        // Clearing m_behaviour ends targeting for the swap.
                        m_behaviourPosition.Cancel();
                        m_behaviour = null;
                        BtnChangePos.CurState = "n";
                    }
                }
                else if (s == "n")
                {
                    if (m_behaviourCall != null)
                    {
                        // The position behaviour becomes the active selection that OnSelectRole
                        // feeds targets to.
                        m_behaviourPosition.Start();
                        m_behaviour = m_behaviourPosition;
                        BtnChangePos.CurState = "s";
                    }
                }
            };

            BtnChangePos.CurState = "n";
            BtnChangePos.gameObject.SetActive(true);
        }

        // The waiting panel holds a Time text that m_setWaitingTime updates.
        m_waitingAction = UnityEx.GetChild<RectTransform>(transform, "WaitingAction");
        m_waitingActionText = UnityEx.GetChild<Text>(transform, "WaitingAction/Time");

        // Every record string is drawn through m_showRecodeItem.
        m_recodeList = UnityEx.GetChild<XScrollView>(transform, "Recode");
        if (m_recodeList != null)
        {
            m_recodeList.OnShow = m_showRecodeItem;
            m_recodeList.Init();
        }
        
        // Reached only when every required slot on both sides was found.
        return true;
    }

    /// <summary>
    /// Removes every handler that OnOpen added, so the core no longer calls into this window. It
    /// also empties the action queue and record list and drops m_battle, which lets a later OnOpen
    /// accept a new battle. It closes the role info popup and restores the scene audio muted in
    /// OnOpen. OnOpen also calls it directly when the battle fails to start.
    /// </summary>
    protected override void OnClose()
    {
        if (m_battle != null)
        {
            m_battle.OnFightEnd -= OnFightEnd;
            m_battle.OnFightStart -= OnFightStart;
            m_battle.OnPause -= OnPause;
            m_battle.OnResume -= OnResume;
            m_battle.OnRoleAction -= OnRoleAction;
            m_battle.OnRoleDead -= OnRoleDead;
            m_battle.OnRoundEnd -= OnRoundEnd;
            m_battle.OnRoundStart -= OnRoundStart;
            m_battle.OnWaitingAction -= OnWaitingAction;
        }

        m_recodeList.Clear();
        m_actionList.Clear();
        m_battle = null;

        WindowsRoot.Close<UIBattleRoleInfo>();

        SceneMgr.Instance.CurrentEnableAudio(true);
    }

    /// <summary>
    /// Expects param[0] to be a BattleCore. The order matters: slots are reset, roles are bound,
    /// and the behaviours are created with the resulting m_self before the core starts.
    /// </summary>
    protected override bool OnOpen(object[] param)
    {
        // Refused while a battle is still bound, i.e. until OnClose has cleared m_battle.
        if (m_battle != null) return false;

        // Resets per-battle playback state. m_iWaitingActionIndex restarts at 0 because callbacks
        // compare against it.
        m_actionList.Clear();
        m_iWaitingActionIndex = 0;
        m_self = null;
        m_isPlayingAction = false;

        // Clears roles left from a previous battle in all ten slots.
        for (int i = 0; i < 5; i++)
        {
            m_selfRoles[i].Reset();
            m_enemyRoles[i].Reset();
        }

        m_recodeList.Clear();

        m_battle = GetParamAt(param, 0) as BattleCore;
        if (m_battle == null)
        {
            // Not a BattleCore (or missing): the window closes and the open reports failure.
            Close();
            return false;
        }

        // Handlers are attached before m_battle.Start below, so any event the core raises during
        // Start is already handled.
        m_battle.OnFightEnd += OnFightEnd;
        m_battle.OnFightStart += OnFightStart;
        m_battle.OnPause += OnPause;
        m_battle.OnResume += OnResume;
        m_battle.OnRoleAction += OnRoleAction;
        m_battle.OnRoleDead += OnRoleDead;
        m_battle.OnRoundEnd += OnRoundEnd;
        m_battle.OnRoundStart += OnRoundStart;
        m_battle.OnWaitingAction += OnWaitingAction;

        // Side A is shown in AreaSelf and side B in AreaEnemy. The index in SideRoles is the slot
        // position; null entries hide their slot, and indexes past 4 are dropped by m_addRole.
        BattleRole[] myteam = m_battle.RoleManager.SideRoles(BattleSide.A);
        for (int i = 0; i < myteam.Length; i++)
        {
            var m = myteam[i];
            m_addRole(m, BattleSide.A, (int)i);
        }

        BattleRole[] otherteam = m_battle.RoleManager.SideRoles(BattleSide.B);
        for (int i = 0; i < otherteam.Length; i++)
        {
            var m = otherteam[i];
            m_addRole(m, BattleSide.B, (int)i);
        }

        // Buttons may still hold selection states from the previous battle.
        if (BtnAttack != null)
        {
            BtnAttack.CurState = "attack";
        }

        if (BtnChangePos != null)
        {
            BtnChangePos.CurState = "n";
        }

        // The behaviours receive m_self as bound just above; it is null if side A has no
        // BattlePlayer.
        m_behaviourAttack = new UIBattleBehaviourAttack(this, m_battle, m_self);
        m_behaviourCall = new UIBattleBehaviourCall(CallPanel, this, m_battle, m_self);
        m_behaviourPosition = new UIBattleBehaviourPostion(PositionPanel, this, m_battle, m_self);

        if (!m_battle.Start())
        {
            // The subscriptions are undone and m_battle cleared through OnClose so a later open
            // can retry.
            OnClose();
            return false;
        }

        // m_bSelfAuto keeps its last value, so a player who left auto on has it applied to the new
        // core right away.
        if (m_bSelfAuto && m_self != null)
        {
            m_bSelfAuto = m_battle.SetRoleHehaviourByGame(m_self.Role.BID, true);
        }

        if (CallPanel != null) CallPanel.gameObject.SetActive(false);
        if (PositionPanel != null) PositionPanel.gameObject.SetActive(false);

        // Scene audio stays muted for the whole battle; OnClose turns it back on.
        SceneMgr.Instance.CurrentEnableAudio(false);
        return true;
    }

    /// <summary>
    /// Binds a battle role to the slot at position p of side s and returns that slot. It returns
    /// null for p outside 0 to 4 or a missing slot. A null role hides the slot but still returns
    /// it. It is also used for summoned roles during playback.
    /// </summary>
    UIBattleRole m_addRole(BattleRole r , BattleSide s , int p)
    {
        var uis = s == BattleSide.A ? m_selfRoles : m_enemyRoles;

        if (p < 0 || p >= uis.Length) return null;

        var ur = uis[p];
        if (ur == null)
        {
            return null;
        }

        if (r != null)
        {
            ur.SetRole(this , r);
            // Clicks on every bound slot go through OnSelectRole, whether they target or open the
            // info window.
            ur.OnClick = OnSelectRole;

            if (r is BattlePlayer)
            {
                // If several BattlePlayer roles are bound, the last one becomes m_self.
                m_self = ur;
            }
        }
        else
        {
            ur.gameObject.SetActive(false);
        }

        return ur;
    }
  
    /// <summary>
    /// Picks one of three layouts. With auto on, only Auto and XPlay show and Auto is forced to
    /// "cancel". With manual play while the core waits, Attack, CallPet and ChangePos also show,
    /// reset to their idle states. Otherwise, as during playback, only Auto and XPlay show.
    /// </summary>
    public void ShowActionButtons()
    {
        if (m_bSelfAuto)
        {
            if (BtnAuto != null) BtnAuto.CurState = "cancel";
            if (BtnAuto != null) BtnAuto.gameObject.SetActive(true);
            if (BtnXPlay != null) BtnXPlay.gameObject.SetActive(true);
            if (BtnAttack != null) BtnAttack.gameObject.SetActive(false);
            if (BtnSkill != null) BtnSkill.gameObject.SetActive(false);
            if (BtnCallPet != null) BtnCallPet.gameObject.SetActive(false);
            if (BtnChangePos != null) BtnChangePos.gameObject.SetActive(false);
        }
        else if (BWaitingSelectAction)
        {
            if (BtnAuto != null) BtnAuto.gameObject.SetActive(true);
            if (BtnAttack != null)
            {
                BtnAttack.gameObject.SetActive(true);
                // Resetting the state on each call also resets a selection label if this runs
                // mid-wait, e.g. from ActionSelectEnd(false).
                BtnAttack.CurState = "attack";
            }
            if (BtnSkill != null) BtnSkill.gameObject.SetActive(false);
            if (BtnXPlay != null) BtnXPlay.gameObject.SetActive(true);
            if (BtnCallPet != null) BtnCallPet.gameObject.SetActive(true);
            if (BtnChangePos != null)
            {
                BtnChangePos.gameObject.SetActive(true);
                BtnChangePos.CurState = "n";
            }
        }
        else
        {
            if (BtnAuto != null) BtnAuto.gameObject.SetActive(true);
            if (BtnXPlay != null) BtnXPlay.gameObject.SetActive(true);
            if (BtnAttack != null) BtnAttack.gameObject.SetActive(false);
            if (BtnSkill != null) BtnSkill.gameObject.SetActive(false);
            if (BtnCallPet != null) BtnCallPet.gameObject.SetActive(false);
            if (BtnChangePos != null) BtnChangePos.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unity's per-frame hook and the only place the core is ticked, using real deltaTime that
    /// XPlay does not scale.
    /// </summary>
    void Update()
    {
        m_battle.Update(Time.deltaTime);

        // 当前是否允许操作中，显示剩余时间
        if (BWaitingSelectAction)
        {
            // Shows the core's remaining round time while a choice is awaited.
            m_setWaitingTime(m_battle.RoundTime);
        }
        else
        {
            // 播放动画中
            // 需要播放下一个动作了
            if (m_waitingActionTime > 0)
            {
                // Works as a watchdog. When the current animation's callback has not advanced
                // playback within m_waitingActionTimeMax seconds, the next action is played
                // anyway. A value at or below zero leaves it idle until m_playRoleAction re-arms
                // it.
                m_waitingActionTime -= Time.deltaTime;
                if (m_waitingActionTime <= 0)
                {
                    m_playRoleAction();
                }
            }
        }
    }

    /// <summary>
    /// Shows the whole seconds left, truncated, e.g. 4.7 shows as 4; at zero or below the panel is
    /// hidden instead.
    /// </summary>
    void m_setWaitingTime(float timeleft)
    {
        if (m_waitingAction == null)
        {
            return;
        }

        if(timeleft <= 0)
        {
            m_waitingAction.gameObject.SetActive(false);
            return;
        }

        // The Time child is looked up on every call.
        var txt = UnityEx.GetChild<Text>(m_waitingAction, "Time");
        if(txt == null)
        {
            return;
        }

        txt.text = string.Format(uibtl_tips_select_action_time, (int)timeleft);
    }

    /// <summary>
    /// Passes a clicked slot to the active behaviour. If SetTarget accepts it, the selection ends
    /// and Attack returns to "attack". If not, a red tip appears and the behaviour stays active so
    /// the player can choose again.
    /// </summary>
    void m_setTarget(UIBattleRole r)
    {
        if(m_behaviour != null)
        {
            if(m_behaviour.SetTarget(r))
            {
                if(m_behaviour is UIBattleBehaviourAttack)
                {
                    if(BtnAttack != null)
                    {
                        BtnAttack.CurState = "attack";
                    }
                }
                // The behaviour is cancelled and cleared even on success, ending the selection.
                m_behaviour.Cancel();
                m_behaviour = null;
            }
            else
            {
                UIFlyTips.ShowTips(uibtl_tips_target_error, Color.red);
            }
        }
    }

    /// <summary>
    /// While a choice is pending and a behaviour is active, the click picks a target; otherwise it
    /// opens the role info window with the role's RoleInfo and FightAttr.
    /// </summary>
    void OnSelectRole(UIBattleRole r)
    {
        if(BWaitingSelectAction && m_behaviour != null)
        {
            m_setTarget(r);
        }
        else
        {
            WindowsRoot.Open<UIBattleRoleInfo>(new object[] { r.Role.RoleInfo , r.Role.FightAttr });
        }
    }

    void OnFightEnd(int r)
    {
        // Hides the wait UI and cancels any selection. The result window opens only when the Over
        // action is played from the queue.
        m_setWaitingAction(false);     
    }

    void OnFightStart()
    {
        // Requests the first round; later rounds are requested by m_playRoleAction once the queue
        // drains.
        m_battle.Round();
    }

    void OnRoundStart()
    {
        // Clears the waiting flag and any leftover selection so targets from the previous round
        // cannot reach it; the wait panels are left to OnWaitingAction.
        BWaitingSelectAction = false;

        if (m_behaviour != null)
        {
            m_behaviour.Cancel();
            m_behaviour = null;
        }

        if(BtnAttack != null)
        {
            BtnAttack.CurState = "attack";
        }

        if (BtnChangePos != null)
        {
            BtnChangePos.CurState = "n";
        }
    }

    void OnRoundEnd()
    {
    }

    /// <summary>
    /// True from OnWaitingAction until an action batch arrives, the fight ends, a new round starts,
    /// or ActionSelectEnd finishes the choice. It gates every manual button and role-click
    /// targeting.
    /// </summary>
    public bool BWaitingSelectAction { get; private set; }

    void OnWaitingAction()
    {
        // Shows the countdown, hides the record list and closes the role info popup before laying
        // out buttons.
        m_setWaitingAction(true);

        if (BtnPanel != null) BtnPanel.gameObject.SetActive(true);
        if (m_waitingAction != null) m_waitingAction.gameObject.SetActive(true);
        if (m_recodeList != null) m_recodeList.gameObject.SetActive(false);

        // With auto on, the manual buttons stay hidden even though the flag is now true.
        ShowActionButtons();
    }

    void OnRoleDead(BattleRole r)
    {
   
    }

    /// <summary>
    /// With done true, the waiting state ends and the manual buttons hide. Update then stops
    /// refreshing the countdown, though the panel stays visible until the next action batch calls
    /// m_setWaitingAction(false). With done false, it only redoes the layout.
    /// </summary>
    public void ActionSelectEnd(bool done = true)
    {
        if(BWaitingSelectAction && done)
        {
            BWaitingSelectAction = false;
        }

        ShowActionButtons();
    }
    
    /// <summary>
    /// Side A maps to the self slots and any other side to the enemy slots; returns null for pos
    /// outside 0 to 4.
    /// </summary>
    public UIBattleRole GetUIbattleRole(BattleSide s, int pos)
    {
        UIBattleRole[] uis = null;
        if (s == BattleSide.A)
            uis = m_selfRoles;
        else
            uis = m_enemyRoles;

        if (pos < 0 || pos >= uis.Length)
            return null;

        return uis[pos];
    }
    void OnPause()
    {
      
     }

    void OnResume()
    {
 
    }

    /// <summary>
    /// Receives a batch of actions from the core and ends the wait state. Actions are appended to
    /// the queue, and playback starts only when idle, so batches that arrive mid-playback wait
    /// their turn. A null or empty batch queues nothing.
    /// </summary>
    void OnRoleAction(BattleAction[] acts)
    {
        m_setWaitingAction(false);

        ShowActionButtons();

        if (acts != null && acts.Length > 0)
        {
            m_actionList.AddRange(acts);

            if (!m_isPlayingAction)
            {
                m_playRoleAction();
            }
        }
    }

    /// <summary>
    /// The single place that sets the flag together with the panels: the wait panel is visible
    /// exactly while waiting and the record list exactly while not.
    /// </summary>
    void m_setWaitingAction(bool bwait)
    {
        BWaitingSelectAction = bwait;

        if (m_waitingAction != null) m_waitingAction.gameObject.SetActive(bwait);
        if (m_recodeList != null) m_recodeList.gameObject.SetActive(!bwait);

        // Leaving the wait cancels the behaviour but keeps the m_behaviour reference; OnRoundStart
        // and m_setTarget clear it.
        if (!bwait && m_behaviour != null)
        {
            m_behaviour.Cancel();
        }

        if (BWaitingSelectAction)
        {
            WindowsRoot.Close<UIBattleRoleInfo>();
        }
    }
    
    /// <summary>
    /// Starts true and survives OnOpen; it changes only through the return values of
    /// SetRoleHehaviourByGame.
    /// </summary>
    bool m_bSelfAuto = true;
    // ------------------------------------------------------------------------------
    BattleCore m_battle = null;
    /// <summary>
    /// The active selection, one of the three behaviours below or null; OnSelectRole sends clicks
    /// to it.
    /// </summary>
    UIBattleBehaviour m_behaviour = null;
    UIBattleBehaviourAttack m_behaviourAttack = null;
    UIBattleBehaviourCall m_behaviourCall = null;
    UIBattleBehaviourPostion m_behaviourPosition = null;
    /// <summary>
    /// The slot bound to the BattlePlayer, needed by the auto toggle.
    /// </summary>
    UIBattleRole m_self = null;
    UIBattleRole[] m_selfRoles = new UIBattleRole[5];
    UIBattleRole[] m_enemyRoles = new UIBattleRole[5];
    /// <summary>
    /// Sequence number raised on every m_playRoleAction call. Attack callbacks capture it and act
    /// only if it is unchanged. E.g. an attack played as 7 and overtaken by the watchdog moves the
    /// index to 8, so its late callbacks are logged and ignored.
    /// </summary>
    int m_iWaitingActionIndex = 0;
    float m_waitingActionTime = 0;
    /// <summary>
    /// Watchdog length in real seconds, not scaled by XPlay.
    /// </summary>
    float m_waitingActionTimeMax = 3f;
    /// <summary>
    /// FIFO queue of actions still to animate; null entries are skipped when popped.
    /// </summary>
    List<BattleAction> m_actionList = new List<BattleAction>();
    /// <summary>
    /// Decides whether a new batch must start playback or just waits in the queue.
    /// </summary>
    bool m_isPlayingAction = false;
    int m_commAttAniIndex = 0;
    /// <summary>
    /// Ring of five projectile effects reused round-robin by m_commAttAniIndex modulo 5, so up to
    /// five flights can overlap.
    /// </summary>
    XYZAnimation[] m_commAttAni = new XYZAnimation[5];
    /// <summary>
    /// Single shared summon effect, created on first use.
    /// </summary>
    XYZAnimation m_callAni = null;

    /// <summary>
    /// The central step of playback. It pops the next action, adds its record line, arms the
    /// watchdog and dispatches on the action type. Each animated handler calls back into this
    /// method when done, forming a chain through the queue. An empty queue ends the chain and asks
    /// the core for the next round.
    /// </summary>
    void m_playRoleAction()
    {
        m_iWaitingActionIndex++;

        BattleAction act = null;
        // Null entries are dropped until a real action or an empty queue is found.
        while(act == null && m_actionList.Count > 0)
        {
            act = m_actionList[0];
            m_actionList.RemoveAt(0);
        }

        if(act == null)
        {
            m_isPlayingAction = false;
            Debug.Log("end m_isPlayingAction--------------------------------------------");
            // The next round is requested only after every queued action has played.
            m_battle.Round();
            return;
        }

        // The record line is added before the animation starts.
        m_addRecode(act);

        // If this runs out before the animation's callback, Update calls this method again.
        m_waitingActionTime = m_waitingActionTimeMax;

        if(act.Type == BattleActionType.Attack)
        {
            // 攻击动作，直接以当前UI角色攻击，如果为空就按照targets播放
            m_playAttackAni(act , m_iWaitingActionIndex);
            m_isPlayingAction = true;
        }
        else if(act.Type == BattleActionType.CallImmortal)
        {
            m_playCallkAni(act ,m_iWaitingActionIndex);
            m_isPlayingAction = true;
        }
        else if(act.Type == BattleActionType.Leave)
        {
            // Leave, callback and position handlers continue synchronously, so these actions chain
            // within the same frame.
            m_playLeaveAni(act);
            m_isPlayingAction = true;
        }
        else if(act.Type == BattleActionType.Callback)
        {
            m_playCallbackAni(act);
            m_isPlayingAction = true;
        }
        else if(act.Type == BattleActionType.Position)
        {
            m_playPostionkAni(act);
            m_isPlayingAction = true;
        }
        else if (act.Type == BattleActionType.Over)
        {
            // 战斗结束动作，需要结束UI
            m_close();
        }
        else
        {
            // Types without an animation already have their record line; playback moves straight
            // on.
            m_playRoleAction();
        }
    }
    
    /// <summary>
    /// Opens UIFightWin with the core's rewards when Result equals 1, and UIFightLose otherwise.
    /// This window closes when that window closes, or at once if it could not be opened.
    /// </summary>
    void m_close()
    {
        Window w = null;

        if (m_battle.Result == 1)
        {
            w = WindowsRoot.Open<UIFightWin>(m_battle.Rewards());
        }
        else
        {
            w = WindowsRoot.Open<UIFightLose>(new object[0]);
        }

        if (w != null)
        {
            w.OnCloseAction = Close;
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// Plays one attack: the source slot animates, then a projectile flies to each target, then the
    /// target shows its HP change and hit animation. needCallbackCount starts at the number of
    /// targets, and each finished hit animation lowers it. At zero the next action plays, e.g.
    /// three targets with one lacking a slot wait for two hit animations.
    /// </summary>
    void m_playAttackAni(BattleAction a , int actIndex)
    {
        Debug.Log("Play Attack ani--------------------------------------------");

        var allt = a.AllTargets;

        // A null target list counts as zero.
        var needCallbackCount = allt == null ? 0 : allt.Length;

        // Assigned below before playattackAction runs; it stays null without a source slot, and
        // then no projectile is drawn.
        UIBattleRole uisource = null;

        Action nextAction = () =>
        {
            // Ignores callbacks from an action the watchdog or a later action has replaced.
            if(actIndex == m_iWaitingActionIndex)
            {
                needCallbackCount--;
                Debug.Log("nextAction " + needCallbackCount);
                if (needCallbackCount <= 0)
                {
                    m_playRoleAction();
                }
            }
            else
            {
                Debug.Log("无效 超时回调 " + needCallbackCount);
            }
        };

        Action playattackAction = () =>
        {
            var result = a.Result as BattleActionAttackResult;

            if(allt != null)
            {
                for (int i = 0; i < allt.Length; i++)
                {
                    var bht = allt[i];

                    UIBattleRole hurtRole = null;
                    if (bht != null)
                    {
                        // The target's side and position select its slot; out-of-range positions
                        // give null.
                        hurtRole = GetUIbattleRole(bht.side, (int)bht.position);
                    }

                    if(hurtRole != null)
                    {
                        m_playCommAttAni(uisource, hurtRole, () => {

                            var dg = result.damage;

                            hurtRole.UpdateHp(dg);

                            if (result != null)
                            {
                                string hpchange = string.Empty;
                                // Positive damage shows "HP-" with the formatted number. Otherwise
                                // a miss (bhit false) is checked first, then ignore, then plain
                                // zero damage, so a miss that is also ignored shows the dodge
                                // text.
                                if (dg > 0)
                                {
                                    hpchange = string.Format("HP-{0}", ShowNumber.ToString(dg, true));
                                }
                                else
                                {
                                    if (!result.bhit)
                                    {
                                        hpchange = string.Format(battle_record_doge);
                                    }
                                    else if (result.ignore)
                                    {
                                        hpchange = string.Format(battle_record_ignore);
                                    }
                                    else
                                    {
                                        hpchange = string.Format(battle_record_damage0);
                                    }
                                }

                                hurtRole.FlyWold(hpchange, Color.red);
                            }
                            
                            // The hit animation's callback lowers needCallbackCount through
                            // nextAction.
                            hurtRole.PlayUnderAttactAni(nextAction);
                        });
                    }
                    else
                    {
                        // Targets without a slot are counted as done at once.
                        needCallbackCount--;
                    }
                }
            }
            else
            {
                // No targets: playback moves straight on.
                m_playRoleAction();
            }
        };

        if (a.Source != null)
        {
            // The source's side and position select the attacking slot.
            uisource = this.GetUIbattleRole(a.Source.side, (int)a.Source.position);
            if(uisource != null)
            {
                uisource.PlayAttactAni(playattackAction);
            }
            else
            {
                playattackAction();
            }
        }
        else
        {
            playattackAction();
        }
    }

    /// <summary>
    /// Flies a pooled projectile from slot uis to slot uit and invokes cb on arrival. When either
    /// slot or the effect is missing, cb runs at once so the hit still plays.
    /// </summary>
    void m_playCommAttAni(UIBattleRole uis , UIBattleRole uit , Action cb)
    {
        if(uis != null && uit != null)
        {
            var ani = m_commAttAni[m_commAttAniIndex % 5];
            if (ani == null)
            {
                ani = XYZAnimationManager.Get("Package/Prefabs/Battle_Att_Comm");
                if (ani != null)
                {
                    ani.gameObject.SetActive(false);
                    ani.transform.SetParent(m_fAniPanel);
                    ani.transform.localPosition = Vector3.zero;
                    // Stored at the same ring index used for lookup; the index advances only once
                    // an effect exists, so a failed load is retried there next time.
                    m_commAttAni[m_commAttAniIndex % 5] = ani;
                }
            }

            if(ani != null)
            {
                m_commAttAniIndex++;

                ani.PlaySpeedScale = (int)m_xplay;

                Vector3 start = uis.transform.position;
                Vector3 end = uit.transform.position;
                // Both ends are moved 5 units down the z axis from the slot positions.
                start.z = start.z - 5;
                end.z = end.z - 5;


                ani.SetSortingLayer(gameObject.layer);
                // Sorted just above this window's Order so the effect draws over the battle UI.
                ani.SetSortingOrder(Order + 1);

                var xtimer = XTimeToDoBehaviour.Attach(ani.gameObject);
                if (xtimer != null)
                {
                    Vector2 d = end - start;

                    ani.transform.position = start;
                    // Rotates the effect's up axis toward the target: a target straight to the
                    // right gives d = (1, 0), atan2 = 0°, so rotateZ = -90°.
                    float rotateZ = Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg - 90.0f;
                    ani.transform.localEulerAngles = new Vector3(0, 0, rotateZ);

                    ani.gameObject.SetActive(true);
                    xtimer.TimeAction((info) =>
                    {
                        // 滚动到目标
                        var rate = info.Rate * (int)m_xplay;
                        // Progress is the timer's Rate times the current speed, e.g. at X4 a Rate
                        // of 0.25 already reaches the target. Vector3.Lerp clamps values above 1,
                        // and the scale grows from 0.3 times UnityInUIScale.
                        var p = Vector3.Lerp(start, end, rate);
                        ani.transform.position = p;
                        ani.transform.localScale = Vector3.one * (0.3f + rate) * UnityInUIScale;
                        if (rate >= 1)
                        {
                            ani.gameObject.SetActive(false);
                            if (cb != null)
                            {
                                cb.Invoke();
                            }
                            // Stops this timer entry after the single callback.
                            xtimer.Stop(info.ID);
                        }
                    }, 0, 0, 0.6f);

                    // Returning here keeps cb from running a second time through the fallback
                    // below.
                    return;
                }
            }
        }

        // Fallback when no projectile could be shown.
        if(cb != null)
        {
            cb.Invoke();
        }
    }

    /// <summary>
    /// Plays a summon by binding the new role to its slot via m_addRole, hiding it, and playing the
    /// shared frame effect under it. When the effect ends, the slot is shown and playback
    /// continues. A missing result or slot continues at once.
    /// </summary>
    void m_playCallkAni(BattleAction a ,int actIndex)
    {
        Debug.Log("Play Call ani--------------------------------------------");

        var ar = a.Result as BattleActionCallImmortalResult;
        if(ar == null)
        {
            m_playRoleAction();
            return;
        }

        var r = ar.Role;
        var s = ar.Side;
        var p = (int)ar.Pos;

        var br = m_addRole(r, s, p);
        if (br == null)
        {
            m_playRoleAction();
            return;
        }

        // The summoned role stays hidden until its effect finishes.
        br.gameObject.SetActive(false);

        Action cb = () =>
        {
            if (br != null)
            {
                br.gameObject.SetActive(true);
            }

            m_playRoleAction();
        };

        if(m_callAni == null)
        {
            // Set up once: it hides after ending, plays without looping at 10 fps and at ten times
            // scale.
            m_callAni = XYZAnimationManager.Get("Package/Prefabs/FrameAni_1600");
            if (m_callAni != null)
            {
                m_callAni.AfterEnd = AnimationEndState.Hide;
                m_callAni.gameObject.SetActive(false);
                m_callAni.Loop = AnimationLoopType.No;
                m_callAni.Scale = new Vector3(10, 10, 1);
                m_callAni.FPS = 10;
                m_callAni.transform.SetParent(m_fAniPanel);
                m_callAni.transform.localPosition = Vector3.zero;
            }
        }

        if(m_callAni != null)
        {
            // Replaced on every play, so only the latest summon's callback is attached.
            m_callAni.OnEndCallback = cb;

            // Placed 5 units down the z axis and 2 units below the summoned slot.
            var m = br.transform.position;
            m.z = m.z - 5;
            m.y = m.y - 2;
            m_callAni.transform.position = m;

            m_callAni.Play();
        }
        else
        {
            // Without the effect, the role appears and playback continues at once.
            cb();
        }
    }

    /// <summary>
    /// Clears and hides the departing role's slot with no animation, then continues at once.
    /// </summary>
    void m_playLeaveAni(BattleAction a)
    {
        var uis = a.Source.side == BattleSide.A ? m_selfRoles : m_enemyRoles;
        var pos = (int) a.Source.position;
        if(pos >= 0 && pos < uis.Length)
        {
            var ui = uis[pos];
            if (ui != null)
            {
                ui.SetRole(null);
                ui.gameObject.SetActive(false);
            }
        }

        m_playRoleAction();
     }

    /// <summary>
    /// Clears and hides the recalled main target's slot, then continues; a null MainTarget just
    /// continues.
    /// </summary>
    void m_playCallbackAni(BattleAction a)
    {
        if(a.MainTarget != null)
        {
            var uis = a.MainTarget.side == BattleSide.A ? m_selfRoles : m_enemyRoles;
            var pos = (int)a.MainTarget.position;
            if (pos >= 0 && pos < uis.Length)
            {
                var ui = uis[pos];
                if (ui != null)
                {
                    ui.SetRole(null);
                    ui.gameObject.SetActive(false);
                }
            }
        }

        m_playRoleAction();
    }

    /// <summary>
    /// Swaps roles between two slots on the source's side. The FromPos slot gets ExchageRole and
    /// the ToPos slot gets the moving Source, e.g. Source moving from 1 to 3 where X stood puts X
    /// in slot 1 and Source in slot 3.
    /// </summary>
    void m_playPostionkAni(BattleAction a)
    {
        var uis = a.Source.side == BattleSide.A ? m_selfRoles : m_enemyRoles;
        var aresult = a.Result as BattleActionPositionResult;
        
        if (aresult.FromPos >= 0 && aresult.FromPos < uis.Length)
        {
            var ui = uis[aresult.FromPos];
            if(ui != null)
            {
                ui.SetRole(this, aresult.ExchageRole);
            }
        }

        if(aresult.ToPos >= 0 &&  aresult.ToPos < uis.Length)
        {
            var ui = uis[aresult.ToPos];
            if(ui != null)
            {
                ui.SetRole(this, aresult.Source);
            }
        }

        m_playRoleAction();
    }

    // ------------------------------------------------------------------------------
    XScrollView m_recodeList = null;
    /// <summary>
    /// Waiting panel whose Time child shows the countdown.
    /// </summary>
    RectTransform m_waitingAction = null;
    Text m_waitingActionText = null;


    /// <summary>
    /// Render callback for the record list: string data is written into the item's Text, and other
    /// data or a missing UI is skipped.
    /// </summary>
    void m_showRecodeItem(XScrollItem item)
    {
        string rd = item.Data as string;
        var ui = item.UI;

        if(rd == null || ui == null)
        {
            return;
        }

        var txt = ui.GetComponent<Text>();
        if(txt != null)
        {
            txt.text = rd;
        }
    }

    /// <summary>
    /// Builds one rich-text record line per action, with side A names in #00cc00ff and others in
    /// #cc0000ff. Types not handled here give an empty string, which the string overload drops.
    /// </summary>
    void m_addRecode(BattleAction act)
    {
        string str = string.Empty;
        if(act.Type == BattleActionType.Attack)
        {
            BattleRole s = act.Source;
            BattleRole mt = act.MainTarget;
            var r = act.Result as BattleActionAttackResult;

            string ss = string.Empty;
            string sm = string.Empty;
            // Colours follow the source's side: the target gets the opposite colour to its
            // attacker, so with no source the target's name is green.
            if (s != null && s.side == BattleSide.A)
            { 
                ss = string.Format("<color=#00cc00ff>{0}</color>" , s.RoleInfo.Name);
                if(mt != null)
                {
                    sm = string.Format("<color=#cc0000ff>{0}</color>", mt.RoleInfo.Name);
                }
            }
            else
            {
                if (s != null) ss = string.Format("<color=#cc0000ff>{0}</color>" , s.RoleInfo.Name);
                if (mt != null)
                {
                    sm = string.Format("<color=#00cc00ff>{0}</color>", mt.RoleInfo.Name);
                }
            }
            
            DamageType dact = r.DamageType;
            string dactName = DamageTypeName.Name(dact);
                       
            if (s != null)
            {
                // With a source, the attack template takes its name and the damage type name;
                // without one, only the type name is used.
                str = string.Format(battle_record_act_attack, ss, dactName);
            }
            else
            {
                str = string.Format("{0}", dactName);
            }
             
            if (mt != null)
            {
                if(!r.bhit)
                {
                    // A miss is checked before ignore, as in the floating text.
                    str = string.Format(battle_record_act_doge_damage, str, sm);
                }
                else if(r.ignore)
                {
                    str = string.Format(battle_record_act_ignore_damage, str, sm);
                }
                else
                {
                    // The template takes seven values: the text so far, the target name, the
                    // damage, then crit, body-dead and soul-dead texts (each empty when false),
                    // and the target's HP as the core holds it when the record is made.
                    str = string.Format(battle_record_damage_info , str , sm , ShowNumber.ToString(r.damage, true) , (r.bcrit)? battle_record_crit: string.Empty
                        , r.BodyHPOver? battle_record_body_dead:string.Empty , r.SoulHPOver?battle_record_soul_dead:string.Empty
                        , ShowNumber.ToString(mt.HP , true));
                }
                
            }
        }
        else if(act.Type == BattleActionType.CallImmortal)
        {
            BattleRole s = act.Source;
            var r = act.Result as BattleActionCallImmortalResult;
            if(r == null)
            {
                return;
            }

            var cr = r.Role;
            if(cr == null)
            {
                return;
            }

            // Only summons whose role info is ImmortalInfo are recorded.
            var ir = cr.RoleInfo as ImmortalInfo;
            if(ir == null)
            {
                return;
            }

            string strs = string.Empty;
            if (s.side == BattleSide.A)
            {
                strs = string.Format("<color=#00cc00ff>{0}</color>", s.RoleInfo.Name);
            }
            else
            {
                strs = string.Format("<color=#cc0000ff>{0}</color>", s.RoleInfo.Name);
            }
            // The immortal's name is coloured by its quality through GoodsManager.
            str = string.Format(battle_record_call_imm, strs, GoodsManager.Quality2ColorHtml(ir.Name , (int)ir.Quality));
        }
        else if(act.Type == BattleActionType.Leave)
        {
            BattleRole s = act.Source;
            var r = act.Result as BattleActionLeaveResult;
            int t = r.Type;

            string tname = string.Empty;
            string strs = string.Empty;

            if (s.side == BattleSide.A)
            {
                strs = string.Format("<color=#00cc00ff>{0}</color>", s.RoleInfo.Name);
            }
            else
            {
                strs = string.Format("<color=#cc0000ff>{0}</color>", s.RoleInfo.Name);
            }
            // Type 1 adds the battle_record_leave_r1 reason text; any other type leaves the reason
            // empty.
            if (t == 1)
            {
                tname = battle_record_leave_r1;
            }

            str = string.Format(battle_record_leave, strs, tname);

            // A leave is also shown as a red fly tip.
            UIFlyTips.ShowTips(str, Color.red);
        }
        else if (act.Type == BattleActionType.Callback)
        {
            BattleRole s = act.Source;
            BattleRole m = act.MainTarget;
            
            string ss = string.Empty;
            string sm = string.Empty;

            if (s.side == BattleSide.A)
            {
                ss = string.Format("<color=#00cc00ff>{0}</color>", s.RoleInfo.Name);
            }
            else
            {
                ss = string.Format("<color=#cc0000ff>{0}</color>", s.RoleInfo.Name);
            }

            if (m.side == BattleSide.A)
            {
                sm = string.Format("<color=#00cc00ff>{0}</color>", m.RoleInfo.Name);
            }
            else
            {
                sm = string.Format("<color=#cc0000ff>{0}</color>", m.RoleInfo.Name);
            }
            str = string.Format(battle_record_callback, ss, sm);
        }
        else if (act.Type == BattleActionType.Position)
        {
            var r = act.Result as BattleActionPositionResult;
            if(r == null)
            {
                return;
            }

            var s = r.Source;
            if(s == null)
            {
                return;
            }

            var m = r.ExchageRole;
       
            string ss = string.Empty;
            string sm = string.Empty;
            if (s.side == BattleSide.A)
            {
                ss = string.Format("<color=#00cc00ff>{0}</color>", s.RoleInfo.Name);
            }
            else
            {
                ss = string.Format("<color=#cc0000ff>{0}</color>", s.RoleInfo.Name);
            }

            // With a swap partner the two-name positionex template is used; otherwise the
            // single-name position template.
            if (m != null)
            {
                if (m.side == BattleSide.A)
                {
                    sm = string.Format("<color=#00cc00ff>{0}</color>", m.RoleInfo.Name);
                }
                else
                {
                    sm = string.Format("<color=#cc0000ff>{0}</color>", m.RoleInfo.Name);
                }


                str = string.Format(battle_record_positionex, ss, sm);
            }
            else
            {
                str = string.Format(battle_record_position, ss);
            }
        }
        else if (act.Type == BattleActionType.Over)
        {
            str = battle_record_end;
        }

        m_addRecode(str);
    }

    /// <summary>
    /// Skips when there is no list or the message is empty; otherwise it appends the line and
    /// scrolls to the newest entry.
    /// </summary>
    void m_addRecode(string msg)
    {
        if (m_recodeList == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(msg))
        {
            return;
        }

        m_recodeList.Add(msg);
        m_recodeList.ToLast(); // last
    }
}
