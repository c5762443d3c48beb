/*
 * Shows one warehouse item's icon and description and, for usable goods, lets the player pick a
 * quantity and use it. OnInit finds the child widgets, routes the count buttons and the slider
 * through m_setSilderCount, and creates a use-animation view once. OnOpen takes the item from the
 * first parameter, and OnRefresh sets the slider range and resets the selection to 1. Clicking OK
 * spends m_selectCount through the player's warehouse, plays the animation, shows tips and
 * refreshes. For gifts with rewards it also opens a reward window. OnRefresh closes the window
 * once the item's count is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class UIWarehouseItemInfo : Window
{
    UIIcon m_icon;
    WarehouseItem m_warehouseItem;
    Button m_btnOK;
    Transform m_actionPanel;
    View_UseGoods m_useView;
    Button m_btnAddCount;
    Button m_btnSubCount;
    Slider m_countSlider;
    Text m_sliderText;
    /// <summary>
    /// Quantity for the next use. Only m_setSilderCount writes it, so it stays clamped to the item
    /// count and the slider maximum.
    /// </summary>
    long m_selectCount;

    /// <summary>
    /// The language keys are replaced by their localized text once per process. The flag is static,
    /// so later windows don't look up already-translated text as if it were a key.
    /// </summary>
    static bool s_initedWord = false;
    static string ui_tips_no_count = "ui_tips_no_count";
    static string ui_tips_goods_used = "ui_tips_goods_used";
    /// <summary>
    /// Must run before any tip is formatted, which is why OnInit calls it first.
    /// </summary>
    void m_initWord()
    {
        if (s_initedWord)
        {
            return;
        }

        s_initedWord = true;
        ui_tips_no_count = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_tips_no_count);
        ui_tips_goods_used = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(ui_tips_goods_used);
    }
    protected override bool OnInit()
    {
        m_initWord();

        base.OnInit();

        m_actionPanel = transform.GetChild<Transform>("Actions");

        m_btnOK = transform.GetChild<Button>("Actions/OK");
        if (m_btnOK != null)
        {
            m_btnOK.onClick.AddListener(m_okClick);
        }

        m_btnAddCount = transform.GetChild<Button>("Actions/Count/Add");
        if (m_btnAddCount != null)
        {
            // Add and Sub step from the current selection. The clamping in m_setSilderCount stops
            // Sub at 1 instead of reaching 0.
            m_btnAddCount.onClick.AddListener(() => m_setSilderCount(m_selectCount + 1));
        }
        m_btnSubCount = transform.GetChild<Button>("Actions/Count/Sub");
        if (m_btnSubCount != null)
        {
            m_btnSubCount.onClick.AddListener(() => m_setSilderCount(m_selectCount - 1));
        }
        m_countSlider = transform.GetChild<Slider>("Actions/Count/Slider");
        if (m_countSlider != null)
        {
            // The float slider value is truncated to an integer. Setting slider.value inside
            // m_setSilderCount can raise this event again, but the repeated call receives the
            // already-clamped value.
            m_countSlider.onValueChanged.AddListener((float v) => m_setSilderCount((int)v));
        }
        m_sliderText = transform.GetChild<Text>("Actions/Count/Count");

        m_icon = transform.GetChild<UIIcon>("Icon");
        if (m_icon != null)
        {
            m_icon.Init();
            m_icon.ShowItemInfo = false;
        }

        // The view is parented under this window at a fixed local offset. It is drawn two sorting
        // orders above the window so the use animation appears on top.
        View_UseGoods useViewTemp = ResourceMgr.Load<View_UseGoods>("Package/Prefabs/UIElement/UseGoodsView");
        if (useViewTemp != null)
        {
            m_useView = UnityEngine.Object.Instantiate(useViewTemp);
            m_useView.Init();
            m_useView.transform.SetParent(transform);
            m_useView.transform.localPosition = new Vector3(0, 330, 0);
            m_useView.SetLayer("UI", Order + 2);

        }
        if (m_useView != null)
        {
            // Hidden until a successful use shows it.
            m_useView.gameObject.SetActive(false);
        }
        m_reset();

        return true;
    }

    /// <summary>
    /// Clamps in order: at least 1, then at most the item count, then at most the slider maximum,
    /// so later limits win. Example: c=7, Count 5, max 5 gives 5 and the label "5/5".
    /// </summary>
    void m_setSilderCount(long c)
    {
        if (c < 1)
        {
            c = 1;
        }

        if (m_warehouseItem != null && (XNumber)c > m_warehouseItem.Count)
        {
            c = (long)m_warehouseItem.Count;
        }

        if (c > m_countSlider.maxValue)
        {
            c = (long)m_countSlider.maxValue;
        }

        if (m_countSlider != null)
        {
            m_countSlider.value = c;
            if (m_sliderText != null)
            {
                m_sliderText.text = string.Format("{0}/{1}", c, m_countSlider.maxValue);
            }
        }

        m_selectCount = c;
    }

    void m_okClick()
    {
        // Stock is checked again before calling the warehouse. Otherwise only the no-count tip is
        // shown.
        if (m_warehouseItem != null && m_warehouseItem.Count >= (XNumber)m_selectCount)
        {
            string errTips = string.Empty;
            // Use returns the amount actually used. errTips can be filled even when something was
            // used; it is then shown in red after the success tips.
            XNumber count = Player.Current.Warehouse.Use(m_warehouseItem.ID, (XNumber)m_selectCount, out errTips);

            if (count > (XNumber)0)
            {
                if (m_useView != null)
                {
                    // The callback hides the view when its animation ends. The layer is set again
                    // so the animation still draws above the window.
                    m_useView.OnAniEnd = () =>
                    {
                        m_useView.gameObject.SetActive(false);
                    };
                    m_useView.SetLayer("UI", Order + 2);
                    m_useView.Show(m_warehouseItem.Goods);
                }
                // The localized format gets the item name as {0} and the used amount as {1}.
                UIFlyTips.ShowTips(string.Format(ui_tips_goods_used, m_warehouseItem.Name, ShowNumber.ToString(count, true)));

                Refresh();
                // Gift goods with a non-empty reward list open the reward window after the use.
                GoodsItem goods = m_warehouseItem.Goods;
                if (goods is GoodsGift)
                {
                    GoodsGift gift = goods as GoodsGift;
                    RewardItem[] rewards = gift.Rewards;
                    if (rewards != null && rewards.Length > 0)
                    {
                        WindowsRoot.Open<UIReward>(rewards);
                    }
                }
                if (!string.IsNullOrEmpty(errTips))
                {
                    UIFlyTips.ShowTips(errTips, Color.red);
                }
            }
            else
            {
                // When nothing was used, only the error text is shown, in a message box.
                UIMessageBox.Message(errTips);
            }
        }
        else
        {
            UIFlyTips.ShowTips(ui_tips_no_count);
        }
    }

    void m_cancelClick()
    {
        Close();
    }

    /// <summary>
    /// Clears the description, sets the background-close mode and stops any running use animation.
    /// OnInit calls it, and so does every successful OnOpen.
    /// </summary>
    void m_reset()
    {
        Text = null;
        CloseBg = CloseBgMode.CloseTop;

        if (m_useView != null)
        {
            m_useView.Stop();
        }
    }
    protected override bool OnOpen(object[] param)
    {
        // If the first parameter isn't a WarehouseItem, OnOpen returns false.
        m_warehouseItem = GetParamAt(param, 0) as WarehouseItem;
        if (m_warehouseItem != null)
        {
            m_reset();
            m_icon.Set(m_warehouseItem, m_warehouseItem.Count);
            Text = m_warehouseItem.Desc;
            return true;
        }

        return false;
    }

    protected override void OnRefresh()
    {
        // A missing or used-up item closes the window instead of redrawing it.
        if (m_warehouseItem == null || m_warehouseItem.Count == 0)
        {
            Close();
            return;
        }

        m_icon.Count = m_warehouseItem.Count;

        if (m_warehouseItem.Goods.CanUse)
        {
            if (m_actionPanel != null)
            {
                m_actionPanel.gameObject.SetActive(true);
            }

            if (m_countSlider != null)
            {
                // Batch-usable goods allow up to the whole stock; all other goods are fixed at one
                // per use. Example: Count 12 with batch use gives a range of 1..12.
                m_countSlider.maxValue = m_warehouseItem.Goods.CanUseBatch ? (long)m_warehouseItem.Count : 1;
                m_countSlider.minValue = 1;
            }
            // The selection goes back to 1 on every refresh.
            m_setSilderCount(1);
        }
        else
        {
            if (m_actionPanel != null)
            {
                m_actionPanel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Write-only. Each set looks up the "Text" child again and does nothing if it is absent.
    /// </summary>
    public string Text
    {
        set
        {
            Text txt = transform.GetChild<Text>("Text");
            if (txt != null)
            {
                txt.text = value;
            }
        }
    }
}
