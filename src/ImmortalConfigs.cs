/*
 * Defines the immortal table row: translated name and description, cost and effect numbers, star
 * and break-through factors, growth limits and composition data. Some columns come from the table,
 * while others flagged GetOnly, such as level, count, the gs_/gb_ star values, grow_ok_c, grow_c,
 * tiger and star, sit next to them in the same row. Name and description are run through the
 * language lookup as they are parsed, so callers read final text, or the raw key when the language
 * table has no row for it.
 */
using System;
using UnityEngine;
using SLua;

public class ImmortalConfigs : Configs<ImmortalConfigs, ImmortalConfig>
{
    public override string GetConfigName()
    {
        return "immortals";
    }
}

[Serializable]
public class ImmortalConfig : Config
{
    public ImmortalConfig()
    {
        Define<string>("name", LanguageValue, null);
        Define<string>("desc", LanguageValue, null);
        Define<int>("mode");
        Define<long>("max_level");
        Define<int>("weight");
        Define<int>("race_type");
        Define<XNumber>("cost_base");
        Define<XNumber>("cost_factor");
        Define<string>("effect");
        Define<XNumber>("effect_step");
        Define<XNumber>("power_inc");
        Define<int>("change_immortal");
        Define<int>("color");
        //外部设置
        Define<long>("level", GetOnly);
        Define<int>("count", GetOnly);
        //以上两个属性需要手动设置

        //全局修饰属性
        Define<string>("global_attr");
        Define<float>("global_attr_value");

        //星阶
        Define<float>("s_h");
        Define<float>("s_a");
        Define<float>("s_d");
        Define<float>("b_h");
        Define<float>("b_a");
        Define<float>("b_d");

        // These six mirror s_h to b_d under a g prefix but carry the GetOnly flag, unlike the
        // plain columns above.
        Define<float>("gs_h", GetOnly);
        Define<float>("gs_a", GetOnly);
        Define<float>("gs_d", GetOnly);
        Define<float>("gb_h", GetOnly);
        Define<float>("gb_a", GetOnly);
        Define<float>("gb_d", GetOnly);

        Define<int>("grow");
        Define<int>("max_grow");
        Define<int>("grow_ok_c", GetOnly);
        Define<int>("grow_c", GetOnly);
        Define<long>("grow_cost_id");
        Define<int>("tiger", GetOnly);
        Define<int>("max_tiger");
        Define<int>("star", GetOnly);
        Define<int>("star_max");
        Define<float>("star_factor");
        Define<int>("star_grow_factor");
        Define<int>("star_cost_step");
        Define<long>("compos_goods");
        Define<int>("compose_count");
    }
    
    /// <summary>
    /// Static initializer, ready before any constructor call; resolves the raw cell as a language
    /// ID in the current language.
    /// </summary>
    private static ConfigValue.PerserValueHandle LanguageValue = (object v) =>
    {
        return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString());
    };
}
