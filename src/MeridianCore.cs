/*
 * Keeps one MeridianAgent for each row of the meridian config table and forwards each agent's
 * events to the public Action hooks and to MessageCenter messages. The rows are what get saved,
 * and they are rebuilt on every load. Until loadSaveString has run, the agent list is empty, so
 * every lookup returns null and every operation does nothing. Once loaded, a repeating XTimer
 * ticks the agents. Each player action finds the agent by id, checks its state, pays dao (or pills
 * or gold to heal) through Player.Current, and only then changes the agent.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 经脉: one MeridianAgent a row of Config/meridian. The agents keep their level, evolve count,
/// unlocked skill index and hurt time in their own config rows, which are what is saved.
/// </summary>
public class MeridianCore : Singleton<MeridianCore>, IArchive
{
    public Action<MeridianInfo> OnMeridianUnlock;
    public Action<MeridianInfo> OnMeridianHurt;
    public Action<MeridianInfo> OnMeridianRecover;
    /// <summary>
    /// The second argument is the continuation the agent waits for; a listener must call it.
    /// </summary>
    public Action<MeridianInfo, Action> OnMeridianDoEffect;

    /// <summary>
    /// Holds the rows from CloneAll, which load fills and save writes out. It stays empty until the
    /// first load.
    /// </summary>
    MeridianConfig[] m_configs = new MeridianConfig[0];
    List<MeridianAgent> m_agents = new List<MeridianAgent>();
    /// <summary>
    /// Set to the configs' version at load and passed by ref to CoreArchive.SaveData.
    /// </summary>
    int m_saveVersion = -1;
    /// <summary>
    /// Stays -1 until the first load starts a timer.
    /// </summary>
    int m_timer = -1;

    public MeridianCore()
    {
        // Both messages are registered up front, because MessageCenter.SendMessage drops a message
        // that was never registered and has no listeners.
        MessageCenter.Instance.RegisterMessage("Meridian_Level_Up");
        MessageCenter.Instance.RegisterMessage("Meridian_Unlock");
    }

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "Meridian";
    }

    public string getSaveString()
    {
        return CoreArchive.ToString(m_configs);
    }

    public object getSaveData(bool noVersion = false)
    {
        return CoreArchive.SaveData(this, CoreArchive.Version(m_configs), ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        // If CloneAll returns null, this falls back to an empty array, so the loop below builds no
        // agents instead of failing.
        m_configs = Configs<MeridianConfigs, MeridianConfig>.Instance.CloneAll() ?? new MeridianConfig[0];
        CoreArchive.Load(m_configs, data);
        // Without this clear, a second load would add a second set of agents.
        m_agents.Clear();
        for (int i = 0; i < m_configs.Length; i++)
        {
            MeridianAgent agent = new MeridianAgent(m_configs[i]);
            agent.OnMeridianlLevelUp = (info) => MessageCenter.Instance.SendMessage(info, "Meridian_Level_Up", info);
            agent.OnMeridianlUnlock = (info) =>
            {
                MessageCenter.Instance.SendMessage(info, "Meridian_Unlock", info);
                if (OnMeridianUnlock != null) OnMeridianUnlock(info);
            };
            // With no OnMeridianDoEffect listener, done runs at once so the agent's effect still
            // completes.
            agent.OnMeridianlDoEffect = (info, done) =>
            {
                if (OnMeridianDoEffect != null) OnMeridianDoEffect(info, done);
                else done();
            };
            agent.OnHurt = (info) => { if (OnMeridianHurt != null) OnMeridianHurt(info); };
            agent.OnRecover = (info) => { if (OnMeridianRecover != null) OnMeridianRecover(info); };
            m_agents.Add(agent);
        }
        m_saveVersion = CoreArchive.Version(m_configs);
        // Cancels the timer from an earlier load so repeated loads never run two tick loops.
        XTimer.CancelCall(m_timer);
        m_timer = XTimer.RepeatCall(m_onTimer, 1, 0.2f);
        return true;
    }
    //------------------------------------------

    /// <summary>
    /// The meridians cultivate on their own in the main scene; a hurt one heals when its time is up.
    /// </summary>
    void m_onTimer()
    {
        // Cultivation pauses outside the main scene and while the game is not running.
        if (Game.Instance == null || !Game.Instance.IsRunning || !(SceneMgr.Instance.Current is MainScene))
            return;
        long now = DateTimeManager.Now;
        for (int i = 0; i < m_agents.Count; i++)
        {
            MeridianAgent a = m_agents[i];
            if (a.IsLock)
                continue;
            // A hurt meridian whose time has passed heals before RunEffect, in the same tick.
            if (a.IsHurt && a.RecoverTime <= now)
                a.Recover();
            a.RunEffect(now);
        }
    }

    /// <summary>
    /// Interval factor of the meridian cycle: 1 when idle, smaller (faster) the faster the player practises.
    /// </summary>
    public float RunRate
    {
        get
        {
            MainScene ms = SceneMgr.Instance.Current as MainScene;
            float rate = (ms != null && ms.PracticeInfo != null) ? ms.PracticeInfo.Rate : 0;
            // Negative rates are clamped to 0. For example, with rate 2 and a constant of 0.5, the
            // result is 1/(1+2*0.5) = 0.5, half the idle interval.
            return 1f / (1f + Math.Max(0, rate) * Player.Current.GameConst.Get<float>("practice_to_meridian_run_speed"));
        }
    }

    public XNumber TotalMeridianValue
    {
        get
        {
            XNumber total = 0;
            for (int i = 0; i < m_agents.Count; i++)
            {
                // Locked and hurt meridians add nothing to the total.
                if (!m_agents[i].IsLock && !m_agents[i].IsHurt)
                    total += m_agents[i].NowEffValue;
            }
            return total;
        }
    }

    public MeridianInfo[] GetAllMeridianInfo()
    {
        return m_agents.ToArray();
    }

    public MeridianInfo Get(long id)
    {
        // Returns null when no agent has the id.
        return m_agents.Find((a) => a.ID == id);
    }

    MeridianAgent m_get(long id)
    {
        return m_agents.Find((a) => a.ID == id);
    }

    /// <summary>
    /// A thunder strike hurts one meridian that is learned and whole; null when there is none.
    /// </summary>
    public MeridianInfo RandomHurt()
    {
        List<MeridianAgent> list = m_agents.FindAll((a) => !a.IsLock && !a.IsHurt);
        if (list.Count == 0)
            return null;
        // Picks uniformly among the candidates. Range's upper bound is exclusive for ints, so the
        // index stays in the list.
        MeridianAgent agent = list[UnityEngine.Random.Range(0, list.Count)];
        agent.Hurt();
        return agent;
    }

    bool m_costDao(XNumber cost, string type)
    {
        return Player.Current.CostDao(cost, this, type);
    }

    public void Unlock(long id, Action cb)
    {
        MeridianAgent a = m_get(id);
        // The checks short-circuit, so dao is charged only for an existing locked meridian.
        // Unlocking costs its LevelUpCost.
        if (a == null || !a.IsLock || !m_costDao(a.LevelUpCost, "meridian_unlock"))
            return;
        a.Unlock(cb);
    }

    public void LevelUp(long id, int addLevel, Action cb)
    {
        MeridianAgent a = m_get(id);
        // A level cannot pass EvolveLevel. addLevel below 1 is rejected before any dao is spent.
        if (a == null || a.IsLock || a.IsHurt || addLevel < 1 || a.Level >= a.EvolveLevel)
            return;
        if (!m_costDao(a.GetCostLevelUp(addLevel), "meridian_levelup"))
            return;
        a.LevelUp(addLevel);
        if (cb != null) cb();
    }

    public void UnlockSkill(long id, Action<int> cb)
    {
        MeridianAgent a = m_get(id);
        if (a == null || !a.CanUnlockSkill || !m_costDao(a.UnlockSkillCost, "meridian_skill"))
            return;
        a.UnlockSkill(cb);
    }

    public void Evolve(long id, Action cb)
    {
        MeridianAgent a = m_get(id);
        if (a == null || !a.CanEvolve || !m_costDao(a.EvolveCost, "meridian_evolve"))
            return;
        a.Evolve();
        if (cb != null) cb();
    }

    /// <summary>
    /// Levels up every learned meridian in turn, one level a step, while the dao lasts.
    /// up: from the first meridian down; otherwise from the last one up.
    /// </summary>
    public void LevelUpAll(bool up, Action cb)
    {
        bool done = false;
        // Passes repeat until a whole pass levels nothing, so dao is spread one level per meridian
        // per pass. For example, with two meridians costing 10 each and 25 dao, the first pass
        // raises both and leaves 5. The next pass finds nothing affordable, so the loop ends.
        for (bool any = true; any;)
        {
            any = false;
            for (int n = 0; n < m_agents.Count; n++)
            {
                MeridianAgent a = m_agents[up ? n : m_agents.Count - 1 - n];
                // A meridian waiting for its skill unlock is skipped here; UnlockSkillAll handles
                // it.
                if (a.IsLock || a.IsHurt || a.Level >= a.EvolveLevel || a.CanUnlockSkill)
                    continue;
                // Comparing with CurDao first skips unaffordable meridians without calling
                // CostDao.
                if (a.LevelUpCost > Player.Current.CurDao || !m_costDao(a.LevelUpCost, "meridian_levelup"))
                    continue;
                a.LevelUp(1);
                any = done = true;
            }
        }
        if (done && cb != null) cb();
    }

    public void UnlockSkillAll(bool up, Action cb)
    {
        bool done = false;
        for (int n = 0; n < m_agents.Count; n++)
        {
            MeridianAgent a = m_agents[up ? n : m_agents.Count - 1 - n];
            // Unlike LevelUpAll, this drains one meridian's skill unlocks completely before moving
            // to the next.
            while (a.CanUnlockSkill && a.UnlockSkillCost <= Player.Current.CurDao && m_costDao(a.UnlockSkillCost, "meridian_skill"))
            {
                a.UnlockSkill(null);
                done = true;
            }
        }
        if (done && cb != null) cb();
    }

    public void EvolveAll(bool up, Action cb)
    {
        bool done = false;
        for (int n = 0; n < m_agents.Count; n++)
        {
            MeridianAgent a = m_agents[up ? n : m_agents.Count - 1 - n];
            // At most one evolve per meridian per call.
            if (a.CanEvolve && a.EvolveCost <= Player.Current.CurDao && m_costDao(a.EvolveCost, "meridian_evolve"))
            {
                a.Evolve();
                done = true;
            }
        }
        if (done && cb != null) cb();
    }

    //---------------------------------recover
    /// <summary>
    /// 清除冷却丹: the goods that heal a hurt meridian, clear a skill cooldown or a visit cooldown.
    /// </summary>
    public GoodsItem ClearCDDan
    {
        get { return GoodsManager.Instance.Get(PlayerSkillCore.ClearCDDanID); }
    }

    /// <summary>
    /// Gold for healing now: GameFormula's price per hour left.
    /// </summary>
    public int GetRecoverCost(long id)
    {
        MeridianAgent a = m_get(id);
        if (a == null || !a.IsHurt)
            return 0;
        // The price comes from the meridian's index and the time left until RecoverTime.
        return GameFormula.Meridian_CostRecover(a.index, a.RecoverTime - DateTimeManager.Now);
    }

    /// <summary>
    /// One pill heals a meridian.
    /// </summary>
    public XNumber getClearCDDanCost(long id)
    {
        // The id is not used: one pill is always the cost.
        return 1;
    }

    /// <summary>
    /// pay 1: with pills, 0: with gold.
    /// </summary>
    public void Recover(long id, int pay, Action cb)
    {
        MeridianAgent a = m_get(id);
        if (a == null || !a.IsHurt)
            return;
        // Any pay value other than 1 pays with gold.
        if (pay == 1)
        {
            GoodsItem dan = ClearCDDan;
            // The pill is taken before healing. If the warehouse cannot delete it, nothing
            // changes.
            if (dan == null || !Player.Current.Warehouse.Del(dan.ID, getClearCDDanCost(id)))
                return;
        }
        else if (!Player.Current.CostGold(GetRecoverCost(id), this, "meridian_recover"))
        {
            return;
        }
        // Reached only after payment succeeds; cb runs only on success.
        a.Recover();
        if (cb != null) cb();
    }
}
