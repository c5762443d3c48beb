/*
 * Lists every player skill, then adds a trailing entry with null data for the "Samsara" child of
 * the scroll view, if that child exists. m_showItem tells the two kinds apart by data type. A
 * skill row's action goes through m_skillUpgrade, which raises the level-up or unlock callback and
 * asks for a throttled Refresh. The Samsara entry hides the panel and opens UISamsara. The header
 * button runs PlayerSkillCore.LevelUpAll and refreshes when it completes.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class PlayerSkillPanel : PanelManager
{

    private Button m_samsara;

    void m_initWord()
    {
        // These statics are separate from those in PlayerSkillItem and MeridianPanel, so each
        // class localizes its own strings once.
        if (s_initedWord)
            return;

        s_initedWord = true;
        sys_psk_label_need = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_psk_label_need);
        sys_desc_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_desc_title);
        sys_desc_info = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_desc_info);
    }

    public System.Action<PlayerSkillInfo> Action_SkillLevelUp;
    public System.Action Action_SkillLevelUpALL;
    public System.Action<PlayerSkillInfo> Action_SkillUnlock;
    public System.Action<SamsaraInfo> Action_Samsara;

    void m_skillUpgrade(PlayerSkillItem item)
    {
        PlayerSkillInfo info = item.Info;
        if (info == null)
            return;

        // A level above 1 raises Action_SkillLevelUp, and exactly 1 raises Action_SkillUnlock; a
        // level below 1 raises neither, but Refresh still runs.
        if (info.Level > 1)
        {
            if (Action_SkillLevelUp != null) Action_SkillLevelUp(info);
        }

        if (info.Level == 1)
        {
            if (Action_SkillUnlock != null) Action_SkillUnlock(info);
        }
        Refresh();
    }

    // Use this for initialization
    protected override void m_initList()
    {
        m_initWord();

        Button descButton = UnityEx.GetChild<Button>(transform, "Head/Info");
        if (descButton != null)
        {
            descButton.onClick.RemoveAllListeners();
            descButton.onClick.AddListener(() =>
            {
                WindowsRoot.Open<UISystemDesc>(sys_desc_info, sys_desc_title);
            });
        }

        m_samsara = UnityEx.GetChild<Button>(m_listView.transform, "Samsara");
        if (m_samsara != null)
        {
            // The Samsara object starts hidden; m_loadList passes it to the list with null data as
            // the last entry.
            m_samsara.gameObject.SetActive(false);
        }

        m_levelupallup = UnityEx.GetChild<UIButton>(transform, "Head/UIButtonUp");
        if (m_levelupallup != null)
        {
            m_levelupallup.ClickAction = (s) =>
            {
                PlayerSkillCore.Instance.LevelUpAll(() => 
                {
                    // Calls OnRefresh directly, which bypasses Refresh's one-second throttle, and
                    // only after LevelUpAll has completed.
                    OnRefresh();
                    UIFlyTips.ShowTips("心法升級完成");
                    if (Action_SkillLevelUpALL != null) Action_SkillLevelUpALL();
                });
            };
        }

        m_listView.OnShow = m_showItem;
        m_loadList();
    }


    void m_showItem(XScrollItem item)
    {
        PlayerSkillInfo info = item.Data as PlayerSkillInfo;
        if (info != null)
        {
            PlayerSkillItem pi = item.UI.gameObject.GetComponent<PlayerSkillItem>();
            if (pi == null)
            {
                pi = item.UI.gameObject.AddComponent<PlayerSkillItem>();
                pi.Init();
                // The handler is attached only when the component is first added, so reused rows
                // do not subscribe twice.
                pi.UpgradeAction += this.m_skillUpgrade;
            }

            pi.SetInfo(info);
        }
        else
        {
            // Only the Samsara entry has null data here; it needs a Button component, and its
            // listeners are cleared so showing it again does not stack them.
            Button btn = item.UI.gameObject.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                Hide();
                WindowsRoot.Open<UISamsara>(Action_Samsara);
            });

            Text giText = UnityEx.GetChild<Text>(item.UI.transform, "Level");
            if (giText != null)
            {
                giText.text = string.Format(sys_psk_label_need, SamsaraCore.Instance.NeedLevel);
            }
        }
    }

    void m_loadList()
    {
        PlayerSkillInfo[] infos = PlayerSkillCore.Instance.GetAllSkillInfo();
        for (int i = 0; i < infos.Length; ++i)
        {
            m_listView.Add(infos[i]);
        }

        if (m_samsara != null)
        {
            m_listView.Add(null, m_samsara.transform as RectTransform);
        }

    }

    protected override void OnRefresh()
    {
        base.OnRefresh();
        PlayerSkillItem[] items = gameObject.GetComponentsInChildren<PlayerSkillItem>();
        for (int i = 0; i < items.Length; ++i)
        {
            items[i].Refresh();
        }
    }

    public override void ReLoadList()
    {
        // Rebuilds only the rows; header buttons wired in m_initList stay as they are.
        m_listView.Clear();
        m_loadList();
    }

    static bool s_initedWord = false;
    static string sys_psk_label_need = "sys_psk_label_need";
    static string sys_desc_title = "sys_playerskill_desc_title";
    static string sys_desc_info = "sys_playerskill_desc_info";
    private UIButton m_levelupallup = null;

    private bool m_samsaraBtnInited = false;
    
}
