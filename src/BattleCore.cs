/*
 * Runs one turn-based fight between side A and side B, from construction through settlement.
 * Construction builds a BattleRoleManager and sets Result to -2. Start checks each role, runs any
 * resulting Leave actions and enters the Start state. Each Round lists every living role and lets
 * it or its controller choose an action. All choices are executed by speed once the last one
 * arrives through SelectAction or the Update timeout fills in defaults. After every action the
 * alive counts are rechecked, and the battle ends when a side is wiped, 100 rounds pass or Stop is
 * called; Rewards is read afterwards.
 */
using System;
using System.Collections.Generic;
/*
 * 
 * 游戏战斗功能类
 * 
 * 
 * 每一个Battle的生命周期即三个阶段
 * Start --> Round --> End
 * 
 * 直到战斗成员中的一方余下死亡战斗结束
 */
 
//战斗引擎
//负责管理整个战斗流程以及战斗结果的统计和奖励
public class BattleCore
{
    //战斗类型
    public enum Type
    {
        Boss,
        Normal,
    }
    private Type m_type = Type.Normal;
    /*****
    *	作为每场战斗的独立编号
    ******/
    private static int s_finghtID = 0;
    /// <summary>
    /// Copied from a static counter that every battle post-increments, so the first battle gets 0
    /// and the next gets 1.
    /// </summary>
    public int FightID{
        get;
        private set;
    }
    private BattleState m_state = BattleState.Inited;//正常战斗过程
    public BattleState State
    {
        get{return m_state;}
    }
    public BattleRoleManager RoleManager
    {
        get;
        private set;
    }
    /// <summary>
    /// Choosing time per round, in the units of Update's deltaTime; RoundTime is reset to it at
    /// each round start.
    /// </summary>
    private  float  m_roundMaxTime = 30;//每回合最长允许操作的时间
    private BattleSide m_nextRoundSide;
    private List<long>  m_calledImmortalList = new List<long>();
    //本回合剩余的操作时间
    public float RoundTime
    {
        get;
        private set;
    }
    //表示本次战斗上轮成功进行的回合数
    public int RoundCout
    {
        // Incremented at each round start before any action runs, so it reads 1 during the first
        // round; reaching 100 ends the battle.
        get;
        private set;
    }
    //本轮进行操作的成员阵营
    public BattleSide CurRoundSide
    {
        // Alternates A, B, A each round, but only this value changes: every living role on both
        // sides is still listed to act.
        get;
        private set;
    }

    public bool IsCalledImmortal(long id)
    {
        return m_calledImmortalList.Contains(id);
    }
    public bool AddCalledImmortal(long id)
    {
        if(m_calledImmortalList.Contains(id))
        {
            return false;
        }
        m_calledImmortalList.Add(id);
        return true;
    }

    //表示战斗的结果
    //战斗结束进行各种结果计算并奖励
    public int Result
    {
        // -2 before Start, -1 while fighting, 1 when side B has no living role, and 2 when side A
        // has none, after 100 rounds or after Stop.
        get;
        private set;
    }

    /// <summary>
    /// 战斗是否结束
    /// </summary>
    public bool bEnd
    {
        get
        {
            return Result >= 0;
        }
    }
    //是否已开始等待操作
    public bool WaitingAction{
        get;
        private set;
    }
    //设置游戏暂停战斗
    public bool IsPause{
        get;
        private set;
    }
    public event Action<int> OnFightEnd;
    public event Action OnFightStart;
    public event Action OnRoundStart;
    public event Action OnRoundEnd;
    public event Action OnWaitingAction;
    public event Action<BattleRole> OnRoleDead;
    public event Action<BattleAction[]> OnRoleAction;
    public event Action OnPause;
    public event Action OnResume;


