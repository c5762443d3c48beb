/*
 * Offers two ways to pay a cost: spending a counted stock of one warehouse item, or spending gold.
 * It reports the player's choice through one of two callbacks. OnInit wires the buttons and icons
 * once, and every OnOpen runs m_reset, which clears the target name and both callbacks, so a
 * caller sets SetInfo and the two actions after opening. SetInfo stores the item id and both
 * required amounts and shows current-versus-required counts. Each click checks the live amount
 * against the stored requirement again before closing and invoking its action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIClearCD : Window
{
	private static bool s_initedWord;
	private static string ui_ccd_btn_dan = "ui_ccd_btn_dan";
	private static string ui_ccd_btn_gold = "ui_ccd_btn_gold";
	private static string ui_ccd_title = "ui_ccd_title";
	private static string ui_ccd_desc = "ui_ccd_desc";
	private static string ui_ccd_nocost = "ui_ccd_nocost";

	private UIIcon m_dan;
	private UIIcon m_gold;
	private XNumber m_danCount;
	private long m_danID;
	private XNumber m_goldCount;
	public Action OnDanClickAction;
	public Action OnGoldClickAction;

	/// <summary>
	/// Replaces the key strings with their localized text in place, once per process; without the
	/// static flag a later window would look up already translated text as if it were a key.
	/// </summary>
	private void m_initWord()
	{
		if (s_initedWord) return;
		s_initedWord = true;
		ui_ccd_btn_dan = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_ccd_btn_dan);
		ui_ccd_btn_gold = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_ccd_btn_gold);
		ui_ccd_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_ccd_title);
		ui_ccd_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_ccd_desc);
		ui_ccd_nocost = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_ccd_nocost);
	}

	protected override bool OnInit()
	{
		m_initWord();
		base.OnInit();
		var imgGold = transform.GetChild<Button>("Button/Gold");
		if (imgGold != null)
		{
			imgGold.onClick.AddListener(m_goldClick);
		}
		// The same local is reused for the Dan and Close buttons, and any button missing from the
		// hierarchy is left unwired.
		imgGold = transform.GetChild<Button>("Button/Dan");
		if (imgGold != null)
		{
			imgGold.onClick.AddListener(m_danClick);
		}
		imgGold = transform.GetChild<Button>("Close");
		if (imgGold != null)
		{
			imgGold.onClick.AddListener(Close);
		}
		DanButtonText = ui_ccd_btn_dan;
		GoldButtonText = ui_ccd_btn_gold;
		Title = ui_ccd_title;
		m_dan = transform.GetChild<UIIcon>("Dan");
		if (m_dan != null)
		{
			m_dan.Init();
		}
		m_gold = transform.GetChild<UIIcon>("Gold");
		if (m_gold != null)
		{
			m_gold.Init();
			m_gold.Set(GoodsManager.Instance.Gold);
		}
		m_reset();
		return true;
	}

	private void m_danClick()
	{
		// Stock is read again at click time, so items used up after SetInfo still count; with 3
		// held and 5 required the tip shows and the window stays open.
		var hv = Player.Current.Warehouse.Count(m_danID);
		if (hv < m_danCount)
		{
			UIFlyTips.ShowTips(ui_ccd_nocost, Color.red);
			return;
		}
		// The action runs only when the amount is enough, and only after the window has been told
		// to close.
		Close();
		if (OnDanClickAction != null)
		{
			OnDanClickAction();
		}
	}

	private void m_goldClick()
	{
		var gold = Player.Current.Gold;
		if (gold < m_goldCount)
		{
			UIFlyTips.ShowTips(ui_ccd_nocost, Color.red);
			return;
		}
		Close();
		if (OnGoldClickAction != null)
		{
			OnGoldClickAction();
		}
	}

	private string Title
	{
		set
		{
			var root = transform.GetChild<Transform>("Title");
			if (root == null) return;
			// An empty or null title hides the whole Title node instead of showing an empty bar.
			if (string.IsNullOrEmpty(value))
			{
				root.gameObject.SetActive(false);
			}
			else
			{
				root.gameObject.SetActive(true);
				var tx = transform.GetChild<Text>("Title/Text");
				if (tx != null)
				{
					tx.text = value;
				}
			}
		}
	}

	private RoleModeView RoleImage
	{
		set
		{
			if (value == null) return;
			var root = transform.GetChild<RectTransform>("Head");
			if (root != null)
			{
				value.AddToUI(root);
			}
		}
	}

	private string TargetName
	{
		set
		{
			var tx = transform.GetChild<Text>("Text");
			if (tx != null)
			{
				// The localized description is a format string with the target name as its
				// argument; the null passed by m_reset fills the placeholder with an empty string.
				tx.text = string.Format(ui_ccd_desc, value);
			}
		}
	}

	private string DanButtonText
	{
		set
		{
			var tx = transform.GetChild<Text>("Button/Dan/Text");
			if (tx != null)
			{
				tx.text = value;
			}
		}
	}

	private string GoldButtonText
	{
		set
		{
			var tx = transform.GetChild<Text>("Button/Gold/Text");
			if (tx != null)
			{
				tx.text = value;
			}
		}
	}

	private void m_reset()
	{
		TargetName = null;
		OnGoldClickAction = null;
		OnDanClickAction = null;
		// UICloseBg.click closes this window from the backdrop only while this mode is CloseTop.
		CloseBg = CloseBgMode.CloseTop;
		RoleImage = Player.Current.Mode;
	}

	public void SetInfo(string targetName, long danID, XNumber danCount, XNumber goldCount)
	{
		TargetName = targetName;
		m_danID = danID;
		m_danCount = danCount;
		m_goldCount = goldCount;
		if (m_dan != null)
		{
			var goods = GoodsManager.Instance.Get(danID);
			if (goods != null)
			{
				m_dan.Set(goods as IItem);
			}
			// Here the count only decides the colour: red when short (3 held of 5 needed) and
			// white otherwise; the binding check is repeated on click.
			var cur = Player.Current.Warehouse.Count(danID);
			m_dan.SetCount(cur, danCount);
			if (cur < danCount)
			{
				m_dan.CountColor = Color.red;
			}
			else
			{
				m_dan.CountColor = Color.white;
			}
		}
		if (m_gold != null)
		{
			var cur = Player.Current.Gold;
			m_gold.SetCount(cur, goldCount);
			if (cur < goldCount)
			{
				m_gold.CountColor = Color.red;
			}
			else
			{
				m_gold.CountColor = Color.white;
			}
		}
	}

	protected override bool OnOpen(object[] param)
	{
		m_reset();
		return true;
	}
}
