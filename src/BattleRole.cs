/// <summary>
/// Holds one fighter's battle attributes and state and follows BattleCore's round cycle. The
/// constructor copies the given attribute set and refills HP and MP, and Init then binds the role
/// once to a battle, id and side. CheckBattleStart marks a Role as fighting until BattleEnd returns
/// it to Idle. Each turn, TurnAction either chooses the default attack through
/// BattleCore.SelectAction or defers to OnTurnAction. Virtual hooks let subclasses react around
/// each action, take damage and supply rewards.
/// </summary>
public class BattleRole
{
	private int m_id;
	public int BID{
		get{
			return m_id;
		}
	}


	public BattleRoleManager.Position position;
	public BattleCore Battle
	{
		get;
		private set;
	}

	public long BodyLevel
	{
		get;
		protected set;
	}

    public BattleAttributeSet FightAttr
    {
        get;
        protected set;
    }
	
	public BattleSide side
	{
		get;
		protected set;
	}
	
	public XNumber dao{
		get;
		protected set;
	}
	
	/// <summary>
	/// All attribute reads return 0 when FightAttr is null, so a role built without attributes
	/// counts as dead.
	/// </summary>
	public XNumber  HP{
		get{
			return (FightAttr != null ? FightAttr.Get("hp") : 0);
		}
	}
	public XNumber MaxHP{
		get{
			return (FightAttr != null ? FightAttr.Get("hp_max") : 0);
		}
	}
	public XNumber BodyMaxHP{
		get{
			return (FightAttr != null ? FightAttr.Get("hp_body") : 0);
		}
	}
	public XNumber SoulMaxHP{
		get{
			return (FightAttr != null ? FightAttr.Get("hp_soul") : 0);
		}
	}
	public XNumber MP
	{
		get{
			return (FightAttr != null ? FightAttr.Get("mp") : 0);
		}
	}
	public XNumber MaxMP
	{
		get{
			return (FightAttr != null ? FightAttr.Get("mp_max") : 0);
		}
	}
	public XNumber BodyDamage
	{
		get{
			return (FightAttr != null ? FightAttr.Get("body_damage") : 0);
		}
		set{
			if(FightAttr != null)
			{
				FightAttr.Set("body_damage", value);
			}
		}
	}
	public XNumber SoulDamage
	{
		get{
			return (FightAttr != null ? FightAttr.Get("soul_damage") : 0);
		}
		set{
			if(FightAttr != null)
			{
				FightAttr.Set("soul_damage", value);
			}
		}
	}
	public XNumber Power
	{
		get{
			return (FightAttr != null ? FightAttr.GetPower() : 0);
		}
	}
	public XNumber ActionSpeed
	{
		get{
			return (FightAttr != null ? FightAttr.Get("act_speed") : 0);
		}
	}

	private bool _bIgnoreBodyDamage;
	public bool IgnoreBodyDamage
	{
		get{
			if(_bIgnoreBodyDamage)
			{
				// True only while the flag is set and accumulated body damage is below the body
				// maximum, e.g. 40 of 100 still ignores and 100 does not.
				return BodyDamage < BodyMaxHP;
			}
			return false;
		}
		protected set{
			_bIgnoreBodyDamage = value;
		}
	}
	private bool _bIgnoreSoulDamage;
	public bool IgnoreSoulDamage
	{
		get{
			if(_bIgnoreSoulDamage)
			{
				return SoulDamage < SoulMaxHP;
			}
			return false;
		}
		protected set{
			_bIgnoreSoulDamage = value;
		}
	}
	
	public void BattleEnd()
	{
		if(Battle == null)
		{
			return;
		}
        if(RoleInfo is Role)
        {
            (RoleInfo as Role).RoleState = RoleState.Idle;           
        }
        OnBattleEnd();
		// Clearing Battle makes a second BattleEnd call return early and stops later
		// SelectDefAction calls.
		Battle = null;
	}
    protected void OnBattleEnd()
    {

    }
	public	IRole RoleInfo
	{
		get;
		private set;
	}
	public bool IsDead
	{
		get{
			return HP<=0;
		}
	}
	public virtual	void OnPreUnderAction(BattleAction action)//造成事件的对象
	{
		
	}
	
	//该角色指令事件受到环境影响,当角色属性在此战斗中的某一事件中进行改变后
	public virtual void OnAfterUnderAction(BattleAction action)//造成事件的对象
	{
		
	}
	
