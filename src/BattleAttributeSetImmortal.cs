/// <summary>
/// Attributes of an immortal: body stats follow the player's body level, soul stats the player's
/// level plus the immortal's; the growth comes from the immortal (SetGrow).
/// </summary>
public class BattleAttributeSetImmortal : BattleAttributeSet
{
    public void CalcAttrByLevel(long bodyLevel, long soulLevel)
    {
        m_bodyLevel = bodyLevel;
        m_soulLevel = soulLevel;
        m_calc();
    }
}
