/*
 * Keeps a fixed pool of up to 50 FlyDaoAgent clones of a loaded prefab, parented under a
 * "_FlyDaoManager" child of the game transform, and launches them in round-robin order. The lazily
 * created singleton prewarms part of the pool, FlyDao gives each launch its endpoints and
 * StandLine, and a running flag lets drag messages reach active agents only while any remain
 * visible. Stop hides every agent, and Reset also registers the drag listener again.
 */
using System;
using UnityEngine;

public class FlyDaoManager
{
    public Vector3 StandLine;
    private static FlyDaoManager _instance;
    /// <summary>
    /// Slots stay null until first requested, so the pool never holds more than 50 agents.
    /// </summary>
    private FlyDaoAgent[] m_flyDaoAgents = new FlyDaoAgent[50];
    /// <summary>
    /// Starts at 0 and is incremented before use, so the first launch takes slot 1 and slot 0 is
    /// reached only after wrapping.
    /// </summary>
    private int m_curFlyDaoAgentIndex;
    private bool m_running;
    private Transform Root;
    private FlyDaoAgent tempDao;

    private FlyDaoManager()
    {
        UnityEngine.Transform transform = Game.Instance.transform;
        this.Root = transform.Find("_FlyDaoManager");
        if (this.Root == null)
        {
            GameObject rootObject = new GameObject("_FlyDaoManager");
            rootObject.transform.SetParent(transform);
            this.Root = rootObject.transform;
        }
        this.tempDao = ResourceMgr.Load<FlyDaoAgent>("Package/Prefabs/FlyDao");
        if (this.tempDao != null)
        {
            ((Component) this.tempDao).gameObject.SetActive(false);
            // Prewarms 50 / 5 = 10 agents in slots 0 to 9; the rest are created on demand.
            for (int i = 0; i < (this.m_flyDaoAgents.Length / 5); i += 1)
            {
                this.m_getFlyDao(i);
            }
        }
        MessageCenter.Instance.AddListener("Screen_SimpleDrag", new MessageCenter.MessageHandle(this.m_dragMsg));
    }

    public void FlyDao(Vector3 pstart, Vector3 ptarget, Action callback)
    {
        // A z of exactly 0 is treated as unset and replaced with -600.
        if (pstart.z == 0f)
        {
            pstart.z = -600f;
        }
        if (ptarget.z == 0f)
        {
            ptarget.z = -600f;
        }
        // After slot 49 the index wraps to 0, reusing that agent even if it is still flying.
        this.m_curFlyDaoAgentIndex += 1;
        if (this.m_curFlyDaoAgentIndex >= this.m_flyDaoAgents.Length)
        {
            this.m_curFlyDaoAgentIndex = 0;
        }
        FlyDaoAgent agent = this.m_getFlyDao(this.m_curFlyDaoAgentIndex);
        if (agent == null)
        {
            // Only reached when the prefab failed to load; the launch is dropped and the callback
            // never runs.
            return;
        }
        agent.StartPos = pstart;
        agent.TargetPos = ptarget;
        agent.StandLine = this.StandLine;
        agent.Fly(callback);
        this.m_running = true;
    }

    private FlyDaoAgent m_getFlyDao(int index)
    {
        if ((index < 0) || (index >= this.m_flyDaoAgents.Length))
        {
            return null;
        }
        if (this.m_flyDaoAgents[index] != null)
        {
            return this.m_flyDaoAgents[index];
        }
        if (this.tempDao == null)
        {
            return null;
        }
        FlyDaoAgent agent = UnityEngine.Object.Instantiate<FlyDaoAgent>(this.tempDao, this.Root);
        agent.Init();
        this.m_flyDaoAgents[index] = agent;
        return agent;
    }

    private void m_dragMsg(GameMessage msg)
    {
        if (!this.m_running)
        {
            return;
        }
        Vector2 screenPos = (Vector2) msg.Sender;
        // Mirrors y against the screen height, e.g. on a 1080-pixel screen y = 100 becomes 980.
        screenPos.y = Screen.height - screenPos.y;
        bool flag = false;
        for (int i = 0; i < this.m_flyDaoAgents.Length; i += 1)
        {
            FlyDaoAgent dao = this.m_flyDaoAgents[i];
            if ((dao != null) && ((UnityEngine.Component) dao).gameObject.activeSelf)
            {
                dao.OnDrag(screenPos);
                flag = true;
            }
        }
        // Once no agent is active, later drags return early until the next FlyDao.
        if (!flag)
        {
            this.m_running = false;
        }
    }

    public void Stop()
    {
        for (int i = 0; i < this.m_flyDaoAgents.Length; i += 1)
        {
            FlyDaoAgent agent = this.m_flyDaoAgents[i];
            if (agent != null)
            {
                ((Component) agent).gameObject.SetActive(false);
            }
        }
        this.m_running = false;
    }

    public void Reset()
    {
        this.Stop();
        // Removes and then adds the same handler, so only one registration should remain after
        // Reset.
        MessageCenter.Instance.RemoveListener("Screen_SimpleDrag", new MessageCenter.MessageHandle(this.m_dragMsg));
        MessageCenter.Instance.AddListener("Screen_SimpleDrag", new MessageCenter.MessageHandle(this.m_dragMsg));
    }

    public static FlyDaoManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Built on first access; the constructor reads Game.Instance and loads the prefab.
                _instance = new FlyDaoManager();
            }
            return _instance;
        }
    }
}
