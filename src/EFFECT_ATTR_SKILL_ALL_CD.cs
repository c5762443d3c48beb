/// <summary>
/// All skills' cooldown cleared: Do ends every skill cooldown now and, until UnDo/Done, each one
/// as it starts.
/// </summary>
public class EFFECT_ATTR_SKILL_ALL_CD : EffectAgent
{
    bool m_on;

    public EFFECT_ATTR_SKILL_ALL_CD(EFFECTIDS id) : base(id)
    {
    }

    protected override string OnDo()
    {
        // m_on keeps repeated Do calls from subscribing the handler more than once.
        if (!m_on)
        {
            PlayerSkillCore.Instance.OnStateChange += m_onStateChange;
            m_on = true;
        }
        // Result counts the skills cleared now; for example, three skills with two of them in CD
        // give 2.
        int n = 0;
        foreach (PlayerSkillInfo s in PlayerSkillCore.Instance.GetAllSkillInfo())
        {
            if (m_clear(s))
                n++;
        }
        Result = n;
        return null;
    }

    protected override void OnUnDo()
    {
        if (m_on)
            PlayerSkillCore.Instance.OnStateChange -= m_onStateChange;
        m_on = false;
    }

    static void m_onStateChange(PlayerSkillInfo s)
    {
        m_clear(s);
    }

    static bool m_clear(PlayerSkillInfo s)
    {
        PlayerSkillAgent a = s as PlayerSkillAgent;
        // Only a PlayerSkillAgent in the CD state is cleared and counted; any other skill returns
        // false.
        if (a == null || a.State != SkillState.CD)
            return false;
        a.ClearCD();
        return true;
    }
}
