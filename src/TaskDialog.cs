/*
 * Builds the dialog sequence for one task from its current state. The constructor resolves the
 * state's dialog config, turns each line into a UIDialog context with its speaking role, and
 * attaches one command that advances the task. ShowTaskDialog creates a dialog and opens the
 * UIDialog window. The window must be open before the command runs, since the command closes m_ui.
 */
using System;
using UnityEngine;

public class TaskDialog
{
	private TaskDialog(TaskInfo task)
	{
		this.IsValid = false;

		string dialogID = null;
		// Only CanAccept, Begin and Finish have a dialog; any other state leaves dialogID null and
		// IsValid false.
		if (task.State == TaskState.CanAccept)
			dialogID = task.BeginDlg;
		else if (task.State == TaskState.Begin)
			dialogID = task.ProcessDlg;
		else if (task.State == TaskState.Finish)
			dialogID = task.FinishDlg;
		if (string.IsNullOrEmpty(dialogID) == true) {
			return;
		}

		DialogSampleConfig config = Configs<DialogSampleConfigs, DialogSampleConfig>.Instance.Get(dialogID);
		if (config == null) {
			Debug.LogError(string.Format("无法获得任务对话 {0}", dialogID));
			return;
		}

		var words = config.Words;
		if (words == null || words.Length == 0) {
			return;
		}
		this.m_words = new UIDialog.context[words.Length];
		for (int i = 0; i < words.Length; i++) {
			var word = words [i];

            long roleID = 0;
            IRole role = null;
            // A role ID of "0" means the current player; other numbers build an NPC with ID -1
            // from NPC config. Text that will not parse, or an unknown NPC, leaves the role null.
            if(long.TryParse(word.roleID, out roleID)) {
                if( roleID == 0 ) {
                    role = Player.Current;
                } else {
                    var npcConfig = Configs<NPCConfigs, NPCConfig>.Instance.Get(roleID);
                    if (npcConfig != null) {
                        var n = new NPC(-1, npcConfig);
                        role = n;
                    }
                }
            }

            var  w = new UIDialog.context() {
                role = role,
                side = word.side,
                word = word.text,
                tips = word.tips,
            };
			this.m_words [i] = w;
		}

        if (task.State == TaskState.CanAccept) {
            m_action = new CommandCell(TaskState.CanAccept.ToString(), task.BeginBtnText, (object[] p) => {
                TaskManager.Instance.Begin(task.ID);
                if( m_ui != null ) {
                    m_ui.Close();
                }
            });
        } else if (task.State == TaskState.Begin) {
            // The task state is read again when the command runs, after the dialog closes; if it
            // has reached Finish by then, the finish-phase dialog opens next.
            m_action = new CommandCell(TaskState.Begin.ToString(), task.ProcessBtnText, (object[] p) => {
                    // 关闭对话
                    if (m_ui != null) {
                        m_ui.Close();
                    }
                
                // 如果继续会到结束则打开结束对话
                if (task.State == TaskState.Finish) {
                    TaskDialog.ShowTaskDialog(task.ID);
                }
            });
        } else if (task.State == TaskState.Finish) {
            m_action = new CommandCell(TaskState.Finish.ToString(), task.FinishBtnText, (object[] p) => {
                TaskManager.Instance.Over(task.ID);
                if( m_ui != null ) {
                    m_ui.Close();
                }
            });
        }

        if (m_action != null) {

            // A non-empty Desc puts the command as a menu on the last line; otherwise it runs when
            // the dialog window closes.
            if (string.IsNullOrEmpty(m_action.Desc) == false) {
                m_words[m_words.Length - 1].menu = new CommandCell[] {
                    m_action
                };
            } else {
                OnEndAction += () => {
                    m_action.Execute();
                };
            }

        }
        IsValid = true;
	}

	public bool IsValid{ get; private set;}

    UIDialog.context[] m_words;

    CommandCell m_action;
    UIDialog m_ui;
    public event Action OnEndAction;

	public void Show()
	{
        if( IsValid == false ) {
            return;
        }

        m_ui = WindowsRoot.Open<UIDialog>();
        if( m_ui == null ) {
            return;
        }
        m_ui.Clear();

		for (int i = 0; i < m_words.Length; i++) {
			m_ui.AddWord (m_words[i]);
		}
        // Passes on the handlers subscribed at this point, so handlers added after Show do not
        // reach this window.
        m_ui.OnCloseAction = OnEndAction;
		m_ui.Say ();
	}

	public static TaskDialog CreateTaskDialog (string taskID)
	{
        // Tasks already held by TaskManager use their live state; otherwise a TaskAgent built from
        // the static config stands in for the task.
        var info = TaskManager.Instance.Get(taskID);
        if( info != null ) {
            TaskDialog td = new TaskDialog(info);
            if( td.IsValid == true) {
                return td;
            }
            return null;

        }

        var cfg = Configs<TaskConfigs, TaskConfig>.Instance.Get(taskID);
        if( cfg == null ) {
            Debug.LogError(string.Format("无法获得任务配置 {0}", taskID));
            return null;
        }
        var a = new TaskAgent(cfg);
        var d = new TaskDialog(a);
        if (d.IsValid == true) {
            return d;
        }
        return null;
	}

	public static TaskDialog ShowTaskDialog(string taskID)
	{
		var dialog = CreateTaskDialog (taskID);
		if(dialog != null)
		{
			dialog.Show();
		}
		return dialog;
	}
}
