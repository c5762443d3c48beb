/*
 * One warehouse slot: uid, goods_id and an XNumber count, all flagged with ConfigValue.KeyFlag.
 */
using System;
using UnityEngine;

[Serializable]
public class WarehouseItemConfig : Config
{
    public WarehouseItemConfig()
    {
        this.Define<Int64>("uid", ConfigValue.KeyFlag);
        this.Define<Int64>("goods_id", ConfigValue.KeyFlag);
        this.Define<XNumber>("count", ConfigValue.KeyFlag);
    }
}
