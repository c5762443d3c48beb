/// <summary>
/// Body experience (percent): adds its value to the player's "body_exp_inc".
/// </summary>
public class EFFECT_ATTR_BODY_EXP_INC : EffectAttrAgent
{
    public EFFECT_ATTR_BODY_EXP_INC(EFFECTIDS id) : base(id, "body_exp_inc")
    {
    }
}
