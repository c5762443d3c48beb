/*
 * Pools up to 200 trail objects and flies each along a quadratic Bezier curve from a start point
 * to an end point over a given time, then runs a callback. The singleton Instance creates its host
 * object under the game object on first access and sets Root, where pooled trails are parented.
 * Fly takes the next slot in a ring, creating its trail on first use, and marks it playing.
 * OnUpdate moves every playing slot each frame and finishes those whose time has run out. Stop
 * resets all slots without running their callbacks.
 */
using System;
using UnityEngine;


public class FlyExpView : UpdateBehaviour
{

	/// <summary>
	/// Per-slot state: time counts down from Length, and IsPlaying keeps the slot from being reused
	/// mid-flight.
	/// </summary>
	public class AniInfo
	{
		public int id;
		public TrailRenderer trail;
		public BezierCurve2Agent curve;
		public SpriteRenderer Image;
		public float time;
		public float Length;
		public Action callback;
		public bool IsPlaying;
		public void SetColor(Color c)
		{
			// Alpha is forced to 0.3 whatever the passed color holds.
			c.a = 0.3f;
			if(trail != null) trail.startColor = c;
			if(Image != null) Image.color = c;
		}
	}
	
	private static FlyExpView _instance;
	private static AniInfo[] _anis = new AniInfo[200];
	private static TrailRenderer m_aniProfab = null;
	public static FlyExpView Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("_FlyExpView");
				go.transform.SetParent(Game.Instance.transform);
				_instance = go.AddComponent<FlyExpView>();
				Root = go.transform;
			}
			
			return _instance;
		}
	}

    private float _maxWidth;

	public Camera Camera
	{
		set
		{
			if (value == null)
				return;
			// Stores the world-space vertical span between the screen's bottom-left and top-right
			// corners; a null camera keeps the previous value.
			Vector2 vec1 = value.ScreenToWorldPoint(new Vector2(0, 0));
			Vector2 vec2 = value.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
            _maxWidth = vec2.y - vec1.y;
		}
	}
	
	private static AniInfo m_createAni(int id)
	{
		// The prefab is loaded once and cached; if loading fails, null is returned and Fly returns
		// null too.
		if (m_aniProfab == null)
			m_aniProfab = ResourceMgr.Load<TrailRenderer>("Package/Prefabs/ExpFly");
		if (m_aniProfab == null)
			return null;
		AniInfo spobj = new AniInfo();
		TrailRenderer obj = UnityEngine.GameObject.Instantiate<TrailRenderer>(m_aniProfab);
		spobj.trail = obj;
		SpriteRenderer iamge = obj.transform.GetComponent<SpriteRenderer>();
		obj.transform.parent = Root;
		obj.gameObject.SetActive(false);
		spobj.id = id;
		spobj.Image= iamge;
		return spobj;
	}

    public static Transform Root;

    //动画的宽度因子，两控制点相对起点和终点在垂直线上的偏移
    private int _sideFactor = 1;
    public AniInfo Fly(float time, Vector3 start, Vector3 end, Action callback)
    {
        return Fly(time, start, end, true, callback);
	}
    //playAudio 是否要播放动画跟随的音效
    public AniInfo Fly(float time, Vector3 start, Vector3 end, bool playAudio, Action callback)
    {
        return Fly(time, start, end, 1, playAudio, callback);
    }

    public AniInfo Fly(float time, Vector3 start, Vector3 end, float widthFactor, bool playAudio, Action callback)
	{
        // Slots are taken round-robin: starting from -1, the first call uses slot 0, and after
        // slot 199 it wraps back to 0. If the chosen slot is still playing, the call returns null
        // rather than searching for another.
        m_curAniId++;
        if (m_curAniId == _anis.Length)
        {
            m_curAniId = 0;
        }
        AniInfo ani = _anis[m_curAniId];
        if (ani == null)
        {
            ani = m_createAni(m_curAniId);
            if (ani == null)
            {
                return null;
            }
            _anis[m_curAniId] = ani;
        }
        if (ani.IsPlaying)
        {
            return null;
        }
        ani.Length = time;
        ani.time = time;
        ani.callback = callback;
        // Control point: half the start-to-end vector, scaled by widthFactor, turned -90 degrees
        // about z and added to the midpoint. E.g. start (0,0), end (4,0), factor 1: (2,0) turns to
        // (0,-2), giving (2,-2).
        var elbow = end - start;
        elbow = elbow * 0.5f * widthFactor;
        elbow = Quaternion.Euler(0f, 0f, -90f) * elbow;

        elbow = (start + end) * 0.5f + elbow;
        elbow.z = end.z;
        ani.curve = new BezierCurve2Agent(start, elbow, end);

        if (ani.trail != null)
        {
            // Removes trail points left from an earlier flight of this slot.
            ani.trail.Clear();
            ani.trail.gameObject.SetActive(true);
        }
        ani.IsPlaying = true;

        if (playAudio && ani.trail != null)
        {
            GameAudio audio = ani.trail.gameObject.GetComponent<GameAudio>();
            audio.Play();
        }
        
        return ani;
	}

    protected override void OnUpdate(float time)
    {
        for (int i = 0; i < _anis.Length; i++)
        {
            var ani = _anis[i];
            if (ani == null)
                continue;
            if (ani.IsPlaying)
            {
                // A slot finishes on the frame after its time reaches zero: the callback runs
                // first, then the trail is hidden. A zero time finishes on the first update
                // without dividing by Length.
                if (ani.time <= 0f)
                {
                    if (ani.callback != null)
                    {
                        ani.callback();
                    }
                    ani.callback = null;
                    ani.IsPlaying = false;
                    ani.trail.Clear();
                    ani.trail.gameObject.SetActive(false);
                }
                else
                {
                    ani.time -= time;
                    if (ani.time < 0)
                    {
                        ani.time = 0;
                    }

                    // Eased progress: with Length 1 and 0.5 left, t = 1 - 0.5^0.8 ≈ 0.43, so
                    // motion starts slower than linear and speeds up near the end.
                    float t = 1- Mathf.Pow(ani.time / ani.Length,0.8f);
                    Vector3 pos = ani.curve.Pos(t);
                    ani.trail.transform.position = pos;
                }
            }
        }

    }

    private int m_curAniId = -1;
	
	public void Stop()
	{
        for (int i = 0; i < _anis.Length; i++)
        {
            var ani = _anis[i];
            if (ani == null)
                continue;
            // Unlike finishing in OnUpdate, pending callbacks are dropped without being called.
            ani.time = 0;
            ani.IsPlaying = false;
            ani.trail.Clear();
            ani.trail.gameObject.SetActive(false);
            ani.callback = null;
        }
    }
}
