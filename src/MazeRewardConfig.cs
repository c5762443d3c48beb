/*
 * Builds maze rewards from rows that can share one sid. The first row for a sid becomes a new
 * GiftConfig, and later rows append their goods to it. MazeIndexConfig describes one entry of a
 * maze's nested list: a translated desc, level, cost, reward and five monster slots.
 */
using System;
using SLua;
using Object = System.Object;

public class MazeRewardConfig : Configs<MazeRewardConfig, GiftConfig>
{
    public override string GetConfigName()
    {
        return "maze_rewards";
    }
    protected override Config perser(string sid, LuaTable cfg)
    {
        int type = (int)cfg.GetNum("type");
        Int64 goodsid = (Int64)cfg.GetNum("goods");
        double count = cfg.GetNum("count");
        int weight = (int)cfg.GetNum("weight");
        string param = cfg.GetStr("param", null);
        var goods = new GiftConfig.GiftItemInfo()
        {
            goodsid = goodsid,
            count = count,
            weight = weight,
            param = param
        };
        // If a config is already held under this sid, it absorbs the row and null is returned
        // instead of a second GiftConfig.
        var itemCfg = this.Get(sid);
        if (itemCfg != null)
        {
            // Type 1 goes to NormalReward; any other value goes to RandomReward.
            if (type == 1)
            {
                itemCfg.NormalReward.Add(goods);
            }
            else
            {
                itemCfg.RandomReward.Add(goods);
            }
            return null;
        }
        // For example, rows (sid "5", type 1) then (sid "5", type 2) give one GiftConfig with one
        // normal and one random reward, provided the first row's config is stored before the
        // second row is parsed.
        var gCfg = new GiftConfig();
        gCfg.SID = sid;
        if (type == 1)
        {
            gCfg.NormalReward.Add(goods);
        }
        else
        {
            gCfg.RandomReward.Add(goods);
        }
        return gCfg;
    }

}

public class MazeIndexConfigs : Configs<MazeIndexConfigs, MazeIndexConfig>
{
    
}
public class MazeIndexConfig : Config
{
    public MazeIndexConfig()
    {
        this.Define<string>("desc", (v) => { return Configs<LanguageConfigs, LanguageConfig>.Instance.Text(v.ToString()); }, null);
        this.Define<Int64>("level");
        this.Define<Int64>("cost");
        this.Define<Int64>("reward");
        this.Define<Int64>("monster0");
        this.Define<Int64>("monster1");
        this.Define<Int64>("monster2");
        this.Define<Int64>("monster3");
        this.Define<Int64>("monster4");
    }
}
