/*
 * Holds equipment stats that EquipAgent fills in; every setter is protected, so values change only
 * through a derived class.
 */
using UnityEngine;
using System;

public class EquipInfo : IItem
{
    public long ID { get; protected set; }
    public string Name { get; protected set; }
    public string Icon { get; protected set; }
    public string Desc { get; protected set; }
    public int Quality { get; protected set; }
    public XNumber Price { get; protected set; }
    /// <summary>
    /// Half of Price, floored.
    /// </summary>
    public XNumber SellPrice { get { return XNumber.Floor(this.Price * 0.5f);} }

    public EquipType Type { get; protected set; }
    public EquipTemplate Class { get; protected set; }

    public EquipAttrInfo[] BaseAttr { get; protected set; }
    /// <summary>
    /// Addition attributes, mirrored from EquipAgent's addition-attribute agent and possibly null.
    /// </summary>
    public EquipAttrInfo[] Addttr { get; protected set; }

    public long Level { get; protected set; }
    /// <summary>
    /// Current strength level, which EquipAgent only raises through SetStrength.
    /// </summary>
    public int strength { get; protected set; }
    public XNumber Power { get; protected set; }

    public float MakeRate { get; protected set; }
    public bool IsEquiped { get; protected set; }

    /// <summary>
    /// False only for jewelry.
    /// </summary>
    public bool CanStrength { get { return !(this.Type == EquipType.Jewelry); } }

    /// <summary>
    /// EquipAgent sets MaxLevel to UseLevel + 99, with UseLevel the level rounded down to a
    /// hundred, minimum 1.
    /// </summary>
    public long MaxLevel { get; protected set; }
    public long UseLevel { get; protected set; }

    public XNumber LevelUpCost { get; protected set; } 
    public XNumber DecomposItemCount { get; protected set; }
}
