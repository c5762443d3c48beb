/// <summary>
/// Level-to-exp table for forging; GetExp returns long.MaxValue when the level row or its exp cell
/// is missing, a threshold that cannot be reached.
/// </summary>
public class LianJinLevelConfigs : Configs<LianJinLevelConfigs, LianJinLevelConfig>
{
    public override string GetConfigName()
    {
        return "duanzao_level";
    }

    public long GetExp(int level)
    {
        LianJinLevelConfig cfg = Get(level);
        if (cfg == null)
        {
            return long.MaxValue;
        }
        long exp = cfg.Get<long>("exp",long.MaxValue);
        return exp;
    }
}

/// <summary>
///炼金配置
/// </summary>
public class LianJinLevelConfig : Config
{
    public LianJinLevelConfig()
    {
        //Base value
        Define<long>("exp");
    }
}
