/*
 * Reads "maze_configs" into MazeConfig entries. Each entry has an index, two flagged timestamps
 * and a nested MazeIndexConfigs list under "items", serialized with the captured ConfigValue's
 * ToStringFlag.
 */
using System;
using SLua;
using UnityEngine;

public class MazeConfigs : Configs<MazeConfigs, MazeConfig>
{
    public override string GetConfigName()
    {
        return "maze_configs";
    }
}

public class MazeConfig : EntityConfig
{
    public MazeConfig()
    {
        this.Define<Int64>("index", ConfigValue.KeyFlag);
        this.Define<Int64>("win_ts", ConfigValue.KeyFlag);
        this.Define<Int64>("sch_ts", ConfigValue.KeyFlag);

        ConfigValue items = null;
        items = this.Define<MazeIndexConfigs>("items", (v) =>
        {
            // A null value yields null without creating a MazeIndexConfigs.
            if (v==null)
            {
                return null;
            }
            MazeIndexConfigs its = new MazeIndexConfigs();
            its.LoadLua(v as LuaTable);
            return its;
        }, (v) =>
        {
            MazeIndexConfigs its = v as MazeIndexConfigs;
            if (its == null)
            {
                return null;
            }
            return its.ToString(items.ToStringFlag);
        });
    }
}
