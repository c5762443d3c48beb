using System;
using UnityEngine;

/// <summary>
/// Walks one role across the ground tile by tile (a step goes to one of the eight neighbours,
/// straight at the target), at the role's Speed in meters a second. Each tile reached is offered
/// to onPosition before the role stands on it (false breaks the walk); the walk ends on the
/// target, or `around` tiles from it.
/// </summary>
public class MoveAgent
{
    static int s_id = 0;

    XueYuWorld m_world;
    GroundPoint m_target;
    int m_around;
    Action<Vector3> m_onEnd;
    Action<Vector3> m_onBreak;
    GroundData.GroundActionBool m_onPosition;
    Action<Vector3> m_onUpdate;

    GroundPoint m_from;
    GroundPoint m_next;
    float m_walked;
    bool m_paused;
    bool m_over;

    public Role role { get; private set; }
    public int ID { get; private set; }

    public MoveAgent(XueYuWorld s, Role role, GroundPoint target, Action<Vector3> onMoveEnd, Action<Vector3> onMoveBreak, GroundData.GroundActionBool onPosition, Action<Vector3> onMoveUpdate, int around)
    {
        ID = ++s_id;
        m_world = s;
        this.role = role;
        m_target = target;
        m_around = around;
        m_onEnd = onMoveEnd;
        m_onBreak = onMoveBreak;
        m_onPosition = onPosition;
        m_onUpdate = onMoveUpdate;
        if (CanMove)
        {
            m_from = new GroundPoint(role.position);
            m_next = m_step(m_from);
            role.RoleState = RoleState.Move;
        }
    }

    /// <summary>
    /// A living role on the map, not in a fight, that is not yet on its target.
    /// </summary>
    public bool CanMove
    {
        get
        {
            if (m_over || role == null || m_world == null || role.RoleState == RoleState.Death || role.RoleState == RoleState.Fight)
                return false;
            GroundPoint p = new GroundPoint(role.position);
            return m_world.Ground.isValidGrid(p) && m_world.Ground.isValidGrid(m_target) && !p.equal(m_target);
        }
    }

    bool m_arrived(GroundPoint p)
    {
        return Math.Max(Math.Abs(m_target.x - p.x), Math.Abs(m_target.y - p.y)) <= m_around;
    }

    GroundPoint m_step(GroundPoint p)
    {
        return new GroundPoint(p.x + Math.Sign(m_target.x - p.x), p.y + Math.Sign(m_target.y - p.y));
    }

    Vector3 m_pos
    {
        get
        {
            Vector3 a = m_world.Ground.Grid2Pos(m_from);
            if (m_next == null)
                return a;
            Vector3 b = m_world.Ground.Grid2Pos(m_next);
            return Vector3.Lerp(a, b, m_walked / Vector3.Distance(a, b));
        }
    }

    /// <summary>
    /// Moves on by time seconds; false once the walk is over.
    /// </summary>
    public bool Move(float time)
    {
        if (m_over)
            return false;
        if (m_paused)
            return true;
        // Already `around` tiles from the target: the walk ends at once (a visit from next door).
        if (m_arrived(m_from))
        {
            m_next = null;
            m_finish(m_onEnd);
            return false;
        }
        m_walked += role.Speed * time;
        while (!m_over && !m_paused)
        {
            float len = Vector3.Distance(m_world.Ground.Grid2Pos(m_from), m_world.Ground.Grid2Pos(m_next));
            if (m_walked < len)
                break;
            m_walked -= len;
            GroundPoint p = m_next;
            if (m_onPosition != null && !m_onPosition(p))
            {
                m_finish(m_onBreak);
                return false;
            }
            if (m_over)
                return false;
            m_world.EntityManager.SetEntityPos(role, p);
            m_from = p;
            if (m_arrived(p))
            {
                m_next = null;
                m_finish(m_onEnd);
                return false;
            }
            m_next = m_step(p);
        }
        if (m_onUpdate != null)
            m_onUpdate(m_pos);
        return !m_over;
    }

    void m_finish(Action<Vector3> cb)
    {
        m_over = true;
        if (role.RoleState == RoleState.Move)
            role.RoleState = RoleState.Idle;
        Vector3 pos = m_world.Ground.Grid2Pos(m_from);
        if (m_onUpdate != null)
            m_onUpdate(pos);
        if (cb != null)
            cb(pos);
    }

    /// <summary>
    /// Ends the walk on the tile last reached.
    /// </summary>
    public void Stop(Action<Vector3> callback)
    {
        if (m_over)
            return;
        m_next = null;
        m_walked = 0;
        m_finish(callback);
    }

    public void Pause()
    {
        m_paused = true;
    }

    public void Resume()
    {
        m_paused = false;
    }
}
