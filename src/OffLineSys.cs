/*
 * Estimates what the player earned while away and lets them claim it. The constructor or
 * BeginCheck records a start timestamp in milliseconds. CalcOfflineDao then turns the elapsed
 * seconds, capped at one day, into dao by simulating progress on a LevelCtrl built from the
 * player's saved level state. It runs first through the part of the absence covered by the
 * all-skill-CD buff, then through the rest. Level and process callbacks fired during that
 * simulation count levels and accumulate rewards. A Get* method pays out, applies its multiplier
 * only to the non-buff dao, and resets the state so a new check can start.
 */
using System;
using UnityEngine;

// 离线系统
public class OffLineSys
{
    /// <summary>
    /// Created lazily by Instance and dropped by Clear; the next access rebuilds it, which re-reads
    /// the config values and the player's last play time.
    /// </summary>
    static OffLineSys _instance;

    // 离线奖励
    public LevelReward Reward;

    /// <summary>
    /// Level simulator shared by both calculation phases and by the callbacks; the boss branches
    /// replace it, so later steps always work on the current controller.
    /// </summary>
    private LevelCtrl m_newLevel;

    private OffLineSys()
    {
        MessageCenter.Instance.RemoveListener("VIP_OnLoad", m_OnVipLoad);
        MessageCenter.Instance.RemoveListener("VIP_OnLevel", m_OnVipLoad);
        DefFactor = 1;

        var cfg = Player.Current.GameConst;

        // 离线低级丹
        LowDanID = cfg.Get<long>("offline_dan_lowid");
        // A missing goods entry leaves the factor at 0; a non-integer EffectValue also gives 0,
        // because TryParse writes 0 on failure.
        var goods = GoodsManager.Instance.Get(LowDanID);
        if (goods != null)
        {
            var c = goods.EffectValue;
            int f = 0;
            int.TryParse(c, out f);
            LowDanFactor = f;
        }

        // 仙力圆满丹
        HighDanID = cfg.Get<long>("offline_dan_hightid");
        var goods2 = GoodsManager.Instance.Get(HighDanID);
        if (goods2 != null)
        {
            var c = goods2.EffectValue;
            int f = 0;
            int.TryParse(c, out f);
            HighDanFactor = f;
        }

        //离线增幅价格gold
        GoldCost = cfg.Get<int>("offline_gold_cost");
        //离线增幅倍率gold
        GoldFactor = cfg.Get<int>("offline_gold_factor");

        // Milliseconds, since CalcOfflineDao divides differences by 1000; a value of zero or below
        // disables calculation.
        LastCheckTS = Player.Current.LastPlayTimeTS;

        MessageCenter.Instance.AddListener("VIP_OnLoad", m_OnVipLoad);
        MessageCenter.Instance.AddListener("VIP_OnLevel", m_OnVipLoad);
        // The buff handler saves the buff's end time so a later CalcOfflineDao can split the
        // offline time.
        MessageCenter.Instance.AddListener("Buff_OnStart", m_OnSkillCDBuff);
    }

   
    public static OffLineSys Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new OffLineSys();
            }

            return _instance;
        }
    }

    public long OffLineTime
    {
        get; private set;
    }

    public long LastCheckTS
    {
        get; private set;
    }

    public long SkillCDBuffTime
    {
        get; private set;
    }

    // 离线修仙derivative
    public XNumber OffLineDao
    {
        get; private set;
    }

    // 技能CD buff修仙derivative
    public XNumber SKillCDBuffDao
    {
        get; private set;
    }

    // VIP提供修仙derivative
    public XNumber VipRate
    {
        get; private set;
    }

    // 增加几级
    public int AddLevel
    {
        get; private set;
    }

    // 增加几个process
    public int AddProcess
    {
        get; private set;
    }

    // 只有离线时间，没有技能CD buff
    private bool m_onlyOffline(float offlineTime)
    {
        if (offlineTime <= 0)
        {
            return false;
        }

        var scene = SceneMgr.Instance.Current as MainScene;

        if (scene == null)
        {
            return false;
        }

        // Progress per second: meridian value plus base practice, scaled by AutoPractieSpeed only
        // while MoonLeftDay is positive.
        XNumber totalMeridian = MeridianCore.Instance.TotalMeridianValue;
        XNumber autoPracticeRate = scene.PracticeInfo.BaseValue;

        if(VipCore.Instance.MoonLeftDay>0)
        {
            totalMeridian += autoPracticeRate * ((XNumber)VipCore.Instance.AutoPractieSpeed);
        }
        else
        {
            totalMeridian += autoPracticeRate;
        }

        if (totalMeridian <= 0)
        {
            return false;
        }

        XNumber totalAmt = (XNumber)offlineTime;
        XNumber daoAmt = (XNumber)0;
        var tempLevel = m_newLevel;
        // Flat bonus only for absences over 1800 s, based on the whole OffLineTime and the Dao of
        // the level this phase starts on; 3600 s gives 45 × Dao.
        XNumber offLineDao = (OffLineTime > 1800) ? ((XNumber)(OffLineTime / 80f) * tempLevel.Dao) : (XNumber)0;
        while (totalAmt > 0)
        {
            // Seconds to finish one process, with 0.5 added; for example, Exp 1000 at rate 10
            // costs 100.5 s.
            XNumber cost = tempLevel.Exp / totalMeridian + (XNumber)0.5;

            // A boss that needs more than 600 s is not fought. The controller is rebuilt at the
            // same level and max process with true in the third slot, and no time is spent.
            if (tempLevel.IsBoss && cost > 600)
            {
                m_newLevel = new LevelCtrl(tempLevel.Level, tempLevel.MaxProcess, true, 0, 0);
                m_newLevel.OnLevelEnd = _onEndLevel;
                m_newLevel.OnProcessEnd = _onEndProcess;
                tempLevel = m_newLevel;
            }
            else
            {
                if (cost > 7200)
                {
                    cost = 7200;
                }

                if (cost < 1)
                {
                    cost = 1;
                }

                // Trace with 250 s at 100.5 per process: two whole processes each bank full Dao
                // and pass their whole Exp to AddExp, which lets callbacks advance the level,
                // leaving 49 s.
                if (totalAmt > cost)
                {
                    totalAmt -= cost;
                    daoAmt += tempLevel.Dao;
                    tempLevel.AddExp(tempLevel.Exp);
                }
                else
                {
                    // The last partial process earns a prorated share, here 49/100.5 of Dao, and
                    // the loop ends.
                    daoAmt += tempLevel.Dao / cost * totalAmt;
                    break;
                }
            }
        }

        // Floored before the VIP multiplier, and assigned rather than added.
        OffLineDao = XNumber.Floor(daoAmt + offLineDao) * VipRate;
        return OffLineDao > 0;
    }

    // 技能CD buff计算【这里有优化激进的算法】
    private bool m_skillcdBuff(float skillcdBuffLeftTime)
    {
        if (skillcdBuffLeftTime <= 0)
        {
            return false;
        }

        var scene = SceneMgr.Instance.Current as MainScene;

        if (scene == null)
        {
            return false;
        }

        // 技能CD buff计算
        XNumber totalMeridian = MeridianCore.Instance.TotalMeridianValue;  
        int auto_pratice_rate =0;
        XNumber d_uint = scene.PracticeInfo.BaseValue;

        if (VipCore.Instance.MoonLeftDay > 0)
        {
            auto_pratice_rate = VipCore.Instance.AutoPractieSpeed;
        }

        var tempLevel = m_newLevel;
        var kbzz = PlayerSkillCore.Instance.GetSkill(10001);
        var fwst = PlayerSkillCore.Instance.GetSkill(10002);
        var kszf = PlayerSkillCore.Instance.GetSkill(10003);
        var sdxx = PlayerSkillCore.Instance.GetSkill(10004);
        var pxls = PlayerSkillCore.Instance.GetSkill(10005);
        var bsjl = PlayerSkillCore.Instance.GetSkill(10006);
        var crit_chance = Player.Current.AttributeSet.Get("crit_chance");
        
        while (skillcdBuffLeftTime > 0)
        {
            // Rates are rebuilt each iteration from the unmodified base values, so the skill
            // multipliers below do not compound across processes.
            XNumber need_derivat = d_uint, need_meridian = totalMeridian, need_pracrate = totalMeridian, need_exp = tempLevel.Exp;
            float preUseTime = float.MaxValue;
            int auto_pratice = auto_pratice_rate;

            //机缘+++++炼气：悟道增加
            if (pxls.IsLock==false)
            {
                need_derivat *= (1 + pxls.NowEffValue);
            }

            //叩悟增加
            if (kszf.IsLock == false)
            {
                need_derivat *= (1 + crit_chance * kszf.NowEffValue);
            }

            // 运转速率
            if (sdxx.IsLock == false)
            {
                var rate_not = MeridianCore.Instance.RunRate;
                if (rate_not != 0) 
                {
                    need_meridian /= (XNumber)rate_not;
                }
            }

            // 符文增加
            if (fwst.IsLock == false)
            {
                auto_pratice += (int)fwst.NowEffValue;
            }
            
            // 气海灵芝
            if (kbzz.IsLock==false)
            {
                // Total rate is meridian plus the boosted dao unit times auto practice, plus
                // kbzz's effect spread over its ActiveTime, or plus 1 while kbzz is locked.
                need_pracrate = need_meridian + need_derivat * (auto_pratice + (kbzz.NowEffValue / (XNumber)kbzz.ActiveTime));
            }
            else
            {
                need_pracrate = need_meridian + need_derivat * (auto_pratice + 1);
            }

            preUseTime = (float)(need_exp / need_pracrate);
                 
            if(preUseTime<1)
            {
                preUseTime = 1;
            }

            // While the buff is active, the boss cutoff is tighter, at 30 s instead of 600.
            if (tempLevel.IsBoss && preUseTime > 30)
            {
                m_newLevel = new LevelCtrl(m_newLevel.Level, m_newLevel.MaxProcess, true, 0, 0);
                m_newLevel.OnLevelEnd = _onEndLevel;
                m_newLevel.OnProcessEnd = _onEndProcess;
                tempLevel = m_newLevel;
            }
            else
            {
                // 额外process时间
                long skill_proc_time = 0;
                bool is_resttime_calc_times = false;
                XNumber do_not_calc_skill_dao = XNumber.Zero;

                // Unlike m_onlyOffline, the final partial process adds no prorated Dao here; only
                // the bsjl bonus below can pay for it.
                if (skillcdBuffLeftTime > preUseTime)
                {
                    skillcdBuffLeftTime -= preUseTime;
                    SKillCDBuffDao += tempLevel.Dao;
                    tempLevel.AddExp(tempLevel.Exp);
                }
                else
                {
                    // Process 内 计算余数
                    skill_proc_time = ((long)skillcdBuffLeftTime) * auto_pratice;
                    is_resttime_calc_times = true;
                }

                // 机缘+++++：机缘和命运增加
                if (bsjl.IsLock==false)
                {
                    var holdgas = bsjl.NowEffValue.ToValue();// 特殊处理-自身携带%
                    // The bsjl bonus per process is Dao × (truncated preUseTime × auto_pratice ×
                    // 0.01 + holdgas); for example, 30 s at auto 2 gives Dao × (0.6 + holdgas).
                    skill_proc_time = (long)preUseTime * auto_pratice;
                    do_not_calc_skill_dao = tempLevel.Dao * (XNumber)(skill_proc_time * 0.01 + holdgas);
                    SKillCDBuffDao += do_not_calc_skill_dao;
                }

                if (is_resttime_calc_times)
                {
                    break;
                }
            }
        }

        // Accumulated straight into the property, without VipRate.
        return SKillCDBuffDao > 0;
    }

    // 每级结束回调
    private void _onEndProcess(LevelInfo info)
    {
        AddProcess += 1;
     
        if (m_newLevel != null)
        {
            m_newLevel.NewProcess();
        }
    }

    // 每level结束回调
    private void _onEndLevel(LevelInfo info, LevelReward reward)
    {
        AddLevel += 1;
        AddProcess = 0;

        // The phase array takes the length of the first non-null reward phase and is summed
        // element-wise after that.
        Reward.gold += reward.gold;
        Reward.immortal += reward.immortal;
        if (reward.phase != null)
        {
            if (Reward.phase == null)
            {
                Reward.phase = new long[reward.phase.Length];
            }

            for (int i = 0; i < reward.phase.Length; i++)
            {
                Reward.phase[i] += reward.phase[i];
            }
        }

        if (m_newLevel != null)
        {
            m_newLevel.NewLevel();
        }
    }

    /// <summary>
    /// Returns true only when some dao was computed; in that case the simulated level and rewards
    /// are handed to the main scene.
    /// </summary>
    public bool CalcOfflineDao()
    {
        if (LastCheckTS <= 0)
        {
            return false;
        }

        // Pending unclaimed dao blocks recalculation, so it cannot be overwritten.
        if (OffLineDao > 0 || SKillCDBuffDao >0)
        {
            return false;
        }

        OffLineDao = 0;
        SKillCDBuffDao = 0;

        var scene = SceneMgr.Instance.Current as MainScene;

        if (scene == null)
        {
            Debug.Log("CalcOfflineDao  MainScene is null");
            return false;
        }
      
        long now = DateTimeManager.Now;
        // Whole seconds; an absence shorter than 1 s ends here.
        OffLineTime = (now - LastCheckTS) / 1000;
        if (OffLineTime == 0)
        {
            return false;
        }

        SkillCDBuffTime = 0;
        long maxOffLineTime = 3600 * 24;
        long minOffLineTime = 120;
        if (OffLineTime > maxOffLineTime)
        {
            OffLineTime = maxOffLineTime;
        }

        // Splits OffLineTime into buff seconds and plain seconds, using the stored buff end
        // timestamp.
        long no_skillcdbuf_time = 0;

        // 处理技能CD Buf
        long skillcdbuff_end_time = (long)Player.Current.Config.Get<long>("skillcdbuff_end_ts");

        // 上次登录技能CD Buf time 还在
        if (skillcdbuff_end_time >= now)
        {
            // The buff is still running, so the whole absence counts as buff time and the plain
            // phase gets 0 s.
            SkillCDBuffTime = OffLineTime;
            no_skillcdbuf_time = 0;
        }
        else if (skillcdbuff_end_time > LastCheckTS)
        {
            // Example: leaving at T and the buff ending at T+1,200,000 ms over a 3600 s absence
            // gives 1200 buff seconds and 2400 plain seconds.
            SkillCDBuffTime = (skillcdbuff_end_time - LastCheckTS) / 1000;

            // 采用技能CD Buf计时时间
            if (SkillCDBuffTime > OffLineTime)
            {
                SkillCDBuffTime = OffLineTime;
            }

            no_skillcdbuf_time = OffLineTime - SkillCDBuffTime;
            if (no_skillcdbuf_time < 0)
            {
                no_skillcdbuf_time = 0;
            }
        }
        else
        {
            no_skillcdbuf_time = OffLineTime;
            SkillCDBuffTime = 0;
        }

        // Absences under 120 s continue only when there is buff time; then only the buff phase
        // runs.
        if (OffLineTime < minOffLineTime && SkillCDBuffTime <= 0)
        {
            Debug.Log("CalcOfflineDao  OffLineTime < minOffLineTime && SkillCDBuffTime<=0");
            return false;
        }

        // 各种奖励
        Reward = new LevelReward(); // LevelReward is a class: default() was null

        // Both phases continue on this one controller in order, so the plain phase resumes
        // wherever the buff phase stopped.
        m_newLevel = new LevelCtrl(
                          Player.Current.Level,
                          Player.Current.SavedLevelProcess,
                          Player.Current.SavedLevelFaild,
                          Player.Current.SavedLevelPhase,
                          Player.Current.SavedLevelExp
                          );

        m_newLevel.OnLevelEnd = _onEndLevel;
        m_newLevel.OnProcessEnd = _onEndProcess;

        XNumber vip_inc = Player.Current.AttributeValue("offline_dao_inc");
        // For example, offline_dao_inc 0.2 gives 1.2; it scales only the plain-phase dao.
        VipRate = 1 + vip_inc;

        bool calcskillcdbuf = m_skillcdBuff(SkillCDBuffTime);
        if (OffLineTime >= minOffLineTime)
        {
            bool calconly = m_onlyOffline(no_skillcdbuf_time);
            calcskillcdbuf |= calconly;
        }

        if (calcskillcdbuf)
        {
            // The buff dao travels in Reward.dao, while OffLineDao stays separate so that claim
            // multipliers apply only to it.
            Reward.dao = SKillCDBuffDao;
            scene.AddOfflineLevel(m_newLevel, Reward);
        }

        return calcskillcdbuf;
    }

    // 默认倍率
    public int DefFactor
    {
        get; private set;
    }

    // 低级倍率
    public long LowDanID
    {
        get; private set;
    }

    public int LowDanFactor
    {
        get; private set;
    }

    // 高级倍率
    public long HighDanID
    {
        get; private set;
    }

    public int HighDanFactor
    {
        get; private set;
    }

    // 金币价格
    public int GoldCost
    {
        get; private set;
    }

    // 金币倍率
    public int GoldFactor
    {
        get; private set;
    }

    /// <summary>
    /// Starts a new offline period at the current time, unless an earlier check still holds
    /// unclaimed dao.
    /// </summary>
    public void BeginCheck()
    {
        // 之前已经检查过
        if (LastCheckTS > 0)
        {
            // 数据没有领取，无需check
            if (OffLineDao > 0 || SKillCDBuffDao >0)
            {
                return;
            }
        }

        OffLineDao = 0;
        SKillCDBuffDao = 0;
        LastCheckTS = DateTimeManager.Now;
    }

    private void m_OnSkillCDBuff(GameMessage msg)
    {
        var tvar = msg.Sender as BuffInfo;
        if (tvar == null || tvar.EFFECTID != EFFECTIDS.EFFECT_ATTR_SKILL_ALL_CD)
        {
            return;
        }

        // Only the all-skill-CD effect is recorded; its end time is saved in the player config.
        long end_ts = tvar.UseTS + tvar.KeepTime;
        Player.Current.Config.Set<long>("skillcdbuff_end_ts", end_ts);
    }

    private void m_OnVipLoad(GameMessage msg)
    {
        if (OffLineDao == 0)
        {
            return;
        }
       
    }

    // 处理修仙
    private void m_getDao(int t)
    {
        // For example, OffLineDao 500 at factor 2 plus buff dao 300 pays 1300.
        XNumber daoAmt = OffLineDao * t + Reward.dao;

        Player.Current.AddDao(daoAmt, this, "OFFLINEREWARD");
        OffLineDao = 0;
        SKillCDBuffDao = 0;
        OffLineTime = 0;
        SkillCDBuffTime = 0;
        // -1 makes CalcOfflineDao return false until BeginCheck sets a new start time.
        LastCheckTS = -1;       
    }

    // 正常倍率
    public void GetDao(Action cb)
    {
        m_getDao(DefFactor);
        if (cb != null)
        {
            cb();
        }
    }

    // 低级丹
    public void GetDaoLowDan(Action<bool> cb)
    {
        // When there is no plain dao, the claim goes through without taking a dan; otherwise a
        // failed deletion reports false and pays nothing.
        if (OffLineDao <= 0 || Player.Current.Warehouse.Del(LowDanID, 1))
        {
            m_getDao(LowDanFactor);
            if (cb != null)
            {
                cb(true);
            }
        }
        else
        {
            if (cb != null)
            {
                cb(false);
            }
        }
    }

    // 高级圆满丹
    public void GetDaoHighDan(Action<bool> cb)
    {
        if (OffLineDao <= 0 || Player.Current.Warehouse.Del(HighDanID, 1))
        {
            m_getDao(HighDanFactor);
            if (cb != null)
            {
                cb(true);
            }
        }
        else
        {
            if (cb != null)
            {
                cb(false);
            }
        }
    }

    // 金币
    public void GetDaoGold(Action<bool> cb)
    {
        // Same rule as the dan claims, but the cost is GoldCost gold.
        if (OffLineDao <= 0 || Player.Current.SubGold(GoldCost, this, "OFFLINEEXP"))
        {
            m_getDao(GoldFactor);
            if (cb != null)
            {
                cb(true);
            }
        }
        else
        {
            if (cb != null)
            {
                cb(false);
            }
        }
    }

    public void Clear()
    {
        // Only drops the reference; the next Instance access builds a fresh object.
        _instance = null;
    }
}
