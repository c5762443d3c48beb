/// <summary>
/// Attributes of a world NPC: its level for both body and soul, even growth.
/// </summary>
public class BattleAttributeSetNPC : BattleAttributeSet
{
    public void CalcAttrByLevel(long level)
    {
        m_bodyLevel = level;
        m_soulLevel = level;
        m_calc();
    }
}
