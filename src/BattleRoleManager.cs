using System.Collections.Generic;

/// <summary>
/// The fighters of a battle: five positions a side, each fighter numbered (BID) from 1 in the
/// order it joined.
/// </summary>
public class BattleRoleManager
{
    public enum Position
    {
        P0 = 0,
        P1,
        P2,
        P3,
        P4,
    }

    public const int PositionCount = 5;

    BattleCore m_battle;
    int m_lastBID = 0;
    BattleRole[][] m_sides = new BattleRole[][] { new BattleRole[PositionCount], new BattleRole[PositionCount] };

    /// <summary>
    /// Entry i of a side stands at position i; null entries and those giving no BattleRole stay empty.
    /// </summary>
    public BattleRoleManager(BattleCore battle, IBattleRole[] aside, IBattleRole[] bside)
    {
        m_battle = battle;
        m_addSide(aside, BattleSide.A);
        m_addSide(bside, BattleSide.B);
    }

    void m_addSide(IBattleRole[] roles, BattleSide s)
    {
        for (int i = 0; roles != null && i < roles.Length && i < PositionCount; i++)
        {
            if (roles[i] != null)
            {
                Add(roles[i].GetBattleRole(), s, i);
            }
        }
    }

    /// <summary>
    /// Puts r at pos of side s, in place of whoever stood there; false when r cannot join.
    /// </summary>
    public bool Add(BattleRole r, BattleSide s, int pos)
    {
        if (r == null || pos < 0 || pos >= PositionCount || !r.Init(m_battle, m_lastBID + 1, s))
        {
            return false;
        }
        m_lastBID++;
        // Only the player's own fighter waits for orders; the game moves all others.
        r.ActionByGame = !(r is BattlePlayer);
        r.position = (Position)pos;
        m_sides[(int)s][pos] = r;
        return true;
    }

    public void Remove(BattleRole r)
    {
        BattleRole[] roles = m_sides[(int)r.side];
        if (roles[(int)r.position] == r)
        {
            roles[(int)r.position] = null;
        }
    }

    /// <summary>
    /// Moves r to pos on its side; whoever stood there takes r's old position. Returns that one.
    /// </summary>
    public BattleRole Move(BattleRole r, int pos)
    {
        BattleRole[] roles = m_sides[(int)r.side];
        int from = (int)r.position;
        BattleRole other = roles[pos];
        roles[from] = other;
        roles[pos] = r;
        r.position = (Position)pos;
        if (other != null)
        {
            other.position = (Position)from;
        }
        return other;
    }

    /// <summary>
    /// The side's five positions (null where nobody stands).
    /// </summary>
    public BattleRole[] SideRoles(BattleSide s)
    {
        return (BattleRole[])m_sides[(int)s].Clone();
    }

    public BattleRole GetAt(BattleSide s, int pos)
    {
        return pos >= 0 && pos < PositionCount ? m_sides[(int)s][pos] : null;
    }

    public int SideRoleCount(BattleSide s)
    {
        int n = 0;
        foreach (BattleRole r in m_sides[(int)s])
        {
            if (r != null) n++;
        }
        return n;
    }

    public BattleRole Get(int bid)
    {
        foreach (BattleRole[] roles in m_sides)
        {
            foreach (BattleRole r in roles)
            {
                if (r != null && r.BID == bid) return r;
            }
        }
        return null;
    }

    public bool IsRoleInBattle(BattleRole r)
    {
        return r != null && GetAt(r.side, (int)r.position) == r;
    }

    /// <summary>
    /// What the fighters of a side give when beaten, all together.
    /// </summary>
    public RewardConfigItem[] RewardsInSide(BattleSide s)
    {
        List<RewardConfigItem> items = new List<RewardConfigItem>();
        foreach (BattleRole r in m_sides[(int)s])
        {
            RewardConfigItem[] rw = r != null ? r.GetRewards() : null;
            if (rw != null) items.AddRange(rw);
        }
        return items.ToArray();
    }
}
