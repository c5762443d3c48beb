/// <summary>
/// In a tap fight (View_FightMultyPower): one strike of the caster's attack times (1 + value) at
/// the target. Args are (FightLogic, source FightAgent, target FightAgent), from FightSkill.Execute.
/// </summary>
public class EFFECT_ATTR_All_POWER_FIGHT : EffectAgent
{
    public EFFECT_ATTR_All_POWER_FIGHT(EFFECTIDS id) : base(id)
    {
    }

    protected override string OnDo()
    {
        FightLogic fight = Args.Length > 2 ? Args[0] as FightLogic : null;
        FightAgent s = fight != null ? Args[1] as FightAgent : null;
        FightAgent t = fight != null ? Args[2] as FightAgent : null;
        if (s == null || t == null)
            return "no fighters";
        Result = s.at * (1 + Value);
        fight.DoDamage(s.UID, t.UID, Result);
        return null;
    }
}
