/*
 * Three-step newcomer guide built on GuideBase. Step 0 hides the main-screen info, money, time and
 * task displays, opens the M001 task dialog, then grants 100 food and saves state 1. Step 1 points
 * at scene entity 102 through SceneEnityGuideAgent and saves state 2. Step 2 brings back the task
 * display once M002 has begun, then restores the HUD and saves state 3. Steps are added in order
 * with ids 0 to 2, so an id equals its list index, and Start runs the step matching the saved
 * state.
 */
using System;
using UnityEngine;

/// <summary>
/// 故事指引的一个例子
/// </summary>
public class XueyuNewerGuide : GuideBase
{
    /// <summary>
    /// Guards Start so it runs a step at most once per instance.
    /// </summary>
    private bool m_isguideing = false;
    public XueyuNewerGuide()
        : base(GuideType.XueyuNewer)
    {
        #region 第一步骤 指引对话
        AddStep(0, () =>
        {
            Debug.Log("新手指引1，指引对话");
            // Skips straight to step 1 when M001 is already over or finished.
            TaskState s = TaskManager.Instance.CheckTaskState("M001");
            if (s == TaskState.Over || s == TaskState.Finish)
            {
                Next();
                return;
            }

            GuideAgent root = new GuideAgent("XueyuNewerGuide_1");
            GuideAgent ga_open = new GuideAgent("ga_openDlg");

            // 设置UI允许先打一波
            root.ToAwake("Window_Open", (GameMessage msg) =>
            {
                if (msg == null)
                    return WindowsRoot.TopWindow is UIScene;
                return msg.Sender is UIScene;
            });
            // If UIScene is not open, it returns without Done and the chain waits.
            root.Action = () =>
            {
                // 屏蔽任务显示
                TaskManager.Instance.ShowGuide = false;
                // 屏蔽按钮
                UIScene s = WindowsRoot.GetOpened<UIScene>();
                if (s == null)
                    return;
                s.ShowInfo(false);
                s.ShowMoney(false);
                s.ShowTime(false);
                s.ShowTask(false);
                root.Done();
            };
            root.Next = ga_open;

            ga_open.Action = () =>
            {
                TaskDialog t = TaskDialog.CreateTaskDialog("M001");
                if (t != null)
                    t.Show();
            };

            // Any closing UIDialog ends this agent, not only the M001 dialog.
            ga_open.ToSleep("Window_Close", (GameMessage msg) =>
            {
                return msg != null && msg.Sender is UIDialog;
            });

            ga_open.Welldone = () =>
            {
                // 取得按钮
                UIScene s = WindowsRoot.GetOpened<UIScene>();
                if (s != null)
                {
                    s.ShowInfo(false);
                    s.ShowMoney(false);
                    s.ShowTime(false);
                    s.ShowTask(false);
                }

                // 添加一点粮食
                Player.Current.Warehouse.Add(GoodsManager.Instance.FoodID, 100);

                // 设置指引状态 下一步骤
                state = 1;
                // State is saved before advancing. Next moves the index from 0 to 1 and runs step
                // 1.
                Next();
            };

            root.Standby();
        });
        #endregion

        #region 第二步骤 点击铁匠铺建筑
        AddStep(1, () =>
        {
            Debug.Log("新手指引2，点击铁匠铺");
            TaskState s = TaskManager.Instance.CheckTaskState("M001");
            // Unlike step 0, this skips only when M001 is Over.
            if (s == TaskState.Over)
            {
                Next();
                return;
            }

            GuideAgent root = new GuideAgent("XueyuNewerGuide_2");
            SceneEnityGuideAgent enityAgent = new SceneEnityGuideAgent(102);

            // 确保当前UIScene打开
            root.ToAwake("Window_Top", (GameMessage msg) =>
            {
                if (msg == null)
                    return WindowsRoot.TopWindow is UIScene;
                return msg.Sender is UIScene;
            });

            // 任务窗口打开后开始
            root.ToAwake("Window_Open", (GameMessage msg) =>
            {
                if (msg == null)
                    return WindowsRoot.TopWindow is UIScene;
                return msg.Sender is UIScene;
            });

            root.Action = () =>
            {
                // 屏蔽任务显示 避免某些背景变更
                TaskManager.Instance.ShowGuide = false;
                // 屏蔽按钮
                UIScene s = WindowsRoot.GetOpened<UIScene>();
                if (s != null)
                {
                    s.ShowInfo(false);
                    s.ShowMoney(false);
                    s.ShowTime(false);
                    s.ShowTask(false);
                }
                root.Done();
                // Saved before the entity is clicked, so after a restart Start resumes at step 2.
                state = 2; // 这里必须让state生效 不然Next完之后会从 Action开始
            };

            // 设置下一个Agent
            root.Next = enityAgent;
            // 取消指定状态
            enityAgent.Welldone = () =>
            {
                Next();
            };

            // 开始
            root.Standby();
        });
        #endregion

        #region 第三步 显示任务指引 打开任务表
        AddStep(2, () =>
        {
            Debug.Log("新手指引3，点击任务条 指引寻找食物");
            TaskState s = TaskManager.Instance.CheckTaskState("M002");
            if (s == TaskState.Over || s == TaskState.Finish)
            {
                Next();
                return;
            }

            GuideAgent root = new GuideAgent("XueyuNewerGuide_3");
            root.ToAwake("Window_Top", (GameMessage msg) =>
            {
                // A null message gives false, so the step waits for a real Window_Top message, and
                // only once M002 has begun.
                return msg != null && msg.Sender is UIScene && TaskManager.Instance.CheckTaskState("M002") == TaskState.Begin;
            });
            root.Action = () =>
            {
                // 开启任务显示
                TaskManager.Instance.ShowGuide = true;
                // 取得按钮
                UIScene s = WindowsRoot.GetOpened<UIScene>();
                if (s == null)
                    return;
                s.ShowInfo(false);
                s.ShowMoney(false);
                s.ShowTime(false);
                s.ShowTask(true);
                TaskManager.Instance.Guide();
            };
            // 延迟3次更新 不会出现动画不显示 
            int delay = 3;
            // Counts 3 to 2 to 1 to 0. On the third call it calls Done and returns 0.
            root.KeepAction = () =>
            {
                delay--;
                if (delay == 0)
                {
                    root.Done();
                }
                return delay;
            };
            // Saves state 3. Next then finds no step after index 2 and does nothing.
            root.Welldone = () =>
            {
                // 开启任务系统
                TaskManager.Instance.ShowGuide = true;
                TaskManager.Instance.Guide();

                // 设置指引状态
                state = 3;

                // 取得按钮
                UIScene s = WindowsRoot.GetOpened<UIScene>();
                if (s != null)
                {
                    s.ShowInfo(true);
                    s.ShowMoney(true);
                    s.ShowTime(true);
                    s.ShowTask(true);
                }

                // 下一步骤
                Next();
            };

            root.Standby();
        });
        #endregion
    }

    /// <summary>
    /// A saved state of 3 matches no step, so nothing runs, yet the guard is still set.
    /// </summary>
    public override void Start()
    {
        if (m_isguideing)
            return;

        RunStep(state);
        m_isguideing = true;
    }
}
