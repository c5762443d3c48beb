/*
 * Shows the finished level's name and three reward icons from the LevelInfo and LevelReward passed
 * as parameters 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when a level ends (MainSceneView.OnLevelEnd): the level passed and its LevelReward.
/// </summary>
public class UILevelUp : Window
{
	protected override bool OnInit ()
	{
		var close = transform.GetChild<Button>("Frame/UIClose");
		if(close != null)
			close.onClick.AddListener(Close);
		m_name = transform.GetChild<Text>("Frame/Name");
		m_dao = m_initIcon("Dao");
		m_gold = m_initIcon("Gold");
		m_imm = m_initIcon("Immortal");
		return true;
	}
	/// <summary>
	/// Finds and inits one reward icon, returning null when the child is missing, which m_setIcon
	/// then ignores.
	/// </summary>
	UIIcon m_initIcon(string path)
	{
		var icon = transform.GetChild<UIIcon>(path);
		if(icon != null)
			icon.Init();
		return icon;
	}
	protected override void OnBack ()
	{
		Close();
	}
	protected override bool OnOpen (object[] param)
	{
		LevelInfo info = GetParamAt(param, 0) as LevelInfo;
		LevelReward reward = GetParamAt(param, 1) as LevelReward;
		if (info == null || reward == null)
		{
			// Missing either parameter closes the window and refuses to open.
			Close();
			return false;
		}
		if(m_name != null)
			m_name.text = info.Name;
		m_setIcon(m_dao, GoodsManager.Instance.Dao, reward.dao);
		m_setIcon(m_gold, GoodsManager.Instance.Gold, reward.gold);
		m_setIcon(m_imm, GoodsManager.Instance.Immortal, reward.immortal);
		return true;
	}
	static void m_setIcon(UIIcon icon, GoodsItem item, XNumber count)
	{
		if(icon == null)
			return;
		// An icon is hidden when its count is 0 or less; e.g. a reward with no gold shows only the
		// dao and immortal icons.
		icon.gameObject.SetActive(count > 0);
		icon.Set(item, count);
	}
	Text m_name;
	UIIcon m_dao;
	UIIcon m_gold;
	UIIcon m_imm;
}
