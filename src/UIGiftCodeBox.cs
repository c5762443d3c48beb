/*
 * Redeems typed gift codes, opens a forum link, shows the server login state with two saved-game
 * slots, and shows clock information. OnInit swaps the language keys for localized text once per
 * process, wires the buttons and caches child widgets. OnOpen refreshes the user panel and the
 * saved-game list, subscribes to Archive events and draws the time labels, and OnClose removes
 * those subscriptions. Each Archive callback runs m_refresh, which refills the scroll list so that
 * m_showSavedGameInfo redraws both slots. Update redraws the time labels on every frame while the
 * window is active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class UIGiftCodeBox : Window
{
	/// <summary>
	/// Guards m_initWord so the keys are translated only once; a second pass would look up text
	/// that has already been translated as if it were a key.
	/// </summary>
	static bool s_initedWord = false;
	/// <summary>
	/// Each of these statics starts as a language key and is overwritten in place with its
	/// localized text, so it holds a key until the first OnInit and display text from then on.
	/// </summary>
	static string sys_giftcode_err_used = "sys_giftcode_err_used";
	static string sys_giftcode_err_no_goods = "sys_giftcode_err_no_goods";
	static string sys_giftcode_err_no_bad = "sys_giftcode_err_no_bad";
    static string sys_player_box_void_gift = "sys_player_box_void_gift";
    static string sys_non_bbs = "sys_non_bbs";

	static string sys_now_time = "sys_now_time";
	static string sys_time_diff = "sys_time_diff";
	static string sys_last_web_time = "sys_last_web_time";

	static string UIGiftCodeBox_SavedGames_List_Auto_Upload_Text = "UIGiftCodeBox_SavedGames_List_Auto_Upload_Text";
	static string UIGiftCodeBox_SavedGames_List_Back_Upload_Text = "UIGiftCodeBox_SavedGames_List_Back_Upload_Text";


    static string sys_server_non_user = "sys_server_non_user";
    static string sys_server_txt_user_on = "sys_server_txt_user_on";
    static string sys_server_txt_user_off = "sys_server_txt_user_off";
    static string sys_server_login = "sys_server_login";
    static string sys_server_logout = "sys_server_logout";
    static string sys_savedgame_autoname = "sys_savedgame_autoname";
    static string sys_savedgame_username = "sys_savedgame_username";
    static string sys_savedgame_savetime = "sys_savedgame_savetime";
    static string sys_savedgame_createtime = "sys_savedgame_createtime";
    static string sys_savedgame_lasttime = "sys_savedgame_lasttime";
    static string sys_savedgame_totaltime = "sys_savedgame_totaltime";
    static string sys_savedgame_desc_no_user = "sys_savedgame_desc_no_user";
    static string sys_savedgame_desc_create_back = "sys_savedgame_desc_create_back";
    static string sys_savedgame_msg_back_faild = "sys_savedgame_msg_back_faild";
    static string sys_savedgame_msg_back_ok = "sys_savedgame_msg_back_ok";
    static string sys_savedgame_msg_back_down_desc = "sys_savedgame_msg_back_down_desc";
    static string sys_savedgame_msg_back_down_title = "sys_savedgame_msg_back_down_title";
    static string sys_savedgame_msg_back_up_desc = "sys_savedgame_msg_back_up_desc";
    static string sys_savedgame_btn_down_text = "sys_savedgame_btn_down_text";
    static string sys_savedgame_msg_back_down_nocount = "sys_savedgame_msg_back_down_nocount";

	/// <summary>
	/// Set by m_initServerInfo and m_initSavedGames; any of them stays null if its child path is
	/// missing, and every use checks for that.
	/// </summary>
	Text m_userID;
	Text m_userName;
	UIButton m_login;
	XScrollView m_savedGames;

    void m_initWord()
    {
        if (s_initedWord)
        {
            return;
        }
        s_initedWord = true;

		LanguageConfigs cfg = Configs<LanguageConfigs, LanguageConfig>.Instance;
        sys_giftcode_err_used = cfg.Text(sys_giftcode_err_used);
        sys_giftcode_err_no_goods = cfg.Text(sys_giftcode_err_no_goods);
        sys_giftcode_err_no_bad = cfg.Text(sys_giftcode_err_no_bad);
        sys_player_box_void_gift = cfg.Text(sys_player_box_void_gift);
        sys_non_bbs = cfg.Text(sys_non_bbs);

        sys_server_non_user = cfg.Text(sys_server_non_user);
        sys_server_txt_user_on = cfg.Text(sys_server_txt_user_on);
        sys_server_txt_user_off = cfg.Text(sys_server_txt_user_off);
        sys_server_login = cfg.Text(sys_server_login);
        sys_server_logout = cfg.Text(sys_server_logout);
        sys_savedgame_autoname = cfg.Text(sys_savedgame_autoname);
        sys_savedgame_username = cfg.Text(sys_savedgame_username);
        sys_savedgame_savetime = cfg.Text(sys_savedgame_savetime);
        sys_savedgame_createtime = cfg.Text(sys_savedgame_createtime);
        sys_savedgame_lasttime = cfg.Text(sys_savedgame_lasttime);
        sys_savedgame_totaltime = cfg.Text(sys_savedgame_totaltime);
        sys_savedgame_desc_no_user = cfg.Text(sys_savedgame_desc_no_user);
        sys_savedgame_desc_create_back = cfg.Text(sys_savedgame_desc_create_back);
        sys_savedgame_msg_back_faild = cfg.Text(sys_savedgame_msg_back_faild);
        sys_savedgame_msg_back_ok = cfg.Text(sys_savedgame_msg_back_ok);
        sys_savedgame_msg_back_down_desc = cfg.Text(sys_savedgame_msg_back_down_desc);
        sys_savedgame_msg_back_down_title = cfg.Text(sys_savedgame_msg_back_down_title);
        sys_savedgame_msg_back_down_nocount = cfg.Text(sys_savedgame_msg_back_down_nocount);
        sys_savedgame_btn_down_text = cfg.Text(sys_savedgame_btn_down_text);
        sys_savedgame_msg_back_up_desc = cfg.Text(sys_savedgame_msg_back_up_desc);

        sys_now_time = cfg.Text(sys_now_time);
        sys_time_diff = cfg.Text(sys_time_diff);
        sys_last_web_time = cfg.Text(sys_last_web_time);

        UIGiftCodeBox_SavedGames_List_Auto_Upload_Text = cfg.Text(UIGiftCodeBox_SavedGames_List_Auto_Upload_Text);
        UIGiftCodeBox_SavedGames_List_Back_Upload_Text = cfg.Text(UIGiftCodeBox_SavedGames_List_Back_Upload_Text);
    }

    protected override bool OnInit()
    {
        // Texts are resolved before any button handler or refresh can show them.
        m_initWord();

        base.OnInit();
        Button okbtn = UnityEx.GetChild<Button>(transform, "OK");
        if (okbtn != null)
        {
            okbtn.onClick.AddListener(m_okClick);
        }
        okbtn = UnityEx.GetChild<Button>(transform, "BBS");
        if (okbtn != null)
        {
            okbtn.onClick.AddListener(m_bbsClick);
        }
        okbtn = UnityEx.GetChild<Button>(transform, "Close");
        if (okbtn != null)
        {
            okbtn.onClick.AddListener(Close);
        }
        okbtn = UnityEx.GetChild<Button>(transform, "AllSavedGame");
        if (okbtn != null)
        {
            // When connected, a zero or negative download count shows the no-count message;
            // otherwise it opens the server's saved-game list with Archive.StartWitdSavedGame as
            // the callback. When offline it shows a hard-coded login prompt instead of a localized
            // text.
            okbtn.onClick.AddListener(() =>
            {
                if (CommonGameServer.IsConnect)
                {
                    if (Archive.LoadSavedGameCountLeft <= 0)
                    {
                        UIMessageBox.Message(sys_savedgame_msg_back_down_nocount);
                        return;
                    }

                    CommonGameServer.ShowAllSavedGame(Archive.StartWitdSavedGame);
                }
                else
                {
                    UIMessageBox.Message("需要登录谷歌账号");
                }
            });
        }

        // These must run before OnOpen, because m_refresh reads the fields they fill.
        m_initServerInfo();
        m_initSavedGames();
        
        return true;
    }

	/// <summary>
	/// The window closes only when m_checkGift returns true; on false it stays open so the user can
	/// enter another code.
	/// </summary>
	void m_okClick()
	{
		if (m_checkGift())
		{
			Close();
		}
	}

	void m_bbsClick ()
	{
		Player player = Player.Current;
		GameConstConfig config = player.GameConst;
		string url = config.Get<string>("bbs_url");
		if (string.IsNullOrEmpty(url) || url.Length < 7 || !url.StartsWith("http"))
		{
			UIMessageBox.Message(sys_non_bbs);
			return;
		}
		Application.OpenURL(url);
        Close();
	}

    /// <summary>
    /// Archive events can arrive after the window is destroyed. Unity's overloaded == makes this ==
    /// null true for a destroyed object, so the handler returns without touching widgets.
    /// </summary>
    void m_onLogin()
    {
        if (this == null)
        {
            return;
        }

        m_refresh();
    }

    void m_onUploadArchive(bool s)
    {
        if (this == null)
        {
            return;
        }

        if (s)
        {
            m_refresh();

            UIMessageBox.Message(sys_savedgame_msg_back_ok);
        }

    }

    /// <summary>
    /// The failure message does not depend on the window, so it is shown even when the window is
    /// already destroyed; only the refresh is skipped.
    /// </summary>
    void m_onDownLoadArchive(bool s)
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

    void m_onReadUserdArchive()
    {
        if (this == null)
        {
            return;
        }

        m_refresh();
    }

    /// <summary>
    /// m_refresh runs before the subscriptions. Each Archive event added here is removed in
    /// OnClose, and the two lists must stay in step or a closed window keeps getting callbacks.
    /// </summary>
    protected override bool OnOpen(object[] param)
    {
        CloseBg = CloseBgMode.CloseTop;

		m_refresh();

        Archive.OnUserLogin += m_onLogin;
        Archive.OnUploadUserArchive += m_onUploadArchive;
        Archive.OnDownloadUserArchive += m_onDownLoadArchive;
        Archive.OnReadUserArchive += m_onReadUserdArchive;

        m_showTimeInfo();
        return true;
    }

	protected void m_refresh()
	{
        m_showUserInfo();
        m_showSavedGames();
    }

    protected override void OnClose()
    {
        base.OnClose();

        Archive.OnUserLogin -= m_onLogin;
        Archive.OnUploadUserArchive -= m_onUploadArchive;
        Archive.OnDownloadUserArchive -= m_onDownLoadArchive;
        Archive.OnReadUserArchive -= m_onReadUserdArchive;
    }

    /// <summary>
    /// Reads the input field and clears it before validating, so a rejected code must be typed
    /// again. The first and last characters pick the format: "@...@" for local codes, "&lt;...&gt;"
    /// for commands, and anything else goes to GiftCode. It returns true only for an accepted
    /// GiftCode or a goods code the warehouse accepted.
    /// </summary>
    bool m_checkGift()
	{
		InputField giftField = UnityEx.GetChild<InputField>(transform, "InputField");
		if (giftField == null)
		{
			return false;
		}
		string code = giftField.text;
		giftField.text = string.Empty;
		if (string.IsNullOrEmpty(code))
		{
            UIFlyTips.ShowTips(sys_player_box_void_gift);
            return false;
		}

		string first = code.Substring(0, 1);
		string last = code.Substring(code.Length - 1);
		// 客户端特有礼品码
		if (first == "@" && last == "@")
		{
			code = code.Substring(1, code.Length - 2);
			// For example "@g#100@" becomes "g#100" and splits into ["g","100"].
			string[] parts = code.Split('#');
			if (parts == null || parts.Length < 2)
			{
				return false;
			}

			// 客户端特有礼品码
			if (parts.Length == 2)
			{
				// With two parts, the letter picks, case-insensitively, which Player value gets
				// the number. An unknown letter grants nothing. Every two-part branch ends at the
				// final return false, so the window stays open after a grant.
				double num = 0;
				if (!double.TryParse(parts[1], out num))
				{
					return false;
				}

				if (parts[0] == "g" || parts[0] == "G")
				{
					// The cast truncates, so "@g#100.9@" adds 100.
					Player.Current.AddGold((int)num, this, "GMCODE");
                    UIFlyTips.ShowTips(string.Format("获得元宝+{0}", num), Color.green);
                }
				else if (parts[0] == "d" || parts[0] == "D")
				{
					Player.Current.AddDao(num, this, "GMCODE");
                    UIFlyTips.ShowTips(string.Format("获得道行+{0}", num), Color.green);
                }
				else if (parts[0] == "i" || parts[0] == "I")
				{
					Player.Current.AddImmortalPoint((int)num, this, "GMCODE");
                    UIFlyTips.ShowTips(string.Format("获得仙缘+{0}", num), Color.green);
                }
				else if (parts[0] == "l" || parts[0] == "L")
				{
					// Level is clamped to 1..200000: "@l#0@" sets 1 and "@l#999999@" sets 200000.
					// The main scene then reloads its level if it is the current scene.
					int l = (int)num;
					if (l < 1) l = 1;
					if (l > 200000) l = 200000;

					Player.Current.Level = l;

                    MainScene scene = SceneMgr.Instance.Current as MainScene;
                    if (scene != null)
                    {
                        scene.ReloadLevel();
                    }

                    UIFlyTips.ShowTips(string.Format("达到境界{0}级", l), Color.green);
				}
			}
			else if (parts.Length == 3)
			{
				// Only the exact lowercase tag "goods" is handled. "@goods#1001#5@" calls
				// Warehouse.Add(1001, 5), and the result is true only when Add returns more than
				// 0.
				if (parts[0] == "goods")
				{
					long id = 0;
					double count = 0;
					if (!long.TryParse(parts[1], out id))
					{
						return false;
					}
					if (!double.TryParse(parts[2], out count))
					{
						return false;
					}

					return Player.Current.Warehouse.Add(id, count) > 0;
				}
			}
		}
		else if (first == "<" && last == ">")
		{
			// The command is upper-cased, so "<savedgame>" and "<SavedGame>" both open the server
			// saved-game list with no callback. The method still returns false.
			code = code.Substring(1, code.Length - 2);
			code = code.ToUpper();
			if (code == "SAVEDGAME")
			{
                CommonGameServer.ShowAllSavedGame(null);
            }
		}
		else
		{
			// A result of 0 means accepted. Results 1, 2 and 3 show a red tip, and any other value
			// fails silently.
			int num = GiftCode.Instance.Use(code);
			if (num == 0)
			{
				return true;
			}
			else if (num == 1)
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
		}
		return false;
	}

    void m_initServerInfo()
    {
        m_userID = UnityEx.GetChild<Text>(this.transform, "ServerUser/UserID");
        m_userName = UnityEx.GetChild<Text>(this.transform, "ServerUser/UserName");
        m_login = UnityEx.GetChild<UIButton>(this.transform, "ServerUser/Login");
    }

    void m_initSavedGames()
    {
        m_savedGames = UnityEx.GetChild<XScrollView>(this.transform, "SavedGames/List");
        if (m_savedGames != null)
        {
            // One method serves both show and refresh, so an item is drawn the same way either
            // way.
            m_savedGames.OnShow = m_showSavedGameInfo;
            m_savedGames.OnRefresh = m_showSavedGameInfo;
        }
    }

    void m_showUserInfo()
    {
        Text buttonText = m_login != null ? m_login.GetComponentInChildren<Text>() : null;
        Text desc = UnityEx.GetChild<Text>(this.transform, "ServerUser/Desc");
        if (CommonGameServer.IsConnect)
        {
            if (desc != null)
            {
                desc.text = sys_server_txt_user_on;
            }
            if (buttonText != null)
            {
                buttonText.text = sys_server_logout;
            }
            if (m_userID != null)
            {
                m_userID.text = CommonGameServer.UserID;
            }
            if (m_userName != null)
            {
                m_userName.text = CommonGameServer.UserName;
            }
            if (m_login != null)
            {
                m_login.CurState = "out";
                // ClickAction is replaced, not added to, on each refresh, so the button holds one
                // handler. Logout refreshes at once. Login does not refresh here; the view updates
                // when Archive raises OnUserLogin and m_onLogin runs.
                m_login.ClickAction = (s) =>
                {
                    CommonGameServer.Logout();
                    m_refresh();
                };
            }
        }
        else
        {
            if (desc != null)
            {
                desc.text = sys_server_txt_user_off;
            }
            if (buttonText != null)
            {
                buttonText.text = sys_server_login;
            }
            if (m_userID != null)
            {
                // Offline, the ID label shows the local Archive.PlayerID, or stays empty for the
                // default user.
                m_userID.text = Archive.IsDefaultUser ? string.Empty : Archive.PlayerID;
            }
            if (m_userName != null)
            {
                m_userName.text = sys_server_non_user;
            }
            if (m_login != null)
            {
                m_login.CurState = "in";
                m_login.ClickAction = (s) =>
                {
                    CommonGameServer.Login();
                };
            }
        }
    }

    /// <summary>
    /// Index 0 is the auto or local save and index 1 is the user backup, matching the order in
    /// m_showSavedGames. cfg is null for an empty slot.
    /// </summary>
    void m_showSavedGameInfo(XScrollItem item)
    {
        ArchiveConfig cfg = item.Data as ArchiveConfig;
        RectTransform ui = item.UI;
        Text name = UnityEx.GetChild<Text>(ui, "Name");
        Text desc = UnityEx.GetChild<Text>(ui, "Desc");
        Text lastSaveTime = UnityEx.GetChild<Text>(ui, "LastTime");
        Text createTime = UnityEx.GetChild<Text>(ui, "CreateTime");
        Text savedTime = UnityEx.GetChild<Text>(ui, "SaveTime");
        Button upload = UnityEx.GetChild<Button>(ui, "Upload");
        Button download = UnityEx.GetChild<Button>(ui, "Download");
        string cfgName = string.Empty;
        long now = DateTimeManager.Now;
        if (item.Index == 0)
        {
            cfgName = sys_savedgame_autoname;
            if (!CommonGameServer.IsConnect)
            {
                cfgName += " [本地]";
            }
            else
            {
                if (cfg != null)
                {
                    // A missing save_ts defaults to now, which gives a diff of 0. For example, now
                    // 1000 and save_ts 400 pass 600 to Utils.DataTime for the "ago" label.
                    long lastst = cfg.Get<long>("save_ts", DateTimeManager.Now);
                    long diff = now - lastst;
                    string diffstex = Utils.DataTime(diff);
                    cfgName = string.Format("{0} [{1}前]", cfgName, diffstex);
                }
            }
        }
        else
        {
            cfgName = sys_savedgame_username;
        }
        if(name != null)
        {
            name.text = cfgName;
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
                // The item is redrawn on every show and refresh, so old listeners are removed
                // first; without this, one click would run several stacked handlers.
                upload.onClick.RemoveAllListeners();
                Text txt = UnityEx.GetChild<Text>(upload.transform, "Text");

                if (item.Index == 0)
                {
                    if (txt != null)
                    {
                        txt.text = UIGiftCodeBox_SavedGames_List_Auto_Upload_Text;
                    }
                    upload.onClick.AddListener(() =>
                    {
                        // The completion callback reloads the list and shows a hard-coded success
                        // message.
                        Archive.SaveAll(false, 0, () =>
                        {
                            m_showSavedGames();
                            UIMessageBox.Message("存档成功");
                        });
                    });
                }
                else
                {
                    if (txt != null)
                    {
                        txt.text = UIGiftCodeBox_SavedGames_List_Back_Upload_Text;
                    }
                    upload.onClick.AddListener(() =>
                    {
                        // The button's current label is read at click time and used as the second
                        // argument of the confirm box.
                        Text txt1 = upload.GetComponentInChildren<Text>();
                        string btnText = txt1 != null ? txt1.text : string.Empty;
                        UIMessageBox box = UIMessageBox.Message(sys_savedgame_msg_back_up_desc, btnText, () =>
                        {
                            Archive.WriteUserSavedGame();
                        }, true);
                    });
                }
            }
        }
        if (download != null)
        {
            // Download is hidden for slot 0, when offline, and when the backup slot is empty.
            if (item.Index == 0 || !CommonGameServer.IsConnect || cfg == null)
            {
                download.gameObject.SetActive(false);
            }
            else
            {
                download.gameObject.SetActive(true);
                Text txt = download.GetComponentInChildren<Text>();
                txt.text = string.Format(sys_savedgame_btn_down_text, Archive.LoadSavedGameCountLeft);
                download.onClick.RemoveAllListeners();
                download.onClick.AddListener(() =>
                {
                    // The remaining count is checked again at click time, because it can change
                    // after the label was drawn.
                    if(Archive.LoadSavedGameCountLeft > 0)
                    {
                        UIMessageBox box = UIMessageBox.Message(sys_savedgame_msg_back_down_desc, sys_savedgame_msg_back_down_title, () =>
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
        if (cfg != null)
        {
            if (lastSaveTime != null)
            {
                // The LastTime label shows total play time, formatted with the total-time text.
                long totaltime = cfg.Get<long>("total_play_time");
                lastSaveTime.text = string.Format(sys_savedgame_totaltime, Utils.DataTime(totaltime));
                lastSaveTime.gameObject.SetActive(true);
            }
            if (createTime != null)
            {
                long createts = cfg.Get<long>("create_ts", DateTimeManager.Now);
                DateTime dt = DateTimeManager.Ts2DateTime(createts);
                createTime.text = string.Format(sys_savedgame_createtime, dt.ToString("yyyy/MM/dd HH:mm:ss"));
                createTime.gameObject.SetActive(true);
                createTime.gameObject.SetActive(true);
            }
            if (savedTime != null)
            {
                long lastts = cfg.Get<long>("save_ts", DateTimeManager.Now);
                DateTime dt = DateTimeManager.Ts2DateTime(lastts);
                savedTime.text = string.Format(sys_savedgame_savetime, dt.ToString("yyyy/MM/dd HH:mm:ss"));
                savedTime.gameObject.SetActive(true);
                savedTime.gameObject.SetActive(true);
            }
            if (desc != null)
            {
                desc.text = cfg.ArchiveDesc();
            }
        }
        else
        {
            if (lastSaveTime != null)
            {
                lastSaveTime.gameObject.SetActive(false);
            }
            if (createTime != null)
            {
                createTime.gameObject.SetActive(false);
            }
            if (savedTime != null)
            {
                savedTime.gameObject.SetActive(false);
            }
            if (desc != null)
            {
                if (item.Index == 1 && CommonGameServer.IsConnect)
                {
                    desc.text = sys_savedgame_desc_create_back;
                }
                else
                {
                    desc.text = sys_savedgame_desc_no_user;
                }
            }
        }
    }

    void m_showSavedGames()
    {
        if (m_savedGames == null)
        {
            return;
        }

        // The list is cleared and refilled with exactly two entries, and this order fixes their
        // Index values of 0 and 1. Slot 0 is AutoSavedGameArchive when connected and GameArchive
        // when offline.
        m_savedGames.Clear();

        m_savedGames.Add(CommonGameServer.IsConnect ? Archive.AutoSavedGameArchive : Archive.GameArchive);
        m_savedGames.Add(Archive.UserSavedGameArchive);
    }

    void m_showTimeInfo()
    {
        Text nowTime = UnityEx.GetChild<Text>(this.transform, "NowTime");
        Text timeDiff = UnityEx.GetChild<Text>(this.transform, "TimeDiff");
        Text lastWebTime = UnityEx.GetChild<Text>(this.transform, "LastWebTime");
        if(nowTime != null)
        {
            DateTime dt = DateTimeManager.Ts2DateTime(DateTimeManager.Now);
            string now = dt.ToString("yyyy/MM/dd HH:mm:ss");
            nowTime.text = string.Format(sys_now_time, now);
        }
        if(timeDiff != null)
        {
            long diff = DateTimeManager.WebDiffTS;
            // The web offset is scaled by 0.001 before formatting, so 2500 is shown as 2.5.
            float diffs = diff * 0.001f;
            timeDiff.text = string.Format(sys_time_diff, diffs);
        }
        if (lastWebTime != null)
        {
            long web = DateTimeManager.WebNow;
            // A WebNow of zero or less is treated as having no web time, and the label is emptied.
            if(web <= 0)
            {
                lastWebTime.text = null;
            }
            else
            {
                string dt = DateTimeManager.Ts2DateTime(web).ToString("yyyy/MM/dd HH:mm:ss");
                lastWebTime.text = string.Format(sys_last_web_time, dt);
            }
        }
    }

    /// <summary>
    /// Called every frame, this repeats the three child lookups each time.
    /// </summary>
    void Update()
    {
        m_showTimeInfo();
    }
}
