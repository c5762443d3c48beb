/// <summary>
/// In a tap fight (View_FightBasePower "点击伤害+X%"): the caster's attack, and so each tap, is
/// raised by value (a fraction) while the skill is active. Args are (FightLogic, source, target).
/// </summary>
public class EFFECT_ATTR_INC_BASE_POWER_FIGHT : EffectAgent
{
    FightAgent m_source;
    XNumber m_add;

    public EFFECT_ATTR_INC_BASE_POWER_FIGHT(EFFECTIDS id) : base(id)
    {
    }

    protected override string OnDo()
    {
        m_source = Args.Length > 1 ? Args[1] as FightAgent : null;
        if (m_source == null)
            return "no fighter";
        m_add = m_source.at * Value;
        m_source.SetAttr_AT(m_source.at + m_add);
        Result = m_add;
        return null;
    }

    protected override void OnUnDo()
    {
        if (m_source == null)
            return;
        m_source.SetAttr_AT(m_source.at - m_add);
        m_source = null;
    }
}
