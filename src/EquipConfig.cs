/*
 * Maps each equipment row to typed properties over short keys. It nests a whole
 * EquipAdditionAttributeConfigs collection under key "a", which is loaded from a Lua sub-table and
 * written back through that collection's own ToString.
 */
using System;
using SLua;

public class EquipConfigs : Configs<EquipConfigs, EquipConfig>
{

    public override string GetConfigName()
    {
        return "equip";
    }

   
}

public class EquipConfig : Config
{
    public EquipConfig()
    {
        this.Define<int>("t", 2);
        this.Define<int>("c", 2);
        this.Define<int>("q", 2);
        this.Define<long>("l", 2);
        this.Define<int>("s", 2);
        this.Define<float>("r", 2);
        // additionAttr is declared before Define so the formatter can capture it; the formatter
        // reads it only when it runs, after Define has returned and the variable has been set.
        ConfigValue additionAttr = null;
        additionAttr = this.Define<EquipAdditionAttributeConfigs>("a", (v) =>
            {
                EquipAdditionAttributeConfigs evolveSType = new EquipAdditionAttributeConfigs();
                // A null value still yields an empty collection instead of null.
                if (v != null)
                {
                    LuaTable t = v as LuaTable;
                    evolveSType.LoadLua(t);
                }
                return evolveSType;
            }, (v) =>
            {
                EquipAdditionAttributeConfigs evolveSType = v as EquipAdditionAttributeConfigs;
                if (evolveSType == null)
                {
                    return null;
                }
                // Serializes the nested rows with the same ToStringFlag as this key.
                return evolveSType.ToString(additionAttr.ToStringFlag, null);
            }, 2);
    }

    /// <summary>
    /// 装备部位
    /// </summary>
    public int Type
    {
        get { return this.Get<int>("t"); }
        set { this.Set<int>("t", value); }
    }

    /// <summary>
    /// 装备职业
    /// </summary>
    public int Class
    {
        get { return this.Get<int>("c"); }
        set { this.Set<int>("c", value); }
    }
    /// <summary>
    /// 装备品质
    /// </summary>
    public int Quality
    {
        get { return this.Get<int>("q"); }
        set { this.Set<int>("q", value); }
    }

    /// <summary>
    /// 使用等级
    /// </summary>
    public long Level
    {
        get { return this.Get<long>("l"); }
        set { this.Set<long>("l", value); }
    }

    /// <summary>
    /// 进阶属性
    /// </summary>
    public int Strength
    {
        get { return this.Get<int>("s", 0); }
        set { this.Set<int>("s", value); }
    }

    public float MakeRate
    {
        // Defaults to 0.1 when r has no value.
        get { return this.Get<float>("r", 0.1f); }
        set { this.Set<float>("r", value); }
    }

    /// <summary>
    /// 附加属性
    /// </summary>
    public EquipAdditionAttributeConfigs AdditionAttribute
    {
        get
        {
            // Never returns null: a missing collection is replaced by an empty one and stored, so
            // later reads return that same object.
            EquipAdditionAttributeConfigs evolveSType = this.Get<EquipAdditionAttributeConfigs>("a");
            if (evolveSType == null)
            {
                evolveSType = new EquipAdditionAttributeConfigs();
                this.Set<EquipAdditionAttributeConfigs>("a", evolveSType);
            }
            return evolveSType;
        }
    }
}
