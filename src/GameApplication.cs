using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The root of the first scene: starts Lua, the clock, the UI camera, the services and the game,
/// and turns screen touches into the game's tap and drag messages.
/// </summary>
public class GameApplication : MonoBehaviour
{
    public static GameApplication Instance { get; private set; }

    /// <summary>
    /// Set when the cloud user signed in; the game then starts from the cloud save.
    /// </summary>
    public static bool IsWebUserLogin = false;

    /// <summary>
    /// The camera of the battle scenes, off while no fight is shown.
    /// </summary>
    public Camera SceneCamera;

    public AudioClip Audio_UITap;

    public event Action<Vector2> OnScreenTap;

    /// <summary>
    /// The client's version code; a save written by a newer client won't load.
    /// </summary>
    public int GameVersion
    {
        get { return AppliactionUtils.GetVersionCode(); }
    }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
        // WindowsRoot reads the UI camera when it initialises.
        WindowsRoot.UICamera = Camera.main;
        if (SceneCamera == null)
        {
            GameObject go = new GameObject("SceneCamera");
            go.transform.SetParent(transform);
            SceneCamera = go.AddComponent<Camera>();
            go.SetActive(false);
        }
    }

    void Start()
    {
        Singleton<Lua>.Instance.Init(null);
        DateTimeManager.Start();
        MessageCenter.Instance.RegisterMessage("Screen_SimpleTap");
        MessageCenter.Instance.RegisterMessage("Screen_SimpleDrag");
        Singleton<GameCommands>.Instance.Init(null);
        CommonGameServer.UserLoginSucceeded += () => { IsWebUserLogin = true; Game.OnWebUserLogin(true); Archive.OnCloudLogin(); };
        CommonGameServer.UserLoginFailed += () => { IsWebUserLogin = false; Game.OnWebUserLogin(false); };
        CommonGameServer.Init();
        AnalyticsAgent.Instance.Init();
        Game.Instance.Init();
        StartCoroutine(m_restartWhenLoaded());
    }

    /// <summary>
    /// The save loads in Game.Init (from the cloud it may take a while); its callback fills the
    /// loading bar, and then the game starts.
    /// </summary>
    IEnumerator m_restartWhenLoaded()
    {
        while (GameLoading.Instance.Percent < 1f)
            yield return null;
        Game.Instance.RestartGame();
    }

    /// <summary>
    /// Drops the tap listeners of the game that ran before a restart.
    /// </summary>
    public void ResetEvent()
    {
        OnScreenTap = null;
    }

    /// <summary>
    /// A tap at screen point (x, y), origin bottom left.
    /// </summary>
    public void Tap(float x, float y)
    {
        Vector2 pos = new Vector2(x, y);
        GameObject go = m_pick(pos);
        MessageCenter.Instance.SendMessage(pos, "Screen_SimpleTap", go);
        if (OnScreenTap != null)
            OnScreenTap(pos);
        if (!m_covered())
            HedgehogTeam.EasyTouch.EasyTouch.RaiseTap(pos);
    }

    /// <summary>
    /// Whether an open window covers the scene: a full window, or one over the shared close
    /// background. On a device the touch lands on it, so the scene's gestures (EasyTouch) don't get
    /// it; a scene's own window (UIScene over the XueYu map, UIFight over the tap fight) is neither.
    /// </summary>
    static bool m_covered()
    {
        bool covered = false;
        WindowsRoot.TraverseWindows(win => !(covered = win.FullWindow || win.CloseBg != Window.CloseBgMode.None), true);
        return covered;
    }

    /// <summary>
    /// A finger drawn from (x1, y1) to (x2, y2), origin bottom left. The drag messages carry the
    /// position with its origin top left, as their listeners read it.
    /// </summary>
    public void Drag(float x1, float y1, float x2, float y2)
    {
        Vector2 from = new Vector2(x1, y1);
        Vector2 to = new Vector2(x2, y2);
        GameObject go = m_pick(from);
        const int steps = 10;
        for (int i = 0; i <= steps; i++)
        {
            Vector2 pos = Vector2.Lerp(from, to, (float)i / steps);
            MessageCenter.Instance.SendMessage(new Vector2(pos.x, Screen.height - pos.y), "Screen_SimpleDrag", go);
        }
        HedgehogTeam.EasyTouch.EasyTouch.RaiseDrag(from, to);
    }

    /// <summary>
    /// The deepest active object of the topmost open window whose rect holds the point, or null.
    /// </summary>
    GameObject m_pick(Vector2 pos)
    {
        GameObject hit = null;
        WindowsRoot.TraverseWindows(win =>
        {
            hit = m_pick(win.transform, pos);
            return hit == null;
        }, true);
        return hit;
    }

    static GameObject m_pick(Transform t, Vector2 pos)
    {
        if (!t.gameObject.activeInHierarchy)
            return null;
        for (int i = t.childCount - 1; i >= 0; --i)
        {
            GameObject go = m_pick(t.GetChild(i), pos);
            if (go != null)
                return go;
        }
        RectTransform rt = t as RectTransform;
        return rt != null && RectTransformUtility.RectangleContainsScreenPoint(rt, pos, WindowsRoot.UICamera) ? t.gameObject : null;
    }
}
