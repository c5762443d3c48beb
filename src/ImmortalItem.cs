/*
 * A card cell for one ImmortalInfo. SetInfo stores the info and Refresh redraws the name, type,
 * level, compose progress, model, stars, power, tiger count, level-up tip and effect text. Each
 * setter finds its child by path and skips it when missing. Clicking a locked card first tries
 * Compose. When that returns 0, the get window opens and the info window waits until it closes.
 * Otherwise the info window opens directly. The static label keys are translated once for all
 * instances, as in the shop cell.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ImmortalItem : ToBehaviour
{
	public Action<ImmortalItem> UpgradeAction;
	public Action<ImmortalItem> ResetAction;
	public ImmortalInfo Info
	{
		get{return m_info;}
	}
	ImmortalInfo m_info;
	Color m_maxLvColor;

	/// <summary>
	/// The guard is shared, so after the first OnInit the static labels hold translated text.
	/// </summary>
	static bool s_initedWord;
	static string btn_levelup = "sys_imm_btn_levelup";
	static string lebel_max_level = "sys_imm_lebel_max_level";
	static string lebel_no_max_level = "sys_imm_lebel_no_max_level";
	static string com_label_imm_tiger_name = "com_label_imm_tiger_name";
	static string com_label_imm_compose_goods_name = "com_label_imm_compose_goods_name";
	static string com_label_imm_compose = "com_label_imm_compose";
	
	void m_initWord()
	{
		if (s_initedWord)
			return;
		s_initedWord = true;
		btn_levelup = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(btn_levelup);
		lebel_max_level = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(lebel_max_level);
		lebel_no_max_level = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(lebel_no_max_level);
		com_label_imm_tiger_name = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(com_label_imm_tiger_name);
		com_label_imm_compose_goods_name= Configs<LanguageConfigs,LanguageConfig>.Instance.Text(com_label_imm_compose_goods_name);
		com_label_imm_compose = Configs<LanguageConfigs,LanguageConfig>.Instance.Text(com_label_imm_compose);

	}

	protected override bool OnInit ()
	{
		m_initWord();
		Button btn = transform.GetComponent<Button>();
		if (btn != null)
		{
			btn.onClick.AddListener(()=>{
				if (m_info.IsLock)
				{
					// Any result other than 0, or an unlocked card, falls through to open the info
					// window at once.
					if(ImmortalCore.Instance.Compose(m_info.ID, null) ==0)
					{
						Window win = WindowsRoot.Open<UIGetImmortal>(m_info);
						win.OnCloseAction = new Action(m_showInfoUI);
						return;
					}
				}
				m_showInfoUI();
			});
		}
		return true;
	}

	void m_showInfoUI()
	{
		WindowsRoot.Open<UIImmortalInfomation>(m_info);
	}

	public void Refresh()
	{
		if (m_info == null)
			return;
		SetName(m_info.Name, m_info.Color);	
		SetTypeIcon(m_info.Type);
		SetLevel(m_info.Level);
		SetCompose();
		SetMode();
		SetStar(m_info.Star);
		ShowTips(false);
		SetPower(m_info.Power);
		SetTiger(m_info.Tiger, m_info.MaxTiger);
		// The tip shows only for an unlocked card below its level cap (MaxLevel 0 means no cap)
		// whose cost is within the player's points. Example: level 5 of 10, cost 100, with 150
		// points shows it.
		if(!m_info.IsLock)
		{
			if (m_info.MaxLevel == 0 || m_info.Level < m_info.MaxLevel)
			{
				if (m_info.LevelUpCost <= Player.Current.ImmortalPoint)
				{
					ShowTips(true);
				}
			}
		}
		EffectDesc desc = EffectDesc.GetEffectDesc(m_info.EffectID);
		// A locked card describes its next effect value, an unlocked one its current value.
		if (m_info.IsLock)
		{
			SetEffDesc(desc.ValueDesc(m_info.NextEffValue));
		}else
		{
			SetEffDesc(desc.ValueDesc(m_info.NowEffValue));
		}
	}

	public void SetInfo(ImmortalInfo info)
	{
		m_info = info;
		Refresh();

	}
	public void SetCompose()
	{
		RectTransform rectComp = transform.GetChild<RectTransform>("Card/Compose");
		if (rectComp == null)
			return;
		rectComp.gameObject.SetActive(m_info.IsLock);
		Image comImg = rectComp.GetChild<Image>("Image");
		Text comTxt = rectComp.GetChild<Text>("Num");
		long hasCount = (long)Player.Current.Warehouse.Count(m_info.ComposeGoodsID);
		long needCount = m_info.ComposeGoodsCount;
		// Example: with 3 owned of 10 needed, the fill is 0.3 and the text reads the goods label
		// with "3/10" in white. With 10 or more, the compose label shows in red.
		float com = hasCount * 1.0f/ needCount;
		if (comImg != null)
		{
			comImg.fillAmount = com;
		}
		if (comTxt != null)
		{
			if (hasCount < needCount)
			{
				comTxt.text = string.Format("{0} {1}/{2}", com_label_imm_compose_goods_name, hasCount, needCount);
				comTxt.color = Color.white;
			}else
			{
				comTxt.text = com_label_imm_compose;
				comTxt.color = Color.red;
			}
		}
	}

	public void SetMode()
	{
		RectTransform rect = transform.GetChild<RectTransform>("Card/Image");
		if (rect == null)
			return;
		RoleModeView mode = m_info.Mode;
		if (mode != null)
		{
			Image img = mode.AddToUI(rect);
			if (m_info.IsLock)
			{
				// A locked card's model is tinted black.
				img.color = Color.black;
			}else
			{
				img.color = Color.white;
			}
		}	
	}

	public void SetTypeIcon(int type)
	{
		UIButton btn = transform.GetChild<UIButton>("Card/Icon");
		if (btn == null)
			return;
		// The type number picks the icon through a button state of the same name.
		btn.CurState = type.ToString();
	}

	public void SetName(string name, int q)
	{
		Text txt = transform.GetChild<Text>("Card/Name");
		// The quality value sets the name color, the FG button state and the WenLi tint together.
		Color c = GoodsQualityColor.ToColor(q);
		if (txt != null)
		{
			txt.text = name;
			txt.color = c;
		}
		UIButton btn = transform.GetChild<UIButton>("Card/FG");
		if (btn != null)
		{
			btn.CurState = q.ToString();
		}
		Image img = transform.GetChild<Image>("Card/WenLi");
		if (img != null)
		{
			img.color = c;
		}
		
	}

	public void SetLevel(long lv)
	{
		Text txt = transform.GetChild<Text>("Card/Level/Num");
		if (txt == null)
			return;
		// When a level cap exists and has been reached, the level shows as "LV.max" in red.
		// Otherwise it shows "LV" and the number in white.
		if (m_info.MaxLevel > 0 && lv >= m_info.MaxLevel)
		{
			txt.color = Color.red;
			txt.text = "LV.max";
		}else
		{
			txt.color = Color.white;
			txt.text = string.Format("LV{0}", lv);
		}
	}

	public void SetPower(XNumber p)
	{
		Text txt = transform.GetChild<Text>("Card/Power");
		if (txt == null)
			return;
		txt.text = string.Format("战力{0}",ShowNumber.ToString(p, true));
	}

	public void SetTiger(int tg,int max)
	{
		Text txt = transform.GetChild<Text>("Card/Tiger/Num");
		if (txt == null)
			return;
		txt.text = string.Format("{0} {1}/{2}",com_label_imm_tiger_name, tg, max);
		// The count turns red while it is below the cost of calling, and green once it reaches it.
		if (tg < BattleActionCallImmortal.GetCallTigerCost())
		{
			txt.color = Color.red;
		}else
		{
			txt.color = Color.green;
		}
	}

	public void SetEffDesc(string desc)
	{
		Text txt = transform.GetChild<Text>("Card/EffDesc");
		if (txt == null)
			return;
		txt.text = desc;
	}

	void SetStar(int c)
	{
		RectTransform rStars = transform.GetChild<RectTransform>("Card/Stars");
		if (rStars == null)
			return;
		rStars.gameObject.SetActive(c > 0);

		// Without star children there is nothing to show or color.
		if (rStars.childCount <= 0)
			return;

		Color[] clrs = new Color[]{Color.white, new Color(1,0.4f,0.4f)};
		for (int i = 0; i < rStars.childCount; i++)
		{
			Transform star = rStars.GetChild(i);
			star.gameObject.SetActive(i < c);
		}
		// Stars beyond the number of children wrap around and recolor earlier ones. Example: with
		// 5 children and c = 7, all 5 show, stars 0–1 take the second color and 2–4 stay white.
		// Further rounds keep the last color.
		for (int i = 0; i < c; i++)
		{
			int x = i % rStars.childCount;
			Transform star = rStars.GetChild(x);
			if (star == null)
				continue;
			int idx = i / rStars.childCount;
			if (idx >= clrs.Length)
				idx = clrs.Length -1;

			Image img = star.GetComponent<Image>();
			if (img != null)
			{
				img.color = clrs[idx];
			}
		}
	}

	void ShowTips(bool bshow)
	{
		Transform tf = transform.GetChild<Transform>("Card/LvUpTips");
		if (tf != null)
		{
			tf.gameObject.SetActive(bshow);
		}
	}
}
