/*
 * A window that lists the immortals that can be used in a battle and reports which one the player
 * picks. OnOpen reads a BattleCore from param[0], keeps only immortals whose check state is below
 * 3, sorts them and fills the scroll view. The view's OnShow callback draws each item. Picking an
 * item closes the window and then raises OnSelect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISelectImmortal : Window
{
	protected XScrollView m_listView;

	private Text m_noTips;
	
	private BattleCore m_battle;

	/// <summary>
	/// Raised with the chosen info after the window has closed. If it is null, a pick only closes
	/// the window.
	/// </summary>
	public System.Action<ImmortalInfo> OnSelect;

	protected override bool OnInit()
	{
		m_noTips = UnityEx.GetChild<Text>(this.transform, "Root/NoTips");

		m_listView = UnityEx.GetChild<XScrollView>(this.transform, "Root/ScrollView");
		if (m_listView == null)
		{
			return false;
		}
		m_listView.OnShow = m_onShowItem;

		Button btn = UnityEx.GetChild<Button>(this.transform, "Root/Close");
		if (btn != null)
		{
			btn.onClick.AddListener(Close);
		}

		return base.OnInit();
	}

	protected override void OnBack()
	{
		Close();
	}

	private void m_onShowItem(XScrollItem item)
	{
		// Data holds the m_immortalItem added in OnOpen. Any other data type makes curItem null,
		// and Show then throws.
		m_immortalItem curItem = item.Data as m_immortalItem;

		RectTransform ui = item.UI;

		curItem.Show(ui);
	}

	protected override bool OnOpen(object[] param)
	{
		if (param == null || param.Length == 0)
		{
			return false;
		}

		m_battle = param[0] as BattleCore;
		if (m_battle == null)
		{
			return false;
		}

		List<m_immortalItem> list = new List<m_immortalItem>();
		ImmortalInfo[] all = ImmortalCore.Instance.GetAllImmortalInfo();
		foreach (ImmortalInfo item in all)
		{
			int state = BattleActionCallImmortal.CheckImmortal(m_battle, item);
			// States of 3 or higher are dropped. States 0 to 2 stay in the list.
			if (state >= 3)
			{
				continue;
			}

			m_immortalItem temp = new m_immortalItem(state, item, m_OnSelect);
			list.Add(temp);
		}
		if (list.Count == 0)
		{
			if (m_noTips != null)
			{
				m_noTips.gameObject.SetActive(true);
			}
		}
		else
		{
			if (m_noTips != null)
			{
				m_noTips.gameObject.SetActive(false);
			}
		}

		// Items with state 0 come first, ordered by falling Power. The rest follow, higher state
		// first. For example, (0, power 5), (1), (0, power 9), (2) sorts to (0, power 9), (0,
		// power 5), (2), (1).
		list.Sort(delegate(m_immortalItem i1, m_immortalItem i2)
        {
            if (i1.State == 0 && i2.State == 0)
            {
                XNumber diff = i2.Info.Power - i1.Info.Power;
                if (diff > 0)
                {
                    return 1;
                }
                return diff < 0 ? -1 : 0;
            }
            if (i1.State == 0)
            {
                return -1;
            }
            if (i2.State == 0)
            {
                return 1;
            }
            return i2.State - i1.State;
        });

		m_listView.Clear();
		for (int i = 0; i < list.Count; i++)
		{
			m_listView.Add(list[i]);
		}

		return base.OnOpen(param);
	}

	private void m_OnSelect(ImmortalInfo info)
	{
		Debug.Log("m_OnSelect(ImmortalInfo info)");
		if (info == null)
		{
			return;
		}

		// The window closes before OnSelect runs, so the handler sees it already closed.
		Close();

		if (OnSelect != null)
		{
			OnSelect(info);
		}
	}
}
