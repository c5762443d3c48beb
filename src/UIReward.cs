/*
 * Shows a reward popup whose icons appear one per update tick. Bonus turns config items into
 * reward items through RewardAgent and opens the window with them. OnOpen merges entries that
 * share an item ID into stackList. UIUpdate then adds stackList entries to the scroll view until
 * all are shown, and afterwards changes the close behaviour and update rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UIReward : Window
{
    XScrollView m_iconsGroup;
    Text m_title;

    public UIReward()
        : base()
    {

    }

    /// <summary>
    /// Write-only; ignored when no Title text was found in OnInit.
    /// </summary>
    public string Title
    {
        set
        {
            if ( null != m_title )
            {
                m_title.text = value;
            }
        }
    }

    /// <summary>
    /// Binds one tile's UIIcon to a reward item and its count.
    /// </summary>
    void m_showIcon( XScrollItem item )
    {
        RewardItem riwardItem = item.Data as RewardItem;

        if ( null == riwardItem )
        {
            return;
        }

        RectTransform uiItem = item.UI;

        if ( null == uiItem )
        {
            return;
        }
        UIIcon icon = uiItem.GetComponent<UIIcon>();
        icon.Set( riwardItem.item, riwardItem.count );
    }

    protected override bool OnInit()
    {
        base.OnInit();

        m_title = UnityEx.GetChild<Text>( transform, "Title" );
        m_iconsGroup = UnityEx.GetChild<XScrollView>( transform, "Icons" );
        if ( null != m_iconsGroup )
        {
            m_iconsGroup.OnShow = m_showIcon;
        }

        return true;
    }

    protected override bool OnOpen(object[] param)
    {
        CloseBg = CloseBgMode.JustBg;
        if ( null == param )
        {
            return false;
        }
        // Any parameter other than a RewardItem array refuses to open.
        RewardItem[] items = param as RewardItem[];

        if ( null == items )
        {
            return false;
        }
        stackList.Clear();
        // Merges duplicates by item ID into the first entry, increasing that entry object's count:
        // A×2, B×1, A×3 becomes A×5, B×1.
        for ( int i = 0; i < items.Length; ++i )
        {
            RewardItem value = items[i];
            bool bAdd = true;
            for ( int j = 0; j < stackList.Count; ++j )
            {
                RewardItem item = stackList[j];
                if ( item.item.ID == value.item.ID )
                {
                    item.count += value.count;
                    bAdd = false;
                    break;
                }
            }
            if ( bAdd )
            {
                stackList.Add( value );
            }
        }
        if ( null != m_iconsGroup )
        {
            m_iconsGroup.Clear();
        }

        // With nothing to show, the window closes at once.
        if ( stackList.Count == 0 )
        {
            Close();
            return false;
        }

        UpdateRate = 10;

        return true;
    }

    List<RewardItem> stackList = new List<RewardItem>();

    public static bool bStack = true;

    /// <summary>
    /// If the agent rejects any config item, the whole grant is dropped and no window opens.
    /// </summary>
    public static void Bonus( RewardConfigItem[] items )
    {
        if ( null == items || 0 == items.Length )
        {
            return;
        }

        RewardAgent agent = new RewardAgent();

        for ( int i = 0; i < items.Length; ++i )
        {
            if ( false == agent.Add( items[ i ] ) )
            {
                agent = null;
                return;
            }
        }
        RewardItem[] itemArray = null;
        if ( agent.Bonus( out itemArray, false ) )
        {
            WindowsRoot.Open<UIReward>( itemArray );
        }
    }

    protected override void UIUpdate()
    {
        // Each call adds the next unshown entry, using the view's current count as the index. Once
        // all entries are shown, closing switches to CloseTop and the rate to 2.
        if ( stackList.Count > 0 &&  m_iconsGroup.Count < stackList.Count )
        {
            m_iconsGroup.Add(stackList[m_iconsGroup.Count]);
        }else{
            CloseBg = CloseBgMode.CloseTop;
            UpdateRate = 2;
        }
    }
}
