/*
 * Runs a timed skill over a list of effect agents and shares its SkillBaseInfo record with every
 * callback. Do takes an Idle skill to Active and applies the agents, and it starts a timer when
 * ActiveTime is positive. On each tick m_checkState works out the state again from the stored
 * timestamps. The effects end when the active span runs out, and the timer stops once the cooldown
 * brings the skill back to Idle. CheckState restarts the effects or the timer when none is
 * running, and Reset locks the skill.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// This is a mutable record shared with SkillBase, which writes State, the timestamps and
/// EffectInfos into it and passes it to every callback.
/// </summary>
public class SkillBaseInfo
{
    public SkillState State;
    public int ID;
    public long Level;

    public int ActiveTime;
    public int CD;

    /// <summary>
    /// Both timestamps are read from DateTimeManager.Now. CDTS becomes ActiveTS plus ActiveTime
    /// when the active span ends.
    /// </summary>
    public long ActiveTS;
    public long CDTS;

    public EFFECTIDS[] EffectIDs;
    public EffectInfo[] EffectInfos;
}

public class SkillBase
{
    private SkillBaseInfo m_info;

    /// <summary>
    /// This stays null when no effect id yields an agent, and then Do, SetValue, SetParams and the
    /// ActiveTime setter return early.
    /// </summary>
    private EffectAgent[] m_effectAgents;

    public Action<SkillBaseInfo> OnSkillStart;
    public Action<SkillBaseInfo> OnSkillDone;

    public Action<SkillBaseInfo> OnSkillEffectUpdate;

    public Action<SkillBaseInfo> OnSkillIdle;
    public Action<SkillBaseInfo> OnSkillCD;

    public Action OnStateChange;

    public SkillBase(SkillBaseInfo skill)
    {
        m_init(skill, false);
    }

    public SkillBase(SkillBaseInfo skill, bool binfight)
    {
        m_init(skill, binfight);
    }

    public bool BInFight { get; protected set; }

    private void m_init(SkillBaseInfo skill, bool binfight)
    {
        m_info = skill;
        BInFight = binfight;

        EFFECTIDS[] ids = skill.EffectIDs;
        if (ids != null)
        {
            List<EffectAgent> eas = new List<EffectAgent>();
            for (int i = 0; i < ids.Length; i++)
            {
                EffectAgent ea;
                if (binfight)
                {
                    ea = EffectManager.GetFightAgent(ids[i]);
                }
                else
                {
                    ea = EffectManager.GetAgent(ids[i]);
                }

                if (ea != null)
                {
                    // Each agent reports its own updates through effSelfUpdate, which forwards
                    // them to OnSkillEffectUpdate.
                    ea.SelfUpdate = effSelfUpdate;
                    eas.Add(ea);
                }
            }

            if (eas.Count > 0)
            {
                m_effectAgents = eas.ToArray();
                m_info.EffectInfos = m_effectAgents;
            }
        }

        // This goes through the property setter, which also pushes the active time into each
        // agent's keep count; with no agents it writes nothing.
        ActiveTime = skill.ActiveTime;
        CD = skill.CD;
    }

    void m_doEffects()
    {
        for (int i = 0; i < m_effectAgents.Length; i++)
        {
            var ea = m_effectAgents[i];
            if (ea.KeepCount >= 0)
            {
               ea.Do();
            }
        }

        if (OnSkillStart != null)
            OnSkillStart(m_info);

        // A zero active time starts no timer, so the skill stays Active until something checks its
        // state again.
        if (m_info.ActiveTime > 0)
        {
            m_startTimer();
        }
    }

    public bool Do()
    {
        if (m_effectAgents == null)
        {
            return false;
        }

        // Only an Idle skill can start; any other state is refused.
        if (m_info.State != SkillState.Idle)
        {
            return false;
        }

        m_info.State = SkillState.Active;
        m_info.ActiveTS = DateTimeManager.Now;

        m_doEffects();

        if (OnStateChange != null)
            OnStateChange();

        return true;
    }

    /// <summary>
    /// Fires OnSkillDone and sets Idle directly, without ending the agents or cancelling the timer.
    /// </summary>
    public void Done()
    {
        if (OnSkillDone != null)
            OnSkillDone(m_info);

        m_info.State = SkillState.Idle;
    }

    /// <summary>
    /// Moves the state forward from the timestamps. With ActiveTS 1000, ActiveTime 500 and CD 300,
    /// the skill is still Active at 1400. At 1500 it becomes CD with CDTS 1500, at 1799 it is still
    /// CD, and at 1800 it is Idle.
    /// </summary>
    SkillState m_checkState()
    {
        if (m_info.State == SkillState.Lock)
        {
            return SkillState.Lock;
        }

        long now = DateTimeManager.Now;
        if (m_info.State == SkillState.Active)
        {
            long dt = m_info.ActiveTS + m_info.ActiveTime - now;
            if (dt < 1)
            {
                m_info.State = SkillState.CD;
                m_info.CDTS = m_info.ActiveTS + m_info.ActiveTime;
            }
            else
            {
                return SkillState.Active;
            }
        }

        // A skill that left Active earlier in this same call also reaches this check, so a zero CD
        // goes straight to Idle.
        if (m_info.State == SkillState.CD)
        {
            long dt2 = (long)m_info.CD + m_info.CDTS - now;
            if (dt2 >= 1)
            {
                return SkillState.CD;
            }
        }

        m_info.State = SkillState.Idle;
        return SkillState.Idle;
    }

    public void CheckState()
    {
        SkillState oldState = m_info.State;
        SkillState newState = m_checkState();

        if (newState != oldState && OnStateChange != null)
            OnStateChange();

        // A zero timer id means no timer is driving the skill. In that case an Active state
        // applies the effects again and a CD state starts the timer so the cooldown can count
        // down.
        if (m_timeID == 0)
        {
            if (newState == SkillState.Active)
            {
                m_doEffects();
            }
            else if (newState == SkillState.CD)
            {
                m_startTimer();
            }
        }
    }

    int m_timeID = 0;

    void m_startTimer()
    {
        // The previous call is cancelled first so that two timer calls never drive m_onTimer at
        // the same time.
        if (m_timeID > 0)
        {
            XTimer.CancelCall(m_timeID);
        }

        m_timeID = XTimer.FrameCall(m_onTimer, 0, 1, int.MaxValue, float.MaxValue);
    }

    /// <summary>
    /// Ends each agent and then fires OnSkillDone; the timer calls this when the active span
    /// expires.
    /// </summary>
    void m_endEffect()
    {
        if (m_effectAgents != null)
        {
            for (int i = 0; i < m_effectAgents.Length; i++)
            {
                EffectAgent eai = m_effectAgents[i];
                if (eai != null)
                {
                    eai.Done();
                }
            }
        }

        if (OnSkillDone != null)
            OnSkillDone(m_info);

    }

    void m_onTimer()
    {
        long now = DateTimeManager.Now;

        SkillState oldState = m_info.State;
        SkillState newState = m_checkState();

        // Callbacks fire only on transitions the timer sees. Leaving Active ends the effects
        // first, CD to Idle reports idle, and a skill that is still Active gets an effect update.
        if (oldState == SkillState.Active)
        {
            if (newState != SkillState.Active)
            {
                m_endEffect();
                if (newState == SkillState.CD)
                {
                    if (OnSkillCD != null)
                        OnSkillCD(m_info);
                }
                else if (newState == SkillState.Idle)
                {
                    if (OnSkillIdle != null)
                        OnSkillIdle(m_info);
                }
            }
            else
            {
                UpdateEffect();
            }
        }
        else if (oldState == SkillState.CD)
        {
            if (newState == SkillState.Idle)
            {
                if (OnSkillIdle != null)
                    OnSkillIdle(m_info);
            }
        }

        // Reaching Idle cancels the timer and zeroes its id, which lets CheckState start it again
        // later.
        if (newState == SkillState.Idle)
        {
            if (m_timeID > 0)
            {
                XTimer.CancelCall(m_timeID);
                m_timeID = 0;
            }
        }

        if (oldState != newState)
        {
            if (OnStateChange != null)
            {
                OnStateChange();
            }
        }
    }

    public void SetValue(EFFECTIDS effid, XNumber value)
    {
        if (m_effectAgents == null)
        {
            return;
        }

        for (int i = 0; i < m_effectAgents.Length; i++)
        {
            var ea = m_effectAgents[i];
            if (ea.ID == effid)
            {
                // An agent whose keep count is zero or less is undone and applied again so the new
                // value takes effect at once; otherwise only its value is replaced.
                if (ea.KeepCount <= 0)
                {
                    ea.UnDo();
                    ea.SetValue(value);
                    ea.Do();
                }
                else
                {
                    ea.SetValue(value);
                }
            }
        }
    }

    public void SetParams(EFFECTIDS effid, params object[] p)
    {
        if (m_effectAgents == null)
        {
            return;
        }

        for (int i = 0; i < m_effectAgents.Length; i++)
        {
            var ea = m_effectAgents[i];
            if (ea.ID == effid)
            {
                ea.SetParam(p);
            }
        }

    }

    public int ActiveTime
    {
        get
        {
            return m_info == null ? 0 : m_info.ActiveTime;
        }

        set
        {
            if (m_effectAgents == null)
            {
                return;
            }

            if (m_info != null)
            {
                m_info.ActiveTime = value;
            }

            for (int i = 0; i < m_effectAgents.Length; i++)
            {
                var ea = m_effectAgents[i];
                ea.SetKeepCount(value);
            }
        }
    }

    public int CD
    {
        get
        {
            return m_info == null ? 0 : m_info.CD;
        }

        set
        {
            if (m_info != null)
            {
                m_info.CD = value;
            }
        }
    }

    public void SetParams(params object[] p)
    {
        if (m_effectAgents == null)
        {
            return;
        }

        if (p == null)
        {
            return;
        }

        for (int i = 0; i < m_effectAgents.Length; i++)
        {
            EffectAgent ea = m_effectAgents[i];
            ea.SetParam(p);
        }
    }

    /// <summary>
    /// CD and ActiveTime are zeroed through their setters, so the agents' keep counts become zero.
    /// The skill is then locked, and Do refuses it until the state is set back to Idle.
    /// </summary>
    public void Reset()
    {
        CD = 0;
        ActiveTime = 0;

        if (m_info != null)
        {
            m_info.State = SkillState.Lock;
            m_info.ActiveTS = 0;
            m_info.CDTS = 0;
            m_info.Level = 0;
        }

        if (m_timeID > 0)
        {
            XTimer.CancelCall(m_timeID);
        }

        m_timeID = 0;
    }

    private void UpdateEffect()
    {
        bool hasUpdate = false;
        if (m_effectAgents != null)
        {
            for (int i = 0; i < m_effectAgents.Length; i++)
            {
                var ea = m_effectAgents[i];
                // Update is called before the OR, so every agent updates even after an earlier one
                // has reported a change.
                hasUpdate = ea.Update() || hasUpdate;
            }
        }

        if (OnSkillEffectUpdate != null && hasUpdate)
            OnSkillEffectUpdate(m_info);
    }

    void effSelfUpdate()
    {
        if (OnSkillEffectUpdate != null)
            OnSkillEffectUpdate(m_info);
    }
}
