/*
 * Holds one game save as a Config whose fields are all defined with flag 2. Plain numbers
 * (version, times, level, month-card claims) are stored directly. Three fields have a pair of
 * delegates: a parse delegate that builds an object from a LuaTable, and a format delegate that
 * writes it back as Lua table text. Those three are the system state, the battle positions, and a
 * dictionary from save file name to text. Archive writes that dictionary through SetData and reads
 * it back through GetData.
 */
using System.Collections.Generic;
using System.Text;
using SLua;

/// <summary>
/// One game save: what every IArchive wrote (by its save file name), the system state, the battle
/// positions, the month-card claim times and the save's own times. Saved whole, as one Lua table.
/// </summary>
public class ArchiveConfig : Config
{
    /// <summary>
    /// Counters and last places the game keeps outside any core.
    /// </summary>
    public class SystemStateConfig : Config
    {
        public SystemStateConfig()
        {
            Define<long>("equip_uid", 2);
            Define<string>("last_xueyu_world", 2);
        }

        /// <summary>
        /// The setter writes into this Config, so the new value goes out when the owning
        /// ArchiveConfig formats system_state.
        /// </summary>
        public long EquipUID
        {
            get { return Get<long>("equip_uid"); }
            set { Set<long>("equip_uid", value); }
        }

        public string LastXueYuWorld
        {
            get { return Get<string>("last_xueyu_world"); }
            set { Set<string>("last_xueyu_world", value); }
        }
    }

    // Each save string goes out as a Lua long string, with enough '=' that its text can't close it.
    static ConfigValue.PerserValueHandle mDataPaser = delegate(object v)
    {
        Dictionary<string, string> rs = new Dictionary<string, string>();
        LuaTable tb = v as LuaTable;
        if (tb != null)
        {
            // Each key is turned into text; a value that is not a string becomes null instead of
            // failing. When v is not a table, the result is an empty dictionary.
            foreach (var p in tb)
                rs[p.key.ToString()] = p.value as string;
        }
        return rs;
    };

    static ConfigValue.FormatStringHandle mDataFormat = delegate(object v)
    {
        Dictionary<string, string> rs = v as Dictionary<string, string>;
        StringBuilder sb = new StringBuilder("{");
        foreach (var kv in rs)
        {
            string eq = string.Empty;
            // The level of '=' grows until the text cannot contain the closing bracket. For
            // example, "a]]b" contains "]]", so eq becomes "=", and "]=]" is absent, so it is
            // written as [=[a]]b]=].
            while (kv.Value.Contains("]" + eq + "]"))
                eq += "=";
            // Each entry is written as ["key"]=[=[text]=]; with the key placed between the quotes
            // unchanged.
            sb.AppendFormat("[\"{0}\"]=[{1}[{2}]{1}];", kv.Key, eq, kv.Value);
        }
        return sb.Append("}").ToString();
    };

    static ConfigValue.PerserValueHandle mStatePaser = delegate(object v)
    {
        // Each parse builds a fresh SystemStateConfig filled from the table, so no state is shared
        // between loads.
        SystemStateConfig cf = new SystemStateConfig();
        cf.FromLua(v as LuaTable);
        return cf;
    };

    static ConfigValue.FormatStringHandle mStateFormat = delegate(object v)
    {
        SystemStateConfig cf = v as SystemStateConfig;
        // A missing state is written as empty text, not as an empty table.
        return cf == null ? string.Empty : cf.ToString(2);
    };

    static ConfigValue.PerserValueHandle mPositionsPaser = delegate(object v)
    {
        PlayerBattlePositionConfigs rs = new PlayerBattlePositionConfigs();
        rs.LoadLua(v as LuaTable);
        return rs;
    };

    static ConfigValue.FormatStringHandle mPositionsFormat = delegate(object v)
    {
        PlayerBattlePositionConfigs rs = v as PlayerBattlePositionConfigs;
        // As with the state, missing positions are written as empty text.
        return rs == null ? string.Empty : rs.ToString(0, null);
    };

    /// <summary>
    /// The three structured fields must be defined with their delegates; without them the Lua text
    /// could not be turned back into these objects.
    /// </summary>
    public ArchiveConfig()
    {
        Define<int>("vs", 2);
        Define<long>("save_ts", 2);
        Define<long>("create_ts", 2);
        Define<long>("total_play_time", 2);
        Define<long>("level", 2);
        Define<long>("vip_moon_gold_ts", 2);
        Define<long>("vip_moon_imm_ts", 2);
        Define<long>("vip_moon_gift1_ts", 2);
        Define<long>("vip_moon_gift2_ts", 2);
        Define<long>("vip_moon_gift_year_ts", 2);
        Define<SystemStateConfig>("system_state", mStatePaser, mStateFormat, 2);
        Define<PlayerBattlePositionConfigs>("battle_positions", mPositionsPaser, mPositionsFormat, 2);
        Define<Dictionary<string, string>>("data", mDataPaser, mDataFormat, 2);
    }

    public long MoonGoldTS { get { return Get<long>("vip_moon_gold_ts"); } }
    public long MoonImmTS { get { return Get<long>("vip_moon_imm_ts"); } }
    public long MoonGift1TS { get { return Get<long>("vip_moon_gift1_ts"); } }
    public long MoonGift2TS { get { return Get<long>("vip_moon_gift2_ts"); } }
    public long MoonGiftYearTS { get { return Get<long>("vip_moon_gift_year_ts"); } }

    public SystemStateConfig SystemState
    {
        get
        {
            SystemStateConfig rs = Get<SystemStateConfig>("system_state");
            // A save without system_state gets an empty one, stored in place, so changes made
            // through the returned object are kept.
            if (rs == null)
            {
                rs = new SystemStateConfig();
                Set<SystemStateConfig>("system_state", rs);
            }
            return rs;
        }
    }

    public PlayerBattlePositionConfigs BattlePositions
    {
        get
        {
            PlayerBattlePositionConfigs rs = Get<PlayerBattlePositionConfigs>("battle_positions");
            if (rs == null)
            {
                // Same as SystemState: created once and stored, so callers never receive null.
                rs = new PlayerBattlePositionConfigs();
                Set<PlayerBattlePositionConfigs>("battle_positions", rs);
            }
            return rs;
        }
    }

    /// <summary>
    /// The save text an IArchive wrote under its file name, or null when it never saved.
    /// </summary>
    public string GetData(string name)
    {
        Dictionary<string, string> rs = Get<Dictionary<string, string>>("data");
        string s = null;
        // Either a missing dictionary or a missing name leaves s at null.
        if (rs != null)
            rs.TryGetValue(name, out s);
        return s;
    }

    public void SetData(string name, string data)
    {
        Dictionary<string, string> rs = Get<Dictionary<string, string>>("data");
        // The first SetData makes the dictionary. The Set below stores it, and on later calls it
        // stores the same object again.
        if (rs == null)
            rs = new Dictionary<string, string>();
        rs[name] = data;
        Set<Dictionary<string, string>>("data", rs);
    }

    public string ArchiveDesc()
    {
        // For example, a save at level 12 reads "Lv.12". Archive uses this text as the cloud
        // slot's description.
        return string.Format("Lv.{0}", Get<long>("level", 1));
    }
}
