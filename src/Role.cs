/*
 * Base for all characters. It reads mode, race, speed, birthday and lifespan from the RoleConfig,
 * holds the role state and body states, and advances life and hunger on each clock tick. OnClock
 * first runs m_checkLife, which compares Age (clock now minus BirthDay) with Life. It either kills
 * the role of old age or fires GrowUp and OnBirthDay when the year count rises. OnClock then
 * passes the days since the last tick to EatFood. Every death goes through m_dead, which stores
 * the cause before asking the subclass's onDead for the resulting state.
 */
using System;
using System.Collections.Generic;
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
public abstract class Role : Entity, IEntity, IRole, IBattleEntity, IBattleRole
{
    public Role(long sceneid, RoleConfig cfg)
        : base(sceneid, cfg)
    {
		int mid = Config.Get<int>("mode");
		Mode = Configs<RoleModeConfigs, RoleModeConfig>.Instance.GetMode(mid);

        RaceType = this.Config.Race;
        if (RaceType == default(RaceType))
        {
            // Race value 0 means unset and is replaced by a random race.
            RaceType = RandomRace();
        }
        Ken = 1;
    }

	public static RaceType RandomRace()
	{
		// Range's upper bound is exclusive for ints, so the result is 1 to 5.
		return (RaceType)(UnityEngine.Random.Range(1, 6));
	}

	/// <summary>
	/// 种族
	/// </summary>
	public RaceType RaceType { get; protected set; }

	/// <summary>
	/// 外形
	/// </summary>
	public RoleModeView Mode { get; protected set; }

	public ConstructionEntity OwnBuilding;

	/// <summary>
	/// /包含目标函数重载
	/// </summary>
	/// <returns></returns>
	public virtual BattleRole GetBattleRole()
	{
		return null;
	}


	private RoleState m_roleState;


	public long BodyLevel
	{
		get
		{
			return Level;
		}
	}
    protected RoleConfig Config
    {
        get
        {
            return m_config as RoleConfig;
        }
    }

	/// <summary>
	/// 真正的死因。角色可能brokenleg,但没有死。保留的为格局，而非死亡表现
	/// </summary>
	public DeathBy DeathBy
	{
		get
		{
			return m_deathBy;
		}
	}


	/// <summary>
	/// Stays DeathBy.Max until m_dead first runs.
	/// </summary>
	private DeathBy m_deathBy = DeathBy.Max;

	/// <summary>
	/// 来自配置read only
	/// </summary>
	protected GoodsQuality m_quality = GoodsQuality.White;
	/// <summary>
	/// 身体状态集合
	/// </summary>
	protected List<RoleBodyState> m_bodyStates = new List<RoleBodyState>();

	protected override bool OnCreate()
	{
		base.OnCreate();

		m_roleState = RoleState.Idle;

		// Each role gets its own clone of the talk command with itself as parameter;
		// GetFunctionalList returns it even when null.
		_talkWithMe = Commands.Clone(Singleton<GameCommands>.Instance._TalkWithRole);
		if (_talkWithMe != null)
		{
			_talkWithMe.SetParam(new object[] { this });
		}

        return true;
	}

	/// <summary>
	/// 速度基础属性，配置化
	/// </summary>
	public float Speed
	{
		get
		{
			// Defaults to 40 when the config has no "speed"; the setter writes into the config
			// m_config refers to.
			return (float)Config.Get<float>("speed", 40);
		}

		protected set
		{
			this.Config.Set<float>("speed", value);
		}
	}

	/// <summary>
	/// 角色状态变化事件
	/// </summary>
	public RoleState RoleState
	{
		get
		{
			return m_roleState;
		}

		set
		{
			// OnState fires only on a real change, so setting the same state twice raises nothing.
			if (m_roleState != value)
			{
				m_roleState = value;
				if (OnState != null)
				{
					OnState();
				}
			}
		}
	}

	/// <summary>
	/// 健康状态
	/// </summary>
	public bool IsHealthy
	{
		get
		{
			// No body states means healthy; a role that died for good holds exactly one Death
			// state.
			return m_bodyStates == null || m_bodyStates.Count == 0;
		}
	}

	public RoleBodyState[] BodyStates
	{
		get
		{
			return m_bodyStates.ToArray();
		}
	}

	/// <summary>
	/// 打招呼,说对话
	/// </summary>
	protected virtual void chat()
	{
		Debug.Log("hello!i am " + Name);
	}

	CommandCell _talkWithMe;
	public override CommandCell[] GetFunctionalList()
	{
		return new CommandCell[]{ _talkWithMe };
	}


