/// <summary>
/// Meridian power (flat): adds its value to the player's "meridian_power_add".
/// </summary>
public class EFFECT_ATTR_MERIDIAN_POWER_ADD : EffectAttrAgent
{
    public EFFECT_ATTR_MERIDIAN_POWER_ADD(EFFECTIDS id) : base(id, "meridian_power_add")
    {
    }
}
