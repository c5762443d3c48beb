/*
 * Adds one cell to the agent for mine "201" in the XueYuScene, and the cell fires while task M002
 * is begun or finished. Acting opens a dialog in two stages, and the reached stage is kept in the
 * agent's Flags under the cell's tag. In stage 0 a command sets the flag to 1 and opens stage 1
 * when its dialog closes. Stage 1 offers to open the box, which removes item 300001 to clear the
 * flag and finish M002.
 */
using System;
using UnityEngine;

public class MineWaterThinkAgent : ThinkAgent<MineWater>
{
    public MineWaterThinkAgent(string id) : base(id)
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
            MineWaterThinkAgent thinkAgent = new MineWaterThinkAgent(scene.GetThinkEnityID(EntityType.Mine, "201"));
            thinkAgent.Add(new ThinkCell("Seach Food", "有铁匠钥匙的时候，才能挖掘地下食物",
                () =>
                {
                    TaskState ts = TaskManager.Instance.CheckTaskState("M002");
                    return ts == TaskState.Begin || ts == TaskState.Finish;
                },
                (ThinkCell) =>
                {

                    // A flag of 0 starts at the well and 1 resumes at the box, so a player who
                    // closes the box dialog without opening it skips the rope next time.
                    int state = thinkAgent.Flags[ThinkCell.Tag];
                    ThinkCell.Done();
                    Action ac = null;
                    // Both locals are declared before either lambda is built so that ac's command
                    // can reach ac2 through the closure.
                    Action ac2 = null;
                    ac = () =>
                    {
                        var dlg = WindowsRoot.Open<UIDialog>();
                        dlg.Clear();
                        dlg.AddWord(Player.Current, "这就是铁匠说的<color=#00bb00ff>枯井</color>，似乎废弃久已！", "你观察了片刻，看到绳子", side: UIDialog.RoleSide.Left,
                            menu: new CommandCell[] {
                                            new CommandCell(null, "拉绳子上来", (p) => {
                                                // The flag is set before the dialog closes, so stage
                                                // 1 is remembered even if the box dialog is later
                                                // left.
                                                thinkAgent.Flags[ThinkCell.Tag] = 1;
                                                // The box dialog opens from this dialog's close
                                                // action, after it has closed.
                                                dlg.OnCloseAction = ac2;
                                                dlg.Close();
                                            })
                            }
                            ,disableMode: UIDialog.RoleDisableShowMode.Hide
                            );
                        dlg.Say();
                    };
                    ac2 = () => {
                        var dlg = WindowsRoot.Open<UIDialog>();
                        dlg.Clear();
                        dlg.AddWord(new UIDialog.context()
                        {
                            role = Player.Current,
                            side = UIDialog.RoleSide.Left,
                            word = "箱子覆盖厚厚的灰尘，应该很久没动过了，这应该就是存储食物的箱子了。",
                            tips = "需要钥匙才能打开",
                            menu = new CommandCell[]
                                {
                                                new CommandCell(null, "打开", (p) => {
                                                    // The flag clears and the task ends only when one of
                                                    // item 300001 is removed; otherwise this handler
                                                    // does nothing more.
                                                    if (Player.Current.Warehouse.Del(300001, 1))
                                                    {
                                                        thinkAgent.Flags.Del(ThinkCell.Tag);
                                                        // M002 ends and the guide runs only once the dialog
                                                        // has closed.
                                                        dlg.OnCloseAction = () => {
                                                            TaskManager.Instance.Over("M002");
                                                            TaskManager.Instance.Guide();
                                                        };
                                                        dlg.Close();
                                                    }
                                                })
                                }
                        }
                            );
                        dlg.Say();
                    };

                    // A flag value other than 0 or 1 opens no dialog.
                    if (state == 0)
                    {
                        ac();
                    }
                    if ( state == 1)
                    {
                        ac2();
                    }

                }));

        }
    }
}
