/*
 * A command cell that runs its action only when its condition holds and stays busy until Done is
 * called.
 */
using UnityEngine;
using System;



//任务单元
public class ThinkCell : CommandCell
{
    public delegate bool ThinkCondition();
    protected ThinkCondition m_condition = null;
    protected bool m_isThinking = false;

    public Action OnDone = null;

    public ThinkCell(string Tag, string Desc, ThinkCondition Condition, Action<ThinkCell> Action)
        : base(Tag, Desc, null)
    {
        if (Action != null)
        {
            // The base passes parameters as an array; the first element is taken as the cell, or
            // null when there are none.
            m_action = (param) =>
            {
                ThinkCell t = (param == null ? null : param[0]) as ThinkCell;
                Action(t);
            };
        }
        m_condition = Condition;
    }


    public bool IsThinking
    {
        get
        {
            return m_isThinking;
        }
    }

    //开始思考
    public bool Execute()
    {
        if (m_isThinking) { return false; }
        
        if (m_condition == null || m_condition())
        {
            // Set before running and kept even if base.Execute returns false, so Execute keeps
            // returning false until Done.
            m_isThinking = true;
            return base.Execute(this);
        }

        return false;
    }

    /// <summary>
    /// Clears the busy flag and fires OnDone; does nothing when the cell is not running.
    /// </summary>
    public void Done()
    {
        //如果未处于思考中，直接返回
        if (!m_isThinking) { return; }

        m_isThinking = false;
        if(OnDone!=null){OnDone();}
    }

   
}
