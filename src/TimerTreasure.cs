/*
 * Grants periodic treasure chests while the game runs and a batch of chests for time passed since
 * the last grant, and gives a gold bonus when a specific immortal levels up. A lazily created
 * singleton subscribes to a once-a-minute tick and to the level-up message. The tick and the
 * catch-up path both end in m_getTreasure, which rolls the gift, shows the rewards and broadcasts
 * them. The time of the last grant is stored in the player's config, so the catch-up count covers
 * time spent offline.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

class TimerTreasure
{
    static bool s_initedWord = false;
    static TimerTreasure _instance;

    long m_lastGetTS = 0;//上次领取宝箱的时间
    long m_passTime = 0;//玩家退出的时候已经经过的时间
    long m_nextGetTime = 0;//下次领取宝箱的时间
    /// <summary>
    /// Full chest interval in milliseconds (one hour); the "treasure_time" attribute shortens it.
    /// </summary>
    long m_longestGetTime = 3600000;

    long m_treasureID = 100000;

    TimerTreasure()
    {
        m_initWord();

        DateTimeManager.OnNewMin += m_onTimerMin;
        // A new game has never had a chest: its time starts now, not at 1970 (which made the first
        // resume grant every chest since then).
        if (Player.Current.Config.Get<long>("last_timer_treasure_ts") <= 0)
            Player.Current.Config.Set("last_timer_treasure_ts", DateTimeManager.Now);

        MessageCenter.Instance.AddListener("Immortal_Level_Up", m_immUpHandle);
    }

    void m_initWord()
    {
        // The static flag outlives Clear, so a rebuilt instance never passes already-translated
        // text back in as a lookup key.
        if (s_initedWord)
            return;

        s_initedWord = true;

        sys_timertreasure_imm27_gold_reward = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_timertreasure_imm27_gold_reward);
        sys_timertreasure_reward_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_timertreasure_reward_title);


        MessageCenter.Instance.RegisterMessage("Treasure_Timer");
    }

    public static TimerTreasure Instance
    {
        get
        {
            if (null == _instance)
                _instance = new TimerTreasure();
            return _instance;
        }
    }

    public long LongestGetTime
    {
        get { return m_longestGetTime; }
    }

    //需要获取宝箱的时间间隔(单位:ms)
    public long NeedGetTime
    {
        get
        {
            // The attribute is in seconds. A value of 600 gives 3600000 - 600000 = 3000000 ms, a
            // 50-minute interval; zero or less turns the feature off.
            long passTime = (long)Player.Current.AttributeSet.Get("treasure_time");

            if (passTime <= 0)
            {
                return 0;
            }

            return m_longestGetTime - passTime*1000;
        }
    }

    void m_onTimerMin()
    {
        long needTimer = NeedGetTime;
        // When disabled, keep moving the saved timestamp forward so a later catch-up grants
        // nothing for this period.
        if (needTimer <= 0)
        {
            m_lastGetTS = DateTimeManager.Now;
            Player.Current.Config.Set("last_timer_treasure_ts", m_lastGetTS);
            return;
        }

        // Each tick adds one minute, so a 3000000 ms interval grants a chest on the 50th tick.
        m_passTime += 1000 * 60;

        if (m_passTime >= needTimer)
        {
            m_passTime = 0;
       
            m_getTreasure(1);
        }
    }

    void m_getTreasure(int c,bool showUI = false)
    {
        if (c <= 0)
            return;

        GoodsGift gift = GoodsManager.Instance.Get(m_treasureID) as GoodsGift;

        if (gift == null)
            return;

        // The timestamp is saved before rolling, so it moves forward even if no reward results,
        // and any leftover part of an interval is dropped.
        m_lastGetTS = DateTimeManager.Now;
        Player.Current.Config.Set("last_timer_treasure_ts", m_lastGetTS);

        List<RewardItem> itemList = new List<RewardItem>();

        for (int i = 0; i < c; ++i)
        {
            // 随机获取宝箱
            string err = gift.Use();

            if (string.IsNullOrEmpty(err))
            {
                RewardItem[] items = gift.Rewards;

                if (items != null && items.Length > 0)
                {
                    itemList.AddRange(items);
                }
            }
        }

        if (itemList.Count <= 0)
            return;

        if (showUI)
        {
            // With showUI, all rewards appear in one window; otherwise each item gets its own
            // floating tip.
            var ui_reward = WindowsRoot.Open<UIReward>(itemList.ToArray());
            ui_reward.Title = sys_timertreasure_reward_title;
        }
        else
        {
            for (int i = 0; i < itemList.Count; ++i)
            {
                UIFlyTips.ShowTips(
                    String.Format("{0} {1}+{2}", sys_timertreasure_reward_title, itemList[i].item.Name, itemList[i].count),
                    Color.yellow);
            }
        }

        MessageCenter.Instance.SendMessage(this, "Treasure_Timer", itemList.ToArray());
    }

    public void Clear()
    {
        DateTimeManager.OnNewMin -= m_onTimerMin;

        // The next read of Instance builds a new object, which subscribes again.
        _instance = null;

        MessageCenter.Instance.RemoveListener("Immortal_Level_Up", m_immUpHandle);
    }

    //一共可以领取几次宝箱
    public int PassTimeTreasureCount()
    {
        long needTimer = NeedGetTime;
        if (needTimer <= 0)
        {
            return 0;
        }

        // Reads the saved time, not the field, so time before this run is counted.
        m_lastGetTS = Player.Current.Config.Get<long>("last_timer_treasure_ts");
        long dt = DateTimeManager.Now - m_lastGetTS;

        // Integer division keeps whole intervals only: 7200000 ms elapsed with a 3000000 ms
        // interval gives 2.
        return (int)(dt / needTimer);
    }

    //领取宝箱
    public void GetPassTimeTreasure(bool showUI = false)
    {
        int count = PassTimeTreasureCount();

        if (count <= 0)
            return;

        m_getTreasure(count, showUI);
    }

    void m_immUpHandle(GameMessage msg)
    {
        if (msg == null || msg.Param == null || msg.Param.Length == 0)
            return;

        ImmortalInfo info = msg.Param[0] as ImmortalInfo;
        // Only the immortal with ID 27 earns the bonus.
        if (info == null || info.ID != 27)
            return;

        Player.Current.AddGold(20, this, "IMM27_LEVELUP");

        // The localized format gets the immortal's name and the amount of gold added.
        UIFlyTips.ShowTips(string.Format(sys_timertreasure_imm27_gold_reward, info.Name, 20), Color.yellow);
    }

    /// <summary>
    /// Holds the text key until m_initWord replaces it with the localized text.
    /// </summary>
    static string sys_timertreasure_imm27_gold_reward = "sys_timertreasure_imm27_gold_reward";
    static string sys_timertreasure_reward_title = "sys_timertreasure_reward_title";
}
