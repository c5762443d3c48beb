/*
 * Defines the meridian row: translated name and description, icon, damage and cost numbers, timing
 * and a skills string. It also carries GetOnly fields for level, evolve count, locked skill index
 * and the damage taken this cycle.
 */
using System;
using UnityEngine;

public class MeridianConfigs : Configs<MeridianConfigs, MeridianConfig>
{
    public override string GetConfigName()
    {
        return "meridian";
    }
}

/// <summary>
///经脉配置
/// </summary>
[Serializable]
public class MeridianConfig : Config
{
    public MeridianConfig()
    {
        Define<string>("name", LanguageValue, null);
        Define<string>("desc", LanguageValue, null);
        Define<string>("icon");
        Define<XNumber>("DPS");
        Define<XNumber>("base_cost");
        Define<float>("time");
        Define<int>("level", GetOnly);
        Define<int>("evolve_count", GetOnly);
        Define<string>("skills");
        Define<int>("lock_skill_index", GetOnly);
        Define<long>("hurtTS", GetOnly);//记录这个周期受到的伤害   
    }

    /// <summary>
    /// Resolves the raw cell as a language ID, so an unknown ID passes through as the stored text.
    /// </summary>
    private static ConfigValue.PerserValueHandle LanguageValue = (object v) =>
    {
        return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString());
    };
}
