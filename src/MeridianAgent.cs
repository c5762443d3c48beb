/*
 * Keeps one meridian's live state on top of its MeridianConfig, writing level, evolve_count,
 * lock_skill_index and hurtTS back into it so they survive reload. Levels climb to EvolveLevel,
 * skills unlock one at a time through lockSkillIndex, and once all are unlocked Evolve starts a
 * new cycle with a higher cap and relocked skills. Each change reruns m_calcInfo, which refreshes
 * costs, effect values and flags. Hurt removes skill effects and stops RunEffect until Recover;
 * RunEffect turns NowEffValue into level exp on the main scene at a timed interval.
 */
using System;
using System.Collections.Generic;

public class MeridianAgent : MeridianInfo
{
    MeridianConfig m_config;
    public int index = 0;
    private int lockSkillIndex = 0;
    private int evolve_count = 0;
    private long hurtTS = 0; // 受伤时间戳

    public Action<MeridianInfo> OnMeridianlLevelUp;
    public Action<MeridianInfo> OnMeridianlUnlock;
    public Action<MeridianInfo> OnMeridianlSkillUnlock;
    public Action<MeridianInfo, Action> OnMeridianlDoEffect;
    public Action<MeridianInfo> OnMeridianlEvolve;
    public Action<MeridianInfo> OnHurt;
    public Action<MeridianInfo> OnRecover;

    /// <summary>
    /// Levels per evolve cycle, replaced from the meridian_evolve_level constant, 1000 when unset.
    /// </summary>
    private int m_evolve_level = 1000;
    private XNumber cost_base = 0;
    private XNumber value_base = 0;

    /// <summary>
    /// Multiplier on the effect value in m_calcInfo, summed with total_meridian_power_inc.
    /// </summary>
    public XNumber eff_inc = 1;

    /// <summary>
    /// Recovery length in milliseconds, computed by m_checkHurtTime and reused by Hurt.
    /// </summary>
    private long max_recover_tiem = 0;
    /// <summary>
    /// A lockSkillIndex above the skill count is pulled back by one count; skills at or after it
    /// start locked. IsHurt is forced true so m_checkHurtTime computes RecoverTime from the stored
    /// hurtTS, then cleared once that time has passed; skill effects are applied only when healthy.
    /// </summary>
    public MeridianAgent(MeridianConfig cfg)
    {
        this.m_config = cfg;
        ID = m_config.ID;
        Name = m_config.Get<string>("name");
        Desc = m_config.Get<string>("desc");
        Icon = m_config.Get<string>("icon");

        Level = m_config.Get<int>("level");
        evolve_count = m_config.Get<int>("evolve_count");
        Time = m_config.Get<float>("time");
        IsLock = Level == 0;
        cost_base = m_config.Get<XNumber>("base_cost");
        value_base = m_config.Get<XNumber>("DPS");
        index = m_config.Get<int>("id");
        hurtTS = m_config.Get<long>("hurtTS");
        CostGoods = GoodsManager.Instance.Get(900002L);

        string skillIds = m_config.Get<string>("skills");
        this.Skills = new List<MeridianSkillInfo>();
        if (!string.IsNullOrEmpty(skillIds))
        {
            lockSkillIndex = m_config.Get<int>("lock_skill_index");
            string[] sArr = skillIds.Split('|');
            if (this.lockSkillIndex > sArr.Length)
            {
                this.lockSkillIndex -= sArr.Length;
            }
            for (int i = 0; i < sArr.Length; i++)
            {
                int sID = 0;
                if (!int.TryParse(sArr[i], out sID))
                {
                    continue;
                }
                MeridianSkillConfig sCfg = Configs< MeridianSkillConfigs, MeridianSkillConfig>.Instance.Get((long)sID);
                MeridianSkillInfo info = new MeridianSkillInfo(sCfg);
                info.IsLock = (i >= this.lockSkillIndex);
                this.Skills.Add(info);
            }
        }

        GameConstConfig cfg2 = Player.Current.GameConst;
        m_evolve_level = cfg2.Get<int>("meridian_evolve_level", 1000);
        this.EvolveLevel = m_evolve_level * (evolve_count + 1);
        NowEffValue = 0;
        NextEffValue = 0;
        LevelUpCost = XNumber.MaxValue;
        IsHurt = true;
        m_checkHurtTime();
        if (this.RecoverTime <= DateTimeManager.Now)
        {
            IsHurt = false;
        }
        if (!IsHurt)
        {
            m_resetSkills(true);
        }
        m_calcInfo();
    }

    /// <summary>
    /// Hides the base setter so every level change is also written to the config.
    /// </summary>
    private new int Level
    {
        get
        {
            return base.Level;
        }
        set
        {
            m_config.Set<int>("level", value);
            base.Level = value;
        }
    }

