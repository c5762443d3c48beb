/*
 * Defines the row type of "equip_addition_attr": attribute name, min and max percent,
 * max_grow_percent, weight, quality_limit, item id and count, and an equip_types string.
 * EquipConfig loads these rows for each piece of equipment under its "a" key.
 */
using System;
using SLua;
using Random = UnityEngine.Random;

public class EquipAdditionAttributeConfigs : Configs<EquipAdditionAttributeConfigs, EquipAdditionAttributeConfig>
{
    public override string GetConfigName()
    {
        return "equip_addition_attr";
    }
}

public class EquipAdditionAttributeConfig : Config
{
    public EquipAdditionAttributeConfig()
    {
        this.Define<string>("attr", 1);
        this.Define<float>("min_percent", 1);
        this.Define<float>("max_percent", 1);
        this.Define<float>("max_grow_percent", 1);
        this.Define<long>("weight", 1);
        this.Define<int>("quality_limit", 1);
        this.Define<long>("item_id", 1);
        this.Define<long>("item_count", 1);
        this.Define<string>("equip_types", 1);
        this.Define<long>("v", 2);
        this.Define<long>("l", 2);
    }
}
