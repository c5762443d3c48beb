/*
 * Runs a two-tab purchase window. The gold tab lists ChargeCore items and shows VIP progress, and
 * the dan tab lists ShopCore items. OnInit finds the child controls once, wires the buttons and
 * scroll views, and builds a hidden use-goods view. OnOpen then picks a tab. Tapping a gold item
 * calls ChargeCore.Charge with m_chargeResult as its callback and sets m_waitingTime to 10. Update
 * counts that down behind a waiting mask. The callback, or the countdown reaching zero, hides the
 * mask again. Dan items raise use and buy actions, and each of these refreshes the window.
 */
using UnityEngine;
using UnityEngine.UI;


using UnityEngine.Events;
using System;


public class UICharge : Window
{
	/// <summary>
	/// Shared by every instance. Each text field below starts out holding its language key and is
	/// replaced by the translated text on the first m_initWord call.
	/// </summary>
	static bool s_initedWord = false;
	static string sys_charge_rate = "sys_charge_rate";
	static string UICharge_CantCharge = "UICharge_CantCharge";
	static string sys_charge_msg_failed = "sys_charge_msg_failed";
	static string sys_charge_msg_failed_title = "sys_charge_msg_failed_title";
	static string sys_charge_msg_ok = "sys_charge_msg_ok";
	static string sys_charge_txt_waiting = "sys_charge_txt_waiting";
	static string sys_charge_txt_author = "sys_charge_txt_author";
	static string sys_charge_txt_author_title = "sys_charge_txt_author_title";
	static string sys_charge_txt_total_gold = "sys_charge_txt_total_gold";
	static string sys_charge_txt_vip_gold_rate = "sys_charge_txt_vip_gold_rate";
	static string sys_charge_txt_vip_gold_rate_tips = "sys_charge_txt_vip_gold_rate_tips";
	static string sys_vip_max_level = "sys_vip_max_level";
	static string sys_vip_level_up_exp = "sys_vip_level_up_exp";
	static string sys_vip_get_moon_desc = "sys_vip_get_moon_desc";
	static string sys_vip_moon_time = "sys_vip_moon_time";
	/// <summary>
	/// The early return matters because after the first run the fields hold translated text, so
	/// looking them up again would treat that text as a key.
	/// </summary>
	void m_initWord()
	{
		if(s_initedWord == true)
			return;
		s_initedWord = true;
		sys_charge_rate = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_charge_rate);
		UICharge_CantCharge = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(UICharge_CantCharge);
		sys_charge_msg_failed = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_charge_msg_failed);
		sys_charge_msg_failed_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_charge_msg_failed_title);
		sys_charge_msg_ok = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_charge_msg_ok);
		sys_charge_txt_waiting = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_charge_txt_waiting);
		sys_charge_txt_author = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_charge_txt_author);
		sys_charge_txt_author_title = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_charge_txt_author_title);
		sys_charge_txt_total_gold = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_charge_txt_total_gold);
		sys_charge_txt_vip_gold_rate = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_charge_txt_vip_gold_rate);
		sys_charge_txt_vip_gold_rate_tips = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_charge_txt_vip_gold_rate_tips);
		sys_vip_max_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vip_max_level);
		sys_vip_level_up_exp = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vip_level_up_exp);
		sys_vip_get_moon_desc = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vip_get_moon_desc);
		sys_vip_moon_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_vip_moon_time);
	}
	protected override bool OnInit ()
	{
		m_initWord();
		// Every lookup in OnInit may return null, and each use of the result is guarded. The
		// exceptions are m_goldList and m_danList, which the tab methods later use without a
		// check.
		var close = transform.GetChild<Button>("Frame/UIClose");
		if(close != null)
			close.onClick.AddListener(m_close);
		m_gold = transform.GetChild<Text>("Gold");
		m_vipRate = transform.GetChild<Text>("DanPanel/Vip");
		m_cantCharnge = transform.GetChild<Text>("CantCharge");
		m_goldPanel = transform.GetChild<RectTransform>("GoldPanel");
		m_danPanel = transform.GetChild<RectTransform>("DanPanel");
		m_goldList = transform.GetChild<XScrollView>("GoldPanel/Items");
		if(m_goldList != null)
		{
			m_goldList.Init();
			m_goldList.OnShow = m_showGoldItem;
		}
		var info = transform.GetChild<Button>("GoldPanel/Info");
		if(info != null)
			info.onClick.AddListener(()=>{ UIMessageBox.Message(sys_charge_txt_author, sys_charge_txt_author_title);});
		m_danList = transform.GetChild<XScrollView>("DanPanel/Items");
		if(m_danList != null)
		{
			m_danList.Init();
			m_danList.OnShow = m_showDanItem;
		}
		m_maskPanel = transform.GetChild<Button>("Waiting");
		m_buyDan = transform.GetChild<UIButton>("BuyDan");
		m_buyGold = transform.GetChild<UIButton>("BuyGold");
		if(m_buyDan != null)
		{
			m_buyDan.ClickAction = (s) =>
			{
				m_showBuyDanPanel();
			};
		}
		if(m_buyGold != null)
		{
			m_buyGold.ClickAction = (s) =>
			{
				m_showBuyGoldPanel();
			};
		}
		m_totalGold = transform.GetChild<Button>("GoldPanel/TotalGold");
		if(m_totalGold != null)
		{
			m_totalGold.onClick.AddListener(()=> {
				WindowsRoot.Open<UIChargeRecode>();
			});
		}
		var vipRight = transform.GetChild<Button>("GoldPanel/VipRightInfo");
		if(vipRight != null)
		{
			vipRight.onClick.AddListener(()=>{
				Close();
				WindowsRoot.Open<UIVIP>();
			});
		}

		// The use-goods view is cloned from a loaded prefab and placed under this window. SetLayer
		// is passed this window's Order plus two. The view then stays inactive until OnOpen or
		// m_useAction needs it.
		View_UseGoods uv = ResourceMgr.Load<View_UseGoods>("Package/Prefabs/UIElement/UseGoodsView");
		if(uv != null)
		{	
			m_useView = UnityEngine.Object.Instantiate(uv) as View_UseGoods;
			m_useView.Init();
			m_useView.transform.SetParent(transform);
			m_useView.transform.localPosition = new Vector3(0, 330, 0);
			m_useView.SetLayer("UI", this.Order + 2);
		}
		if(m_useView != null)
			m_useView.gameObject.SetActive(false);
		return true;
	}
	protected override void OnBack ()
	{
		Close();
	}
	/// <summary>
	/// Fills one gold-list row from its ChargeItem and rewires the row's own Button so that a tap
	/// starts a charge for that item. Rows with missing UI or data are left untouched.
	/// </summary>
	void m_showGoldItem(XScrollItem item)
	{
		RectTransform root = item.UI;
		ChargeItem charge = item.Data as ChargeItem;
		if(root == null || charge == null)
			return;
		Image icon = root.GetChild<Image>("Icon");
		Image rate = root.GetChild<Image>("Rate");//费率斜角
		RectTransform moon = root.GetChild<RectTransform>("Moon");
		RectTransform year = root.GetChild<RectTransform>("Year");
		Text rateText = root.GetChild<Text>("Rate/Text");
		Text name = root.GetChild<Text>("Name");
		Text desc = root.GetChild<Text>("Desc");
		Image gold = root.GetChild<Image>("Gold");
		UnityEngine.UI.Text goldNum = root.GetChild<UnityEngine.UI.Text>("Gold/Num");
		Image immortal = root.GetChild<Image>("Immortal");
		UnityEngine.UI.Text immortalNum = root.GetChild<UnityEngine.UI.Text>("Immortal/Num");
		Button buy = root.GetComponent<Button>();
		UnityEngine.UI.Text price = root.GetChild<UnityEngine.UI.Text>("Buy/Price");

		if(name != null)
			name.text = charge.Name;
		if(desc != null)
			desc.text = charge.Desc;
		if(goldNum != null)
			goldNum.text = charge.Gold.ToString();

		if(immortalNum != null)
			immortalNum.text = charge.Immortal.ToString();
		if(price != null)
			price.text = charge.MoneyStr;
		// Only the IDs "item2" and "item7" switch the Moon and Year markers. Rows with any other
		// ID leave both markers as they were.
		if(charge.ID == "item2")
		{
			if(moon != null)
				moon.gameObject.SetActive(true);
			if(year != null)
				year.gameObject.SetActive(false);
		}else if(charge.ID == "item7")
		{
			if(moon != null)
				moon.gameObject.SetActive(false);
			if(year != null)
				year.gameObject.SetActive(true);
		}
		// The rate badge shows only above 120. For example, a Rate of 150 shows it and a Rate of
		// 120 hides it, while the rate text is formatted either way.
		if(rate != null)
			rate.gameObject.SetActive(charge.Rate > 120);
		if(rateText != null)
			rateText.text = string.Format(sys_charge_rate, charge.Rate);
		Sprite s = ResourceMgr.Load<Sprite>(charge.Icon);
		if(icon != null && s != null)
			icon.sprite = s;
		if(buy != null)
		{
			// Listeners are cleared first so that each call leaves exactly one handler, bound to
			// the charge shown now, instead of piling up handlers for earlier data.
			buy.onClick.RemoveAllListeners();
			buy.onClick.AddListener(()=>{
				m_curItem = charge;
				// Starts the ten-second mask countdown before the request. If Charge returns
				// false, the countdown still runs and a cannot-charge message is shown as well.
				m_waitingTime = 10;
				if(!ChargeCore.Instance.Charge(charge.ID, m_chargeResult))
				{
					UIMessageBox.Message(UICharge_CantCharge);
				}
			});
		}
	}
	/// <summary>
	/// Callback passed to ChargeCore.Charge. It refreshes the window and hides the mask, then opens
	/// UIChargeSuccess with the item on success or a failure message box otherwise.
	/// </summary>
	void m_chargeResult(bool success, ChargeItem item)
	{
		if(this != null)
		{
			Refresh();
			m_closeMaskPanel();
		}
		if(success)
		{
			m_showokPanel(item);
		}else
		{
			m_showFailedPanel();
		}
	}
	static void m_showokPanel(ChargeItem item)
	{
		WindowsRoot.Open<UIChargeSuccess>(item);
	}
	static void m_showFailedPanel()
	{
		UIMessageBox.Message(sys_charge_msg_failed, sys_charge_msg_failed_title);
	}
	/// <summary>
	/// The first parameter chooses the tab. "1" opens the gold tab, while a missing, unparsable or
	/// other value leaves type at 0 and opens the dan tab.
	/// </summary>
	protected override bool OnOpen (object[] param)
	{
		m_closeMaskPanel();
		int type = 0;
		var param0 = GetParamAt(param, 0);
		if(param0 != null)
		{
			int.TryParse(param0.ToString(), out type);
		}
		if(type == 1)
			m_showBuyGoldPanel();
		else
			m_showBuyDanPanel();
		if(m_useView!=null)
			m_useView.Stop();
		return true;
	}
	/// <summary>
	/// Setting m_waitingTime to 0 also stops Update from showing the mask again on the next frame.
	/// </summary>
	void m_closeMaskPanel()
	{
		m_waitingTime = 0;
		if(m_maskPanel != null)
			m_maskPanel.gameObject.SetActive(false);
	}
	/// <summary>
	/// Reads all VIP values from VipCore and writes them into the gold panel. It also rewires the
	/// info and moon buttons, clearing their listeners first, because this method runs on every
	/// gold-tab show and every refresh.
	/// </summary>
	void m_showVipInfo()
	{
		UIButton nowLv = m_goldPanel.GetChild<UIButton>("Vip/Exp/NowLv");
		UIButton nextLv = m_goldPanel.GetChild<UIButton>("Vip/Exp/NextLv");
		Image bar = m_goldPanel.GetChild<Image>("Vip/Exp/Bar");
		Text info = m_goldPanel.GetChild<Text>("Vip/Exp/Info");
		UIButton vip = m_goldPanel.GetChild<UIButton>("Vip/Vip/Value");
		Text moonDesc = m_goldPanel.GetChild<Text>("Vip/Moon/Desc");
		Text moonTime = m_goldPanel.GetChild<Text>("Vip/Moon/Time");
		Button get = m_goldPanel.GetChild<Button>("Vip/Moon/Get");
		UnityEngine.UI.Text value = m_goldPanel.GetChild<UnityEngine.UI.Text>("Vip/Exp/Value");
		Button showInfo = m_goldPanel.GetChild<Button>("Vip/Info");//vip信息
		if(showInfo != null)
		{
			showInfo.onClick.RemoveAllListeners();
			showInfo.onClick.AddListener(() => {
				Close();
				WindowsRoot.Open<UIVIP>();
			});
		}
		int lv = VipCore.Instance.Level;
		// At max level, the next level equals the current one. Both the bar and the info text use
		// that equality to show the maxed-out state.
		int nextVipLevel = VipCore.Instance.IsMaxLevel?lv : lv + 1;
		int exp_max = VipCore.Instance.MaxExp;
		int exp = VipCore.Instance.Exp;
		if(vip != null)
			vip.CurState = lv.ToString();
		if(nowLv != null)
			nowLv.CurState = lv.ToString();
		if(nextLv != null)
			nextLv.CurState = nextVipLevel.ToString();
		if(bar != null)
		{
			if(lv == nextVipLevel)
			{
				bar.fillAmount = 1;
			}else
				bar.fillAmount = (exp * 1.0f) / exp_max;
		}
		if(value != null)
			value.text = string.Format("{0}/{1}", exp, exp_max);
		if(info != null)
		{
			if(lv == nextVipLevel)
			{
				info.text = sys_vip_max_level;
			}else
			{
				info.text = string.Format(sys_vip_level_up_exp, exp_max - exp);
			}
		}
		if(moonTime != null)
		{
			int day = VipCore.Instance.MoonLeftDay;
			// A day count of zero or less shows the claim text. Any positive count shows the
			// remaining days.
			if(day <= 0)
				moonTime.text = string.Format(sys_vip_get_moon_desc);//领取
			else
				moonTime.text = string.Format(sys_vip_moon_time, VipCore.Instance.MoonLeftDay);//剩余天数
		}
		if(get != null)
		{
			get.onClick.RemoveAllListeners();
			get.onClick.AddListener(() => {
				Close();
				WindowsRoot.Open<UIActivity>(UIActivity.ActivityType.VipMoon);
			});
		}
	}
	/// <summary>
	/// Switches to the gold tab, swaps the tab button states to "s" for gold and "n" for dan, and
	/// rebuilds the list from ChargeCore. An empty or null item array shows the cannot-charge text
	/// instead.
	/// </summary>
	void m_showBuyGoldPanel()
	{
		if(m_goldPanel == null)
			return;
		m_goldPanel.gameObject.SetActive(true);
		m_showVipInfo();
		if(m_danPanel != null)
			m_danPanel.gameObject.SetActive(false);
		if(m_buyDan != null)
			m_buyDan.CurState = "n";
		if(m_buyGold != null)
			m_buyGold.CurState = "s";

		m_goldList.Clear();
		ChargeItem[] items = ChargeCore.Instance.GetAllItems();
		if(items != null && items.Length > 0)
		{
			if(m_cantCharnge != null)
				m_cantCharnge.gameObject.SetActive(false);
			for(int i = 0; i < items.Length; i++)
			{
				m_goldList.Add(items[i]);
			}
		}else
		{
			if(m_cantCharnge != null)
				m_cantCharnge.gameObject.SetActive(true);
		}
	}
	void m_close()
	{
		Close();
	}
	/// <summary>
	/// Attaches the ElixirItem and its use and buy handlers only the first time a row UI is seen.
	/// Later calls on the same row just replace its info, so the handlers are never added twice.
	/// </summary>
	void m_showDanItem(XScrollItem item)
	{
		var info = item.Data as ShopItem;
		RectTransform root = item.UI;

		ElixirItem elixir = root.GetComponent<ElixirItem>();
		if(elixir == null)
		{
			elixir = root.gameObject.SafeAddComponent<ElixirItem>();
			elixir.Init();
			elixir.UseAction += m_useAction;
			elixir.BuyAction += m_buyAction;
		}
		elixir.SetInfo(info);
	}
	void m_useAction(ElixirItem e)
	{
		if(m_useView != null)
			m_useView.Show(e.Info.Goods);
		Refresh();
	}
	void m_buyAction(ElixirItem e)
	{
		Refresh();
	}
	protected override void OnRefresh ()
	{
		if(m_gold != null)
		{
			// The gold value is floored before display, so 12.7 shows as 12.
			m_gold.text = string.Format("{0}", System.Math.Floor((double)Player.Current.Gold.ToValue()));
		}
		if(m_totalGold != null)
		{
			UnityEngine.UI.Text txt = m_totalGold.transform.GetChild<UnityEngine.UI.Text>("Text");
			// This assumes the TotalGold button has a Text child named "Text", because txt is used
			// without a null check.
			txt.text = string.Format(sys_charge_txt_total_gold, Archive.ArchiveSingleton.ChargeGold);
		}
		m_showVipInfo();
		if(m_goldList != null)
			m_goldList.Refresh();
	}
	Text m_gold;
	Text m_vipRate;
	Text m_cantCharnge;
	XScrollView m_goldList;
	XScrollView m_danList;
	Button m_maskPanel;
	RectTransform m_goldPanel;
	RectTransform m_danPanel;
	float m_waitingTime;
	UIButton m_buyDan;
	UIButton m_buyGold;
	Button m_totalGold;
	View_UseGoods m_useView;
	ChargeItem m_curItem;
	/// <summary>
	/// Runs only while the countdown is positive. Each frame it shows the mask with the whole
	/// seconds left, so 9.7 shows 9, and fades the mask in with alpha (1 - t*0.1)*0.8. That gives 0
	/// at t=10, 0.4 at t=5 and close to 0.8 as t nears 0.
	/// </summary>
	void Update()
	{
		if(m_waitingTime <= 0)
			return;
		m_waitingTime -= Time.deltaTime;
		if(m_maskPanel != null)
		{
			m_maskPanel.gameObject.SetActive(true);	
			UnityEngine.UI.Text txt = m_maskPanel.transform.GetChild<UnityEngine.UI.Text>("Text");
			if(txt != null)
				txt.text = string.Format(sys_charge_txt_waiting, (int)m_waitingTime);
			UnityEngine.UI.Image img = m_maskPanel.GetComponent<Image>();
			if(img != null)
			{
				img.color = new Color(1f, 1f, 1f, (1f - m_waitingTime * 0.1f) * 0.8f);
			}
		}
		if(m_waitingTime <= 0)
		{
			m_closeMaskPanel();
		}

	}
	/// <summary>
	/// Switches to the dan tab and shows the VIP shop discount. A shop_rate of 0.2 becomes
	/// (1-0.2)*10 = 8 in the formatted text, and a rate of zero or less shows the tips text
	/// instead.
	/// </summary>
	void m_showBuyDanPanel()
	{
		if(m_danPanel == null)
			return;
		m_danPanel.gameObject.SetActive(true);
		if(m_vipRate != null)
		{
			int curVipLv = VipCore.Instance.Level;
			float rate = VipCore.Instance.RightValue<float>("shop_rate");
			if(rate > 0)
			{
				rate = (1f - rate) * 10;
				m_vipRate.text = string.Format(sys_charge_txt_vip_gold_rate, curVipLv, rate);
			}else
			{
				m_vipRate.text = sys_charge_txt_vip_gold_rate_tips;
			}
		}
		if(m_goldPanel != null)
			m_goldPanel.gameObject.SetActive(false);
		if(m_buyDan != null)
			m_buyDan.CurState = "s";
		if(m_buyGold != null)
			m_buyGold.CurState = "n";
		m_danList.Clear();
		ShopItem[] items = ShopCore.Instance.AllItems();
		for(int i = 0; i < items.Length; i++)
		{
			m_danList.Add(items[i]);
		}
	}
}