    /// <summary>
    /// Adds, or with enable false removes, each skill once per finished evolve cycle plus once more
    /// if unlocked in the current one; evolve_count 2 with three skills, one unlocked, gives seven
    /// applications. Hurt and Recover rely on both directions matching.
    /// </summary>
    private void m_resetSkills(bool enable)
    {
        //将池化 技能全部加上
        for (int e = 0; e < evolve_count; e++)
        {
            for (int i = 0; i < this.Skills.Count; i++)
            {
                m_updateSkillEffect(this.Skills[i], enable);
            }
        }
        //将解锁 池化的技能加上
        for (int i = 0; i < this.Skills.Count; i++)
        {
            if (this.Skills[i].IsLock == false)
            {
                m_updateSkillEffect(this.Skills[i], enable);
            }
        }
    }
    public MeridianInfo Info
    {
        get
        {
            return this;
        }
    }

    private XNumber getEffValueByLevel(int level)
    {
        XNumber v = 0;
        v = GameFormula.Meridian_Value(level, value_base, index, evolve_count);
        return v;
    }

    /// <summary>
    /// Returns 0 while hurt and LevelUpCost while locked; otherwise addLevel is clamped to the
    /// cycle cap, so Level 995, cap 1000, addLevel 10 charges getCostByLevel(996, 4).
    /// </summary>
    public XNumber GetCostLevelUp(int addLevel)
    {
        if (IsHurt)
        {
            return 0;
        }
        if (IsLock)
        {
            return LevelUpCost;
        }
        if (Level + addLevel > EvolveLevel)
        {
            addLevel = EvolveLevel - Level;
        }
        return getCostByLevel(Level + 1, addLevel - 1);
    }

    public XNumber GetCostEvolve()
    {
        XNumber cost = 0;
        // Priced as 10 extra levels starting at the cycle cap, with the same discount as level
        // costs.
        cost = GameFormula.Meridian_Cost((evolve_count + 1) * m_evolve_level, 10, cost_base, evolve_count);
        AttributeGroup att = Player.Current.AttributeSet;
        XNumber dao = (XNumber)(1.0f + Math.Abs((float)att.Get("all_dao_cost_inc")) + Math.Abs((float)att.Get("meridian_dao_cost_inc")));
        cost = cost / dao;
        if (cost < 1)
            cost = 1;
        return cost;
    }

    private XNumber getCostByLevel(int level, int up)
    {
        XNumber cost = 0;
        cost = GameFormula.Meridian_Cost(level, up, cost_base, evolve_count);
        AttributeGroup att = Player.Current.AttributeSet;
        // The divisor adds absolute values, so either sign cheapens: 0.2 and -0.3 give 1.5,
        // turning 300 into 200; results stay at least 1.
        XNumber dao = (XNumber)(1.0f + Math.Abs((float)att.Get("all_dao_cost_inc")) + Math.Abs((float)att.Get("meridian_dao_cost_inc")));
        cost = cost / dao;
        if (cost < 1)
            cost = 1;
        return cost;
    }

    /// <summary>
    /// A skill's unlock level is offset by completed cycles: UnlockLevel 50 after one evolve with
    /// 1000-level cycles needs Level 1050.
    /// </summary>
    private void m_checkSkillUnlock()
    {
        if (!this.IsHurt && this.Skills.Count > 0 && this.lockSkillIndex >= 0 && this.lockSkillIndex < this.Skills.Count)
        {
            MeridianSkillInfo info = this.Skills[this.lockSkillIndex];
            if (info.IsLock && this.Level >= info.UnlockLevel + m_evolve_level * evolve_count)
            {
                this.CanUnlockSkill = true;
                return;
            }
        }
        this.CanUnlockSkill = false;
    }

    private void m_updateSkillEffect(MeridianSkillInfo s, bool enable)
    {
        // 使用EffectAgent 进行计算
        EffectAgent ea = EffectManager.GetAgent(s.Effect);
        // Routes the skill's value, negated when removing, through its effect agent; a skill
        // without an agent changes nothing.
        if (ea != null)
        {
            // 计算经脉技能的结果值
            XNumber op = enable ? s.EffValue : s.EffValue * (-1);
            ea.SetValue(op);
            ea.SetParam(this);

            // 调用 IAttribute 的Add方式计算到玩家能力
            ea.Do();
        }
    }

