/*
 * Shows meridian entries in the panel's scroll list, up to and including the first locked one, and
 * passes each row's upgrade, unlock and skill-unlock actions on to the public Action_ callbacks.
 * PanelManager.Show calls m_initList on first show. It localizes the label strings, wires the
 * header buttons to MeridianCore's bulk operations and fills the list. m_onShowItem attaches a
 * MeridianItem to each row the first time that row is shown. lockIndex holds the position of the
 * last listed entry, so an unlock can append the next one. OnRefresh redraws every MeridianItem
 * and the header rate text.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MeridianPanel : PanelManager
{
    /// <summary>
    /// The three strings below start as language keys, and m_initWord swaps in their localized text
    /// once for all instances; without this flag a second pass would look up the already translated
    /// text as a key.
    /// </summary>
    static bool s_initedWord = false;
    static string label_change_pwor = "sys_mrd_label_change_pwor";
    static string sys_desc_title = "sys_meridian_desc_title";
    static string sys_desc_info = "sys_meridian_desc_info";
    void m_initWord()
    {
        if (s_initedWord)
            return;

        s_initedWord = true;

        label_change_pwor = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(label_change_pwor);
        sys_desc_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_desc_title);
        sys_desc_info = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_desc_info);
    }

    void m_onShowItem(XScrollItem item)
    {
        MeridianInfo info = item.Data as MeridianInfo;
        RectTransform go = item.UI;

        // Row UIs are reused, so the MeridianItem and its three callbacks are attached only the
        // first time a row is seen; later shows only rebind the data through SetInfo.
        MeridianItem mi = go.GetComponent<MeridianItem>();
        if (mi == null)
        {
            mi = item.UI.gameObject.AddComponent<MeridianItem>();
            mi.Init();
            mi.UpgradeAction = m_meridianUpgrade;
            mi.UnlockAction = m_meridianUnlock;
            mi.UnlockSkillAction = m_meridianUnlockSkill;
        }

        mi.SetInfo(info);
    }

    void m_meridianUpgrade(MeridianItem item)
    {
        MeridianInfo info = item.Info;
        if (info == null)
            return;

        if (Action_LevelUp != null) Action_LevelUp(info);
    }
    void m_meridianUnlock(MeridianItem item)
    {
        MeridianInfo info = item.Info;
        if (info == null)
            return;
        // lockIndex is the last listed entry, so unlocking it reveals the next entry from
        // m_meridianInfos, if there is one, and calls ToFirst on the list.
        lockIndex++;
        if (lockIndex < m_meridianInfos.Length)
        {
            this.m_listView.Add(m_meridianInfos[lockIndex], 0);
            this.m_listView.ToFirst();
        }

        if (Action_Unlock != null) Action_Unlock(info);
    }

    void m_meridianUnlockSkill(MeridianItem item)
    {
        MeridianInfo info = item.Info;
        if (info == null)
            return;
        // Refresh is throttled by PanelManager, so several quick skill unlocks cause at most one
        // OnRefresh per second.
        Refresh();

        if (Action_UnlockSkill != null) Action_UnlockSkill(info);
    }

    // Use this for initialization
    protected override void m_initList()
    {
        m_initWord();

        Button descButton = UnityEx.GetChild<Button>(transform, "Head/Info");
        if(descButton!=null)
        {
            descButton.onClick.RemoveAllListeners();
            descButton.onClick.AddListener(() => {
                WindowsRoot.Open<UISystemDesc>(sys_desc_info, sys_desc_title);
            });
        }
        
        m_changeRate = UnityEx.GetChild<Text>(transform, "Head/Desc");
        m_meridianInfos = MeridianCore.Instance.GetAllMeridianInfo();
        m_listView.OnShow = m_onShowItem;
        m_listView.Clear();
        // Example: with A and B unlocked and C and D locked, A, B and C are added, and lockIndex
        // ends at 2.
        for (int i = 0; i < m_meridianInfos.Length; ++i)
        {
            m_listView.Add(m_meridianInfos[i],0);
            lockIndex = i;
            if (m_meridianInfos[i].IsLock)
                break;
        }
        m_upeateHeadInfo();
        m_levelupallup = UnityEx.GetChild<UIButton>(transform, "Head/UIButtonUp");
        if (m_levelupallup != null)
        {
            // ClickAction is assigned, not added, so running m_initList again from ReLoadList
            // replaces these handlers instead of stacking them; the description button clears its
            // listeners first for the same reason.
            m_levelupallup.ClickAction = (s) =>
            {
                MeridianCore.Instance.LevelUpAll(true, OnRefresh);
                if (Action_LevelUpAll != null) Action_LevelUpAll();
            };
        }

        m_levelupalldown = UnityEx.GetChild<UIButton>(transform, "Head/UIButtonDown");
        if (m_levelupalldown != null)
        {
            m_levelupalldown.ClickAction = (s) =>
            {
                MeridianCore.Instance.LevelUpAll(false, OnRefresh);
                if (Action_LevelUpAll != null) Action_LevelUpAll();
            };
        }

        m_levelupallskill = UnityEx.GetChild<UIButton>(transform, "Head/UIButtonSkill");
        if (m_levelupallskill != null)
        {
            m_levelupallskill.ClickAction = (s) =>
            {
                MeridianCore.Instance.UnlockSkillAll(false, OnRefresh);
                if (Action_UnlockSkillAll != null) Action_UnlockSkillAll();
            };
        }

        m_evolveAll = UnityEx.GetChild<UIButton>(transform, "Head/UIButtonEvolve");
        if (m_evolveAll != null)
        {
            m_evolveAll.ClickAction = (s) =>
            {
                MeridianCore.Instance.EvolveAll(false,OnRefresh);
                if (Action_EvolveAll != null) Action_EvolveAll();
            };
        }

    }

    void m_upeateHeadInfo()
    {

        if (m_changeRate != null)
        {
            // Shows the attribute as a percentage cut to two decimals: 0.123456 becomes
            // floor(1234.56) = 1234, then 12.34.
            float value = Mathf.Floor((float)Player.Current.AttributeValue("tap_power_from_meridian") * 10000);
            value /= 100;
            m_changeRate.text = string.Format(label_change_pwor, value);
        }
    }

    protected override void OnRefresh()
    {
        base.OnRefresh();
        MeridianItem[] items = gameObject.GetComponentsInChildren<MeridianItem>();
        for(int i=0;i<items.Length;i++)
        {
            items[i].RefreshSkill();
            items[i].Refresh();
        }

        m_upeateHeadInfo();
    }

    public override void ReLoadList()
    {
        // Rebuilds from scratch; m_initList clears the list and works out lockIndex again from the
        // current lock states.
        lockIndex = 0;
        m_initList();
    }
    public System.Action<MeridianInfo> Action_LevelUp;
    public System.Action Action_LevelUpAll;
    public System.Action Action_UnlockSkillAll;
    public System.Action Action_EvolveAll;
    public System.Action<MeridianInfo> Action_Unlock;
    public System.Action<MeridianInfo> Action_UnlockSkill;
    MeridianInfo[] m_meridianInfos;
    Text m_changeRate;
    int lockIndex;
    UIButton m_levelupallup;
    UIButton m_levelupalldown;
    UIButton m_levelupallskill;
    UIButton m_evolveAll;
}
