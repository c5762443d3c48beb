/*
 * Wraps one world's config record as a WorldInfo, loading its fields in the constructor and
 * writing progress, visit count and last-visit time back through the config's Set calls. Process
 * counts visits toward Count and drives Level and the all-power effect value. m_updateInfo
 * recomputes these and rebuilds the two-item Rewards array; it runs after construction, on Update
 * and after Process changes in VisitSuccess and Reset. VisitSuccess first rolls a reward through
 * GetVisitReward, then either advances Process or, once Count is reached, applies the fast-visit
 * cooldown that CanFastVisit checks.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldAgent : WorldInfo {
	private WorldConfig	m_config;
	private float		m_basePowerInc;
	private int			visit_count;
	private EffectAgent m_powerAgent;

	public bool			BUnlimited;	// 无限制
	public const int MaxFastVisitLevelBiger = 30;
	private int			level_step=1;
	private int			level_base=1;
	private long		m_fastVisitDeltaTime = 8L*3600000L;

	public WorldAgent(WorldConfig cfg) {
		m_config = cfg;
		ID = m_config.Get<int>("id");
		Name = m_config.Get<string>("name");
		BG = m_config.Get<string>("bg");
		level_base = m_config.Get<int>("level");
		Count = m_config.Get<int>("count");
		Process = m_config.Get<int>("process");
		m_basePowerInc = m_config.Get<float>("power_inc");
		BUnlimited = m_config.Get<int>("unlimited") > 0;
		level_step = m_config.Get<int> ("level_step");
		LastVisitTime = m_config.Get<long>("last_visit_time");

		// Clamps Process to Count and persists the corrected value, so Level below never goes past
		// the final step.
		if (Process > Count) {
			Process = Count;
			m_config.Set<int>("process",Process);
		}

		// For example, level_base 10, level_step 2 and Process 3 give Level 16.
		Level = level_base + level_step * Process;

		int finishRewardKey = m_config.Get<int>("finish_reward");
		int finishRewardCount = m_config.Get<int>("finish_reward_count");
		FinishReward = new RewardConfigItem(finishRewardKey,finishRewardCount);
		

		RewardRates = new int[2];
		int rewardRate0 = m_config.Get<int>("rate1");
		int rewardRate1 = m_config.Get<int>("rate2");
		int allRates = rewardRate0 + rewardRate1;
		// Integer percentages: rates 1 and 3 give 25 and 75. The second slot takes the remainder,
		// so the two always sum to 100.
		RewardRates[0] = rewardRate0 * 100 / allRates;
		RewardRates[1] = 100 - RewardRates[0];

		m_powerAgent = EffectManager.GetAgent(EFFECTIDS.EFFECT_ATTR_All_POWER);
		// An unlimited world whose cooldown has elapsed since its stored visit time restarts at
		// Process 0.
		if(BUnlimited && (LastVisitTime + WorldCore.Instance.FastVisitDeltaTime)<=DateTimeManager.Now)
		{
			ClearVisitCD();
		}

		m_updateInfo();
	}

	public void Update() {
		m_updateInfo();
	}

	private void m_updateInfo() {
		m_fastVisitDeltaTime = WorldCore.Instance.FastVisitDeltaTime;

		PowerInc = m_basePowerInc * Process;
		if (m_powerAgent != null) {
			// The effect is reverted before its value is replaced and reapplied with the new
			// total.
			m_powerAgent.UnDo();
			m_powerAgent.SetValue(PowerInc);
			m_powerAgent.Do();
		}
		List<RewardConfigItem> rewards = new List<RewardConfigItem>();
		int rewardKey0 = m_config.Get<int>("reward");
		double rewardCount0 = m_config.Get<int>("reward_count");
		RewardConfigItem reward0 = new RewardConfigItem(rewardKey0,rewardCount0);
		rewards.Add(reward0);
		
		int rewardKey1 = m_config.Get<int>("random_reward");
		double rewardCount1 = m_config.Get<int>("random_count");
		RewardConfigItem reward1 = new RewardConfigItem(rewardKey1,rewardCount1);
		rewards.Add(reward1);
		
		Rewards = rewards.ToArray();
	}

	private RewardConfigItem GetVisitReward() {
		// The integer overload of Random.Range excludes its maximum, so the roll is 1 to 99.
		int random = Random.Range(1,100);
		if (!BUnlimited) {
			// In a limited world, the visit that completes the last step always yields
			// FinishReward. After completion, it does so only for rolls of 75 to 99.
			if(Process == Count - 1 || (Process >= Count && random >= 75)) {
				return FinishReward;
			}
		}

		RewardConfigItem reward = Rewards[0];
		// Walks the cumulative rates. With 25/75, a roll of 30 misses slot 0, drops to 5 and picks
		// Rewards[1].
		for(int i=0; i<RewardRates.Length;i++) {
			if(RewardRates[i] >= random) {
				reward = Rewards[i];
				break;
			} else {
				random = random - RewardRates[i];
			}
		}
		return reward;
	}

	/// <summary>
	/// 可抢占
	/// </summary>
	public bool CanFastVisit {
		      
		get {
			if (Process < Count) {
				return false;
			}else if(Player.Current.Level +30 < Level) {
				return false;
			}
			long diff = DateTimeManager.Now - LastVisitTime;
			// A negative difference means the clock went backward. The stored time is reset to
			// now, but this call still returns false because diff is not recomputed.
			if (diff < 0L) {
				UIMessageBox.Message("！修改本地时间，容易造成异常，请慎重使用！现在进行修正...");
				LastVisitTime = DateTimeManager.Now;
				m_config.Set<long>("last_visit_time", DateTimeManager.Now);
			}
			return diff>= m_fastVisitDeltaTime;
		}
	}
	public RewardConfigItem VisitSuccess() {
		RewardConfigItem ret = GetVisitReward();
		// The reward is rolled before Process advances, so GetVisitReward's Count - 1 test sees
		// the pre-visit value.
		if (Process < Count) {
			// 常规披荆斩棘
			Process++;
			Level = level_base + level_step * Process;
			m_config.Set<int>("process", Process);
			m_updateInfo();

			if (BUnlimited) {
				visit_count++;
				m_config.Set<int>("visit_count", visit_count);
				LastVisitTime = DateTimeManager.Now;
				m_config.Set<long>("last_visit_time", LastVisitTime);
			}
		} else if (!BUnlimited) {
			// 抢占

			if (!CanFastVisit) {
				// An unlimited world at Count skips this branch and returns the reward without any
				// state change.
				return null;
			}

			visit_count++;
			m_config.Set<int>("visit_count", visit_count);
			LastVisitTime = DateTimeManager.Now;
			m_config.Set<long>("last_visit_time", LastVisitTime);

		}
		return ret;
	}

	public void Reset() {
		Process = 0;
		Level = level_base + level_step * Process;
		m_config.Set<int>("process", Process);
		m_updateInfo();
		visit_count = 0;
		m_config.Set<int>("visit_count", visit_count);
		m_config.Set<long>("last_visit_time", 0L);
	}

	public void VisitFaild() {
	}

	public void ClearVisitCD() {
		// Zeroing the time makes the diff in CanFastVisit large enough to pass on the next check.
		LastVisitTime = 0L;
		m_config.Set<long>("last_visit_time", LastVisitTime);
		if (BUnlimited) {
			Process = 0;
			Level = level_base + level_step * Process;
			m_config.Set<int>("process", Process);
		}
		
	}
}
