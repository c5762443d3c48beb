using System;

/// <summary>
/// 仙位信息封装类
/// 集仙位和仙灵相关数据于一身
/// </summary>
public class ImmortalInfo : IEntity, IRole, IBattleEntity, IBattleRole
{
    /// <summary>
    /// Data holder for an immortal position and its spirit. Every property has a protected setter,
    /// so only this class or a subclass fills the values.
    /// </summary>
    public ImmortalInfo()
    {
    }

    public long ID { get; protected set; }
    public string Name { get; protected set; }
    public string Desc { get; protected set; }
    public string Icon { get; protected set; }
    public RoleModeView Mode { get; protected set; }
    public EFFECTIDS EffectID { get; protected set; }
    /// <summary>
    /// 仙位最高等级
    /// </summary>
    public long MaxLevel { get; protected set; }
    /// <summary>
    /// 仙位现在等级
    /// </summary>
    public long Level { get; protected set; }
    /// <summary>
    /// 本体等级
    /// </summary>
    public long BodyLevel{ get { return PlayerBodyCore.Instance.Level;} }
    /// <summary>
    /// 星级
    /// </summary>
    public int Star { get; protected set; }
    /// <summary>
    /// 品质
    /// </summary>
    public int Color { get; protected set; }
    /// <summary>
    /// Plain cast with no range check. A Color outside GoodsQuality gives an unnamed enum value
    /// rather than an error.
    /// </summary>
    public GoodsQuality Quality { get { return (GoodsQuality)Color; } }
    /// <summary>
    /// 小属性类型
    /// </summary>
    public int Type { get; protected set; }
    /// <summary>
    /// Same unchecked cast as Quality. A Type with no RaceType member passes through as a raw
    /// number.
    /// </summary>
    public RaceType RaceType { get { return (RaceType)Type; } }
    /// <summary>
    /// 化仙的次数
    /// </summary>
    public int ChangeImmortalCount { get; protected set; }

    /// <summary>
    /// 升级消耗物品
    /// </summary>
    public GoodsItem CostGoods { get; protected set; }
    /// <summary>
    /// 升级消耗价格
    /// </summary>
    public long LevelUpCost { get; protected set; }
    /// <summary>
    /// 下一级修为加成值
    /// </summary>
    public XNumber NextEffValue { get; protected set; }
    /// <summary>
    /// 当前修为加成值
    /// </summary>
    public XNumber NowEffValue { get; protected set; }
    /// <summary>
    /// 当前战力增量
    /// </summary>
    public XNumber NowPowerIncValue { get; protected set; }
    /// <summary>
    /// 等级战力增量
    /// </summary>
    public XNumber LevelPowerIncValue { get; protected set; }
    /// <summary>
    /// 升星后的等级战力增量
    /// </summary>
    public XNumber NextStarLevelPowerIncValue { get; protected set; }
    /// <summary>
    /// 升星后的战力增量
    /// </summary>
    public XNumber NextPowerIncValue { get; protected set; }
    /// <summary>
    /// 是否满级
    /// </summary>
    public bool IsMax { get; protected set; }
    /// <summary>
    /// 是否锁定
    /// </summary>
    public bool IsLock { get; protected set; }
    /// <summary>
    /// 同属性数量（属性拥有数量）
    /// </summary>
    public int SameCount { get; protected set; }
    /// <summary>
    /// 当前伙伴加成值
    /// </summary>
    public int Tiger { get; protected set; }
    /// <summary>
    /// 属性最大值，伙伴加成值
    /// </summary>
    public int MaxTiger { get; protected set; }
    /// <summary>
    /// 重量
    /// </summary>
    public long Weight { get; protected set; }
    /// <summary>
    /// 合成消耗物品ID
    /// </summary>
    public long ComposeGoodsID { get; protected set; }
    /// <summary>
    /// 合成仙道需要数量
    /// </summary>
    public int ComposeGoodsCount { get; protected set; }

    /// <summary>
    /// 升阶消耗数量
    /// </summary>
    public int StarUpCostNum { get; protected set; }
    /// <summary>
    /// 战力战斗
    /// </summary>
    public float StarFactor { get; protected set; }
    /// <summary>
    /// 仙树资质增幅
    /// </summary>
    public int StarGrowFactor { get; protected set; }
    /// <summary>
    /// 资质培养几率数值
    /// </summary>
    public int CurGrowValue { get; protected set; }
    /// <summary>
    /// 培养所需物品ID
    /// </summary>
    public long GrowUpGoodsID { get; protected set; }
    /// <summary>
    /// 培养所需物品数量
    /// </summary>
    public int GrowUpGoddsCount { get; protected set; }
    /// <summary>
    /// 培养可执行次数
    /// </summary>
    public int GrowUpCount { get; protected set; }
    /// <summary>
    /// 仙位培养值上限
    /// </summary>
    public int MaxGrowValue { get; protected set; }
    /// <summary>
    /// 仙位最高阶位等级
    /// </summary>
    public int MaxStarCount { get; protected set; }
    /// <summary>
    /// 可以升星
    /// </summary>
    public bool CanStarUp
    {
        // True only while Star is below MaxStarCount. With MaxStarCount left at 0, this is never
        // true.
        get { return Star < MaxStarCount; }
    }

    /// <summary>
    /// 经脉总共加成战力   仙树经脉部分战力显示 记录战力总加成值
    /// </summary>
    public XNumber GrowPowerIncTotal { get; protected set; }
    /// <summary>
    /// 阶位战力显示 阶位战力加成值
    /// </summary>
    public XNumber StarPowerIncValue { get; protected set; }
    /// <summary>
    /// 经脉战力显示 经脉增加战力值
    /// </summary>
    public XNumber GrowPowerIncValue { get; protected set; }
    /// <summary>
    /// 属性
    /// </summary>
    public BattleAttributeSet BattleAttr { get; protected set; }
    /// <summary>
    /// 战力
    /// </summary>
    public XNumber Power
    {
        // Reads as 0 until BattleAttr is assigned, so power can be queried before attributes are
        // loaded.
        get { return BattleAttr == null ? (XNumber)0 : BattleAttr.GetPower();}
    }

    #region 战斗相关
    /// <summary>
    /// Hook for subclasses. The base version returns null, so GetBattleRole yields null unless a
    /// subclass overrides this.
    /// </summary>
    protected virtual BattleImmortal onBattleRole()
    {
        return null;
    }
    public BattleRole GetBattleRole()
    {
        return onBattleRole();
    }
    #endregion
}
