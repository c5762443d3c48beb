using UnityEngine;

/// <summary>
/// 每日签到与卜卦: the daily gift and fortune-draw state of DailySuanguaConfig (its CanSave
/// fields), and the luck of today's draw. Each day gives one gift of days_gift (in turn), one free
/// draw, then suangua_count draws paid in gold (suangua_cost, the last repeats); a draw gives one
/// weighted suangua_rewards entry and rolls the day's luck.
/// </summary>
public class DailySuanguaCore : Singleton<DailySuanguaCore>, IArchive
{
    int m_saveVersion = -1;

    DailySuanguaConfig Config
    {
        get { return DailySuanguaConfig.Instance; }
    }

    public string getSaveFileName()
    {
        return "DailySuangua";
    }

    public string getSaveString()
    {
        return Config.ToString(ConfigValueFlag.CanSave);
    }

    public object getSaveData(bool noVersion = false)
    {
        return CoreArchive.SaveData(this, Config.Version, ref m_saveVersion, noVersion);
    }

    /// <summary>
    /// Reloads the table first, so a new game (no save) starts from its defaults.
    /// </summary>
    public bool loadSaveString(string data)
    {
        Config.Clear();
        Config.FromString(data);
        m_saveVersion = Config.Version;
        return true;
    }

    /// <summary>
    /// Luck of the draw made today; 0 before today's draw.
    /// </summary>
    public float LuckDayValue
    {
        get { return DateTimeManager.ATToday(Config.LastSuanGuaTS) == 0 ? Config.LuckValue : 0; }
    }

    /// <summary>
    /// Sets a value through its parser (the config's fields are what it saves) and marks it
    /// changed for the next save.
    /// </summary>
    void m_set<T>(string key, T v)
    {
        Config.FromString(key + "=" + v);
        Config.Set<T>(key, v);
    }

    /// <summary>
    /// A new day since the last claim gives a new gift; a new day since the last draw gives the
    /// free draw and the paid count back.
    /// </summary>
    void m_checkDay()
    {
        if (Config.TodayDone && DateTimeManager.ATToday(Config.GetDailyGifTS) < 0)
            m_set<int>("today_done", 0);
        if (DateTimeManager.ATToday(Config.LastSuanGuaTS) < 0 && (Config.SuanguaUsed > 0 || !Config.BSuanguaFree))
        {
            m_set<int>("suangua_used", 0);
            m_set<int>("suangua_free", 1);
        }
    }

    public bool TodayDone
    {
        get { m_checkDay(); return Config.TodayDone; }
    }

    /// <summary>
    /// Today's gift of days_gift (once claimed, cur_d already points at the next), null without a
    /// list.
    /// </summary>
    public GoodsItem TodayGift
    {
        get
        {
            GoodsItem[] gifts = Config.DailyGifs;
            if (gifts == null || gifts.Length == 0)
                return null;
            return gifts[(Config.Daily_Cur + (TodayDone ? gifts.Length - 1 : 0)) % gifts.Length];
        }
    }

    public int TotalDays
    {
        get { return Config.TotalDays; }
    }

    /// <summary>
    /// Claims today's gift: 0 done, 1 already claimed today, 2 nothing to give or no room.
    /// </summary>
    public int GetDailyGift(out RewardItem[] rwd)
    {
        rwd = null;
        if (TodayDone)
            return 1;
        GoodsItem gift = TodayGift;
        RewardAgent agent = new RewardAgent();
        if (gift == null || !agent.Add(gift.ID, 1) || !agent.Bonus(out rwd))
            return 2;
        m_set<int>("cur_d", (Config.Daily_Cur + 1) % Config.DailyGifs.Length);
        m_set<int>("total", Config.TotalDays + 1);
        m_set<long>("get_daily_ts", DateTimeManager.Now);
        m_set<int>("today_done", 1);
        return 0;
    }

    public bool FreeSuangua
    {
        get { m_checkDay(); return Config.BSuanguaFree; }
    }

    /// <summary>
    /// Paid draws left today.
    /// </summary>
    public int SuanguaLeft
    {
        get { m_checkDay(); return System.Math.Max(0, Config.SuanguaMaxCount - Config.SuanguaUsed); }
    }

    /// <summary>
    /// Gold the next draw costs: 0 while the free one is left, -1 when none is left.
    /// </summary>
    public int SuanguaCost
    {
        get
        {
            if (FreeSuangua)
                return 0;
            int[] costs = Config.SuanguaCosts;
            if (SuanguaLeft <= 0 || costs == null || costs.Length == 0)
                return -1;
            return costs[System.Math.Min(Config.SuanguaUsed, costs.Length - 1)];
        }
    }

    public int LuckValue
    {
        get { return Config.LuckValue; }
    }

    /// <summary>
    /// One draw: 0 done (rwd holds the reward, the luck is rolled 1..100), 1 none left today, 2 not
    /// enough gold, 3 no reward to give.
    /// </summary>
    public int Suangua(out RewardItem[] rwd)
    {
        rwd = null;
        int cost = SuanguaCost;
        if (cost < 0)
            return 1;
        GiftConfig.GiftItemInfo r = new WeightRandom<GiftConfig.GiftItemInfo>(Config.SuanguaRewards, (i) => i.weight).Random();
        RewardAgent agent = new RewardAgent();
        if (!agent.Add(r.goodsid, r.count))
            return 3;
        if (cost == 0)
            m_set<int>("suangua_free", 0);
        else if (!Player.Current.CostGold(cost, this, "Suangua"))
            return 2;
        else
            m_set<int>("suangua_used", Config.SuanguaUsed + 1);
        agent.Bonus(out rwd);
        m_set<int>("suangua_total", Config.SuanguaTotalCount + 1);
        m_set<long>("suangua_ts", DateTimeManager.Now);
        m_set<int>("luck_value", Random.Range(1, 101));
        return 0;
    }
}
