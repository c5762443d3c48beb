/*
 * Parses the immortal exchange table, where each row carries a cost item, a weighted list of
 * immortals and a list of source ids. Each column's parser writes its result into a public
 * property as a side effect, so callers read ImmortalList, Source and Yu rather than the stored
 * values. When a column is missing or holds nothing valid, its parser exits early and leaves that
 * property as it was.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SLua;

public class ImmortalExchageConfigs : Configs<ImmortalExchageConfigs, ImmortalExchageConfig>
{
    public override string GetConfigName()
    {
        return "immortal_exchange";
    }
}

public class ImmortalExchageConfig : Config
{
    public ImmortalExchageConfig()
    {
        // Reads a table holding id and c; returns null unless both are positive, and on success
        // also caches the group in Yu.
        Define<GoodsGroup>("yu", (v) =>
        {
            LuaTable lua = v as LuaTable;
            if(lua == null)
                return null;
            long id = (long)lua.GetNum("id");
            long count = (long)lua.GetNum("c");
            if (id <= 0 || count<=0)
                return null;
            Yu = new GoodsGroup(id, count);
            return Yu;
        }, null);
        // Reads an array of tables holding id and w, skipping nil entries and any with a
        // non-positive id or weight. For example, {id=5,w=10},{id=0,w=3} gives one Vector2 (5,10),
        // stored as float components.
        Define<object>("imm_lst", (v) =>
        {
            LuaTable lua = v as LuaTable;
            if (lua == null)
                return null;
            List<Vector2> lst = new List<Vector2>();
            var table = Lua.ToArray<LuaTable>(lua);
            if (table == null || table.Length == 0)
                return null;
            for (int i = 0; i < table.Length; i++)
            {
                LuaTable item = table[i];
                if (item == null)
                    continue;
                long id = (long)item.GetNum("id");
                long count = (long)item.GetNum("w");
                if (id <= 0 || count <= 0)
                    continue;
                lst.Add(new Vector2(id,count));
            }

            // ImmortalList is replaced only when at least one entry survives, so an all-invalid
            // list leaves the earlier array in place.
            if (lst.Count > 0)
            {
                ImmortalList = lst.ToArray();
                return lst;
            }
            else
                return null;
        }, null);
        // Stores the id array in Source and always returns null, so the config value itself stays
        // empty and the data lives only in the property.
        Define<object>("source",(v)=>{
            LuaTable lua = v as LuaTable;
            if (lua == null)
                return null;
            List<Vector2> lst = new List<Vector2>();
            var table = Lua.ToLongArray(lua);
            if (table == null || table.Length == 0)
                return null;
            Source = table;
            return null;
        },null);
    }

    public Vector2[] ImmortalList
    {
        get;
        private set;
    }

    public long[] Source
    {
        get;
        private set;
    }

    public GoodsGroup Yu
    {
        get;
        private set;
    }
}
