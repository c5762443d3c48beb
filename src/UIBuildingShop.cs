/*
 * Sells a shop's goods for silver, one unit at a time. OnOpen takes the shop from the first open
 * parameter. OnRefresh lists the items at or below the shop's level, and the list calls m_showItem
 * for each row it shows. A purchase takes the silver, gives the goods, records the sale and
 * refreshes the window.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A XueYu shop's counter: the goods of its list that its level offers, each with its price in
/// silver and its stock (count less what was sold); "Buy" buys one.
/// </summary>
public class UIBuildingShop : Window
{
    BuildingShop m_shop;
    XScrollView m_list;

    protected override bool OnInit()
    {
        base.OnInit();
        transform.GetChild<Button>("Close").onClick.AddListener(Close);
        m_list = transform.GetChild<XScrollView>("List");
        m_list.OnShow = m_showItem;
        return true;
    }

    protected override bool OnOpen(object[] param)
    {
        // Any parameter that is not a BuildingShop makes the open fail.
        m_shop = GetParamAt(param, 0) as BuildingShop;
        return m_shop != null;
    }

    protected override void OnRefresh()
    {
        // Open shows the window (and refreshes it) before OnOpen names the shop.
        if (m_shop == null)
            return;
        Text title = transform.GetChild<Text>("Title");
        if (title != null)
            title.text = m_shop.Name;
        m_list.Clear();
        BuildingShopListConfigs items = m_shop.Items;
        BuildingWarehouseItem[] all = items != null ? items.GetAll() : null;
        for (int i = 0; all != null && i < all.Length; i++)
        {
            // For example, a level 2 shop lists items of levels 1 and 2 but not level 3.
            if (all[i].level <= m_shop.Level)
                m_list.Add(all[i]);
        }
    }

    void m_showItem(XScrollItem item)
    {
        BuildingWarehouseItem it = item.Data as BuildingWarehouseItem;
        GoodsItem goods = GoodsManager.Instance.Get(it.goods);
        Text name = item.UI.GetChild<Text>("Name");
        if (name != null)
            name.text = goods != null ? goods.Name : it.goods.ToString();
        Text price = item.UI.GetChild<Text>("Price");
        if (price != null)
            price.text = string.Format("{0} 剩{1}", it.price, it.left_count);
        Button buy = item.UI.GetChild<Button>("Buy");
        // Clearing earlier listeners means a tap makes only one purchase, even when this row's UI
        // is shown again.
        buy.onClick.RemoveAllListeners();
        buy.onClick.AddListener(() => m_buy(it));
    }

    void m_buy(BuildingWarehouseItem it)
    {
        if (it.left_count < 1)
        {
            UIFlyTips.ShowTips("已售罄");
            return;
        }
        // Silver is taken before the goods are given; if Del fails, nothing has changed.
        if (!Player.Current.Warehouse.Del(GoodsManager.Instance.SilverID, it.price))
        {
            UIFlyTips.ShowTips("银两不足");
            return;
        }
        Player.Current.Warehouse.Add(it.goods, 1, it.param);
        // The sale is recorded with the current time before Refresh redraws the rows.
        m_shop.Items.Sell(it.ID, 1, DateTimeManager.Now);
        Refresh();
    }
}
