/*
 * Describes a player skill. It has a translated name and desc, XNumber effect values, unlock and
 * cost fields, and flagged level, activation timestamp, cooldown timestamp and state. The cost
 * currency is resolved to a GoodsItem through GoodsManager on load.
 */
using System;
using SLua;
using UnityEngine;

[Serializable]
public class PlayerSkillConfig : Config
{
    public PlayerSkillConfig()
    {
        this.Define<string>("name", (v) => { return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString()); }, null);
        this.Define<string>("desc", (v) => { return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString()); }, null);
        this.Define<string>("icon");
        this.Define<string>("effect_id");
        this.Define<XNumber>("effect_value");
        this.Define<XNumber>("effect_upgrade");
        this.Define<long>("level", ConfigValue.KeyFlag);
        this.Define<int>("unlock_level");
        this.Define<int>("active_time");
        this.Define<int>("cool_down");
        this.Define<int>("cost_base");
        this.Define<int>("cost_factor");
        this.Define<long>("active_ts", ConfigValue.KeyFlag);
        this.Define<long>("cd_ts", ConfigValue.KeyFlag);
        // The script value is converted to int and looked up in GoodsManager. It is written back
        // as the goods ID, or as an empty string when no GoodsItem is held.
        this.Define<GoodsItem>("cost_type", (v) =>
        {
            GoodsItem g = GoodsManager.Instance.Get(ConfigValue.ConvertScriptValue<int>(v));
            return g;
        }, (v) =>
        {
            GoodsItem g = v as GoodsItem;
            return g != null ? g.ID.ToString() : string.Empty;
        });
        // The state text is converted with StrToEnum, with SkillState.Lock given as the fallback,
        // and is written back as the enum name.
        this.Define<SkillState>("state", (v) =>
        {
            return Utils.StrToEnum<SkillState>(ConfigValue.ConvertScriptValue<string>(v), SkillState.Lock);
        },  (v) =>
        {
            return v.ToString();
        }, ConfigValue.KeyFlag);
    }
}
