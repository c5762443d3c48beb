/// <summary>
/// Attributes of a monster: its level for body and soul, its race's growth, raised by quality
/// (White 1, each colour above +25%); the quality is kept as the color attribute.
/// </summary>
public class BattleAttributeSetMonster : BattleAttributeSet
{
    public void CalcAttrByLevel(GoodsQuality q, long level, RaceType race)
    {
        m_bodyLevel = level;
        m_soulLevel = level;
        Set("color", (int)q);
        float f = 1 + ((int)q - (int)GoodsQuality.White) * 0.25f;
        BaseAttributeGrow g = new BaseAttributeGrow { Values = new float[] { f, f, f, f, f, f } };
        RaceTypeConfig rc = Configs<RaceTypeConfigs, RaceTypeConfig>.Instance.Get((long)race);
        if (rc != null)
        {
            g = g.And(rc.Grow);
        }
        SetGrow(g);
    }
}
