/*
 * Lists the saved charge records from the archive, sorted by descending "index", with a computed
 * total row placed in front. A text field lets the player check a single receipt through
 * ChargeCore, which opens UIChargeSuccess when it succeeds.
 */
using UnityEngine;
using UnityEngine.UI;


using System.Collections.Generic;
using System;

public class UIChargeRecode : Window
{
	static bool s_initedWord = false;
	static string sys_chargerecode_txt_total = "sys_chargerecode_txt_total";
	static string sys_chargerecode_tips_no_recode = "sys_chargerecode_tips_no_recode";

	XScrollView m_List;

	void m_initWord()
	{
		if(s_initedWord == true)
			return;
		s_initedWord = true;
		sys_chargerecode_txt_total = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_chargerecode_txt_total);
		sys_chargerecode_tips_no_recode = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_chargerecode_tips_no_recode);
	}
	protected override bool OnInit ()
	{
		m_initWord();
		var close = transform.GetChild<Button>("Frame/UIClose");
		if(close != null)
			close.onClick.AddListener(Close);
		m_List = transform.GetChild<XScrollView>("Items");
		if(m_List != null)
		{
			m_List.Init();
			m_List.OnShow = m_showItem;
		}
		var ok = transform.GetChild<Button>("Check/OK");
		if(ok != null)
			ok.onClick.AddListener(m_check);
		return true;
	}
	protected override void OnBack ()
	{
		Close();
	}
	/// <summary>
	/// Fills one record row. The "ts" value is converted through DateTimeManager and shown as
	/// yyyy/MM/dd HH:mm:ss.
	/// </summary>
	void m_showItem(XScrollItem item)
	{
		RectTransform root = item.UI;
		ChargeRecodeConfig info = item.Data as ChargeRecodeConfig;
		if(root == null || info == null)
			return;
		Text gold = root.GetChild<Text>("Gold/Num");
		Text immortal = root.GetChild<Text>("Immortal/Num");
		Text date = root.GetChild<Text>("Date");
		Text id = root.GetChild<Text>("ID");
		Text by = root.GetChild<Text>("By");
		int index = info.Get<int>("index");
		if(gold != null)
			gold.text = info.Get<string>("gold");
		if(immortal != null)
			immortal.text = info.Get<string>("immortal");
		if(date != null)
		{
			long ts = info.Get<long>("ts");
			DateTime d = DateTimeManager.Ts2DateTime(ts);
			date.text = d.ToString("yyyy/MM/dd HH:mm:ss");
		}
		if(id != null)
		{
			id.text = info.SID;
			// A negative index marks the total row built in OnOpen, which has index -1 and is
			// shown in green.
			if(index < 0)
				id.color = Color.green;
			else
				id.color = Color.white;
		}
		if(by != null)
			by.text = info.Get<string>("recoding_by");
	}
	protected override bool OnOpen (object[] param)
	{
		// Receipts are checked before the archive is read. Opening fails only when the list view
		// was not found.
		ChargeCore.Instance.CheckReceipts();
		if(m_List == null)
			return false;
		List<ChargeRecodeConfig> ll = new List<ChargeRecodeConfig>();
		var recode = Archive.ArchiveSingleton.GetChargeRecode();
		if(recode != null)
		{
			ll.AddRange(recode);
		}
		if(ll.Count > 0)
		{
			ll.Sort((ChargeRecodeConfig r1, ChargeRecodeConfig r2)=>{
				int index1 = r1.Get<int>("index");
				int index2 = r2.Get<int>("index");
				// Sorts in descending order of index, so records with indices 3, 7 and 5 appear as
				// 7, 5, 3.
				return index2 - index1;
			});

			m_List.Clear();
			// The total row is built only when at least one record exists. It takes the archive's
			// summed gold and immortal values and the current time.
			var config = new ChargeRecodeConfig();
			config.SID = sys_chargerecode_txt_total;
			config.Set<long>("gold", Archive.ArchiveSingleton.ChargeGold);
			config.Set<long>("immortal", Archive.ArchiveSingleton.ChargeImmortal);
			config.Set<long>("ts", DateTimeManager.Now);
			config.Set<string>("recoding_by", "统计");
			config.Set<int>("index", -1);
			m_List.Add(config);
			for(int i = 0; i < ll.Count; i++)
			{
				m_List.Add(ll[i]);
			}
		}
		return true;
	}
	void m_check()
	{
		var input = transform.GetChild<InputField>("Check/InputField");
		if(input == null)
			return;
		string str = input.text;
		// The field is cleared before the check, so the entered text is gone whether the check
		// succeeds or not.
		input.text = string.Empty;
		if(string.IsNullOrEmpty(str))
			return;
		if(ChargeCore.Instance.CheckReceipt(str, (s, item) => {
			if(s)
			{
				WindowsRoot.Open<UIChargeSuccess>(item);
			}else
			{
				UIMessageBox.Message(sys_chargerecode_tips_no_recode);
			}
		}))
		{
			UIMessageBox.Message(sys_chargerecode_tips_no_recode);
		}
	}
}
