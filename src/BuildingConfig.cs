/*
 * Defines building tables. BuildingConfigs reads "building_class" into BuildingConfig entries.
 * BuildingLevelConfigs reads "building_upgrade" rows, keyed by id and level together.
 * BuildingConfig adds a type, a last_time stamp and a nested shop list to the fields it inherits
 * through ConstructionConfig.
 */
using System;
using SLua;
using UnityEngine;

public class BuildingConfigs : Configs<BuildingConfigs, BuildingConfig>
{
    public override string GetConfigName()
    {
        return "building_class";
    }
}

[Serializable]
public class BuildingConfig : BuildingLevelConfig
{
    public BuildingConfig()
    {
        // The type text is converted with StrToEnum, with BuildingType.Max given as the fallback,
        // and is written back as the enum name.
        this.Define<BuildingType>("type", (v) =>
        {
            return Utils.StrToEnum<BuildingType>(v.ToString(), BuildingType.Max, true);
        }, (v) =>
        {
            return v.ToString();
        });
        this.Define<Int64>("last_time");

        // Declared first so the serializer lambda can capture it and read the ToStringFlag of the
        // very ConfigValue this Define call returns.
        ConfigValue _items = null;
        _items = this.Define<BuildingShopListConfigs>("items", (v) =>
        {
            BuildingShopListConfigs s = new BuildingShopListConfigs();
            s.LoadLua(v as LuaTable);
            return s;
        }, (v) =>
        {
            BuildingShopListConfigs s = v as BuildingShopListConfigs;
            if (s == null)
            {
                return null;
            }
            return s.ToString(_items.ToStringFlag);
        }, ConfigValue.KeyFlag);
    }
}


public class BuildingLevelConfigs : Configs<BuildingLevelConfigs, BuildingLevelConfig>
{
    public override string GetConfigName()
    {
        return "building_upgrade";
    }

    /// <summary>
    /// Rows with no level give a null ID. Other rows get the crossID key, so id "12" at level 3
    /// becomes "12_3".
    /// </summary>
    protected override string getID(LuaTable tb)
    {
        string id = tb.GetStr("id", string.Empty);
        int lev = (int)tb.GetNum("level",-1);
        if (lev==-1)
        {
            return null;
        }
        return crossID(id, lev);
    }

    private string crossID(string id, Int64 level)
    {
        return id+"_"+level;
    }

    /// <summary>
    /// Builds the same composite key as getID, so Get(12, 3) looks up "12_3".
    /// </summary>
    public BuildingLevelConfig Get(Int64 ID, Int64 level)
    {
        return Get(crossID(ID.ToString(),level));
    }
}

[Serializable]
public class BuildingLevelConfig : ConstructionConfig
{
    public BuildingLevelConfig()
    {

    }
}
