using System;
using System.Collections.Generic;

/// <summary>
/// 任务 (the XueYu world's tasks): one TaskAgent a row of Config/task; each keeps its state and
/// progress in its config row, which is what is saved. A task opens when the task before it
/// (pre) is over.
/// </summary>
public class TaskManager : Singleton<TaskManager>, IArchive
{
    public Action<TaskInfo> OnTaskEvent;

    /// <summary>
    /// Whether the scene shows the way to the current task.
    /// </summary>
    public bool ShowGuide { get; set; }

    TaskConfig[] m_configs = new TaskConfig[0];
    List<TaskAgent> m_tasks = new List<TaskAgent>();
    Dictionary<TaskInfo, TaskState> m_states = new Dictionary<TaskInfo, TaskState>();
    int m_saveVersion = -1;

    public TaskManager()
    {
        ShowGuide = true;
    }

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "Task";
    }

    public string getSaveString()
    {
        return CoreArchive.ToString(m_configs);
    }

    public object getSaveData(bool noVersion = false)
    {
        return CoreArchive.SaveData(this, CoreArchive.Version(m_configs), ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        StopGuide();
        m_configs = Configs<TaskConfigs, TaskConfig>.Instance.CloneAll() ?? new TaskConfig[0];
        CoreArchive.Load(m_configs, data);
        m_tasks.Clear();
        m_states.Clear();
        for (int i = 0; i < m_configs.Length; i++)
        {
            TaskAgent t = m_create(m_configs[i]);
            t.OnStateAction = m_onState;
            m_tasks.Add(t);
            m_states[t] = t.State;
        }
        m_saveVersion = CoreArchive.Version(m_configs);
        return true;
    }
    //------------------------------------------

    static TaskAgent m_create(TaskConfig cfg)
    {
        string c = cfg.Get<TaskClass>("class", TaskClass.Max).ToString();
        if (c == "BodyLevel") return new TaskBodyLevel(cfg);
        if (c == "ConstructionCount") return new TaskConstructionCount(cfg);
        return new TaskAgent(cfg);
    }

    /// <summary>
    /// A task that goes from Finish to Over gives its rewards (a failed one gives none) and sends
    /// "Task_Over"; it is over for good, so they are given once.
    /// </summary>
    void m_onState(TaskInfo t)
    {
        TaskState last;
        m_states.TryGetValue(t, out last);
        m_states[t] = t.State;
        if (t.State == TaskState.Over && last == TaskState.Finish && t.Rewards != null)
        {
            for (int i = 0; i < t.Rewards.Length; i++)
                Player.Current.Warehouse.Add(t.Rewards[i].id, t.Rewards[i].count, t.Rewards[i].param);
        }
        if (t.State == TaskState.Over && last != TaskState.Over)
        {
            MessageCenter.Instance.SendMessage(t, "Task_Over");
            Setup();
        }
        if (OnTaskEvent != null) OnTaskEvent(t);
    }

    static bool m_notOpen(TaskAgent t)
    {
        return t.State == TaskState.Max || t.State == TaskState.None || t.State == TaskState.Waiting;
    }

    /// <summary>
    /// Opens the tasks whose pre task is over (or that have none); the others wait. Begun tasks
    /// start listening again.
    /// </summary>
    public void Setup()
    {
        for (int i = 0; i < m_tasks.Count; i++)
        {
            TaskAgent t = m_tasks[i];
            if (m_notOpen(t))
            {
                bool open = string.IsNullOrEmpty(t.Pre) || CheckTaskState(t.Pre) == TaskState.Over;
                if (open) t.CanAccept();
                else if (t.State != TaskState.Waiting) t.Wait();
            }
            else if (t.State == TaskState.Begin)
            {
                t.Begin();
            }
        }
    }

    /// <summary>
    /// The open tasks (to accept, running, finished or failed).
    /// </summary>
    public TaskAgent[] All
    {
        get { return m_tasks.FindAll((t) => !m_notOpen(t) && t.State != TaskState.Over && t.State != TaskState.ERR).ToArray(); }
    }

    public TaskAgent Get(string id)
    {
        return m_tasks.Find((t) => t.ID == id);
    }

    public TaskState CheckTaskState(string id)
    {
        TaskAgent t = Get(id);
        return t == null ? TaskState.None : t.State;
    }

    public void Begin(string id)
    {
        TaskAgent t = Get(id);
        if (t != null) t.Begin();
    }

    /// <summary>
    /// Ends a task as its callers expect: one still begun is finished first (Finish passes over
    /// the others), so it is over, rewarded and the next one opened.
    /// </summary>
    public void Over(string id)
    {
        TaskAgent t = Get(id);
        if (t == null) return;
        t.Finish();
        t.Over();
    }

    public void CheckTaskAction(string id)
    {
        TaskAgent t = Get(id);
        if (t != null) t.OnAction();
    }

    /// <summary>
    /// Shows the way to the first open main task (else the first open task).
    /// </summary>
    public void Guide()
    {
        TaskAgent[] all = All;
        TaskAgent t = Array.Find(all, (a) => a.Type == TaskType.Main) ?? (all.Length > 0 ? all[0] : null);
        if (t != null) t.Guide();
    }

    public void Guide(string id)
    {
        TaskAgent t = Get(id);
        if (t != null) t.Guide();
    }

    public void StopGuide()
    {
        m_tasks.ForEach((t) => t.StopGuide());
    }
}
