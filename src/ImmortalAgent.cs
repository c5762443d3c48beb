/*
 * Builds a levelled, star-ranked unit from one config record, derives its costs, effect and power
 * values and its Tiger cap, and pushes changes to two effect agents as deltas. Every change to
 * level, star, Tiger or growth is written back into the same config through Set. m_calcInfo must
 * run after Level changes, because it recomputes the values the agents are given. Growth factors
 * and the battle attribute set are built lazily by InitAttr, and GrowUp and StarUp work on what it
 * creates.
 */
using UnityEngine;
using System;

public class ImmortalAgent : ImmortalInfo
{
	XNumber cost_base = (XNumber)0;
	XNumber cost_factor = (XNumber)0;
	XNumber value_base = (XNumber)0;
	XNumber power_base = (XNumber)0;

	ImmortalConfig m_config;
	EffectAgent m_powerAgent;
	EffectAgent m_effectAgent;
	BattleAttributeSetImmortal m_attrset;

	int m_baseMaxTiger;

	BaseAttributeGrow m_growf = new BaseAttributeGrow();

	int m_growRandCount = 0;

	float m_starCostStep = 1;

	public int weight {
		get;
		private set;
	}

	/// <summary>
	/// Derivation order matters here. m_calcPower, called from m_calcInfo, reads GrowPowerIncTotal,
	/// so m_calcGrowPower must run first. m_calcInfo also sets MaxTiger, which is the default for
	/// Tiger just after it.
	/// </summary>
	public ImmortalAgent(ImmortalConfig cfg)
	{
		m_config = cfg;
		ID = m_config.ID;
		Name = m_config.Get<string>("name");
		Desc = m_config.Get<string>("desc");
		var mi = m_config.Get<int>("mode");
		Mode = Configs<RoleModeConfigs, RoleModeConfig>.Instance.GetMode( mi );
		if(Mode != null)
		{
			Icon = Mode.icon;
		}
		Level = m_config.Get<long>("level");
		MaxLevel = m_config.Get<long>("max_level");
		weight = m_config.Get<int>("weight", 100);
		Weight = weight;
		cost_base = m_config.Get<XNumber>("cost_base");
		cost_factor = m_config.Get<XNumber>("cost_factor");
		value_base = m_config.Get<XNumber>("effect_step");
		power_base = m_config.Get<XNumber>("power_inc");
		SameCount = m_config.Get<int>("count");

		Type = m_config.Get<int>("race_type");
		ChangeImmortalCount = m_config.Get<int>("change_immortal");
		Color = m_config.Get<int>("color");


		CostGoods = GoodsManager.Instance.Get(900003);
		string eff = m_config.Get<string>("effect");
		EffectID = Utils.StrToEnum<EFFECTIDS>(eff, EFFECTIDS.NON, true);
		IsLock = Level < 1;
		ComposeGoodsID = m_config.Get<long>("compos_goods");
		ComposeGoodsCount = m_config.Get<int>("compose_count", 999999);

		Star          = m_config.Get<int>("star");
		MaxStarCount  = m_config.Get<int>("star_max");
		StarFactor    = m_config.Get<float>("star_factor");
		StarGrowFactor = m_config.Get<int>("star_grow_factor");

		m_baseMaxTiger = m_config.Get<int>("max_tiger", 100);

		GrowUpGoodsID = m_config.Get<int>("grow_cost_id");
		GrowUpCount = m_config.Get<int>("grow_ok_c");
		m_growRandCount = m_config.Get<int>("grow_c");

		m_starCostStep = m_config.Get<float>("star_cost_step");
		// A missing or smaller star_cost_step becomes 1, so each star costs at least one more
		// ComposeGoodsCount than the last.
		if( m_starCostStep < 1.0f )
		{
			m_starCostStep = 1.0f;
		}


		GrowPowerIncValue = (XNumber)0.2;
		StarPowerIncValue = (XNumber)0.2;

		m_calcGrowPower();
		m_calcStarUpCost();
		m_calcInfo();

		Tiger = m_config.Get<int>("tiger", MaxTiger);

		m_powerAgent = EffectManager.GetAgent(EFFECTIDS.EFFECT_ATTR_All_POWER);
		m_effectAgent = EffectManager.GetAgent(EffectID);

		// An unlocked unit pushes its full current totals at construction, while later level-ups
		// push only single steps.
		if( !IsLock )
		{
			if(m_powerAgent != null)
			{
				m_powerAgent.SetValue(NowPowerIncValue);
				m_powerAgent.Do();
			}
			if(m_effectAgent != null)
			{
				m_effectAgent.SetValue(NowEffValue);
				m_effectAgent.Do();
			}
		}


		// A positive count is turned into compose goods once. For example, count 3 with
		// compose_count 10 adds 30 of ComposeGoodsID, then stores -3 so a later construction
		// grants nothing.
		if( SameCount > 0 )
		{
			int num = SameCount * ComposeGoodsCount;
			Player.Current.Warehouse.Add(ComposeGoodsID,(XNumber)num);
			SameCount = -SameCount;
			m_config.Set<int>("count",SameCount);
		}
	}

