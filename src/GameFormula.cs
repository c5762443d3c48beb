/*
 * Static balance formulas returning XNumber values. Init loads every tuning parameter from
 * Player.Current.GameConst into static fields, so it must run once that config exists. Formulas
 * called earlier see zeros, except the recovery hours, which start at 12. The formulas cover tower
 * experience and coin drops, skill costs and values, meridian costs, gains and recovery, thunder
 * damage and defence, and body experience. The choke parameters are parsed lazily on first use
 * instead of in Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameFormula
{
	#region 参数

	// 经脉参数
	private static float Meridian_value_pow_base;           // 加成百分比 公式中的指数基数
	private static float Meridian_evolve_inefficiency_factor;   // 经脉进化后的低效系数
	private static float Meridian_cost_pow_base;            // 消耗升级石 公式中的指数基数
	private static float Meridian_evolveCostMultiplier;     // 经脉进化后，每次进化消耗倍数
	/// <summary>
	/// Starts at 12, so Meridian_CostRecover has a multiplier even before Init runs.
	/// </summary>
	private static int meridian_recover_cost_hour = 12;     // 经脉恢复消耗钻石数量（每多少小时）

	// 主角技能参数
	private static float player_skill_cost_base;            // 主角技能升级石消耗公式中的指数基数
	private static float player_skill_main_base;            // 主角技能指数基数

	// 主角升级参数
	private static int level_max_process;

	// 仙域通天塔增益
	private static float level_exp_2_dao_base;
	private static float level_exp_2_dao_grow;
	private static float level_exp_2_dao_grow_max_level;

	// 仙域每层掉落的道巅币
	private static float level_dao_base;

	// 封印层数之后需要的经验
	private static float level_exp_level_off;
	private static float level_exp_base1;
	private static float level_exp_base2_off;

	// 仙域经验倍率参数
	private static float level_exp_multiplier;

	// 仙域遏制参数
	private static float[] m_choke_params;

	#endregion

	public static void Init()
	{
		GameConstConfig constCfg = Player.Current.GameConst;

		// 经脉参数
		Meridian_value_pow_base = constCfg.Get<float>("meridian_value_base");
		Meridian_evolve_inefficiency_factor = constCfg.Get<float>("meridian_evolve_inefficiency_factor");
		Meridian_cost_pow_base = constCfg.Get<float>("meridian_cost_base");
		Meridian_evolveCostMultiplier = constCfg.Get<float>("meridian_evolve_cost_multiplier");
		meridian_recover_cost_hour = constCfg.Get<int>("meridian_recover_cost_hour", 12);

		// 技能参数
		player_skill_cost_base = constCfg.Get<float>("player_skill_cost_base");
		player_skill_main_base = constCfg.Get<float>("player_skill_main_base");

		// 仙域参数
		level_max_process = constCfg.Get<int>("level_max_process");
		level_exp_2_dao_base = constCfg.Get<float>("level_exp_2_dao_base", 0.02f);
		level_exp_2_dao_grow = constCfg.Get<float>("level_exp_2_dao_grow", 0.00045f);
		level_exp_2_dao_grow_max_level = constCfg.Get<float>("level_exp_2_dao_grow_max_level", 120);
		level_dao_base = constCfg.Get<float>("level_dao_base", 5);
		level_exp_level_off = constCfg.Get<float>("level_exp_level_off", 200);
		level_exp_base1 = constCfg.Get<float>("level_exp_base1", 2);
		level_exp_base2_off = constCfg.Get<float>("level_exp_base2", 2);
		level_exp_multiplier = constCfg.Get<float>("level_exp_multiplier", 20);
	}


	// 仙域经验
	public static XNumber Level_BaseExp(Int64 level)
	{
		// Levels up to level_exp_level_off grow by level_exp_base1, and the rest grow by
		// level_exp_base2_off. With 20, 2, 200 and 2, level 3 gives dao 3 and over 0, so 20*2^3 =
		// 160.
		int dao = (int)Math.Min((float)level, level_exp_level_off);
		int over = (int)Math.Max(0, level - level_exp_level_off);
		XNumber exp = level_exp_multiplier * XNumber.Pow(level_exp_base1, dao) * XNumber.Pow(level_exp_base2_off, over);
		if (exp < 1)
		{
			exp = 1;
		}
		return exp;
	}

	// 仙域每层掉落道巅币
	public static XNumber Level_BaseDaoByExp(Int64 level, XNumber exp)
	{
		// Rate is base + grow*min(level, growMaxLevel), plus a flat bonus, then floored with a
		// floor of 1. For example, 0.02 + 0.00045*100 = 0.065, and 160*0.065 + 5 = 15.4, which
		// gives 15.
		XNumber dao = exp * (XNumber)(level_exp_2_dao_base + level_exp_2_dao_grow * Math.Min((float)level, level_exp_2_dao_grow_max_level)) + (XNumber)level_dao_base;
		if (dao < 1)
		{
			dao = 1;
		}
		return XNumber.Floor(dao);
	}

	// 仙域通天塔增益提供的道巅
	public static XNumber Level_BaseDao(Int64 level)
	{
		var exp = Level_BaseExp(level);
		return Level_BaseDaoByExp(level, exp);
	}

	/// <summary>
	/// The level is ignored, and the configured constant is returned for every level.
	/// </summary>
	public static Int32 Level_MaxProcess(Int64 level)
	{
		return level_max_process;
	}

	// 仙域遏制参数
	public static float Level_CopeParam(Int64 level)
	{
		// Parsed once from a semicolon-separated list, in order. If the config text is empty, the
		// field stays null and is read again on the next call, which then returns 1.
		if (m_choke_params == null)
		{
			GameConstConfig constCfg = Player.Current.GameConst;
			string text = constCfg.Get<string>("level_choke_params");
			if (!string.IsNullOrEmpty(text))
			{
				string[] textArr = text.Split(';');
				List<float> list = new List<float>();
				for (int i = 0; i < textArr.Length; i++)
				{
					float v = 100;
					float.TryParse(textArr[i], out v);
					list.Add(v);
				}
				m_choke_params = list.ToArray();
			}
		}

		if (m_choke_params == null || m_choke_params.Length == 0)
		{
			return 1;
		}
		else
		{
			int length = m_choke_params.Length;
			// The values cycle by level. With 3 entries, level 1 uses index 0 and level 5 uses
			// (5-1)%3 = 1.
			int index = (int)(level - 1) % length;
			return m_choke_params[index];
		}
	}


	#region 主角技能（主角技能等级，升级，阎罗）
	public static XNumber Skill_MainSkillCost(Int64 level, Int64 levelUp, XNumber baseFactor, XNumber growFactor)
	{
		// The per-level multiplier is min(baseFactor, level+3), scaled by
		// cost_base^((level-1)*grow). When level+3 already reaches baseFactor, a levelUp
		// multiplies by the geometric sum (b^(levelUp*grow)-1)/(b-1), which is 1 for levelUp 1 and
		// grow 1. Otherwise levels up to pass = baseFactor-3 are added one by one with their own
		// i+3 multiplier. Levels past pass are then added as a geometric tail that continues from
		// the last level's cost times b^grow.
		XNumber cost = (XNumber)Math.Min((float)baseFactor, (float)(level + 3)) * XNumber.Pow(player_skill_cost_base, (double)((level - 1) * (float)growFactor));
		if (levelUp > 0)
		{
			if ((XNumber)(level + 3) >= baseFactor)
			{
				XNumber factorSum = (XNumber.Pow(player_skill_cost_base, (long)(levelUp * growFactor)) - 1) / (player_skill_cost_base - 1);
				cost *= factorSum;
			}
			else
			{
				Int32 pass = (Int32)baseFactor - 3;
				XNumber passCost = (XNumber)0;
				Int64 endLevel = level + levelUp;
				for (Int64 i = level + 1; i <= pass && i < endLevel; i++)
				{
					passCost = (i + 3) * XNumber.Pow(player_skill_cost_base, (long)((i - 1) * growFactor));
					cost += passCost;
				}
				if (endLevel > pass)
				{
					Int64 over = (long)((endLevel - pass - 1) * growFactor);
					passCost = passCost * XNumber.Pow(player_skill_cost_base, (double)(float)growFactor) * (XNumber.Pow(player_skill_cost_base, over) - 1) / (player_skill_cost_base - 1);
					cost += passCost;
				}
			}
		}
		if (cost < 1)
		{
			cost = 1;
		}
		return XNumber.Floor(cost);
	}

	// 增量
	public static XNumber Skill_Cost(Int64 level, Int64 levelUp, Int64 unlockLevel, XNumber baseFactor, XNumber growFactor)
	{
		// The exponent unlockLevel + (level-1)*grow is cut to an int. The levelUp factor sums a
		// geometric series; for example, b = 2, grow 1 and levelUp 3 give (8-1)/1 = 7 = 1+2+4.
		XNumber cost = XNumber.Pow(player_skill_cost_base, (int)(unlockLevel + (level - 1) * growFactor)) * baseFactor;
		if (levelUp > 0)
		{
			Int32 i = (Int32)(levelUp * growFactor);
			XNumber factorSum = (XNumber.Pow(player_skill_cost_base, i) - 1) / (player_skill_cost_base - 1);
			cost *= factorSum;
		}
		if (cost < 1)
		{
			cost = 1;
		}
		return XNumber.Floor(cost);
	}

	/// <summary>
	/// 通过公式1获得主角技能提升量
	/// </summary>
	public static XNumber Skill_MainSkillValue(Int64 level, XNumber baseFactor, XNumber growFactor)
	{
		// The exponent level*grow is truncated to an int, and the result is floored with a floor
		// of 1.
		Int32 pow = (int)(level * growFactor);
		XNumber value = level * XNumber.Pow(player_skill_main_base, pow) * baseFactor;
		if (value < 1)
		{
			value = 1;
		}
		return XNumber.Floor(value);
	}

	/// <summary>
	/// 通用类的技能计算公式
	/// </summary>
	public static XNumber Skill_Value(Int64 level, XNumber baseFactor, XNumber growFactor)
	{
		// Linear: level 1 returns baseFactor exactly. Unlike the other formulas, this one is not
		// clamped or floored.
		XNumber value = baseFactor + growFactor * (level - 1);
		return value;
	}


	#endregion


	#region 经脉（费用，增量，恢复费用）

	/// <summary>
	/// 经脉消耗
	/// </summary>
	public static XNumber Meridian_Cost(Int64 level, Int64 levelUp, XNumber x_baseCost, int evolve_count)
	{
		// The cost is base * b^(level-1), times multiplier^evolve_count when evolved. The levelUp
		// factor sums levelUp+1 terms; for example, b = 2 and levelUp 1 give (4-1)/1 = 3 = 1+2.
		// The result is neither floored nor clamped.
		XNumber cost = x_baseCost * (XNumber.Pow(Meridian_cost_pow_base, level - 1));
		if (evolve_count > 0)
		{
			cost *= (XNumber.Pow(Meridian_evolveCostMultiplier, evolve_count));
		}
		if (levelUp > 0)
		{
			XNumber factorSum = (XNumber.Pow(Meridian_cost_pow_base, levelUp + 1) - 1) / (Meridian_cost_pow_base - 1);
			cost *= factorSum;
		}
		return cost;
	}

	/// <summary>
	/// 经脉提升增益
	/// </summary>
	public static XNumber Meridian_Value(Int64 level, XNumber baseValue, int meridian_index, int evolve_count)
	{
		// 每进化增益 = 原增益 * 进化后低效系数
		XNumber factor = XNumber.Pow(Meridian_evolve_inefficiency_factor, evolve_count);
		// Each evolution scales the base by the inefficiency factor. The gain is then
		// base*(1+b+...+b^(level-1)), so b = 2 at level 3 gives base*7.
		baseValue *= factor;

		XNumber value = (baseValue * (XNumber.Pow(Meridian_value_pow_base, level) - 1)) / (Meridian_value_pow_base - 1);
		return value;
	}

	// 1剩1块钻
	public static Int32 Meridian_CostRecover(Int32 meridian_index, Int64 needTime)
	{
		int diamond = 0;

		// needTime is in milliseconds. Integer division truncates it to whole hours before
		// multiplying: 7,200,000 ms is 2 hours, times 12, which gives 24. Anything under an hour
		// gives 0 and is raised to 1.
		diamond = (int)(needTime / 3600 / 1000 * meridian_recover_cost_hour);

		if (diamond < 1)
		{
			diamond = 1;
		}
		return diamond;
	}
	#endregion


	#region 感悟

	public static XNumber Thunder_Damage(Int64 level)
	{
		// Integer division steps the factor every 100 levels above 150. Below 250 the factor is 0,
		// so the damage stays 10. At level 350 the factor is 2, so 10 + 350*8*5 = 14010.
		Int64 factorLevel = (level - 150) / 100;
		if (factorLevel < 0)
		{
			factorLevel = 0;
		}

		XNumber damage = 0;
		damage = (XNumber)10 + (XNumber)level * XNumber.Pow(factorLevel, 3) * (XNumber)5;
		return damage;
	}

	public static XNumber Body_Thunder_Def(Int64 level)
	{
		// Same shape, stepping every 10 levels above 15. At level 35 the factor is 2, so 5 +
		// 35*8*0.5 = 145.
		Int64 factorLevel = (level - 15) / 10;
		if (factorLevel < 0)
		{
			factorLevel = 0;
		}

		XNumber damage = 0;
		damage = (XNumber)5 + (XNumber)level * XNumber.Pow(factorLevel, 3) * (XNumber)0.5f;
		return damage;
	}

	#endregion

	public static XNumber Body_levelExp(Int64 lv)
	{
		XNumber exp = (XNumber)0;
		int basevalue = 50;
		// The power of two doubles every 10 levels and again every 100. At lv 9 the exponent is
		// 1+0, so twovalue is 2. v1 = 450 and v2 = 8^2*10 = 640, so exp = 1090*2 = 2180.
		double twovalue = System.Math.Pow(2.0, (int)((lv + 1) * 0.1) + (int)((lv + 1) * 0.01));
		XNumber v1 = (XNumber)(basevalue * lv);
		XNumber v2 = (XNumber.Pow((lv - 1), 2)) * (XNumber)10;
		exp = (v1 + v2) * (XNumber)twovalue;

		return exp;
	}
}
