/// <summary>
/// Tap base power (flat): adds its value to the player's "base_power_add".
/// </summary>
public class EFFECT_ATTR_INC_BASE_POWER : EffectAttrAgent
{
    public EFFECT_ATTR_INC_BASE_POWER(EFFECTIDS id) : base(id, "base_power_add")
    {
    }
}
