/*
 * Adds role fields on top of FightEntityConfig: age, level, hunger values, speed, race, a flagged
 * birthday, pre_life and a nested WarehouseConfig loaded from its Lua table.
 */
using System;
using SLua;
using UnityEngine;

public class RoleConfig : FightEntityConfig
{
    public RoleConfig()
    {
        this.Define<int>("age");
        this.Define<int>("level");
        this.Define<float>("cur_hunger");
        this.Define<float>("max_hunger");
        this.Define<float>("min_hunger");
        this.Define<float>("hunger_line");
        this.Define<float>("hunger_rate");
        this.Define<float>("speed");
        this.Define<float>("minHunger");

        this.Define<Int32>("race_type");
        this.Define<Int64>("birthday", ConfigValue.KeyFlag);
        this.Define<Int64>("pre_life");
        this.Define<WarehouseConfig>("warehouse", (v) =>
        {
            WarehouseConfig c = new WarehouseConfig();
            c.LoadLua(v as LuaTable);
            return c;
        }, (v) =>
        {
            WarehouseConfig c = v as WarehouseConfig;
            // A missing warehouse is written as a quoted empty string literal; otherwise it is
            // written as its ToString(0) text.
            return c != null ? c.ToString(0) : "\"\"";
        });
    }


    public RaceType Race
    {
        // The stored int is cast straight to RaceType with no range check.
        get
        {
            int ir = this.Get<int>("race_type");
            return (RaceType) ir;
        }
    }

}
