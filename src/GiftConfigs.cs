/*
 * Builds gift configs from "gift_reward" rows that share an id: the first row for an id creates a
 * GiftConfig, later rows are merged into it, and each row's reward goes to the fixed or the random
 * list according to its type. Open then grants every fixed reward plus a weighted draw from the
 * random list through RewardAgent.
 */
using System;
using System.Collections.Generic;
using SLua;

public class GiftConfigs : Configs<GiftConfigs, GiftConfig>
{

    public override string GetConfigName()
    {
        return "gift_reward";
    }

    protected override Config perser(string sid, LuaTable cfg)
    {
        int t = (int)cfg.GetNum("type", 0);
        long gs = (long)cfg.GetNum("goods", 0);
        double c = cfg.GetNum("count", 0);
        int w = (int)cfg.GetNum("weight", 0);
        string p = cfg.GetStr("param", null);
        GiftConfig.GiftItemInfo info = new GiftConfig.GiftItemInfo()
        {
            goodsid = gs,
            count = c,
            weight = w,
            param = p,
        };
        // Rows with ids 5, 5, 5 and types 1, 2, 2 give one config with one NormalReward entry and
        // two RandomReward entries; only the first row returns a new config, and merged rows
        // return null.
        GiftConfig gcfg = Get(sid);
        if (gcfg != null)
        {
            // Only type 1 is fixed; any other type, including 0 when type is missing, goes to the
            // random list.
            if (t == 1)
            {
                gcfg.NormalReward.Add(info);
            }
            else
            {
                gcfg.RandomReward.Add(info);
            }
            return null;
        }

        gcfg = new GiftConfig();
        gcfg.SID = sid;
        if (t == 1)
        {
            gcfg.NormalReward.Add(info);
        }
        else
        {
            gcfg.RandomReward.Add(info);
        }
        return gcfg;
    }
}

public class GiftConfig : Config
{
    public List<GiftItemInfo> NormalReward = new List<GiftItemInfo>();
    public List<GiftItemInfo> RandomReward = new List<GiftItemInfo>();

    public GiftConfig()
    {
        this.Define<int>("type");
        this.Define<long>("goods");
        this.Define<double>("count");
        this.Define<int>("weight");
        this.Define<string>("param");
    }


    public RewardItem[] Open(int rcount = 1)
    {
        RewardItem[] rs = null;
        GiftItemInfo[] trd = this.RandomReward.ToArray();
        // The weight delegate is created once and kept in a static field shared by all gifts.
        if (getnum == null)
        {
            getnum = get_num;
        }
        WeightRandom<GiftItemInfo> worker = new WeightRandom<GiftItemInfo>(trd, getnum);
        GiftItemInfo[] rrs = worker.Random(rcount);
        RewardAgent rd = new RewardAgent();
        if (NormalReward != null)
        {
            for (int i = 0; i < NormalReward.Count; i++)
            {
                GiftItemInfo info = NormalReward[i];
                RewardConfigItem item = new RewardConfigItem(info.goodsid, info.count, info.param);
                rd.Add(item);
            }
        }
        if (rrs != null)
        {
            for (int i = 0; i < rrs.Length; i++)
            {
                GiftItemInfo info = rrs[i];
                RewardConfigItem item = new RewardConfigItem(info.goodsid, info.count, info.param);
                rd.Add(item);
            }
        }
        // Returns the bonus array when Bonus reports success and null otherwise.
        if (rd.Bonus(out rs, false))
        {
            return rs;
        }
        return null;
    }

    private static WeightRandom<GiftItemInfo>.GetNumHandle getnum;
    static double get_num(GiftItemInfo info)
    {
        return info.weight;
    }

    /// <summary>
    /// A value type, so entries copied out of the lists are independent of the list contents.
    /// </summary>
    public struct GiftItemInfo
    {
        public long goodsid;
        public double count;
        public int weight;
        public string param;
    }
}
