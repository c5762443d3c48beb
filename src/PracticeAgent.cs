/*
 * Computes each practice tap from player attributes and a random crit roll, and derives a
 * per-second rate from recent manual taps. A run can reroll CritType and CritValue first, then
 * multiplies freshly read base power by 1 + CritValue, stores the product in RunResult and raises
 * OnRun; manual runs are also logged with a timestamp. UpdateRunRate is called separately and
 * turns that log into Rate and RunSpeed.
 */
using System;
using System.Collections.Generic;

public class PracticeAgent:PracticeInfo
{

    public PracticeInfo Info
    {
        get { return this; }
    }
    public Action<PracticeInfo> OnInfoUpdate;
    public Action<PracticeInfo> OnRun;

    /// <summary>
    /// Player.Current must exist before construction, because UpdateInfo reads its attributes;
    /// OnInfoUpdate is still null at this point, so no callback fires.
    /// </summary>
    public PracticeAgent()
    {
        UpdateInfo();
    }

    /// <summary>
    /// The crit_chance value selects one of three tiers. Below 1 it is used directly as a
    /// probability. From 1 to under 10 the chance is rate²/100 (5 gives 0.25), with type 1 on a
    /// miss. From 10 to under 100 the chance is rate/100. A value of 100 or more matches no branch
    /// and leaves the previous CritType and CritValue unchanged.
    /// </summary>
    private void m_checkCrit()
    {
        var attributeGroup = Player.Current.AttributeSet;
        float critRate = (float)attributeGroup.Get("crit_chance");
        float critBaseValue = (float)attributeGroup.Get("crit_value");
        if(critRate < 1)
        {
            float rand = UnityEngine.Random.value;
            var b = rand <= critRate;
            if(b)
            {
                CritType = 1;
                CritValue = critBaseValue * UnityEngine.Random.Range(0.5f, 1);
            }
            else
            {
                CritType = 0;
                CritValue = 0;
            }
        }
        else if (critRate < 10)
        {
            float rand = UnityEngine.Random.value;
            critRate = critRate * critRate * 0.01f;
            var b = rand <= critRate;
            var rate = UnityEngine.Random.Range(2.0f, 5.0f);
            if(b)
            {
                CritType = 2;
                CritValue = critBaseValue * critBaseValue * rate;
            }
            else
            {
                CritType = 1;
                CritValue = critBaseValue * UnityEngine.Random.Range(0.5f, 1);
            }
        }
        else if (critRate < 100)
        {
            float rand = UnityEngine.Random.value;
            critRate = critRate * 0.01f;
            var b = rand <= critRate;
            if(b)
            {
                CritType = 3;
                float rate = UnityEngine.Random.Range(5.0f, 10.0f);
                CritValue = critBaseValue * critBaseValue * critBaseValue * rate;
            }
            else
            {
                CritType = 2;
                float rate = UnityEngine.Random.Range(2.0f, 5.0f);
                CritValue = critBaseValue * critBaseValue * rate;
            }
        }
    }
    /// <summary>
    /// Adds practice_power to a meridian bonus. When tap_power_from_meridian is above zero it is
    /// scaled by TotalMeridianValue; otherwise its raw value is added unchanged.
    /// </summary>
    private XNumber m_getBasePower()
    {
        var attributeGroup = Player.Current.AttributeSet;
        XNumber other = 0;
        other = attributeGroup.Get("tap_power_from_meridian");
        if(other > 0)
        {
            other = MeridianCore.Instance.TotalMeridianValue * other;
        }
        string key = "practice_power";
        XNumber basePower = attributeGroup.Get(key);
        basePower += other;
        return basePower;
    }
    public void UpdateInfo()
    {
        BaseValue = m_getBasePower();
        RunResult = 0;
        if(OnInfoUpdate != null)
        {
            OnInfoUpdate(this.Info);
        }
    }
    /// <summary>
    /// Reads base power again instead of using BaseValue; a base of 100 with CritValue 0.75 yields
    /// 175.
    /// </summary>
    private XNumber m_getRunResult()
    {
        return m_getBasePower() * (CritValue + 1.0f);
    }
    /// <summary>
    /// 随机计算暴击属性
    /// 调用一次返回一次修炼结果
    /// Client调用接口
    /// </summary>
    /// <returns></returns>
    public XNumber Run()
    {
        return Run(false);
    }

    public XNumber RunAuto()
    {
        return m_run(false, true);
    }

    public XNumber Run(bool notCheckCrit)
    {
        return m_run(notCheckCrit, false);
    }
    /// <summary>
    /// With notCheckCrit set, the last crit roll is reused. Auto runs are not added to the
    /// timestamp log, so they never count toward Rate or RunSpeed.
    /// </summary>
    private XNumber m_run(bool notCheckCrit, bool bAuto)
    {
        if (!notCheckCrit)
        {
            this.m_checkCrit();
        }
        XNumber res = m_getRunResult();
        RunResult = res;
        if (!bAuto)
        {
            m_runTimes.Add(new RunInfo(UnityEngine.Time.realtimeSinceStartup, res));
        }
        if (OnRun != null)
        {
            OnRun(this.Info);
        }
        return res;
    }
    private struct RunInfo
    {
        public float time;
        public XNumber value;
        public RunInfo(float t, XNumber v)
        {
            time = t;
            value = v;
        }
    }
    private List<RunInfo> m_runTimes = new List<RunInfo>();

    /// <summary>
    /// Walks the log from newest to oldest and sums the runs from the last second. At the first
    /// older entry it removes that entry and every entry before it, which relies on entries being
    /// appended in time order. For example, BaseValue 100 with recent results 100, 175 and 100
    /// gives Rate 3.75 and RunSpeed 3.
    /// </summary>
    public void UpdateRunRate()
    {
        float time = UnityEngine.Time.realtimeSinceStartup;
        XNumber vlaue = 0;
        int speed = 0;
        for (int i = m_runTimes.Count - 1; i >= 0; i--)
        {
            var runTime = m_runTimes[i];
            var detalTime = time - runTime.time;
            if(detalTime <= 1)
            {
                vlaue += runTime.value;
                ++speed;
            }
            else
            {
                m_runTimes.RemoveRange(0, i + 1);
                break;
            }
        }
        Rate = (float)(vlaue / BaseValue);
        RunSpeed = speed;
    }
    
}
