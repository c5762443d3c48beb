/*
 * Holds per-archive player state (charge totals, VIP level and experience, monthly and yearly VIP
 * status, load counts, saved version numbers and timestamps) as named config values declared in
 * the constructor, with typed properties reading and writing them by key. Two compound values go
 * through custom delegates: charge_recode is parsed from a Lua table into a ChargeRecodeConfigs
 * collection, and setting into a GameSettingConfig. Each of them is turned back to a string by a
 * formatter that yields an empty string for a value of the wrong type. Charge records are appended
 * through AddChargeRecode and read back through GetChargeRecode, and Setting creates a default
 * object on first read.
 */
using System;
using UnityEngine;

public class ArchiveSingletonConfig : Config
{
    /// <summary>
    /// Builds a ChargeRecodeConfigs from the stored Lua table; it is the parser for charge_recode,
    /// whose value GetChargeRecode and AddChargeRecode later read as ChargeRecodeConfigs.
    /// </summary>
    static ConfigValue.PerserValueHandle mChargeRecodePaser = delegate(object v) 
    {
        ChargeRecodeConfigs rs = new ChargeRecodeConfigs();        
        rs.LoadLua(v as SLua.LuaTable);
        return rs;
    };

    static ConfigValue.FormatStringHandle mChargeRecodeFormat = delegate(object v)
    {
        ChargeRecodeConfigs rs = v as ChargeRecodeConfigs;
        if (rs == null)
        {
            return string.Empty;
        }
        return rs.ToString(0, null);
    };


    static ConfigValue.PerserValueHandle mSettingPaser = delegate(object v) 
    {
        GameSettingConfig cf = new GameSettingConfig();
        cf.FromLua(v as SLua.LuaTable);
        return cf;
    };

    static ConfigValue.FormatStringHandle mSettingFormat = delegate(object v)
    {
        GameSettingConfig cf = v as GameSettingConfig;
        if (cf == null)
        {
            return string.Empty;
        }
        return cf.ToString();
    };

    public ArchiveSingletonConfig()
    {
        // Every archive value is declared with the same trailing argument 2; the two compound
        // values also pass their parser and formatter delegates.
        this.Define<long>("save_ts", 2);
        this.Define<long>("charge_gold", 2);
        this.Define<long>("charge_imm", 2);
        this.Define<int>("vip_lv", 2);
        this.Define<int>("vip_exp", 2);
        this.Define<long>("vip_moon_ts", 2);
        this.Define<int>("vip_moon_days", 2);
        this.Define<int>("vip_year", 2);
        this.Define<bool>("vip_loaded_charge_recode", 2);
        this.Define<int>("load_game_count", 2);
        this.Define<int>("saved_game_version", 2);
        this.Define<int>("saved_game_version_user", 2);        
        this.Define<long>("load_game_ts", 2);
        this.Define<object>("charge_recode", mChargeRecodePaser, mChargeRecodeFormat, 2);
        this.Define<GameSettingConfig>("setting", mSettingPaser, mSettingFormat, 2);
    }

    public long ChargeGold
    {
        get
        {
            return this.Get<long>("charge_gold");
        }
    }

    public long ChargeImmortal
    {
        get
        {
            return this.Get<long>("charge_imm");
        }
    }

    public int VIP
    {
        get
        {
            return this.Get<int>("vip_lv");
        }
    }

    public int VIPEXP
    {
        get
        {
            return this.Get<int>("vip_exp");
        }
    }

    public bool BYearVIP
    {
        get
        {
            // Stored as an int: any positive value reads as yearly VIP, and a missing value
            // defaults to 0, which reads as false; the setter only ever writes 1 or 0.
            int y = this.Get<int>("vip_year", 0);
            return y > 0;
        }
        set
        {
            this.Set<int>("vip_year", value ? 1 : 0);
        }
    }

    public long MoonTS
    {
        get
        {
            return this.Get<long>("vip_moon_ts");
        }
    }

    public int MoonDays
    {
        get
        {
            return this.Get<int>("vip_moon_days");
        }
        set
        {
            this.Set<int>("vip_moon_days", value);
        }
    }

    public int LoadGameCount
    {
        get
        {
            return this.Get<int>("load_game_count");
        }
        set
        {
            this.Set<int>("load_game_count", value);
        }
    }

    public long LoadGameTS
    {
        get
        {
            return this.Get<long>("load_game_ts");
        }
        set
        {
            this.Set<long>("load_game_ts", value);
        }
    }

    public int LastSavedGameVersion
    {
        get
        {
            return this.Get<int>("saved_game_version");
        }
        set
        {
            this.Set<int>("saved_game_version", value);
        }
    }

    public int UserLastSavedGameVersion
    {
        get
        {
            return this.Get<int>("saved_game_version_user");
        }
        set
        {
            this.Set<int>("saved_game_version_user", value);
        }
    }



    /// <summary>
    /// 最后存档的时间戳
    /// </summary>
    public long SaveTS
    {
        get
        {
            return this.Get<long>("save_ts");
        }
        set
        {
            this.Set<long>("save_ts", value);
        }
    }

    public GameSettingConfig Setting
    {
        get
        {
            GameSettingConfig rs = this.Get<GameSettingConfig>("setting");
            // A missing setting is replaced by a new default GameSettingConfig and stored under
            // setting, so this getter does not hand back null.
            if (rs == null)
            {
                rs = new GameSettingConfig();
                this.Set<GameSettingConfig>("setting", rs);
            }

            return rs;
        }
    }

    public ChargeRecodeConfig[] GetChargeRecode()
    {
        ChargeRecodeConfigs cs = this.Get<ChargeRecodeConfigs>("charge_recode");
        // Returns null rather than an empty array when there is no collection or it holds no
        // records, so callers must check for null.
        if (cs == null || cs.Count == 0)
        {
            return null;
        }

        return cs.GetAll();
    }
    public bool AddChargeRecode(string itemid, long gold, long immortal, long ts, string recodeid, string bytype)
    {
        
        ChargeRecodeConfigs cs = this.Get<ChargeRecodeConfigs>("charge_recode");
        // The first record ever added creates the collection and stores it under charge_recode
        // before the record goes in.
        if (cs == null)
        {
            cs = new ChargeRecodeConfigs();
            this.Set<ChargeRecodeConfigs>("charge_recode", cs);
        }

        // Record ids must be unique: a repeated recodeid leaves the collection unchanged and
        // returns false.
        ChargeRecodeConfig c = cs.Get(recodeid);
        if (c != null)
        {
            return false;
        }

        c = new ChargeRecodeConfig();
        c.SID = recodeid;
        c.Set<long>("gold", gold);
        c.Set<long>("immortal", immortal);
        c.Set<long>("ts", ts);
        c.Set<string>("item_id", itemid);
        c.Set<string>("recoding_by", bytype);
        // index is the count before adding, so records are numbered 0, 1, 2 in insertion order;
        // with two records already stored, the new one gets index 2.
        c.Set<int>("index", cs.Count);
        cs.Add(c);
        return true;        
    }


    
}
