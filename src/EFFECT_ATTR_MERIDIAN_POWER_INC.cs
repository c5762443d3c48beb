/// <summary>
/// Meridian power (percent): adds its value to the player's "meridian_power_inc".
/// </summary>
public class EFFECT_ATTR_MERIDIAN_POWER_INC : EffectAttrAgent
{
    public EFFECT_ATTR_MERIDIAN_POWER_INC(EFFECTIDS id) : base(id, "meridian_power_inc")
    {
    }
}
