/*
 * Plays the goods-use animation, then sends 20 trail objects into the target position given by
 * GetElixirPos(1). Play shows the goods view and places the objects on a circle of radius 12
 * around the target. When the view's animation ends, m_end hides the view, runs the callback and
 * flies each object into the target.
 */
using System;
using UnityEngine;

public class View_DaHuanDan : IGoodsEffectView
{
	private Transform m_transform;
	private Transform[] m_qiAnis;
	private View_UseGoods m_view;
	private int show_count = 20;
	private System.Action m_cb;

	/// <summary>
	/// A root already in the scene is reused, with its view and objects found among its children;
	/// otherwise the root, the goods view and the 20 trail objects are created.
	/// </summary>
	public View_DaHuanDan()
	{
		m_qiAnis = new Transform[show_count];
		GameObject root = GameObject.Find("View_DaHuanDan");
		if (root == null)
		{
			root = new GameObject("View_DaHuanDan");
			root.transform.position = new Vector3(0, 18, -850);
			m_transform = root.transform;

			View_UseGoods view = ResourceMgr.Load<View_UseGoods>("Package/Prefabs/UIElement/UseGoodsView");
			if (view != null)
				m_view = GameObject.Instantiate<View_UseGoods>(view);
			if (m_view != null)
			{
				m_view.Init();
				m_view.OnAniEnd = m_end;
				m_view.transform.parent = m_transform;
				m_view.transform.localPosition = Vector3.zero;
			}

			// 创建气团
			Transform ani = ResourceMgr.LoadPrefab<Transform>("ExpFly");
			if (ani == null)
				return;
			for (int i = 0; i < show_count; i++)
			{
				Transform newAni = GameObject.Instantiate<Transform>(ani);
				newAni.transform.SetParent(m_transform);
				newAni.gameObject.SetActive(false);
				// Names 0 to 19 let the reuse branch below find each object again.
				newAni.name = i.ToString();
				m_qiAnis[i] = newAni;
			}
		}
		else
		{
			m_transform = root.transform;
			m_view = m_transform.GetComponentInChildren<View_UseGoods>(true);
			if (m_view != null)
				m_view.OnAniEnd = m_end;

			for (int i = 0; i < show_count; i++)
			{
				Transform ani = m_transform.Find(i.ToString());
				if (ani != null)
				{
					ani.gameObject.SetActive(false);
					m_qiAnis[i] = ani;
				}
			}
		}
	}

	void m_end()
	{
		MainScene scene = SceneMgr.Instance.Current as MainScene;
		Vector3 posTarget = Vector3.zero;
		if (scene != null)
			posTarget = scene.SceneView.GetElixirPos(1);
		if (m_view != null)
			m_view.gameObject.SetActive(false);
		// The field is cleared before the call, so a Play made inside cb keeps its new callback.
		System.Action cb = m_cb;
		m_cb = null;
		if (cb != null)
			cb();
		// 气团往目标位置飞
		if (m_qiAnis == null)
			return;
		for (int i=0; i< m_qiAnis.Length; i++)
		{
			Transform item = m_qiAnis[i];
			if (item == null)
				continue;
			// Each object flies for a random 0.1 to 0.3 seconds from where it stands toward the
			// target, shrinking from scale 3 to 1, and is hidden once the rate reaches 1.
			float time = (UnityEngine.Random.value)*0.2f + 0.1f;
        	XTimeToDoBehaviour tb = XTimeToDoBehaviour.Attach(item);
			tb.StopAll();
        	Vector3 startPos = item.position;
			tb.TimeAction((process) =>
			{
				if (item == null)
					return;
				if (process.Rate >= 1)
				{
					item.gameObject.SetActive(false);
				}
				else
				{
					var pos = Vector3.Lerp(startPos, posTarget, process.Rate);
					var scal = Vector3.Lerp(Vector3.one * 3, Vector3.one, process.Rate);
					item.position = pos;
					item.localScale = scal;
				}
			}, 0, 0, time);
      	}
		
	}
	
	public void Play(GoodsItem goods, EffectInfo eff, System.Action cb)
	{
		if (m_view == null || m_transform == null)
		{
			// Without the view no animation can end, so cb is run at once.
			if (cb != null)
				cb();
			return;
		}
		MainScene scene = SceneMgr.Instance.Current as MainScene;
		Vector3 posTarget = scene.SceneView.GetElixirPos(1);
		Vector3 selfpos = m_transform.transform.position;
		m_cb = cb;
		m_view.Show(goods);
		for (int i=0; i< show_count; i++)
		{
			Transform item = m_qiAnis[i];
			if (item == null)
				continue;
			// Integer math gives 18-degree steps; e.g. i=5: r=90, x=-12, y=0, so the object sits
			// 12 units left of the target, turned to 270 degrees.
			float r = i*360 / show_count;
		    float Radius = 12f;
			// 计算x坐标
		    float x = Mathf.Sin(r* Mathf.Deg2Rad) * -Radius;
		    // 计算y坐标
		    float y = Mathf.Cos(r * Mathf.Deg2Rad) * Radius;
		    item.transform.position = posTarget + new Vector3(x, y, 1f);
			item.transform.localScale = new Vector3(3, 3, 1);
			item.transform.localEulerAngles = new Vector3(0, 0, r+180);
			TrailRenderer tr = item.GetComponentInChildren<TrailRenderer>();
			if (tr != null)
				tr.Clear();
        	item.gameObject.SetActive(true);
        }
	}
}
