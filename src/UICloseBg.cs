/*
 * Backdrop window bound to another window, which is passed as the first open parameter. A click on
 * it closes both windows, but only once a short hold time has run out and the bound window's
 * CloseBg mode is CloseTop. UIUpdate counts the hold time down, shows the tip text for CloseTop
 * and hides it for JustBg.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICloseBg : Window
{
	private Button m_closeBG = null;
	private UIText m_tips = null;
	private Window m_closeWin = null;
	private float m_holdTime = 0.3f;

	public string Tips
	{
		get
		{
			return m_tips != null ? m_tips.text : string.Empty;
		}
		set
		{
			if (m_tips != null)
			{
				m_tips.text = value;
			}
		}
	}

	public string DefTips
	{
		get
		{
			return m_tips != null ? m_tips.DefStr : string.Empty;
		}
	}

    public Window CloseWin
    {

        get
        {
            return m_closeWin;
        }

        set
        {
            m_closeWin = value;
        }
    }

    protected override bool OnInit()
	{
		base.OnInit();
		m_closeBG = transform.GetChild<Button>("CloseBG");
		m_tips = transform.GetChild<UIText>("CloseBG/Text");
		m_closeBG.onClick.AddListener(() => {
			click();
		});
		CloseBg = CloseBgMode.None;

		return true;
	}

	protected override bool OnOpen(object[] param)
	{
		// Each open restarts the delay; if UpdateDeltaTime is 0.1, clicks during the first three
		// updates are ignored.
		m_holdTime = 0.3f;
		UpdateRate = 3;
		CloseBg = CloseBgMode.None;
		m_closeWin = GetParamAt(param, 0) as Window;
		if (m_closeWin == null)
		{
			// With no bound window there is nothing to close alongside, so the backdrop closes
			// itself and the open fails.
			Close();
			return false;
		}
		Tips = DefTips;

		return true;
	}

	private void click()
	{
		if (m_closeWin == null)
		{
			Close();
		}
		else if (m_holdTime <= 0 && m_closeWin.CloseBg == CloseBgMode.CloseTop)
		{
			Close();
			m_closeWin.Close();
		}
	}

	public float HoldTime
	{
		set
		{
			m_holdTime = value;
		}
	}

	protected override void UIUpdate()
	{
		if (m_holdTime > 0)
		{
			m_holdTime -= UpdateDeltaTime;
		}
		if (m_closeWin.CloseBg == CloseBgMode.JustBg)
		{
			m_tips.gameObject.SetActive(false);
		}
		else if (m_closeWin.CloseBg == CloseBgMode.CloseTop)
		{
			m_tips.gameObject.SetActive(true);
		}
	}

}