	// 死亡（在子类对不同死因描述，这里不能定义,先dead，后onDead是为考虑死亡类型）
	private void m_dead(DeathBy by)
	{
		// The cause is stored first, so onDead overrides can branch on DeathBy.
		m_deathBy = by;
		RoleState = onDead();
		// Body states are replaced only when onDead returns Death; an override returning Idle
		// keeps them.
		if (RoleState == RoleState.Death)
		{
			m_bodyStates.Clear();
			m_bodyStates.Add(RoleBodyState.Death);
		}
	}

	public void Hello()
	{
		chat();
		MessageCenter.Instance.SendMessage(this, "Role_TalkWith");
	}

	/// <summary>
	/// 开始移动。Entity不支持此接口，如果需要执行移动，请先Enter一个目标场景，由场景再找到某个角色执行Move
	/// </summary>
	public void Move(Vector3 pos)
	{
		position = pos;
		OnMove();
	}

	public int Eat(int days)
	{
		return EatFood(days);
	}

	protected virtual RoleState onDead()
	{
		Debug.Log("role Dead ");
		return RoleState.Death;
	}



	/// <summary>
	/// 加载配置信息

	/// </summary>
	public GoodsQuality Quality
	{
		get
		{
			return m_quality;
		}
	}


	protected virtual float FoodCostScale()
	{
		return 1.0f;
	}

	protected virtual int EatFood(int days)
	{
		Debug.Log("role EatFood ");
		return 0;
	}


	protected virtual void OnMove()
	{
		Debug.Log("role EatFood ");
	}
	public virtual WorldTime Life
	{
		get
		{
			long lf = this.Config.Get<long>("pre_life");
			return new WorldTime(lf);
		}
	}

	public WorldTime Age
	{
		get
		{
			// A BirthDay later than the clock gives a negative age.
			return WorldClock.Instance.Now - BirthDay;
		}
	}

	public virtual WorldTime BirthDay
	{
		get
		{
			return new WorldTime(this.Config.Get<long>("birthday"));
		}
	}

	public System.Action OnBirthDay;


	long m_curAge = 0;

	protected virtual void GrowUp()
	{
		Debug.Log("role GrowUp ");
	}

	protected void m_checkLife()
	{
		// Old-age death is checked first; m_curAge starts at 0, so the first call only records the
		// current age in years without firing GrowUp.
		if (Age >= Life)
		{
			m_dead(DeathBy.Old);
		}
		else if (m_curAge == 0)
		{
			m_curAge = Age.YearCount;
		}
		else if (Age.YearCount > m_curAge)
		{
			// A jump of several years fires GrowUp and OnBirthDay once.
			m_curAge = Age.YearCount;
			GrowUp();
			if (OnBirthDay != null)
			{
				OnBirthDay();
			}
		}
	}

	WorldTime m_lastClock = 0;
	/// <summary>
	/// Counts ticks with a food shortfall, not days: the tenth such tick triggers hunger death and
	/// resets it to 10.
	/// </summary>
	int m_hungryLeft = 10;	// 只有10天的食物

	protected override void OnClock(WorldTime wt)
	{
		// Dead roles ignore ticks.
		if (RoleState == RoleState.Death)
		{
			return;
		}

		WorldTime wtNow = WorldClock.Instance.Now;
		m_checkLife();
		// Checked again because m_checkLife may just have killed the role.
		if (RoleState == RoleState.Death)
		{
			return;
		}
		int eatDays = 0;
		if (m_lastClock == 0)
		{
			// On the first tick the day count of wt itself is eaten, and later ticks use the day
			// difference from m_lastClock.
			eatDays = (int)wt.DayCount;
			m_lastClock = wtNow;
		}
		else
		{
			eatDays = (int)(wtNow.DayCount - m_lastClock.DayCount);
		}

		if (eatDays > 0)
		{
			// Any negative result counts one short tick, however large the shortfall.
			if (Eat(eatDays) < 0)
			{
				m_hungryLeft--;
			}
			if (m_hungryLeft <= 0)
			{
				m_hungryLeft = 10;
				m_dead(DeathBy.Hunger);
			}
			// Updated only when whole days passed, so partial days carry over to the next tick.
			m_lastClock = wtNow;
		}
	}

	/// <summary>
	/// Ken为表现KenCell属性的间隔单位。0，不显示；1，1个Cell的范围。。。。至今，刚解锁时为1，以后会不断增大，最多限制为：桌面最上面顶dialog面板
	/// </summary>
	public int Ken
	{
		// The constructor sets it to 1.
		get;
		protected set;
	}
}
