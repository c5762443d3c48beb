/// <summary>
/// Holds the display and state values of one player skill (text, unlock and level limits, costs,
/// effect values, lock and cooldown status) as auto-properties with protected setters, so only this
/// class or a subclass can fill them in; nothing here computes them, and each value stays at its
/// type default until a subclass assigns it.
/// </summary>
public class PlayerSkillInfo : SkillBaseInfo
{
    public string Name
    {
        get;
        protected set;
    }
    public string Desc
    {
        get;
        protected set;
    }
    public string Icon
    {
        get;
        protected set;
    }

    public long UnlockLevel
    {
        get;
        protected set;
    }

    public long LevelUpLimit
    {
        get;
        protected set;
    }

    public GoodsItem CostGoods
    {
        get;
        protected set;
    }

    public bool IsMainSkill
    {
        get;
        protected set;
    }

    public bool IsLock
    {
        get;
        protected set;
    }

    /// <summary>
    /// Costs for 1, 10, 100 and 1000 levels are stored as four separate values; none of them is
    /// derived from LevelUpCost here.
    /// </summary>
    public XNumber LevelUpCost
    {
        get;
        protected set;
    }

    public XNumber LevelUp10Cost
    {
        get;
        protected set;
    }

    public XNumber LevelUp100Cost
    {
        get;
        protected set;
    }

    public XNumber LevelUp1000Cost
    {
        get;
        protected set;
    }

    public XNumber NextEffValue
    {
        get;
        protected set;
    }

    public XNumber NowEffValue
    {
        get;
        protected set;
    }

    public bool CanUnlock
    {
        get;
        protected set;
    }

    public bool CanLevelUp
    {
        get;
        protected set;
    }

    public long ActiveLeft
    {
        get;
        protected set;
    }

    public long CDLeft
    {
        get;
        protected set;
    }

    public EFFECTIDS EffectID
    {
        get;
        protected set;
    }
    public EffectInfo EffectInfo
    {
        get;
        protected set;
    }
}
