/// <summary>
/// Adds attributes up into a battle power: flat attributes count by value, percent attributes
/// (attribute_configs is_percent) by value * 100.
/// </summary>
public class BattlePowerCalc
{
    XNumber m_value = 0;

    public void AddAttr(BattleAttributeIDS id, XNumber value)
    {
        BattleAttributeConfig cfg = Configs<BattleAttributeConfigs, BattleAttributeConfig>.Instance.Get(id);
        m_value += (cfg != null && cfg.IsPercent) ? value * 100 : value;
    }

    public XNumber Value
    {
        get { return m_value; }
    }
}
