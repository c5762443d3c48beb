/*
 * Fills a scroll list with every language config on open; a click on a row stores that language's
 * SID in both Game.Setting and LanguageConfigs, then closes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the languages of language_type; a click makes one the game's language and keeps it in the setting.
/// </summary>
public class UILanguageSetting : Window
{
	XScrollView m_List;

	protected override bool OnInit ()
	{
		var close = transform.GetChild<Button>("Frame/UIClose");
		if(close != null)
			close.onClick.AddListener(Close);
		m_List = transform.GetChild<XScrollView>("Items");
		if(m_List != null)
		{
			m_List.Init();
			m_List.OnShow = m_showItem;
		}
		return true;
	}
	protected override void OnBack ()
	{
		Close();
	}
	protected override bool OnOpen (object[] param)
	{
		if(m_List != null)
		{
			// Cleared before refilling so reopening doesn't list the languages twice.
			m_List.Clear();
			foreach(var cfg in Configs<LanguageTypeConfigs, LanguageTypeConfig>.Instance.GetAll())
				m_List.Add(cfg);
		}
		return true;
	}
	void m_showItem(XScrollItem item)
	{
		RectTransform root = item.UI;
		LanguageTypeConfig cfg = item.Data as LanguageTypeConfig;
		if(root == null || cfg == null)
			return;
		Text name = root.GetChild<Text>("Name");
		if(name != null)
			name.text = cfg.Desc;
		Button btn = root.GetComponent<Button>();
		if(btn != null)
		{
			// A row can be shown again, so old listeners are removed first; otherwise one click
			// would also run the handlers of languages the row showed before.
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(() => {
				Game.Setting.Language = cfg.SID;
				LanguageConfigs.LanguageType = cfg.SID;
				Close();
			});
		}
	}
}
