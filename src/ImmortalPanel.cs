/*
 * Drives a Unity panel that lists the player's immortals and lets them draw new ones in batches of
 * 1, 10 or 100, paid in gold. m_initList localizes the text once, wires the header and draw
 * buttons, then builds the list. A paid draw first checks gold, then asks for confirmation unless
 * the game setting suppresses the prompt. Each draw callback from ImmortalCore rebuilds the list
 * and calls Refresh. OnRefresh either rebuilds or refreshes rows in place, depending on whether
 * the immortal count changed. Update polls draw costs and the free-draw countdown every frame once
 * the panel is inited.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ImmortalPanel : PanelManager {
    Button m_getNew;
    Button m_getNew10;
    Button m_getNew100;
    Button m_exchange;
    Text m_allPower;
    Text m_immortalCount;
    Image m_immortalIcon;

    /// <summary>
    /// The flag is static, so localization runs once for all panel instances. The string fields
    /// below are overwritten with their translations, and a second pass would look those
    /// translations up as keys.
    /// </summary>
    static bool s_initedWord = false;

    /// <summary>
    /// Each field holds a language key until m_initWord replaces it with the localized text.
    /// Several of these become string.Format templates filled in later, such as the power value,
    /// counts and hours/minutes/seconds.
    /// </summary>
    static string label_all_power = "sys_imm_label_all_power";
    static string box_get_new = "sys_imm_box_get_new";
    static string box_get_title = "sys_imm_box_get_title";
    static string btn_get_free = "sys_imm_btn_get_free";
    static string label_free_tiem = "sys_imm_label_free_tiem";
    static string tips_no_cost = "sys_imm_tips_no_cost";
    static string tips_free_count = "sys_imm_free_count_count";
    static string tips_free_count0 = "sys_imm_free_count_count0";
    static string tips_free_count1 = "sys_imm_free_count_count1";
    static string tips_xunfang_name = "sys_imm_xunfang_name";
    static string sys_desc_title = "sys_immortal_desc_title";
    static string sys_desc_info = "sys_immortal_desc_info";
    static string sys_immortal_ask_title = "sys_immortal_ask_title";
    static string sys_immortal_ask_info = "sys_immortal_ask_info";

    private void m_initWord() {
        if (s_initedWord)
            return;
        s_initedWord = true;
        label_all_power = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(label_all_power);
        box_get_new = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(box_get_new);
        box_get_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(box_get_title);
        btn_get_free = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(btn_get_free);
        label_free_tiem = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(label_free_tiem);
        tips_no_cost = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_no_cost);
        tips_free_count = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_free_count);
        tips_free_count0 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_free_count0);
        tips_free_count1 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_free_count1);
        tips_xunfang_name = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_xunfang_name);
        sys_desc_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_desc_title);
        sys_desc_info = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_desc_info);
        sys_immortal_ask_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_immortal_ask_title);
        sys_immortal_ask_info = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_immortal_ask_info);
    }

    protected override void m_initList() {
        // Must run first, because the button labels below are formatted with the localized
        // tips_xunfang_name.
        m_initWord();

        var descButton = UnityEx.GetChild<Button>(transform, "Head/Info");
        if(descButton != null) {
            descButton.onClick.RemoveAllListeners();
            descButton.onClick.AddListener(() => {
                WindowsRoot.Open<UISystemDesc>(sys_desc_info, sys_desc_title);
            });
        }

        m_allPower = UnityEx.GetChild<Text>(transform, "Head/AllPowerDesc");
        m_immortalCount = UnityEx.GetChild<Text>(transform, "Head/ImmortalDesc");
        m_immortalIcon = UnityEx.GetChild<Image>(transform, "Head/Icon");

        m_getNew = UnityEx.GetChild<Button>(transform, "Buttons/UIButton");
        if(m_getNew != null) {
            m_getNew.onClick.AddListener(() => {
                m_getNewImmortal(1);
            });
            var name = UnityEx.GetChild<Text>(m_getNew.transform, "Name");
            if(name != null) {
                name.text = string.Format(tips_xunfang_name, 1);
            }
        }

        m_exchange = UnityEx.GetChild<Button>(transform, "Buttons/Exchage");
        if(m_exchange != null) {
            m_exchange.onClick.AddListener(() => {
                WindowsRoot.Open<UIImmortalExchage>();
            });
        }

        m_getNew10 = UnityEx.GetChild<Button>(transform, "Buttons/UIButton10");
        if(m_getNew10 != null) {
            m_getNew10.onClick.AddListener(() => {
                m_getNewImmortal(10);
            });
            var name = UnityEx.GetChild<Text>(m_getNew10.transform, "Name");
            if(name != null) {
                name.text = string.Format(tips_xunfang_name, 10);
            }
        }

        m_getNew100 = UnityEx.GetChild<Button>(transform, "Buttons/UIButton100");
        if(m_getNew100 != null) {
            m_getNew100.onClick.AddListener(() => {
                m_getNewImmortal(100);
            });
            var name = UnityEx.GetChild<Text>(m_getNew100.transform, "Name");
            if(name != null) {
                name.text = string.Format(tips_xunfang_name, 100);
            }
        }

        // OnShow is assigned before ReLoadList so the rows added during the reload are bound
        // through m_onShowItem.
        m_listView.OnShow = m_onShowItem;
        ReLoadList();
        m_updateFree();
    }

    #region immortal action
    /// <summary>
    /// Binds a list row to its ImmortalInfo. The ImmortalItem component and its upgrade/reset
    /// handlers are attached only the first time a UI object is seen, so a reused row keeps one
    /// subscription. SetInfo rebinds the data on every show.
    /// </summary>
    void m_onShowItem(XScrollItem item) {
        var info = item.Data as ImmortalInfo;
        var ui = item.UI;
        var comp = ui.GetComponent<ImmortalItem>();
        if (comp == null) {
            comp = item.UI.gameObject.AddComponent<ImmortalItem>();
            comp.Init();
            comp.UpgradeAction += m_immortalUpgrade;
            comp.ResetAction += m_immortalReset;
        }
        comp.SetInfo(info);
    }

    /// <summary>
    /// Forwards the row's info to the external Action_LevelUp hook, then refreshes the panel. A row
    /// with no info is ignored.
    /// </summary>
    void m_immortalUpgrade(ImmortalItem item) {
        var info = item.Info;
        if (info == null)
            return;
        if (Action_LevelUp != null) {
            Action_LevelUp(info);
        }
        Refresh();
    }

    void m_immortalReset(ImmortalItem item) {
        var info = item.Info;
        if (Action_Reset != null) {
            Action_Reset(info);
        }
        Refresh();
    }

    void m_immortalNew(ImmortalItem item) {
        var info = item.Info;
        if (Action_New != null) {
            Action_New(info);
        }
        Refresh();
    }

    /// <summary>
    /// Hooks set by the panel's owner. Each is null-checked before it is invoked, so leaving one
    /// unset simply skips it.
    /// </summary>
    public System.Action<ImmortalInfo> Action_LevelUp;
    public System.Action<ImmortalInfo> Action_Reset;
    public System.Action<ImmortalInfo> Action_New;
    #endregion

    #region update data

    void m_updateHeadInfo() {
        if (m_allPower != null) {
            // The fraction is shown truncated to two decimals of a percentage. For example,
            // 0.123456 becomes 1234.56, floors to 1234, and displays as 12.34.
            float p = (float)ImmortalCore.Instance.TotalImmortalPowerValue;
            p *= 10000;
            p = Mathf.Floor(p);
            p /= 100;
            m_allPower.text = string.Format(label_all_power, p);
        }
        if(m_immortalCount != null) {
            m_immortalCount.text = ShowNumber.ToString(Player.Current.ImmortalPoint, true);
        }
    }

    /// <summary>
    /// The type picks the ImmortalCore draw call, and any other value does nothing. Only the single
    /// draw fires Action_New. ReLoadList runs before Refresh, so OnRefresh already sees matching
    /// counts and only updates the header and free text.
    /// </summary>
    void m_doGetNew(int type) {
        if(type == 1) {
            ImmortalCore.Instance.GetNew((ImmortalInfo immortal) => {
                WindowsRoot.Open<UIGetImmortal>(immortal);
                ReLoadList();
                if (Action_New != null) {
                    Action_New(immortal);
                }
                Refresh();
            });
        }
        else if(type == 10) {
            ImmortalCore.Instance.GetNew10((ImmortalInfo[] immortals) => {
                WindowsRoot.Open<UIGetImmortal>(immortals);
                ReLoadList();
                Refresh();
            });
        }
        else if(type == 100) {
            ImmortalCore.Instance.GetNew100((ImmortalInfo[] immortals) => {
                WindowsRoot.Open<UIGetImmortal>(immortals);
                ReLoadList();
                Refresh();
            });
        }
    }

    /// <summary>
    /// Looks up the cost for the batch size. An unmatched type leaves cost at 0, which passes
    /// straight to m_doGetNew, where nothing happens.
    /// </summary>
    void m_getNewImmortal(int type) {
        int cost = 0;
        if(type == 1) {
            cost = ImmortalCore.Instance.GetNewCost();
        }
        else if(type == 10) {
            cost = ImmortalCore.Instance.GetNewCost10();
        }
        else if(type == 100) {
            cost = ImmortalCore.Instance.GetNewCost100();
        }
        if(cost > Player.Current.Gold) {
            UIFlyTips.ShowTips(tips_no_cost, Color.red);
            return;
        }

        // A cost of 0 means a free draw, so it skips the confirmation prompt.
        if(cost == 0) {
            m_doGetNew(type);
        }
        else {
            var conf = Game.Setting;
            if(conf != null && conf.BNoImmortalNewAsk) {
                m_doGetNew(type);
            }
            else {
                // The prompt template receives the cost as {0} and the batch size as {1}.
                var box = UIMessageBox.Message(string.Format(sys_immortal_ask_info, cost, type),
                    sys_immortal_ask_title,
                    () => {
                        m_doGetNew(type);
                    }, true);
                box.ShowNoAskButton = true;
                box.NoAskButtonSelect = false;
                // The suppression setting is turned on only when the player ticks "don't ask" and
                // a settings object exists. Later paid draws then skip this box.
                box.OnNoAsk = (flag) => {
                    if(flag && conf != null) {
                        conf.BNoImmortalNewAsk = true;
                    }
                };
            }
        }
    }
    #endregion

    List<ImmortalInfo> m_immortalInfos;

    public override void ReLoadList() {
        m_listView.Clear();
        m_immortalInfos = new List<ImmortalInfo>(ImmortalCore.Instance.GetAllImmortalInfo());

        // When both entries are locked, higher Color comes first. Otherwise, if either level is 0,
        // the higher level comes first: levels 3 and 0 give 0 - 3 = -3, so the level-3 entry sorts
        // ahead. All remaining pairs sort by Color, highest first.
        m_immortalInfos.Sort((ImmortalInfo i1, ImmortalInfo i2) => {
            if(i1.IsLock && i2.IsLock) {
                return i2.Color - i1.Color;
            }
            else if(i1.Level * i2.Level == 0) {
                return (int)(i2.Level - i1.Level);
            }
            return i2.Color - i1.Color;
        });

        for(int i = 0; i < m_immortalInfos.Count; i++) {
            m_listView.Add(m_immortalInfos[i]);
        }
        m_updateHeadInfo();
    }

    protected override void OnRefresh() {
        base.OnRefresh();
        var all = ImmortalCore.Instance.GetAllImmortalInfo();
        // A changed immortal count means entries were added or removed, so the list is rebuilt.
        // Otherwise only the existing row components are refreshed.
        int count = m_listView.Count;
        if(all.Length != count) {
            ReLoadList();
        }
        else {
            // Without the includeInactive argument, Unity returns only active ImmortalItem
            // components. Rows whose objects are inactive are not refreshed here.
            var items = gameObject.GetComponentsInChildren<ImmortalItem>();
            for(int i = 0; i < items.Length; i++) {
                items[i].Refresh();
            }
        }
        m_updateHeadInfo();
        m_updateFree();
    }

    /// <summary>
    /// Shows progress toward the next 10- and 100-draw milestone. A count of 37 gives c10 = 7 and
    /// c100 = 37, so the template receives 3 and 63. A count of 100 or 200 selects
    /// tips_free_count1. A count of 0, 50 or 110 selects tips_free_count0.
    /// </summary>
    void m_updateFree() {
        var free = UnityEx.GetChild<Text>(transform, "FreeDesc");
        if(free != null) {
            var count = ImmortalCore.Instance.GetXunFangCount();
            var c10 = count % 10;
            var c100 = count % 100;
            if(count > 99 && c100 == 0) {
                free.text = tips_free_count1;
            }
            else if(c10 == 0) {
                free.text = tips_free_count0;
            }
            else {
                free.text = string.Format(tips_free_count, 10 - c10, 100 - c100);
            }
        }
    }

    /// <summary>
    /// Polls every frame and re-finds each child by path, so the costs and countdown track
    /// ImmortalCore without any event.
    /// </summary>
    void Update() {
        if(!Inited)
            return;
        var c10 = UnityEx.GetChild<Text>(transform, "Buttons/UIButton10/Cost");
        if(c10 != null) {
            c10.text = ImmortalCore.Instance.GetNewCost10().ToString();
        }
        var c100 = UnityEx.GetChild<Text>(transform, "Buttons/UIButton100/Cost");
        if(c100 != null) {
            c100.text = ImmortalCore.Instance.GetNewCost100().ToString();
        }

        var get = UnityEx.GetChild<Text>(transform, "Buttons/UIButton/Cost");
        var grt = UnityEx.GetChild<Text>(transform, "Buttons/UIButton/Desc");

        var cost1 = ImmortalCore.Instance.GetNewCost();
        // A zero single-draw cost means a free draw is available. The button shows the remaining
        // free draws, the countdown text is hidden, and the method returns before computing the
        // timer.
        if(cost1 == 0) {
            if(get != null) {
                get.text = string.Format(btn_get_free, ImmortalCore.Instance.FreeXunFangCount - ImmortalCore.Instance.FreeCountUsed);
            }
            if(grt != null) {
                grt.gameObject.SetActive(false);
            }
            return;
        }
        else {
            if(get != null) {
                get.text = cost1.ToString();
            }
            if(grt != null) {
                grt.gameObject.SetActive(true);
            }
        }

        var time = ImmortalCore.Instance.NextFreeGetTimeLeft();
        // The remaining time arrives in milliseconds. The "D2" format used below requires an
        // integral type, so this is integer division down to whole seconds.
        time /= 1000;

        // For example, 3725000 ms becomes 3725 s, giving h = 1, m = 2 and s = 5, displayed as 01,
        // 02 and 05.
        var h = time / 3600;
        var m = (time - h * 3600) / 60;
        var s = time % 60;

        if(grt != null) {
            grt.text = string.Format(label_free_tiem, h.ToString("D2"), m.ToString("D2"), s.ToString("D2"));
        }
    }
}
