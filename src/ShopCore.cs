
/// <summary>
/// Builds one shop item per shop config entry in a lazily created single instance, with each item's
/// id equal to its config position; Buy spends the player's gold and stores the bought goods in the
/// warehouse.
/// </summary>
public class ShopCore
{
    private ShopCore()
    {
        ShopItemConfig[] cfgs = Configs<ShopConfig, ShopItemConfig>.Instance.GetAll();
        m_allItems = new ShopItem[cfgs.Length];
        for (int i = 0; i < cfgs.Length; i++)
        {
            m_allItems[i] = new ShopItem(i, cfgs[i]);
        }
    }

    public float Rate
    {
        get
        {
            // Adds 1 to the player's shop_cost_inc attribute, so 0.2 gives a rate of 1.2.
            XNumber rate = Player.Current.AttributeValue("shop_cost_inc");
            return (float)rate + 1f;
        }
    }

    public static ShopCore Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ShopCore();
            }
            return _instance;
        }
    }

    public ShopItem[] AllItems()
    {
        return m_allItems;
    }

    //买东西
    public bool Buy(int id, int count)
    {
        // The id is an index into the config-ordered item array.
        if (id < 0 || id >= m_allItems.Length)
        {
            return false;
        }
        ShopItem item = m_allItems[id];
        PlayerWarehouse m_warehouse = Player.Current.Warehouse;
        XNumber gold = Player.Current.Gold;
        // For example, price 10 and count 3 cost 30 gold; with an item Count of 5, 15 goods go to
        // the warehouse.
        int consume = item.Price * count;
        if (consume > gold) return false;//只能买得起N的量
        // Goods are added only if the gold deduction succeeds.
        if (Player.Current.SubGold(consume, this,"SHOP"))
        {
            m_warehouse.Add(item.Goods, count * item.Count);//增加仓库的物品
            return true;
        }
        return false;
    }

    private static ShopCore _instance = null;

    private ShopItem[] m_allItems;
}
