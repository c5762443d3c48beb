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
public class NPC : Role
{
    public NPC(int sceneid, NPCConfig cfg)
        : base(sceneid, cfg)
    {
        Friendship = this.Config.Get<long>("friendship");
    }


    /// <summary>
    /// Npc友好值
    /// </summary>
    public long Friendship { get; protected set; }
    /// <summary>
    /// 对主角需求愿望的仇恨
    /// </summary>
    public long HateValue { get; protected set; }


	/// <summary>
	/// 应为NPC的基础信息是配置好的，所以这里把IConfig代理重载为NPCConfig用于专用操作
	/// </summary>
	public NPCConfig Config
	{
		get	// 没有setter
		{
			return m_config as NPCConfig;
		}
	}
	/// <summary>
	/// 包含目标函数重载
	/// </summary>
	/// <returns></returns>
	public override BattleRole GetBattleRole()
	{
		BattleAttributeSetNPC attrSet = new BattleAttributeSetNPC();
		attrSet.CalcAttrByLevel(Level);
		return new BattleNPC(this, Level, attrSet);
	}

	protected TaskInfo[] MyTask = null;
	protected virtual bool CheckMyTask()
	{
		TaskAgent[] ta = TaskManager.Instance.All;
		if (ta == null || ta.Length == 0)
		{
			return false;
		}

		List<TaskInfo> mylist = new List<TaskInfo>();
		for (int i = 0; i < ta.Length; ++i )
		{
			TaskAgent taskAgent = ta[i];
			// && binds tighter than ||, so this reads (CanAccept or Begin, started here) or
			// (Finish, handed in here).
			if ((taskAgent.State == TaskState.CanAccept || taskAgent.State == TaskState.Begin) && taskAgent.BeginNPC == ConfigId
				|| taskAgent.State == TaskState.Finish && taskAgent.FinishNPC == ConfigId)
			{
				mylist.Add(taskAgent);
			}
		}
		if (mylist.Count == 0)
		{
			return false;
		}
		// 排序：1：finish,2:CanAccept,3:Begin
		mylist.Sort(delegate(TaskInfo t1, TaskInfo t2) {
			if (t1.State == t2.State)
			{
				return 0;
			}
			if (t1.State == TaskState.Finish)
			{
				return -1;
			}
			if (t2.State == TaskState.Finish)
			{
				return 1;
			}
			if (t1.State == TaskState.CanAccept)
			{
				return -1;
			}
			if (t2.State == TaskState.CanAccept)
			{
				return 1;
			}
			return 0;
		} );
		// MyTask is only refreshed when a task is found; on a false return it keeps the previous
		// array.
		MyTask = mylist.ToArray();

        return true;
	}

	protected override void chat()
	{
		if (CheckMyTask())			// 检查任务，收取，派发，等等，都裹在这个函数返回里
		{
			// The highest-priority task is shown; if its dialog does not open, the default chat
			// runs instead.
			TaskInfo task = MyTask[0];
            if (TaskDialog.ShowTaskDialog(task.ID) != null)                  // 弹出任务对话框
            {
                return;
            }
		}

		base.chat();
	}
}
