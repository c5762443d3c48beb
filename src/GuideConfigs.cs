/*
 * Loads the guide table and keys each row by its numeric id after mapping it through GuideType, so
 * every id with no GuideType member is stored under GuideType.NON's number; each row carries one
 * int state.
 */
using System;
using UnityEngine;
using SLua;

public class GuideConfigs : Configs<GuideConfigs, GuideConfig>
{
    public override string GetConfigName()
    {
        return "guide_config";
    }

    protected override string getID(LuaTable cfg)
    {
        int id = (int)cfg.GetNum("id");
        GuideType type = Utils.NumToEnum<GuideType, int>(id, GuideType.NON);
        return ((int)type).ToString();
    }
}

[Serializable]
public class GuideConfig : Config
{
    public GuideConfig()
    {
        Define<int>("state", GetOnly);
    }
}