	/// <summary>
	/// The cap grows by one every ten levels and stops at 200. For example, a base of 100 at level
	/// 57 gives 105.
	/// </summary>
	void m_calcMaxTiger()
	{
		int max = m_baseMaxTiger + (int)(Level/10);
		if( max > 200 )
		{
			max = 200;
		}
		MaxTiger = max;
	}

	/// <summary>
	/// For example, GrowUpCount 3 gives a cost of 8.
	/// </summary>
	int m_calcGrowUpCost()
	{
		GrowUpGoddsCount = GrowUpCount*2+2;
		return GrowUpGoddsCount;
	}

	bool m_attrInited = false;

	/// <summary>
	/// Runs once per instance. Each factor is the config stat times grow/100, plus Star*StarFactor,
	/// plus the stored gs_/gb_ bonus. For example, s_h 2, grow 50, star 2, star_factor 0.5 and gs_h
	/// 0.3 give 1 + 1 + 0.3 = 2.3. The race grow is then combined in when the race is found.
	/// </summary>
	public void InitAttr()
	{
		if( m_attrInited )
		{
			return ;
		}
		m_attrInited = true;

		// 成長
		CurGrowValue = m_config.Get<int>("grow");
		MaxGrowValue = m_config.Get<int>("max_grow");

		// The star bonus is included here; StarUp raises it by the same step per star.
		MaxGrowValue = MaxGrowValue + Star*StarGrowFactor;

		float v = ((float)CurGrowValue)*0.01f;
		float s = ((float)Star)*StarFactor;

		float sH = m_config.Get<float>("gs_h");
		float sA = m_config.Get<float>("gs_a");
		float sD = m_config.Get<float>("gs_d");

		float bH = m_config.Get<float>("gb_h");
		float bA = m_config.Get<float>("gb_a");
		float bD = m_config.Get<float>("gb_d");

		m_growf.SoulHP = m_config.Get<float>("s_h")*v + s + sH;
		m_growf.SoulAT = m_config.Get<float>("s_a")*v + s + sA;
		m_growf.SoulDF = m_config.Get<float>("s_d")*v + s + sD;
		m_growf.BodyHP = m_config.Get<float>("b_h")*v + s + bH;
		m_growf.BodyAT = m_config.Get<float>("b_a")*v + s + bA;
		m_growf.BodyDF = m_config.Get<float>("b_d")*v + s + bD;

		RaceTypeConfig raceInfo = Configs<RaceTypeConfigs, RaceTypeConfig>.Instance.Get(Type);
		if( raceInfo != null )
		{
			BaseAttributeGrow attrg = raceInfo.Grow;
			m_growf = m_growf.And(attrg);
		}

		m_attrset = new BattleAttributeSetImmortal();
		m_attrset.SetGrow(m_growf);
		BattleAttr = m_attrset;

		RefreshAttrSet();

		m_calcGrowUpCost();
	}

	public void AddSame()
	{
		if( IsLock )
		{
			return;
		}
		
		SameCount--;
		m_config.Set<int>("count", SameCount);
	}

	public ImmortalInfo Info
	{
		get
		{
			return this;
		}
	}
	

	void set_level(long l)
	{
		Level = l;
		m_config.Set<long>("level", l);
	}

	/// <summary>
	/// Computes cost_base * (Level+1)^cost_factor, floored and at least 1. For example, base 10 and
	/// factor 2 at level 2 give 90.
	/// </summary>
	public long getCostByLevel()
	{
		XNumber c = (XNumber)0;
		c = cost_base * XNumber.Pow((XNumber)(Level+1), (double)cost_factor);

		if (c < (XNumber)1)
		{
			c = (XNumber)1;
		}
		
		return (long)XNumber.Floor(c);
	}

