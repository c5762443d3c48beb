/*
 * Binds the goods config collection to the "goods" table name.
 */
using SLua;

public class GoodsConfigs : Configs<GoodsConfigs, GoodsConfig>
{
    public override string GetConfigName()
    {
        return "goods";
    }
}
