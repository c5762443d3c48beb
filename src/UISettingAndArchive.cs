/*
 * Builds a two-tab window: one tab for archives and gift codes, one for game settings. OnInit
 * looks up the panels, buttons and sliders once and wires their handlers. OnOpen subscribes to the
 * Archive events, reads gift codes from the clipboard and forces the archive tab. OnRefresh
 * redraws the active tab through m_refresh and then tries the queued codes. OnClose saves if a
 * setting changed and removes the event handlers. Localised message text lives in static fields
 * that m_initWord translates once, and every handler reads those fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class UISettingAndArchive : Window
{
	/// <summary>
	/// Set by the first m_initWord call, so each key is translated only once per process.
	/// </summary>
	private static bool s_initedWord;

	/// <summary>
	/// Each of these static fields holds its lookup key until m_initWord runs. After that it holds
	/// the translated text, which the handlers use as a message or as a format string.
	/// </summary>
	private static string sys_giftcode_err_used = "sys_giftcode_err_used";

	private static string sys_giftcode_err_no_goods = "sys_giftcode_err_no_goods";

	private static string sys_giftcode_err_no_bad = "sys_giftcode_err_no_bad";

	private static string sys_player_box_void_gift = "sys_player_box_void_gift";

	private static string sys_non_bbs = "sys_non_bbs";

	private static string sys_now_time = "sys_now_time";

	private static string sys_time_diff = "sys_time_diff";

	private static string sys_last_web_time = "sys_last_web_time";

	private static string UIGiftCodeBox_SavedGames_List_Auto_Upload_Text = "UIGiftCodeBox_SavedGames_List_Auto_Upload_Text";

	private static string UIGiftCodeBox_SavedGames_List_Back_Upload_Text = "UIGiftCodeBox_SavedGames_List_Back_Upload_Text";

	private static string sys_server_non_user = "sys_server_non_user";

	private static string sys_server_txt_user_on = "sys_server_txt_user_on";

	private static string sys_server_txt_user_off = "sys_server_txt_user_off";

	private static string sys_server_login = "sys_server_login";

	private static string sys_server_logout = "sys_server_logout";

	private static string sys_savedgame_autoname = "sys_savedgame_autoname";

	private static string sys_savedgame_username = "sys_savedgame_username";

	private static string sys_savedgame_savetime = "sys_savedgame_savetime";

	private static string sys_savedgame_createtime = "sys_savedgame_createtime";

	private static string sys_savedgame_lasttime = "sys_savedgame_lasttime";

	private static string sys_savedgame_totaltime = "sys_savedgame_totaltime";

	private static string sys_savedgame_desc_no_user = "sys_savedgame_desc_no_user";

	private static string sys_savedgame_desc_create_back = "sys_savedgame_desc_create_back";

	private static string sys_savedgame_msg_back_faild = "sys_savedgame_msg_back_faild";

	private static string sys_savedgame_msg_back_ok = "sys_savedgame_msg_back_ok";

	private static string sys_savedgame_msg_back_down_desc = "sys_savedgame_msg_back_down_desc";

	private static string sys_savedgame_msg_back_down_title = "sys_savedgame_msg_back_down_title";

	private static string sys_savedgame_msg_back_up_desc = "sys_savedgame_msg_back_up_desc";

	private static string sys_savedgame_btn_down_text = "sys_savedgame_btn_down_text";

	private static string sys_savedgame_msg_back_down_nocount = "sys_savedgame_msg_back_down_nocount";

	/// <summary>
	/// Selects the tab that m_refresh draws: 1 shows the archive panel, and any other value shows
	/// the settings panel.
	/// </summary>
	private int m_showType = 1;

	private UIButton m_btnArc;

	private UIButton m_btnSet;

	private Transform m_archivePanel;

	private Transform m_settingPanel;

	/// <summary>
	/// Gift codes taken from the clipboard in OnOpen and used up one by one in OnRefresh.
	/// </summary>
	private List<string> allcode = new List<string>();

	/// <summary>
	/// Last clipboard text that was parsed, so the same clipboard content is not queued again on a
	/// later open.
	/// </summary>
	private string m_curClipString;

	private Text m_userID;

	private Text m_userName;

	private UIButton m_login;

	private XScrollView m_savedGames;

	private Slider m_audioBGSlider;

	private Slider m_audioOtherSlider;

	private Slider m_savetimeSlider;

	private Text m_language;

	private Button m_btnLanguage;

	/// <summary>
	/// Set by the settings handlers and checked in OnClose to decide whether to save.
	/// </summary>
	private bool m_bsettingChage;

	/// <summary>
	/// Replaces each key with its translation. The flag guard matters: a second run would look up
	/// the already translated text as if it were a key. The strings keep the language that was
	/// active at the first call.
	/// </summary>
	private void m_initWord()
	{
		if (!s_initedWord)
		{
			s_initedWord = true;
			sys_giftcode_err_used = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_giftcode_err_used);
			sys_giftcode_err_no_goods = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_giftcode_err_no_goods);
			sys_giftcode_err_no_bad = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_giftcode_err_no_bad);
			sys_player_box_void_gift = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_player_box_void_gift);
			sys_non_bbs = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_non_bbs);
			sys_server_non_user = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_server_non_user);
			sys_server_txt_user_on = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_server_txt_user_on);
			sys_server_txt_user_off = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_server_txt_user_off);
			sys_server_login = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_server_login);
			sys_server_logout = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_server_logout);
			sys_savedgame_autoname = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_autoname);
			sys_savedgame_username = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_username);
			sys_savedgame_savetime = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_savetime);
			sys_savedgame_createtime = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_createtime);
			sys_savedgame_lasttime = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_lasttime);
			sys_savedgame_totaltime = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_totaltime);
			sys_savedgame_desc_no_user = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_desc_no_user);
			sys_savedgame_desc_create_back = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_desc_create_back);
			sys_savedgame_msg_back_faild = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_msg_back_faild);
			sys_savedgame_msg_back_ok = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_msg_back_ok);
			sys_savedgame_msg_back_down_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_msg_back_down_desc);
			sys_savedgame_msg_back_down_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_msg_back_down_title);
			sys_savedgame_msg_back_down_nocount = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_msg_back_down_nocount);
			sys_savedgame_btn_down_text = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_btn_down_text);
			sys_savedgame_msg_back_up_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_savedgame_msg_back_up_desc);
			sys_now_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_now_time);
			sys_time_diff = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_time_diff);
			sys_last_web_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_last_web_time);
			UIGiftCodeBox_SavedGames_List_Auto_Upload_Text = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(UIGiftCodeBox_SavedGames_List_Auto_Upload_Text);
			UIGiftCodeBox_SavedGames_List_Back_Upload_Text = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(UIGiftCodeBox_SavedGames_List_Back_Upload_Text);
		}
	}

	/// <summary>
	/// Translates the words before anything else. It returns false if either tab panel is missing,
	/// because every later lookup is made relative to those panels.
	/// </summary>
	protected override bool OnInit()
	{
		m_initWord();
		base.OnInit();
		m_archivePanel = UnityEx.GetChild<Transform>(base.transform, "TablePanel/Archive");
		m_settingPanel = UnityEx.GetChild<Transform>(base.transform, "TablePanel/Setting");
		if (m_archivePanel == null || m_settingPanel == null)
		{
			return false;
		}
		Button child = UnityEx.GetChild<Button>(m_archivePanel, "OK");
		if (child != null)
		{
			child.onClick.AddListener(m_okClick);
		}
		child = UnityEx.GetChild<Button>(m_archivePanel, "BBS");
		if (child != null)
		{
			child.onClick.AddListener(m_bbsClick);
		}
		child = UnityEx.GetChild<Button>(base.transform, "Close");
		if (child != null)
		{
			child.onClick.AddListener(Close);
		}
		child = UnityEx.GetChild<Button>(m_archivePanel, "AllSavedGame");
		if (child != null)
		{
			// Whole-archive download needs a server connection and at least one load left. Offline
			// it shows a fixed message.
			child.onClick.AddListener(delegate
			{
				if (CommonGameServer.IsConnect)
				{
					if (Archive.LoadSavedGameCountLeft <= 0)
					{
						UIMessageBox.Message(sys_savedgame_msg_back_down_nocount);
					}
					else
					{
						CommonGameServer.ShowAllSavedGame(Archive.StartWitdSavedGame);
					}
				}
				else
				{
					UIMessageBox.Message("需要登录谷歌账号");
				}
			});
		}
		// These need m_archivePanel, so they must run after the null check above.
		m_initServerInfo();
		m_initSavedGames();
		m_btnArc = UnityEx.GetChild<UIButton>(base.transform, "Tap/Arc");
		if (m_btnArc != null)
		{
			// A click that reports state "s" is ignored. Otherwise this button becomes "s", the
			// other becomes "n", and the archive tab is drawn.
			m_btnArc.ClickAction = delegate(string s)
			{
				if (!(s == "s"))
				{
					if (m_btnArc != null)
					{
						m_btnArc.CurState = "s";
					}
					if (m_btnSet != null)
					{
						m_btnSet.CurState = "n";
					}
					m_showType = 1;
					m_refresh();
				}
			};
			m_btnArc.CurState = "n";
		}
		m_btnSet = UnityEx.GetChild<UIButton>(base.transform, "Tap/Set");
		if (m_btnSet != null)
		{
			// Mirrors the archive tab handler, but selects the settings tab (m_showType 2).
			m_btnSet.ClickAction = delegate(string s)
			{
				if (!(s == "s"))
				{
					if (m_btnArc != null)
					{
						m_btnArc.CurState = "n";
					}
					if (m_btnSet != null)
					{
						m_btnSet.CurState = "s";
					}
					m_showType = 2;
					m_refresh();
				}
			};
			m_btnSet.CurState = "n";
		}
		m_initSetting();
		return true;
	}

	/// <summary>
	/// Closes the window only when m_checkGift reports that something was granted.
	/// </summary>
	private void m_okClick()
	{
		if (m_checkGift())
		{
			Close();
		}
	}

	/// <summary>
	/// Opens the configured forum URL only if it is at least 7 characters long and starts with
	/// "http". For example, "http:/" (6 characters) shows the no-forum message instead. The window
	/// closes only after a URL is opened.
	/// </summary>
	private void m_bbsClick()
	{
		GameConstConfig gameConst = Player.Current.GameConst;
		string text = gameConst.Get<string>("bbs_url");
		if (string.IsNullOrEmpty(text))
		{
			UIMessageBox.Message(sys_non_bbs);
		}
		else if (text.Length < 7 || !text.StartsWith("http"))
		{
			UIMessageBox.Message(sys_non_bbs);
		}
		else
		{
			Application.OpenURL(text);
			Close();
		}
	}

	/// <summary>
	/// Unity's overloaded equality makes a destroyed window compare equal to null. So Archive
	/// events that arrive after destruction skip the redraw.
	/// </summary>
	private void m_onLogin()
	{
		if (this != null)
		{
			m_refresh();
		}
	}

	private void m_onUploadArchive(bool s)
	{
		if (this != null && s)
		{
			m_refresh();
			UIMessageBox.Message(sys_savedgame_msg_back_ok);
		}
	}

	/// <summary>
	/// Redraws on success only while the window is alive. The failure message is shown whether or
	/// not the window still exists.
	/// </summary>
	private void m_onDownLoadArchive(bool s)
	{
		if (this != null && s)
		{
			m_refresh();
		}
		if (!s)
		{
			UIMessageBox.Message(sys_savedgame_msg_back_faild);
		}
	}

	private void m_onReadUserdArchive()
	{
		if (this != null)
		{
			m_refresh();
		}
	}

	/// <summary>
	/// The handlers are added here and removed in OnClose, so each open must be paired with one
	/// close or the handlers stack up.
	/// </summary>
	protected override bool OnOpen(object[] param)
	{
		m_bsettingChage = false;
		CloseBg = CloseBgMode.CloseTop;
		Archive.OnUserLogin += m_onLogin;
		Archive.OnUploadUserArchive += m_onUploadArchive;
		Archive.OnDownloadUserArchive += m_onDownLoadArchive;
		Archive.OnReadUserArchive += m_onReadUserdArchive;
		m_showTimeInfo();
		// Clears the queue on every open, so codes are queued only when the clipboard text differs
		// from the last parsed text. For example, "AB12 CD34;EF56" splits into three tokens. Each
		// token that CheckCodeFormate turns into a non-empty string is added to the queue.
		allcode.Clear();
		string textFromClipboard = AppliactionUtils.GetTextFromClipboard();
		if (!string.IsNullOrEmpty(textFromClipboard) && (m_curClipString == null || !(m_curClipString == textFromClipboard)))
		{
			m_curClipString = textFromClipboard;
			string[] array = textFromClipboard.Split(new char[5]
			{
				'\n',
				' ',
				';',
				'|',
				','
			});
			for (int i = 0; i < array.Length; i++)
			{
				string text = GiftCode.Instance.CheckCodeFormate(array[i]);
				if (!string.IsNullOrEmpty(text))
				{
					allcode.Add(text);
				}
			}
		}
		// Calls the tab handler with "n" so it does not take its early return. This always opens
		// on the archive tab and triggers a redraw.
		if (m_btnArc != null)
		{
			m_btnArc.CurState = "n";
			m_btnArc.ClickAction("n");
		}
		return true;
	}

	/// <summary>
	/// The archive tab redraws the account block and the saved-game list. The settings tab copies
	/// the current volumes, the autosave time and the language name into its controls.
	/// </summary>
	protected void m_refresh()
	{
		if (m_showType == 1)
		{
			if (m_archivePanel != null)
			{
				m_archivePanel.gameObject.SetActive(true);
			}
			if (m_settingPanel != null)
			{
				m_settingPanel.gameObject.SetActive(false);
			}
			m_showUserInfo();
			m_showSavedGames();
		}
		else
		{
			if (m_archivePanel != null)
			{
				m_archivePanel.gameObject.SetActive(false);
			}
			if (m_settingPanel != null)
			{
				m_settingPanel.gameObject.SetActive(true);
			}
			if (m_audioBGSlider != null)
			{
				// maxValue is set before value because Slider clamps value to its range. Assigning
				// a value that differs from the current one fires the listeners from
				// m_initSetting, which also sets m_bsettingChage.
				m_audioBGSlider.maxValue = 1f;
				m_audioBGSlider.value = GameAudioManager.Instance.VolumeBGScale;
			}
			if (m_audioOtherSlider != null)
			{
				m_audioOtherSlider.maxValue = 1f;
				m_audioOtherSlider.value = GameAudioManager.Instance.VolumeScale;
			}
			if (m_savetimeSlider != null)
			{
				m_savetimeSlider.maxValue = 60f;
				m_savetimeSlider.value = Game.Setting.SaveTime;
			}
			if (m_language != null)
			{
				m_language.text = LanguageConfigs.LanguageTypeName;
			}
		}
	}

	/// <summary>
	/// Writes the archive only when a setting changed during this open, then removes the handlers
	/// added in OnOpen.
	/// </summary>
	protected override void OnClose()
	{
		if (m_bsettingChage)
		{
			Archive.SaveAll(false, 0, null);
		}
		base.OnClose();
		Archive.OnUserLogin -= m_onLogin;
		Archive.OnUploadUserArchive -= m_onUploadArchive;
		Archive.OnDownloadUserArchive -= m_onDownLoadArchive;
		Archive.OnReadUserArchive -= m_onReadUserdArchive;
	}

	/// <summary>
	/// Reads and clears the input field, then routes the text. In debug builds, "@...@" is a grant
	/// command. "&lt;...&gt;" is a keyword command. Anything else is a gift code. It returns true
	/// only for a goods grant that the warehouse accepted or for a gift code that was used.
	/// </summary>
	private bool m_checkGift()
	{
		InputField child = UnityEx.GetChild<InputField>(m_archivePanel, "InputField");
		if (child == null)
		{
			return false;
		}
		string text = child.text;
		// The field is cleared before validation, so rejected input is not kept for editing.
		child.text = string.Empty;
		if (string.IsNullOrEmpty(text))
		{
			UIFlyTips.ShowTips(sys_player_box_void_gift);
			return false;
		}
		string text2 = text.Substring(0, 1);
		string text3 = text.Substring(text.Length - 1);
		// Example: "@g#100@" is stripped to "g#100" and split into ["g","100"], which grants 100
		// gold. The other two-part grants fall through to the final return false, so the window
		// stays open.
		if (Debug.isDebugBuild && text2 == "@" && text3 == "@" && text.Length > 1)
		{
			text = text.Substring(1, text.Length - 2);
			string[] array = text.Split('#');
			if (array == null || array.Length < 2)
			{
				return false;
			}
			if (array.Length == 2)
			{
				double result = 0.0;
				if (!double.TryParse(array[1], out result))
				{
					return false;
				}
				if (array[0] == "g" || array[0] == "G")
				{
					Player.Current.AddGold((int)result, this, "GMCODE");
					UIFlyTips.ShowTips(string.Format("获得元宝+{0}", result), Color.green);
				}
				else if (array[0] == "d" || array[0] == "D")
				{
					Player.Current.AddDao((XNumber)result, this, "GMCODE");
					UIFlyTips.ShowTips(string.Format("获得道行+{0}", result), Color.green);
				}
				else if (array[0] == "i" || array[0] == "I")
				{
					Player.Current.AddImmortalPoint((int)result, this, "GMCODE");
					UIFlyTips.ShowTips(string.Format("获得仙缘+{0}", result), Color.green);
				}
				else if (array[0] == "s" || array[0] == "S")
				{
					Player.Current.Warehouse.Add(GoodsManager.Instance.SilverID, (XNumber)result);
					UIFlyTips.ShowTips(string.Format("获得银两+{0}", result), Color.green);
				}
				else if (array[0] == "l" || array[0] == "L")
				{
					// The level is clamped to the range 1 to 200000. For example, "@l#0@" sets
					// level 1, and "@l#300000@" sets level 200000. The main scene reloads its
					// level when it is current.
					int num = (int)result;
					if (num < 1)
					{
						num = 1;
					}
					if (num > 200000)
					{
						num = 200000;
					}
					Player.Current.Level = num;
					MainScene mainScene = SceneMgr.Instance.Current as MainScene;
					if (mainScene != null)
					{
						mainScene.ReloadLevel();
					}
					UIFlyTips.ShowTips(string.Format("达到境界{0}级", num), Color.green);
				}
			}
			else if (array.Length == 3 && array[0] == "goods")
			{
				long result2 = 0L;
				double result3 = 0.0;
				if (!long.TryParse(array[1], out result2))
				{
					return false;
				}
				if (!double.TryParse(array[2], out result3))
				{
					return false;
				}
				if (Player.Current.Warehouse.Add(result2, (XNumber)result3) > 0)
				{
					return true;
				}
			}
		}
		else if (text2 == "<" && text3 == ">")
		{
			// The inner text is compared case-insensitively, so "<savedgame>" also opens the
			// saved-game list. The result is still false, so the window stays open.
			text = text.Substring(1, text.Length - 2);
			text = text.ToUpper();
			if (text == "SAVEDGAME")
			{
				CommonGameServer.ShowAllSavedGame(null);
			}
		}
		else
		{
			return m_useGiftCode(text);
		}
		return false;
	}

	/// <summary>
	/// Use returns 0 on success. Results 1, 2 and 3 each show their own red tip. Any other nonzero
	/// result returns false with no tip.
	/// </summary>
	private bool m_useGiftCode(string code)
	{
		int num = GiftCode.Instance.Use(code);
		if (num == 0)
		{
			return true;
		}
		if (num == 1)
		{
			UIFlyTips.ShowTips(sys_giftcode_err_used, Color.red);
		}
		else if (num == 2)
		{
			UIFlyTips.ShowTips(sys_giftcode_err_no_goods, Color.red);
		}
		else if (num == 3)
		{
			UIFlyTips.ShowTips(sys_giftcode_err_no_bad, Color.red);
		}
		return false;
	}

	private void m_initServerInfo()
	{
		m_userID = UnityEx.GetChild<Text>(m_archivePanel, "ServerUser/UserID");
		m_userName = UnityEx.GetChild<Text>(m_archivePanel, "ServerUser/UserName");
		m_login = UnityEx.GetChild<UIButton>(m_archivePanel, "ServerUser/Login");
	}

	/// <summary>
	/// The same callback fills a list row both when it is first shown and when it is refreshed.
	/// </summary>
	private void m_initSavedGames()
	{
		m_savedGames = UnityEx.GetChild<XScrollView>(m_archivePanel, "SavedGames/List");
		if (m_savedGames != null)
		{
			m_savedGames.OnShow = m_showSavedGameInfo;
			m_savedGames.OnRefresh = m_showSavedGameInfo;
		}
	}

	private void m_showUserInfo()
	{
		// The login button's label is its child Text, so it is swapped along with the button
		// state.
		Text text = (!(m_login != null)) ? null : m_login.GetComponentInChildren<Text>();
		Text child = UnityEx.GetChild<Text>(m_archivePanel, "ServerUser/Desc");
		if (CommonGameServer.IsConnect)
		{
			if (child != null)
			{
				child.text = sys_server_txt_user_on;
			}
			if (text != null)
			{
				text.text = sys_server_logout;
			}
			if (m_userID != null)
			{
				m_userID.text = CommonGameServer.UserID;
			}
			if (m_userName != null)
			{
				m_userName.text = CommonGameServer.UserName;
			}
			// When connected, the button logs out and redraws straight away.
			if (m_login != null)
			{
				m_login.CurState = "out";
				m_login.ClickAction = delegate
				{
					CommonGameServer.Logout();
					m_refresh();
				};
			}
		}
		else
		{
			if (child != null)
			{
				child.text = sys_server_txt_user_off;
			}
			if (text != null)
			{
				text.text = sys_server_login;
			}
			if (m_userID != null)
			{
				// When offline, the local player ID is shown unless the archive belongs to the
				// default user. No redraw happens here; m_onLogin redraws when Archive.OnUserLogin
				// is raised.
				m_userID.text = ((!Archive.IsDefaultUser) ? Archive.PlayerID : string.Empty);
			}
			if (m_userName != null)
			{
				m_userName.text = sys_server_non_user;
			}
			if (m_login != null)
			{
				m_login.CurState = "in";
				m_login.ClickAction = delegate
				{
					CommonGameServer.Login();
				};
			}
		}
	}

	/// <summary>
	/// Fills one row of the two-row list from m_showSavedGames. Row 0 is the automatic or local
	/// archive. Row 1 is the user's backup archive. Data may be null when that archive is absent.
	/// </summary>
	private void m_showSavedGameInfo(XScrollItem item)
	{
		ArchiveConfig archiveConfig = item.Data as ArchiveConfig;
		RectTransform parent = item.UI;
		Text child = UnityEx.GetChild<Text>(parent, "Name");
		Text child2 = UnityEx.GetChild<Text>(parent, "Desc");
		Text child3 = UnityEx.GetChild<Text>(parent, "LastTime");
		Text child4 = UnityEx.GetChild<Text>(parent, "CreateTime");
		Text child5 = UnityEx.GetChild<Text>(parent, "SaveTime");
		Button upload = UnityEx.GetChild<Button>(parent, "Upload");
		Button btn = UnityEx.GetChild<Button>(parent, "Download");
		string text = string.Empty;
		long now = DateTimeManager.Now;
		if (item.Index == 0)
		{
			text = sys_savedgame_autoname;
			if (!CommonGameServer.IsConnect)
			{
				text += " [本地]";
			}
			else if (archiveConfig != null)
			{
				// A missing save_ts defaults to now, so the elapsed time is 0. For example, now
				// 1000 and save_ts 400 gives 600, which Utils.DataTime formats.
				long num = archiveConfig.Get("save_ts", DateTimeManager.Now);
				long dt = now - num;
				string str = Utils.DataTime(dt);
				text = $"{text} [{str}前]";
			}
		}
		else
		{
			text = sys_savedgame_username;
		}
		if (child != null)
		{
			child.text = text;
		}
		if (upload != null)
		{
			if (!CommonGameServer.IsConnect)
			{
				upload.gameObject.SetActive(false);
			}
			else
			{
				upload.gameObject.SetActive(true);
				// Rows are redrawn repeatedly, so old listeners are removed before new ones are
				// added to avoid stacked actions.
				upload.onClick.RemoveAllListeners();
				Text child6 = UnityEx.GetChild<Text>(upload.transform, "Text");
				if (item.Index == 0)
				{
					if (child6 != null)
					{
						child6.text = UIGiftCodeBox_SavedGames_List_Auto_Upload_Text;
					}
					// Row 0 uploads by saving everything, then rebuilds the list and shows a fixed
					// confirmation.
					upload.onClick.AddListener(delegate
					{
						Archive.SaveAll(false, 0, delegate
						{
							m_showSavedGames();
							UIMessageBox.Message("存档成功");
						});
					});
				}
				else
				{
					if (child6 != null)
					{
						child6.text = UIGiftCodeBox_SavedGames_List_Back_Upload_Text;
					}
					// Row 1 asks for confirmation, passing the button's own label as the second
					// message argument, before writing the user backup.
					upload.onClick.AddListener(delegate
					{
						Text componentInChildren = upload.GetComponentInChildren<Text>();
						string text2 = (!(componentInChildren != null)) ? string.Empty : componentInChildren.text;
						UIMessageBox uIMessageBox = UIMessageBox.Message(sys_savedgame_msg_back_up_desc, text2, delegate
						{
							Archive.WriteUserSavedGame();
						}, true);
					});
				}
			}
		}
		if (btn != null)
		{
			// Download is offered only on row 1, only while connected, and only when a backup
			// exists. The label is formatted with the number of loads left.
			if (item.Index == 0 || !CommonGameServer.IsConnect || archiveConfig == null)
			{
				btn.gameObject.SetActive(false);
			}
			else
			{
				btn.gameObject.SetActive(true);
				Text componentInChildren = btn.GetComponentInChildren<Text>();
				componentInChildren.text = string.Format(sys_savedgame_btn_down_text, Archive.LoadSavedGameCountLeft);
				btn.onClick.RemoveAllListeners();
				btn.onClick.AddListener(delegate
				{
					// The count is checked again at click time, because it may have changed since
					// the row was drawn.
					if (Archive.LoadSavedGameCountLeft > 0)
					{
						UIMessageBox uIMessageBox = UIMessageBox.Message(sys_savedgame_msg_back_down_desc, sys_savedgame_msg_back_down_title, delegate
						{
							Archive.UseUserSavedGame();
						}, true);
					}
					else
					{
						UIMessageBox.Message(sys_savedgame_msg_back_down_nocount);
					}
				});
			}
		}
		if (archiveConfig != null)
		{
			if (child3 != null)
			{
				// Total play time is formatted by Utils.DataTime. The create and save stamps
				// default to now when they are missing.
				long dt2 = archiveConfig.Get<long>("total_play_time");
				child3.text = string.Format(sys_savedgame_totaltime, Utils.DataTime(dt2));
				child3.gameObject.SetActive(true);
			}
			if (child4 != null)
			{
				long ts = archiveConfig.Get("create_ts", DateTimeManager.Now);
				DateTime dateTime = DateTimeManager.Ts2DateTime(ts);
				child4.text = string.Format(sys_savedgame_createtime, dateTime.ToString("yyyy/MM/dd HH:mm:ss"));
				child4.gameObject.SetActive(true);
				child4.gameObject.SetActive(true);
			}
			if (child5 != null)
			{
				long ts2 = archiveConfig.Get("save_ts", DateTimeManager.Now);
				DateTime dateTime2 = DateTimeManager.Ts2DateTime(ts2);
				child5.text = string.Format(sys_savedgame_savetime, dateTime2.ToString("yyyy/MM/dd HH:mm:ss"));
				child5.gameObject.SetActive(true);
				child5.gameObject.SetActive(true);
			}
			if (child2 != null)
			{
				child2.text = archiveConfig.ArchiveDesc();
			}
		}
		else
		{
			if (child3 != null)
			{
				child3.gameObject.SetActive(false);
			}
			if (child4 != null)
			{
				child4.gameObject.SetActive(false);
			}
			if (child5 != null)
			{
				child5.gameObject.SetActive(false);
			}
			if (child2 != null)
			{
				// With no data, row 1 while connected invites the user to create a backup. Every
				// other empty row shows the no-user text.
				if (item.Index == 1 && CommonGameServer.IsConnect)
				{
					child2.text = sys_savedgame_desc_create_back;
				}
				else
				{
					child2.text = sys_savedgame_desc_no_user;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds exactly two rows. Row 0 is the automatic server archive when connected, or the
	/// local game archive when offline. Row 1 is always the user backup.
	/// </summary>
	private void m_showSavedGames()
	{
		if (!(m_savedGames == null))
		{
			m_savedGames.Clear();
			m_savedGames.Add((!CommonGameServer.IsConnect) ? Archive.GameArchive : Archive.AutoSavedGameArchive);
			m_savedGames.Add(Archive.UserSavedGameArchive);
		}
	}

	/// <summary>
	/// Shows local time, the server time offset and the last server time. The offset is scaled by
	/// 0.001, so 2500 is shown as 2.5. A server time of zero or less clears its text.
	/// </summary>
	private void m_showTimeInfo()
	{
		Text child = UnityEx.GetChild<Text>(m_archivePanel, "NowTime");
		Text child2 = UnityEx.GetChild<Text>(m_archivePanel, "TimeDiff");
		Text child3 = UnityEx.GetChild<Text>(m_archivePanel, "LastWebTime");
		if (child != null)
		{
			DateTime dateTime = DateTimeManager.Ts2DateTime(DateTimeManager.Now);
			string arg = dateTime.ToString("yyyy/MM/dd HH:mm:ss");
			child.text = string.Format(sys_now_time, arg);
		}
		if (child2 != null)
		{
			long webDiffTS = DateTimeManager.WebDiffTS;
			float num = (float)webDiffTS * 0.001f;
			child2.text = string.Format(sys_time_diff, num);
		}
		if (child3 != null)
		{
			long webNow = DateTimeManager.WebNow;
			if (webNow <= 0)
			{
				child3.text = null;
			}
			else
			{
				string arg2 = DateTimeManager.Ts2DateTime(webNow).ToString("yyyy/MM/dd HH:mm:ss");
				child3.text = string.Format(sys_last_web_time, arg2);
			}
		}
	}

	/// <summary>
	/// Refreshes the time texts on every frame while the window is active.
	/// </summary>
	private void Update()
	{
		m_showTimeInfo();
	}

	/// <summary>
	/// Tries queued codes from the front and stops at the first success. Failed codes are dropped,
	/// and codes after a success stay queued for the next refresh.
	/// </summary>
	protected override void OnRefresh()
	{
		m_refresh();
		while (allcode.Count > 0)
		{
			string text = allcode[0];
			allcode.RemoveAt(0);
			if (m_useGiftCode(text))
			{
				break;
			}
		}
	}

	/// <summary>
	/// Each slider writes its value straight to the live setting and marks the settings as changed.
	/// The save time is truncated to an int, so 12.7 becomes 12.
	/// </summary>
	private void m_initSetting()
	{
		m_audioBGSlider = UnityEx.GetChild<Slider>(m_settingPanel, "AudioBG/Slider");
		if (m_audioBGSlider != null)
		{
			m_audioBGSlider.onValueChanged.AddListener(delegate(float v)
			{
				GameAudioManager.Instance.VolumeBGScale = v;
				m_bsettingChage = true;
			});
		}
		m_audioOtherSlider = UnityEx.GetChild<Slider>(m_settingPanel, "AudioOther/Slider");
		if (m_audioOtherSlider != null)
		{
			m_audioOtherSlider.onValueChanged.AddListener(delegate(float v)
			{
				GameAudioManager.Instance.VolumeScale = v;
				m_bsettingChage = true;
			});
		}
		m_savetimeSlider = UnityEx.GetChild<Slider>(m_settingPanel, "SaveTime/Slider");
		if (m_savetimeSlider != null)
		{
			m_savetimeSlider.onValueChanged.AddListener(delegate(float v)
			{
				Game.Setting.SaveTime = (int)v;
				m_bsettingChage = true;
			});
		}
		m_language = UnityEx.GetChild<Text>(m_settingPanel, "Language/Type");
		m_btnLanguage = UnityEx.GetChild<Button>(m_settingPanel, "Language/Setting");
		if (m_btnLanguage != null)
		{
			// Marks a change only if the language already differs by the time Open returns.
			m_btnLanguage.onClick.AddListener(delegate
			{
				string language = Game.Setting.Language;
				WindowsRoot.Open<UILanguageSetting>();
				if (language != Game.Setting.Language)
				{
					m_bsettingChage = true;
				}
			});
		}
	}
}
