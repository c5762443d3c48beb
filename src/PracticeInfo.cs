/*
 * Holds the practice state that PracticeAgent reads and writes: base power, crit roll, last result
 * and recent rate, all settable only by subclasses.
 */
using UnityEngine;

public class PracticeInfo
{

    private int m_iCrit;
    private float m_critValue;
    private XNumber m_baseValue = 0;
    private XNumber m_runResult = 0;

    public XNumber BaseValue
    {
        get { return m_baseValue; }
        protected set { m_baseValue = value; }
    }
    /// <summary>
    /// Takes the values 0 to 3 from PracticeAgent's crit tiers; CritValue is the extra multiplier
    /// added to 1 for each run.
    /// </summary>
    public int CritType
    {
        get { return m_iCrit; }
        protected set { m_iCrit = value; }
    }

    public float CritValue
    {
        get { return m_critValue; }
        protected set { m_critValue = value; }
    }
    public XNumber RunResult
    {
        get { return m_runResult; }
        protected set { m_runResult = value; }
    }
    /// <summary>
    /// 暴击倍数百分比
    /// </summary>
    public float Rate
    {
        get;
        protected set;
    }
    public int RunSpeed
    {
        get;
        protected set;
    }
}
