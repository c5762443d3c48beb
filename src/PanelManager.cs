/*
 * Base for panels that show a scroll list on a canvas. OnInit finds the "ScrollView" child, caches
 * the Canvas, starts hidden and wires the Close button. Show enables the canvas. On the first call
 * it builds the list through m_initList, and after that it calls Refresh. Refresh runs OnRefresh
 * at most once per m_refreshDeltaTime and defers any extra calls with Invoke.
 */
using UnityEngine;
using System;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelManager : ToBehaviour
{
    protected XScrollView m_listView;
    bool m_bFirstShow = true;
    public Action OnClose;
    public Action OnShow;
    protected override bool OnInit()
    {
        // Without a "ScrollView" child, init fails before the canvas is cached, so Show returns
        // without doing anything.
        m_listView = UnityEx.GetChild<XScrollView>(transform, "ScrollView");
        if (m_listView == null)
            return false;
        this.m_canvas = this.gameObject.GetComponent<Canvas>();
        Hide();
        var closeButton = UnityEx.GetChild<Button>(transform, "Close");
        if (closeButton != null)
            closeButton.onClick.AddListener(() => { Hide(); });

        return true;
    }

    protected virtual void m_initList()
    {
    }
    
    public virtual void Show()
    {
        if (this.m_canvas == null)
            return;
        this.m_canvas.enabled = true;
        if (m_bFirstShow)
        {
            this.m_initList();
            m_bFirstShow = false;
        }
        else
            Refresh();
    }
    public virtual void Hide()
    {
        if (this.m_canvas != null)
        {
            UnityEngine.UI.Graphic[] graphics = gameObject.GetComponentsInChildren<UnityEngine.UI.Graphic>();

            for (int i = 0; i < graphics.Length; i++)
            {
               
                // Removing each child Graphic from the canvas's registry keeps raycasts on the
                // hidden canvas from finding them.
                UnityEngine.UI.GraphicRegistry.UnregisterGraphicForCanvas(m_canvas, graphics[i]);
            }
            this.m_canvas.enabled = false;
        }

        if (OnClose != null)
            OnClose();
    }

    protected virtual void OnRefresh()
    {
        m_lastRefreshTime = Time.realtimeSinceStartup;
        base.CancelInvoke();
        m_isWaitInvoke = false;
    }

    public void Refresh()
    {
        // Example: after a refresh at t=10, a call at t=10.4 schedules Refresh for t=11.4, and
        // further calls are dropped while it waits; OnRefresh then cancels pending invokes and
        // clears the flag.
        if (Time.realtimeSinceStartup < m_lastRefreshTime + m_refreshDeltaTime)
        {
            if (!m_isWaitInvoke)
            {
                // Invoke locates the method by its name, so this string must stay "Refresh".
                base.Invoke("Refresh", m_refreshDeltaTime);
                m_isWaitInvoke = true;
            }
            return;
        }
        OnRefresh();
    }

    public virtual void ReLoadList()
    {
    }

    Canvas m_canvas = null;

    float m_refreshDeltaTime = 1f;

    float m_lastRefreshTime;
    bool m_isWaitInvoke;
}
