/*
 * Models a quest as TaskInfo data plus a TaskAgent state machine loaded from a TaskConfig, and
 * writes its state and progress back to that config. Begin runs the OnBegin hook, which in
 * subclasses parses Param and subscribes to messages. Progress changes then drive Finish, and Over
 * pays the reward. OnStateAction is raised on every setState call. Guiding is tracked separately
 * with its own agents, which Finish, Over and StopGuide retire.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// This is the data that listeners see; its setters are protected, so only the agent and its
/// subclasses change it.
/// </summary>
public class TaskInfo
{
    public string ID { get; protected set; }
    public string Name { get; protected set; }
    public string Desc { get; protected set; }
    public string Info { get; protected set; }

    public TaskState State { get; protected set; }
    public TaskType Type { get; protected set; }

    public string Pre { get; protected set; }
    public int MaxProcess { get; protected set; }
    public int CurProcess { get; protected set; }

    public bool BAutoNext { get; protected set; }

    //任务交互相关

    public TaskClass Class { get; protected set; }

    public long BeginNPC { get; protected set; }
    public long FinishNPC { get; protected set; }
    public string Param { get; protected set; }

    public string BeginDlg { get; protected set; }
    public string ProcessDlg { get; protected set; }
    public string FinishDlg { get; protected set; }

    public string BeginBtnText { get; protected set; }
    public string ProcessBtnText { get; protected set; }
    public string FinishBtnText { get; protected set; }

    //奖励

    public RewardConfigItem[] Rewards { get; protected set; }
}

public class TaskAgent : TaskInfo
{
    TaskBaseGuideAgent m_baseGuideAgent;
    TaskConfig m_config;

    public string NextID { get; private set; }

    public int Group { get; private set; }

    public int Index { get; private set; }

    //进度变化
    public int CurProcess
    {
        // Hides the TaskInfo property, so only writes made through a TaskAgent reference run the
        // setter below.
        get { return base.CurProcess; }
        // A negative value clamps to zero without saving or changing state. Otherwise the value is
        // saved as cur_pro and the description is refreshed. Reaching MaxProcess finishes a task
        // in Begin or CanAccept, and any other change below it sets Begin. With MaxProcess 5,
        // going from 3 to 4 stays in Begin and notifies listeners, and going from 4 to 5 finishes
        // the task.
        protected set {
            if (value < 0)
            {
                // 操作错误
                base.CurProcess = 0;
                return;
            }

            int oldProcess = base.CurProcess;
            base.CurProcess = value;
            m_formatDesc();
            m_config.Set<int>("cur_pro", base.CurProcess);

            if (base.CurProcess >= MaxProcess)
            {
                if (State == TaskState.Begin || State == TaskState.CanAccept)
                {
                    Finish();
                }
            }
            else
            {
                if (oldProcess != value)
                {
                    setState(TaskState.Begin);
                }
            }
        }
    }

    private string m_descConfig = string.Empty;

    void m_formatDesc()
    {
        // Raw text "Collect {process}" with progress 2 of 5 becomes "Collect 2/5".
        Desc = m_descConfig.Replace("{process}", GetProcessDesc());
    }

    protected virtual string GetProcessDesc()
    {
        return string.Format("{0}/{1}", CurProcess, MaxProcess);
    }

    public TaskAgent(TaskConfig cfg)
    {
        // A null config leaves the task in ERR, and Begin then refuses it.
        if (cfg == null)
        {
            State = TaskState.ERR;
            return;
        }

        m_config = cfg;

        NextID = cfg._NextConfigID;

        Class = cfg.Get<TaskClass>("class", TaskClass.Max);

        string reward = cfg.Get<string>("reward");
        Rewards = RewardAgent.Perser(reward);

        m_descConfig = cfg.Get<string>("desc");

        Info = cfg.Get<string>("info");

        Name = cfg.Get<string>("name");

        Param = cfg.Get<string>("param");

        ID = cfg.Get<string>("id");

        Type = cfg.Get<TaskType>("type", TaskType.Max);

        Pre = cfg.Get<string>("pre");

        // Progress is loaded through the base property, so restoring it does not save, notify or
        // finish the task.
        base.CurProcess = cfg.Get<int>("cur_pro");

        MaxProcess = cfg.Get<int>("process");

        Group = cfg.Get<int>("group");

        Index = cfg.Get<int>("index");

        // A missing auto_next defaults to 1, so auto-advance is on unless the config turns it off.
        int b = cfg.Get<int>("auto_next", 1);

        BAutoNext = b == 1;

        State = cfg.Get<TaskState>("state", TaskState.Max);

        BeginNPC = cfg.Get<long>("begin_npc");
        FinishNPC = cfg.Get<long>("finish_npc");

        BeginDlg = cfg.Get<string>("begin_dlg");
        ProcessDlg = cfg.Get<string>("process_dlg");
        FinishDlg = cfg.Get<string>("finish_dlg");

        BeginBtnText = cfg.Get<string>("begin_btn_text");
        ProcessBtnText = cfg.Get<string>("process_btn_text");
        FinishBtnText = cfg.Get<string>("finish_btn_text");
    }

    public Action<TaskInfo> OnStateAction;

    /// <summary>
    /// The state is saved only when it changes, but OnStateAction is notified on every call.
    /// </summary>
    protected void setState(TaskState s)
    {
        if (State != s)
        {
            State = s;
            m_config.Set("state", s);
        }

        if (OnStateAction != null)
            OnStateAction(this);
    }

    public void Wait()
    {
        setState(TaskState.Waiting);
    }

    public void CanAccept()
    {
        setState(TaskState.CanAccept);
    }

    public bool Begin()
    {
        if (State == TaskState.ERR)
        {
            return false;
        }

        if (Class == TaskClass.Max)
        {
            return false;
        }

        // Only CanAccept and Begin run OnBegin, so calling Begin on a task that has already
        // started runs the hook again. Other states skip the hook and still return true after
        // refreshing the description.
        if (State == TaskState.CanAccept || State == TaskState.Begin)
        {
            if (!OnBegin())
            {
                return false;
            }

            if (State == TaskState.CanAccept)
            {
                setState(TaskState.Begin);
            }
        }

        m_formatDesc();

        return true;
    }

    protected virtual bool OnBegin()
    {
        return true;
    }

    public void Finish()
    {
        // Finishing is allowed from Begin or CanAccept. Guidance and listeners stop before
        // OnFinish runs and before the Finish state is announced.
        if (State != TaskState.Begin && State != TaskState.CanAccept)
        {
            return;
        }

        StopGuide();
        StopListenMessage();
        OnFinish();
        setState(TaskState.Finish);
    }

    protected virtual void OnFinish()
    {
    }

    public void Failed()
    {
        if (State != TaskState.Begin)
        {
            return;
        }

        StopListenMessage();
        OnFailed();
        setState(TaskState.Failed);
    }

    protected virtual void OnFailed()
    {
    }

    public void Over()
    {
        if (State != TaskState.Failed && State != TaskState.Finish)
        {
            return;
        }

        // A finished task needs OnReward to succeed. The base version fails when Rewards is null,
        // which leaves the task in Finish.
        if (State == TaskState.Finish)
        {
            if (!OnReward())
            {
                return;
            }
        }

        StopGuide();
        OnOver();
        setState(TaskState.Over);
    }

    protected virtual void OnOver()
    {
    }

    protected void Process(int p)
    {
        // Progress only moves in Begin or Finish. In Finish, a drop below MaxProcess sends the
        // task back to Begin through the setter.
        if (State == TaskState.Begin || State == TaskState.Finish)
        {
            CurProcess += p;
        }
    }

    public virtual void OnAction()
    {
        // Begin starts detailed guidance, while Failed and Finish try to close the task through
        // Over.
        if (State == TaskState.Begin)
        {
            //寻路
            GuideDetail();
        }
        else if (State == TaskState.Failed)
        {
            Over();
        }
        else if (State == TaskState.Finish)
        {
            Over();
        }
    }

    protected virtual bool OnReward()
    {
        if (Rewards == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Subscribes on construction only when both the message and the handler are given; Listenning
    /// reports whether MessageCenter accepted it.
    /// </summary>
    class listenMessageHandle
    {
        string message;
        MessageCenter.MessageHandle handle;
        bool m_listenning;

        public listenMessageHandle(string message, MessageCenter.MessageHandle handle)
        {
            this.message = message;
            this.handle = handle;
            if (!string.IsNullOrEmpty(message) && handle != null)
            {
                m_listenning = MessageCenter.Instance.AddListener(message, handle);
            }
        }

        public bool Listenning { get { return m_listenning; } }

        public void Stop()
        {
            if (!string.IsNullOrEmpty(message) && handle != null)
            {
                MessageCenter.Instance.RemoveListener(message, handle);
                m_listenning = false;
            }
        }
    }

    List<listenMessageHandle> m_listenMsg = new List<listenMessageHandle>();

    /// <summary>
    /// Only subscriptions that succeeded are kept, so StopListenMessage removes just what was
    /// added.
    /// </summary>
    protected bool ListenMessage(string msg, MessageCenter.MessageHandle handle)
    {
        listenMessageHandle lmh = new listenMessageHandle(msg, handle);
        if (lmh.Listenning)
        {
            m_listenMsg.Add(lmh);
            return true;
        }
        return false;
    }

    void StopListenMessage()
    {
        for (int i = 0; i < m_listenMsg.Count; i++)
        {
            var lmh = m_listenMsg[i];
            lmh.Stop();
        }
    }

    protected bool m_isGuiding = false;
    public bool IsGuiding { get { return m_isGuiding; } }

    /// <summary>
    /// This is the state in which Guide started the current guidance. Guide compares it with the
    /// live state, and StopGuide resets it to Max.
    /// </summary>
    protected TaskState m_beginGuideState;
    public void GuideDetail()
    {
        // Only a started task gets detailed guidance. The base guide agent is retired and OnGuide
        // takes over, and in the base class OnGuide stops guiding at once.
        if (State == TaskState.Begin)
        {
            m_isGuiding = true;

            if (m_baseGuideAgent != null)
            {
                m_baseGuideAgent.Retired();
                m_baseGuideAgent = null;
            }

            OnGuide();
        }
    }

    //开始跑向某个目标
    public void Guide()
    {
        if (State == TaskState.Over
            || State == TaskState.None
            || State == TaskState.Waiting
            || State == TaskState.CanAccept)
        {
            return;
        }

        // A repeat call in the same Begin state restarts OnGuide, and a repeat call in any other
        // unchanged state turns guidance off. If the state has changed since guidance started,
        // guidance stops and a new base guide agent is started below.
        if (m_isGuiding)
        {
            if (m_beginGuideState != State)
            {
                //意外别发生...
                StopGuide();
            }
            else if (State == TaskState.Begin)
            {
                if (m_baseGuideAgent != null)
                {
                    m_baseGuideAgent.Retired();
                    m_baseGuideAgent = null;
                }

                OnGuide();
                return;
            }
            else
            {
                StopGuide();
                return;
            }
        }

        m_beginGuideState = State;

        m_isGuiding = true;

        m_baseGuideAgent = new TaskBaseGuideAgent(this);
        m_baseGuideAgent.Standby();
    }

    protected virtual void OnGuide()
    {
        StopGuide();
        return;
    }

    public void StopGuide()
    {
        m_isGuiding = false;
        m_beginGuideState = TaskState.Max;

        // Subclass cleanup runs before the base guide agent is retired.
        OnGuideStop();

        if (m_baseGuideAgent != null)
        {
            m_baseGuideAgent.Retired();
            m_baseGuideAgent = null;
        }
    }

    protected virtual void OnGuideStop()
    {
    }
}

/// <summary>
/// Progress is the PlayerBodyCore level, and Param gives the target level.
/// </summary>
class TaskBodyLevel : TaskAgent
{
    public TaskBodyLevel(TaskConfig cfg) : base(cfg) { }

    protected override bool OnBegin()
    {
        if (string.IsNullOrEmpty(Param))
        {
            return false;
        }

        base.OnBegin();

        long lv = 0;
        // A Param of "10" sets MaxProcess to 10, and a non-numeric Param makes the begin fail.
        if (long.TryParse(Param, out lv))
        {
            MaxProcess = (int)lv;
        }
        else
        {
            return false;
        }

        ListenMessage("Player_BodyLevelUp", msgHandle);

        // Called once directly so progress shows the current level at once; the handler does not
        // read its message.
        msgHandle(null);

        return true;
    }

    void msgHandle(GameMessage msg)
    {
        // Writing progress runs the TaskAgent setter, which finishes the task once the level
        // reaches MaxProcess.
        CurProcess = (int)PlayerBodyCore.Instance.Level;
    }
}

/// <summary>
/// Counts scene constructions of one config id that are in Damage, Normal or Idle, and finishes the
/// task when enough of them exist.
/// </summary>
class TaskConstructionCount : TaskAgent
{
    public TaskConstructionCount(TaskConfig cfg) : base(cfg) { }

    long m_targetID = 0;
    int count = 1;

    protected override bool OnBegin()
    {
        if (string.IsNullOrEmpty(Param))
        {
            return false;
        }

        base.OnBegin();

        MaxProcess = 1;

        count = 1;

        // Param has the form "configId;count", so "12;3" watches config id 12 and needs 3 matching
        // constructions.
        string[] arr = Param.Split(';');
        if (arr == null || arr.Length < 2)
        {
            return false;
        }

        if (long.TryParse(arr[0], out m_targetID))
        {

        }
        else
        {
            return false;
        }

        if (int.TryParse(arr[1], out count))
        {
            MaxProcess = count;
        }
        else
        {
            return false;
        }

        ListenMessage("XueYu_PrepareBuilding", msgHandle);
        ListenMessage("XueYu_PrepareMine", msgHandle);
        m_checkEntity();

        return true;
    }

    Entity[] entitys;

    void m_checkEntity()
    {
        // Entities are looked up once and cached, and the lookup repeats only while the cache is
        // null or empty. It returns without counting when the scene or world is missing.
        if (entitys == null || entitys.Length == 0)
        {
            var scene = SceneMgr.Instance.GetScene<XueYuScene>();
            if (scene == null)
            {
                return;
            }

            var world = scene.CurWorld;
            if (world == null)
            {
                return;
            }

            if (world != null)
                entitys = world.World.EntityManager.GetEntitys(m_targetID);
        }

        if (entitys == null || entitys.Length == 0)
        {
            return;
        }

        // Three entities with two of them Idle give a progress of 2.
        int c = 0;
        for (int i = 0; i < entitys.Length; i++)
        {
            Entity ei = entitys[i];
            ConstructionEntity ce = ei as ConstructionEntity;
            if (ce != null)
            {
                if (ce.State == ConstructionState.Damage
                    || ce.State == ConstructionState.Normal
                    || ce.State == ConstructionState.Idle)
                    c++;
            }
        }

        CurProcess = c;
    }

    void msgHandle(GameMessage msg)
    {
        Entity e = msg.Sender as Entity;
        if (m_targetID == e.ConfigId)
        {
            m_checkEntity();
        }
    }

    SceneEnityGuideAgent ga = null;

    protected override void OnGuide()
    {
        m_checkEntity();

        if (ga != null)
        {
            ga.Retired();
            ga = null;
        }

        Entity target = null;
        if (entitys != null)
        {
            for (int i = 0; i < entitys.Length; i++)
            {
                Entity e = entitys[i];
                ConstructionEntity ce = e as ConstructionEntity;
                if (ce == null)
                {
                    continue;
                }

                // The last construction that is not yet in Damage, Normal or Idle becomes the
                // guide target; when there is none, no guide agent is made.
                if (ce.State != ConstructionState.Damage
                    && ce.State != ConstructionState.Normal
                    && ce.State != ConstructionState.Idle)
                {
                    target = e;
                }
            }
        }

        if (target != null)
        {
            ga = new SceneEnityGuideAgent(target.ID, false);
        }

        if (ga == null)
        {
            return;
        }

        // When the guide arrives, guidance stops, and StopGuide's OnGuideStop retires this agent.
        ga.Welldone = () =>
        {
            StopGuide();
            ga = null;
        };

        ga.Standby();
    }

    protected override void OnGuideStop()
    {
        if (ga != null)
        {
            ga.Retired();
            ga = null;
        }
    }
}
