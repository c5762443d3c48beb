/*
 * A window hosts several activity panels under its Activity child, plus a scrolling list of
 * buttons, each tied to one panel through UIActivityButton. Opening the window picks a panel from
 * the ActivityType in the first parameter. ShowActivity closes and hides every panel, opens the
 * chosen one, then selects and scrolls to its button. m_curPanel records the open panel: button
 * clicks switch to their own panel, and window refresh and close are passed through to it. Buttons
 * use state "n" for unselected and "s" for selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
[AddComponentMenu("Window/UIActivity")]
public class UIActivity : Window {

	/// <summary>
	/// Values are cast from the first open parameter. An unknown value falls back to the Suangua
	/// panel.
	/// </summary>
	public enum ActivityType{
		Suangua 	= 0,
		VipMoon		= 1,
		ShuangDan	= 2,
	}

	private XScrollView m_panel_buttons;
	private Text m_title;
	private Transform m_actRoot;
	private Button m_mask;
	
	private static bool s_initedWord = false;
	private static string sys_vip_right_level = "sys_vip_right_level";
	private void m_initWord()
	{
		if (s_initedWord == true)
			return;
		s_initedWord = true;
		sys_vip_right_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (sys_vip_right_level);
	}
	
	protected override bool OnInit ()
	{
		m_initWord ();
		m_panel_buttons = UnityEx.GetChild<XScrollView> (this.transform, "Buttons/List");
		if (m_panel_buttons != null) {
			// One method, m_showInfo, fills list items both on show and on refresh. The start and
			// end index callbacks do nothing.
			m_panel_buttons.OnShow 				= this.m_showInfo;
			m_panel_buttons.OnRefresh 			= this.m_showInfo;
			m_panel_buttons.OnShowStartIndex 	= this.m_showLevelInfo;	
			m_panel_buttons.OnShowEndIndex 		= this.m_showLevelInfo;
			m_panel_buttons.Init();
		}
		
		m_actRoot = this.transform.Find ("Activity");
		Button close = UnityEx.GetChild<Button> (this.transform, "Frame/UIClose");
		if (close != null)
			close.onClick.AddListener (Close);

		m_mask = UnityEx.GetChild<Button>(this.transform, "Mask");
		m_title = UnityEx.GetChild<Text>(this.transform, "Frame/Title");
		// The mask starts hidden. Panels turn it on through ShowMask.
		this.ShowMask ( false );
		return true;
	}
	
	protected override void OnBack ()
	{
		this.Close ();
	}

	private void m_showLevelInfo(int index)
	{
	}

	/// <summary>
	/// The item is hidden while it is set up and is shown again only when it has both UIButton and
	/// UIActivityButton. An item missing either one stays inactive.
	/// </summary>
	private void m_showInfo(XScrollItem item)
	{
		RectTransform urt = item.UI;
		if(urt == null)
			return;
		urt.gameObject.SetActive( false );
		UIButton uib = urt.GetComponent<UIButton>();
		UIActivityButton uiactbutton = urt.GetComponent<UIActivityButton>();
		if(uiactbutton == null || uib == null)
			return;
		UIActivityPanelBase findActPanel = uiactbutton.ActiviyPanel;
		if(findActPanel == null)
		{
			uib.ClickAction = null;
		}
		else
		{
			// The button is marked selected only when its panel is the one currently open.
			if(m_curPanel == null || m_curPanel != findActPanel)
				uib.CurState = "n";
			else
				uib.CurState = "s";
			// Only a click in the unselected state switches panels, so clicking the selected
			// button again does nothing.
			uib.ClickAction = (string s)=>{
				if(s == "n")
				{
					m_showPanel( findActPanel );
					uib.CurState = "s";
				}
			};
		}
		urt.gameObject.SetActive( true );
	}

	#region override inherited
	/// <summary>
	/// A null param array shows Suangua and returns false. An empty array also shows Suangua but
	/// returns true.
	/// </summary>
	protected override bool OnOpen (params object[] param) {
		if (param == null) {
			this.ShowActivity<UIDailySuangua> ();
			return false;
		}

		ActivityType atType = (param == null || param.Length == 0 ) ? ActivityType.Suangua : (ActivityType)GetParamAt (param, 0);
		if (atType == ActivityType.Suangua) {
			this.ShowActivity<UIDailySuangua> ();
		} else if (atType == ActivityType.VipMoon) {
			this.ShowActivity<UIVipMoon> ();
		} else if (atType == ActivityType.ShuangDan) {
			this.ShowActivity<UIActShuangDan> ();
		}else{
			this.ShowActivity<UIDailySuangua> ();
		}
		return true;
	}
	protected override void OnRefresh()
	{
		if (m_curPanel != null) {
			m_curPanel.Refresh ();
		}
	}
	protected override void OnClose()
	{
		if (m_curPanel != null) {
			m_curPanel.Close ();
		}
	}
	#endregion

	/// <summary>
	/// Each panel found under the activity root is closed before its object is deactivated. Then
	/// every list button is reset to unselected, and ShowActivity reselects the chosen one
	/// afterwards.
	/// </summary>
	private void m_hideAllAct()
	{
		if (m_actRoot == null)
			return;
		for (int i = 0; i < m_actRoot.childCount; i++)
		{
			Transform child = m_actRoot.GetChild(i);
			UIActivityPanelBase uiab = child.GetComponent<UIActivityPanelBase>();
			if(uiab != null)
				uiab.Close();
			child.gameObject.SetActive( false );
		}
		XScrollItem[] xsi = this.m_panel_buttons.GetAllItems ();
		for (int j = 0; j < xsi.Length; j++) {
			RectTransform scrUIRT = xsi [j].UI;
			if (scrUIRT == null)
				continue;
			UIButton uib = scrUIRT.GetComponent<UIButton> ();
			uib.CurState = "n";
		}
	}
	private UIActivityPanelBase m_curPanel = null;
	/// <summary>
	/// Hiding everything first leaves only one panel active. The object is activated before Init
	/// and Open are called.
	/// </summary>
	private void m_showPanel(UIActivityPanelBase act)
	{
		if (act == null)
			return;
		this.m_hideAllAct ();
		act.gameObject.SetActive (true);
		act.Init ();
		act.Open ();
		m_curPanel = act;
	}
	public void ShowActivity<T>() where T:UIActivityPanelBase
	{
		// The search includes inactive children, because m_hideAllAct leaves panels deactivated.
		// If nothing matches, m_showPanel returns without a change, but the loop below still looks
		// for a matching button.
		UIActivityPanelBase uiab = (UIActivityPanelBase)m_actRoot.GetComponentInChildren<T> (true);
		m_showPanel (uiab);

		XScrollItem[] xsi = this.m_panel_buttons.GetAllItems ();
		for (int j = 0; j < xsi.Length; j++) {
			RectTransform scrUIRT = xsi [j].UI;
			if (scrUIRT == null)
				continue;
			UIActivityButton uiabButton = scrUIRT.GetComponent<UIActivityButton>();
			// The first button whose panel is of type T is selected and scrolled into view.
			if(uiabButton != null && (uiabButton.ActiviyPanel is T))
			{
				//find it.
				UIButton uib = scrUIRT.GetComponent<UIButton>();
				if(uib != null)
					uib.CurState = "s";
				m_panel_buttons.ShowIndex( j );
				break;
			}
		}
	}
	public void ShowMask( bool bshow )
	{
		if (m_mask != null)
			m_mask.gameObject.SetActive( bshow );
	}
	public string Title { set { if(m_title != null) m_title.text = value; } }
}

public class UIActivityButton : MonoBehaviour
{
	public UIActivityPanelBase ActiviyPanel;
}
