/*
 * Loads the alchemy formula table, where the res column becomes a RewardConfigItem array kept in
 * Resource as well as in the parsed value.
 */
using SLua;

public class LianJinFormulaConfigs : Configs<LianJinFormulaConfigs, LianJinFormulaConfig>
{
    public override string GetConfigName()
    {
        return "lianjin_formula";
    }
}

/// <summary>
///炼金配置
/// </summary>
public class LianJinFormulaConfig : Config
{
    public LianJinFormulaConfig()
    {
        //Base value
        Define<int>("level");
        Define<int>("rate");
        Define<int>("lv_rate");
        Define<int>("time");
        Define<int>("put_count");
        Define<int>("exp");
        Define<long>("target");
        // Sizes Resource to the entry count, leaving null slots for nil entries. Any entry whose
        // id or count is not positive discards the whole array, setting it to null, and stops. An
        // absent or empty table returns null and leaves Resource unchanged.
        Define<object>("res", (v) =>
        {
            LuaTable lua = v as LuaTable;
            if (lua == null)
                return null;
            var table = Lua.ToArray<LuaTable>(lua);
            if (table == null || table.Length == 0)
                return null;
            Resource = new RewardConfigItem[table.Length];
            for (int i = 0; i < table.Length; i++)
            {
                LuaTable item = table[i];
                if (item == null)
                    continue;
                long id = (long)item.GetNum("id");
                double count = item.GetNum("count");
                if (id > 0 && count > 0)
                {
                    RewardConfigItem s = new RewardConfigItem(id, count);
                    Resource[i] = s;
                }
                else
                {
                    Resource = null;
                    break;
                }
            }
            return Resource;
        }, null);
    }

    public RewardConfigItem[] Resource;
}
