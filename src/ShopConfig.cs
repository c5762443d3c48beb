/// <summary>
/// Reads the "shop" table into ShopItemConfig entries.
/// </summary>
public class ShopConfig : Configs<ShopConfig, ShopItemConfig>
{
    public override string GetConfigName()
    {
        return "shop";
    }
}