    /// <summary>
    /// A value type, so an entry copied out of m_actionList must be written back by index for a new
    /// action to stick, as SelectAction does.
    /// </summary>
    private struct RoleAction
    {
        public BattleRole role;
        public BattleAction action;
        public RoleAction(BattleRole r)
        {
            role = r;
            action = null;
        }
        public RoleAction(BattleRole r , BattleAction a)
        {
            role = r;
            action = a;
        }
    }
    //存放当前回合中要操作的动作一个战斗成员最多一个动作
    private List<RoleAction> m_actionList = new List<RoleAction>();

    public BattleCore(Type t)
    {
        m_init(t,null,null);
    }
    public BattleCore(Type t ,IBattleRole[] aside ,IBattleRole[] bside)
    {
        m_init(t,aside,bside);
    }
    private void m_init(Type t , IBattleRole[] aside , IBattleRole[] bside)
    {
        m_state = BattleState.Invalide;

        RoleManager = new BattleRoleManager(this , aside , bside);
        RoundTime = m_roundMaxTime;
        Result = -2;
        CurRoundSide = BattleSide.A;
        m_nextRoundSide = BattleSide.A;
        FightID = s_finghtID++;
        RoundCout = 0;
        m_state = BattleState.Inited;
    }

//	将战斗成员加入当前回合的行动列表
	public bool AddRoleToAction(BattleRole r)
	{
		if(r==null || r.IsDead)
		{
			return false;
		}

		for(int i=0; i<m_actionList.Count; i++)
		{
			if(m_actionList[i].role.BID==r.BID)
			{
				return false;
			}
		}
		// In the Start state a role is added only when its start check fails, as a Leave action
		// carrying the check code; a passing check returns false, though CheckBattleStart has
		// already marked a Role as fighting.
		if(State == BattleState.Start)
		{
			int check = r.CheckBattleStart ();
			if(check!=BattleRole.BattleStartCheckSuccess)
			{
				RoleAction act = new RoleAction ();
				act.role = r;
				act.action = BattleActionFactory.Create (this , r ,BattleActionType.Leave , (int)check);
				m_actionList.Add (act);
				return true;
			}
			return false;
		}
		// In other states the role is queued with its default action, and refused if that is null.
		RoleAction ac = new RoleAction ();
		ac.role = r;
		ac.action = r.GetDefualtAction ();
		if(ac.action!=null)
		{
			m_actionList.Add (ac);
			return true;

		}
		return false;
	}

    #region 对外接口

    //启动战斗
    private void m_start()
    {
        Result = -1;
        m_state = BattleState.Start;
		List<BattleRole> roles = new List<BattleRole> ();
		roles.AddRange(RoleManager.SideRoles (BattleSide.A));
		roles.AddRange (RoleManager.SideRoles (BattleSide.B));
		for(int i=0; i<roles.Count; i++)
		{
			BattleRole r = roles[i];
			if(r==null)
			{
				continue;
			}
			// Failures become Leave actions that m_doAction runs at once, and its alive check
			// after each one can end the battle before any round.
			int check = r.CheckBattleStart ();
			if(check!=BattleRole.BattleStartCheckSuccess)
			{
				RoleAction  act = new RoleAction ();
				act.role = r;
				act.action = BattleActionFactory.Create (this , r , BattleActionType.Leave , (int)check);
				m_actionList.Add (act);
			}
		}

        // Runs even when nothing failed; unless a side is already wiped, m_doActionEnd leaves the
        // state at Start, which Round accepts.
        m_doAction();

        OnFightStart();
    }

    //战斗过程结束进入结算流程
    private void m_end()
    {
        m_state = BattleState.End;
		List<BattleRole> roles = new List<BattleRole> ();
		roles.AddRange(RoleManager.SideRoles (BattleSide.A));
		roles.AddRange (RoleManager.SideRoles (BattleSide.B));
		for(int i=0; i<roles.Count; i++)
		{
			BattleRole r = roles[i];
			if(r==null)
			{
				continue;
			}
			r.BattleEnd ();
		}

		OnFightEnd (Result);

        MessageCenter.Instance.SendMessage(this , "Battle_End");
    }
   
