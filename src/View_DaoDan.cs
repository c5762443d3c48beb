/*
 * Plays the goods-use animation, then, when it ends, hides it and starts 20 dao flights on the
 * main UI toward GetElixirPos(2). Each flight carries an equal share of the effect's result, and
 * the callback runs after all flights have started.
 */
using System;
using UnityEngine;

// 带动画, 多次飞出, 每次飞出指定比例数量的道
public class View_DaoDan : IGoodsEffectView
{
	private Transform m_transform;
	private View_UseGoods m_view;
	private Action m_endcallback;
	private int show_count = 20;
	XNumber m_dao = 0;

	public View_DaoDan()
	{
		GameObject root = GameObject.Find("View_DaoDan");
		if (root == null)
		{
			root = new GameObject("View_DaoDan");
			root.transform.position = new Vector3(0, 18, -850);
			m_transform = root.transform;

			View_UseGoods view = ResourceMgr.Load<View_UseGoods>("Package/Prefabs/UIElement/UseGoodsView");
			if (view != null)
				m_view = GameObject.Instantiate<View_UseGoods>(view);
			if (m_view != null)
			{
				m_view.Init();
				m_view.OnAniEnd = m_showFlyDao;
				m_view.transform.parent = m_transform;
				m_view.transform.localPosition = Vector3.zero;
			}
		}
		else
		{
			m_transform = root.transform;
			m_view = m_transform.GetComponentInChildren<View_UseGoods>(true);
			if (m_view != null)
				m_view.OnAniEnd = m_showFlyDao;
		}
	}

	void m_showFlyDao()
	{
		m_view.gameObject.SetActive(false);
		UIMain main = WindowsRoot.GetOpened<UIMain>();
		// If the main UI isn't open, no flights start and the callback isn't run.
		if (main == null)
			return;

		Vector3 posTarget;
		MainScene scene = SceneMgr.Instance.Current as MainScene;
		posTarget = scene.SceneView.GetElixirPos(2);
		for (int i = 0; i < show_count; i++)
		{
			main.FlyDao(posTarget, m_dao);
		}

		if (m_endcallback != null)
		{
			m_endcallback();
		}
	}

	public void Play(GoodsItem goods, EffectInfo eff, System.Action cb)
	{
		// With no view the call returns without running cb.
		if (m_view == null || m_transform == null)
			return;
		m_view.Show(goods);
		// Share per flight: e.g. Result 100 over 20 flights gives 5 each.
		m_dao = eff.Result / show_count;
		m_endcallback = cb;
	}
}
