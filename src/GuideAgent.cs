/*
 * Runs one tutorial step as a two-state machine. It stays idle until an awake check passes, then
 * works until a sleep check passes or Done is called. Checks are keyed by MessageCenter message
 * names; matching messages are queued with a one-tick delay and evaluated by m_update, which a
 * per-frame XTimer callback drives through OnUpdate. Standby starts listening. m_awake swaps awake
 * listeners for sleep listeners and runs FindTarget, Action, KeepAction and screen-tap listening;
 * m_sleep removes them and runs Welldone, then the Next agent. Retired cancels the timer and
 * clears the listeners, queues and callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 引导助手
/// </summary>
public class GuideAgent
{
    protected System.Action OnUpdate;
    private long m_curFrameCount = 0;
    private bool isWorking;
    // 待处理的消息
    private List<myMessage> m_messageforAwake = new List<myMessage>();
    /// <summary>
    /// Holds messages waiting for their check. Only the list for the current state is processed;
    /// the other is cleared on each update.
    /// </summary>
    private List<myMessage> m_messageforSleep = new List<myMessage>();
    
    // 监听的消息
    private Dictionary<string, CheckHandle> m_awakeEvent = new Dictionary<string, CheckHandle>();
    /// <summary>
    /// Holds one check per message name; the first registration for a name is kept.
    /// </summary>
    private Dictionary<string, CheckHandle> m_sleepEvent = new Dictionary<string, CheckHandle>();

    /// <summary>
    /// 消息处理次数
    /// </summary>
    private int MessageDelay = 1;

    public delegate GameObject SearchHandle(GameMessage msg);

    protected GameObject m_target;

    public string Name = string.Empty;

    // 定时器ID
    private int m_timerUpdateID = -1;

    /// <summary>
    /// 搜索目标对象方法
    /// </summary>
    public SearchHandle FindTarget;

    public delegate bool CheckHandle(GameMessage msg);

    public delegate int UpdateHandle();

    /// <summary>
    /// 执行操作方法
    /// </summary>
    public System.Action Action;

    public delegate int KeepActionHandle();

    /// <summary>
    /// 持续执行操作方法
    /// </summary>
    public KeepActionHandle KeepAction;

    /// <summary>
    /// 结束执行操作方法
    /// </summary>
    public System.Action Welldone;

    /// <summary>
    /// 当前触发的消息
    /// </summary>
    protected GameMessage m_curMsg;

    public delegate Rect HotAreaHandle();
    public HotAreaHandle HotArea;

    /// <summary>
    /// 指定后续引导
    /// </summary>
    public GuideAgent Next;

    public bool IsSuccess = true;

    public bool CanShoot = true;

    public System.Action RetiredAction;

    public GuideAgent()
    {
        // 启用timer
        m_enableTimer();
        isShooted = false;
    }

    public GuideAgent(string name)
    {
        Name = name;
        isShooted = false;
        // 启用timer
        m_enableTimer();
    }

    /// <summary>
    /// 启用timer
    /// </summary>
    private void m_enableTimer()
    {
        // Keeps the timer id so Retired can cancel it. The timer runs from construction, before
        // Standby is called.
        m_timerUpdateID = XTimer.FrameCall(m_onTimer, 0, 1, int.MaxValue, float.MaxValue);
    }

    /// <summary>
    /// 关闭timer
    /// </summary>
    private void m_disableTimer()
    {
        XTimer.CancelCall(m_timerUpdateID);
    }

    /// <summary>
    /// Timer触发
    /// </summary>
    private void m_onTimer()
    {
        // OnUpdate holds m_update only while messages are queued.
        if (OnUpdate != null)
        {
            OnUpdate();
        }

        // 处理保持操作
        m_doKeepActionHandle();

        // 处理监听点击屏幕
        m_screenTapListenDelayFrameHandle();
    }

    /// <summary>
    /// 处理消息
    /// </summary>
    private void m_update()
    {
        int count = 0;

        List<myMessage> list = null;

        // While working, pending awake messages are dropped and only sleep messages are checked.
        // While idle, it is the reverse.
        if (isWorking)
        {
            m_messageforAwake.Clear();
            list = m_messageforSleep;
        }
        else
        {
            m_messageforSleep.Clear();
            list = m_messageforAwake;
        }

        for (int i = 0; i < list.Count; i++)
        {
            myMessage msg = list[i];

            // Messages are added in tick order, so the first one not yet due ends the scan. A
            // message queued when m_curFrameCount is 5 is due at 6: this update skips it, and the
            // next one checks it.
            if (msg.frame > m_curFrameCount)
            {
                break;
            }

            count++;

            // The first passing check flips the state. Every remaining message in the list is
            // discarded with it.
            if (msg.Check())
            {
                if (isWorking)
                {
                    m_sleep();
                }
                else
                {
                    m_awake();
                }
                // 命中目标
                count = list.Count;// 忽略其余计划
                break;
            }
        }

        list.RemoveRange(0, count);

        // The counter advances only while m_update is attached, so it counts update ticks rather
        // than every frame.
        m_curFrameCount++;

        // The handler detaches only when both lists are empty, matching m_addMessage, which
        // reattaches only when both lists are empty.
        if (m_messageforAwake.Count == 0 && m_messageforSleep.Count == 0)
        {
            OnUpdate -= m_update;
        }
    }

    /// <summary>
    /// 添加栈消息
    /// </summary>
    private void m_addMessage(GameMessage msg, CheckHandle handle, bool forAwake)
    {
        if (msg == null)
        {
            return;
        }

        // 如果栈失效则开启
        if (m_messageforAwake.Count == 0 && m_messageforSleep.Count == 0)
        {
            OnUpdate += m_update;
        }

        // Each message becomes due MessageDelay ticks later, so its check runs from the timer
        // after the dispatching MessageCenter call has returned.
        if (forAwake)
        {
            m_messageforAwake.Add(new myMessage(msg, handle, m_curFrameCount + MessageDelay));
        }
        else
        {
            m_messageforSleep.Add(new myMessage(msg, handle, m_curFrameCount + MessageDelay));
        }
    }

    /// <summary>
    /// 击中目标
    /// </summary>
    public GameObject Target
    {
        get
        {
            return m_target;
        }
        protected set
        {
            m_target = value;
        }
    }

    /// <summary>
    /// 待命
    /// </summary>
    public bool Standby()
    {
        // Returns false and does nothing when already working.
        if (isWorking)
        {
            return false;
        }

        Debug.Log(Name + " Standby");

        // With no awake checks, the agent starts working at once.
        if (m_awakeEvent.Count == 0)
        {
            m_awake();
        }
        else
        {
            // Each awake check is also run once with a null message to test the current state. The
            // first one that passes awakes the agent and ends the loop, and m_awake then removes
            // the awake listeners.
            foreach (var key in m_awakeEvent.Keys)
            {
                MessageCenter.Instance.AddListener(key, listenAwake);
                CheckHandle handle = null;
                if (m_awakeEvent.TryGetValue(key, out handle))
                {
                    if (handle != null && handle(null))
                    {
                        m_awake();
                        break;
                    }

                }
            }
        }

        return true;
    }

    /// <summary>
    /// 设定觉醒条件
    /// </summary>
    public void ToAwake(string msg, CheckHandle awake)
    {
        // Ignored while working or when the name already has a check, so the first check for a
        // name wins.
        if (isWorking || m_awakeEvent.ContainsKey(msg))
        {
            return;
        }
        m_awakeEvent.Add(msg, awake);
    }

    /// <summary>
    /// 设定沉睡条件
    /// </summary>
    public void ToSleep(string msg, CheckHandle sleep)
    {
        if (m_sleepEvent.ContainsKey(msg))
        {
            return;
        }
        m_sleepEvent.Add(msg, sleep);
        // When idle, the listener is added later by m_awake; when already working, it is added at
        // once.
        if (isWorking)
        {
            MessageCenter.Instance.AddListener(msg, listenSleep);
        }
    }

    /// <summary>
    /// 操作完成
    /// </summary>
    public void Done()
    {
        // Has no effect unless the agent is working.
        m_sleep();
    }

    /// <summary>
    /// 设定射击判定
    /// </summary>
    public virtual bool Shoot(Vector2 pos, GameObject go)
    {
        return m_shootTarget(pos, go);
    }

    /// <summary>
    /// 解除函数
    /// </summary>
    protected virtual void OnRetired()
    {
        if (RetiredAction != null)
        {
            RetiredAction();
        }
    }

    /// <summary>
    /// 功成身退
    /// </summary>
    public virtual void Retired()
    {
        OnRetired();

        // Removes listeners for every key in both tables, whether or not they were added, before
        // the tables are cleared. IsSuccess ends as false.
        foreach (var key in m_awakeEvent.Keys)
        {
            MessageCenter.Instance.RemoveListener(key, listenAwake);
        }

        foreach (var key in m_sleepEvent.Keys)
        {
            MessageCenter.Instance.RemoveListener(key, listenSleep);
        }

        m_disableTimer();

        MessageCenter.Instance.RemoveListener("Screen_SimpleTap", listenScreenTapHandle);


        m_sleepEvent.Clear();
        m_awakeEvent.Clear();
        m_messageforAwake.Clear();
        m_messageforSleep.Clear();

        FindTarget = null;
        Action = null;
        Welldone = null;

        RetiredAction = null;

        isWorking = false;
        isShooted = false;

        IsSuccess = false;

        m_screenTapListenDelayFrame = -1;
    }

    /// <summary>
    /// 监听觉醒消息
    /// </summary>
    private void listenAwake(GameMessage msg)
    {
        // 当命中目标时，将自生放入缓存，准备处理
        m_curMsg = msg;

        CheckHandle handle = null;
        // A message whose name has no check gets a null handle, which myMessage.Check treats as
        // passing.
        m_awakeEvent.TryGetValue(msg.Name, out handle);

        m_addMessage(msg, handle, true);
    }

    /// <summary>
    /// 监听射击判定
    /// </summary>
    private int m_screenTapListenDelayFrame = -1; // 判断延迟
    /// <summary>
    /// The delay counts down once per timer tick. With the value 1 from m_awake, it reaches -1
    /// after two ticks, and only then can a tap put the agent to sleep.
    /// </summary>
    protected void listenScreenTap(int delayFrame)
    {
        m_screenTapListenDelayFrame = delayFrame;
        MessageCenter.Instance.AddListener("Screen_SimpleTap", listenScreenTapHandle);
    }

    /// <summary>
    /// 处理screen点击接受延迟
    /// </summary>
    private void m_screenTapListenDelayFrameHandle()
    {
        m_screenTapListenDelayFrame--;
    }

    /// <summary>
    /// 是否已被触发
    /// </summary>
    public bool isShooted
    {
        private set;
        get;
    }
    /// <summary>
    /// 接受screen点击
    /// </summary>
    private void listenScreenTapHandle(GameMessage msg)
    {
        // A tap's Sender is unboxed as its screen position, and Param[0] is the tapped object.
        // Once a tap hits, isShooted stays true and later taps skip the hit test. A hit during the
        // delay is therefore kept, and the first tap after the delay sleeps the agent.
        if (!isShooted)
        {
            Vector2 pos = (Vector2)msg.Sender;
            GameObject go = msg.Param[0] as GameObject;
            isShooted = CanShoot && Shoot(pos, go);
        }
        // 如果被screen点击到 则sleep
        if (m_screenTapListenDelayFrame < 0 && isShooted)
        {
            m_sleep();
        }
    }

    /// <summary>
    /// 监听沉睡消息
    /// </summary>
    private void listenSleep(GameMessage msg)
    {
        // 当命中目标时，将自生放入缓存，准备处理
        m_curMsg = msg;

        CheckHandle handle = null;
        m_sleepEvent.TryGetValue(msg.Name, out handle);

        m_addMessage(msg, handle, false);
    }

    /// <summary>
    /// 保持操作延时计数器
    /// </summary>
    private int m_doKeepActionFrame = 0;
    /// <summary>
    /// 获取保持操作操作延时
    /// </summary>
    public int KeepActionLeft
    {
        // Exposes the last KeepAction result; a positive value means it runs again on the next
        // tick.
        get {
            return m_doKeepActionFrame;
        }
    }

    /// <summary>
    /// 第一次执行保持操作
    /// </summary>
    private void m_doKeepAction()
    {
        // The return value is how KeepAction asks to run again: a positive value reruns it every
        // tick, and zero or less stops it.
        if (KeepAction != null)
        {
            m_doKeepActionFrame = KeepAction();
        }
    }

    /// <summary>
    /// 处理保持操作
    /// </summary>
    private void m_doKeepActionHandle()
    {
        // 处理保持操作
        if (m_doKeepActionFrame > 0)
        {
            // The positive value is not counted down; KeepAction is simply called again and its
            // new result replaces the old one.
            if (KeepAction != null)
            {
                m_doKeepActionFrame = KeepAction();
            }
            else
            {
                m_doKeepActionFrame = 0;
            }
        }
    }

    /// <summary>
    /// 被觉醒
    /// </summary>
    private void m_awake()
    {
        if (isWorking)
        {
            return;
        }

        // 去除觉醒跟踪
        foreach (var key in m_awakeEvent.Keys)
        {
            MessageCenter.Instance.RemoveListener(key, listenAwake);
        }

        // 添加沉睡跟踪
        foreach (var key in m_sleepEvent.Keys)
        {
            MessageCenter.Instance.AddListener(key, listenSleep);
        }

        // isWorking is set before the callbacks, so a Done reached from Action already sees the
        // agent working and can put it to sleep.
        isWorking = true;// 开始工作了
        // 使用正式方法搜寻目标对象
        OnFindTarget();
        // 执行动作
        OnAction();
        // 开启保持动作
        m_doKeepAction();

        // The tap listener is added only when CanShoot is true. With no HotArea and no Target,
        // m_shootTarget never reports a hit, so the agent sleeps only through its checks or Done.
        if (CanShoot)
        {
            listenScreenTap(1);
        }
    }

    /// <summary>
    /// 沉睡
    /// </summary>
    private void m_sleep()
    {
        if (!isWorking)
        {
            return;
        }

        // Awake listeners are not re-added, so the agent stays idle until Standby is called again.
        foreach (var key in m_sleepEvent.Keys)
        {
            MessageCenter.Instance.RemoveListener(key, listenSleep);
        }

        MessageCenter.Instance.RemoveListener("Screen_SimpleTap", listenScreenTapHandle);

        isWorking = false;

        // Welldone runs after isWorking is cleared, so it may build and start another agent.
        // Next.Standby follows, and isShooted is reset last.
        OnWellDone();

        OnNext();

        isShooted = false;
    }

    /// <summary>
    /// 寻找目标执行函数
    /// </summary>
    protected virtual void OnFindTarget()
    {
        if (FindTarget != null)
        {
            // m_curMsg holds the most recent message received by either listener. It is null if
            // the agent woke from Standby's direct check before any message arrived.
            m_target = FindTarget(m_curMsg);
        }
    }

    /// <summary>
    /// 动作结束函数
    /// </summary>
    protected virtual void OnWellDone()
    {
        if (Welldone != null)
        {
            Welldone();
        }
    }

    /// <summary>
    /// 进入新的操作
    /// </summary>
    protected virtual void OnNext()
    {
        if (Next != null)
        {
            Next.Standby();
        }
    }

    /// <summary>
    /// 操作函数
    /// </summary>
    protected virtual void OnAction()
    {
        if (Action != null)
        {
            Action();
        }
    }

    /// <summary>
    /// Tests, in order, the HotArea rectangle, identity with Target, the Target's RectTransform
    /// under the UI camera, and whether the tapped object sits below Target. The first match wins.
    /// </summary>
    private bool m_shootTarget(Vector2 pos, GameObject go)
    {
        if (HotArea != null)
        {
            if (HotArea().Contains(pos))
            {
                return true;
            }
        }

        if (Target == null)
        {
            return false;
        }

        GameObject targetGO = Target.gameObject;

        // 快速对比
        if (targetGO == go)
        {
            return true;
        }

        Camera uiCamera = WindowsRoot.UICamera;

        RectTransform rt = Target.GetComponent<RectTransform>();

        // UiCamera对比
        if (RectTransformUtility.RectangleContainsScreenPoint(rt, pos, uiCamera))
        {
            return true;
        }

        // 归属对比
        while (go != null)
        {
            if (go == targetGO)
            {
                return true;
            }
            else
            {
                // Climbs one parent per pass until the root, so a tap on a child of Target counts
                // as a hit.
                go = go.transform.parent == null ? null : go.transform.parent.gameObject;
            }
        }

        return false;
    }

    /// <summary>
    /// Pairs a queued message with its check and the m_curFrameCount at which it becomes due.
    /// </summary>
    private class myMessage
    {
        private GameMessage msg;
        private CheckHandle handle;

        public long frame;

        public myMessage(GameMessage msg, CheckHandle handle, long frame)
        {
            this.msg = msg;
            this.handle = handle;
            this.frame = frame;
        }

        public bool Check()
        {
            // A missing handle counts as passing.
            return handle == null || handle(msg);
        }
    }
}
