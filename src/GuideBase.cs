/*
 * Base for step-driven guides. A subclass registers id/action pairs with AddStep, starts at a step
 * with RunStep and moves forward with Next. The current position is the index into the step list.
 * The progress value, state, is read from the guide's config on construction and written back on
 * every assignment, so a later run can resume from it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// 指引逻辑基础类
/// </summary>
public class GuideBase
{
    #region Builtin
    [StructLayout(LayoutKind.Sequential)]
    protected struct GuideStep
    {
        // Steps of the main-screen guide in order; a saved state of 0 starts at the first.
        public const int qigong = 0, skill = 1, skill_learn = 2, meridian = 3;

        public GuideStep(int id, Action act)
        {
            this.id = id;
            this.action = act;
        }

        public int id { get; private set; }
        public System.Action action { get; private set; }
    }
    #endregion

    private GuideConfig cfg = null;
    private int m_curStepIndex = 0; // 当前步骤
    private int _state = 0;
    private List<GuideStep> m_steps = new List<GuideStep>(); // 指引步骤列表

    #region Interface
    public GuideBase(GuideType type)
    {
        cfg = GuideCore.Instance.SafeGet(type); // 获取配置
        // 指引状态
        _state = cfg.Get<int>("state");
    }

    /// <summary>
    /// 增加指引步骤
    /// </summary>
    /// <param name="id">步骤ID</param>
    /// <param name="step">步骤行为</param>
    protected void AddStep(int id, Action step)
    {
        // Null actions are never stored.
        if (step == null)
            return;
        m_steps.Add(new GuideStep(id, step));
    }

    /// <summary>
    /// 执行下一步
    /// </summary>
    protected void Next()
    {
        // Moves exactly one position forward and does nothing at the last step. A step without an
        // action is passed over by recursing to the following one.
        if (m_curStepIndex >= 0 && m_curStepIndex < m_steps.Count - 1)
        {
            m_curStepIndex++;
            GuideStep gs = m_steps[m_curStepIndex];
            if (gs.action != null)
                gs.action();
            else
                Next();
        }
    }

    /// <summary>
    /// 执行指定步骤
    /// </summary>
    /// <param name="id">步骤ID</param>
    protected void RunStep(int id)
    {
        // Every step whose id matches runs, in list order, and the index ends at the last match.
        // An unknown id runs nothing and leaves the index unchanged.
        for (int i = 0; i < m_steps.Count; i++)
        {
            if (m_steps[i].id == id)
            {
                if (m_steps[i].action != null)
                    m_steps[i].action();
                m_curStepIndex = i;
            }
        }
    }
    #endregion

    /// <summary>
    /// Assigning writes straight to the config's "state" column. Reading returns the cached value.
    /// </summary>
    protected int state
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            if (cfg != null)
            {
                cfg.Set<int>("state", _state);
            }
        }
    }

    /// <summary>
    /// 启动指引
    /// </summary>
    public virtual void Start() { }
}
