/*
 * Fills a detail window from an EquipInfo and decides which action buttons it shows. OnOpen takes
 * the piece and slot and drops any custom action. OnRefresh redraws the texts and sets the buttons
 * from whether the piece is owned, worn or replaced by a caller's custom button. Each action then
 * either refreshes or closes the window. Callers add their own text or button through
 * ShowCustomDesc and ShowCustomButton after opening it.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Equipment detail window. Parameter 0 is an EquipInfo or a GoodsEquip, parameter 1 the body slot
/// it is worn in. For an owned piece it offers strengthen (one level, or all worn pieces), sell
/// (not when worn) and put off (when worn); a caller may instead show its own text and button.
/// </summary>
public class UIEquipInfo : Window
{
    /// <summary>
    /// Set once m_initWord has replaced the keys below with translated formats; static, so later
    /// windows skip the lookup.
    /// </summary>
    static bool s_initedWord = false;
    static string ui_eqp_info_level = "ui_eqp_info_level";
    static string ui_eqp_info_power = "ui_eqp_info_power";
    static string ui_eqp_info_price = "ui_eqp_info_price";
    static string ui_eqp_info_strength_cost = "ui_eqp_info_strength_cost";
    static string ui_eqp_info_strength_ok = "ui_eqp_info_strength_ok";
    static string ui_eqp_info_strength_full = "ui_eqp_info_strength_full";
    static string ui_eqp_info_no_silver = "ui_eqp_info_no_silver";
    static string ui_eqp_info_sold = "ui_eqp_info_sold";
    static string ui_eqp_info_make_rate = "ui_eqp_info_make_rate";

    EquipInfo m_info;
    int m_slot;
    UIIcon m_icon;
    Button m_btnStrength, m_btnStrengthAll, m_btnSell, m_btnPutOff, m_btnCustom;
    /// <summary>
    /// Non-null only while a caller's custom button is shown; it hides every built-in action
    /// button.
    /// </summary>
    Action m_customAction;

    void m_initWord()
    {
        if (s_initedWord)
            return;
        s_initedWord = true;
        var lang = Configs<LanguageConfigs, LanguageConfig>.Instance;
        ui_eqp_info_level = lang.Text(ui_eqp_info_level);
        ui_eqp_info_power = lang.Text(ui_eqp_info_power);
        ui_eqp_info_price = lang.Text(ui_eqp_info_price);
        ui_eqp_info_strength_cost = lang.Text(ui_eqp_info_strength_cost);
        ui_eqp_info_strength_ok = lang.Text(ui_eqp_info_strength_ok);
        ui_eqp_info_strength_full = lang.Text(ui_eqp_info_strength_full);
        ui_eqp_info_no_silver = lang.Text(ui_eqp_info_no_silver);
        ui_eqp_info_sold = lang.Text(ui_eqp_info_sold);
        ui_eqp_info_make_rate = lang.Text(ui_eqp_info_make_rate);
    }

    protected override bool OnInit()
    {
        m_initWord();
        base.OnInit();
        var close = transform.GetChild<Button>("Close");
        if (close != null)
            close.onClick.AddListener(Close);
        m_icon = transform.GetChild<UIIcon>("Root/Icon");
        if (m_icon != null)
        {
            m_icon.Init();
            m_icon.ShowItemInfo = false;
        }
        m_btnStrength = m_button("Root/Buttons/Strength", () => m_strength(false));
        m_btnStrengthAll = m_button("Root/Buttons/StrengthAll", () => m_strength(true));
        m_btnSell = m_button("Root/Buttons/Sell", m_sell);
        m_btnPutOff = m_button("Root/Buttons/PutOff", m_putOff);
        // The lambda reads m_customAction at click time, so a button wired once at init runs
        // whatever action the current caller set.
        m_btnCustom = m_button("Root/Buttons/Custom", () => { if (m_customAction != null) m_customAction(); });
        return true;
    }

    Button m_button(string path, UnityEngine.Events.UnityAction a)
    {
        var b = transform.GetChild<Button>(path);
        if (b != null)
            b.onClick.AddListener(a);
        return b;
    }

    protected override bool OnOpen(object[] param)
    {
        object p = GetParamAt(param, 0);
        // A GoodsEquip is unwrapped to its Info; anything that isn't an EquipInfo either makes the
        // window refuse to open.
        m_info = p is GoodsEquip ? ((GoodsEquip)p).Info : p as EquipInfo;
        if (m_info == null)
            return false;
        object slot = GetParamAt(param, 1);
        // Defaults to slot 0 when parameter 1 is missing or not an int.
        m_slot = slot is int ? (int)slot : 0;
        // Cleared on each open so a reused window doesn't keep the previous caller's button or
        // text.
        m_customAction = null;
        m_setText("Root/Custom", string.Empty);
        return true;
    }

    protected override void OnRefresh()
    {
        // Window.Open shows the window (and refreshes it) before OnOpen has set the piece.
        if (m_info == null)
            return;
        // Owned means a positive ID that EquipManager still finds; other pieces show their details
        // with no action buttons.
        bool owned = m_info.ID > 0 && EquipManager.Instance.GetEquip(m_info.ID) != null;
        bool custom = m_customAction != null;
        if (m_icon != null)
            m_icon.Set(m_info);
        m_setText("Root/Level", string.Format(ui_eqp_info_level, m_info.Level, m_info.strength));
        m_setText("Root/MakeRate", string.Format(ui_eqp_info_make_rate, m_info.MakeRate));
        m_setText("Root/Power", string.Format(ui_eqp_info_power, ShowNumber.ToString(m_info.Power)));
        m_setText("Root/Attrs", m_attrText(m_info.BaseAttr));
        m_setText("Root/AddAttrs", m_attrText(m_info.Addttr));
        m_setText("Root/Price", string.Format(ui_eqp_info_price, ShowNumber.ToString(m_info.SellPrice)));
        // Strengthening is offered only below strength 100, for an owned piece with CanStrength
        // and no custom button; otherwise the cost line is emptied and the button hidden.
        bool canStrength = owned && !custom && m_info.CanStrength && m_info.strength < 100;
        m_setText("Root/StrengthCost", canStrength ? string.Format(ui_eqp_info_strength_cost,
            ShowNumber.ToString(EquipManager.Instance.GetStrengthCost(m_info))) : string.Empty);
        m_show(m_btnStrength, canStrength);
        // Strengthen all appears only from a worn piece, and sell and put off split on IsEquiped,
        // so exactly one of them shows for an owned piece without a custom button.
        m_show(m_btnStrengthAll, owned && !custom && m_info.IsEquiped);
        m_show(m_btnSell, owned && !custom && !m_info.IsEquiped);
        m_show(m_btnPutOff, owned && !custom && m_info.IsEquiped);
        m_show(m_btnCustom, custom);
    }

    string m_attrText(EquipAttrInfo[] attrs)
    {
        var sb = new StringBuilder();
        // The null check sits in the loop condition, so a null array gives an empty string;
        // TrimEnd drops the last line break AppendLine added.
        for (int i = 0; attrs != null && i < attrs.Length; ++i)
        {
            BattleAttributeDesc desc = BattleAttributeDesc.GetEffectDesc(attrs[i].AttrID);
            sb.AppendLine(string.Format("{0} {1}", desc.Name, desc.ValueString(attrs[i].Value, true)));
        }
        return sb.ToString().TrimEnd();
    }

    void m_strength(bool all)
    {
        int ret = all ? EquipManager.Instance.StrengthAllEquip(null)
                      : EquipManager.Instance.StrengthEquip(m_info.ID, 1, null);
        // 0 is success and 2 is already full; every other code is shown as not enough silver.
        if (ret == 0)
            UIFlyTips.ShowTips(ui_eqp_info_strength_ok);
        else if (ret == 2)
            UIFlyTips.ShowTips(ui_eqp_info_strength_full);
        else
            UIFlyTips.ShowTips(ui_eqp_info_no_silver, Color.red);
        // Refreshed whatever the result, so level, cost and buttons show the new state.
        Refresh();
    }

    void m_sell()
    {
        XNumber silver = EquipManager.Instance.Sell(m_info.ID);
        // A result of 0 or less counts as not sold, and the window stays open.
        if (silver > (XNumber)0)
        {
            UIFlyTips.ShowTips(string.Format(ui_eqp_info_sold, ShowNumber.ToString(silver)));
            Close();
        }
    }

    void m_putOff()
    {
        // m_slot from parameter 1 tells the body which slot to empty.
        PlayerBodyCore.Instance.PutOffEquip(m_info, m_slot);
        Close();
    }

    /// <summary>
    /// An extra line of text under the attributes (e.g. what decomposing gives).
    /// </summary>
    public void ShowCustomDesc(string desc)
    {
        m_setText("Root/Custom", desc);
    }

    /// <summary>
    /// Shows one button with the caller's label and action in place of the window's own buttons.
    /// </summary>
    public void ShowCustomButton(string label, Action action)
    {
        m_customAction = action;
        m_setText("Root/Buttons/Custom/Text", label);
        // Refresh here hides the built-in buttons and shows the custom one.
        Refresh();
    }

    void m_setText(string path, string text)
    {
        var t = transform.GetChild<Text>(path);
        if (t != null)
            t.text = text;
    }

    static void m_show(Button b, bool show)
    {
        if (b != null)
            b.gameObject.SetActive(show);
    }
}
