/*
 * Pick-one equipment list window. OnOpen reads up to four optional parameters: an EquipType, a
 * selection callback, a filter and a comparison. It takes every equip from EquipManager, keeps
 * those of the given type unless the type is EquipType.Max, applies the filter, sorts the result
 * and adds it to the scroll view. m_showItem fills each row as the view shows it, including a
 * nested list of base attributes drawn by m_showItemAttr, and a row's Select button passes its
 * EquipInfo to OnSelect and closes. OnClose clears the list, the delegates and
 * BShowWareLevelLimit, so callers must supply them again for each opening.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UISelectEquip : Window
{
    /// <summary>
    /// Shared by all instances; after m_initWord the static strings below hold localized text
    /// instead of their keys.
    /// </summary>
    static bool s_initedWord = false;

	static string com_power_name = "com_power_name";
	static string ui_eqp_info_make_rate = "ui_eqp_info_make_rate";
    static string sys_dzao_label_refine_equiped = "sys_dzao_label_refine_equiped";
    static string sys_dzao_label_ware_limit = "sys_dzao_label_ware_limit";

    /// <summary>
    /// Translates each key once; later calls return immediately.
    /// </summary>
    void m_initWord()
    {
        if (s_initedWord) { return; }
        s_initedWord = true;

        com_power_name = 
            Configs<LanguageConfigs, LanguageConfig>.Instance.Text(com_power_name);

		ui_eqp_info_make_rate =
			Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_eqp_info_make_rate);

        sys_dzao_label_refine_equiped =
            Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_label_refine_equiped);

        sys_dzao_label_ware_limit =
            Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_dzao_label_ware_limit);
    }

    XScrollView m_list;

    protected override bool OnInit()
    {
        m_initWord();

        // Rows are filled lazily through m_showItem whenever the view shows an item.
        m_list = base.transform.GetChild<XScrollView>("Root/List");
        if (m_list != null)
        {
            m_list.OnShow = m_showItem;
        }

        Button btn = base.transform.GetChild<Button>("Root/Close");
        if (btn != null)
        {
            btn.onClick.AddListener(Close);
        }

        return true;
    }

    protected override void OnBack()
    {
        Close();
    }

    /// <summary>
    /// The text comes from the attribute's description template when one exists. Otherwise it shows
    /// the raw attribute ID directly followed by the formatted value. Data is cast directly, so the
    /// nested list must hold EquipAttrInfo.
    /// </summary>
    void m_showItemAttr(XScrollItem item)
    {
        RectTransform ui = item.UI;
        if (ui == null) { return; }

        EquipAttrInfo info = (EquipAttrInfo)item.Data;

        Text text = ui.GetComponent<Text>();
        if (text != null)
        {
            BattleAttributeDesc desc = BattleAttributeDesc.GetEffectDesc(info.AttrID);
            if (desc != null)
            {
                text.text = desc.Desc(info.Value);
            }
            else
            {
                text.text = string.Format("{0}{1}", info.AttrID, ShowNumber.ToString(info.Value, true));
            }
        }
    }

    /// <summary>
    /// When set, unequipped items whose UseLevel is above PlayerBodyCore's level get a red
    /// requirement line. It is reset to false on close.
    /// </summary>
    public bool BShowWareLevelLimit;

    void m_showItem(XScrollItem item)
    {
        RectTransform ui = item.UI;
        if (ui == null) { return; }

        EquipInfo info = item.Data as EquipInfo;
        if (info == null)
        {
            return;
        }
        
        UIIcon icon = ui.GetChild<UIIcon>("Icon");
        if (icon != null)
        {
            icon.Init();
            icon.Set(info);
            // The empty handler makes icon clicks do nothing in this list.
            icon.OnClick = () =>
            {
            };

            // Strength 0 leaves the count text empty; otherwise it shows as, for example, +5 in
            // green.
            if (info.strength == 0)
            {
                icon.SetCountText(null);
            }
            else
            {
                icon.SetCountText(string.Format("+{0}", info.strength));
                icon.CountColor = Color.green;
            }
        }

        UIText power = ui.GetChild<UIText>("Power");
        if (power != null)
        {
            power.text = string.Format(com_power_name,
                ShowNumber.ToString(info.Power, true));
        }

		UIText makeRate = ui.GetChild<UIText>("MakeRate");
		if (makeRate != null)
		{
            makeRate.text = string.Format(ui_eqp_info_make_rate, info.MakeRate);
		}

        UIText desc = ui.GetChild<UIText>("Desc");
        if (desc != null)
        {
            // Equipped items always get the green label. The level limit is checked only for
            // unequipped ones, and the line is hidden in every other case.
            if (info.IsEquiped)
            {
                desc.gameObject.SetActive(true);
                desc.text = string.Format(sys_dzao_label_refine_equiped);
                desc.color = Color.green;
            }
            else
            {
                if (BShowWareLevelLimit)
                {
                    long lv = PlayerBodyCore.Instance.Level;

                    if (lv < info.UseLevel)
                    {
                        desc.gameObject.SetActive(true);
                        desc.text = string.Format(sys_dzao_label_ware_limit, info.UseLevel);
                        desc.color = Color.red;
                    }
                    else
                    {
                        desc.gameObject.SetActive(false);
                    }
                }
                else
                {
                    desc.gameObject.SetActive(false);
                }
            }
        }

        XScrollView attr = ui.GetChild<XScrollView>("Attr");
        if (attr != null)
        {
            // Cleared before refilling so attributes from an earlier fill of this row do not
            // remain.
            attr.OnShow = m_showItemAttr;
            attr.Clear();

            if (info.BaseAttr != null)
            {
                for (int i = 0; i < info.BaseAttr.Length; i++)
                {
                    attr.Add(info.BaseAttr[i]);
                }
            }
        }

        UIButton select = ui.GetChild<UIButton>("Select");
        if (select != null)
        {
            // The callback runs before Close, with the EquipInfo captured for this row.
            select.ClickAction = (s) =>
                {
                    if (OnSelect != null)
                    {
                        OnSelect(info);
                    }

                    Close();
                }; 
        }
    }

    public System.Action<EquipInfo> OnSelect;

    /// <summary>
    /// Returns true to keep an equip. When several filters are combined with +=, C# returns only
    /// the last one's result.
    /// </summary>
    public delegate bool FilteHandle(EquipInfo equip);
    public FilteHandle Filte;

    public System.Comparison<EquipInfo> SortHandle;

	/// <summary>
	/// Returns false only when the list node is missing. Extra delegates are added with +=, so
	/// handlers already set on the public fields are kept alongside them.
	/// </summary>
	protected override bool OnOpen(object[] param)
	{
        EquipType type = EquipType.Max;

        if (m_list == null)
        {
            return false;
        }

        if (param != null && param.Length > 0)
        {
            // A first parameter that is not an EquipType throws at the cast. The empty catch
            // swallows it, leaving the type as Max (no type filter) and skipping the later
            // parameters.
            try
            {
                type = (EquipType)param[0];

                if (param.Length > 1)
                {
                    System.Action<EquipInfo> action = param[1] as System.Action<EquipInfo>;
                    if (action != null)
                    {
                        OnSelect += action;
                    }
                }

                if (param.Length > 2)
                {
                    FilteHandle call = param[2] as FilteHandle;
                    if (call != null)
                    {
                        Filte += call;
                    }
                }

                if (param.Length > 3)
                {
                    System.Comparison<EquipInfo> call = param[3] as System.Comparison<EquipInfo>;
                    if (call != null)
                    {
                        SortHandle += call;
                    }
                }
            }
            catch
            {

            }
        }

        m_list.Clear();

        EquipInfo[] eqs = EquipManager.Instance.GetAll();
        // A null set from the manager still opens the window with an empty list.
        if (eqs == null)
        {
            return true;
        }

        List<EquipInfo> list = new List<EquipInfo>();
        if(type != EquipType.Max)
        {
            for(int i = 0; i < eqs.Length; i++)
            {
                EquipInfo e = eqs[i];
                if(e.Type == type)
                {
                    list.Add(e);
                }
            }
        }
        else
        {
            list.AddRange(eqs);
        }

        List<EquipInfo> equips = new List<EquipInfo>();
        if (Filte != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                EquipInfo equip = list[i];
                if (Filte(equip))
                {
                    equips.Add(equip);
                }
            }
        }
        else
        {
            equips = list;
        }

        if (SortHandle != null)
        {
            equips.Sort(SortHandle);
        }
        else
        {
            // Default order puts higher Quality first (q2 - q1, so 5 sorts before 3), then higher
            // Power first within a quality.
            equips.Sort((e1, e2) =>
                {
                    int q1 = e1.Quality;
                    int q2 = e2.Quality;

                    if (q1 == q2)
                    {
                        if (e1.Power > e2.Power)
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        return q2 - q1;
                    }
                });
        }

        for (int i = 0; i < equips.Count; i++)
        {
            m_list.Add(equips[i]);
        }

		return true;
	}


	/// <summary>
	/// Resets everything a caller can set, so the next open starts with no callback, filter, sort
	/// or level-limit display.
	/// </summary>
	protected override void OnClose()
	{
        if (m_list != null)
        {
            m_list.Clear();
        }

		base.OnClose();

        OnSelect = null;
        Filte = null;
        SortHandle = null;

        BShowWareLevelLimit = false;
	}
}
