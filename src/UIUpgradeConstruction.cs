/*
 * Lists the materials needed to upgrade a construction and runs the upgrade. OnInit wires the
 * buttons and hides the window. OnOpen takes a ConstructionEntity, adds each required GoodsGroup
 * to the scroll view, sets the title and shows the window, or closes it when an input is missing
 * or the list is empty. The upgrade button calls LevelUp, then closes with a tip on success or
 * shows a message box on failure.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIUpgradeConstruction : Window
{
	XScrollView m_iconsGroup;
	Text m_title;
	public string Title
	{
		set
		{
			if (m_title != null)
			{
				m_title.text = value;
			}
		}
	}

	protected override bool OnInit()
	{
		base.OnInit();

		m_title = UnityEx.GetChild<Text>(transform, "Title");
		m_iconsGroup = UnityEx.GetChild<XScrollView>(transform, "Icons");
		if (m_iconsGroup != null)
		{
			m_iconsGroup.OnShow = showItem;
		}

		var prepareBtn = UnityEx.GetChild<Button>(transform, "UIButton");
		prepareBtn.onClick.AddListener(prepair);

		var closeBtn = UnityEx.GetChild<Button>(transform, "Close");
		closeBtn.onClick.AddListener(Close);

		// Stays hidden until OnOpen has filled the list.
		setActive(false);

		return true;
	}
	protected override void OnBack()
	{
		Close();
	}

	void showItem(XScrollItem item)
	{
		if (item == null)
		{
			return;
		}
		var data = item.Data as GoodsGroup;
		var trans = item.UI;

		var goods = GoodsManager.Instance.Get(data.id);
		if (goods == null)
		{
			return;
		}

		var havaCount = Player.Current.Warehouse.Count(data.id);

		var ico = trans.GetComponent<UIIcon>();
		if (ico == null)
		{
			return;
		}

        ico.Init();

		ico.Set(goods, havaCount, data.count);
		// The count turns green once the warehouse holds at least the required amount: needing 5
		// and having 3 shows red.
		ico.CountColor = havaCount >= data.count ? Color.green : Color.red;

		trans.gameObject.SetActive(true);
	}

	/// <summary>
	/// Always returns true, so goodsCount ends equal to goods.Length and only an empty array closes
	/// the window.
	/// </summary>
	protected bool AddIcon(GoodsGroup item)
	{
		if (m_iconsGroup != null)
		{
			m_iconsGroup.Add(item);
		}
		return true;
	}

	void prepair()
	{
		if (m_construction != null && m_construction.LevelUp())
		{
			Close();
			UIFlyTips.ShowTips("升级完成");
		}
		else
		{
			UIMessageBox.Message("所需材料不足，无法进行升级！");
		}
	}
	ConstructionEntity m_construction;
	protected override bool OnOpen(object[] param)
	{
		if (param == null)
		{
			Close();
			return false;
		}

		m_construction = GetParamAt(param, 0) as ConstructionEntity;
		if (m_construction == null)
		{
			Close();
			return false;
		}

		var goods = m_construction.GetUpdateItems();
		if (goods == null)
		{
			Close();
			return false;
		}

		if (m_iconsGroup != null)
		{
			m_iconsGroup.Clear();
		}
		int goodsCount = 0;
		for (int i = 0; i < goods.Length; ++i)
		{
			if (AddIcon(goods[i]))
			{
				goodsCount++;
			}
		}
		if (goodsCount == 0)
		{
			Close();
			return false;
		}

		Title = "升级" + m_construction.Name;

		setActive(true);

		return true;
	}
}
