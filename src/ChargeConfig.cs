/*
 * Defines the charge catalogue under the config name charge. Each entry has a localized name and
 * description, an icon, gold and immortal amounts, a rate and a price kept as a string. Every
 * field uses trailing argument 1, and the name and desc text are looked up in LanguageConfigs when
 * parsed.
 */
using System;
using UnityEngine;

public class ChargeConfigs : Configs<ChargeConfigs, ChargeConfig>
{
    public ChargeConfigs()
    {

    }
    public override string GetConfigName()
    {
        return "charge";
    }
}

[Serializable]
public class ChargeConfig : Config
{
    static ConfigValue.PerserValueHandle mNameParser = delegate(object v)
    {
        return LanguageConfigs.Instance.Text(v.ToString());
    };

    static ConfigValue.PerserValueHandle mDescParser = delegate(object v)
    {
        return LanguageConfigs.Instance.Text(v.ToString());
    };

    public ChargeConfig()
    {
        this.Define<string>("name", mNameParser, null, 1);
        this.Define<string>("desc", mDescParser, null, 1);
        this.Define<string>("icon", 1);
        this.Define<int>("gold", 1);
        this.Define<int>("immortal", 1);
        this.Define<float>("rate", 1);        
        this.Define<string>("price", 1);
    }
}
