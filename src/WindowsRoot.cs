/*
 * Owns every Window. It keeps one cached instance per window type, taken from child windows at
 * startup or loaded from UI resources on first use, plus a static list of open windows in which
 * the last entry is on top. Windows report opening and closing through AddWindowEvent, which
 * updates that list at once and queues one pending message per window. Each Update drains the
 * queue through WindowEventUpdate, which reassigns canvas orders, hides windows under full ones,
 * places the shared close background and sends Window_Open, Window_Close and Window_Top.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WindowsRoot : MonoSingleton<WindowsRoot>
{
    /// <summary>
    /// A static camera shared by all windows. The Camera getter fills it in when it is still null.
    /// </summary>
    public static Camera UICamera = null;
    /// <summary>
    /// The reference resolution in UI units. Its x value also sets the screen-to-UI scale in
    /// OnInit.
    /// </summary>
    public Vector2 WindowSize = new Vector2 ( 720, 1280 );

    /// <summary>
    /// These defaults apply only until OnInit recomputes the three factors.
    /// </summary>
    private float m_screenToUIScale = 1f;
    private float m_worldToUIScale = 100f;
    private float m_worldToScreenScale = 100f;
    public float ScreenToUIPixels(float spx) {
        return spx * m_screenToUIScale;
    }
    public float WorldToUIPixels (float wpx)
    {
        return wpx * m_worldToUIScale;
    }
    public Vector2 ScreenToUIVector(Vector2 svc) {
        return svc * m_screenToUIScale;
    }
    public Vector2 WorldToUIVector(Vector2 wvc) {
        return wvc * m_worldToUIScale;
    }
    public Vector2 UIToWorldVector(Vector2 uvc) {
        return uvc / m_worldToUIScale;
    }

    public float UnitToUIScale {
        get {
            return (m_worldToUIScale);
        }
    }

    /// <summary>
    /// Holds the same factor on both axes, because only screen width is matched.
    /// </summary>
    public Vector2 UIToScreenScale { get; private set; }

    /// <summary>
    /// For example, a 720-wide reference on a 1080-pixel-wide screen gives about 0.667 UI units per
    /// screen pixel. A camera 1920 pixels tall with orthographic size 9.6 gives 100 pixels per
    /// world unit, so world to UI becomes about 66.7. Reading Camera here fills UICamera before the
    /// child windows receive it.
    /// </summary>
    override protected bool OnInit()
    {
        m_screenToUIScale = WindowSize.x/Screen.width;
        m_worldToScreenScale = Camera.pixelHeight * 0.5f / Camera.orthographicSize;
        m_worldToUIScale = m_worldToScreenScale * m_screenToUIScale;
        base.OnInit();
        UIToScreenScale = new Vector2(m_screenToUIScale, m_screenToUIScale);
        // Windows already placed as children are initialized and cached here, so LoadWindow later
        // finds them instead of creating duplicates.
        foreach ( Transform child in transform )
        {
            Window win = child.GetComponent<Window>();
            if ( win == null ) continue;
            win.Init( UICamera );
            mCacheWindows [ win.GetType() ] = win;
        }

        MessageCenter.Instance.RegisterMessage ( "Window_Close" );
		MessageCenter.Instance.RegisterMessage ( "Window_Open" );
		MessageCenter.Instance.RegisterMessage ( "Window_Top" );
        return true;
    }
    /// <summary>
    /// Multiplies by the screen-to-UI factor; UIToScreenPoint divides by it, so the two are
    /// inverses.
    /// </summary>
    public Vector2 ScreenToUIPoint(Vector2 spos) {
        return new Vector2(spos.x * UIToScreenScale.x, spos.y * UIToScreenScale.y);
    }
    public Vector2 UIToScreenPoint(Vector2 upos) {
        return new Vector2(upos.x / UIToScreenScale.x, upos.y / UIToScreenScale.y);
    }
    public Vector2 WorldToUIPoint(Vector3 wpos) {
        Vector2 sp = Camera.WorldToScreenPoint(wpos);
        return ScreenToUIPoint(sp);
    }

    void Update()
    {
        // Back goes to the current top window before this frame's queued events are processed.
        if ( Input.GetKeyDown ( KeyCode.Escape ) && TopWindow != null )
        {
            TopWindow.Back ();
        }
        WindowEventUpdate ();
    }

    /// <summary>
    /// The collections are static and outlive this instance, so they are emptied after Clear has
    /// closed and destroyed the cached windows.
    /// </summary>
    override protected void OnUninit()
    {
        Clear ();
        s_windowEventLst.Clear ();
        m_activeWindows.Clear ();
        mCacheWindows.Clear();
        base.OnUninit();
    }

    /// <summary>
    /// Falls back to Camera.current and keeps the result in the static field, so once it is
    /// non-null later reads return the same camera.
    /// </summary>
    public Camera Camera {
        get {
            if ( UICamera == null )
            {
                UICamera = Camera.current;
            }
            return UICamera;
        }
    }

    /// <summary>
    /// Holds the latest pending action for one window; a queue entry is overwritten rather than
    /// appended when the window changes again.
    /// </summary>
    private class WindowEvent
    {
		public Window win;
		public Window.WindowAction action;
		public WindowEvent ( Window win, Window.WindowAction action )
		{
			this.win = win;
			this.action = action;
		}
    }
    private static readonly List<WindowEvent> s_windowEventLst = new List<WindowEvent>();
    // window cache
    // 窗口加载从Awake改成Init，因为Awake不允许挂在别的窗口下
    static private readonly Dictionary< Type, Window > mCacheWindows = new Dictionary< Type, Window>();
    /// <summary>
    /// Holds the open windows in the order they were opened, with the top window last. It drives
    /// sorting, traversal and top-window selection.
    /// </summary>
    static private readonly List< Window > m_activeWindows = new List<Window>();
	/// <summary>
	/// Opening a window that is already listed moves it to the end, which makes it the top.
	/// </summary>
	static private void s_checkActiveWindow ( Window win, Window.WindowAction action )
	{
		if ( action == Window.WindowAction.Open )
		{
            if ( m_activeWindows.Contains ( win ) ) {
                m_activeWindows.Remove (win );
            }
			m_activeWindows.Add ( win );
		}
		else {
			if ( m_activeWindows.Contains ( win ) )
				m_activeWindows.Remove ( win );
		}
	}
    /// <summary>
    /// Bumps the change version so that TopWindow recomputes. The active list is updated even for
    /// UICloseBg and NoMsg windows, which are kept out of the queue. Entries merge per window: an
    /// open followed by a close in the same frame leaves one Close entry in the first entry's
    /// place.
    /// </summary>
    static public void AddWindowEvent ( Window win, Window.WindowAction action )
    {
        if ( win == null ) return;
        Change ();
		s_checkActiveWindow ( win, action );
		if ( win is UICloseBg )
		{
			return;
		}
        if ( win.NoMsg ) return;
        WindowEvent evt = null;
		bool bNew = true;
        for ( int i = 0; i<s_windowEventLst.Count; ++i )
        {
            evt = s_windowEventLst [i];
            if ( evt.win == win )
            {
                bNew = false;
                evt.action = action;
                break;
            }
        }
		if ( bNew ) {
            s_windowEventLst.Add ( new WindowEvent ( win, action ) );
		}
    }
    /// <summary>
    /// The spacing between neighbouring windows' orders, so each window gets its own band of ten.
    /// </summary>
    static private readonly int s_deltaOrder = 10;
    /// <summary>
    /// Returns before any sorting when nothing is queued, so orders change only on frames with
    /// events. After the loop, evt is the last entry that was sent, and its action decides how the
    /// top window is chosen.
    /// </summary>
    static public void WindowEventUpdate()
    {
		if ( null == MonoSingleton<WindowsRoot>.Instance ) return;
        if ( s_windowEventLst.Count == 0 ) return;
		s_sortActiveWindows ();

        WindowEvent evt = null;
        for ( int i = 0; i<s_windowEventLst.Count; ++i )
        {
            WindowEvent e = s_windowEventLst [i];
            if ( e.win.NoMsg ) continue;
            evt = e;
            if ( evt.action == Window.WindowAction.Open )
            {
				MessageCenter.Instance.SendMessage ( evt.win, "Window_Open" );
            }
            else {
				MessageCenter.Instance.SendMessage ( evt.win, "Window_Close" );
            }
        }

        // Clearing before the top-window step means a window opened from a Refresh or a Window_Top
        // handler is queued for the next frame.
        s_windowEventLst.Clear ();
		if ( evt != null ) {
            
            // After a close, the top is searched again in the active list, then refreshed and
            // announced. After an open, the window that opened becomes the top directly.
            if ( evt.action == Window.WindowAction.Close )
            {
                s_curTopWindow = s_getTopWindow();
                if ( null != s_curTopWindow )
				{
                    s_curTopWindow.Refresh ();
					MessageCenter.Instance.SendMessage ( s_curTopWindow, "Window_Top" );
				}
            } else {
				if ( !evt.win.NoMsg )
				{
					s_curTopWindow = evt.win;
					MessageCenter.Instance.SendMessage ( s_curTopWindow, "Window_Top" );
				}
            }
		}
    }

	/// <summary>
	/// First reopens the close background for the highest window that asks for one. Then it walks
	/// from the top, giving each window a descending order, disabling windows below a visible full
	/// window, and moving the background just under the highest visible non-full window that asks
	/// for it.
	/// </summary>
	static private void s_sortActiveWindows ()
	{
        // The background is closed first, so it stays closed when no active window has a CloseBg
        // mode; it is reopened with that window as its parameter.
        if ( null != m_closeBgWin ) {
            m_closeBgWin.Close ();
            TraverseWindows((win)=>{

                if ( win.CloseBg != Window.CloseBgMode.None )
                {
                    m_closeBgWin.Open ( win );
                    m_closeBgWin.SetOrder ( 0 );
                    return false;
                }
                return true;
            }, true );
        }
        // The count includes the background window itself, since opening it added it to the list,
        // so there is a slot for it. For example, with B at the bottom, A with CloseBg above it
        // and the background on top in the foreground layer, A gets 530, the background 520 and B
        // 510.
        int index = m_activeWindows.Count;
        int FullWinOrder = 0;
        int closeBgOrder = 0;
		TraverseWindows ( ( Window win ) =>
		{
            if ( win != m_closeBgWin )
            { 
    			int sortOrder = win.SetOrder ( index -- * s_deltaOrder );
                // FullWinOrder starts at 0, so nothing is hidden until a full window has been
                // seen. A window in a higher layer keeps an order above a lower-layer full window
                // and stays visible.
                if ( sortOrder < FullWinOrder )
    			{
    				win.setActive ( false );
    			}
    			else {
    				win.setActive ( true );
    				if ( win.FullWindow ){
    					FullWinOrder = sortOrder;
                    }
                    else if ( m_closeBgWin != null 
                              && win.CloseBg != Window.CloseBgMode.None
                              && sortOrder > closeBgOrder )
                    {
                        
                        closeBgOrder = sortOrder;
                        m_closeBgWin.CloseWin = win;
                        m_closeBgWin.m_layer = win.m_layer;
                        m_closeBgWin.SetOrder ( index-- * s_deltaOrder );
                    }
    			}
            }
			return true;
		}, true );
	}
    /// <summary>
    /// A handler that returns false stops the walk. Null or uninitialized entries are removed as
    /// they are met; the i-- keeps the bottom-up index on the next entry after a removal.
    /// </summary>
    static public void TraverseWindows ( TraverseWindowHandle h, bool fromTop )
    {
		if ( null == MonoSingleton<WindowsRoot>.Instance ) return;
        if ( h == null ) return;
        if ( fromTop )
        {
            for ( int i = m_activeWindows.Count - 1; i >= 0; --i )
            {
                Window win = m_activeWindows [ i ];
                if ( win == null || !win.Inited ) 
				{
					m_activeWindows.Remove ( win );
					continue;
				}
                if ( false == h ( win ) ) return;
            }
        }
        else {
            for ( int i = 0; i < m_activeWindows.Count; ++i )
            {
                Window win = m_activeWindows [ i ];
                if ( win == null || !win.Inited ) 
				{
					m_activeWindows.Remove ( win );
					i--;
					continue;
				}
                if ( false == h ( win ) ) return;
            }
        }
    }


    public delegate bool TraverseWindowHandle ( Window w );

    /// <summary>
    /// Each read goes through LoadWindow, so the first read loads and caches the background window.
    /// </summary>
    static private UICloseBg m_closeBgWin { get { return LoadWindow<UICloseBg> (); } }
    
	static private T s_getCacheWindow<T>() where T : Window
	{
		Type winType = typeof ( T );
		Window win = null;
		mCacheWindows.TryGetValue ( winType, out win );
		return win as T;
	}
    /// <summary>
    /// Returns the cached instance, or creates one from the UI resource named after the type. The
    /// new instance is parented under the root, initialized with UICamera and cached. Returns null
    /// when there is no root or no resource.
    /// </summary>
    static public T LoadWindow<T>() where T : Window
    {
		if ( null == MonoSingleton<WindowsRoot>.Instance ) return null;
        Window win = null;
        
        win = (Window) s_getCacheWindow<T>();
        if ( win == null )
        {
            Type winType = typeof ( T );
			var res = ResourceMgr.LoadUI( winType.Name );
			if (res == null)
				return null;
			win = GameObject.Instantiate( res ) as Window;
            win.transform.SetParent ( WindowsRoot.Instance.transform );
            win.Init(UICamera);
            mCacheWindows [ winType ] = win;
        }
        return win as T;
    }

    /// <summary>
    /// Incremented on every window event. TopWindow compares it with s_TopVersion to decide whether
    /// its cached answer is stale.
    /// </summary>
    static private long s_changeVersion = 0;
	static private void Change ()
	{
		s_changeVersion ++;
	}
    static private Window s_curTopWindow = null;
    /// <summary>
    /// Recomputes only when an event has come in since the last read. WindowEventUpdate also writes
    /// s_curTopWindow directly without touching the versions.
    /// </summary>
    static public Window TopWindow {
        get{
            if ( s_TopVersion < s_changeVersion ) {
                s_TopVersion = s_changeVersion;
                s_curTopWindow = s_getTopWindow();
            }
            return s_curTopWindow;
        }
    }
    static private long s_TopVersion = 0;
    
    /// <summary>
    /// Scans from the bottom and matches the exact runtime type only, so subclasses of T are not
    /// found.
    /// </summary>
    public static T GetOpened<T>() where T : Window
    {
        if ( null == MonoSingleton<WindowsRoot>.Instance ) return null;
        Type winType = typeof (T);
        foreach (Window w in m_activeWindows) {
            if (w == null)
                continue;
            if (w.GetType() == winType)
                return w as T;
        }
        return null;
    }
    
    /// <summary>
    /// Looks only at the cached instance of T, not at the active list.
    /// </summary>
    public static bool IsOpen<T>() where T : Window
    {
        if ( null == MonoSingleton<WindowsRoot>.Instance ) return false;
        Window win = s_getCacheWindow<T>();
        return ( win != null && win.IsOpen );
    }
    
    /// <summary>
    /// Returns the highest active window that is not the close background, not NoMsg, open and
    /// active, or null if there is none.
    /// </summary>
    static private Window s_getTopWindow ()
    {
        Window win = null;
        TraverseWindows ( ( Window w ) =>
        {
            if ( w != null && !(w is UICloseBg) 
                && !w.NoMsg 
                && w.IsOpen 
                && w.gameObject.activeSelf )
            {
                win = w;
                return false;
            }
            return true; 
        }, true );

        return win;
    }
    /// <summary>
    /// Reuses an already open instance before loading one. Any exception is logged and turned into
    /// null.
    /// </summary>
    static private T m_preOpen<T> () where T : Window
    {
        try {
        if ( null == MonoSingleton<WindowsRoot>.Instance ) return null;
        
        T win = GetOpened<T>();
        if ( win != null ) return win;

        win = LoadWindow<T> ();
        if ( win == null ) return null;
        
        return win;
        } catch ( Exception e ) {
            Debug.LogException ( e );
            return null;
        }
	}

    /// <summary>
    /// Returns null when loading fails or when OnOpen rejects the parameters, because IsOpen then
    /// stays false.
    /// </summary>
    static public T Open<T> ( params object [] param ) where T : Window
    {
        T win = m_preOpen<T>();
        if ( win != null )
        {
            win.Open ( param );
            if ( win.IsOpen ) {
                return win;
            }
        }
		return null;
    }

    /// <summary>
    /// Returns true whenever a cached instance exists, even if it was not open and Close therefore
    /// did nothing.
    /// </summary>
    static public bool Close<T>() where T : Window
    {
		try{
		if ( null == MonoSingleton<WindowsRoot>.Instance ) return false;
        T win = s_getCacheWindow<T>();
		if ( win == null ) return false;
        win.Close (); 
        return true;
		} catch ( Exception e ) {
			Debug.LogException ( e );
            return false;
		}
    }
    static public bool Close ( Window win )
    {
        try{
        if ( win == null ) return false;
        win.Close ( ); 
        return true;
        } catch ( Exception e ) {
            Debug.LogException ( e );
            return false;
        }
    }

    /// <summary>
    /// Removes each window from the top before closing it, so the list shrinks every pass even
    /// though Close also looks the window up.
    /// </summary>
    static public void CloseAll()
    {
        try {
        if ( null == MonoSingleton<WindowsRoot>.Instance ) return ;
        while ( m_activeWindows.Count > 0 ) 
        {
			int endIndex = m_activeWindows.Count - 1;
            Window win = m_activeWindows [endIndex];
            m_activeWindows.RemoveAt ( endIndex );
            if ( win != null ) win.Close ( );
        } } catch ( Exception e )
        {
			Debug.LogException ( e );
        }
    }





    /// <summary>
    /// Closes the window first only if it is open, then calls the base Destroy; exceptions are
    /// logged and give false.
    /// </summary>
    static public bool Destroy<T>() where T : Window
    {
        try {
        T win = s_getCacheWindow<T>();
        if ( win == null || null == MonoSingleton<WindowsRoot>.Instance ) 
        {
            return false;
        }
        if ( m_activeWindows.Contains ( win ) )
        {
            win.Close (); 
        }
        win.Destroy (); 
        return true;
        } catch ( Exception e ) {
			Debug.LogException ( e );
            return false;
        }
    }
    /// <summary>
    /// Removes the window from the active list before closing it, then destroys it.
    /// </summary>
    static public bool Destroy ( Window win )
    {
        
        try {
        if ( win == null || null == MonoSingleton<WindowsRoot>.Instance ) 
        {
            return false;
        }
        if ( m_activeWindows.Contains ( win ) )
		{
			m_activeWindows.Remove ( win );
            win.Close (); 
		}
        win.Destroy (); 
        return true;
        } catch ( Exception e ) {
			Debug.LogException ( e );
            return false;
        }
    }
    /// <summary>
    /// Closes and destroys every cached window, then empties both collections.
    /// </summary>
    static public void Clear()
    {
      try {
		if ( null == MonoSingleton<WindowsRoot>.Instance ) return;
        foreach ( var one in mCacheWindows.Values )
        {
            if ( one == null ) continue;
            if ( m_activeWindows.Contains ( one ) )
            {
                one.Close (); 
            }
            one.Destroy (); 
        }
		m_activeWindows.Clear ();
        mCacheWindows.Clear ();
      } catch ( Exception e )        {
			Debug.LogException ( e );
      }
    }
}
