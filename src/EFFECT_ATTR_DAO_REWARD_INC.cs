/// <summary>
/// Dao reward (percent): adds its value to the player's "dao_reward_inc".
/// </summary>
public class EFFECT_ATTR_DAO_REWARD_INC : EffectAttrAgent
{
    public EFFECT_ATTR_DAO_REWARD_INC(EFFECTIDS id) : base(id, "dao_reward_inc")
    {
    }
}
