/*
 * A holiday activity panel shows the event's start and end times, up to four reward slots and a
 * claim button, all driven by ActShuangDan.Instance. OnInit localizes the static texts once and
 * wires the claim button. OnOpen fills the time texts, the title and each slot's item-info click
 * action from the current HolidayInfo. OnRefresh runs after OnOpen and again after a successful
 * claim, toggling the button and drawing each reward's icon, name and count. The claim state is
 * read from CanGetReward at each use rather than cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIActShuangDan : UIActivityPanelBase {

	/// <summary>
	/// Static and shared by every instance. The first m_initWord call replaces each key string
	/// below in place with localized text, so from then on these fields hold display text, not
	/// keys.
	/// </summary>
	private static bool s_initedWord = false;
	private static string sys_act_holiday_err1 = "sys_act_holiday_err1";
	private static string sys_act_holiday_err2 = "sys_tips_need_network";
	private static string sys_act_holiday_err3 = "sys_act_holiday_err3";
	private static string sys_act_holiday_err4 = "sys_act_holiday_err4";
	private static string sys_act_holiday_time = "sys_act_holiday_time";
	private static string sys_act_holiday_left = "sys_act_holiday_left";
	/// <summary>
	/// The static flag makes the lookup run only once. A second run would pass already translated
	/// text back in as a key.
	/// </summary>
	private void m_initWord()
	{
		if (s_initedWord == true)
			return;
		s_initedWord = true;
		sys_act_holiday_err1 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (sys_act_holiday_err1);
		sys_act_holiday_err2 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (sys_act_holiday_err2);
		sys_act_holiday_err3 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (sys_act_holiday_err3);
		sys_act_holiday_err4 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (sys_act_holiday_err4);
		sys_act_holiday_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (sys_act_holiday_time);
		sys_act_holiday_left = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (sys_act_holiday_left);
	}

	private Text m_sTime = null;
	private Text m_eTime = null;
	private UIButton m_goods1 = null;
	private UIButton m_goods2 = null;
	private UIButton m_goods3 = null;
	private UIButton m_goods4 = null;
	private Button m_get = null;
	/// <summary>
	/// Widgets are found by fixed child names, and a missing child stays null. OnOpen checks each
	/// slot for null before using it.
	/// </summary>
	protected override bool OnInit ()
	{
		m_initWord ();
		m_sTime = UnityEx.GetChild<Text> (this.transform, "ActTime");
		m_eTime = UnityEx.GetChild<Text> (this.transform, "LeftTime");
		m_goods1 = UnityEx.GetChild<UIButton> (this.transform, "Goods1");
		m_goods2 = UnityEx.GetChild<UIButton> (this.transform, "Goods2");
		m_goods3 = UnityEx.GetChild<UIButton> (this.transform, "Goods3");
		m_goods4 = UnityEx.GetChild<UIButton> (this.transform, "Goods4");
		m_get = UnityEx.GetChild<Button>(this.transform, "Get");
		if (m_get != null) {
			// The result code is checked again at click time. Only padding_in_bag starts a claim,
			// and the other listed codes show a red tip with their localized message. Any unlisted
			// code does nothing.
			m_get.onClick.AddListener(() => {
				int nRet = ActShuangDan.Instance.CanGetReward();
				if(nRet == (int)ActBase.GetRewardRet.padding_in_bag)
				{
					// When the claim result arrives, the reward window opens with the granted
					// items. Refresh then reads the claim state again so the button and slot
					// labels update.
					ActShuangDan.Instance.GetReward((RewardItem[] ri)=>{
						WindowsRoot.Open<UIReward>(ri);
						Refresh();
					});
				}
				else if(nRet == (int)ActBase.GetRewardRet.geted)
				{
					UIFlyTips.ShowTips( sys_act_holiday_err1, Color.red );
				}
				else if(nRet == (int)ActBase.GetRewardRet.not_in_bag)
				{
					UIFlyTips.ShowTips( sys_act_holiday_err2, Color.red );
				}
				else if(nRet == (int)ActBase.GetRewardRet.time_invalid)
				{
					UIFlyTips.ShowTips( sys_act_holiday_err3, Color.red );
				}
				else if(nRet == (int)ActBase.GetRewardRet.canot_find_holiday)
				{
					UIFlyTips.ShowTips( sys_act_holiday_err4, Color.red );
				}
			});
		}
		return true;
	}

	/// <summary>
	/// Fills one slot: the icon sprite is loaded from the item's Icon path, and the name reads
	/// "Name +count" with the count passed through ShowNumber. For example, an item named Gem with
	/// count 5 shows "Gem +" followed by the formatted 5. Desc shows the already-claimed text only
	/// when bgeted is true and is blank otherwise.
	/// </summary>
	private void m_setIcon(RectTransform root, RewardConfigItem ritem, bool bgeted)
	{
		if (root != null)
		{
			GoodsItem gi = GoodsManager.Instance.Get( ritem.id );
			Image icon = UnityEx.GetChild<Image>(root.transform, "Icon");
			Sprite spt = ResourceMgr.Load<Sprite> (gi.Icon);
			if (icon != null)
			{
				icon.sprite = spt;
			}
			Text name = UnityEx.GetChild<Text>(root.transform, "Name");
			if (name != null)
				name.text = string.Format("{0} +{1}", gi.Name, ShowNumber.ToString(ritem.count,true));
			Text desc = UnityEx.GetChild<Text>(root.transform, "Desc");
			if (desc != null)
			{
				if (bgeted == true)
					desc.text = sys_act_holiday_err1;
				else
					desc.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Both timestamps are formatted as yyyy/MM/dd HH:mm:ss and given to the localized templates as
	/// {0}. Setting m_title passes the holiday name up to the hosting window's title.
	/// </summary>
	protected override void OnOpen ()
	{
		HolidayInfo info = ActShuangDan.Instance.CurHolidayInfo();
		string startTime = DateTimeManager.Ts2DateTime (info.StartTs).ToString("yyyy/MM/dd HH:mm:ss");
		string endTime = DateTimeManager.Ts2DateTime (info.EndTs).ToString("yyyy/MM/dd HH:mm:ss");
		if (m_sTime != null) {
			m_sTime.text = string.Format(sys_act_holiday_time, startTime);
		}
		if (m_eTime != null) {
			m_eTime.text =  string.Format(sys_act_holiday_left, endTime);
		}
		this.m_title = info.Name;
		// Each slot opens the info window for the reward at its own index. A slot with no reward
		// at that index gets a null action, so a handler set during an earlier open is dropped.
		if (m_goods1 != null) {
			if(info.Rewards != null && info.Rewards.Length > 0)
			{
				// The item is looked up once here and captured by the closure, so a click shows
				// the item found when the panel opened.
				GoodsItem gi = GoodsManager.Instance.Get( info.Rewards[0].id );
				m_goods1.ClickAction = (s)=>{
					WindowsRoot.Open<UIDefItemInfo>( gi );
				};
			}
			else
				m_goods1.ClickAction = null;
		}
		if (m_goods2 != null) {
			if(info.Rewards != null && info.Rewards.Length > 1)
			{
				GoodsItem gi = GoodsManager.Instance.Get( info.Rewards[1].id );
				m_goods2.ClickAction = (s)=>{
					WindowsRoot.Open<UIDefItemInfo>( gi );
				};
			}
			else
				m_goods2.ClickAction = null;
		}
		if (m_goods3 != null) {
			if(info.Rewards != null && info.Rewards.Length > 2)
			{
				GoodsItem gi = GoodsManager.Instance.Get( info.Rewards[2].id );
				m_goods3.ClickAction = (s)=>{
					WindowsRoot.Open<UIDefItemInfo>( gi );
				};
			}
			else
				m_goods3.ClickAction = null;
		}
		if (m_goods4 != null) {
			if(info.Rewards != null && info.Rewards.Length > 3)
			{
				GoodsItem gi = GoodsManager.Instance.Get( info.Rewards[3].id );
				m_goods4.ClickAction = (s)=>{
					WindowsRoot.Open<UIDefItemInfo>( gi );
				};
			}
			else
				m_goods4.ClickAction = null;
		}
	}
	protected override void OnRefresh ()
	{
		if (m_get != null)
		{
			// The claim button is visible only while CanGetReward reports the reward as claimable.
			m_get.gameObject.SetActive( ActShuangDan.Instance.CanGetReward() == (int)ActBase.GetRewardRet.padding_in_bag ? true : false );
		}
		HolidayInfo info = ActShuangDan.Instance.CurHolidayInfo();
		this.m_title = info.Name;
		// Every slot gets the same claimed flag, because one claim covers the whole reward set.
		bool geted = ActShuangDan.Instance.CanGetReward() == (int)ActBase.GetRewardRet.geted ? true : false;
		// Slots are drawn only when there are exactly four rewards. With any other count, the
		// slots keep what they showed before.
		if (info.Rewards != null && info.Rewards.Length == 4)
		{
			m_setIcon( this.m_goods1.transform as RectTransform, info.Rewards[0], geted );
			m_setIcon( this.m_goods2.transform as RectTransform, info.Rewards[1], geted );
			m_setIcon( this.m_goods3.transform as RectTransform, info.Rewards[2], geted );
			m_setIcon( this.m_goods4.transform as RectTransform, info.Rewards[3], geted );
		}
	}
}
