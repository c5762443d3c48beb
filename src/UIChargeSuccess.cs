/*
 * Shows the gold and immortal amounts of the ChargeItem passed as the first open parameter.
 * Without one, the window closes itself and OnOpen returns false.
 */
using UnityEngine;
using UnityEngine.UI;



public class UIChargeSuccess : Window
{
	protected override bool OnInit ()
	{
		var close = transform.GetChild<Button>("Frame/UIClose");
		if(close != null)
			close.onClick.AddListener(Close);
		m_gold = transform.GetChild<UIIcon>("Gold");
		if(m_gold != null)
			m_gold.Init();
		m_imm = transform.GetChild<UIIcon>("Immortal");
		if(m_imm != null)
			m_imm.Init();
		return true;
	}
	protected override void OnBack ()
	{
		Close();
	}
	protected override bool OnOpen (object[] param)
	{
		ChargeItem item = GetParamAt(param, 0) as ChargeItem;
        if (item == null)
		{
			Close();
			return false;
		}
		if(m_gold != null)
		{
			m_gold.Set(GoodsManager.Instance.Gold, item.Gold);
		}
		if(m_imm != null)
		{
			m_imm.Set(GoodsManager.Instance.Immortal, item.Immortal);
		}

		return true;
	}
	UIIcon m_gold;
	UIIcon m_imm;
}
