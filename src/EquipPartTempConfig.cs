/*
 * Holds per-part attribute templates, with up to three attribute names and rates, keyed by class
 * times 100 plus type, so Get(c, t) finds a row without the caller building the key; class 1 and
 * type 2 give key 102.
 */
using SLua;

public class EquipPartTempConfigs : Configs<EquipPartTempConfigs, EquipPartTempConfig>
{

    public override string GetConfigName()
    {
        return "weapon_part_temp";
    }

    private int m_crossID(int c, int t)
    {
        return c * 100 + t;
    }

    protected override string getID(LuaTable cfg)
    {
        int c = (int)cfg.GetNum("class", 0);
        int t = (int)cfg.GetNum("type", 0);
        return m_crossID(c, t).ToString();
    }

    public EquipPartTempConfig Get(int c, int t)
    {
        return Get(m_crossID(c, t));
    }
}

public class EquipPartTempConfig : Config
{
    public EquipPartTempConfig()
    {
        this.Define<string>("attr1");
        this.Define<float>("rate1");
        this.Define<string>("attr2");
        this.Define<float>("rate2");
        this.Define<string>("attr3");
        this.Define<float>("rate3");
    }
}
