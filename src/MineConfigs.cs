
/// <summary>
/// Mines, loaded from "mine_class".
/// </summary>
public class MineConfigs : Configs<MineConfigs, MineConfig>
{
    public override string GetConfigName()
    {
        return "mine_class";
    }
}
