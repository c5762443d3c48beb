/*
 * A base class for panels hosted by UIActivity. Open and Close track IsOpen so that OnOpen and
 * OnClose run once per open cycle, and every Open ends with OnRefresh. Title, mask and close
 * requests go to the nearest UIActivity ancestor, which is found on first use and cached in
 * m_root.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIActivityPanelBase : ToBehaviour {

	private UIActivity m_root;
	public void Refresh()
	{
		this.OnRefresh ();
	}
	protected virtual void OnRefresh()
	{
	}
	public bool IsOpen
	{
		get; private set;
	}
	protected void m_showMask(bool bshow)
	{
		if(m_root == null)
			m_getRoot ();
		if(m_root != null)
			m_root.ShowMask (bshow);
	}
	protected virtual void OnClose()
	{
	}

	protected virtual void OnOpen()
	{
	}
	public void Close() {
		if (this.IsOpen) {
			this.IsOpen = false;
			this.OnClose ();
		}
	}
	/// <summary>
	/// Opening a panel that is already open only refreshes it.
	/// </summary>
	public void Open() {
		if (this.IsOpen) {
			this.Refresh ();
		}else{
			this.IsOpen = true;
			this.OnOpen();
			this.Refresh ();
		}
	}
	protected string m_title { set { if(m_root == null) m_getRoot(); if(m_root != null) m_root.Title = value; } }
	private UIActivity m_getRoot()
	{
		if (m_root != null)
			return m_root;
		Transform t = this.transform.parent;
		while (t != null) {
			m_root = t.GetComponent<UIActivity>();
			if(m_root != null)
				break;
			t = t.parent;
		}
		return m_root;
	}
	protected void CloseUI()
	{
		if(m_root == null)
			m_getRoot ();
		if(m_root != null)
			m_root.Close ();
	}
}