    /// <summary>
    /// Recovery lasts (hours * 3600000 + add) * max(1 - inc, 0.001) ms: 24 hours, add 0, inc 0.25
    /// gives 64,800,000 ms, or 18 hours. Nothing is computed while healthy.
    /// </summary>
    private void m_checkHurtTime()
    {
        if (!IsHurt)
        {
            return;
        }

        AttributeGroup att = Player.Current.AttributeSet;
        GameConstConfig cfg = Player.Current.GameConst;

        // 【恢复时间百分比增强】参数2 负数效果强 正向效果弱
        XNumber colD = att.Get("meridian_recove_time_inc");
        // 【恢复时间减免】参数3 正数效果强 负数效果弱
        XNumber colM = att.Get("meridian_recove_time_add");
        colD = 1 - colD;
        if (colD < 0.001)   // 防止受伤之类的恢复为负值
            colD = 0.001;
        int tmpTime = cfg.Get<int>("meridian_recover_hour", 24);
        this.max_recover_tiem = (long)(((XNumber)(tmpTime * 3600 * 1000) + colM) * colD);

        this.RecoverTime = this.hurtTS + this.max_recover_tiem;
    }

    private void m_calcInfo()
    {
        // A locked meridian is priced and valued as level 0, so its next level is 1.
        int level = IsLock ? 0 : Level;
        int nextLevel = level + 1;
        this.LevelUpCost = getCostByLevel(nextLevel, 0);
        this.LevelUp10Cost = getCostByLevel(nextLevel, 9); // levelUp counts the levels after the first, as GetCostLevelUp charges
        this.LevelUp100Cost = getCostByLevel(nextLevel, 99);
        this.LevelUp1000Cost = getCostByLevel(nextLevel, 999);

        this.NowEffValue = getEffValueByLevel(level);
        this.NextEffValue = getEffValueByLevel(nextLevel);

        AttributeGroup att = Player.Current.AttributeSet;
        GameConstConfig cfg2 = Player.Current.GameConst;

        // Keeps RecoverTime current as recovery attributes change while hurt.
        m_checkHurtTime();

        XNumber tmp = att.Get("total_meridian_power_add");
        XNumber tmp2 = att.Get("total_meridian_power_inc");

        m_checkSkillUnlock();
        // Runs after m_checkSkillUnlock, so the reset only affects the unlock cost below.
        if (this.IsLock || this.lockSkillIndex < 0)
        {
            this.lockSkillIndex = 0;
        }
        // total_meridian_power_inc scales and total_meridian_power_add is added, for both current
        // and next level.
        this.NowEffValue = this.NowEffValue * (eff_inc + tmp2) + tmp;
        this.NextEffValue = this.NextEffValue * (eff_inc + tmp2) + tmp;
        if (this.lockSkillIndex < this.Skills.Count)
        {
            this.UnlockSkillCost = getCostByLevel(this.evolve_count * m_evolve_level + this.Skills[this.lockSkillIndex].UnlockLevel, 2);
        }
        else
        {
            this.UnlockSkillCost = 0;
        }

        // Evolving needs a healthy meridian exactly at its cap with every skill unlocked.
        this.CanEvolve = !IsHurt && level == this.EvolveLevel && this.lockSkillIndex >= this.Skills.Count;
        this.EvolveCost = GetCostEvolve();
    }

    /// <summary>
    /// Ignored while hurt or locked or for counts below 1; the level is capped at EvolveLevel and
    /// no cost is deducted here.
    /// </summary>
    public void LevelUp(int addLevel)
    {
        if (IsHurt)
        {
            return;
        }
        if (IsLock || addLevel < 1)
        {
            return;
        }

        int level = this.Level + addLevel;
        if (level > this.EvolveLevel)
        {
            level = this.EvolveLevel;
        }
        this.Level = level;
        m_calcInfo();
        if (OnMeridianlLevelUp != null)
        {
            OnMeridianlLevelUp(this.Info);
        }
    }

    /// <summary>
    /// Starts the meridian at level 1; cb runs after OnMeridianlUnlock.
    /// </summary>
    public void Unlock(Action cb)
    {
        if (!IsLock)
        {
            return;
        }
        IsLock = false;
        Level = 1;
        m_calcInfo();
        if (OnMeridianlUnlock != null)
        {
            OnMeridianlUnlock(this.Info);
        }
        if (cb != null)
        {
            cb();
        }
    }
    
    /// <summary>
    /// The effect is applied before the skill is flagged unlocked and the index persisted; cb
    /// receives the index of the skill just unlocked.
    /// </summary>
    public void UnlockSkill(Action<int> cb)
    {
        if (IsHurt)
        {
            return;
        }
        if (!CanUnlockSkill)
        {
            return;
        }
        MeridianSkillInfo info = this.Skills[this.lockSkillIndex];

        m_updateSkillEffect(info, true);
        info.IsLock = false;
        this.lockSkillIndex++;

        m_config.Set<int>("lock_skill_index", this.lockSkillIndex);

        m_calcInfo();
        if (OnMeridianlSkillUnlock != null)
        {
            OnMeridianlSkillUnlock(Info);
        }
        if (cb != null)
        {
            cb(lockSkillIndex - 1);
        }
    }

