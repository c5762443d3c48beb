/*
 * Guide agent that highlights one task's "Text" entry in UIScene's task list with a shared tap
 * animation. It wakes when UIScene is on top and sleeps when a Task_Over message arrives for its
 * task. The tap is placed through KeepAction over several updates. On finishing, the tap stops and
 * TaskManager is asked to guide that task. On retiring, the tap is detached from its parent.
 */
using UnityEngine;

public class TaskBaseGuideAgent : GuideAgent
{
    /// <summary>
    /// Shared by all instances and created once in init, with autoplay off and hiding after it
    /// ends.
    /// </summary>
    static private XYZAnimation m_tap = null;
    private TaskInfo m_task = null;

    public TaskBaseGuideAgent(TaskInfo t)
        : base("TaskBaseGuideAgent_" + t.Name)
    {
        m_task = t;
        init();
    }

    private void init()
    {
        ToAwake("Window_Top", (GameMessage msg) =>
        {
            return msg == null ? WindowsRoot.TopWindow is UIScene : msg.Sender is UIScene;
        });

        ToSleep("Task_Over", (GameMessage msg) =>
        {
            if (msg == null)
                return false;

            TaskInfo t = msg.Sender as TaskInfo;

            return t != null && t.ID == m_task.ID;
        });

        // Returns 5, 4, 3 and so on from successive calls. The tap starts playing when
        // KeepActionLeft is 3, and later calls only move it to half the target's width along x.
        int keepCount = 5;
        KeepAction = () =>
        {
            if (m_tap == null || Target == null)
                return 0;

            var rectTrans = Target.transform as RectTransform;
            if (KeepActionLeft == 3)
            {
                m_tap.Play(Target.transform, new Vector3(rectTrans.sizeDelta.x / 2, 0.0f, 0.0f));
                UIScene scene = WindowsRoot.GetOpened<UIScene>();
                if (scene != null)
                {
                    // Placed on the scene's layer and one sorting order above it, so it draws over
                    // the task list.
                    m_tap.SetSortingLayer(scene.gameObject.layer);
                    m_tap.SetSortingOrder(scene.Order + 1);
                }
            }
            else if (KeepActionLeft < 3)
            {
                m_tap.transform.localPosition = new Vector3(rectTrans.sizeDelta.x / 2, 0.0f, 0.0f);
            }

            return keepCount--;
        };

        if (m_tap == null)
        {
            m_tap = XYZAnimationManager.Get("Package/Prefabs/TapCircle");
            if (m_tap != null)
            {
                m_tap.AutoPlay = false;
                m_tap.AfterEnd = AnimationEndState.Hide;
                m_tap.UseNativeSize = true;
                m_tap.Scale = new Vector3(10, 10, 1);
                m_tap.SetColor(Color.green);
            }
        }
    }

    protected override void OnFindTarget()
    {
        UIScene s = WindowsRoot.GetOpened<UIScene>();
        if (s == null)
            return;
        Transform tf = s.GetTaskTransform(m_task.ID);
        if (tf == null)
            return;
        // The target is the entry's "Text" child. If it is missing, Target becomes null.
        tf = tf.Find("Text");
        Target = tf != null ? tf.gameObject : null;
    }

    protected override void OnAction()
    {
        // Without a target or a tap, base.OnAction is skipped.
        if (Target == null)
            return;
        if (m_tap == null)
            return;

        base.OnAction();
    }

    protected override void OnWellDone()
    {
        if (m_tap != null)
        {
            m_tap.Stop();
        }
        TaskManager.Instance.Guide(m_task.ID);
        base.OnWellDone();
    }

    protected override void OnRetired()
    {
        if (m_tap != null)
        {
            m_tap.Stop();
            // 解除父亲关系
            m_tap.transform.SetParent(null);
        }
        base.OnRetired();
    }
}
