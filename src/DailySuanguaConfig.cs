/*
 * Holds the daily gift and suangua state as one named config, "daily_suangua", whose keys are
 * bound to public fields through Define. Each scalar key gets a parser that copies the Lua value
 * into its field and a formatter that writes the field back as text, so the fields are both the
 * loaded data and the source of what is saved. The three table keys only load: they build arrays
 * of goods, costs and reward entries and supply no formatter.
 */
using SLua;
public class DailySuanguaConfig : LuaConfig<DailySuanguaConfig>
{
    /// <summary>
    /// Starts true, so until a today_done value is parsed the day counts as done.
    /// </summary>
    public bool TodayDone = true;
    public GoodsItem[] DailyGifs;

    public int Daily_Cur;
    public int TotalDays;

    public int SuanguaUsed;
    public bool BSuanguaFree;
    public int SuanguaMaxCount;
    public int SuanguaTotalCount;
    public int[] SuanguaCosts;

    public long GetDailyGifTS;
    public long LastSuanGuaTS;
    public int LuckValue;

    public GiftConfig.GiftItemInfo[] SuanguaRewards;
    public DailySuanguaConfig()
    {
        // Every scalar parser follows this shape: the value is turned to text and parsed; on
        // success the field is overwritten, and on failure the field keeps its old value while the
        // lambda returns 0, the value TryParse leaves in its out variable.
        this.Define<int>("luck_value", (v) =>
         {
             int val = 0;
             if (int.TryParse(v.ToString(), out val))
             {
                 LuckValue = val;
             }
             return val;
         },
        (v) =>
        {
            // Formatters read the field, not the stored value, so code that changes LuckValue
            // directly changes what gets written.
            return LuckValue.ToString();
        }, 2, 0);
        this.Define<long>("get_daily_ts", (v) =>
        {
            long val = 0;
            if (long.TryParse(v.ToString(), out val))
            {
                GetDailyGifTS = val;
            }
            return val;
        },
        (v) =>
        {
            return GetDailyGifTS.ToString();
        }, 2, 0L);


        this.Define<long>("suangua_ts", (v) =>
        {
            long val = 0;
            if (long.TryParse(v.ToString(), out val))
            {
                LastSuanGuaTS = val;
            }
            return val;
        },
        (v) =>
        {
            return LastSuanGuaTS.ToString();
        }, 2, 0L);


        this.Define<int>("cur_d", (v) =>
        {
            int val = 0;
            if (int.TryParse(v.ToString(), out val))
            {
                Daily_Cur = val;
            }
            return val;
        },
        (v) =>
        {
            return Daily_Cur.ToString();
        }, 2, 0);

        this.Define<int>("total", (v) =>
        {
            int d = 0;
            if (int.TryParse(v.ToString(), out d))
            {
                TotalDays = d;
            }
            return d;
        },
        (v) =>
        {
            return TotalDays.ToString();
        }, 2, 0);

        this.Define<int>("suangua_used", (v) =>
        {
            int sc = 0;
            if (int.TryParse(v.ToString(), out sc))
            {
                SuanguaUsed = sc;
            }
            return sc;
        },
        (v) =>
        {
            return SuanguaUsed.ToString();
        }, 2, 0);

        // This flag is stored as an integer: any value above 0 means true, so "3" sets
        // BSuanguaFree to true, while 0 or a negative number sets it false.
        this.Define<int>("suangua_free", (v) =>
        {
            int d = 0;
            if (int.TryParse(v.ToString(), out d))
            {
                BSuanguaFree = d > 0;
            }
            return d;
        },
        (v) =>
        {
            // Writes back 1 or 0, so a loaded "3" is saved as "1".
            return (BSuanguaFree ? 1 : 0).ToString();
        }, 2, 0);

        this.Define<int>("suangua_total", (v) =>
        {
            int sc = 0;
            if (int.TryParse(v.ToString(), out sc))
            {
                SuanguaTotalCount = sc;
            }
            return sc;
        },
        (v) =>
        {
            return SuanguaTotalCount.ToString();
        }, 2, 0);

        this.Define<int>("today_done", (v) =>
        {
            int tk = 0;
            if (int.TryParse(v.ToString(), out tk))
            {
                TodayDone = tk > 0;
            }
            return tk;
        },
        (v) =>
        {
            return (TodayDone ? 1 : 0).ToString();
        }, 2, 0);

        // Unlike the other scalar keys, this one is defined with 1 and no default value.
        this.Define<int>("suangua_count", (v) =>
        {
            int tk = 0;
            if (int.TryParse(v.ToString(), out tk))
            {
                SuanguaMaxCount = tk;
            }
            return tk;
        },
        (v) =>
        {
            return SuanguaMaxCount.ToString();
        }, 1);

        // Reads a Lua list of goods ids and resolves each one through GoodsManager, keeping list
        // order; a missing table or an empty list returns early and leaves any earlier DailyGifs
        // array in place.
        this.Define<object>("days_gift", (v) =>
        {
            LuaTable tb = v as LuaTable;
            if (tb == null)
            {
                return null;
            }
            long[] gid = Lua.ToArray<long>(tb, 0);
            if (gid == null || gid.Length == 0)
            {
                return null;
            }
            DailyGifs = new GoodsItem[gid.Length];
            for (int i = 0; i < gid.Length; i++)
            {
                long g = gid[i];
                // There is one slot per id in list order, filled with whatever Get returns.
                GoodsItem item = GoodsManager.Instance.Get(g);
                DailyGifs[i] = item;
            }
            return null;
        }, null, 1);


        this.Define<object>("suangua_cost", (v) =>
        {
            LuaTable tb = v as LuaTable;
            if (tb == null)
            {
                return null;
            }
            // A non-table value leaves SuanguaCosts unchanged; otherwise the whole array is
            // replaced.
            SuanguaCosts = Lua.ToIntArray(tb);
            return null;
        }, null, 1);

        this.Define<object>("suangua_rewards", (v) =>
        {
            LuaTable tb = v as LuaTable;
            if (tb == null)
            {
                return null;
            }
            // Each list entry is a table with id, count and weight; a missing field reads as 0, so
            // an entry with no weight gets weight 0.
            LuaTable[] rls = Lua.ToArray<LuaTable>(tb, null);
            if (rls == null || rls.Length == 0)
            {
                return null;
            }
            SuanguaRewards = new GiftConfig.GiftItemInfo[rls.Length];
            for (int i = 0; i < rls.Length; i++)
            {
                LuaTable t = rls[i];
                long gid = (long)t.GetNum("id", 0);
                double count = t.GetNum("count", 0);
                int weight = (int)t.GetNum("weight", 0);
                GiftConfig.GiftItemInfo info = new GiftConfig.GiftItemInfo()
                {
                    goodsid = gid,
                    count = count,
                    weight = weight,
                };
                SuanguaRewards[i] = info;
            }
            return null;
        }, null, 1);

    }

    public override string GetConfigName ()
    {
        return "daily_suangua";
    }
}
