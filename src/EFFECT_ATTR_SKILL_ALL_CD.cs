/// <summary>
/// All skills' cooldown: adds its value to the player's "skill_all_cd_add".
/// </summary>
public class EFFECT_ATTR_SKILL_ALL_CD : EffectAttrAgent
{
    public EFFECT_ATTR_SKILL_ALL_CD(EFFECTIDS id) : base(id, "skill_all_cd_add")
    {
    }
}
