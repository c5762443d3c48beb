/// <summary>
/// Changes one battle attribute of the player, the BattleAttributeIDS given when made (kept in
/// InnerParams[0]): hp_inc, at_body_inc, df_soul_add ... go to the player's fight_attr_hp_inc,
/// fight_attr_at_inc, fight_attr_df_add ...
/// </summary>
public class EFFECT_CHANGE_BATTLE_ATTR : EffectAttrAgent
{
    public EFFECT_CHANGE_BATTLE_ATTR(EFFECTIDS id, BattleAttributeIDS attr)
        : base(id, "fight_attr_" + attr.ToString().Replace("_body", "").Replace("_soul", ""), attr.ToString())
    {
    }
}
