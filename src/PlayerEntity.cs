/*
 * Plays the player's character as a Role. Its battle role and warehouse come from Player.Current,
 * while the Player given to the constructor only supplies lifespan bonuses. Eating takes food from
 * the warehouse at the current XueYu world's rate. A shortfall is reported as a negative number,
 * which Role's clock handling counts toward hunger death. onDead turns a hunger death into a
 * forced trip to the main scene, and only old age yields RoleState.Death.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 
/// 
/// 去掉了Entity层，这样GameObject层就为空，创建游戏对象的代码层次少一层，便于单步调试。
/// Entity和GameObject合并为Entity，保留3个对象
/// Entity
/// Role
/// NPC和Monster
/// 
/// 属性：
/// 菩提（Bodhi)
/// 力量
/// 智慧
/// 体质
/// 速度
/// 
/// 资源：
/// 银子
/// 灵石
/// 熵
/// 经验值（菩提膜拜）
/// 
/// 基础框架:
/// 地图：划分格子
/// 战斗：格子参战（一齐进行出招判定）
/// 出招：单功技能
/// 出招：组合技能
/// 伤害判定
/// 属性规则
/// 
/// 成功欲望：
/// 
/// 生存规则:
/// 洞府：
/// 地图：
/// 生存：
///     生命值
///     送回洞府
/// </summary>
public class PlayerEntity : Role
{
	Player m_player;
	public PlayerEntity(Player p, RoleConfig cfg)
		: base(0, cfg)
	{
		m_player = p;
		// Runs the life check at once, so m_curAge is recorded or old-age death applied at
		// creation.
		m_checkLife();
	}
	public override EntityType Type
	{
		get { return EntityType.Player; }
	}
	/// <summary>
	/// 包含目标函数重载
	/// </summary>
	/// <returns></returns>
	public override BattleRole GetBattleRole()
	{
		return Player.Current.GetBattleRole();
	}
	public override Warehouse Warehouse
	{
		get
		{
			return Player.Current.Warehouse;
		}
	}



	protected override int EatFood(int days)
	{
		XueYuScene scene = SceneMgr.Instance.GetScene<XueYuScene>();
		if (scene == null)
		{
			// Without a XueYu scene or world nothing is eaten, and 0 counts as not hungry.
			return 0;
		}
		XueYuWorldView xueyu = scene.CurWorld;
		if (xueyu == null)
		{
			return 0;
		}

		int cost = xueyu.World.FoodCost * days;
		long left = (long)Warehouse.Count(GoodsManager.Instance.FoodID);
		// Example: FoodCost 3 and 2 days give cost 6. With 10 food, 6 are removed and 6 returned.
		// With 4 food, all 4 are removed and -2 returned. Exactly 6 food is all used and returns
		// 0.
		if (left > cost)
		{
			Warehouse.Del(GoodsManager.Instance.FoodID, cost);

			return cost;
		}
		else
		{
			Warehouse.Del(GoodsManager.Instance.FoodID, left);
			return (int)(left - cost);
		}
	}

	protected override RoleState onDead()
	{
		if (this.DeathBy == DeathBy.Hunger)
		{
			long foodLeft = (long)Warehouse.Count(GoodsManager.Instance.FoodID);
			if (foodLeft > 0)
			{
				// Food still in stock means the hunger death is ignored and the player stays idle.
				return RoleState.Idle;
			}
			// 否则传送走
			UIMessageBox.Message("无法抵御雪狱的寒冷，强制传送回洞府。\n需要跟多的烈阳丹", "返回洞府", delegate() {
				Commands.Do(Singleton<GameCommands>.Instance._GotoMainScene);
			});
			// Even after the forced return the state is Idle; the move happens only when the
			// message box callback runs.
			return RoleState.Idle;
		}
		else if (this.DeathBy == DeathBy.Old)
		{
			return RoleState.Death;
		}

		return RoleState.Idle;
	}

	// 菩提命寿
	public override WorldTime Life
	{
		get
		{
			// 至少60年寿命
			WorldTime rlt = base.Life;
			if (rlt.YearCount < 60)
			{
				// Lifespan is never below 60 years before bonuses are added.
				rlt = (long)60 * WorldClock.OneYear;
			}
			long alive = PlayerBodyCore.CalcAliveValue(Level, PlayerBodyCore.Instance.Level);
			long lifeAdd = 0;
			long maxLifeAdd = 0;
			if (m_player != null)
			{
				lifeAdd = (long)m_player.AttributeSet.Get("life_add") * WorldClock.OneHour;
				maxLifeAdd = (long)m_player.AttributeSet.Get("max_life_add") * WorldClock.OneHour;
			}
			// life_add and max_life_add are counted in hours and added to the raw time value.
			return new WorldTime((long)rlt + alive + lifeAdd + maxLifeAdd);
		}
	}


	public void CheckLife()
	{
		m_checkLife();
		// Revives the role to Idle when bonuses have pushed Life past Age.
		if (Age < Life)
		{
			// 自然寿命增加了
			RoleState = RoleState.Idle;
		}
	}
}
