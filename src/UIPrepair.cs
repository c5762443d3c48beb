/*
 * Repair window for a ConstructionEntity. It lists each required material with the owned and
 * needed counts, and its button attempts the repair. OnInit hides the window, and a successful
 * OnOpen shows it. Every failed check in OnOpen closes the window and returns false.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPrepair : Window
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

        m_title = transform.GetChild<Text>("Title");

        m_iconsGroup = this.transform.GetChild<XScrollView>("Icons");
        if (m_iconsGroup != null)
        {
            m_iconsGroup.OnShow = showItem;
        }


        Button btnPrepair = this.transform.GetChild<Button>("UIButton");
        btnPrepair.onClick.AddListener(prepair);

        Button btnClose = this.transform.GetChild<Button>("Close");
        btnClose.onClick.AddListener(Close);

        setActive(false);
        return true;
    }

    protected override void OnBack()
    {
        Close();
    }

    /// <summary>
    /// Data is the GoodsGroup added by OnOpen through AddIcon. Entries with unknown goods ids are
    /// not drawn.
    /// </summary>
    void showItem(XScrollItem item)
    {
        if (item == null)
        {
            return;
        }
        GoodsGroup pItem = item.Data as GoodsGroup;
        RectTransform ui = item.UI;
        GoodsItem gi = GoodsManager.Instance.Get(pItem.id);
        if (gi == null)
        {
            return;
        }
        XNumber owner = Player.Current.Warehouse.Count(pItem.id);
        UIIcon icon = ui.GetComponent<UIIcon>();
        if (icon == null)
        {
            return;
        }
        icon.Init();
        icon.Set(gi, owner, pItem.count);

        // The count is green when the owned amount covers the need and red otherwise. For example,
        // owning 3 of 5 shows red.
        icon.CountColor = owner >= pItem.count ? Color.green : Color.red;
        ui.gameObject.SetActive(true);
    }

    protected bool AddIcon(GoodsGroup item)
    {
        if (m_iconsGroup != null)
        {
            m_iconsGroup.Add(item);
        }
        // This returns true even without a list, so in OnOpen the count equals the number of
        // items.
        return true;
    }

    private void prepair()
    {
        if (m_construction == null)
        {
            UIMessageBox.Message("所需材料不足，无法进行修复！");
        }
        else
        {
            // Prepair reports success. The window closes before the tip shows, and on failure the
            // same shortage message as the null case appears.
            if (m_construction.Prepair())
            {
                Close();
                UIFlyTips.ShowTips("修复完成");
            }
            else
            {
                UIMessageBox.Message("所需材料不足，无法进行修复！");
            }
        }
    }

    ConstructionEntity m_construction;
    protected override bool OnOpen(params object[] param)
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
        GoodsGroup[] items = m_construction.GetPrepairItems(); 
        if (items == null)
        {
            Close();
            return false;
        }
        if (m_iconsGroup != null)
        {
            m_iconsGroup.Clear();
        }
        // The count stays 0 only when GetPrepairItems returns an empty array, and that case closes
        // the window.
        int itemCount = 0;
        for (int i = 0; i < items.Length; ++i)
        {
            if (AddIcon(items[i]))
            {
                itemCount++;
            }
        }
        if (itemCount == 0)
        {
            Close();
            return false;
        }
        Title = "修复" + m_construction.Name; 
        setActive(true);
        return true;
    }
}
