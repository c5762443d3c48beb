/*
 * Reads the "weapon" table into WeaponConfig entries. Each entry has a translated name, ani, level
 * limits, grade goods and cost, condition fields, a flagged level and state, and four effects.
 */
using System;

public class WeaponConfigs : Configs<WeaponConfigs, WeaponConfig>
{
    public override string GetConfigName()
    {
        return "weapon";
    }
}


[Serializable]
public class WeaponConfig : Config
{
    public WeaponConfig()
    {
        this.Define<string>("name", (v) => { return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString()); }, null);
        this.Define<string>("ani");
        this.Define<Int32>("max_level");
        this.Define<Int32>("level", ConfigValue.KeyFlag);
        this.Define<Int32>("grade_goods");
        this.Define<Int32>("grade_cost");
        this.Define<string>("condition");
        this.Define<string>("condition_param");
        this.Define<Int32>("state", ConfigValue.KeyFlag);
        // Four numbered effect slots, each an id and a value kept as raw strings.
        this.Define<string>("effect_id_1");
        this.Define<string>("effect_value_1");
        this.Define<string>("effect_id_2");
        this.Define<string>("effect_value_2");
        this.Define<string>("effect_id_3");
        this.Define<string>("effect_value_3");
        this.Define<string>("effect_id_4");
        this.Define<string>("effect_value_4");
    }
}
