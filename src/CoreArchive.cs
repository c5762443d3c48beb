using System;
using SLua;

/// <summary>
/// Save text of the cores that keep their player state in the CanSave fields of their config rows:
/// one Lua table a row, {{id=1;level=3},{id=2;level=1}}. Rows holding only their id are left out.
/// </summary>
public static class CoreArchive
{
    public static string ToString<T>(T[] cfgs) where T : Config
    {
        return ConfigsBase.MakeString(cfgs, ConfigValueFlag.CanSave);
    }

    /// <summary>
    /// Fills the rows of the same id from the save text; null or "" (a new game) leaves them as they are.
    /// </summary>
    public static void Load<T>(T[] cfgs, string data) where T : Config
    {
        if (cfgs == null || Config.IsEmptyStringTable(data))
            return;
        Load(cfgs, Singleton<Lua>.Instance.DoString("return " + data) as LuaTable);
    }

    public static void Load<T>(T[] cfgs, LuaTable tb) where T : Config
    {
        if (cfgs == null || tb == null)
            return;
        foreach (LuaTable.TablePair kv in tb)
        {
            LuaTable row = kv.value as LuaTable;
            if (row == null || row["id"] == null)
                continue;
            string sid = row["id"].ToString();
            for (int i = 0; i < cfgs.Length; i++)
            {
                if (cfgs[i] != null && cfgs[i].SID == sid)
                    cfgs[i].FromLua(row);
            }
        }
    }

    /// <summary>
    /// Highest change version among the rows: it moves whenever a row changes.
    /// </summary>
    public static int Version<T>(T[] cfgs) where T : Config
    {
        int v = 0;
        for (int i = 0; cfgs != null && i < cfgs.Length; i++)
        {
            if (cfgs[i] != null && cfgs[i].Version > v)
                v = cfgs[i].Version;
        }
        return v;
    }

    /// <summary>
    /// getSaveData of an archive at change version `version`: its save text when it changed since the
    /// last save (or noVersion is set), else null.
    /// </summary>
    public static object SaveData(IArchive archive, int version, ref int savedVersion, bool noVersion)
    {
        if (savedVersion >= version && !noVersion)
            return null;
        savedVersion = version;
        return archive.getSaveString();
    }
}
