/*
 * A shop cell that shows one ShopItem and lets the player buy it or, for usable goods, use it.
 * SetInfo stores the item and looks up the goods it is paid with, then Refresh redraws every part
 * and sets the button state. A click reads that state to choose between buying and using. The
 * static text fields start as language keys and are replaced by their translations once, for all
 * instances, on the first OnInit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ElixirItem : ToBehaviour
{
	public Action<ElixirItem> BuyAction;
	public Action<ElixirItem> UseAction;

	ShopItem m_info;
	public ShopItem Info
	{
		get{return m_info;}
	}
	GoodsItem m_costGoods; //消耗的道具
	UIButton m_btn;

	/// <summary>
	/// Shared by every instance. After the first m_initWord the static strings hold translated text
	/// instead of keys, so this guard keeps them from being looked up a second time.
	/// </summary>
	static bool s_initedWord;
	static string tips_used_ok = "sys_elixir_tips_used_ok";
	static string tips_cant_use = "sys_elixir_tips_cant_use";
	static string box_ask_buy = "sys_elixir_box_ask_buy";
	static string box_ask_buy_title = "sys_elixir_box_ask_buy_title";
	static string tips_get = "sys_elixir_tips_get";
	static string tips_no_cost = "sys_elixir_tips_no_cost";
	static string btn_buy_use = "sys_elixir_btn_buy_use";
	static string btn_just_buy = "sys_elixir_btn_just_buy";
	static string btn_use = "sys_elixir_btn_use";

	void m_initWord()
	{
		if (s_initedWord)
			return;
		s_initedWord = true;
		tips_used_ok = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(tips_used_ok);
		tips_cant_use = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(tips_cant_use);
		box_ask_buy = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(box_ask_buy);
		box_ask_buy_title = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(box_ask_buy_title);
		tips_get = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(tips_get);
		tips_no_cost = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(tips_no_cost);
		btn_buy_use = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(btn_buy_use);
		btn_just_buy = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(btn_just_buy);
		btn_use = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(btn_use);
	}

	protected override bool OnInit ()
	{
		m_initWord();
		m_btn = transform.GetChild<UIButton>("UIButton");
		if (m_btn != null)
		{
			// The state string was set by Refresh. Any state other than "buy" or "use" does
			// nothing.
			m_btn.ClickAction = (string state)=>{
				if (state == "buy")
				{
					m_buy(1);

				}else if(state == "use")
				{
					m_use();
				}
			};
		}
		return true;
	}

	void m_use()
	{
		string tips;
		// Use returns how many were used; only a use of at least one counts as a success and
		// triggers UseAction and a refresh.
		XNumber used = Player.Current.Warehouse.Use(m_info.Goods.ID, 1, out tips);
		// Use returns how many were used. Only a use of at least one counts as a success and
		// triggers UseAction and a refresh.
		if (used > 0)
		{
			// The translated text is a format string that takes the goods name as its argument.
			UIFlyTips.ShowTips(string.Format(tips_used_ok, m_info.Goods.Name));
			if (UseAction != null)
					UseAction(this);
			Refresh();

		}else
		{
			UIFlyTips.ShowTips(string.Format(tips_cant_use, m_info.Goods.Name), Color.red);
		}
	}

	/// <summary>
	/// Opens the purchase window for Info, which does the buying. When OK is clicked the cell
	/// refreshes first, so BuyAction handlers see the new count and button state.
	/// </summary>
	void m_buy(int c)
	{
		UIShopBuyItem buyUI = WindowsRoot.Open<UIShopBuyItem>(Info);
		buyUI.OKButtonText = btn_just_buy;
		buyUI.OnOKClickAction = ()=>{			
			Refresh();
			if (BuyAction != null)
				BuyAction(this);
		};
		
	}

	/// <summary>
	/// Does nothing until SetInfo has run. Example: with BAutoUse and CanUse both true and 2 owned,
	/// the button becomes "use" with no cost shown. With 0 owned, or when either flag is false, it
	/// becomes "buy" showing the price and the cost icon.
	/// </summary>
	public void Refresh()
	{
		if (m_info == null)
			return;
		m_info.UpdateInfo();
		SetName(m_info.Name, m_info.Count);
		SetIcon(m_info.Goods.Icon);	
		SetEffect(m_info.Desc);	
		XNumber count = Player.Current.Warehouse.Count(m_info.Goods.ID);
		SetCount(count);
		m_btn.gameObject.SetActive(true);
		SetCost(m_info.Price);
		if (m_info.BAutoUse && m_info.Goods.CanUse)
		{
			if (count > 0)
			{
				SetButtonName(btn_use);
				m_btn.CurState = "use";
				// SetCost(0) hides the cost label, because SetCost only shows it for values above
				// zero.
				SetCost(0);
				SetCostIcon(null);

			}else
			{
				SetButtonName(btn_just_buy);
				m_btn.CurState = "buy";
				SetCost(m_info.Price);
				SetCostIcon(m_costGoods.Icon);
			}
		}else
		{
			SetButtonName(btn_just_buy);
			m_btn.CurState = "buy";
			SetCost(m_info.Price);
			SetCostIcon(m_costGoods.Icon);
		}
	}

	public void SetInfo(ShopItem info)
	{
		m_info = info;
		// The cost goods is resolved once here and only read in Refresh for the cost icon.
		m_costGoods =  GoodsManager.Instance.Get(info.CostType);
		Refresh();
	}

	/// <summary>
	/// Like each setter below, this finds its child by path and silently skips a missing one. The
	/// current sprite is kept when loading fails.
	/// </summary>
	public void SetIcon(string icon)
	{
		Image img = transform.GetChild<Image>("Icon");
		if (img == null)
			return;
		Sprite spr = ResourceMgr.Load<Sprite>(icon);
		if (spr == null)
			return;
		img.sprite = spr;
	}

	public void SetName(string name, int c)
	{
		Text txt =transform.GetChild<Text>("Name");
		if (txt == null)
			return;
		// A count is appended only above 1. For example, a count of 3 gives "Namex3", while 0 or 1
		// shows the bare name.
		if (c > 1)
		{
			txt.text = string.Format("{0}x{1}", name, c);
		}else
		{
			txt.text = name;
		}
	}

	public void SetEffect(string effect)
	{
		Text txt = transform.GetChild<Text>("Effect");
		if (txt == null)
			return;
		txt.text = effect;
	}

	public void SetCount(XNumber count)
	{
		Text txt = transform.GetChild<Text>("Count");
		if (txt == null)
			return;
		// The owned count is floored before display, so 2.7 shows as 2.
		txt.text = "拥有"+ShowNumber.ToString(XNumber.Floor(count), true);
	}

	public void SetCost(XNumber c)
	{
		Text txt = transform.GetChild<Text>("UIButton/Cost");
		if (txt == null)
			return;
		// The text is still written when the label is hidden.
		txt.gameObject.SetActive(c > 0);
		txt.text = ShowNumber.ToString(c, true);
	}

	public void SetCostIcon(string icon)
	{
		Image img = transform.GetChild<Image>("UIButton/CostIcon");
		if (img == null)
			return;
		// A null or empty icon hides the image, as on the "use" state.
		img.gameObject.SetActive(!string.IsNullOrEmpty(icon));
		Sprite spr = ResourceMgr.Load<Sprite>(icon);
		if (spr == null)
			return;
		img.sprite = spr;
	}

	public void SetButtonName(string name)
	{
		Text txt = transform.GetChild<Text>("UIButton/Name");
		if (txt == null)
			return;
		txt.text = name;

	}
}