	public Action<ImmortalInfo> OnImmortallLevelUp;
	public Action<ImmortalInfo> OnImmortallReset;
	

	/// <summary>
	/// Per-level power is scaled by stars. For example, power_base 5 at star 2 gives 5 * 1.4 = 7.
	/// At level 10 with a grow total of 0.6, Now is 70.6 and Next is 77.6. At the top star, the
	/// next-star value stays equal to the current one.
	/// </summary>
	void m_calcPower()
	{
		LevelPowerIncValue = power_base * ((XNumber)1 + (XNumber)Star * StarPowerIncValue);
		if( Star < MaxStarCount )
		{
			NextStarLevelPowerIncValue = power_base * ((XNumber)1 + (XNumber)(Star+1) * StarPowerIncValue);
		}
		else
		{
			NextStarLevelPowerIncValue = LevelPowerIncValue;
		}
		NowPowerIncValue = LevelPowerIncValue * (XNumber)Level + GrowPowerIncTotal;
		NextPowerIncValue = NowPowerIncValue + LevelPowerIncValue;
	}

	void m_calcInfo()
	{
		// A MaxLevel of 0 means no cap. With a cap, the effect value stops growing at MaxLevel.
		IsMax = Level >= MaxLevel && MaxLevel > 0;

		LevelUpCost = getCostByLevel();

		if( IsMax )
		{
			NowEffValue = value_base * (XNumber)MaxLevel;
			NextEffValue = NowEffValue;
		}
		else
		{
			NowEffValue = value_base * (XNumber)Level;
			NextEffValue = NowEffValue + value_base;
		}

		m_calcPower();

		m_calcMaxTiger();
	}

	public void LevelUp()
	{
		if (IsLock)
		{
			return;
		}


		long l = Level;
		// The level is stored before m_calcInfo, so LevelPowerIncValue and the cost reflect the
		// new level.
		set_level(l+1);

		m_calcInfo();

		// Agents take a delta, so one level adds a single step of LevelPowerIncValue (stars
		// included) rather than the new total.
		if( m_powerAgent != null )
		{
			m_powerAgent.SetValue(LevelPowerIncValue);
			m_powerAgent.Do ();
		}

		// The effect step is added only while the new Level is within MaxLevel, or when there is
		// no cap.
		if( MaxLevel == 0 || Level <= MaxLevel )
		{
			if( m_effectAgent != null )
			{
				m_effectAgent.SetValue(value_base);
				m_effectAgent.Do();
			}
		}
		
        if (OnImmortallLevelUp != null)
        {
            OnImmortallLevelUp(Info);
        }
	}

	/// <summary>
	/// The agents are given negative totals before m_calcInfo runs, so they subtract the values
	/// from the old level. Recalculating first would make both negatives zero.
	/// </summary>
	public void Reset()
	{
		set_level(0);

        if (m_powerAgent != null)
		{
			m_powerAgent.SetValue(NowPowerIncValue*(XNumber)(-1));
			m_powerAgent.Do ();
		}
		if( m_effectAgent != null )
		{
			m_effectAgent.SetValue((XNumber)(-1)*NowEffValue);
			m_effectAgent.Do ();
		}

		m_calcInfo();

        if (OnImmortallReset != null)
        {
            OnImmortallReset(Info);
        }
	}

	/// <summary>
	/// Acts only on locked units. It raises Level to at least 1 and unlocks the unit. It then
	/// pushes power_base and value_base as a first-level step, and builds the attributes.
	/// </summary>
	public void Live()
	{
        if (IsLock == false)
        {
            return;
        }
		if( Level < 1 )
		{
			set_level(1);
		}
		IsLock = false;
		m_calcInfo();


		if( m_powerAgent != null )
		{
			m_powerAgent.SetValue(power_base);
			m_powerAgent.Do ();
		}
		if( m_effectAgent != null )
		{
			m_effectAgent.SetValue(value_base);
			m_effectAgent.Do();
		}

		InitAttr();
	}

	protected override BattleImmortal onBattleRole ()
	{
		InitAttr();

		BattleImmortal role = new BattleImmortal(this, Level, m_attrset);

		return role;
	}

	/// <summary>
	/// Returns 0 after paying the call cost, or 1 when Tiger is too low, leaving it unchanged.
	/// </summary>
	public int OnBattelStart()
	{
		if( Tiger >= BattleActionCallImmortal.GetCallTigerCost() )
		{
			Tiger -= BattleActionCallImmortal.GetCallTigerCost();
			m_config.Set<int>("tiger", Tiger);
			return 0;
		}
		
		return 1;
	}

