/*
 * Drives a purchase dialog for one shop item. OnOpen takes a ShopItem and sizes the count slider
 * by how many the player's gold can pay for. Every count change, from the add button, the subtract
 * button or the slider, goes through m_setBuyItemCount, which updates the cost and count labels
 * and calls Refresh so OnRefresh rebuilds the question text. OK passes the item ID and count to
 * ShopCore.Instance.Buy, shows a green or red tip, closes, then calls OnOKClickAction. m_reset
 * runs on every open and clears that callback, so callers must assign it after opening.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UIShopBuyItem : Window
{
    /// <summary>
    /// Shared by every instance: once set, m_initWord skips its lookups, because the statics below
    /// already hold translated text instead of keys.
    /// </summary>
    static bool   s_initedWord = false;
    int           m_buyItemCount = 1;
    Button        m_btnAddCount;
    Button        m_btnSubCount;
    Slider        m_countSlider;
    Text          m_buyCount;
    Text          m_cost;
    ShopItem      m_selectItem;
    GoodsItem     m_costGoods;
    public Action OnOKClickAction;

    // words
    static string sys_box_ok         = "sys_box_ok";
    static string sys_box_cancel     = "sys_box_cancel";
    static string sys_bldshop_lb_buy_count = "sys_bldshop_lb_buy_count";
    static string box_ask_buy        = "sys_elixir_box_ask_buy";
    static string box_ask_buy_title  = "sys_elixir_box_ask_buy_title";
    static string tips_get           = "sys_elixir_tips_get";
    static string tips_no_cost       = "sys_elixir_tips_no_cost";
    /// <summary>
    /// Replaces each static key with its translation in place, so it must run only once per
    /// process; a second pass would look up translated text as if it were a key.
    /// </summary>
    void m_initWord()
    {
        if( s_initedWord )
            return;

        s_initedWord       = true;
        sys_box_ok         = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_box_ok);
        sys_box_cancel     = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_box_cancel);
        sys_bldshop_lb_buy_count = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_bldshop_lb_buy_count);

        box_ask_buy        = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(box_ask_buy);
        box_ask_buy_title  = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(box_ask_buy_title);
        tips_get           = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_get);
        tips_no_cost       = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(tips_no_cost);
    }
    protected override bool OnInit()
    {
        m_initWord();
        base.OnInit();

        Button btn;
        btn = this.transform.GetChild<Button>("Button/OK");
        if( btn != null)
            btn.onClick.AddListener(m_okClick);
        btn = this.transform.GetChild<Button>("Button/Cancel");
        if( btn != null)
            btn.onClick.AddListener(m_cancelClick);

        m_buyCount  = this.transform.GetChild<Text>("BuyInfo/BuyCount");
        m_cost      = this.transform.GetChild<Text>("BuyInfo/Sliver");

        m_btnAddCount = this.transform.GetChild<Button>("BuyInfo/Add");
        if( m_btnAddCount != null)
            m_btnAddCount.onClick.AddListener(()=>{ m_setBuyItemCount(1 + m_buyItemCount);});
        m_btnSubCount = this.transform.GetChild<Button>("BuyInfo/Sub");
        if( m_btnSubCount != null)
            m_btnSubCount.onClick.AddListener(()=>{ m_setBuyItemCount(m_buyItemCount - 1);});

        m_countSlider = this.transform.GetChild<Slider>("BuyInfo/Slider");
        if( m_countSlider != null )
        {
            // The listener truncates the slider's float to int. Unity raises onValueChanged only
            // when the value actually changes, so when m_setBuyItemCount writes the same value
            // back, it doesn't loop.
            m_countSlider.onValueChanged.AddListener((float v)=>{m_setBuyItemCount((int)v);});
        }


        // Resetting at init as well means the count and header start at defaults before any open.
        m_reset();

        return true;
    }
    void m_okClick()
    {
        // Buy gets the item ID and the chosen count. On success the tip shows total units, e.g. 3
        // purchases of a 5-unit item report 15.
        if( ShopCore.Instance.Buy(m_selectItem.ID, m_buyItemCount) )
        {
            UIFlyTips.ShowTips(string.Format(tips_get, m_buyItemCount*m_selectItem.Count,  m_selectItem.Name), Color.green);
            // 关闭购买窗口
            this.Close();

            // The callback runs after Close and is still set, because m_reset runs only on init
            // and open.
            if( OnOKClickAction != null)
                OnOKClickAction();
        }
        else
        {
            // Failure follows the same close-and-callback sequence as success, only with the red
            // tip.
            UIFlyTips.ShowTips(string.Format(tips_no_cost), Color.red);
            // 关闭购买窗口
            this.Close();
            
            if( OnOKClickAction != null)
                OnOKClickAction();
        }
    }
    void m_cancelClick()
    {
        this.Close();
    }

    /// <summary>
    /// Runs at init and at the start of each OnOpen, clearing the title, body text and OK callback
    /// and reapplying the player's model view. A null model keeps whatever image was set before,
    /// since RoleImage ignores null.
    /// </summary>
    void m_reset()
    {
        m_buyItemCount = 1;
        this.Title         = null;
        this.Text          = null;
        this.OnOKClickAction = null;
        this.CloseBg       = CloseBgMode.CloseTop;
        RoleModeView role  = Player.Current.Mode;
        if( role != null)
            this.RoleImage =  role;
    }

    /// <summary>
    /// Every count change comes through here. The count is clamped to at least 1 but has no upper
    /// clamp in this method; it is then mirrored into the slider, the cost is recoloured and
    /// Refresh keeps the body text in step. Setting the slider to a new value fires its listener,
    /// which re-enters this method with the slider's clamped value.
    /// </summary>
    void m_setBuyItemCount(int c)
    {
        if( c < 1)
            c  = 1;
        m_buyItemCount = c;
        if( m_countSlider != null)
            m_countSlider.value = c;

        if( m_cost != null )
        {
            // Cost is count times unit price, e.g. 4 × 25 = 100. It turns red when it exceeds the
            // player's gold and white when equal or less.
            XNumber cost  = (XNumber)(c * m_selectItem.Price);
            XNumber own   = Player.Current.Gold;
            m_cost.text = ShowNumber.ToString(cost, true);
            if( cost > own)
                m_cost.color = Color.red;
            else
                m_cost.color = Color.white;
                
        }
        if( m_buyCount != null )
        {
            m_buyCount.text = string.Format(sys_bldshop_lb_buy_count, c);
        }
        Refresh();
    }

    protected override bool OnOpen(object[] param)
    {        
        m_reset();

        
        // When parameter 0 isn't a ShopItem, this returns false before the slider is touched.
        m_selectItem = GetParamAt(param, 0) as ShopItem;
        if( m_selectItem == null)
            return false;

        // Looked up by the item's cost type; OnRefresh reads its Name as the currency shown in the
        // question.
        m_costGoods  = GoodsManager.Instance.Get((long)m_selectItem.CostType);

        this.Title         = box_ask_buy_title;
        // 最大购买数量由用户拥有的货币数量决定
        float canBuyCount  = Mathf.Floor((float)(Player.Current.Gold/(XNumber)m_selectItem.Price));
        if( canBuyCount < 1)
            canBuyCount = 1;
        m_countSlider.minValue  = 1;
        m_countSlider.maxValue  = canBuyCount;
        // Going through m_setBuyItemCount fills the labels, cost colour and body text on open.
        m_setBuyItemCount(1);

        return true;
    }

    protected override void OnRefresh()
    {
        if( m_selectItem == null )
            return;
        
        // Multi-unit items read as name, "x", count, e.g. Name Arrow with Count 20 gives Arrowx20.
        string cntDesc = string.Empty;
        if( m_selectItem.Count > 1)
            cntDesc = string.Format ("{0}x{1}", m_selectItem.Name, m_selectItem.Count);
        else
            cntDesc = m_selectItem.Name;


        // Format arguments: {0} total price, {1} currency name, {2} count, {3} item description.
        this.Text = string.Format(box_ask_buy, (m_selectItem.Price*m_buyItemCount), m_costGoods.Name, m_buyItemCount, cntDesc);
    }


    /// <summary>
    /// Each set looks up the Title node again; null or empty hides the node instead of showing a
    /// blank header.
    /// </summary>
    public string Title{set{
        Transform ctitle = this.transform.GetChild<Transform>("Title");
        if( ctitle == null)
            return;

        if( string.IsNullOrEmpty(value) )
            ctitle.gameObject.SetActive(false);
        else
        {
            ctitle.gameObject.SetActive(true);
            Text txt     = this.transform.GetChild<Text>("Title/Text");
            if( txt != null)
                txt.text = value;
            
        }
    }}
    /// <summary>
    /// Null is ignored; otherwise the Head node is handed to the value's AddToUI.
    /// </summary>
    public RoleModeView RoleImage{set{
        if( value == null)
            return;
        RectTransform ctitle = this.transform.GetChild<RectTransform>("Head");
        if( ctitle == null)
            return;
        value.AddToUI(ctitle);
    }}
    public string       Text{set{
        Text txt     = this.transform.GetChild<Text>("Text");
        if( txt != null)
            txt.text = value;
    }}

    /// <summary>
    /// Null or empty hides the OK button. Otherwise the label is set, the button shown and CloseBg
    /// switched to JustBg. If the label child is missing, a non-empty value changes nothing.
    /// </summary>
    public string OKButtonText{set{
        Button ctitle = this.transform.GetChild<Button>("Button/OK");
        Text   txt    = this.transform.GetChild<Text>("Button/OK/Text");
        if( ctitle == null)
            return;

        if( string.IsNullOrEmpty(value) )
            ctitle.gameObject.SetActive(false);
        else if( txt != null)
        {
            txt.text = value;

            ctitle.gameObject.SetActive(true);
            this.CloseBg = CloseBgMode.JustBg;
        }
    }}
}
