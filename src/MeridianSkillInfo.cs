/// <summary>
/// 经脉技能
/// </summary>
public class MeridianSkillInfo
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public MeridianSkillInfo(MeridianSkillConfig cfg)
    {
        ID = cfg.Get<string>("id");
        Name = cfg.Get<string>("name");
        Icon = cfg.Get<string>("icon");
        UnlockLevel = cfg.Get<int>("unlock_level");

        string strEffID = cfg.Get<string>("effect");
        // If the config text does not parse, Effect falls back to EFFECTIDS.NON instead of
        // throwing.
        Effect = Utils.StrToEnum<EFFECTIDS>(strEffID, EFFECTIDS.NON, true);

        EffValue = cfg.Get<XNumber>("effect_value");

        // EffValue must be read before this point, because the description is built from it.
        EffectDesc eff = EffectDesc.GetEffectDesc(Effect);
        // With no description for this effect, Desc stays null.
        if(eff != null)
        {
            Desc = eff.ValueDesc(EffValue);
        }
    }

    /// <summary>
    /// 技能ID
    /// </summary>
    public string ID
    {
        get;
        protected set;
    }

    /// <summary>
    /// 技能名称
    /// </summary>
    public string Name
    {
        get;
        protected set;
    }

    /// <summary>
    /// 技能描述
    /// </summary>
    public string Desc
    {
        get;
        protected set;
    }

    /// <summary>
    /// 技能图标
    /// </summary>
    public string Icon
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
    /// 是否已锁定
    /// </summary>
    public bool IsLock
    {
        // This is the only setter open to other classes, so lock state is changed from outside
        // this type.
        get;
        set;
    }

    /// <summary>
    /// 技能效果
    /// </summary>
    public EFFECTIDS Effect
    {
        get;
        protected set;
    }

    /// <summary>
    /// 技能效果数值
    /// </summary>
    public XNumber EffValue
    {
        get;
        protected set;
    }

    /// <summary>
    /// 是否可解锁
    /// </summary>
    public bool CanUnlock
    {
        get;
        protected set;
    }
}
