/// <summary>
/// Treasure time (seconds off the chest interval): adds its value to the player's "treasure_time".
/// </summary>
public class EFFECT_ATTR_TREASURE_TIME : EffectAttrAgent
{
    public EFFECT_ATTR_TREASURE_TIME(EFFECTIDS id) : base(id, "treasure_time")
    {
    }
}
