/// <summary>
/// Practice speed (percent): adds its value to the player's "practice_power_inc".
/// </summary>
public class EFFECT_ATTR_EXP : EffectAttrAgent
{
    public EFFECT_ATTR_EXP(EFFECTIDS id) : base(id, "practice_power_inc")
    {
    }
}
