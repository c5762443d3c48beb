/*
 * Defines the per-item row of the goods table. Name and description are looked up in the language
 * table as they are parsed, so they hold display text rather than keys. The type column is read as
 * a number and turned into a GoodsType, falling back to GoodsType.Max when the number has no
 * matching member, and it is written back out as that integer.
 */
using System;
using UnityEngine;
using SLua;


//物品数据
[Serializable]
public class GoodsConfig : Config
{
    public GoodsConfig()
    {
        Define<string>("name", LanguageValue, null);
        Define<string>("desc", LanguageValue, null);
        Define<string>("icon");
        Define<string>("effect_id");
        Define<string>("effect_value");
        Define<string>("param");
        Define<int>("quality");
        Define<int>("price");
        Define<int>("buy_cost");
        Define<int>("max_stack");
        Define<long>("effect_time");
        Define<bool>("batch_use");
        Define<GoodsType>("type", GoodTypeValue, GoodTypeStr);    
    }

    /// <summary>
    /// Static, so it is set up before any constructor uses it even though it appears after the
    /// constructor; an ID with no language row comes back unchanged.
    /// </summary>
    private static ConfigValue.PerserValueHandle LanguageValue = (object v) =>
    {
        return Configs<LanguageConfigs,LanguageConfig>.Instance.Text(v.ToString());
    };

    private static ConfigValue.PerserValueHandle GoodTypeValue = (object v) =>
    {
        return Utils.NumToEnum<GoodsType, int>(ConfigValue.ConvertScriptValue<int>(v), GoodsType.Max);
    };

    private static ConfigValue.FormatStringHandle GoodTypeStr = (object v) =>
    {
        return ConfigValue.ConvertScriptValue<int>(v).ToString();
    };
}
