/*
 * Grants a reward once per configured version number. The singleton reads the config's version and
 * two rewards, plus the player's last claimed version (-1 if none is stored). CanGetReward
 * compares the two, and GetReward pays out, then saves and caches the claimed version.
 */
using System;

public class ActVersionFixed
{
	public string Name;
	public RewardConfigItem[] Rewards;

	public long MyVersion { get; private set; }
	public long LastVersion { get; private set; }

	private static ActVersionFixed _instance;

	private ActVersionFixed()
	{
		ActVersionFixedConfig cfg = LuaConfig<ActVersionFixedConfig>.Instance;

		Name = cfg.Name;
		int version = AppliactionUtils.GetVersionCode();
		MyVersion = cfg.CurVersion;
		Rewards = new RewardConfigItem[2];
		Rewards[0] = new RewardConfigItem(cfg.Godds1, cfg.Count1, cfg.param1);
		Rewards[1] = new RewardConfigItem(cfg.Godds2, cfg.Count2);
		PlayerConfig config = Player.Current.Config;
		LastVersion = config.Get<long>("act_versionfixed_get_version", -1);
	}

	public static void Clear()
	{
		_instance = null;
	}

	public static ActVersionFixed Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ActVersionFixed();
			}
			return _instance;
		}
	}

	// 0-可领取 1-不可领取 2-系统错误 3-活动结束 4-活动未开始
	public int CanGetReward()
	{
		if (!DateTimeManager.IsWebDateTime)
		{
			return 2;
		}
		// -1 means no claim was ever stored, so a first claim is allowed.
		if (LastVersion == -1)
		{
			return 0;
		}
		// E.g. after claiming at config version 5, LastVersion is 5 and this returns 1 until the
		// config moves to 6.
		if (MyVersion <= LastVersion)
		{
			return 1;
		}
		return 0;
	}

	public void GetReward(Action<RewardItem[]> cb)
	{
		if (CanGetReward() == 0 && Rewards != null && Rewards.Length > 0)
		{
			RewardAgent reward = new RewardAgent(Rewards);
			RewardItem[] list;
			if (reward.Bonus(out list, false))
			{
				PlayerConfig config = Player.Current.Config;
				config.Set<long>("act_versionfixed_get_version", MyVersion);
				// Updated in memory too, because the constructor is the only place LastVersion is
				// read from player config.
				LastVersion = MyVersion;
				if (cb != null)
				{ cb(list); }
				return;
			}
		}
		if (cb != null)
		{ cb(null); }
	}
}
