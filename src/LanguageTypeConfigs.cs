/*
 * Maps language codes to display names, and LanguageTypeName returns the code itself when the
 * table has no row for it.
 */
using UnityEngine;

public class LanguageTypeConfigs : Configs<LanguageTypeConfigs, LanguageTypeConfig>
{
    public override string GetConfigName()
    {
        return "language_type";
    }

    /// <summary>
    /// language type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public string LanguageTypeName(string type)
    {
        LanguageTypeConfig cfg = Get(type);
        if (cfg == null)
        {
            return type;
        }
        else
        {
            return cfg.Desc;
        }
    }
}

public class LanguageTypeConfig : Config
{
    public LanguageTypeConfig()
    {
        Define<string>("desc");
    }

    public string Desc
    {
        get
        {
            return Get<string>("desc");
        }
    }
}
