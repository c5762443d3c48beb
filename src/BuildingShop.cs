/// <summary>
/// A shop: sells the goods of its "items" list (BuildingShopListConfigs) for silver.
/// </summary>
public class BuildingShop : Building
{
    public BuildingShop(int sceneid, BuildingConfig cfg) : base(sceneid, cfg)
    {
        CommandCell buy = Commands.Clone(Singleton<GameCommands>.Instance._BuyGoods);
        if (buy != null)
        {
            buy.SetParam(this);
            baseFunction(buy);
        }
    }

    public BuildingShopListConfigs Items
    {
        get { return m_config.Get<BuildingShopListConfigs>("items"); }
    }
}
