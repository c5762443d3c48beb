using System;
using System.Collections.Generic;

/// <summary>
/// Holds every think agent by its ID. "Iam" is what an entity (or world) says when visited: its
/// agent, if one is registered, binds it and reacts; otherwise the default action runs.
/// </summary>
public class ThinkAgentManager : Singleton<ThinkAgentManager>
{
    Dictionary<string, IThinkAgent> m_agents = new Dictionary<string, IThinkAgent>();

    /// <summary>
    /// An agent made again under the same ID replaces the old one.
    /// </summary>
    public void Add(IThinkAgent agent)
    {
        if (agent != null && agent.ID != null)
            m_agents[agent.ID] = agent;
    }

    public IThinkAgent Get(string id)
    {
        IThinkAgent a;
        return id != null && m_agents.TryGetValue(id, out a) ? a : null;
    }

    public void Iam(string id)
    {
        IThinkAgent a = Get(id);
        if (a != null)
            a.Hello();
    }

    public void Iam(string id, object me, Action def)
    {
        IThinkAgent a = Get(id);
        if (a != null && a.Bind(me, def))
        {
            a.Hello();
            return;
        }
        if (def != null)
            def();
    }
}
