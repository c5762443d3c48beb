/// <summary>
/// Life span (hours): adds its value to the player's "max_life_add".
/// </summary>
public class EFFECT_ATTR_MAXLIFE_ADD : EffectAttrAgent
{
    public EFFECT_ATTR_MAXLIFE_ADD(EFFECTIDS id) : base(id, "max_life_add")
    {
    }
}