    //进入新一回合
    private void m_roundStart()
    {
        // Rises before the list is rebuilt, so the 100-round limit counts this round.
        RoundCout++;
        CurRoundSide = m_nextRoundSide;
        m_actionList.Clear();
		List<BattleRole> roles = new List<BattleRole> ();
		roles.AddRange(RoleManager.SideRoles (BattleSide.A));
		roles.AddRange (RoleManager.SideRoles (BattleSide.B));
		for(int i=0; i<roles.Count; i++)
		{
			BattleRole r = roles[i];
			if(r==null || r.IsDead)
			{
				continue;
			}
            // Entries start without an action; SelectAction fills them and executes the round once
            // none is empty.
            m_actionList.Add(new RoleAction(r));

        }
		m_state = BattleState.Round;
        WaitingAction = true;
        RoundTime = m_roundMaxTime;


		OnRoundStart ();
		OnWaitingAction ();

        // A role may choose at once here; the last choice runs m_doAction, which empties the list
        // and so ends this loop early.
        for(int i=0;i<m_actionList.Count;i++)
        {
            m_actionList[i].role.TurnAction();
        }
    }

    public void SortActionList()
    {
        if(m_actionList==null)
        {
            return;
        }
        if(m_actionList.Count==0)
        {
            return;
        }
        // Higher ActionSpeed goes first: with speeds 5 and 8 and b1 being the 5, 8 - 5 > 0 returns
        // 1, so the 8 sorts ahead.
        m_actionList.Sort(
            (RoleAction b1,RoleAction b2)=>
            {
                return b2.role.ActionSpeed-b1.role.ActionSpeed > 0?1:-1;//行动速度快的先执行
            }
            );
    }
    //将选定的当前回合中要执行的操作进行执行
    private void m_doAction()
    {
        WaitingAction = false;
        //然后按轮次顺序轮流通知每一名成员按同一顺序执行决定的操作
        List<BattleAction> results = new List<BattleAction>();
        while(m_actionList.Count>0)
        {
            //首先根据身上的属性(目前指的是行动速度)从高至低进行排序
            SortActionList();
            // The list is re-sorted before every pop, so speed changes made by earlier actions
            // reorder the actions still waiting.
            RoleAction ra = m_actionList[0];
            //按顺序通知每个角色进行处理例如速度快的就先进行攻击了
            m_actionList.RemoveAt(0);
			if(ra.role!=null)
			{
				// Dead roles lose their turn unless their RoleInfo is a Player.
				if(ra.role.IsDead && !(ra.role.RoleInfo is Player))
				{
					continue;
				}
			}
            BattleAction action = ra.action;
			if(!RoleManager.IsRoleInBattle (ra.role) )
			{
				continue;
			}
            if(action == null)
            {
                action = ra.role.GetDefualtAction();
				if(action==null)
				{
					continue;
				}
            }
            action.Init();
            BattleRole source = action.Source;
            BattleRole target = action.MainTarget;
            BattleRole[] targetsList = action.Targets;
            if(targetsList != null && targetsList.Length == 0)
            {
                targetsList = null;
            }
            // Hooks wrap Do in a fixed order, both before and after it: source, then main target,
            // then each listed target.
            if(source != null)
            {
                source.OnPreDoAction(action);
            }
            if(target != null)
            {
                target.OnPreUnderAction (action);
            }
            if(targetsList != null)
            {
                for(int i=0;i<targetsList.Length;i++)
                {
                    targetsList[i].OnPreUnderAction(action);
                }
            }
			ra.action.Do();
            if(source != null)
            {
                source.OnAfterDoAction (action);
            }
            if(target != null)
            {
                target.OnAfterUnderAction (action);
            }
			if(targetsList != null)
			{
				for(int i=0;i<targetsList.Length;i++)
				{
					targetsList[i].OnAfterUnderAction(action);
				}
			}
            results.Add(ra.action);
			// Alive counts are checked after every action, so a wiped side stops the round midway
			// and a BattleEnd entry closes the results.
			if(!m_canBattleGoon())
			{
				BattleAction endAct = new BattleAction(this , null , BattleActionType.BattleEnd , null);
				results.Add(endAct);
				break;
			}
        }
        //通知战斗UI展示
        OnRoleAction(results.ToArray());
        //最后根据战斗内容判定战斗是否要持续或结束
        m_doActionEnd();        
    }

