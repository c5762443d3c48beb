/*
 * Describes one shop entry. It has fixed fields for level, friendship, goods, param, stock, price
 * and is_once. It also has the sold count "sc" and last sale time "st", both flagged with
 * ConfigValue.KeyFlag and updated by BuildingShopListConfigs.Sell.
 */
using System;
using UnityEngine;

public class BuildingWarehouseItem : Config
{
    public BuildingWarehouseItem()
    {
        this.Define<int>("level");
        this.Define<int>("friendship");
        this.Define<Int64>("goods");
        this.Define<string>("param");
        this.Define<double>("count");
        this.Define<Int64>("price");
        this.Define<bool>("is_once");
        this.Define<double>("sc", ConfigValue.KeyFlag);
        this.Define<Int64>("st", ConfigValue.KeyFlag);
    }

    public int level
    {
        get { return this.Get<int>("level"); }
    }

    public int friendship
    {
        get { return this.Get<int>("friendship"); }
    }

    public Int64 goods
    {
        get { return this.Get<Int64>("goods"); }
    }

    public double count
    {
        get { return this.Get<double>("count"); }
    }

    public string param
    {
        get { return this.Get<string>("param"); }
    }

    public int price
    {
        get { return this.Get<int>("price");}
    }

    public bool is_once
    {
        get { return this.Get<bool>("is_once"); }
    }

    public double sell_count
    {
        get { return this.Get<double>("sc"); }
    }

    public Int64 sell_time
    {
        get { return this.Get<Int64>("st"); }
    }

    /// <summary>
    /// Stock minus sold, so count 10 with sc 4 gives 6. Sell does not clamp sc, so this can drop
    /// below zero.
    /// </summary>
    public double left_count
    {
        get { return count - sell_count; }
    }
}
