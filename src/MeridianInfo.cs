using System.Collections.Generic;

/// <summary>
/// 经脉部位
/// </summary>
public class MeridianInfo
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public MeridianInfo()
    {

    }

    /// <summary>
    /// 经脉ID
    /// </summary>
    public long ID
    {
        // Every setter here is protected and the constructor sets nothing, so each value keeps its
        // type default until a derived class assigns it.
        get;
        protected set;
    }

    /// <summary>
    /// 经脉尊称
    /// </summary>
    public string Name
    {
        get;
        protected set;
    }

    /// <summary>
    /// 经脉描述
    /// </summary>
    public string Desc
    {
        get;
        protected set;
    }

    /// <summary>
    /// 经脉图标
    /// </summary>
    public string Icon
    {
        get;
        protected set;
    }

    /// <summary>
    /// 强化等级
    /// </summary>
    public int Level
    {
        get;
        protected set;
    }

    /// <summary>
    /// 解锁需求等级
    /// </summary>
    public int UnlockLevel
    {
        get;
        protected set;
    }

    /// <summary>
    /// 消耗的道具
    /// </summary>
    public GoodsItem CostGoods
    {
        // Stays null until assigned, so callers must check it before reading the item.
        get;
        protected set;
    }

    /// <summary>
    /// 是否已锁定
    /// </summary>
    public bool IsLock
    {
        get;
        protected set;
    }

    /// <summary>
    /// 升1级消耗
    /// </summary>
    public XNumber LevelUpCost
    {
        // The 1, 10, 100 and 1000 step costs are stored separately rather than derived from one
        // another.
        get;
        protected set;
    }

    /// <summary>
    /// 升10级消耗
    /// </summary>
    public XNumber LevelUp10Cost
    {
        get;
        protected set;
    }

    /// <summary>
    /// 升100级消耗
    /// </summary>
    public XNumber LevelUp100Cost
    {
        get;
        protected set;
    }

    /// <summary>
    /// 升1000级消耗
    /// </summary>
    public XNumber LevelUp1000Cost
    {
        get;
        protected set;
    }

    /// <summary>
    /// 下级效果
    /// </summary>
    public XNumber NextEffValue
    {
        // NextEffValue is kept beside NowEffValue so a screen can show the before and after of one
        // upgrade.
        get;
        protected set;
    }

    /// <summary>
    /// 效果
    /// </summary>
    public XNumber NowEffValue
    {
        get;
        protected set;
    }

    /// <summary>
    /// 是否可解锁技能
    /// </summary>
    public bool CanUnlockSkill
    {
        get;
        protected set;
    }

    /// <summary>
    /// 解锁技能消耗
    /// </summary>
    public XNumber UnlockSkillCost
    {
        get;
        protected set;
    }

    /// <summary>
    /// 经脉进化等级
    /// </summary>
    public int EvolveLevel
    {
        get;
        protected set;
    }

    /// <summary>
    /// 能否进化
    /// </summary>
    public bool CanEvolve
    {
        get;
        protected set;
    }

    /// <summary>
    /// 需要时间（小时）
    /// </summary>
    public float Time
    {
        // Measured in hours as a float, unlike RecoverTime, which is a long.
        get;
        protected set;
    }

    /// <summary>
    /// 消耗
    /// </summary>
    public XNumber EvolveCost
    {
        get;
        protected set;
    }

    /// <summary>
    /// 是否受伤
    /// </summary>
    public bool IsHurt
    {
        get;
        protected set;
    }

    /// <summary>
    /// 剩余恢复时间
    /// </summary>
    public long RecoverTime
    {
        // Only meaningful while IsHurt is true.
        get;
        protected set;
    }

    /// <summary>
    /// 经脉技能
    /// </summary>
    public List<MeridianSkillInfo> Skills
    {
        // Null rather than empty until assigned, so guard before iterating.
        get;
        protected set;
    }
}
