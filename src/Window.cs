/*
 * Gives each UI screen a camera-space Canvas with a managed lifecycle. Init sets up the canvas and
 * scaler and hides the window. Open and Close show or hide it, run the virtual OnOpen and OnClose
 * hooks, fire one-shot callbacks and queue the change with WindowsRoot, which later sets canvas
 * orders through SetOrder. setActive keeps the canvas enabled state and the graphic raycast
 * registration in step with visibility. Optional UIUpdate calls run at UpdateRate in real time,
 * and helper methods convert between world, screen and UI coordinates using WindowsRoot's scales.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(CanvasScaler))]
[RequireComponent(typeof (GraphicRaycaster))]
public class Window : UIBehaviour {
    /// <summary>
    /// WindowsRoot treats any value other than None as a request to place the shared
    /// close-background window just below this one.
    /// </summary>
    public enum CloseBgMode
    {
        None,
        JustBg,
        CloseTop,
    }

    /// <summary>
    /// When true, Close destroys the GameObject immediately, after the close callbacks have run.
    /// </summary>
    public bool DestroyAfterClose = false;
    /// <summary>
    /// While visible, a full window makes WindowsRoot hide the windows visited after it whose sort
    /// order is lower than its own.
    /// </summary>
    public bool FullWindow = false;
    /// <summary>
    /// Keeps the window out of the open, close and top messages and out of top-window selection,
    /// though it still joins the active list.
    /// </summary>
    public bool NoMsg = false;
    private bool m_isOpen = false;

    /// <summary>
    /// Values are base sorting orders. SetOrder adds an offset to them, so a Forgeground window
    /// with offset 30 gets order 530.
    /// </summary>
    public enum WindowLayer
    {
        Background = 0,     // base window
        Forgeground = 500,  // most window
        TopMost = 1000,     // topmost window
        FlyTips = 1500,     // fly tips
    }
    public WindowLayer m_layer = WindowLayer.Forgeground;
	
	public enum WindowAction
	{
		Open,
		Close,
	}

    protected Canvas m_canvas = null;

    public int Order{
        get { return m_canvas.sortingOrder; }
    }

    /// <summary>
    /// Receives the final sorting order after each SetOrder, so subclasses can react to the new
    /// order.
    /// </summary>
    virtual protected void OnOrder ( int o ){}
  
    public int SetOrder ( int offset )
    {
        int sortOrder = (int)m_layer + offset;
        m_canvas.sortingOrder = sortOrder;
        OnOrder ( sortOrder );
        return sortOrder;
    }

    public CloseBgMode CloseBg = CloseBgMode.None;

    /// <summary>
    /// A value of -1 turns periodic updates off; a positive value is the number of seconds between
    /// UIUpdate calls.
    /// </summary>
    private float m_updateDeltaTime = -1f;
    protected float UpdateDeltaTime {
        get { return m_updateDeltaTime; }
    }
    /// <summary>
    /// Setting 4 stores 0.25 s, and reading gives back floor(1/0.25) = 4. Setting 0 or a negative
    /// value turns updates off, and the property then reads 0.
    /// </summary>
    public int UpdateRate {
        get
        {
            if ( m_updateDeltaTime < 0f ) return 0;
            return Mathf.FloorToInt ( 1f/m_updateDeltaTime );
        }
        set
        {
            if ( value <= 0 ) m_updateDeltaTime = -1f;
            else m_updateDeltaTime = 1f/value;
        }
    }
    public bool IsOpen
    {
        get { return m_isOpen;}
    }

	public float UnityInUIScale{
		get;
		private set;
	}
    /// <summary>
    /// Must run before Order, SetOrder or setActive, since it fetches the canvas they use. A
    /// matchWidthOrHeight of 0 scales by width only, which matches WindowsRoot's width-based
    /// screen-to-UI factor. The return value is the base class's Inited flag.
    /// </summary>
    public bool Init( Camera rendererCamera )
    {
        name = GetType().Name;
        Layer.SetLayer ( gameObject, "UI" );
        m_canvas = GetComponent<Canvas>();
        m_canvas.renderMode = RenderMode.ScreenSpaceCamera;
        m_canvas.worldCamera = rendererCamera;
        m_canvas.sortingLayerName = "UI";
        m_canvas.sortingOrder = (int)m_layer;
        CanvasScaler cs = GetComponent<CanvasScaler>();
        cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        cs.referenceResolution = WindowsRoot.Instance.WindowSize;
        cs.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        cs.matchWidthOrHeight = 0.0f;
		// Holds the reciprocal of the transform's x scale at this moment. A zero scale would give
		// float infinity.
		UnityInUIScale = (1f/transform.localScale.x);
        // A newly initialized window starts hidden; only Open shows it.
        setActive ( false );
        return Inited;
    }

    /// <summary>
    /// Closing on uninit runs OnClose and the callbacks only if the window is open, because Close
    /// returns at once otherwise.
    /// </summary>
    protected override void OnUninit()
    {
        base.OnUninit();
        Close ();
    }
    /// <summary>
    /// Both callbacks are one-shot and are cleared after they are invoked, so they must be set
    /// again before each Open or Close that should fire them.
    /// </summary>
    public Action OnOpenAction = null;
    public Action OnCloseAction = null;


    public void Open()
    {
        Open ( null );
    }
	/// <summary>
	/// Returns null for a null array or an index outside the array, so OnOpen can read optional
	/// parameters; GetParamAt(new object[]{5}, 1) gives null.
	/// </summary>
	protected object GetParamAt ( object[] ps, int at = 0 )
	{
		if ( ps!=null && at >=0 && at < ps.Length ) return ps [ at ];
		return null;
	}

    /// <summary>
    /// The base Init must succeed first. The window is made active before OnOpen so the hook sees
    /// active children. A false result from the hook hides the window again and logs an error.
    /// Calling Open on a window that is already open runs OnOpen again and moves the window to the
    /// top.
    /// </summary>
    public void Open ( params object[] param )
    {
        if ( !Init() ) return;

        setActive ( true );
        m_isOpen = OnOpen ( param );
        if ( m_isOpen ){
			WindowsRoot.AddWindowEvent ( this, WindowAction.Open );
			if ( OnOpenAction != null ) {
                OnOpenAction.Invoke ();
                OnOpenAction = null;
            }
            // Refreshes again after OnOpen so that OnRefresh sees the state the hook set up; the
            // refresh inside setActive ran before the hook.
            Refresh ();
        }
        else {
            setActive ( false );
            Debug.LogError("open window error : "+ name );
        }
    }

    public void Close()
    {
        // Repeated Close calls do nothing, and so does closing a window that never opened
        // successfully.
        if ( m_isOpen == false ) return;
        
        setActive  ( false );
        OnClose ();
        m_isOpen = false;
		WindowsRoot.AddWindowEvent ( this, WindowAction.Close );
		if ( OnCloseAction != null ) {
            OnCloseAction.Invoke ();
            OnCloseAction = null;
        }
        // The object is destroyed only after the callbacks, so handlers can still reach it.
        if ( DestroyAfterClose ){
            if ( null != gameObject ) {
                DestroyImmediate (gameObject);
            }
        }
    }

    /// <summary>
    /// WindowsRoot calls this on the current top window when Escape is pressed; by default it does
    /// nothing.
    /// </summary>
    public void Back (){
        OnBack ();
    }

    virtual protected bool OnOpen ( object[] param ) { return true; }
    virtual protected void OnClose (){}
    virtual protected void OnBack (){}
    virtual protected void OnRefresh () {}
    public void Refresh ()
    {
        OnRefresh ();
    }

    /// <summary>
    /// Reads false for a window that is open but whose canvas was disabled by the sort for lying
    /// under a full window.
    /// </summary>
    public bool IsVisible {
        get {
            return IsOpen 
            && gameObject.activeSelf 
            && m_canvas.enabled;
        }
    }

    /// <summary>
    /// Does nothing when there is no canvas or when the canvas already has the requested state, so
    /// repeated calls do not refresh again. On hide, every child Graphic is removed from the canvas
    /// graphic registry that GraphicRaycaster reads. On show, only the graphics that are inactive
    /// or are not raycast targets are removed.
    /// </summary>
    public override void setActive(bool value)
    {
        if ( m_canvas != null 
            && null != m_canvas && m_canvas.enabled != value)
        {
            if ( value == false )
            {
                var graphics = gameObject.GetComponentsInChildren<Graphic>();
                for ( int i = 0; i < graphics.Length; ++i)
                {
                    UnityEngine.UI.GraphicRegistry.UnregisterGraphicForCanvas ( m_canvas, graphics[i] );
                }
            }
            else {
                var graphics = gameObject.GetComponentsInChildren<Graphic>();
                for ( int i = 0; i < graphics.Length; ++i)
                {
                    if ( !graphics[i].gameObject.activeSelf 
                        || !graphics[i].raycastTarget
                     )
                    UnityEngine.UI.GraphicRegistry.UnregisterGraphicForCanvas
                        ( m_canvas, graphics[i] );
                }

            }
            m_canvas.enabled = value;
            // Active before Refresh, so a reopened window refreshes with active children (as Open says).
	        base.setActive ( value );
            if ( value ){
                Refresh ();
            }
        }

    }
	
    // convert ui method
    public Vector2 UISize {
        get{
            RectTransform rt = transform as RectTransform;
            return rt.rect.size;
        }
    }
    // 世界坐标转UI坐标
    public Vector2 WorldToUIPoint ( Vector3 wpos )
    {
        Vector2 up = Vector2.zero;
        if ( null != m_canvas.worldCamera )
        {
            Vector3 spos = m_canvas.worldCamera.WorldToScreenPoint ( wpos );
            up = WindowsRoot.Instance.ScreenToUIPoint( spos );
        }
        return up;
    }
    // 对象世界坐标转UI坐标
    public Vector2 ObjectUIPos ( GameObject item )
    {
        // A null item gives zero, the same result as a canvas without a camera.
        if ( item == null ) return (Vector3.zero);
        return WorldToUIPoint ( item.transform.position );
    }
    // UI 坐标转世界
    public Vector2 UIToWorldPoint( Vector2 pos, RectTransform uiItem )
    {
        Vector3 worldPos = Vector3.zero;
		if ( null != m_canvas.worldCamera )
		{
            RectTransform ut = uiItem;
            if ( ut == null ) ut = transform as RectTransform;
			Vector2 uiCenter = WorldToUIPoint( ut.position );
			pos += uiCenter;
            Vector2 sScale = WindowsRoot.Instance.UIToScreenPoint( pos );
			worldPos = Camera.main.ScreenToWorldPoint( sScale ); 
		}
        return worldPos;
    }
    virtual protected void UIUpdate(){}

    /// <summary>
    /// Uses real time, so Time.timeScale has no effect. With a 0.25 s delta, UIUpdate runs at most
    /// four times a second, and the next due time is measured from this call.
    /// </summary>
    void Update(){
        if ( m_updateDeltaTime <= 0 ) return;
        if ( Time.realtimeSinceStartup < m_nextUpdateTime ) return;
        m_nextUpdateTime = Time.realtimeSinceStartup + m_updateDeltaTime;
        UIUpdate();
    }

    float m_nextUpdateTime = 0f;
}

public class WindowsHelper : MonoSingleton<WindowsHelper>
{
	override protected bool OnInit ()
	{
		base.OnInit ();
		MessageCenter.Instance.AddListener ( "Screen_SimpleTap", m_UITapHelper );
		return true;
	}
	/// <summary>
	/// Expects the first message parameter to be the tapped GameObject. The sound plays only when
	/// that object has a raycast-target Graphic and a tap clip is set.
	/// </summary>
	void m_UITapHelper ( GameMessage msg )
	{
		GameObject obj = msg.Param [ 0 ] as GameObject;
		if ( obj == null ) return;

		Graphic gq = obj.GetComponent<Graphic> ();
		if ( gq != null && gq.raycastTarget ) {
            if ( GameApplication.Instance.Audio_UITap != null )
			{
			    GameAudio au = gameObject.SafeAddComponent<GameAudio>();
                au.Play ( GameApplication.Instance.Audio_UITap );
			}
		}
	}
}
