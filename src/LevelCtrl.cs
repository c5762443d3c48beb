/*
 * Runs one cultivation level as a series of progress rounds. The constructor and NewLevel set up
 * state through m_initLevelInfo, AddExp fills the current round, and CheckProcess raises
 * OnProcessEnd, or OnLevelEnd with a LevelReward on a boss round. Callers use NewProcess after a
 * round ends or fails, Retry or Cancel for a failed or running boss round, and NewLevel once the
 * boss is beaten. Update drives the boss timer and fires scheduled thunders through m_doThunder,
 * whose outcome adjusts the per-phase rewards. m_bNeedResetProcessInfo makes m_newProcess rebuild
 * level data only when a round changes type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelCtrl : LevelInfo
{
    public Action<LevelInfo, LevelReward> OnLevelEnd;  // 关 boss 完成
    public Action<LevelInfo> OnProcessEnd;  // 进度条满
    public Action<LevelInfo> OnProcessCancel;
    public Action<LevelInfo> OnProcessStart;  // 开始新进度条
    public Action<LevelInfo> OnProcessFaild;   // 真气耗尽
    public Action<LevelInfo, XNumber> OnAddExp;   // 增加经验
    public Action<ThunderInfo, MeridianInfo, long, long> OnThunder;  // 劈中回调：劈雷信息  击中的经脉   格挡的物品  level增加的阶位经验

    /// <summary>
    /// Set when the next m_newProcess must rerun m_initLevelInfo, because the round switches
    /// between normal, boss or failed, and its exp, time and thunders differ.
    /// </summary>
    private bool m_bNeedResetProcessInfo;

    /// <summary>
    /// Five slots, where slot p-1 holds the reward for phase p; rebuilt by each m_initLevelInfo and
    /// copied into LevelReward.phase.
    /// </summary>
    private List<long> m_phaseReward = new List<long>();

    public LevelCtrl(long level, int process, bool faild, int phase, XNumber exp)
    {
        for (int i = 0; i < 5; i++)
        {
            m_phaseReward.Add(0);
        }
        m_initLevelInfo(level, process, faild);
        m_setPhase(phase);
        m_bNeedResetProcessInfo = false;

        // Clamps the saved exp into 0..Exp-1 so a restored round is never already complete; e.g.
        // Exp 100 with a saved 150 starts at 99.
        if (exp < 0)
        {
            exp = 0;
        }
        if (exp >= this.Exp)
        {
            exp = this.Exp - 1;
        }
        m_newProcess(exp);
    }

    /// <summary>
    /// Values outside phases 1..5 are dropped silently; v may be negative, as m_doThunder
    /// subtracts.
    /// </summary>
    private void m_addPhaseReward(int p, long v)
    {
        if (p < 1 || p > 5)
        {
            return;
        }
        long m = m_phaseReward[p - 1] + v;
        m_phaseReward[p - 1] = m;
    }

    /// <summary>
    /// Rebuilds everything derived from level and process; the same call serves new levels and
    /// lazily reset rounds.
    /// </summary>
    private void m_initLevelInfo(long level, int process, bool faild)
    {
        if (level < 1)
        {
            level = 1;
        }
        if (process < 1)
        {
            process = 1;
        }
        AttributeGroup att = Player.Current.AttributeSet;

        this.Level = level;
        // The formula's count is shifted by level_process_add and kept at least 1, so a negative
        // attribute can shrink the round count but never to zero.
        this.MaxProcess = GameFormula.Level_MaxProcess(level);
        int maxAdd = (int)att.Get("level_process_add");
        this.MaxProcess += maxAdd;
        if (this.MaxProcess < 1)
            this.MaxProcess = 1;

        this.CurProcess = process;

        float copeParam = 1.0f;
        // A round is the boss round only when process reaches MaxProcess and faild is false; a
        // failed round at the last process becomes a plain, untimed round that stays failed.
        if (process < this.MaxProcess)
        {
            this.IsFaild = false;
            this.IsBoss = false;
        }
        else
        {
            this.IsFaild = faild;
            this.IsBoss = !faild;
        }

        this.Thunders = null;
        float daoCell = 0;

        daoCell = (float)att.Get("level_dao_inc") + (float)att.Get("dao_reward_inc");
        for (int i = 0; i < 5; i++)
        {
            m_phaseReward[i] = 0;
        }

        // Boss exp scale, e.g. base 2, all_boss_power 0.25, level_boss_exp_inc 0.5 gives 2 / 1.25
        // * 1.5 = 2.4; bossadd is floored at -0.9 so that factor never drops below 0.1.
        if (this.IsBoss)
        {
            copeParam = GameFormula.Level_CopeParam(level);
            float bossDecmy = (float)att.Get("all_boss_power");
            float bossadd = (float)att.Get("level_boss_exp_inc");
            if (bossadd < -0.9f)
            {
                bossadd = -0.9f;
            }
            copeParam = copeParam / (1 + bossDecmy) * (1 + bossadd);
            float daoInc = (float)att.Get("level_boss_dao_inc");
            daoCell += daoInc;

            float extTime = (float)att.Get("level_boss_time_add");
            // Boss rounds last 30 seconds plus the attribute bonus; non-boss rounds get 0, which
            // makes Update do nothing.
            this.LimitTime = 30 + (float)extTime;
            // Only every fifth level's boss has thunders, and each thunder's Reward is credited in
            // advance to its phase, later adjusted by m_doThunder.
            if (level % 5 == 0)
            {
                m_initThunder();
                if (Thunders != null)
                {
                    for (int i = 0; i < Thunders.Length; i++)
                    {
                        ThunderInfo thunder = Thunders[i];
                        if (thunder != null)
                        {
                            m_addPhaseReward(thunder.Phase, (int)thunder.Reward);
                        }
                    }
                }
            }
        }
        else
        {
            this.LimitTime = 0;
        }

        // Uses Phase as it stands at call time: in the constructor it is still 0, so the range
        // check ignores it, and NewLevel calls this before m_setPhase picks the new phase.
        m_addPhaseReward(this.Phase, 1);

        // Exp and Dao come last because both depend on copeParam, which stays 1 on non-boss
        // rounds.
        this.Exp = GameFormula.Level_BaseExp(level) * copeParam;
        this.CurExp = 0;
        this.Dao = GameFormula.Level_BaseDaoByExp(level, this.Exp) * (1 + daoCell);
    }

    /// <summary>
    /// Spreads tc times backwards from LimitTime in equal slots, each jittered by 20 to 80 percent
    /// of a slot. E.g. LimitTime 30, total delay 5, tc 2: usable 24, slot 24 / 4 = 6; thunder 1
    /// lands between 19.2 and 22.8, thunder 0 between 13.2 and 16.8.
    /// </summary>
    private float[] m_getThunderTime(int tc)
    {
        GameConstConfig cfg = Player.Current.GameConst;
        AttributeGroup att = Player.Current.AttributeSet;
        XNumber delay = cfg.Get<XNumber>("level_thunder_delay");
        delay += att.Get("level_thunder_delay");
        float totalTime = LimitTime - (float)delay - 1;

        float perTime = totalTime / (tc + 2);
        totalTime = LimitTime;
        float[] arr = new float[tc];
        for (int i = tc - 1; i >= 0; i--)
        {
            totalTime -= perTime;
            float ra = UnityEngine.Random.Range(0.2f,0.8f) * perTime;
            arr[i] = totalTime - ra;
        }
        return arr;
    }

    /// <summary>
    /// With no config for the level or thunder_count below 1, Thunders stays null and IsTianJie
    /// stays false.
    /// </summary>
    private void m_initThunder()
    {
        LevelNameConfig cfg = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetByLevel(this.Level);
        if (cfg == null)
        {
            return;
        }

        int thunderCount = cfg.Get<int>("thunder_count");
        if (thunderCount < 1)
        {
            return;
        }

        // A phase_value of 1 or less falls back to the formula damage for the level.
        XNumber powerBase = cfg.Get<XNumber>("phase_value");
        if (powerBase <= 1)
        {
            powerBase = GameFormula.Thunder_Damage(this.Level);
        }
        GameConstConfig c = Player.Current.GameConst;
        AttributeGroup att = Player.Current.AttributeSet;

        List<XNumber> phase_attr = new List<XNumber>();
        for (int i = 1; i <= 5; i++)
        {
            XNumber v = att.Get("phase_" + i);
            phase_attr.Add(v);
        }
        // Fills suiji with the five phases in rising order of the player's positive phase
        // attributes; each pick is marked -1 so later passes skip it. When no remaining value is
        // positive, index 0 is taken, so phase 1 can appear more than once.
        List<int> suiji = new List<int>();
        //找出最弱的阶位
        XNumber minV = XNumber.MaxValue;
        int p = 0;
        int sjyl = 0;
        //建立随机数组
        while (suiji.Count < 5)
        {
            if (phase_attr[p] > 0 && minV > phase_attr[p])
            {
                minV = phase_attr[p];
                sjyl = p;
            }
            if (p == phase_attr.Count - 1)
            {
                suiji.Add(sjyl + 1);
                phase_attr[sjyl] = -1;
                sjyl = 0;
                p = 0;
                minV = XNumber.MaxValue;
                continue;
            }
            p++;
        }
        float[] arrTime = m_getThunderTime(thunderCount);
        List<ThunderInfo> dicTHunder = new List<ThunderInfo>();
        XNumber param = c.Get<XNumber>("level_thunder_power_base");
        // Thunders cycle through suiji, so a sixth one hits the weakest phase again; power grows
        // geometrically, e.g. base 100 and level_thunder_power_base 1.5 give 100, 150, 225.
        for (int i = 0; i < thunderCount; i++)
        {
            int randomPhase = suiji[i % 5];
            float time = arrTime[i];
            XNumber power = XNumber.Ceiling(powerBase * XNumber.Pow(param, i));
            ThunderInfo info = new ThunderInfo(time, randomPhase, power);
            dicTHunder.Add(info);
        }
        this.Thunders = dicTHunder.ToArray();
    }

    public LevelInfo Info
    {
        get
        {
            return this;
        }
    }

    /// <summary>
    /// Boss completion marks the level finished and pays out; every tenth level also grants 1
    /// immortal and 1 gold.
    /// </summary>
    private void m_onProcess()
    {
        if (this.IsBoss)
        {

            this.IsFinished = true;
            
            if (OnLevelEnd != null)
            {
                OnLevelEnd(this.Info, new LevelReward{
                    dao = this.Info.Dao,
                    immortal = this.Level % 10 == 0? 1 : 0,
                    gold = this.Level % 10 == 0 ? 1 : 0,
                    phase = this.m_phaseReward.ToArray()
                });
            }
            return;
        }
        else if (OnProcessEnd != null)
        {
            OnProcessEnd(this.Info);
        }
    }

    /// <summary>
    /// Fires on every call while CurExp has reached Exp; AddExp guards its own calls against
    /// repeats.
    /// </summary>
    public void CheckProcess()
    {
        if (CurExp >= this.Exp)
        {
            m_onProcess();
        }
    }

    /// <summary>
    /// 增加经验值
    /// </summary>
    /// <param name="exp"></param>
    public void AddExp(XNumber exp)
    {
        // Once the round is full no more exp or events follow; exp past the target is kept, not
        // trimmed.
        if (CurExp >= this.Exp)
        {
            return;
        }

        CurExp += exp;
        if (OnAddExp != null)
        {
            OnAddExp(Info, exp);
        } 
        CheckProcess();
    }

    /// <summary>
    /// Only from a failed state: clearing failure before the forced rebuild lets m_initLevelInfo
    /// restore the boss round when the process is at its maximum.
    /// </summary>
    public void Retry()
    {
        if (this.IsFaild)
        {
            this.IsFaild = false;
            if (this.OnProcessCancel != null)
            {
                OnProcessCancel(this.Info);
            }
            m_bNeedResetProcessInfo = true;
            this.m_newProcess(0);
        }
    }

    /// <summary>
    /// Abandons a running boss round; the failure flag makes the rebuilt round a plain, untimed one
    /// at the same process.
    /// </summary>
    public void Cancel()
    {
        if (this.IsBoss)
        {
            this.IsFaild = true;
            if (this.OnProcessCancel != null)
            {
                OnProcessCancel(this.Info);
            }
            m_bNeedResetProcessInfo = true;
            this.m_newProcess(0);
        }
    }

    /// <summary>
    /// Marks failure without starting a round; NewProcess accepts the failed state, and the reset
    /// flag rebuilds the round there.
    /// </summary>
    private void m_copeFaild()
    {
        this.IsFaild = true;
        m_bNeedResetProcessInfo = true;
        if (this.OnProcessFaild != null)
        {
            OnProcessFaild(Info);
        }
    }

    /// <summary>
    /// Only timed rounds tick; past the limit the round fails, otherwise each unfired thunder whose
    /// time has come is resolved once.
    /// </summary>
    public void Update()
    {
        if (LimitTime <= 0)
        {
            return;
        }

        UsedTime += Time.deltaTime;
        if (IsBoss && !IsFaild && !IsFinished && UsedTime > LimitTime)
        {
            m_copeFaild();
            return;
        }
        if (IsBoss && Thunders != null && Thunders.Length > 0)
        {
            for (int i = 0; i < Thunders.Length; i++)
            {
                var t = Thunders[i];
                if (t != null && !t.Done && UsedTime >= t.Time)
                {
                    m_doThunder(t);
                    t.Done = true;
                }
            }
        }
    }

    /// <summary>
    /// Resolves a thunder in order: blocked by defence, taken by a guard item, or a roll between
    /// hurting a meridian and rewarding the phase. Defence sums the attribute of the phase GetKezhi
    /// returns for the thunder's phase, two block attributes and the body's ThunderDefend.
    /// </summary>
    private void m_doThunder(ThunderInfo td)
    {
        int tP = Configs<PhaseConfigs, PhaseConfig>.Instance.GetKezhi(td.Phase);
        AttributeGroup attr = Player.Current.AttributeSet;
        XNumber defend = attr.Get("phase_" + tP);
        XNumber allTDFD = attr.Get("pre_td_fd_phase_all");
        XNumber tdFd = attr.Get("pre_td_fd_phase_" + tP);
        XNumber bodyFd = PlayerBodyCore.Instance.ThunderDefend;
        defend = defend + allTDFD + tdFd + bodyFd;

        //天劫属性
        XNumber tdPhaseValue = attr.Get("phase_" + td.Phase);
        long damage = (long)td.Reward;
        if (damage < 1)
        {
            damage = 1;
        }
        // Power is divided by 1 + level_thunder_defand; if it stays below defence, OnThunder
        // reports the reward and m_phaseReward keeps the amount m_initLevelInfo credited.
        XNumber reduceTD = attr.Get("level_thunder_defand"); //天劫伤害降低
        //实际伤害
        XNumber realDamage = td.Power / (1 + reduceTD);

        //预判检测
        if (realDamage < defend)
        {
            if (OnThunder != null)
            {
                OnThunder(td, null, 0, damage);
            }
            return;
        }

        {
            GameConstConfig cfg = Player.Current.GameConst;
            // The guard item id is configured per thunder phase; one in the warehouse whose
            // deletion succeeds takes the hit.
            int snugg = cfg.Get<int>("thunder_defand_goods_phase_" + td.Phase);
            PlayerWarehouse store = Player.Current.Warehouse;
            XNumber goodsCount = store.Count(snugg);
            if (goodsCount > 0 && store.Del(snugg, 1) && OnThunder != null)
            {
                OnThunder(td, null, snugg, damage);
                return;
            }
        }
        float random = UnityEngine.Random.Range(1f, 100f);
        //计算击中
        MeridianInfo me = null;
        // Hit threshold is 15 plus body defence over thunder power: defence 50, power 100 gives
        // 15.5, so rolls above it hurt a random meridian, take the reward back out of the phase
        // total and report 0.
        float v = (float)(bodyFd / td.Power);
        float param = 15 + v;
        if (random > param)
        {
            me = MeridianCore.Instance.RandomHurt();
            m_addPhaseReward(td.Phase, -damage);
            damage = 0;
        }
        else
        {
            m_addPhaseReward(td.Phase, damage);
        }
        if (OnThunder != null)
        {
            OnThunder(td, me, 0, damage);
        }
    }

    /// <summary>
    /// A phase below 1 advances the current one by 1 to 3, wrapping past 5: Phase 4 plus 3 gives 7,
    /// stored as 2. Name follows the phase config, empty when none exists.
    /// </summary>
    private void m_setPhase(int phase)
    {
        if (phase < 1)
        {
            int p = this.Phase + UnityEngine.Random.Range(1, 4);
            if (p > 5)
            {
                p -= 5;
            }
            this.Phase = p;
        }
        else
        {
            this.Phase = phase;
        }


        PhaseConfig cfg = Configs<PhaseConfigs, PhaseConfig>.Instance.Get((long)this.Phase);
        if (cfg != null)
        {
            Name = cfg.Get<string>("name");
        }
        else
        {
            Name = string.Empty;
        }
    }

    /// <summary>
    /// Applies a pending rebuild before setting exp and time, since m_initLevelInfo zeroes CurExp.
    /// </summary>
    private void m_newProcess(XNumber exp)
    {
        if (m_bNeedResetProcessInfo)
        {
            m_bNeedResetProcessInfo = false;
            m_initLevelInfo(Level, CurProcess, IsFaild);
        }
        CurExp = exp;
        UsedTime = 0;
        if (OnProcessStart != null)
        {
            OnProcessStart(Info);
        }
    }

    /// <summary>
    /// Returns null unless the boss was beaten; clearing the finished flag first returns m_flag to
    /// 0 for the new level.
    /// </summary>
    public LevelInfo NewLevel()
    {
        if (!this.IsFinished)
        {
            return null;
        }

        this.IsFinished = false;

        m_initLevelInfo(this.Level + 1, 1, false);
        m_setPhase(0);
        this.m_bNeedResetProcessInfo = false;
        m_newProcess(0);
        return Info;
    }

    /// <summary>
    /// Accepts only a failed or full round on an unfinished level; process advances up to
    /// MaxProcess, and reaching it flags a rebuild so the boss round gets boss exp, time and
    /// thunders.
    /// </summary>
    public LevelInfo NewProcess()
    {
        if (!this.IsFaild && CurExp < this.Exp)
        {
            return null;
        }
        if (this.IsFinished)
        {
            return null;
        }
        if (CurProcess < this.MaxProcess)
        {
            CurProcess++;
            m_bNeedResetProcessInfo = (CurProcess == this.MaxProcess);
        }
        m_newProcess(0);
        return Info;
    }
}

/// <summary>
/// Time is seconds into the boss round; Done keeps Update from firing a thunder twice.
/// </summary>
public class ThunderInfo
{
    public bool Done;
    public ThunderInfo(float time, int phase, XNumber power)
    {
        Time = time;
        Phase = phase;
        Power = power;
        Done = false;
    }
    public float Time { get; private set; }
    public int Phase { get; private set; }
    public XNumber Power { get; private set; }
    /// <summary>
    /// Five percent of power, floored and at least 1: power 130 gives 6, power 10 gives 1.
    /// </summary>
    public XNumber Reward
    {
        get
        {
            XNumber rd = XNumber.Floor(this.Power * (XNumber)0.05);
            if (rd < 1)
            {
                rd = 1;
            }
            return rd;
        }
    }
}
