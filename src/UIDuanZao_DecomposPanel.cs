/*
 * Lets the player pick up to 16 unequipped, unstrengthened equipment items by a quality ceiling
 * and a level ceiling. The items are shown in icon slots with their summed decomposition yield and
 * sent to EquipManager for decomposition. A popup TypePanel offers the choices; picking one hides
 * it and calls m_selectColor or m_selectLevel, which copy the option's label to the selector
 * button and rerun m_selectEquips. m_equipList, m_selectCount and m_totalItemCount are kept in
 * step by selection, per-slot removal, m_clear and the decomposition callback. The filter indexes
 * survive OnClose, so the next OnShow reuses them.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDuanZao_DecomposPanel : UIDuanZao_PanelBase
{
	static string sys_dzao_btn_color_t = "sys_dzao_btn_color_t";
	static string sys_dzao_btn_level_t = "sys_dzao_btn_level_t";
	static string sys_dzao_btn_remove_equip = "sys_dzao_btn_remove_equip";
	static string sys_dzao_lb_decompos_item_count = "sys_dzao_lb_decompos_item_count";

	UIIcon[] m_equipIconList;
	Button[] m_colorTypes;
	Button[] m_levelTypes;

	Button m_btnSelectColor;
	Button m_btnSelectLevel;
	Button m_btnDecompos;

	Transform m_typePanel;
	Transform m_colorPanel;
	Transform m_levelPanel;

	/// <summary>
	/// Level ceilings for the five level options, highest first, filled by m_initLevel.
	/// </summary>
	long[] m_levelCount = new long[5];

	/// <summary>
	/// Fixed 16 slots; null entries are empty slots and are still passed to DecomposEquips as part
	/// of the array.
	/// </summary>
	EquipInfo[] m_equipList = new EquipInfo[16];
	/// <summary>
	/// Quality ceiling and index into m_levelCount; both stay -1 until the first OnShow picks
	/// defaults.
	/// </summary>
	int m_colorIndex = -1;
	int m_levelIndex = -1;
	int m_selectCount = 0;

	XNumber m_totalItemCount = 0;
	UIIcon n_rewardIcon;

	private static bool s_initedWord = false;

	private void m_initWord()
	{
		if (s_initedWord) return;
		s_initedWord = true;

		sys_dzao_btn_color_t = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_btn_color_t);
		sys_dzao_btn_level_t = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_btn_level_t);
		sys_dzao_btn_remove_equip = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_btn_remove_equip);
		sys_dzao_lb_decompos_item_count = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_lb_decompos_item_count);
	}

	protected override bool OnInit ()
	{
		m_initWord();
		m_initLevel();

		var equipList = UnityEx.GetChild<Transform>(transform, "EquipList");
		if (equipList != null)
		{
			m_equipIconList = equipList.GetComponentsInChildren<UIIcon>();
		}
		if(m_equipIconList != null)
		{
			for(int i = 0; i < m_equipIconList.Length; i ++)
			{
				var slot = m_equipIconList[i];
				int index = i;
				slot.Init();
				slot.Set(null);
				slot.OnClick = delegate {
					m_onIconClick(index);
				};
			}
		}

		m_typePanel = UnityEx.GetChild<Transform>(transform, "TypePanel");
		if (m_typePanel != null)
		{
			m_colorPanel = UnityEx.GetChild<Transform>(m_typePanel, "Color");
			if (m_colorPanel != null)
			{
				m_colorTypes = m_colorPanel.GetComponentsInChildren<Button>();

				// Button i stands for quality 4 - i, so the first button is the highest quality,
				// and buttons past index 4 are hidden. m_selectColor uses the same 4 - cl mapping
				// to find the button again.
				int maxColorIndex = 4;
				for(int i = 0; i < m_colorTypes.Length; i ++)
				{
					Button btn = m_colorTypes[i];
					if(i > maxColorIndex)
					{
						btn.gameObject.SetActive(false);
					}else
					{
						int cl = maxColorIndex - i;
						var btnText = btn.GetComponentInChildren<Text>();
						if(btnText != null)
						{
							var ctype = (GoodsQuality)cl;
							string qualityName = GoodsQualityColor.ColorName(ctype, true);
							qualityName = string.Format(sys_dzao_btn_color_t, qualityName);
							btnText.text = qualityName;
							var textColor = GoodsQualityColor.ToColor(ctype);
							btnText.color = textColor;
						}

						btn.onClick.AddListener( delegate {
							m_typePanel.gameObject.SetActive(false);
							m_selectColor(cl);
						});
					}
				}
			}

			m_levelPanel = UnityEx.GetChild<Transform>(m_typePanel, "Level");
			if (m_levelPanel != null)
			{
				m_levelTypes = m_levelPanel.GetComponentsInChildren<Button>();

				// Option labels show the ceilings computed by m_initLevel during OnInit; they are
				// not recomputed later if the player level changes.
				int maxLevelIndex = m_levelCount.Length;
				for(int i = 0; i < m_levelTypes.Length; i ++)
				{
					Button btn = m_levelTypes[i];
					if(i >= maxLevelIndex)
					{
						btn.gameObject.SetActive(false);
					}else
					{
						int lv = i;
						var btnText = btn.GetComponentInChildren<Text>();
						if(btnText != null)
						{
							string levelName = string.Format(sys_dzao_btn_level_t, m_levelCount[lv]);
							btnText.text = levelName;
						}
						
						btn.onClick.AddListener( delegate {
							m_typePanel.gameObject.SetActive(false);
							m_selectLevel(lv);
						});
					}
				}
			}

			m_typePanel.gameObject.SetActive(false);

			// The popup's own Button acts as a backdrop that closes it without changing the
			// selection.
			Button maskButton = m_typePanel.GetComponent<Button>();
			if(maskButton != null)
			{
				maskButton.onClick.AddListener( delegate {
					m_typePanel.gameObject.SetActive(false);
				});
			}
		}

		m_btnSelectColor = UnityEx.GetChild<Button>(transform, "Color");
		if (m_btnSelectColor != null)
		{
			m_btnSelectColor.onClick.AddListener(delegate{
				if (m_typePanel == null) return;

				m_typePanel.gameObject.SetActive(true);
				if (m_colorPanel != null)
				{
					m_colorPanel.gameObject.SetActive(true);
				}
				if (m_levelPanel != null)
				{
					m_levelPanel.gameObject.SetActive(false);
				}
			});
		}

		m_btnSelectLevel = UnityEx.GetChild<Button>(transform, "Level");
		if (m_btnSelectLevel != null)
		{
			m_btnSelectLevel.onClick.AddListener(delegate{
				if (m_typePanel == null) return;

				m_typePanel.gameObject.SetActive(true);
				if (m_colorPanel != null)
				{
					m_colorPanel.gameObject.SetActive(false);
				}
				if (m_levelPanel != null)
				{
					m_levelPanel.gameObject.SetActive(true);
				}
			});
		}

		n_rewardIcon = UnityEx.GetChild<UIIcon>(transform, "Reward");
		if (n_rewardIcon != null)
		{
			n_rewardIcon.Init();
			GoodsItem goodsItem = GoodsManager.Instance.Get(DuanZaoCore.Instance.RefineItemID);
			n_rewardIcon.Set(goodsItem);
		}

		m_btnDecompos = UnityEx.GetChild<Button>(transform, "BtnDecompos");
		if (m_btnDecompos != null)
		{
			m_btnDecompos.onClick.AddListener(delegate{
				// The whole array, nulls included, goes to DecomposEquips; the list is only
				// rebuilt once the callback reports the rewards.
				int ret = EquipManager.Instance.DecomposEquips(m_equipList, delegate(RewardConfigItem[] items) {
					m_decomposCallback(items);
				});
			});
		}
		
		return true;
	}

	/// <summary>
	/// Below player level 600 the ceilings are 500, 400, 300, 200 and 100. From 600 up, the top
	/// ceiling is the level rounded down to a hundred, so level 750 gives 700, 600, 500, 400 and
	/// 300.
	/// </summary>
	private void m_initLevel()
	{
		long pLevel = PlayerBodyCore.Instance.Level;

		long maxLvCount = 500;
		if (pLevel >= 600)
		{
			maxLvCount = (pLevel / 100) * 100;
		}

		for(int i = 0; i < 5; i ++)
		{		
			m_levelCount[i] = maxLvCount - i * 100;
		}
	}

	private void m_onIconClick(int index)
	{
		if (index < 0 || index >= m_equipList.Length) return;

		var equip = m_equipList[index];
		if (equip != null)
		{
			UIEquipInfo uiEInfo = WindowsRoot.Open<UIEquipInfo>(new object[] { equip });
			if(uiEInfo != null)
			{
				string descStr = string.Format(sys_dzao_lb_decompos_item_count, equip.DecomposItemCount);
				uiEInfo.ShowCustomDesc(descStr);
				// Reads the slot again when clicked, subtracts its yield and one from the count,
				// then empties the slot and closes the info window.
				uiEInfo.ShowCustomButton(sys_dzao_btn_remove_equip, delegate{
					
					var eis = m_equipList[index];
					
					m_totalItemCount -= eis.DecomposItemCount;
					m_selectCount --;

					m_updateRewardCount();

					m_equipList[index] = null;

					var slot = m_equipIconList[index];
					if(slot != null)
					{
						slot.Set(null);
					}				

					uiEInfo.Close();
				});
			}
		}
	}

	private void m_selectColor(int cl)
	{
		if (m_btnSelectColor != null)
		{
			var btn = m_colorTypes[4 - cl];
			var text = btn.GetComponentInChildren<Text>();

			var btnText = m_btnSelectColor.GetComponentInChildren<Text>();
			if(btnText != null && text != null)
			{
				btnText.text = text.text;
				btnText.color = text.color;
			}
		}

		m_selectEquips(cl, m_levelIndex);
	}

	private void m_selectLevel(int c)
	{
		if (m_btnSelectLevel != null)
		{
			var btn = m_levelTypes[c];
			var text = btn.GetComponentInChildren<Text>();
			
			var btnText = m_btnSelectLevel.GetComponentInChildren<Text>();
			if(btnText != null && text != null)
			{
				btnText.text = text.text;
			}
		}

		m_selectEquips(m_colorIndex, c);
	}

	/// <summary>
	/// When all 16 slots are full and either the new quality ceiling is higher or the new level
	/// index is lower (a higher level ceiling), only the indexes are stored and the existing list
	/// is kept without a scan.
	/// </summary>
	private void m_selectEquips(int color, int level)
	{
		if (m_selectCount == m_equipList.Length)
		{
			if (m_colorIndex < color || m_levelIndex > level)
			{
				m_colorIndex = color;
				m_levelIndex = level;
				return;
			}
		}

		m_colorIndex = color;
		m_levelIndex = level;
		m_selectCount = 0;

		// Index 0 is the highest ceiling; for example, with the default ceilings, index 2 allows
		// items up to level 300.
		long maxLevel = m_levelCount[m_levelIndex];
	
		var eqs = EquipManager.Instance.GetAll();
		foreach(var itemData in eqs)
		{
			// Equipped items and items with any strength are never offered, and the scan stops
			// once 16 items are taken.
			if (itemData.IsEquiped) continue;
			if (itemData.strength > 0) continue;

			if (itemData.Quality <= m_colorIndex && itemData.Level <= maxLevel)
			{
				m_equipList[m_selectCount] = itemData;
				m_selectCount ++;
			}

			if (m_selectCount >= m_equipList.Length) break;
		}

		// Clears slots left over from an earlier, larger selection.
		if (m_selectCount < m_equipList.Length)
		{
			for(int i = m_selectCount; i < m_equipList.Length; i ++)
			{
				m_equipList[i] = null;
			}
		}

		// 更新显示
		m_totalItemCount = 0;

		for(int i = 0; i < m_equipList.Length; i ++)
		{
			var equip = m_equipList[i];
			var slot = m_equipIconList[i];
			if (slot == null) continue;

			if (equip == null)
			{
				slot.Set(null);
			}
			else
			{
				slot.Set(equip);
				m_totalItemCount += equip.DecomposItemCount;
			}
		}

		m_updateRewardCount();
	}

	private void m_updateRewardCount()
	{
		if (n_rewardIcon != null)
		{
			// A positive total shows as a green "+N"; zero or less shows a white "0".
			if (m_totalItemCount > 0)
			{
				n_rewardIcon.SetCountText(string.Format("+{0}", ShowNumber.ToString(m_totalItemCount, true)));
				n_rewardIcon.CountColor = Color.green;
			}
			else
			{
				n_rewardIcon.SetCountText("0");
				n_rewardIcon.CountColor = Color.white;
			}
		}
	}

	private void m_decomposCallback(RewardConfigItem[] items)
	{
		// Clears first, so the rescan with the same filter starts from an empty list and a zero
		// total.
		m_clear();

		m_selectEquips(m_colorIndex, m_levelIndex);

		// show items
		if (items != null)
		{
			for(int i = 0; i < items.Length; i ++)
			{
				RewardConfigItem item = items[i];
				GoodsItem gitem = GoodsManager.Instance.Get(item.id);
				// Rewards whose id has no goods entry produce no tip.
				if (gitem != null)
				{
					string s = string.Format("{0} +{1}", gitem.Name, ShowNumber.ToString(item.count, true));
					UIFlyTips.ShowTips(s, Color.green);
				}
			}
		}
	}

	private void m_clear()
	{
		for(int i = 0; i < m_equipList.Length; i ++)
		{
			m_equipList[i] = null;

			var slot = m_equipIconList[i];
			if (slot == null) continue;
			slot.Set(null);
		}

		m_selectCount = 0;
		m_totalItemCount = 0;
		m_updateRewardCount();
	}

	protected override void OnShow ()
	{
		if (m_typePanel != null)
		{
			m_typePanel.gameObject.SetActive(false);
		}

		// The first show defaults to quality ceiling 1 and the highest level ceiling. The
		// m_selectColor and m_selectLevel calls copy those option labels onto the selector buttons
		// and run the same scan again.
		if (m_colorIndex < 0 || m_levelIndex < 0)
		{
			m_selectEquips(1, 0);
			m_selectColor(1);
			m_selectLevel(0);
		}
		else
		{
			m_selectEquips(m_colorIndex, m_levelIndex);
		}
	}

	/// <summary>
	/// Empties the slots but keeps the filter indexes for the next OnShow.
	/// </summary>
	protected override void OnClose ()
	{
		m_clear();
	}
}
