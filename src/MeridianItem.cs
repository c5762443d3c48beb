/*
 * Drives one row of a meridian list: it binds a MeridianInfo and shows its name, icon, level,
 * effect and a main cost button. Refresh gives that button a state string chosen from the
 * meridian's condition (locked, hurt, able to evolve, able to unlock a skill, or plain level-up)
 * and from whether the player's CurDao covers the cost. A click dispatches on that state to a
 * MeridianCore call, raises the matching public callback and shows a flying tip, and the core's
 * callback then calls Refresh again. Two quick clicks open two bulk level-up buttons (M1, M2),
 * which Update closes after three seconds without use. OnInit finds the button and the skill slot
 * grid that SetInfo and Refresh rely on, so it has to run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MeridianItem : ToBehaviour
{
    /// <summary>
    /// Shared by all rows: the text fields below start as language keys and are swapped for
    /// translated text once, so text that is already translated is never looked up again as a key.
    /// </summary>
    private static bool s_initedWord = false;
    /// <summary>
    /// Each of these holds a language key until m_initWord runs and the localized text afterwards;
    /// several are format strings that take the meridian name or a level count.
    /// </summary>
    static string tips_new = "sys_mrd_tips_new";
    static string box_recove = "sys_mrd_box_recove";
    static string box_recove_title = "sys_mrd_box_recove_title";
    static string tips_recove_no_cost = "sys_mrd_tips_recove_no_cost";
    static string tips_recove_done = "sys_mrd_tips_recove_done";
    static string tips_skill = "sys_mrd_tips_skill";
    static string tips_level_up = "sys_mrd_tips_level_up";
    static string tips_evlove = "sys_mrd_tips_evlove";
    static string btn_n_level = "sys_mrd_btn_n_level";
    static string btn_learn = "sys_mrd_btn_learn";
    static string btn_recove = "sys_mrd_btn_recove";
    static string btn_evolve = "sys_mrd_btn_evolve";
    static string label_evolve = "sys_mrd_label_evolve";
    static string btn_skill = "sys_mrd_btn_skill";
    static string label_skill = "sys_mrd_label_skill";
    static string btn_levelup = "sys_mrd_btn_levelup";

    MeridianInfo m_info = null;
    Action m_buttonAction = null;
    Action m_buttonM1Action = null;
    Action m_buttonM2Action = null;
    EffectDesc m_effDesc = null;
    /// <summary>
    /// Time in realtimeSinceStartup seconds when the bulk buttons were last opened or touched; zero
    /// or below means they are closed. Update closes them once more than 3 seconds have passed
    /// since this value.
    /// </summary>
    float m_moreBtnShowTime = -1.0f;
    UnityEngine.UI.Button m_btnM1 = null;
    UnityEngine.UI.Button m_btnM2 = null;
    /// <summary>
    /// Two main-button clicks closer together than this many seconds open the bulk level-up
    /// buttons.
    /// </summary>
    float m_doubeClickTime = 0.5f;
    float m_lastClickTime = 0.0f;
    MeridianSkillInfo[] m_skills = null;
    UIButton m_btn = null;
    GridLayoutGroup m_list = null;
    Transform m_listTemp = null;
    Transform m_curSkill = null;
    /// <summary>
    /// Last cost written by SetCost, kept for the not-enough-funds message; it holds MaxValue until
    /// SetCost first runs.
    /// </summary>
    XNumber m_curCost = XNumber.MaxValue;
    public Action<MeridianItem> UpgradeAction = null; //经脉升级触发
    public Action<MeridianItem> UnlockAction = null; //领悟一个经脉触发
    public Action<MeridianItem> UnlockSkillAction = null; //解锁一个神通触发
    public Action<MeridianItem> EvolveAction = null; //经脉突破触发
    public Action<MeridianItem> RecoverAction = null;

    /// <summary>
    /// Replaces every key with its text from the language config; the static flag makes this a
    /// single step shared by all instances.
    /// </summary>
    void m_initWord()
    {
        if (s_initedWord)
        {
            return;
        }

        s_initedWord = true;

        tips_new = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_new);
        box_recove = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(box_recove);
        box_recove_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(box_recove_title);
        tips_recove_no_cost = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_recove_no_cost);
        tips_recove_done = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_recove_done);
        tips_skill = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_skill);
        tips_level_up = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_level_up);
        tips_evlove = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_evlove);
        btn_n_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(btn_n_level);
        btn_learn = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(btn_learn);
        btn_recove = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(btn_recove);
        btn_evolve = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(btn_evolve);
        label_evolve = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(label_evolve);
        btn_skill = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(btn_skill);
        label_skill = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(label_skill);
        btn_levelup = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(btn_levelup);
    }

    public MeridianInfo Info { get { return m_info; } }

    /// <summary>
    /// Finds child widgets by name, wires the click handlers and builds the skill slot row; every
    /// path returns true.
    /// </summary>
    protected override bool OnInit()
    {
        m_initWord();

        UnityEngine.UI.Button iconButton = this.transform.GetChild<UnityEngine.UI.Button>("Icon");
        if (iconButton != null)
        {
            iconButton.onClick.AddListener(m_showInfoUI);
        }

        m_btn = this.transform.GetChild<UIButton>("UIButton");
        if (m_btn != null)
        {
            // The state string is the value Refresh last put in CurState. Each known state calls
            // MeridianCore with a callback that redraws the row when the core reports back.
            m_btn.ClickAction = (string state) =>
            {
                if (state == "learn")
                {
                    // The UnlockAction callback and the tip fire right after the request is made,
                    // without waiting for the core's callback.
                    MeridianCore.Instance.Unlock(m_info.ID, Refresh);
                    if (UnlockAction != null)
                    {
                        UnlockAction(this);
                    }
                    UIFlyTips.ShowTips(string.Format(tips_new, m_info.Name), Color.green);
                }
                else if (state == "hurt")
                {
                    int gold = MeridianCore.Instance.GetRecoverCost(m_info.ID);
                    // For a hurt meridian, opens the clear-CD window with the dan item and its
                    // cost plus the gold cost; Recover gets 1 when the player pays with the dan
                    // and 0 when paying with gold.
                    UIClearCD ui = WindowsRoot.Open<UIClearCD>();
                    if (ui != null)
                    {
                        ui.SetInfo(m_info.Name, MeridianCore.Instance.ClearCDDan.ID, MeridianCore.Instance.getClearCDDanCost(m_info.ID), MeridianCore.Instance.GetRecoverCost(m_info.ID));
                        ui.OnDanClickAction = () => {
                            MeridianCore.Instance.Recover(m_info.ID, 1, ()=> {
                                UIFlyTips.ShowTips(string.Format(tips_recove_done, m_info.Name), Color.green);
                                Refresh();
                            });
                        };

                        ui.OnGoldClickAction = () => {
                            MeridianCore.Instance.Recover(m_info.ID, 0, () => {
                                UIFlyTips.ShowTips(string.Format(tips_recove_done, m_info.Name), Color.green);
                                Refresh();
                            });
                        };
                    } 
                }
                else if (state == "skill")
                {
                    // The core passes the index of the skill it unlocked; that slot and the
                    // following one are redrawn, so the next locked skill appears with its unlock
                    // level.
                    MeridianCore.Instance.UnlockSkill(m_info.ID, (int index) =>
                    {
                        m_updateSkillItem(index);
                        m_updateSkillItem(index + 1);
                        Refresh();
                    });
                    if (UnlockSkillAction != null)
                    {
                        UnlockSkillAction(this);
                    }
                    UIFlyTips.ShowTips(tips_skill, Color.green);
                }
                else if (state == "upgrade")
                {
                    MeridianCore.Instance.LevelUp(m_info.ID, 1, Refresh);
                    if (UpgradeAction != null)
                    {
                        UpgradeAction(this);
                    }
                    UIFlyTips.ShowTips(string.Format(tips_level_up, m_info.Name), Color.green);
                }
                else if (state == "evolve")
                {
                    MeridianCore.Instance.Evolve(m_info.ID, () =>
                    {
                        m_showMeridianSkill(m_info);
                        Refresh();
                    });
                    if (EvolveAction != null)
                    {
                        EvolveAction(this);
                    }
                    UIFlyTips.ShowTips(string.Format(tips_evlove, m_info.Name), Color.green);
                }
                else
				{
                    // Any other state, such as "gray", shows the not-enough-funds message for
                    // m_curCost and returns before the click-timing code, so a gray button never
                    // opens the bulk buttons.
                    CommMsg.NoDaoCost(m_curCost);
					return;
				}

                // Example: clicks at 10.0 s and 10.3 s are 0.3 s apart, under 0.5, so with the
                // bulk buttons closed they open and the timer becomes 10.3. While they stay open,
                // each further click only restarts the 3 second timer.
                if (m_doubeClickTime > Time.realtimeSinceStartup - m_lastClickTime
                    && m_moreBtnShowTime <= 0)
                {
                    m_moreBtnShowTime = Time.realtimeSinceStartup;
                    m_showMoreButton();
                }
                if (m_moreBtnShowTime > 0)
                {
                    m_moreBtnShowTime = Time.realtimeSinceStartup;
                }

                // Stored after the check so that the comparison above measures against the
                // previous click.
                m_lastClickTime = Time.realtimeSinceStartup;
            };
        }

        m_btnM1 = this.transform.GetChild<UnityEngine.UI.Button>("UIButton_M1");
        m_btnM2 = this.transform.GetChild<UnityEngine.UI.Button>("UIButton_M2");
        if (m_btnM1 != null)
        {
            m_btnM1.gameObject.SetActive(false);
            // A bulk button click restarts the close timer, then runs the level-up action that
            // m_showMoreButton last assigned.
            m_btnM1.onClick.AddListener(() =>
            {
                m_moreBtnShowTime = Time.realtimeSinceStartup;
                if (m_buttonM1Action != null)
                {
                    m_buttonM1Action();
                }
            });
        }
        if (m_btnM2 != null)
        {
            m_btnM2.gameObject.SetActive(false);
            m_btnM2.onClick.AddListener(() =>
            {
                m_moreBtnShowTime = Time.realtimeSinceStartup;
                if (m_buttonM2Action != null)
                {
                    m_buttonM2Action();
                }
            });
        }

        // true: the row may be set up while the functional panel is still hidden
        m_list = this.transform.GetComponentInChildren<GridLayoutGroup>(true);
        if (m_list != null)
        {
            // Fewer than 7 children means the slots are not built yet: the hidden "Temp" template
            // is cloned six times under the grid.
            if (m_list.transform.childCount < 7)
            {
                m_listTemp = m_list.transform.Find("Temp");
                if (m_listTemp != null)
                {
                    m_listTemp.gameObject.SetActive(false);
                }
                for (int i = 0; i < 6; ++i)
                {
                    GameObject.Instantiate(m_listTemp.gameObject, m_list.transform);
                }
                m_list.enabled = true;
            }
            m_list.enabled = false;
        }

        m_curSkill = null;

        return true;
    }

    void m_showInfoUI()
    {
        WindowsRoot.Open<UIMeridianInfomation>(m_info);
    }

    /// <summary>
    /// Shows or hides the two bulk level-up buttons. Both stay hidden while the timer is off, when
    /// fewer than 10 levels remain below EvolveLevel, or when CurDao cannot pay LevelUp10Cost.
    /// </summary>
    void m_showMoreButton()
    {
        if (m_moreBtnShowTime <= 0)
        {
            if (m_btnM1 != null)
            {
                m_btnM1.gameObject.SetActive(false);
            }
            if (m_btnM2 != null)
            {
                m_btnM2.gameObject.SetActive(false);
            }
            return;
        }
        XNumber daoCost = Player.Current.CurDao;
        int evolveLv = m_info.EvolveLevel;
        // Levels remaining before the evolve level. Example: Level 35 and EvolveLevel 200 leave
        // 165, so +10 and +100 are offered if CurDao covers LevelUp100Cost; with only 60 left,
        // just +10 is offered.
        int evolvecheck = evolveLv - m_info.Level;
        if (evolvecheck < 10 || daoCost < m_info.LevelUp10Cost)
        {
            if (m_btnM1 != null)
            {
                m_btnM1.gameObject.SetActive(false);
            }
            if (m_btnM2 != null)
            {
                m_btnM2.gameObject.SetActive(false);
            }
            return;
        }

        int addLv1 = 10;
        int addLv2 = 100;
        XNumber cost1 = m_info.LevelUp10Cost;
        XNumber cost2 = m_info.LevelUp100Cost;
        // With at least 1000 levels left and funds for 1000, the pair moves up to 100 and 1000
        // instead of 10 and 100.
        if (evolvecheck >= 1000 && daoCost >= m_info.LevelUp1000Cost)
        {
            addLv1 = 100;
            addLv2 = 1000;
            cost1 = m_info.LevelUp100Cost;
            cost2 = m_info.LevelUp1000Cost;
        }
        else if (evolvecheck < 100 || daoCost < m_info.LevelUp100Cost)
        {
            if (m_btnM2 != null)
            {
                m_btnM2.gameObject.SetActive(false);
            }
            addLv2 = 0;
        }


        if (addLv1 != 0 && m_btnM1 != null)
        {
            m_btnM1.gameObject.SetActive(true);
            // The lambda captures addLv1 as it is now; the next call of this method replaces the
            // action with the amount shown at that time.
            m_buttonM1Action = () =>
            {
                MeridianCore.Instance.LevelUp(m_info.ID, addLv1, Refresh);
                if (UpgradeAction != null)
                {
                    UpgradeAction(this);
                }
                UIFlyTips.ShowTips(string.Format(tips_level_up, m_info.Name), Color.green);
            };
            UnityEngine.UI.Text text = m_btnM1.transform.GetChild<UnityEngine.UI.Text>("Desc");
            if (text!=null)
            {
                text.text = string.Format(btn_n_level, addLv1);
            }
            text = m_btnM1.transform.GetChild<UnityEngine.UI.Text>("Cost");
            if (text!=null)
            {
                text.text = ShowNumber.ToString(cost1, true);
            }
            UnityEngine.UI.Image icon = m_btnM1.transform.GetChild<UnityEngine.UI.Image>("UINormalBG/bg");
            // The CostIcon image gets the icon of the meridian's cost goods.
            icon = m_btnM1.transform.GetChild<UnityEngine.UI.Image>("CostIcon");
            if (icon != null)
            {
                Sprite sprite = ResourceMgr.Load<Sprite>(m_info.CostGoods.Icon);
                if (sprite != null)
                {
                    icon.sprite = sprite;
                }
            }
        }

        if (addLv2 != 0 && m_btnM2 != null)
        {
            m_btnM2.gameObject.SetActive(true);
            m_buttonM2Action = () =>
            {
                MeridianCore.Instance.LevelUp(m_info.ID, addLv2, Refresh);
                if (UpgradeAction != null)
                {
                    UpgradeAction(this);
                }
                UIFlyTips.ShowTips(string.Format(tips_level_up, m_info.Name), Color.green);
            };
            UnityEngine.UI.Text text = m_btnM2.transform.GetChild<UnityEngine.UI.Text>("Desc");
            if (text != null)
            {
                text.text = string.Format(btn_n_level, addLv2);
            }
            text = m_btnM2.transform.GetChild<UnityEngine.UI.Text>("Cost");
            if (text != null)
            {
                text.text = ShowNumber.ToString(cost2, true);
            }
            UnityEngine.UI.Image icon = m_btnM2.transform.GetChild<UnityEngine.UI.Image>("UINormalBG/bg");
            icon = m_btnM2.transform.GetChild<UnityEngine.UI.Image>("CostIcon");
            if (icon != null)
            {
                Sprite sprite = ResourceMgr.Load<Sprite>(m_info.CostGoods.Icon);
                if (sprite != null)
                {
                    icon.sprite = sprite;
                }
            }
        }
    }

    /// <summary>
    /// Redraws the skill slots for the bound meridian; it does nothing before SetInfo has run.
    /// </summary>
    public void RefreshSkill()
    {
        if (m_info != null)
        {
            m_showMeridianSkill(m_info);
        }
    }

    /// <summary>
    /// Draws m_skills[index] into the grid child at the same index. Out-of-range indices and null
    /// entries are ignored, so callers may pass index + 1 past the last skill. A locked skill hides
    /// its icon and shows its unlock level; an unlocked one shows the icon, hides the level and
    /// moves the Lock child to first sibling so later siblings draw over it.
    /// </summary>
    void m_updateSkillItem(int index)
    {
        if (index < 0 || index >= m_skills.Length)
        {
            return;
        }
        MeridianSkillInfo skillInfo = m_skills[index];
        if (skillInfo == null)
        {
            return;
        }
        Transform temp = m_list.transform.GetChild(index);
        if (temp == null)
        {
            return;
        }
        temp.gameObject.SetActive(true);
        // m_curSkill ends up pointing at the slot drawn last.
        m_curSkill = temp;
        UnityEngine.UI.Image icon = m_curSkill.GetChild<UnityEngine.UI.Image>("Icon");
        if (icon!=null)
        {
            Sprite sprite = ResourceMgr.Load<Sprite>(skillInfo.Icon);
            if (sprite != null)
            {
                icon.sprite = sprite;
            }
        }
        if (skillInfo.IsLock)
        {
            UnityEngine.UI.Text level = m_curSkill.GetChild<UnityEngine.UI.Text>("Level");
            icon.gameObject.SetActive(false);
            if (level != null)
            {
                level.gameObject.SetActive(true);
                level.text = skillInfo.UnlockLevel.ToString();
            }
        }
        else
        {
            icon.gameObject.SetActive(true);
            Transform level = m_curSkill.Find("Level");
            Transform lockMask = m_curSkill.GetChild<Transform>("Lock");
            if (level != null)
            {
                level.gameObject.SetActive(false);
            }
            if (lockMask != null)
            {
                lockMask.SetAsFirstSibling();
            }
        }
    }

    /// <summary>
    /// Redraws the row and picks the main button state. The checks run in a fixed priority, locked,
    /// then hurt, then can evolve, then can unlock a skill, then plain level-up, and the first
    /// match wins. Each branch except hurt sets the action's state when CurDao covers the cost and
    /// "gray" otherwise; hurt is always clickable. It ends by redrawing the bulk buttons, which
    /// closes them if funds have dropped.
    /// </summary>
    public void Refresh()
    {
        if (m_info == null)
        {
            return;
        }
        SetName(m_info.Name);
        SetIcon(m_info.Icon);
        SetLevel(m_info.Level);
        // A locked meridian previews NextEffValue, the value learning it would give.
        SetEffect(m_effDesc.ValueDesc(m_info.IsLock ? m_info.NextEffValue : m_info.NowEffValue));
        SetBGColor(Color.white);
        if (m_info.CostGoods != null)
        {
            SetCostIcon(m_info.CostGoods.Icon);
        }
        if (m_info.IsLock)
        {
            SetButtonName(btn_learn);
            SetCost(m_info.LevelUpCost);
            SetCostDesc(string.Empty);
            if (m_info.LevelUpCost <= Player.Current.CurDao)
            {
                m_btn.CurState = "learn";
            }
            else
            {
                m_btn.CurState = "gray";
            }
        }
        else if (m_info.IsHurt)
        {
            SetBGColor(new Color(1.0f, 0.5f, 0.5f));
            GoodsItem di = MeridianCore.Instance.ClearCDDan;
            if (di != null)
            {
                SetCostIcon(di.Icon);
            }
            XNumber cost = MeridianCore.Instance.getClearCDDanCost(m_info.ID);
            SetCost(cost);
            SetButtonName(btn_recove);
            m_btn.CurState = "hurt";
            // Remaining recovery time, scaled by 0.001 and clamped at zero. Example: 3725 gives h
            // = 1, m = 62 - 60 = 2, s = 5, shown as "1:02:05".
            long time = (long)((m_info.RecoverTime - DateTimeManager.Now) * 0.001f);
            if (time < 0)
            {
                time = 0;
            }
            int h = (int)(time / 3600);
            int m = (int)(time / 60 - h * 60);
            int s = (int)(time % 60);
            SetCostDesc(h.ToString() + ":" + m.ToString("D2") + ":" + s.ToString("D2"));
        }
        else if (m_info.CanEvolve)
        {
            SetCost(m_info.EvolveCost);
            SetButtonName(btn_evolve);
            if (m_info.EvolveCost <= Player.Current.CurDao)
            {
                m_btn.CurState = "evolve";
            }
            else
            {
                m_btn.CurState = "gray";
            }
            SetCostDesc(label_evolve);
        }
        else if (m_info.CanUnlockSkill)
        {
            SetCost(m_info.UnlockSkillCost);
            SetButtonName(btn_skill);
            if (m_info.UnlockSkillCost <= Player.Current.CurDao)
            {
                m_btn.CurState = "skill";
            }
            else
            {
                m_btn.CurState = "gray";
            }
            SetCostDesc(label_skill);
        }
        else
        {
            SetCost(m_info.LevelUpCost);
            SetButtonName(btn_levelup);
            if (m_info.LevelUpCost <= Player.Current.CurDao)
            {
                m_btn.CurState = "upgrade";
            }
            else
            {
                m_btn.CurState = "gray";
            }
            // The cost text shows the effect gained by one level, NextEffValue minus NowEffValue.
            SetCostDesc("+" + m_effDesc.ValueString(m_info.NextEffValue - m_info.NowEffValue));
        }

        m_showMoreButton();
    }

    /// <summary>
    /// Binds a meridian to the row. Binding the same ID again returns at once, so open bulk buttons
    /// and the drawn state stay as they are. A new ID sets the effect formatter used by Refresh,
    /// rebuilds the skill slots, closes the bulk buttons and redraws.
    /// </summary>
    public void SetInfo(MeridianInfo info)
    {
        if (m_info != null)
        {
            // Once a meridian is bound, info must be non-null here because its ID is read.
            if (m_info.ID == info.ID)
            {
                return;
            }
        }
        m_info = info;
        m_effDesc = EffectDesc.GetEffectDesc(EFFECTIDS.EFFECT_ATTR_MERIDIAN_POWER_ADD);

        m_showMeridianSkill(info);

        if (m_btnM1 != null)
        {
            m_btnM1.gameObject.SetActive(false);
        }
        if (m_btnM2 != null)
        {
            m_btnM2.gameObject.SetActive(false);
        }
        m_moreBtnShowTime = -1.0f;
        Refresh();
    }

    /// <summary>
    /// Draws skills in order and stops after the first locked one, showing every unlocked skill
    /// plus the next goal. Example: [open, open, locked, locked] draws slots 0 to 2 and hides slots
    /// from 3 to the end of the grid; with none locked, hiding starts at m_skills.Length.
    /// </summary>
    void m_showMeridianSkill(MeridianInfo info)
    {
        m_skills = info.Skills.ToArray();
        int lockIndex = 0;
        for (lockIndex = 0; lockIndex < m_skills.Length; ++lockIndex)
        {
            MeridianSkillInfo skillInfo = m_skills[lockIndex];
            m_updateSkillItem(lockIndex);
            if (skillInfo.IsLock)
            {
                break;
            }
        }
        for (int i = Math.Min(lockIndex + 1, m_skills.Length); i < m_list.transform.childCount; ++i)
        {
            Transform temp = m_list.transform.GetChild(i);
            temp.gameObject.SetActive(false);
        }
    }

    public void SetIcon(string icon)
    {
        UnityEngine.UI.Image image = this.transform.GetChild<UnityEngine.UI.Image>("Icon");
        if (image == null)
        {
            return;
        }

        Sprite sprite = ResourceMgr.Load<Sprite>(icon);
        if (sprite == null)
        {
            return;
        }

        image.sprite = sprite;
    }

    public void SetName(string name)
    {
        UnityEngine.UI.Text textL = this.transform.GetChild<UnityEngine.UI.Text>("Name");
        if (textL == null)
        {
            return;
        }

        textL.text = name;
    }

    public void SetEffect(string effect)
    {
        UnityEngine.UI.Text textL = this.transform.GetChild<UnityEngine.UI.Text>("Effect");
        if (textL == null)
        {
            return;
        }

        textL.text = effect;
    }

    public void SetLevel(int lv)
    {
        UnityEngine.UI.Text textL = this.transform.GetChild<UnityEngine.UI.Text>("Level");
        if (textL == null)
        {
            return;
        }

        textL.text = "LV" + lv.ToString();
    }

    /// <summary>
    /// Keeps the cost in m_curCost for the not-enough-funds message before writing it onto the main
    /// button.
    /// </summary>
    public void SetCost(XNumber c)
    {
        m_curCost = c;
        UnityEngine.UI.Text textL = this.transform.GetChild<UnityEngine.UI.Text>("UIButton/Cost");
        if (textL == null)
        {
            return;
        }

        textL.text = ShowNumber.ToString(c, true);

    }

    public void SetCostIcon(string icon)
    {
        UnityEngine.UI.Image image = this.transform.GetChild<UnityEngine.UI.Image>("UIButton/CostIcon");
        if (image == null)
        {
            return;
        }

        Sprite sprite = ResourceMgr.Load<Sprite>(icon);
        if (sprite == null)
        {
            return;
        }

        image.sprite = sprite;
    }

    public void SetCostDesc(string desc)
    {
        UnityEngine.UI.Text textL = this.transform.GetChild<UnityEngine.UI.Text>("UIButton/Desc");
        if (textL == null)
        {
            return;
        }

        textL.text = desc;
    }

    public void SetButtonName(string name)
    {
        UnityEngine.UI.Text textL = this.transform.GetChild<UnityEngine.UI.Text>("UIButton/Name");
        if (textL == null)
        {
            return;
        }

        textL.text = name;
    }
    public void SetBGColor(Color c)
    {
        UnityEngine.UI.Image image = this.transform.GetChild<UnityEngine.UI.Image>("bg");
        if (image == null)
        {
            return;
        }

        image.color = c;
    }

    /// <summary>
    /// While the meridian is hurt, the row redraws every frame so the countdown updates. After
    /// that, it closes the bulk buttons once 3 seconds have passed since they were last opened or
    /// clicked.
    /// </summary>
    void Update()
    {
        if (m_info != null && m_info.IsHurt)
        {
            Refresh();
        }
        if (m_moreBtnShowTime <= 0)
        {
            return;
        }

        if (Time.realtimeSinceStartup - m_moreBtnShowTime > 3.0f)
        {
            if (m_btnM1 != null)
            {
                m_btnM1.gameObject.SetActive(false);
            }
            if (m_btnM2 != null)
            {
                m_btnM2.gameObject.SetActive(false);
            }
            m_moreBtnShowTime = -1.0f;
        }
    }

    /// <summary>
    /// Closes the bulk buttons and resets the timer, so a row that is enabled again starts with
    /// them closed.
    /// </summary>
    void OnDisable()
    {
        if (m_btnM1 != null)
        {
            m_btnM1.gameObject.SetActive(false);
        }
        if (m_btnM2 != null)
        {
            m_btnM2.gameObject.SetActive(false);
        }
        m_moreBtnShowTime = -1.0f;
    }
}
