using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A skill button of the tap fight: shows the skill's name and its cooldown ("CD" fill), and hands
/// the skill to ClickCallback when clicked.
/// </summary>
public class FightSkillButton : MonoBehaviour
{
    public Action<FightSkillInfo> ClickCallback;

    FightSkillInfo m_info;
    Text m_name;
    Image m_cd;

    public void Init()
    {
        m_name = transform.GetChild<Text>("Text");
        m_cd = transform.GetChild<Image>("CD");
        gameObject.SafeAddComponent<Button>().onClick.AddListener(() =>
        {
            if (m_info != null && ClickCallback != null)
                ClickCallback(m_info);
        });
    }

    public void SetInfo(FightSkillInfo info)
    {
        m_info = info;
        if (m_name != null && info != null)
        {
            PlayerSkillConfig cfg = Configs<PlayerSkillConfigs, PlayerSkillConfig>.Instance.Get(info.ID);
            m_name.text = cfg != null ? cfg.Get<string>("name") : info.ID.ToString();
        }
        Update();
    }

    void Update()
    {
        if (m_cd == null || m_info == null)
            return;
        long left = m_info.CDTS + m_info.CD - DateTimeManager.Now;
        m_cd.fillAmount = m_info.State == SkillState.CD && m_info.CD > 0 ? Mathf.Clamp01((float)left / m_info.CD) : 0f;
    }
}
