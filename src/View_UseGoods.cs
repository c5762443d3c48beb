/*
 * Component that shows a goods icon and plays its SanShine animation, reporting the animation's
 * end through OnAniEnd.
 */
using System;
using UnityEngine;

// 使用道具的界面
// 动画+道具的图片
public class View_UseGoods : ToBehaviour
{
	public Action OnAniEnd;
	public View_UseGoods() { }

	public SpriteRenderer Icon { get; private set; }
	public XYZAnimation Ani { get; private set; }

	public void SetLayer(string layer, int order)
	{
		Layer.SetLayer(gameObject, layer);
		if (Icon != null)
		{
			Icon.sortingLayerName = layer;
			Icon.sortingOrder = order;
		}
		if (Ani)
		{
			Ani.SetSortingLayerName(layer);
			Ani.SetSortingOrder(order);
		}
	}

	protected override bool OnInit()
	{
		Icon = transform.GetChild<SpriteRenderer>("Icon");
		Ani = transform.GetChild<XYZAnimation>("SanShine");
		if (Ani != null)
		{
			Ani.AutoPlay = false;
			// OnAniEnd fires once and is then cleared, so owners must set it again before the next
			// play.
			Ani.OnEndCallback = () =>
			{
				if (OnAniEnd != null)
				{
					OnAniEnd();
					OnAniEnd = null;
				}
			};
		}
		// Init fails unless both the Icon and SanShine children exist.
		return Icon != null && Ani != null;
	}

	public void Show(GoodsItem goods)
	{
		if (goods == null)
			return;
		gameObject.SetActive(true);
		if (Icon != null)
		{
			Sprite sp = ResourceMgr.Load<Sprite>(goods.Icon);
			Icon.sprite = sp;
		}

		if (Ani != null)
		{
			Ani.Play();
		}
	}

	public void Stop()
	{
		gameObject.SetActive(false);
		// Cleared before stopping, so the owner's handler isn't run for this view.
		OnAniEnd = null;
		if (Ani != null)
			Ani.Stop();
	}
}