    //当前回合执行完结进入下回合战斗开始前状态
    private void m_doActionEnd()
    {
        // Only a running round is closed and the next side flipped; a call from m_start leaves the
        // state at Start.
        if(m_state == BattleState.Round)
        {
            m_state = BattleState.RoundEnd;
            if(CurRoundSide == BattleSide.A)
            {
                m_nextRoundSide = BattleSide.B;
            }
            else
            {
                m_nextRoundSide = BattleSide.A;
            }

            OnRoundEnd();
        }
		// While the battle is still open, 100 or more rounds force Result 2, the same value as
		// side A being wiped.
		if(Result < 0)
		{
			if(RoundCout>=100)//回合长度太过超标则直接结束此战斗
			{
				Result = 2;
				m_end();
			}
		}
		else
		{
			m_end();
		}
       
    }

    //由于玩家没有及时输入操作致使战斗需要进行到下回合流程
    private void m_waitingEnd()
    {
        // Each role still without a choice takes its default through SelectAction; the last one
        // runs m_doAction and empties the list.
        for(int i=0;i<m_actionList.Count;i++)
        {
            RoleAction action = m_actionList[i];
            if(action.action == null)
            {
                action.role.SelectDefAction();
            }
        }
   
    }

    //判断战斗是否可以继续进行下去，当-方YuanSu全部死亡结束战斗
	//返回true.可以继续进行下去
    private bool m_canBattleGoon()
    {
        int aSide = 0;
        int bSide = 0;
		BattleRole[] sideAroles = RoleManager.SideRoles (BattleSide.A);
		BattleRole[] sideBroles = RoleManager.SideRoles(BattleSide.B);
        for(int i = 0 ; i < sideAroles.Length ; ++i)
        {
			BattleRole role = sideAroles[i];
            if(role != null && !role.IsDead)
            {
                aSide++;
            }
        }
		for(int i = 0 ; i < sideBroles.Length ; ++i)
        {
			BattleRole role = sideBroles[i];
            if(role != null && !role.IsDead)
            {
                bSide++;
            }
        }
        // Side B is tested first, so if both sides are wiped together the result is 1; otherwise
        // Result returns to -1.
        if(bSide == 0)
        {
            Result = 1;
        }
        else if(aSide == 0)
        {
            Result = 2;
        }
        else
        {
            Result = -1;
        }
        return Result < 0;
    }

    //更新状态
    public void Update(float deltaTime)
    {
        // The countdown only runs while a round waits for choices and the battle is not paused.
        if(IsPause || !WaitingAction)
        {
            return;
        }
        if(m_state == BattleState.Round)
        {
            if(RoundTime > 0)
            {
                RoundTime -= deltaTime;
            }
            // Not an else: the call that takes RoundTime to zero or below fills defaults at once,
            // e.g. 0.4 left minus 0.5 gives -0.1.
            if(RoundTime <= 0)
            {
                m_waitingEnd();
            }
        }
    }
    #endregion
    #region 以下为战斗接口

    //启动战斗
    public bool Start()
    {
        if(m_state != BattleState.Inited)
        {
            return false;
        }
        if(RoleManager.SideRoleCount(BattleSide.A) == 0 || RoleManager.SideRoleCount(BattleSide.B) == 0)
        {
            return false;
        }
        m_start();
        return true;
    }
    public void Stop()
    {
        // Ends at once whatever the state and counts as a loss for side A, so Rewards then returns
        // null.
        Result = 2;
        m_end();
    }

