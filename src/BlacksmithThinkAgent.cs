/*
 * Builds the think agent for building "102" in a XueYuWorld whose ID is "XueYuScene" and gives it
 * two cells. Each cell pairs a condition on a task's state with an action that opens that task's
 * dialog.
 */
using UnityEngine;

public class BlacksmithThinkAgent : ThinkAgent<BuildingBlacksmith>
{
    public BlacksmithThinkAgent( string id) : base( id)
    {
        
    }
    public static void Load( XueYuWorld scene)
    {
        if (scene == null)
            return;
        if (scene != null)
        {
            LoadXueyu(scene);
        }
    }
    static void LoadXueyu(XueYuWorld scene)
    {
        if (scene.ID == "XueYuScene")
        {
            BlacksmithThinkAgent thinkAgent = new BlacksmithThinkAgent(scene.GetThinkEnityID(EntityType.Building, "102"));
            thinkAgent.Add(new ThinkCell("FirstVisit", "如果第一次访问，显示对话", () => { return TaskManager.Instance.CheckTaskState("M001") == TaskState.Begin; },
                (ThinkCell) => {
                    TaskDialog.ShowTaskDialog("M001");
                }));
            // The condition is true while M003 is begun and also once it is finished, so the
            // dialog still opens after completion.
            thinkAgent.Add(new ThinkCell("Task_M003", "把食物给铁匠", () => { return TaskManager.Instance.CheckTaskState("M003") == TaskState.Begin || TaskManager.Instance.CheckTaskState("M003") == TaskState.Finish; },
                (ThinkCell) => {
                    TaskDialog.ShowTaskDialog("M003");
                }));
        }
    }
}
