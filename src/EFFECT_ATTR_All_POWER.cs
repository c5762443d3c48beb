/// <summary>
/// All power (percent): adds its value to the player's "all_power_inc".
/// </summary>
public class EFFECT_ATTR_All_POWER : EffectAttrAgent
{
    public EFFECT_ATTR_All_POWER(EFFECTIDS id) : base(id, "all_power_inc")
    {
    }
}
