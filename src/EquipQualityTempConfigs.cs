/*
 * Defines quality template rows from "weapon_color_temp": attribute factor, attribute count, grow
 * cost factor and price; only the attribute count has a typed property, AdditionAttributeCount.
 */
using SLua;

public class EquipQualityTempConfigs : Configs<EquipQualityTempConfigs, EquipQualityTempConfig>
{
    public override string GetConfigName()
    {
        return "weapon_color_temp";
    }
   
}

public class EquipQualityTempConfig : Config
{
    public EquipQualityTempConfig()
    {
        this.Define<float>("attr_factor");
        this.Define<int>("attr_count");
        this.Define<float>("grow_cost_factor");
        this.Define<int>("price");
    }

    public int AdditionAttributeCount
    {
        get { return this.Get<int>("attr_count"); }
    }
}
