/*
 * Runs the start, end and targeting lifecycle of one battle UI action. Start sets a started flag
 * once and calls the OnStart hook. While the action is started, SetTarget forwards to OnSetTarget;
 * otherwise it returns false. Cancel and Done both clear the flag, call OnEnd and report to UIRoot
 * through ActionSelectEnd with false or true. Each does nothing when the action is not started, so
 * OnEnd runs at most once per Start.
 */
using UnityEngine;

public class UIBattleBehaviour
{

    /// <summary>
    /// 战斗管理类
    /// </summary>
    protected UIBattle UIRoot { get; private set; }

    /// <summary>
    /// 战斗行为
    /// </summary>
    protected BattleCore Battle { get; private set; }

    /// <summary>
    /// 施法者
    /// </summary>
    protected UIBattleRole Self { get; private set; }

    /// <summary>
    /// 是否开始执行
    /// </summary>
    private bool m_bStart = false;

    public UIBattleBehaviour(UIBattle root, BattleCore battle, UIBattleRole self)
    {
        UIRoot = root;
        Battle = battle;
        Self = self;
    }

    /// <summary>
    /// 设置目标
    /// </summary>
    /// <param name="target">UIBattleRole</param>
    protected virtual bool OnSetTarget(UIBattleRole target)
    {
        return true;
    }

    /// <summary>
    /// set target
    /// </summary>
    public bool SetTarget(UIBattleRole target)
    {
        if (!m_bStart)
        {
            return false;
        }
        return OnSetTarget(target);
    }

    protected virtual void OnStart()
    {

    }

    protected virtual void OnEnd()
    {

    }

    public void Start()
    {
        if (m_bStart)
            return;
        // The flag is set before the hook, so a repeated Start made from inside OnStart returns
        // early.
        m_bStart = true;
        OnStart();
    }

    public void Cancel()
    {
        if (m_bStart)
        {
            m_bStart = false;
            OnEnd();
            if (UIRoot != null)
                UIRoot.ActionSelectEnd(false);
        }
    }

    protected void Done()
    {
        if (!m_bStart)
            return;
        // The flag is cleared before OnEnd, so Cancel or Done called from inside OnEnd does
        // nothing.
        m_bStart = false;
        OnEnd();
        if (UIRoot != null)
            UIRoot.ActionSelectEnd(true);
    }
}
