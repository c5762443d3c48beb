/// <summary>
/// Builds a shop entry from one config row. Price, cost type, count and the auto-use flag come from
/// the config; name and description are copied from the goods item found by goods_id.
/// </summary>
public class ShopItem
{
    private int m_basePrice = 9999;

    public int ID { get; private set; }
    public int Price
    {
        // The price is scaled by the shop's current rate on every read and truncated, so a base of
        // 99 at rate 0.5 gives 49.
        get { return (int)(m_basePrice * ShopCore.Instance.Rate); }
    }

    public int CostType { get; private set; }
    public int Count { get; private set; }
    public GoodsItem Goods { get; private set; }
    public string Desc { get; private set; }
    public string Name { get; private set; }
    public bool BAutoUse { get; private set; }

    public ShopItem(int id, ShopItemConfig cfg)
    {
        ID = id;
        m_basePrice = cfg.Get<int>("price");
        CostType = cfg.Get<int>("buy_cost");
        Count = cfg.Get<int>("count");

        int goodsID = cfg.Get<int>("goods_id");
        Goods = GoodsManager.Instance.Get((long)goodsID);

        int autoUse = cfg.Get<int>("auto_use");
        BAutoUse = autoUse == 1;

        Desc = Goods.Desc;
        Name = Goods.Name;
    }

    public void UpdateInfo()
    {
        Desc = Goods.Desc;
    }
}
