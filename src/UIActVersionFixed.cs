/*
 * A version-update activity panel has two reward slots, a claim button and a text comparing the
 * player's version with the latest one, all driven by ActVersionFixed.Instance. It follows the
 * same order as the holiday panel. OnInit localizes the texts once and wires the button. OnOpen
 * sets the title, the slot click actions and the version text. OnRefresh toggles the button, draws
 * the slots and rewrites the version text. Items are looked up with the reward's param as well as
 * its id, and equipment opens a different info window from other goods.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIActVersionFixed : UIActivityPanelBase {

	/// <summary>
	/// The keys below are replaced in place with localized text on the first m_initWord call and
	/// are shared by all instances.
	/// </summary>
	private static bool s_initedWord = false;
	private static string sys_act_holiday_err1 = "sys_act_holiday_err1";
	private static string sys_act_holiday_err2 = "sys_tips_need_network";
	private static string sys_act_holiday_time = "sys_act_holiday_time";
	private static string sys_act_holiday_left = "sys_act_holiday_left";
	private static string UIActivity_Activity_VersionFixed_Version = "UIActivity_Activity_VersionFixed_Version";
	/// <summary>
	/// The static flag keeps the lookup to one run, so translated text is never looked up again as
	/// a key.
	/// </summary>
	private void m_initWord()
	{
		if (s_initedWord == true)
			return;
		s_initedWord = true;
		sys_act_holiday_err1 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (sys_act_holiday_err1);
		sys_act_holiday_err2 = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (sys_act_holiday_err2);
		sys_act_holiday_time = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (sys_act_holiday_time);
		sys_act_holiday_left = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (sys_act_holiday_left);
		UIActivity_Activity_VersionFixed_Version = Configs<LanguageConfigs, LanguageConfig>.Instance.Text (UIActivity_Activity_VersionFixed_Version);
	}

	private UIButton m_goods1 = null;
	private UIButton m_goods2 = null;
	private Button m_get = null;
	private Text m_version = null;
	protected override bool OnInit ()
	{
		m_initWord ();
		m_version = UnityEx.GetChild<Text> (this.transform, "Version");
		m_goods1 = UnityEx.GetChild<UIButton> (this.transform, "Goods1");
		m_goods2 = UnityEx.GetChild<UIButton> (this.transform, "Goods2");
		m_get = UnityEx.GetChild<Button>(this.transform, "Get");
		if (m_get != null) {
			// Only padding_in_bag, geted and not_in_bag are handled here. Any other result code
			// gives the click no feedback.
			m_get.onClick.AddListener(() => {
				int nRet = ActVersionFixed.Instance.CanGetReward();
				if(nRet == (int)ActBase.GetRewardRet.padding_in_bag)
				{
					// After the claim, the reward window shows the granted items, and Refresh
					// reads the claim state again.
					ActVersionFixed.Instance.GetReward((RewardItem[] ri)=>{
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
			});
		}
		return true;
	}

	/// <summary>
	/// If the lookup finds no item, the method returns before touching the slot, so the slot keeps
	/// its previous icon and text.
	/// </summary>
	private void m_setIcon(RectTransform root, RewardConfigItem ritem, bool bgeted)
	{
		if (root != null)
		{
			GoodsItem gi = GoodsManager.Instance.Get( ritem.id, ritem.param );
			if(gi == null)
				return;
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

	protected override void OnOpen ()
	{
		// The name and rewards come straight from the activity singleton, not from a per-holiday
		// record.
		ActVersionFixed info = ActVersionFixed.Instance;
		this.m_title = info.Name;
		if (m_goods1 != null) {
			if(info.Rewards != null && info.Rewards.Length > 0)
			{
				GoodsItem gi = GoodsManager.Instance.Get( info.Rewards[0].id, info.Rewards[0].param );
				// A null lookup result makes the click do nothing. A GoodsEquip item opens the
				// equipment window, and any other item opens the generic item window.
				m_goods1.ClickAction = (s)=>{
					if(gi == null)
						return;
					if(gi is GoodsEquip)
						WindowsRoot.Open<UIEquipInfo>( gi );
					else
						WindowsRoot.Open<UIDefItemInfo>( gi );
				};
			}
			else
				m_goods1.ClickAction = null;
		}
		if (m_goods2 != null) {
			if(info.Rewards != null && info.Rewards.Length > 1)
			{
				GoodsItem gi = GoodsManager.Instance.Get( info.Rewards[1].id, info.Rewards[1].param );
				m_goods2.ClickAction = (s)=>{
					if(gi == null)
						return;
					if(gi is GoodsEquip)
						WindowsRoot.Open<UIEquipInfo>( gi );
					else
						WindowsRoot.Open<UIDefItemInfo>( gi );
				};
			}
			else
				m_goods2.ClickAction = null;
		}
		if(m_version != null)
		{
			// The template receives MyVersion as {0} and LastVersion as {1}.
			m_version.text = string.Format( UIActivity_Activity_VersionFixed_Version, ActVersionFixed.Instance.MyVersion, ActVersionFixed.Instance.LastVersion );
		}
	}
	protected override void OnRefresh ()
	{
		if (m_get != null)
		{
			// The claim button is shown only while the reward is claimable.
			m_get.gameObject.SetActive( ActVersionFixed.Instance.CanGetReward() == (int)ActBase.GetRewardRet.padding_in_bag ? true : false );
		}
		ActVersionFixed info = ActVersionFixed.Instance;
		bool geted = ActVersionFixed.Instance.CanGetReward() == (int)ActBase.GetRewardRet.geted ? true : false;
		// Slots are drawn only for exactly two rewards. Any other count leaves the slots as they
		// were.
		if (info.Rewards != null && info.Rewards.Length == 2)
		{
			m_setIcon( this.m_goods1.transform as RectTransform, info.Rewards[0], geted );
			m_setIcon( this.m_goods2.transform as RectTransform, info.Rewards[1], geted );
		}
		// The version text is written here as well, so every refresh, including the one after a
		// claim, shows the current values.
		if(m_version != null)
		{
			m_version.text = string.Format( UIActivity_Activity_VersionFixed_Version, ActVersionFixed.Instance.MyVersion, ActVersionFixed.Instance.LastVersion );
		}
	}
}