    public void Update()
    {
        m_calcInfo();
    }

    /// <summary>
    /// -1 until the first RunEffect, which only records the time.
    /// </summary>
    private long m_lastRuntime = -1;

    public void RunEffect(long nowTimeTS)
    {
        if (IsHurt)
        {
            return;
        }

        if (m_lastRuntime < 0)
        {
            m_lastRuntime = nowTimeTS;
            return;
        }

        // Interval is Time seconds scaled by RunRate: Time 2 and RunRate 0.5 give 1000 ms, while
        // each tick still adds NowEffValue * Time. With an OnMeridianlDoEffect handler, exp is
        // added only when the handler invokes the callback it receives.
        long interV = (long)(Time * 1000);

        // 运行时间影响增强
        interV = (long)(interV * MeridianCore.Instance.RunRate);

        if (m_lastRuntime + interV <= nowTimeTS)
        {
            m_lastRuntime = nowTimeTS;

            if (this.OnMeridianlDoEffect != null)
            {
                this.OnMeridianlDoEffect(this, () => {
                    XNumber exp = NowEffValue * (XNumber)Time;
                    MainScene ms = SceneMgr.Instance.Current as MainScene;
                    ms.AddLevelExp(exp);
                });
            }
            else
            {
                XNumber exp = NowEffValue * (XNumber)Time;
                MainScene ms = SceneMgr.Instance.Current as MainScene;
                ms.AddLevelExp(exp);
            }
        }
    }

    /// <summary>
    /// Gated only by health and unlocked skills; CanEvolve carries the level condition. Level 1000
    /// with no evolves becomes evolve 1, cap 2000, Level 1001. Skill effects stay applied, matching
    /// the per-cycle pass in m_resetSkills, while skills relock for the new cycle.
    /// </summary>
    public void Evolve()
    {
        if (this.IsHurt)
        {
            return;
        }
        if (this.lockSkillIndex < this.Skills.Count)
        {
            return;
        }

        this.evolve_count++;
        m_config.Set<int>("evolve_count", this.evolve_count);

        this.lockSkillIndex = 0;
        m_config.Set<int>("lock_skill_index", this.lockSkillIndex);

        this.EvolveLevel = m_evolve_level * (this.evolve_count + 1);
        for (int i = 0; i < this.Skills.Count; i++)
        {
            this.Skills[i].IsLock = true;
        }
        this.Level = this.Level + 1;
        m_calcInfo();
        if (OnMeridianlLevelUp != null)
        {
            OnMeridianlLevelUp(this.Info);
        }
        if (OnMeridianlEvolve != null)
        {
            OnMeridianlEvolve(this);
        }
    }

    /// <summary>
    /// Uses the recovery length last computed while hurt, such as at construction, and removes all
    /// skill effects.
    /// </summary>
    public void Hurt()
    {
        if (IsHurt)
        {
            return;
        }
        this.IsHurt = true;
        this.hurtTS = DateTimeManager.Now;
        this.m_config.Set<long>("hurtTS", this.hurtTS);
        this.RecoverTime = this.hurtTS + max_recover_tiem;
        NowEffValue = 0;
        this.m_resetSkills(false);
        if (this.OnHurt != null)
        {
            this.OnHurt(this.Info);
        }
    }

    /// <summary>
    /// Clears the stored timestamp, re-adds skill effects and refreshes derived values.
    /// </summary>
    public void Recover()
    {
        if (!this.IsHurt)
        {
            return;
        }
        this.IsHurt = false;
        this.hurtTS = 0;
        this.m_config.Set<long>("hurtTS", 0);
        this.RecoverTime = 0;
        this.m_resetSkills(true);
        m_calcInfo();

        if (this.OnRecover != null)
        {
            this.OnRecover(this.Info);
        }
    }

    /// <summary>
    /// Resets to a locked, unevolved state and writes the counters back; no events fire and derived
    /// values stay until the next m_calcInfo.
    /// </summary>
    public void Clear()
    {
        this.Level = 0;
        this.IsLock = true;
        this.IsHurt = false;
        this.lockSkillIndex = 0;
        this.evolve_count = 0;
        this.EvolveLevel = m_evolve_level;
        for (int i = 0; i < this.Skills.Count; i++)
        {
            this.Skills[i].IsLock = true;
        }
        this.m_config.Set<long>("hurtTS", 0);
        this.m_config.Set<int>("lock_skill_index", 0);
        this.m_config.Set<int>("evolve_count", 0);
    }
}
