/*
 * Displays one item's icon and description. OnOpen requires the first parameter to be an IItem;
 * otherwise it closes the window and reports failure. The icon's ShowItemInfo is switched off, and
 * CloseBg None is set only during init.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDefItemInfo : Window
{
	private UIIcon m_icon = null;
	private Button m_btnOK = null;

	protected override bool OnInit()
	{
		base.OnInit();
		m_btnOK = transform.GetChild<Button>("Close");
		if (m_btnOK != null)
		{
			m_btnOK.onClick.AddListener(m_okClick);
		}
		m_icon = transform.GetChild<UIIcon>("Root/Icon");
		if (m_icon != null)
		{
			m_icon.Init();
			m_icon.ShowItemInfo = false;
		}
		m_reset();
		return true;
	}

	private void m_okClick()
	{
		Close();
	}

	private void m_reset()
	{
		
		CloseBg = CloseBgMode.None;
	}

	protected override bool OnOpen(object[] param)
	{
		var item = GetParamAt(param, 0) as IItem;
		if (item == null)
		{
			Close();
			return false;
		}
		if (m_icon != null)
		{
			m_icon.Set(item);
		}
		Text = item.Desc;

		return true;
	}

	public string Text
	{
		set
		{
			var tx = transform.GetChild<Text>("Root/Desc/Text");
			if (tx != null)
			{
				tx.text = value;
			}
		}
	}


}
