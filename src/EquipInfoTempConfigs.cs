/*
 * Keys equipment goods templates by class and type combined into one number, and CalcID rebuilds
 * that key from a class, a type and a level.
 */
using SLua;

public class EquipInfoTempConfigs : Configs<EquipInfoTempConfigs, EquipInfoTempConfig>
{
    public override string GetConfigName()
    {
        return "weapon_item_temp";
    }

    static long m_crossID(long cls, int type)
    {
        // cls 3 and type 5 give 305; type must stay below 100 for keys to stay distinct, since (2,
        // 105) also gives 305.
        return cls * 100 + type;
    }

    protected override string getID(LuaTable cfg)
    {
        long cls = (long)cfg.GetNum("class", 0);
        int type = (int)cfg.GetNum("type", 0);
        return m_crossID(cls, type).ToString();
    }

    public static long CalcID(int cls, int type, long level)
    {
        // Each full 10 levels adds 1 to the class: cls 2, type 4 and level 35 give class 5 and id
        // 504.
        long newcls = (int)(level / 10) + cls;
        return m_crossID(newcls, type);
    }
}

public class EquipInfoTempConfig : Config
{


    public EquipInfoTempConfig()
    {
        this.Define<long>("goods_id", 1);
    }

    public long GoodsID
    {
        get { return this.Get<long>("goods_id"); }
    }
}
