/// <summary>
/// Holds warehouse items keyed by their "uid" number truncated to int text.
/// </summary>
public class WarehouseConfig : Configs<WarehouseConfig, WarehouseItemConfig>
{
    protected override string getID(SLua.LuaTable cfg)
    {
        return ((int)cfg.GetNum("uid")).ToString();
    }
}