	//该角色指令事件受到环境影响
	public virtual void OnPreDoAction(BattleAction action)//产生事件的源
	{
		
	}
	
	//该角色指令事件造成的环境影响
	public virtual void OnAfterDoAction(BattleAction action)//产生事件的源
	{
		
	}
	
	//玩家在相应回合没有做任何操作以系统方式进行操作
	//玩家同时也可以设置每个角色的战斗特性
	//该特性表示在玩家操作下的处理方式
	//也可以由NPC控制
	public virtual BattleAction GetDefualtAction()
	{
		return new BattleActionAttack (Battle , this , BattleActionType.Attack ,null);
	}
	
	/// <summary>
	/// Returns the damage actually taken, capped at current HP: with 30 HP a 50 hit sets HP to 0
	/// and returns 30.
	/// </summary>
	public virtual XNumber  OnDamage(XNumber dmg , BattleActionType source)
	{
		XNumber hp = HP;
		if(hp >= dmg)
		{
			 FightAttr.Hp = hp - dmg;
			return dmg;
		}
		
		FightAttr.Hp = 0;
		return hp;
	}
    public virtual void SelectDefAction()
    {
        if(Battle != null)
        {
            // Target -1 leaves the main target to the attack action itself.
            Battle.SelectAction (m_id , BattleActionType.Attack , -1);//标准普通攻击
        }
    }
    protected virtual void OnTurnAction()
    {
    }


    public const int BattleStartCheckSuccess = 0;
    public const int BattleStartCheckRoleInFighting = -1;//当前运行的角色拥有者已处于其他战斗中
    public const int BattleStartCheckRoleValueInvalidate = 1;//没有找到相应角色拥有者

    //是否可以进行战斗
    public virtual int CheckBattleStart()
    {
        if(RoleInfo is Role)
        {
            // A Role already in the Fight state fails, so checking the same Role twice fails the
            // second time.
            if((RoleInfo as Role).RoleState == RoleState.Fight)
            {
                return BattleStartCheckRoleInFighting;
            }
        }
        int result =  OnBattleStart ();
        if(result == BattleStartCheckSuccess)
        {
            if(RoleInfo is Role)
            {
                (RoleInfo as Role).RoleState = RoleState.Fight;
            }
        }
        return result;
    }
    protected virtual int OnBattleStart ()
    {
        return BattleStartCheckSuccess;
    }
	
	public  BattleRole(IRole roleInfo , long bodyLevel , BattleAttributeSet attr)
	{		
        m_id = 0;
		if(attr != null)
		{
			this.FightAttr = attr.Clone;
            if(FightAttr != null)
            {
                // HP and MP start at their maxima and both damage totals at zero.
                FightAttr.Hp = FightAttr.HpMax;
                FightAttr.Mp = FightAttr.MpMax;
                BodyDamage = 0;
                SoulDamage = 0;
            }
		}
        RoleInfo = roleInfo;
        BodyLevel = bodyLevel;
        // Levels below 1 are raised to 1, e.g. 0 becomes 1.
        if(BodyLevel < 1)
        {
            BodyLevel = 1;
        }
	}
	public bool Init(BattleCore battlt , int bid ,BattleSide side)
	{
        if(RoleInfo == null)
        {
            return false;
        }
        // Binds only once: a role already holding an id, lacking RoleInfo or given an id of zero
        // or less is refused.
        if(m_id > 0)
        {
            return false;
        }
        if(bid <= 0)
        {
            return false;
        }
        m_id = bid;
		this.side = side;
		Battle = battlt;
		return OnInit ();
	}

    protected virtual bool OnInit ()
    {
        return true;
    }

	#region 战斗成员采取的动作由系统自身操作
	//战斗系统 成每回合轮流通知每名战斗成员其所对应的控制方进行操作
    public void TurnAction()
    {
        if (ActionByGame)
        {
            SelectDefAction();
        }
        else
        {
            // The base OnTurnAction does nothing, so such a role waits for SelectAction or the
            // round timeout.
            OnTurnAction();
        }
    }
#endregion

    //战斗成员死亡后提供的奖励
    public virtual RewardConfigItem[] GetRewards()
    {
        return null;
    }
    
    //战斗角色是否系统自动控制
    public bool ActionByGame;
}
