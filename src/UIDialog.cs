/*
 * Runs a conversation. Lines are queued as context entries with AddWord, and each Say call shows
 * the front entry and removes it from the queue. Showing a line puts its role on the chosen side,
 * hides the other side, expands goods tags in the word and tips, and lists the entry's command
 * menu in the scroll view. Tapping the dialog text advances only when no menu is set, and Say
 * closes the window once the queue is empty. The one-shot Say overloads clear the queue first,
 * discarding any pending lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDialog : Window
{
	/// <summary>
	/// 角色是否可显示
	/// </summary>
	public enum RoleDisableShowMode
	{
		/// <summary>
		/// 直接隐藏
		/// </summary>
		Hide,
		/// <summary>
		/// 加灰
		/// </summary>
		Disable
	}
	/// <summary>
	/// 角色选择
	/// </summary>
	public enum RoleSide
	{
		/// <summary>
		/// 左边
		/// </summary>
		Left,
		/// <summary>
		/// 右边
		/// </summary>
		Right
	}

	/// <summary>
	/// One queued line: the speaker, an optional command menu, the side the speaker is drawn on,
	/// and the text with its bracketed tips.
	/// </summary>
	public class context
	{
		public IRole role = null;
		public CommandCell[] menu = null;
		public RoleSide side = RoleSide.Left;
		public RoleDisableShowMode disableMode = RoleDisableShowMode.Hide;
		public string word = string.Empty;
		public string tips = string.Empty;
	}

	private RectTransform m_roleLeft = null;
	private RectTransform m_roleRight = null;
	private Text m_roleDialog = null;
	private Text m_wordTips = null;
	private XScrollView m_menuRoot = null;
	private CommandCell[] m_menu = null;
	private IRole m_LeftTarget = null;
	private IRole m_RightTarget = null;
	private List<context> m_contexts = new List<context>();

	public void Clear()
	{
		m_contexts.Clear();
		m_menu = null;
	}

	public void AddWord(context w)
	{
		m_contexts.Add(w);
	}

	/// <summary>
	/// The shorter overloads below forward here, filling each argument they lack with empty tips, a
	/// null role or menu, the Left side or Hide mode.
	/// </summary>
	public void AddWord(IRole role, string word, string tips, RoleSide side, CommandCell[] menu, RoleDisableShowMode disableMode)
	{
		var c = new context();
		c.role = role;
		c.word = word;
		c.tips = tips;
		c.side = side;
		c.menu = menu;
		c.disableMode = disableMode;
		m_contexts.Add(c);
	}

	public void AddWord(IRole role, string word, string tips, RoleSide side, RoleDisableShowMode disableMode)
	{
		AddWord(role, word, tips, side, null, disableMode);
	}

	public void AddWord(IRole role, string word, RoleSide side, RoleDisableShowMode disableMode)
	{
		AddWord(role, word, string.Empty, side, null, disableMode);
	}

	public void AddWord(IRole role, string word, string tips, RoleSide side)
	{
		AddWord(role, word, tips, side, null, RoleDisableShowMode.Hide);
	}

	public void AddWord(IRole role, string word, RoleSide side)
	{
		AddWord(role, word, string.Empty, side, null, RoleDisableShowMode.Hide);
	}

	public void AddWord(string word, string tips)
	{
		AddWord(null, word, tips, RoleSide.Left, null, RoleDisableShowMode.Hide);
	}

	public void AddWord(string word)
	{
		AddWord(null, word, string.Empty, RoleSide.Left, null, RoleDisableShowMode.Hide);
	}

	public IRole RoleLeft
	{
		get
		{
			return m_LeftTarget;
		}
		set
		{
			if (m_roleLeft == null) return;
			// A null role, or one without a model, hides the panel and leaves the stored left
			// target unchanged, so RoleLeft still returns the previous speaker.
			if (value == null || value.Mode == null)
			{
				m_roleLeft.gameObject.SetActive(false);
				return;
			}
			var img = m_roleLeft.GetChild<RectTransform>("Image");
			if (img != null)
			{
				value.Mode.AddToUI(img);
			}
			var nm = m_roleLeft.GetChild<Text>("Name");
			if (nm != null)
			{
				nm.text = value.Name;
			}
			m_roleLeft.gameObject.SetActive(true);
			m_LeftTarget = value;
		}
	}

	public IRole RoleRight
	{
		get
		{
			return m_RightTarget;
		}
		set
		{
			if (m_roleRight == null) return;
			if (value == null || value.Mode == null)
			{
				m_roleRight.gameObject.SetActive(false);
				return;
			}
			var img = m_roleRight.GetChild<RectTransform>("Image");
			if (img != null)
			{
				value.Mode.AddToUI(img);
			}
			var nm = m_roleRight.GetChild<Text>("Name");
			if (nm != null)
			{
				nm.text = value.Name;
			}
			m_roleRight.gameObject.SetActive(true);
			m_RightTarget = value;
		}
	}

	public Color LeftColor
	{
		set
		{
			if (m_roleLeft == null) return;
			var img = m_roleLeft.GetChild<RectTransform>("Image");
			if (img != null)
			{
				// The first Image on or under the model node receives the tint; nothing changes if
				// the model has none.
				var im = img.GetComponentInChildren<Image>();
				if (im != null)
				{
					im.color = value;
				}
			}
		}
	}

	public Color RightColor
	{
		set
		{
			if (m_roleRight == null) return;
			var img = m_roleRight.GetChild<RectTransform>("Image");
			if (img != null)
			{
				var im = img.GetComponentInChildren<Image>();
				if (im != null)
				{
					im.color = value;
				}
			}
		}
	}

	public string Word
	{
		set
		{
			if (m_roleDialog != null)
			{
				m_roleDialog.text = value;
			}
		}
	}

	public string Tips
	{
		set
		{
			if (m_wordTips != null)
			{
				if (!string.IsNullOrEmpty(value))
				{
					// Non-empty tips are shown in parentheses, so "hint" appears as "(hint)";
					// empty tips disable the text.
					m_wordTips.text = "(" + value + ")";
					m_wordTips.enabled = true;
				}
				else
				{
					m_wordTips.enabled = false;
					m_wordTips.text = string.Empty;
				}
			}
		}
	}

	protected override bool OnInit()
	{
		base.OnInit();
		m_roleLeft = transform.GetChild<RectTransform>("Content/Left");
		m_roleRight = transform.GetChild<RectTransform>("Content/Right");
		m_roleDialog = transform.GetChild<Text>("Content/Dialog/Text");
		m_wordTips = transform.GetChild<Text>("Content/Dialog/Tips");
		m_menuRoot = transform.GetChild<XScrollView>("Actions/List");
		if (m_menuRoot != null)
		{
			m_menuRoot.OnShow = m_showMenuItem;
		}
		var tx = transform.GetChild<Button>("Content/Dialog");
		tx.onClick.AddListener(() =>
		{
			// While a menu is set the player must pick a command, so a tap on the text advances
			// only when there is none.
			if (m_menu == null || m_menu.Length == 0)
			{
				Say();
			}
		});
		RoleLeft = null;
		RoleRight = null;
		CloseBg = CloseBgMode.CloseTop;

		return true;
	}

	private void m_showMenuItem(XScrollItem item)
	{
		var cmd = item.Data as CommandCell;
		if (cmd == null || string.IsNullOrEmpty(cmd.Desc)) return;
		var root = item.UI;
		var btn = root.GetComponent<Button>();
		var tx = root.GetChild<Text>("Text");
		tx.text = cmd.Desc;
		// Old listeners are removed first so that a button shown again runs only its current
		// command.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(() =>
		{
			cmd.Execute();
		});
		root.gameObject.SetActive(true);
	}

	private void AddMenu(CommandCell cmd)
	{
		// Commands without a description stay out of the list, so a menu made only of them shows
		// nothing but still blocks advancing by tap.
		if (cmd == null || string.IsNullOrEmpty(cmd.Desc)) return;
		m_menuRoot.Add(cmd);
	}

	private void loadMenu()
	{
		if (m_menuRoot == null) return;
		// The list is cleared before the null check, so a line without a menu also removes the
		// previous line's buttons.
		m_menuRoot.Clear();
		if (m_menu == null) return;
		for (int i = 0; i < m_menu.Length; i++)
		{
			AddMenu(m_menu[i]);
		}
	}

	protected override void OnRefresh()
	{
		loadMenu();
	}

	public CommandCell[] Menu {
		set
		{
			m_menu = value;
		}
	}

	public RoleDisableShowMode DisableMode = RoleDisableShowMode.Hide;
	public RoleSide RoleShowSide = RoleSide.Left;

	public void Say()
	{
		if (m_contexts.Count == 0)
		{
			Close();
			return;
		}
		var c = m_contexts[0];
        if (c.side == RoleSide.Left)
        {
            RoleLeft = c.role;
            disableRole(RoleSide.Right, c.disableMode);
        }
        else
        {
            RoleRight = c.role;
            disableRole(RoleSide.Left, c.disableMode);
        }
		Word = m_perserWord(c.word);
		Tips = m_perserWord(c.tips);
		Menu = c.menu;
		// Only the last queued line without a menu gets CloseTop, and every other line gets
		// JustBg, so a UICloseBg bound to this window does not close it mid-conversation. With two
		// lines queued, the first shows with JustBg and the second with CloseTop.
		if (m_contexts.Count == 1 && (c.menu == null || c.menu.Length == 0))
		{
			CloseBg = CloseBgMode.CloseTop;
		}
		else
		{
			CloseBg = CloseBgMode.JustBg;
		}
		m_contexts.RemoveAt(0);
		setActive(true);
		loadMenu();
	}


    public void Say(string word)
	{
		if (RoleShowSide == RoleSide.Left)
		{
			Say(RoleLeft, word, RoleSide.Left, null, DisableMode);
		}
		else
		{
			Say(RoleRight, word, RoleSide.Right, null, DisableMode);
		}
	}

    public void Say(IRole role, string word)
	{
		Say(role, word, RoleShowSide, null, DisableMode);
	}

    public void LeftSay(string word, CommandCell[] menu = null)
	{
		Say(RoleLeft, word, RoleSide.Left, menu, DisableMode);
	}

    public void RightSay(string word, CommandCell[] menu = null)
	{
		Say(RoleRight, word, RoleSide.Right, menu, DisableMode);
	}


    public void Say(IRole role, string word, RoleSide side)
	{
		Say(role, word, side, null, DisableMode);
	}

    public void Say(IRole role, string word, RoleSide side, CommandCell[] menu)
	{
		Say(role, word, side, menu, DisableMode);
	}

    /// <summary>
    /// Clears the queue first, so pending lines are dropped and this becomes the only line.
    /// </summary>
    public void Say(IRole role, string word, RoleSide side, CommandCell[] menu, RoleDisableShowMode disableMode)
	{
		Clear();
		AddWord(role, word, string.Empty, side, menu, disableMode);
		Say();
	}

	private void disableRole(RoleSide s, RoleDisableShowMode m)
	{
		if (s == RoleSide.Left)
		{
			m_roleLeft.gameObject.SetActive(false);
		}
		else
		{
			m_roleRight.gameObject.SetActive(false);
		}
	}

	protected override bool OnOpen(object[] param)
	{
        // Each open starts with an empty queue, so lines are added after opening.
        Clear();
		return true;
	}

	/// <summary>
	/// Expands {key=value} tags. A tag whose key is goodsname in any letter case, and whose value
	/// parses as the id of a known goods entry, becomes that goods' HTML name. Every other tag is
	/// dropped, and the text outside tags is kept. For "Get {goodsname=1001}!" with 1001 known, the
	/// result is "Get " + name + "!", while "{x=1}" vanishes.
	/// </summary>
	private string m_perserWord(string text)
	{
		List<string> ss = new List<string>();
		bool tagbegin = false;
		int index = 0;
		var chars = text.ToCharArray();
		for (int i = 0; i < chars.Length; i++)
		{
			var d = chars[i];
			// A '{' inside an open tag is plain tag text, and a '}' outside any tag stays in the
			// output.
			if (!tagbegin && d == '{')
			{
				var _s = text.Substring(index, i - index);
				ss.Add(_s);
				index = i + 1;
				tagbegin = true;
			}
			else if (tagbegin && d == '}')
			{
				tagbegin = false;
				var tag = text.Substring(index, i - index);
				// Only the part between the first and second '=' is used as the id, so
				// "goodsname=12=3" looks up 12.
				var tg = tag.Split('=');
				if (tg.Length >= 2)
				{
					var tk = tg[0].ToLower();
					if (tk == "goodsname")
					{
                        long id = 0;
                        if (long.TryParse(tg[1], out id))
                        {
                            var gd = GoodsManager.Instance.Get(id);
                            if (gd != null)
                            {
                                var g = GoodsManager.Instance.GoodsName4Html(id);
                                if (!string.IsNullOrEmpty(g))
                                {
                                    ss.Add(g);
                                }
                            }
                        }
					}
				}
				index = i + 1;
			}
		}
		// The tail after the last tag is appended; an unclosed tag also lands here without its
		// brace, so "a{b" returns "ab".
		if (index < text.Length)
		{
			var _s = text.Substring(index, text.Length - index);
			ss.Add(_s);
		}
		return string.Concat(ss.ToArray());
	}
}
