/*
 * One shop row: goods id, price, count, buy cost and auto_use, all plain ints.
 */
using System;
using SLua;

[Serializable]
public class ShopItemConfig : Config
{
    public ShopItemConfig()
    {
        this.Define<int>("goods_id");
        this.Define<int>("price");
        this.Define<int>("count");
        this.Define<int>("buy_cost");
        this.Define<int>("auto_use");
    }
}
