using System.Collections.Generic;

/// <summary>
/// One thing a fighter does in a round (or a marker such as the battle's end). Init settles the
/// targets just before it runs; Do runs it and leaves what happened in Result for the battle UI.
/// </summary>
public class BattleAction
{
    public BattleActionType Type { get; protected set; }
    public BattleCore Battle { get; private set; }
    public BattleRole Source { get; protected set; }
    public BattleRole MainTarget { get; set; }
    /// <summary>
    /// Targets besides the main one.
    /// </summary>
    public BattleRole[] Targets { get; protected set; }
    public object Result { get; protected set; }
    protected object[] m_params;

    public BattleAction(BattleCore battle, BattleRole source, BattleActionType type, params object[] prm)
    {
        Battle = battle;
        Source = source;
        Type = type;
        m_params = prm ?? new object[0];
    }

    /// <summary>
    /// The main target followed by the others.
    /// </summary>
    public BattleRole[] AllTargets
    {
        get
        {
            List<BattleRole> all = new List<BattleRole>();
            if (MainTarget != null) all.Add(MainTarget);
            if (Targets != null) all.AddRange(Targets);
            return all.ToArray();
        }
    }

    protected T m_param<T>(int i, T def)
    {
        return i < m_params.Length && m_params[i] is T ? (T)m_params[i] : def;
    }

    public virtual void Init()
    {
    }

    public virtual void Do()
    {
    }
}
