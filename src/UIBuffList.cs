/*
 * Lists the player's active buffs with live countdowns. OnOpen snapshots every buff from BuffCore
 * into the scroll list, m_showItem fills each row as it appears, and Update refreshes the list
 * every frame so m_refreshItem can tick the times down. OnInit must have found the list, or OnOpen
 * fails.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuffList : Window
{
    XScrollView m_List;

    protected override bool OnInit()
    {
        var btn = transform.GetChild<Button>("Frame/UIClose");
        if (btn != null)
        {
            btn.onClick.AddListener((Close));
        }
        m_List = transform.GetChild<XScrollView>("Items");

        if (m_List != null)
        {
            // The list is initialised before its callbacks are attached.
            m_List.Init();
            m_List.OnShow = m_showItem;
            m_List.OnRefresh = m_refreshItem;
        }
        return true;
    }

    protected override void OnBack()
    {
        Close();
    }

    /// <summary>
    /// Runs on each list refresh; it rewrites only the time text, leaving the rest of the row from
    /// m_showItem.
    /// </summary>
    void m_refreshItem(XScrollItem item)
    {
        var ui = item.UI;
        BuffInfo data = item.Data as BuffInfo;
        if (ui == null || data == null)
        {
            return;
        }
        // An expired buff is deleted by its index and its row hidden, then the list refreshes
        // again so the remaining rows close the gap.
        if (data.LeftTime <= 0)
        {
            m_List.Del(item.Index);
            ui.gameObject.SetActive(false);
            m_List.Refresh();
            return;
        }
        var time = ui.GetChild<Text>("Time");
        if (time != null)
        {
            var str = Utils.DataTime(data.LeftTime);
            time.text = str;
        }
    }

    void m_showItem(XScrollItem item)
    {
        var ui = item.UI;
        BuffInfo data = item.Data as BuffInfo;
        if (ui == null || data == null)
        {
            return;
        }
        var icon = ui.GetChild<Image>("Icon");
        var name = ui.GetChild<Text>("Name");
        var time = ui.GetChild<Text>("Time");
        var desc = ui.GetChild<Text>("Desc");
        var source = ui.GetChild<Text>("Source");

        // If the sprite fails to load, the icon keeps whatever sprite it already had.
        if (icon != null)
        {
            var sprite = ResourceMgr.Load<Sprite>(data.Icon);
            if (sprite != null)
            {
                icon.sprite = sprite;
            }
        }
        if (name != null)
        {
            name.text = data.Name;
        }
        if (time != null)
        {
            var str = Utils.DataTime(data.LeftTime);
            time.text = str;
        }
        if (desc != null)
        {
            desc.text = data.Desc;
        }
    }

    /// <summary>
    /// Rebuilds the list from a fresh snapshot on every open, clearing old rows first.
    /// </summary>
    protected override bool OnOpen(params object[] param)
    {
        if (m_List == null)
        {
            return false;
        }
        BuffInfo[] infos = BuffCore.Instance.GetAllBuffInfo();
        m_List.Clear();

        for (int i = 0; i < infos.Length; i++)
        {
            m_List.Add(infos[i]);
        }

        return true;
    }
    /// <summary>
    /// As a per-frame Unity message this drives the countdown: every refresh runs m_refreshItem on
    /// the shown rows.
    /// </summary>
    private void Update()
    {
        m_List.Refresh();
    }
}