    //进入下一回合
    public void Round()
    {
        if(m_state == BattleState.RoundEnd || m_state == BattleState.Start)
        {
            m_roundStart();
        }        
    }
    //外部玩家选择动作
    public void SelectAction(int bid , BattleActionType actType , int targetBid , params object[] prm)
    {
        if(!WaitingAction)
        {
            return;
        }
        if(m_actionList == null)
        {
            m_actionList = new List<RoleAction>();
        }
        // Counts entries still open: each entry already holding an action, and the one chosen now,
        // lowers it; with three entries and one already chosen, choosing another leaves 1 and
        // nothing runs.
        int unSelectedNum = m_actionList.Count;
        for (int i = 0; i<m_actionList.Count;i++ )
        {
            RoleAction  act = m_actionList[i];
            if(act.action == null && act.role != null)
            {
                if(act.role.BID == bid)
                {
                    BattleAction b = BattleActionFactory.Create(this ,act.role,actType , prm);
                    if(targetBid > 0)
                    {
                        b.MainTarget = RoleManager.Get(targetBid);
                    }
                    act.action = b;

                    m_actionList[i] = act;
                    unSelectedNum--;
                }
            }
            else
            {
                unSelectedNum--;
            }
        }
        if(unSelectedNum == 0)
        {
            //全部成功选择
            m_doAction();
        }
        
    }


	//获取战斗成员是否由游戏操作
	/*
	 * 
	 * @bid 战斗里的成员Id
	 * return 如果没有此编号to对应成员则返回false
	 * 否则返回其状态
	 */
	public bool GetRoleHehaviourByGame(int bid)
	{
		BattleRole role = RoleManager.Get (bid);

		if(role==null)
		{
			return false;
		}

		return role.ActionByGame;
	}

	/*
     * 该接口只供战斗角色的所有者进行操作
     * 设置战斗成员是否采用随机选择动作的方式
     * 注意除了玩家操作的人物外其他人物始终都是游戏自己决定行动
     */
	public bool SetRoleHehaviourByGame(int bid , bool byGame)
	{
		BattleRole role = RoleManager.Get (bid);
        if(role == null)
        {
            return false;
        }
        if(role.ActionByGame == byGame)
        {
            return byGame;
        }
        if(role.ActionByGame)
        {
            role.ActionByGame = false;
            return false;
        }

        role.ActionByGame = true;

        // When switching on, a choice already made this round is kept; otherwise the default
        // attack is chosen now, which only counts while the round waits for input.
        for(int i=0; i<m_actionList.Count;i++)
        {
            if(m_actionList[i].role == role )
            {
                if(m_actionList[i].action != null)
                {
                    return true;//如果玩家已经确定了操作则目前先不变动
                }
            }
        }
        role.SelectDefAction();
        return true;
	}
    /// <summary>
    /// 战斗成员奖励结算接口
    /// </summary>
    public delegate RewardItem[] RewardAction();
    public RewardAction OnRewardAction;
    
    //返回战果 
    //以玩家角度判定为胜利获得战利品
    public RewardItem[] Rewards()
    {
        // Only Result 1 yields rewards; a set OnRewardAction replaces the default, which hands
        // side B's reward config items to a RewardAgent.
        if(Result != 1)
        {
            return null;
        }
        RewardItem[] rewards = null;
        if(OnRewardAction != null)
        {
            rewards = OnRewardAction();
        }
        else
        {
            RewardConfigItem[] items = RoleManager.RewardsInSide(BattleSide.B);
            if(items != null && items.Length > 0)
            {
                RewardAgent agent = new RewardAgent(items);
                agent.Bonus(out rewards , true);
            }
        }
        return rewards;
    }
    
    
    #endregion


    #region  快捷方法
    /// <summary>
    /// 与玩家战斗
    /// </summary>
    /// <param name="t">战斗类型</param>
    /// <param name="enemys">敌人的战斗成员列表</param>
    public static BattleCore BattleWithPlayer(Type t , IBattleRole[] enemys)
    {
        IBattleRole[] self = Player.Current.GetBattleRoles(0);
        if(self == null || self.Length == 0)
        {
            return null;
        }
        BattleCore battle = new BattleCore(t, self, enemys);
        return battle;
    }

   
    #endregion
}
