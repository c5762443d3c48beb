/*
 * Offers a once-per-day reward during a configured holiday window. A lazily created singleton
 * copies the holiday name, time range and four goods/count pairs from the Lua config. CanGetReward
 * checks network time, the window and the player's stored last-claim time. GetReward grants the
 * rewards through RewardAgent only when that check returns 0, then stores the claim time.
 */
using System;
using System.Collections.Generic;

public class ActShuangDan
{
	private static ActShuangDan _instance;
	private HolidayInfo m_curHoliday;
	private List<HolidayInfo> m_holidays = new List<HolidayInfo>();

	private ActShuangDan()
	{
		ActHolidayConfig cfg = LuaConfig<ActHolidayConfig>.Instance;
		m_curHoliday = new HolidayInfo {
			Name = cfg.Name,
			StartTs = cfg.StartTs,
			EndTs = cfg.EndTs,
			Rewards = new RewardConfigItem[4],
		};
		m_curHoliday.Rewards[0] = new RewardConfigItem(cfg.Godds1, cfg.Count1);
		m_curHoliday.Rewards[1] = new RewardConfigItem(cfg.Godds2, cfg.Count2);
		m_curHoliday.Rewards[2] = new RewardConfigItem(cfg.Godds3, cfg.Count3);
		m_curHoliday.Rewards[3] = new RewardConfigItem(cfg.Godds4, cfg.Count4);
		m_holidays.Add(m_curHoliday);
	}

	/// <summary>
	/// Dropping the instance makes the next Instance access rebuild the holiday from the current
	/// config.
	/// </summary>
	public static void Clear()
	{
		_instance = null;
	}

	public static ActShuangDan Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ActShuangDan();
			}
			return _instance;
		}
	}

	public HolidayInfo CurHolidayInfo()
	{
		return m_curHoliday;
	}

	// 0-可领取 1-不可领取 2-系统错误 3-活动结束 4-活动未开始
	public int CanGetReward()
	{
		if (!DateTimeManager.IsWebDateTime)
		{
			return 2;
		}
		long now = DateTimeManager.WebNow;
		if (now < m_curHoliday.StartTs)
		{
			return 4;
		}
		if (now > m_curHoliday.EndTs)
		{
			return 3;
		}

		long day = DateTimeManager.ToDayTS(now);
		PlayerConfig config = Player.Current.Config;
		long getTime = config.Get<long>("act_holiday_get_time");
		// A claim made after today's day boundary blocks another; e.g. claiming at 10:00 stores a
		// time later than today's start, so this returns 1 until the next day.
		if (getTime > day)
		{
			return 1;
		}
		return 0;
	}

	public void GetReward(Action<RewardItem[]> cb)
	{
		if (CanGetReward() == 0 && m_curHoliday.Rewards != null && m_curHoliday.Rewards.Length > 0)
		{
			RewardAgent reward = new RewardAgent(m_curHoliday.Rewards);
			RewardItem[] list;
			if (reward.Bonus(out list, false))
			{
				PlayerConfig config = Player.Current.Config;
				config.Set<long>("act_holiday_get_time", DateTimeManager.WebNow);
				if (cb != null)
				{ cb(list); }
				return;
			}
		}
		if (cb != null)
		{ cb(null); }
	}
}
