/*
 * Holds a shop list as BuildingWarehouseItem entries, keyed by "id" or, when that is null or
 * empty, by "index". Merging keeps the old item object and overwrites its state from the new one.
 * Sell records sales on an item.
 */
using System;
using SLua;
using UnityEngine;

public class BuildingShopListConfigs : Configs<BuildingShopListConfigs, BuildingWarehouseItem>
{
    protected override void OnCreate()
    {
        base.OnCreate();
        BMustMerge = true;
        // Copies the new item's serialized text into the old item and returns the old instance. If
        // either value is not a BuildingWarehouseItem, the old value comes back untouched.
        OnMerge = (cold, cnew) =>
        {
            BuildingWarehouseItem itemOld = cold as BuildingWarehouseItem;
            BuildingWarehouseItem itemNew = cnew as BuildingWarehouseItem;
            if (itemOld != null && itemNew != null)
            {
                itemOld.FromString(itemNew.ToString());
            }
            return itemOld;
        };
    }

    protected override string getID(LuaTable cfg)
    {
        string id = cfg.GetStr("id", null);
        if (string.IsNullOrEmpty(id))
        {
            id = cfg.GetStr("index", null);
        }
        return id;

    }

    /// <summary>
    /// Unknown ids are ignored. Otherwise st becomes time and count is added to sc, so an sc of 2
    /// after Sell(id, 3, t) becomes 5.
    /// </summary>
    public void Sell(Int64 id, double count, Int64 time)
    {
        BuildingWarehouseItem item = this.Get(id);
        if (item != null)
        {
            item.Set<Int64>("st", time);
            double cur = item.Get<double>("sc");
            cur += count;
            item.Set<double>("sc", cur);
        }
    }
}
