/*
 * Loads the meridian sub-skill table: translated name and description, icon, effect with its
 * value, and the level and cost needed to unlock.
 */
using System;
using UnityEngine;

public class MeridianSkillConfigs : Configs<MeridianSkillConfigs, MeridianSkillConfig>
{
    public override string GetConfigName()
    {
        return "meridian_skills";
    }
}

/// <summary>
///经脉小技能配置
/// </summary>
[Serializable]
public class MeridianSkillConfig : Config
{
    public MeridianSkillConfig()
    {
        Define<string>("name", LanguageValue, null);
        Define<string>("desc", LanguageValue, null);
        Define<string>("icon");
        Define<string>("effect");
        Define<XNumber>("effect_value");
        Define<int>("unlock_level");
        Define<XNumber>("unlock_cost");
    }

    /// <summary>
    /// Static, so it is ready before the constructor uses it.
    /// </summary>
    private static ConfigValue.PerserValueHandle LanguageValue = (object v) =>
    {
        return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString());
    };
}
