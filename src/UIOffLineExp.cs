/*
 * Shows the offline-reward window, which lets the player claim accumulated offline dao in one of
 * four ways. The plain claim costs nothing. Two claims cost one of a specific item, and one costs
 * gold, each with its own multiplier from OffLineSys. OnInit finds the buttons and text fields and
 * wires each button to its claim method. OnOpen reads the offline totals, closes the window when
 * there is nothing to claim, and otherwise fills labels, costs, the VIP bonus and a level/reward
 * summary. The claim methods call OffLineSys and close on success; on failure they show a
 * shortfall message through UIMessageBox.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIOffLineExp : Window
{
    private Button m_get1;
    private Button m_getLowDan;
    private Button m_getHighDan;
    private Button m_getGold;

    private Text m_exp;
    private Text m_vip;

    private RectTransform m_levelInfo;
    private Text m_levelAndTime;
    private Text m_goldAndImm;
    private Text m_phase;

    /// <summary>
    /// The localized format strings are fetched once per process; afterwards these static fields
    /// hold the format text that OnOpen and the claim callbacks pass to string.Format.
    /// </summary>
    private static bool s_initedWord = false;

    private static string sys_off_dao = "sys_off_dao";
    private static string sys_off_no_dao = "sys_off_no_dao";
    private static string sys_off_get = "sys_off_get";
    private static string sys_off_no_cost = "sys_off_no_cost";
    private static string sys_off_vip_dao = "sys_off_vip_dao";
    private static string sys_off_txt_time_level = "sys_off_txt_time_level";
    private static string sys_off_txt_gold_imm = "sys_off_txt_gold_imm";
    private static string sys_off_txt_phase = "sys_off_txt_phase";

    private void m_initWord()
    {
        if (s_initedWord)
        {
            return;
        }
        s_initedWord = true;
        sys_off_dao = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_off_dao);
        sys_off_no_dao = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_off_no_dao);
        sys_off_get = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_off_get);
        sys_off_no_cost = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_off_no_cost);
        sys_off_vip_dao = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_off_vip_dao);
        sys_off_txt_time_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_off_txt_time_level);
        sys_off_txt_gold_imm = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_off_txt_gold_imm);
        sys_off_txt_phase = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_off_txt_phase);
    }

    protected override bool OnInit()
    {
        m_initWord();
        base.OnInit();
        m_get1 = UnityEx.GetChild<Button>(transform, "Root/Get1");
        m_get1.onClick.AddListener(() =>
        {
            this.getDao();            
        });

        m_exp = UnityEx.GetChild<Text>(transform, "Root/Exp");
        m_vip = UnityEx.GetChild<Text>(transform, "Root/VIP");

        m_getLowDan = UnityEx.GetChild<Button>(transform, "Root/Get2");
        // Uses the Unity object-to-bool conversion, so a missing button simply gets no listener
        // and is left out of the later OnOpen setup.
        if(m_getLowDan)
        {
            m_getLowDan.onClick.AddListener(() =>
            {
                this.getDaoLowDan();
            });
        }

        m_getHighDan = UnityEx.GetChild<Button>(transform, "Root/Get3");
        if (m_getHighDan)
        {
            m_getHighDan.onClick.AddListener(() =>
            {
                this.getDaoHighDan();
            });
        }

        m_getGold = UnityEx.GetChild<Button>(transform, "Root/Get4");
        if(m_getGold)
        {
            m_getGold.onClick.AddListener(() =>
            {
                this.getDaoGold();
            });
        }

        // The three summary texts are looked up only under LevelInfo, so all three stay null when
        // that node is absent.
        m_levelInfo = UnityEx.GetChild<RectTransform>(transform, "Root/LevelInfo");
        if (m_levelInfo != null)
        {
            m_levelAndTime = UnityEx.GetChild<Text>(m_levelInfo, "Level");
            m_goldAndImm = UnityEx.GetChild<Text>(m_levelInfo, "GoldImm");
            m_phase = UnityEx.GetChild<Text>(m_levelInfo, "Phase");
        }
        return true;
    }

    protected override bool OnOpen(object[] param)
    {
        XNumber dao = OffLineSys.Instance.OffLineDao;
        XNumber skillCDDao = OffLineSys.Instance.SKillCDBuffDao;
        // With neither offline dao nor skill-CD buff dao above zero, the window closes itself and
        // OnOpen returns false.
        if(dao <= 0 && skillCDDao <= 0)
        {
            this.Close();
            return false;
        }

        this.CloseBg = CloseBgMode.JustBg;

        if(m_exp != null)
        {
            // Dao above zero is shown through the dao format string; when only the buff dao is
            // positive, the no-dao text is shown instead.
            if(dao > 0)
            {
                m_exp.text = string.Format(sys_off_dao, ShowNumber.ToString(dao, true));
            }
            else if (skillCDDao > 0)
            {
                m_exp.text = sys_off_no_dao;
            }
            else
            {
                m_exp.text = sys_off_no_dao;
            }
        }

        // The plain claim button shows the default factor and is never hidden here, unlike the
        // three paid buttons.
        if (m_get1 != null)
        {
            Text text = UnityEx.GetChild<Text>(m_get1.transform, "Text");
            if (text != null)
            {
                text.text = string.Format(sys_off_get, OffLineSys.Instance.DefFactor);
            }
        }

        if (m_getLowDan != null)
        {
            // Paid claims are offered only while dao is above zero, so a window opened for buff
            // dao alone shows just the plain claim.
            m_getLowDan.gameObject.SetActive(dao > 0);
            Text text = UnityEx.GetChild<Text>(m_getLowDan.transform, "Text");
            if (text != null)
            {
                text.text = string.Format(sys_off_get, OffLineSys.Instance.LowDanFactor);
            }

            Image img = UnityEx.GetChild<Image>(m_getLowDan.transform, "Icon");
            GoodsItem item = GoodsManager.Instance.Get(OffLineSys.Instance.LowDanID);
            if (img != null && item != null)
            {
                Sprite sp = ResourceMgr.Load<Sprite>(item.Icon);
                if(sp != null)
                {
                    img.sprite = sp;
                }
            }

            Text text2 = UnityEx.GetChild<Text>(m_getLowDan.transform, "Cost");
            if(text2 != null && item != null)
            {
                text2.text = string.Format("{0}x1", item.Name);
                // The cost line turns red when the warehouse holds less than one of the required
                // item and white otherwise, matching the single-item cost used in getDaoLowDan.
                if(Player.Current.Warehouse.Count(OffLineSys.Instance.LowDanID) >= 1)
                {
                    text2.color = Color.white;
                }
                else
                {
                    text2.color = Color.red;
                }
            }
        }

        if (m_getHighDan != null)
        {
            m_getHighDan.gameObject.SetActive(dao > 0);
            Text text = UnityEx.GetChild<Text>(m_getHighDan.transform, "Text");
            if (text != null)
            {
                text.text = string.Format(sys_off_get, OffLineSys.Instance.HighDanFactor);
            }

            Image img = UnityEx.GetChild<Image>(m_getHighDan.transform, "Icon");
            GoodsItem item = GoodsManager.Instance.Get(OffLineSys.Instance.HighDanID);
            if (img != null && item != null)
            {
                Sprite sp = ResourceMgr.Load<Sprite>(item.Icon);
                if (sp != null)
                {
                    img.sprite = sp;
                }
            }

            Text text2 = UnityEx.GetChild<Text>(m_getHighDan.transform, "Cost");
            if (text2 != null && item != null)
            {
                text2.text = string.Format("{0}x1", item.Name);
                if (Player.Current.Warehouse.Count(OffLineSys.Instance.HighDanID) >= 1)
                {
                    text2.color = Color.white;
                }
                else
                {
                    text2.color = Color.red;
                }
            }
        }

        if(m_getGold != null)
        {
            m_getGold.gameObject.SetActive(dao > 0);
            Text text = UnityEx.GetChild<Text>(m_getGold.transform, "Text");
            if (text != null)
            {
                text.text = string.Format(sys_off_get, OffLineSys.Instance.GoldFactor);
            }

            Image img = UnityEx.GetChild<Image>(m_getGold.transform, "Icon");
            GoodsItem item = GoodsManager.Instance.Gold;
            if (img != null && item != null)
            {
                Sprite sp = ResourceMgr.Load<Sprite>(item.Icon);
                if (sp != null)
                {
                    img.sprite = sp;
                }
            }

            Text text2 = UnityEx.GetChild<Text>(m_getGold.transform, "Cost");
            if (text2 != null && item != null)
            {
                text2.text = OffLineSys.Instance.GoldCost.ToString();
                // The gold cost is compared with the player's current gold, so a cost of 500 shows
                // red whenever Gold is 499 or less.
                if (Player.Current.Gold >= OffLineSys.Instance.GoldCost)
                {
                    text2.color = Color.white;
                }
                else
                {
                    text2.color = Color.red;
                }
            }
        }

        if (m_vip != null)
        {
            int lv = VipCore.Instance.Level;
            // The VIP right value is treated as an extra multiplier and one is added to it. For
            // example, a right value of 2 gives f = 3 and shows the VIP line with the level and 3.
            // A right value of 0 gives f = 1 and hides the line.
            int f = VipCore.Instance.RightValue<int>("offline_dao") + 1;
            if (f > 1)
            {
                m_vip.text = string.Format(sys_off_vip_dao, lv, f);
            }

            m_vip.gameObject.SetActive(f > 1);
        }

        if (m_levelInfo != null)
        {
            LevelReward reward = OffLineSys.Instance.Reward;
            int addLevel = OffLineSys.Instance.AddLevel;
            int addProcess = OffLineSys.Instance.AddProcess;
            // Both durations are multiplied by 1000 before being formatted by Utils.DataTime.
            long time = OffLineSys.Instance.OffLineTime * 1000;
            long skillBufTime = OffLineSys.Instance.SkillCDBuffTime * 1000;

            // The summary is hidden only when no level and no progress were gained and there is no
            // buff dao.
            if (addLevel == 0 && addProcess == 0 && skillCDDao <= 0)
            {
                m_levelInfo.gameObject.SetActive(false);
            }
            else
            {
                m_levelInfo.gameObject.SetActive(true);

                if (m_levelAndTime != null)
                {
                    m_levelAndTime.text = string.Format(
                        sys_off_txt_time_level, 
                        Utils.DataTime(time),
                        Utils.DataTime(skillBufTime),
                        addLevel, addProcess);
                }

                if (m_goldAndImm != null)
                {
                    m_goldAndImm.text = string.Format(sys_off_txt_gold_imm, 
                        reward.gold, reward.immortal, ShowNumber.ToString(reward.dao, true));
                }

                if (m_phase != null)
                {
                    if (reward.phase != null)
                    {
                        string text = sys_off_txt_phase;
                        // Starts from the localized phase prefix and appends " name+value" for
                        // each reward entry, looking up phase config i + 1 for entry i. For
                        // example, values {5, 3} with names A and B give "prefix A+5 B+3". Entries
                        // with no config are skipped.
                        for(int i = 0; i < reward.phase.Length; i++)
                        {
                            long val = reward.phase[i];
                            PhaseConfig pc = Configs<PhaseConfigs, PhaseConfig>.Instance.Get(i + 1);
                            if(pc != null)
                            {
                                string name = pc.Get<string>("name");
                                text = string.Format("{0} {1}+{2}", text, name, val);
                            }
                        }
                        m_phase.text = text;
                        m_phase.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_phase.gameObject.SetActive(false);
                    }
                }
            }
        }

        return true;
    }

    private void getDao()
    {
        // The plain claim passes no callback and closes at once, without waiting for a result.
        OffLineSys.Instance.GetDao(null);
        Close();
    }

    private void getDaoLowDan()
    {
        // The window closes only when OffLineSys reports success. On failure, a message box shows
        // the item name and the number needed, and an unknown item shows an empty name.
        OffLineSys.Instance.GetDaoLowDan((flag) =>
        {
            if(flag) 
            {
                Close();
            }
            else
            {
                GoodsItem item = GoodsManager.Instance.Get(OffLineSys.Instance.LowDanID);
                string text = item != null ? item.Name : string.Empty;
                // One item is needed, matching the "x1" shown on the button's cost line.
                int cost = 1;
                UIMessageBox.Message(string.Format(sys_off_no_cost, text, cost));
            }
        });
    }

    private void getDaoHighDan()
    {
        OffLineSys.Instance.GetDaoHighDan((flag) =>
        {
            if (flag)
            {
                Close();
            }
            else
            {
                GoodsItem item = GoodsManager.Instance.Get(OffLineSys.Instance.HighDanID);
                string text = item != null ? item.Name : string.Empty;
                int cost = 1;
                UIMessageBox.Message(string.Format(sys_off_no_cost, text, cost));
            }
        });
    }

    private void getDaoGold()
    {
        OffLineSys.Instance.GetDaoGold((flag) =>
        {
            if(flag)
            {
                Close();
            }
            else
            {
                GoodsItem item = GoodsManager.Instance.Gold;
                string text = item != null ? item.Name : string.Empty;
                // Unlike the item claims, the shortfall message for gold reports the configured
                // GoldCost as the amount needed.
                int cost = OffLineSys.Instance.GoldCost;
                UIMessageBox.Message(string.Format(sys_off_no_cost, text, cost));
            }
        });
    }
}
