/*
 * Agents bound to a game object pick behaviour cells to run each tick. ThinkAgent<T> registers
 * itself with ThinkAgentManager on construction and keeps a list of ThinkCell entries plus a
 * Default action. In Hello it runs the first cell whose Execute succeeds, or falls back to
 * Default. Nothing runs until Bind has set an object of type T.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class IThinkAgent
{
    public string ID;

    public Action Default;
    
    public virtual void Hello()
    {
     
    }

    protected IThinkAgent()
    {

    }

    public bool Bind(object me)
    {
        return Bind(me,null);
    }
    /// <summary>
    /// The base only checks for null; it stores neither the object nor the default action.
    /// </summary>
    public virtual bool Bind(object me, Action def)
    {
        return me != null;
    }

    /// <summary>
    /// Returns null here, and through an IThinkAgent reference this is the property callers get,
    /// not ThinkAgent&lt;T&gt;.Self.
    /// </summary>
    public object Self
    {
        get
        {
          return null;
        }
    }
}

public class ThinkAgent<T> : IThinkAgent where T : class
{
    #region 变量
    private T m_self = null;
    protected ThinkType m_thinkType = ThinkType.Scelect;
    private readonly TValueMap<int> m_flags = new TValueMap<int>();

    private List<ThinkCell> m_cells = new List<ThinkCell>();

    public ThinkAgent(string id)
    {
        m_create(id, ThinkType.Scelect);
    }

    public ThinkAgent(string id, ThinkType thinkType)
    {
        m_create(id, thinkType);
    }

    public TValueMap<int> Flags
    {
        get
        {
            return m_flags;
        }
    }

    public T Self
    {
        get
        {
            return m_self;
        }
    }

    /// <summary>
    /// Fails on null or on an object not of type T, leaving any previous binding in place.
    /// </summary>
    public override bool Bind(object me, Action def)
    {
        if (me == null)
        {
            return false;
        }

        T t = me as T;
        if (t == null)
        {
            return false;   
        }

        m_self = t;
        Default = def;

        return true;
    }

    #endregion


    #region 成员方法
    private void m_create(string id, ThinkType ttype)
    {
        this.ID = id;
        m_thinkType = ttype;

        ThinkAgentManager.Instance.Add(this);
    }

    /// <summary>
    /// Random, Sequence and Parallel modes run no cells, so agents in those modes only ever run
    /// Default.
    /// </summary>
    public override void Hello()
    {
        //如果没有绑定，直接返回
        if (m_self == null)
        { 
            return; 
        }

        //选择一个执行
        if (ThinkType.Scelect == m_thinkType)
        {
            // Cells are tried in insertion order. A cell that is already thinking or whose
            // condition fails returns false, so the next one is tried.
            for(int i= 0 ; i < m_cells.Count; i++)
            {
                if (m_cells[i].Execute())
                {
                    return;
                }
            }
        }
        else if (ThinkType.Random == m_thinkType) { }
        else if (ThinkType.Sequence == m_thinkType) { }
        else if (ThinkType.Parallel == m_thinkType) { }

        //执行默认
        DoDefault();

    }

    public void DoDefault()
    {
        if (Default != null)
        {
            Default();
        }
    }

    public bool Do(string tag)
    {
        //如果没有绑定，直接返回
        if (m_self == null)
        {
            return false;
        }

        // Only the first cell with the tag is tried, and its result is returned even if another
        // cell shares the tag.
        for (int i = 0; i < m_cells.Count; i++)
        {
            if (m_cells[i].Tag == tag)
            {
                return m_cells[i].Execute();
            }
        }

        return false;
    }

    #endregion


    public void Add(ThinkCell cell)
    {
        // Null and the same cell object added twice are ignored; different cells may still share a
        // tag.
        if (cell == null || m_cells.Contains(cell))
        {
            return;
        }

        m_cells.Add(cell);
    }

}
