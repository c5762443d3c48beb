/*
 * Reads the "vip" table into VipConfig entries of numeric fields plus a translated desc, each
 * defined with 1 as its last argument.
 */
using System;
using UnityEngine;

public class VipConfigs : Configs<VipConfigs, VipConfig>
{
    public override string GetConfigName()
    {
        return "vip";
    }
}


public class VipConfig : Config
{
    public VipConfig()
    {
        this.Define<int>("gold", 1);
        this.Define<float>("offline_dao", 1);
        this.Define<Int64>("world_cd", 1);
        this.Define<Int64>("meridian_recover", 1);
        this.Define<float>("boss_exp", 1);
        this.Define<int>("free_xunfang", 1);
        this.Define<float>("shop_rate", 1);
        this.Define<int>("auto_tap", 1);
        // desc is replaced by its LanguageConfigs text on load and has no serializer.
        this.Define<string>("desc", (v) =>
        {
            return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString());
        }, null, 1);
        this.Define<float>("xunfang_rate", 1);
    }
}