	public void RefreshAttrSet()
	{
		InitAttr();
		
		if( m_attrset == null )
		{
			return ;
		}
		
		m_attrset.CalcAttrByLevel(PlayerBodyCore.Instance.Level, Player.Current.Level + Level);
	}

	public void RecoverTiger( int t, bool isOntime = true )
	{
		int tiger = Tiger + t;

		// Passing isOntime false lets recovery go above MaxTiger.
		if( isOntime && tiger > MaxTiger )
		{
			tiger = MaxTiger;
		}
		
		Tiger = tiger;

		m_config.Set<int>("tiger", Tiger);
	}

	void m_calcGrowPower()
	{
		// For example, three random grows at 0.2 each give 0.6.
		GrowPowerIncTotal = (XNumber)m_growRandCount * GrowPowerIncValue;
	}

	/// <summary>
	/// Only the derived values are recomputed here; neither agent is given a new value.
	/// </summary>
	public void GrowRandom()
	{
		m_growRandCount++;
		m_config.Set<int>("grow_c", m_growRandCount);

		m_calcGrowPower();
		m_calcPower();
	}

	/// <summary>
	/// Deltas are added to each factor, and no factor goes below zero. When one is clamped, the
	/// delta is rewritten to the amount actually removed. For example, factor 0.5 with delta -0.8
	/// ends at 0, and the delta becomes -0.5. The stored gs_/gb_ bonuses then use the adjusted
	/// deltas.
	/// </summary>
	public void GrowUp(BaseAttributeGrow grow)
	{
		BaseAttributeGrow ag = BattleAttr.GrowFactor;
		
		float[] my_factors = ag.Values;
		float[] add_values = grow.Values;
		for( int i = 0; i < my_factors.Length; ++i )
		{
			float f = my_factors[i] + add_values[i];
			if( f < 0 )
			{
				f = 0;
				add_values[i] = my_factors[i] * (-1);
			}
			
			my_factors[i] = f;
		}
		
		ag.Values = my_factors;
		grow.Values = add_values;


		float sH = m_config.Get<float>("gs_h") + grow.SoulHP;
		float sA = m_config.Get<float>("gs_a") + grow.SoulAT;
		float sD = m_config.Get<float>("gs_d") + grow.SoulDF;
		
		float bH = m_config.Get<float>("gb_h") + grow.BodyHP;
		float bA = m_config.Get<float>("gb_a") + grow.BodyAT;
		float bD = m_config.Get<float>("gb_d") + grow.BodyDF;

		
		m_config.Set<float>("gs_h", sH);
		m_config.Set<float>("gs_a", sA);
		m_config.Set<float>("gs_d", sD);
		
		m_config.Set<float>("gb_h", bH);
		m_config.Set<float>("gb_a", bA);
		m_config.Set<float>("gb_d", bD);
		
		// 培養次數
		GrowUpCount++;
		m_config.Set<int>("grow_ok_c", GrowUpCount);
		
		m_growf = ag;
		// The set receives the updated factors before RefreshAttrSet recalculates attributes from
		// them.
		m_attrset.SetGrow(ag);
		
		RefreshAttrSet();
		
		m_calcGrowUpCost();
	}

	/// <summary>
	/// For example, star 2, step 1.5 and compose 10 give (3 + 1) * 10 = 40.
	/// </summary>
	void m_calcStarUpCost()
	{
		StarUpCostNum = (int)((Star*m_starCostStep+1)*ComposeGoodsCount);
	}

	/// <summary>
	/// Adds StarFactor to each live factor, matching the Star*StarFactor term InitAttr applies. It
	/// uses BattleAttr and m_attrset, which InitAttr creates. Power is recomputed, but no agent
	/// receives a delta here.
	/// </summary>
	public void StarUp()
	{

		BaseAttributeGrow af = BattleAttr.GrowFactor;
		
		float[] vs = af.Values;
		for( int i = 0; i < vs.Length; ++i )
		{
			float f = vs[i] + StarFactor;
			vs[i] = f;
		}
		
		af.Values = vs;
		
		Star++;
		m_config.Set<int>("star", Star);
		
		m_growf = af;
		m_attrset.SetGrow(af);
		
		
		MaxGrowValue = MaxGrowValue + StarGrowFactor;
		
		RefreshAttrSet();
		
		m_calcStarUpCost();

		m_calcPower();
	}
}
