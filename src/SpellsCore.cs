/*
 * Fires OnAutoPractice once per fixed interval while running. SetBasePracticeRate sets the
 * interval, Start arms the clock and Update consumes frame deltas. End disarms the clock and
 * restores the huge default interval, so the rate must be set again before a later Start produces
 * any ticks.
 */
using System;
using UnityEngine;

public class SpellsCore
{
    private float m_basePracticeRate = 0;
    private float m_practiceDeltaTime = 9999999f;
    private float m_lastPracticeTime = 0;
    private float m_nowPracticeTime = 0;

    /// <summary>
    /// 自动修炼频率接口
    /// </summary>
    public float PracticeRate
    {
        get { return m_basePracticeRate; }
    }

    /// <summary>
    /// The auto_practice_rate_add attribute is truncated to an int before it is added. For example,
    /// r 3 plus 1.9 gives rate 4 and an interval of 0.25 s. A total of 1 or less sets both rate and
    /// interval to 1.
    /// </summary>
    public void SetBasePracticeRate(float r)
    {
        var attributeGroup = Player.Current.AttributeSet;
        int addRate = (int)attributeGroup.Get("auto_practice_rate_add");
        m_basePracticeRate = r + addRate;
        if (m_basePracticeRate > 1)
        {
            m_practiceDeltaTime = 1.0f / m_basePracticeRate;
        }
        else
        {
            this.m_basePracticeRate = 1;
            this.m_practiceDeltaTime = 1;
        }
    }
    public bool IsRunning { get; private set; }
    
    public Action OnAutoPractice;
    /// <summary>
    /// 开启计划中的自动修炼
    /// </summary>
    public bool Start(float startTime)
    {
        if(IsRunning)
        {
            return false;
        }
        IsRunning = true;
        m_lastPracticeTime = startTime;
        m_nowPracticeTime = startTime;
        return true;
    }
    /// <summary>
    /// 自动修炼运行中
    /// </summary>
    /// <param name="deltaTime"></param>
    public void Update(float deltaTime)
    {
        if(!IsRunning)
        {
            return;
        }
        m_nowPracticeTime += deltaTime;
        // Fires once for each whole interval elapsed and advances the last time in exact steps, so
        // the remainder carries over. An interval of 0.25 with 0.6 s elapsed gives two calls and
        // keeps 0.1 s.
        if(m_lastPracticeTime + m_practiceDeltaTime <= m_nowPracticeTime)
        {
            float dt = m_nowPracticeTime - m_lastPracticeTime;
            int loop = (int)(dt / m_practiceDeltaTime);
            for (int i = 0; i < loop; i++)
            {
                if(OnAutoPractice != null)
                {
                    OnAutoPractice();
                }
                m_lastPracticeTime += m_practiceDeltaTime;
            }
        }
    }
    /// <summary>
    /// 关闭自动修炼
    /// </summary>
    public void End()
    {
        if(!IsRunning)
        {
            return;
        }
        IsRunning = false;
        m_lastPracticeTime = 0;
        m_nowPracticeTime = 0;
        m_practiceDeltaTime = 9999999f;
    }
}
