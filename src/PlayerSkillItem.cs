/*
 * Drives one skill row. It shows the name, icon, level, effect and cost, and sets a multi-state
 * UIButton to "unlock", "upgrade" or "gray" based on lock state and the player's Dao. A click
 * spends through PlayerSkillCore and shows a tip. Two clicks within 0.5 s open a window with the
 * M1 and M2 bulk level-up buttons. Update closes that window 3 s after the last use, and OnDisable
 * closes it too. m_showMoreButton picks the bulk amounts by comparing Dao with the 10, 100 and
 * 1000 level costs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PlayerSkillItem : ToBehaviour
{
    /// <summary>
    /// Class-wide flag: the six strings start as language keys and are replaced once with localized
    /// text for all rows.
    /// </summary>
    static bool s_initedWord = false;
    static string sys_psk_tips_learn = "sys_psk_tips_learn";
    static string sys_psk_tips_levelup = "sys_psk_tips_levelup";
    static string sys_psk_btn_n_level = "sys_psk_btn_n_level";
    static string sys_psk_btn_learn = "sys_psk_btn_learn";
    static string sys_psk_label_need = "sys_psk_label_need";
    static string sys_psk_btn_levelup = "sys_psk_btn_levelup";
    void m_initWord()
    {
        if (s_initedWord)
            return;

        s_initedWord = true;

        sys_psk_tips_learn = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_psk_tips_learn);
        sys_psk_tips_levelup = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_psk_tips_levelup);
        sys_psk_btn_n_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_psk_btn_n_level);
        sys_psk_btn_learn = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_psk_btn_learn);
        sys_psk_label_need = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_psk_label_need);
        sys_psk_btn_levelup = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_psk_btn_levelup);
    }
    public PlayerSkillInfo Info
    {
        get { return m_info; }
    }

    protected override bool OnInit()
    {
        m_initWord();
        m_btn = UnityEx.GetChild<UIButton>(transform, "UIButton");
        if (m_btn != null)
        {
            m_btn.ClickAction = (state) =>
            {
                // A gray button with CanLevelUp true means the player lacks Dao, so the click only
                // shows the missing-cost message for m_curCost and skips UpgradeAction.
                if (state == "gray")
                {
                    if (m_info.CanLevelUp)
                    {
                        CommMsg.NoDaoCost(m_curCost);
                    }
                    return;
                }

                if (state == "unlock")
                {
                    PlayerSkillCore.Instance.Unlock(m_info.ID, Refresh);
                    UIFlyTips.ShowTips(string.Format(sys_psk_tips_learn, m_info.Name), Color.green);
                }
                else
                {
                    PlayerSkillCore.Instance.LevelUp(m_info.ID, 1, Refresh);
                    UIFlyTips.ShowTips(string.Format(sys_psk_tips_levelup, m_info.Name), Color.green);
                }

                // A second click within 0.5 s of the previous one opens the bulk buttons, but only
                // while they are closed. m_lastClickTime starts at 0, so a first click opens them
                // only within 0.5 s of startup.
                if(m_doubeClickTime > Time.realtimeSinceStartup - m_lastClickTime && m_moreBtnShowTime <= 0)
                {
                    m_moreBtnShowTime = Time.realtimeSinceStartup;
                    m_showMoreButton();
                }

                // While the window is open, each click restarts its 3 s timeout.
                if(m_moreBtnShowTime > 0)
                {
                    m_moreBtnShowTime = Time.realtimeSinceStartup;
                }
                m_lastClickTime = Time.realtimeSinceStartup;
                
                if (UpgradeAction != null)
                    UpgradeAction(this);
            };
        }

        m_btnM1 = UnityEx.GetChild<Button>(transform, "UIButton_M1");
        m_btnM2 = UnityEx.GetChild<Button>(transform, "UIButton_M2");
        if (m_btnM1 != null)
        {
            m_btnM1.gameObject.SetActive(false);
            m_btnM1.onClick.AddListener(()=>
            {
                // Using a bulk button also restarts the 3 s timeout; it runs whichever closure
                // m_showMoreButton bound most recently.
                m_moreBtnShowTime = Time.realtimeSinceStartup;
                if (m_buttonM1Action != null)
                {
                    m_buttonM1Action();
                }
                if (UpgradeAction != null)
                    UpgradeAction(this);
            });
        }

        if(m_btnM2 != null)
        {
            m_btnM2.gameObject.SetActive(false);
            m_btnM2.onClick.AddListener(()=>
            {
                m_moreBtnShowTime = Time.realtimeSinceStartup;
                if(m_buttonM2Action != null)
                {
                    m_buttonM2Action();
                }
                if (UpgradeAction != null)
                    UpgradeAction(this);
            });
        }

        return true;
    }

    void m_showMoreButton()
    {
        // A value of -1 or 0 means the window is closed, so both buttons stay hidden even when
        // Refresh calls this.
        if(m_moreBtnShowTime <= 0)
        {
            if (m_btnM1 != null)
                m_btnM1.gameObject.SetActive(false);
            if (m_btnM2 != null)
                m_btnM2.gameObject.SetActive(false);
            return;
        }
        XNumber dao = Player.Current.CurDao;
        // Tiers, for example with level costs 10:50, 100:600, 1000:9000. Dao 40 hides both. Dao
        // 300 shows only +10. Dao 700 shows +10 and +100. Dao 9000 shows +100 and +1000.
        if (dao < m_info.LevelUp10Cost)
        {
            if (m_btnM1 != null)
                m_btnM1.gameObject.SetActive(false);
            if (m_btnM2 != null)
                m_btnM2.gameObject.SetActive(false);
            return;
        }

        int addLv1 = 10;
        int addLv2 = 100;
        XNumber lv1Cost = m_info.LevelUp10Cost;
        XNumber lv2Cost = m_info.LevelUp100Cost;
        if(dao >= m_info.LevelUp1000Cost)
        {
            addLv1 = 100;
            addLv2 = 1000;
            lv1Cost = m_info.LevelUp100Cost;
            lv2Cost = m_info.LevelUp1000Cost; 
        }else if(dao < m_info.LevelUp100Cost)
        {
            if (m_btnM2 != null)
                m_btnM2.gameObject.SetActive(false);
            addLv2 = 0;

        }

                if (addLv1 != 0 && m_btnM1 != null)
        {
            m_btnM1.gameObject.SetActive(true);
            // Each call builds new closures over this call's addLv1 and addLv2, so the buttons
            // always level by the amounts shown on them.
            m_buttonM1Action = () =>
            {
                PlayerSkillCore.Instance.LevelUp(m_info.ID, addLv1, Refresh);
                UIFlyTips.ShowTips(string.Format(sys_psk_tips_learn, m_info.Name), Color.green);
            };
            Text giText = UnityEx.GetChild<Text>(m_btnM1.transform, "Desc");
            if(giText != null)
            {
                giText.text = string.Format(sys_psk_btn_n_level, addLv1);
            }

            giText = UnityEx.GetChild<Text>(m_btnM1.transform, "Cost");
            if (giText != null)
            {
                giText.text = ShowNumber.ToString(lv1Cost, true);
            }
            Image bg = UnityEx.GetChild<Image>(m_btnM1.transform, "UINormalBG/bg");
            bg = UnityEx.GetChild<Image>(m_btnM1.transform, "CostIcon");
            if (bg != null)
            {
                Sprite sp = ResourceMgr.Load<Sprite>(m_info.CostGoods.Icon);
                if (sp != null)
                {
                    bg.sprite = sp;
                }
            }
        }
        

        if (addLv2 != 0 && m_btnM2 != null)
        {
            m_btnM2.gameObject.SetActive(true);
            m_buttonM2Action = () =>
            {
                PlayerSkillCore.Instance.LevelUp(m_info.ID, addLv2, Refresh);
                UIFlyTips.ShowTips(string.Format(sys_psk_tips_learn, m_info.Name), Color.green);
            };
            Text giText = UnityEx.GetChild<Text>(m_btnM2.transform, "Desc");
            if (giText != null)
            {
                giText.text = string.Format(sys_psk_btn_n_level, addLv2);
            }
            giText = UnityEx.GetChild<Text>(m_btnM2.transform, "Cost");
            if (giText != null)
            {
                giText.text = ShowNumber.ToString(lv2Cost, true);
            }
            Image bg = UnityEx.GetChild<Image>(m_btnM2.transform, "UINormalBG/bg");
            bg = UnityEx.GetChild<Image>(m_btnM2.transform, "CostIcon");
            if (bg != null)
            {
                Sprite sp = ResourceMgr.Load<Sprite>(m_info.CostGoods.Icon);
                if (sp != null)
                {
                    bg.sprite = sp;
                }
            }
        }
    }
    public void Refresh()
    {
        // Does nothing until Init has run and SetInfo has supplied data.
        if (!this.Inited)
            return;
        if (m_info == null)
            return;

        SetName(m_info.Name);
        SetIcon(m_info.Icon);

        SetLevel(m_info.Level);
        SetEffect(m_effDesc.Desc(m_info.Desc, m_info.NowEffValue));
        SetCost(m_info.LevelUpCost);

        if (m_info.IsLock)
        {
            //未解锁显示
            //设置解锁按钮
            SetButtonName(sys_psk_btn_learn);
            //设置损耗为一个解锁条件
            SetCostDesc(string.Format(sys_psk_label_need, m_info.UnlockLevel));
            // Unlocking needs CanUnlock and a LevelUpCost strictly below the current Dao;
            // otherwise the button is gray.
            if (m_info.CanUnlock && m_info.LevelUpCost < Player.Current.CurDao)
                m_btn.CurState = "unlock";
            else
                m_btn.CurState = "gray";
        }
        else
        {
            //显示
            SetButtonName(sys_psk_btn_levelup);
            if (m_info.CanLevelUp)
            {
                // Upgrading allows a cost equal to Dao. A gray but levelable skill still lets a
                // click show the missing-cost message.
                if (m_info.LevelUpCost <= Player.Current.CurDao)
                    m_btn.CurState = "upgrade";
                else
                    m_btn.CurState = "gray";
                // The cost line shows the effect gain of the next level; for example, NowEffValue
                // 5 and NextEffValue 7 give "+" followed by ValueString(2).
                SetCostDesc("+" + m_effDesc.ValueString(m_info.NextEffValue - m_info.NowEffValue));
            }
            else
            {
                m_btn.CurState = "gray";
                // At its limit the skill shows the needed level, LevelUpLimit, instead of a gain.
                SetCostDesc(string.Format(sys_psk_label_need, m_info.LevelUpLimit));
            }
        }
        if (m_info.CostGoods != null)
        {
            SetCostIcon(m_info.CostGoods.Icon);
        }

        // Checks the bulk buttons again after each refresh. After spending, they drop to a tier
        // the player can still afford, or stay hidden if the window is closed.
        m_showMoreButton();
    }

   
    public void SetInfo(PlayerSkillInfo info)
    {
        m_info = info;
        // The EffectDesc chosen by EffectID formats both the effect text and the value gain shown
        // in Refresh.
        m_effDesc = EffectDesc.GetEffectDesc(info.EffectID);
        Refresh();
    }

    public void SetIcon(string icon)
    {
        Image img = UnityEx.GetChild<Image>(transform, "Icon");
        if (img == null)
            return;

        Sprite sp = ResourceMgr.Load<Sprite>(icon);
        if (sp == null)
            return;

        img.sprite = sp;
    }

    public void SetName(string name)
    {
        Text textLabel = UnityEx.GetChild<Text>(transform, "Name");
        if (textLabel == null)
            return;
        textLabel.text = name;
    }

    public void SetEffect(string effect)
    {
        Text textLabel = UnityEx.GetChild<Text>(transform, "Effect");
        if (textLabel == null)
            return;
        textLabel.text = effect;
    }

    public void SetLevel(long lv)
    {
        Text textLabel = UnityEx.GetChild<Text>(transform, "Level");
        if (textLabel == null)
            return;
        textLabel.text = "LV" + lv.ToString();
    }
    public void SetCost(XNumber c)
    {
        // Stored so that a click on the gray button can report this cost as unaffordable.
        m_curCost = c;
        Text textLabel = UnityEx.GetChild<Text>(transform, "UIButton/Cost");
        if (textLabel == null)
            return;
        textLabel.text = ShowNumber.ToString(c, true);
    }

    public void SetCostIcon(string icon)
    {
        Image img = UnityEx.GetChild<Image>(transform, "UIButton/CostIcon");
        if (img == null)
            return;

        Sprite sp = ResourceMgr.Load<Sprite>(icon);
        if (sp == null)
            return;

        img.sprite = sp;
    }

    public void SetCostDesc(string desc)
    {
        Text textLabel = UnityEx.GetChild<Text>(transform, "UIButton/Desc");
        if (textLabel == null)
            return;
        textLabel.text = desc;
    }

    public void SetButtonName(string name)
    {
        Text textLabel = UnityEx.GetChild<Text>(transform, "UIButton/Name");
        if (textLabel == null)
            return;
        textLabel.text = name;
    }

    void Update()
    {
        if (m_moreBtnShowTime <= 0)
            return;

        // Closes the window 3 s after it was last opened or used, and marks it closed with -1.
        if(Time.realtimeSinceStartup - m_moreBtnShowTime > 3.0f)
        {
            if (m_btnM1 != null)
                m_btnM1.gameObject.SetActive(false);
            if (m_btnM2 != null)
                m_btnM2.gameObject.SetActive(false);
            m_moreBtnShowTime = -1;
        }
    }

    /// <summary>
    /// A row that is disabled and enabled again starts with its bulk buttons hidden.
    /// </summary>
    void OnDisable()
    {
        if(m_btnM1 != null)
            m_btnM1.gameObject.SetActive(false);
        if(m_btnM2 != null)
            m_btnM2.gameObject.SetActive(false);
        m_moreBtnShowTime = -1;
    }

    public Action<PlayerSkillItem> UpgradeAction;
    PlayerSkillInfo m_info;
    Action m_buttonM1Action;
    Action m_buttonM2Action;

    EffectDesc m_effDesc;
    private Button m_btnM1 = null;
    private Button m_btnM2 = null;
    private UIButton m_btn = null;

    //按钮的数据
    float m_lastClickTime = 0;
    /// <summary>
    /// -1 while the bulk buttons are closed; otherwise the realtime they were last opened or used.
    /// </summary>
    float m_moreBtnShowTime = -1;
    float m_doubeClickTime = 0.5f;
    /// <summary>
    /// Stays at MaxValue until the first SetCost call.
    /// </summary>
    XNumber m_curCost = XNumber.MaxValue;

}
