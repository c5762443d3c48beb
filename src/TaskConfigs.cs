/*
 * Keeps tasks in ordered groups. Add files each TaskConfig into the list for its group number,
 * sorted by index, and rewrites next_id so each task points at the one after it. Get,
 * GetConfigDatas and GetGroupsFirst all read m_taskGroup. PushGroupTask replaces a whole group
 * with a single task. TaskConfig holds a task's text, its group position, dialogue and NPC fields,
 * and its flagged progress and state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class TaskConfigs : Configs<TaskConfigs, TaskConfig>
{
    /// <summary>
    /// key=group，value=taskconfigs and index from lowwst to highst
    /// </summary>
    public List<List<TaskConfig>> m_taskGroup = new List<List<TaskConfig>>();

    public override string GetConfigName()
    {
        return "task";
    }

    /// <summary>
    /// Flattens the groups in list order, each group from lowest to highest index.
    /// </summary>
    protected override Config[] GetConfigDatas()
    {
        List<TaskConfig> list = new List<TaskConfig>();
        for (int i = 0; i < m_taskGroup.Count; i++)
        {
            List<TaskConfig> lgroup = m_taskGroup[i];
            list.AddRange(lgroup);
        }
        return list.ToArray();
    }
    
    /// <summary>
    /// The group with t's group number is emptied and left holding only t; if no such group exists,
    /// a new one is appended. No next_id value is changed here.
    /// </summary>
    public void PushGroupTask(TaskConfig t)
    {
        int group = t.Group;
        for (int i = 0; i < m_taskGroup.Count; i++)
        {
            List<TaskConfig> lgroup = m_taskGroup[i];
            if (lgroup[0].Group == group)
            {
                lgroup.Clear();
                lgroup.Add(t);
                return;
            }
        }
        List<TaskConfig> l = new List<TaskConfig>();
        l.Add(t);
        m_taskGroup.Add(l);
    }

    /// <summary>
    /// Values that are not TaskConfig are ignored.
    /// </summary>
    public override void Add(Config c)
    {
        TaskConfig t = c as TaskConfig;
        if (t == null)
            return;
        int group = t.Group;
        int index = t.Index;
        bool bAdded = false;
        if (m_taskGroup.Count > 0)
        {
            for (int i = 0; i < m_taskGroup.Count; i++)
            {
                List<TaskConfig> lgroup = m_taskGroup[i];
                if (lgroup[0].Group == group)
                {
                    // An index equal to or above the last one appends t. The old last task's
                    // next_id becomes t's SID, while t keeps its own next_id.
                    if (index >= lgroup[lgroup.Count - 1].Index)
                    {
                        lgroup[lgroup.Count - 1]._NextConfigID = t.SID;
                        lgroup.Add(t);
                        bAdded = true;
                    }
                    else if (index < lgroup[0].Index)
                    {
                        // An index below the first puts t at the front, pointing at the old first
                        // task; no task points at t.
                        t._NextConfigID = lgroup[0].SID;
                        lgroup.Insert(0, t);
                        bAdded = true;
                    }
                    else
                    {
                        // Here t falls between the first and last index, so the scan starts just
                        // before the last entry and stops at the nearest task whose index is not
                        // above t's. j = 0 always matches, because t's index is at least the first
                        // one. With indices 1, 3, 5 and t at 4, task 3 links to t, t links to 5,
                        // and t goes to position 2.
                        for (int j = lgroup.Count - 2; j >= 0; j--)
                        {
                            TaskConfig tc = lgroup[j];
                            // Ties go after existing tasks with the same index, so t at 3 in 1, 3,
                            // 5 lands right after 3.
                            if (index >= tc.Index)
                            {
                                tc._NextConfigID = t.SID;
                                t._NextConfigID = lgroup[j + 1].SID;
                                lgroup.Insert(j + 1, t);
                                bAdded = true;
                                break;
                            }
                        }
                    }
                
                // Stops scanning groups once t is placed.
                if (bAdded) break;
                }
            }
        }
        // No group had t's number, so t starts a new group.
        if (!bAdded)
        {
            List<TaskConfig> lgroup = new List<TaskConfig>();
            lgroup.Add(t);
            m_taskGroup.Add(lgroup);
        }
    }

    /// <summary>
    /// Searches every group linearly, each from its end, and returns the first task whose SID
    /// matches, or null.
    /// </summary>
    public override TaskConfig Get(string sID)
    {
        for (int i = 0; i < m_taskGroup.Count; i++)
        {
            List<TaskConfig> lgroup = m_taskGroup[i];
            for (int j = lgroup.Count - 1; j >= 0; j--)
            {
                TaskConfig tc = lgroup[j];
                if (sID == tc.SID)
                {
                    return tc;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns each group's lowest-index task, or null instead of an empty array when there are no
    /// groups.
    /// </summary>
    public TaskConfig[] GetGroupsFirst()
    {
        if(m_taskGroup == null || m_taskGroup.Count == 0)
            return null;
        List<TaskConfig> l = new List<TaskConfig>();
        for (int i = 0; i < m_taskGroup.Count; i++)
        {
            List<TaskConfig> lgroup = m_taskGroup[i];
            if (lgroup.Count > 0)
            {
                l.Add(lgroup[0]);
            }
        }
        if (l.Count == 0)
            return null;
        return l.ToArray();
    }
}


[Serializable]
public class TaskConfig : Config
{
    public TaskConfig()
    {
        this.Define<string>("name");
        this.Define<string>("desc");
        this.Define<string>("info");
        this.Define<string>("pre");
        this.Define<string>("param");
        this.Define<int>("process");            //完成任务需要的进度条总数，条件完成的时候增加一个进度
        this.Define<int>("group");              //任务组
        this.Define<int>("index");              //任务在这个组里的排列顺序
        this.Define<int>("auto_next");          //是否可以自动推进
        this.Define<string>("next_id");         //任务开启后自动开启的下一个任务，只允许任务组间的衔接
        this.Define<int>("cur_pro", ConfigValue.KeyFlag);           //任务当前的条件进度
        this.Define<string>("reward");
        // Numeric text becomes a TaskState via NumToEnum with TaskState.Max as the fallback, and
        // non-numeric text gives TaskState.Max. The state is written back as its integer, or null
        // when absent.
        this.Define<TaskState>("state", (v) =>
        {
            TaskState tvalue = TaskState.Max;
            int value = 0;
            if (int.TryParse(v.ToString(), out value))
            {
                tvalue = Utils.NumToEnum<TaskState, int>(value, TaskState.Max);
            }
            return tvalue;
        }, (v) =>
        {
            if (v != null)
            {
                TaskState tvalue = (TaskState) v;
                return ((int) tvalue).ToString();
            }
            return null;
        }, ConfigValue.KeyFlag);
        // Type text falls back to TaskType.Branch and class text to TaskClass.Max; both are
        // written back as enum names.
        this.Define<TaskType>("type", (v) =>
        {
            return Utils.StrToEnum<TaskType>(v.ToString(), TaskType.Branch, true);
        }, (v) =>
        {
            return v.ToString();
        });
        this.Define<TaskClass>("class", (v) =>
        {
            return Utils.StrToEnum<TaskClass>(v.ToString(), TaskClass.Max, true);
        }, (v) =>
        {
            return v.ToString();
        });
        this.Define<Int64>("begin_npc");            //开始任务npc
        this.Define<Int64>("finish_npc");           //完成任务npc
        this.Define<string>("begin_dlg");           //开始对话节点
        this.Define<string>("process_dlg");         //进行中对话节点
        this.Define<string>("finish_dlg");          //完成对话节点
        this.Define<string>("begin_btn_text");      //开始文本
        this.Define<string>("process_btn_text");    //进行中文本
        this.Define<string>("finish_btn_text");     //完成文本
    }

    public int Group
    {
        get { return this.Get<int>("group"); }
    }

    public int Index
    {
        get { return this.Get<int>("index"); }
    }


    /// <summary>
    /// Add uses this setter to chain tasks inside a group.
    /// </summary>
    public string _NextConfigID
    {
        get { return this.Get<string>("next_id"); }
        set { this.Set("next_id", value); }
    }
}
