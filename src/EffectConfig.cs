/*
 * Keys effect rows by the integer value of the EFFECTIDS enum named in effect_id, so they can be
 * fetched with the enum itself, and translates name and desc through LanguageConfigs while
 * parsing.
 */
using System;
using SLua;

public class EffectConfigs : Configs<EffectConfigs, EffectConfig>
{
    public override string GetConfigName()
    {
        return "effect_configs";
    }


    protected override string getID(LuaTable cfg)
    {
        string eid =  cfg.GetStr("effect_id", null);
        // EFFECTIDS.NON is passed as the default for strings StrToEnum cannot match; rows that end
        // up as NON are never returned by Get(EFFECTIDS), which rejects NON.
        EFFECTIDS e = Utils.StrToEnum<EFFECTIDS>(eid, EFFECTIDS.NON, true);
        return ((int)e).ToString();
    }


    public EffectConfig Get(EFFECTIDS eid)
    {
        if (eid == EFFECTIDS.NON)
        {
            return null;
        }
        return Get((int)eid);
    }
}

[Serializable]
public class EffectConfig : Config
{
    public EffectConfig()
    {
        Define<string>("effect_id");

        Define<string>("name", (v) =>
            {
                return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString());
            },
            null);
        Define<string>("desc", (v) =>
            {
                return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString());
            },
            null);

        Define<int>("is_percent");
    }
}
