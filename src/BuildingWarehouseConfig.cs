/*
 * Reads the "BuildingWarehouse" table. Each warehouse carries its own shop list under "items",
 * built by loading the Lua table into a fresh BuildingShopListConfigs. GetShopList returns that
 * list for a warehouse ID, or null when the ID is unknown.
 */
using System;
using UnityEngine;

public class BuildingWarehouseConfigs : Configs<BuildingWarehouseConfigs, BuildingWarehouseConfig>
{
    public override string GetConfigName()
    {
        return "BuildingWarehouse";
    }

    public BuildingShopListConfigs GetShopList(Int64 ID)
    {
        BuildingWarehouseConfig bu = this.Get(ID);
        if (bu == null)
        {
            return null;
        }
        BuildingShopListConfigs data = bu.Get<BuildingShopListConfigs>("items");
        return data;
    }
}

public class BuildingWarehouseConfig : Config
{
    public BuildingWarehouseConfig()
    {
        ConfigValue _itemsCV = null;
        // Handles "items" the same way BuildingConfig does, but passes no flag. The lambda
        // captures _itemsCV so it can read its ToStringFlag.
        _itemsCV = this.Define<BuildingShopListConfigs>("items", (v) =>
        {
            BuildingShopListConfigs s = new BuildingShopListConfigs();
            s.LoadLua(v as SLua.LuaTable);
            return s;
        }, (v) =>
        {
            BuildingShopListConfigs s = v as BuildingShopListConfigs;
            if (s == null)
            {
                return null;
            }
            return s.ToString(_itemsCV.ToStringFlag);
        });
    }
}
