using System;

/// <summary>
/// 心法: a skill of Config/skills with its level, costs and effect value; its SkillBase runs the
/// active and cooldown times. The player's part (level, state, times) is kept in the config row.
/// </summary>
public class PlayerSkillAgent : PlayerSkillInfo
{
    PlayerSkillConfig m_config;
    public SkillBase Skill { get; private set; }

    public PlayerSkillAgent(PlayerSkillConfig cfg)
    {
        m_config = cfg;
        ID = (int)cfg.ID;
        Name = cfg.Get<string>("name");
        Desc = cfg.Get<string>("desc");
        Icon = cfg.Get<string>("icon");
        UnlockLevel = cfg.Get<int>("unlock_level");
        CostGoods = cfg.Get<GoodsItem>("cost_type") ?? GoodsManager.Instance.Dao;
        EffectID = Utils.StrToEnum<EFFECTIDS>(cfg.Get<string>("effect_id"), EFFECTIDS.NON, true);
        EffectIDs = new EFFECTIDS[] { EffectID };
        // A skill without cooldown is the main skill: always on once learned.
        IsMainSkill = cfg.Get<int>("cool_down") <= 0;
        Level = cfg.Get<long>("level");
        IsLock = Level < 1;
        State = IsLock ? SkillState.Lock : cfg.Get<SkillState>("state", SkillState.Idle);
        if (State == SkillState.Lock && !IsLock)
            State = SkillState.Idle;
        ActiveTS = cfg.Get<long>("active_ts");
        CDTS = cfg.Get<long>("cd_ts");
        ActiveTime = cfg.Get<int>("active_time") * 1000;
        CD = cfg.Get<int>("cool_down") * 1000;
        Skill = new SkillBase(this);
        if (EffectInfos != null && EffectInfos.Length > 0)
            EffectInfo = EffectInfos[0];
        Calc();
        if (IsMainSkill && !IsLock)
        {
            State = SkillState.Idle;
            Skill.Do();
        }
    }

    XNumber m_value(long level)
    {
        XNumber b = m_config.Get<XNumber>("effect_value");
        XNumber g = m_config.Get<XNumber>("effect_upgrade");
        return IsMainSkill ? GameFormula.Skill_MainSkillValue(level, b, g) : GameFormula.Skill_Value(level, b, g);
    }

    public XNumber GetCost(long level, long up)
    {
        XNumber b = m_config.Get<int>("cost_base");
        XNumber g = m_config.Get<int>("cost_factor");
        XNumber cost = IsMainSkill ? GameFormula.Skill_MainSkillCost(level, up, b, g) : GameFormula.Skill_Cost(level, up, UnlockLevel, b, g);
        cost = cost / (XNumber)(1.0f + Math.Abs((float)Player.Current.AttributeSet.Get("all_dao_cost_inc")));
        return cost < 1 ? (XNumber)1 : cost;
    }

    /// <summary>
    /// Costs, values and the level limit after a change of level or of the player's level.
    /// </summary>
    public void Calc()
    {
        long next = Level + 1;
        LevelUpCost = GetCost(next, 0);
        LevelUp10Cost = GetCost(next, 10);
        LevelUp100Cost = GetCost(next, 100);
        LevelUp1000Cost = GetCost(next, 1000);
        NowEffValue = IsLock ? (XNumber)0 : m_value(Level);
        NextEffValue = m_value(next);
        // The row's only level rule is the realm level that unlocks it (unlock_level).
        LevelUpLimit = UnlockLevel;
        CanUnlock = IsLock && Player.Current.Level >= UnlockLevel;
        CanLevelUp = !IsLock;
        if (!IsLock)
            Skill.SetValue(EffectID, NowEffValue);
        long now = DateTimeManager.Now;
        ActiveLeft = State == SkillState.Active ? Math.Max(0, ActiveTS + ActiveTime - now) : 0;
        CDLeft = State == SkillState.CD ? Math.Max(0, CDTS + CD - now) : 0;
    }

    public void Unlock()
    {
        IsLock = false;
        Level = 1;
        State = SkillState.Idle;
        Calc();
        if (IsMainSkill)
            Skill.Do();
    }

    public void LevelUp(long add)
    {
        Level += add;
        Calc();
    }

    public void ClearCD()
    {
        CDTS = 0;
        Skill.CheckState();
        Calc();
    }

    /// <summary>
    /// Writes the player's part into the config row; only changed fields, so an unchanged skill
    /// leaves the save version alone.
    /// </summary>
    public void Save()
    {
        if (m_config.Get<long>("level") != Level) m_config.Set<long>("level", Level);
        if (m_config.Get<long>("active_ts") != ActiveTS) m_config.Set<long>("active_ts", ActiveTS);
        if (m_config.Get<long>("cd_ts") != CDTS) m_config.Set<long>("cd_ts", CDTS);
        if (m_config.Get<SkillState>("state", SkillState.Lock) != State) m_config.Set<SkillState>("state", State);
    }
}
