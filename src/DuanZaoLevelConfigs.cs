/// <summary>
/// Looks up forging level rows; GetExp returns a level's exp, and returns long.MaxValue when the
/// level row or its exp is missing, so a level past the table has a threshold no exp can reach.
/// </summary>
public class DuanZaoLevelConfigs : Configs<DuanZaoLevelConfigs, DuanZaoLevelConfig>
{
    public override string GetConfigName()
    {
        return "duanzao_level";
    }



    public long GetExp(int level)
    {
        DuanZaoLevelConfig cfg = Get(level);
        if (cfg == null)
        {
            return long.MaxValue;
        }
        long exp = cfg.Get<long>("exp", long.MaxValue);
        return exp;
    }
}

public class DuanZaoLevelConfig : Config
{
    public DuanZaoLevelConfig()
    {
        this.Define<long>("exp");
    }
}
