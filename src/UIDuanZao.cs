/*
 * Hosts a window with four tabbed sub-panels and switches between them. OnInit finds the panels
 * and tab buttons under fixed child paths and wires each tab to m_showPanel with an index from 0
 * to 3. OnOpen sets the title from DuanZaoCore's level and picks the starting tab from the first
 * open parameter. m_curPanel holds the one visible panel: m_showPanel closes it before showing
 * another, and OnRefresh forwards to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDuanZao : Window
{
	/// <summary>
	/// Holds a language key until m_initWord replaces it with the localized format string, which
	/// TitleLevel fills with the level value.
	/// </summary>
	static string sys_dzao_title_level = "sys_dzao_title_level";

	private UIDuanZao_DuanZaoPanel m_duanZaoPanel;
	private UIDuanZao_RefinePanel m_refinePanel;
	private UIDuanZao_DecomposPanel m_decomposPanel;
	private UIDuanZao_RecastPanel m_recastPanel;

	private UIDuanZao_PanelBase m_curPanel;

	private UIButton m_btn_duanZao;
	private UIButton m_btn_refine;
	private UIButton m_btn_decompos;
	private UIButton m_btn_recast;

	/// <summary>
	/// Static so the key-to-text swap happens only once per process; a second lookup would pass
	/// already localized text as a key.
	/// </summary>
	private static bool s_initedWord = false;

	private void m_initWord()
	{
		if (s_initedWord) return;
		s_initedWord = true;

		sys_dzao_title_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_title_level);
	}

	protected override bool OnInit ()
	{
		m_initWord();

		m_duanZaoPanel = UnityEx.GetChild<UIDuanZao_DuanZaoPanel>(transform, "Root/Panel/DuanZao");
		m_refinePanel = UnityEx.GetChild<UIDuanZao_RefinePanel>(transform, "Root/Panel/Refine");
		m_decomposPanel = UnityEx.GetChild<UIDuanZao_DecomposPanel>(transform, "Root/Panel/Decompos");
		m_recastPanel = UnityEx.GetChild<UIDuanZao_RecastPanel>(transform, "Root/Panel/Recast");

		m_btn_duanZao = UnityEx.GetChild<UIButton>(transform, "Root/TableButton/DuanZao");
		if (m_btn_duanZao != null)
		{
			// Switches only when the button reports state "n"; m_showPanel gives every tab "n"
			// except the chosen one, which gets "s".
			m_btn_duanZao.ClickAction = delegate(string s) {
				if (s == "n")
				{
					m_showPanel(0);
				}
			};
		}

		m_btn_refine = UnityEx.GetChild<UIButton>(transform, "Root/TableButton/Refine");
		if (m_btn_refine != null)
		{
			m_btn_refine.ClickAction = delegate(string s) {
				if (s == "n")
				{
					m_showPanel(1);
				}
			};
		}
		
		m_btn_decompos = UnityEx.GetChild<UIButton>(transform, "Root/TableButton/Decompos");
		if (m_btn_decompos != null)
		{
			m_btn_decompos.ClickAction = delegate(string s) {
				if (s == "n")
				{
					m_showPanel(2);
				}
			};
		}

		m_btn_recast = UnityEx.GetChild<UIButton>(transform, "Root/TableButton/Recast");
		if (m_btn_recast != null)
		{
			m_btn_recast.ClickAction = delegate(string s) {
				if (s == "n")
				{
					m_showPanel(3);
				}
			};
		}

		Button closeTable = UnityEx.GetChild<Button>(transform, "Root/TableButton/Close");
		if(closeTable != null)
		{
			closeTable.onClick.AddListener(delegate
			{
                Close();
			});
		}

		Button closeButton = UnityEx.GetChild<Button>(transform, "Root/Close");
		if(closeButton != null)
		{
			closeButton.onClick.AddListener(delegate
			{
				Close();
			});
		}
		return true;
	}

	protected override void OnBack ()
	{
		Close();
	}

	/// <summary>
	/// Write-only: each set looks up the Root/Title text again and formats the localized title with
	/// the value, and does nothing if that child is missing.
	/// </summary>
	public int TitleLevel{
		set{
			var level = UnityEx.GetChild<Text>(transform, "Root/Title");
			if(level != null)
			{
				level.text = string.Format(sys_dzao_title_level, value);
			}
		}
	}

	protected override bool OnOpen (object[] param)
	{
		TitleLevel = DuanZaoCore.Instance.Level;

		int type = 0;
		if (param != null && param.Length > 0)
		{
			// If the parameter does not parse, TryParse sets type to 0, so the first tab opens,
			// the same as with no parameters.
			int.TryParse(param[0].ToString(), out type);
		}

		m_showPanel(type);
		return true;
	}

	/// <summary>
	/// Resets all four tabs to "n" and closes the current panel before showing the requested one,
	/// so at most one panel is open. A type outside 0 to 3, or a missing panel, leaves no panel
	/// current, and OnRefresh then does nothing.
	/// </summary>
	private void m_showPanel(int type)
	{
		m_btn_duanZao.CurState = "n";
		m_btn_refine.CurState = "n";
		m_btn_decompos.CurState = "n";
		m_btn_recast.CurState = "n";

		if (m_curPanel != null)
		{
			m_curPanel.Close();
			m_curPanel = null;
		}

		if (type == 0)
		{
			m_btn_duanZao.CurState = "s";

			if (m_duanZaoPanel != null)
			{
				m_duanZaoPanel.Show();
				m_curPanel = m_duanZaoPanel;
			}
		}
		else if (type == 1)
		{
			m_btn_refine.CurState = "s";

			if (m_refinePanel != null)
			{
				m_refinePanel.Show();
				m_curPanel = m_refinePanel;
			}
		}
		else if (type == 2)
		{
			m_btn_decompos.CurState = "s";

			if (m_decomposPanel != null)
			{
				m_decomposPanel.Show();
				m_curPanel = m_decomposPanel;
			}
		}
		else if (type == 3)
		{
			m_btn_recast.CurState = "s";

			if (m_recastPanel != null)
			{
				m_recastPanel.Show();
				m_curPanel = m_recastPanel;
			}
		}
	}

	protected override void OnRefresh()
	{
		if (m_curPanel != null)
		{
			m_curPanel.Refresh();
		}
	}
}
