using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolling list: one renderer per data item, made from itemRendererPrefab under this object and
/// laid out by the UIGrid on it (if any), inside the UIScrollView/UIPanel above it. Positions are
/// the panel's local position; moves spring there unless asked to be immediate.
/// </summary>
public class UIList : UIListBase
{
	private const float SPRING_STRENGTH = 13f;

	public GameObject itemRendererPrefab;

	protected UIPanel panel;
	protected UIScrollView scrollView;
	protected UIGrid grid;
	protected Vector3 originPosition;

	private SpringPanel spring;
	private bool wasMoving;
	private Vector3 lastPosition;

	public event Action MoveEndEvent;
	public event Action PositionChangedEvent;

	public UIPanel Panel
	{
		get { return panel; }
	}

	public UIScrollView ScrollView
	{
		get { return scrollView; }
	}

	public bool IsDragable
	{
		get { return scrollView == null || scrollView.enabled; }
		set
		{
			if (scrollView != null)
				scrollView.enabled = value;
		}
	}

	public bool IsMoving
	{
		get { return spring != null && spring.enabled; }
	}

	public Vector3 NowRelatePosition
	{
		get { return panel != null ? panel.cachedTransform.localPosition : Vector3.zero; }
	}

	/// <summary>The furthest position the content can scroll to.</summary>
	public Vector3 MaxPosition
	{
		get
		{
			if (panel == null)
				return Vector3.zero;
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(CachedTransform);
			Vector4 clip = panel.baseClipRegion;
			Vector3 max = originPosition;
			if (IsHorizontal)
				max.x -= Mathf.Max(0f, bounds.size.x - clip.z);
			else
				max.y += Mathf.Max(0f, bounds.size.y - clip.w);
			return max;
		}
	}

	public bool IsTop
	{
		get { return Distance(NowRelatePosition, originPosition) < 1f; }
	}

	public bool IsEnd
	{
		get { return Distance(NowRelatePosition, MaxPosition) < 1f; }
	}

	protected bool IsHorizontal
	{
		get { return scrollView != null && scrollView.movement == UIScrollView.Movement.Horizontal; }
	}

	/// <summary>Size of one item along the scroll direction.</summary>
	protected float CellSize
	{
		get
		{
			if (grid != null)
				return IsHorizontal ? grid.cellWidth : grid.cellHeight;
			if (itemRendererPrefab != null)
			{
				Vector3 size = NGUIMath.CalculateRelativeWidgetBounds(itemRendererPrefab.transform).size;
				return IsHorizontal ? size.x : size.y;
			}
			return 0f;
		}
	}

	protected override void Initialize()
	{
		itemRendererList = new List<AbstractItemRenderer>();
		grid = GetComponent<UIGrid>();
		scrollView = NGUITools.FindInParents<UIScrollView>(CachedGameObject);
		panel = scrollView != null ? scrollView.panel : NGUITools.FindInParents<UIPanel>(CachedGameObject);
		if (panel != null)
			originPosition = lastPosition = panel.cachedTransform.localPosition;
	}

	protected override void Redraw()
	{
		UpdateItemRenderers();
		base.Redraw();
		if (grid != null)
			grid.Reposition();
	}

	/// <summary>Keeps one renderer per data item, adding from the prefab or removing from the end.</summary>
	private void UpdateItemRenderers()
	{
		if (itemRendererList == null)
			itemRendererList = new List<AbstractItemRenderer>();
		int count = dataProvider != null ? dataProvider.Count : 0;
		while (itemRendererList.Count < count && itemRendererPrefab != null)
		{
			GameObject go = NGUITools.AddChild(CachedGameObject, itemRendererPrefab);
			AbstractItemRenderer renderer = go.GetComponent<AbstractItemRenderer>();
			if (renderer == null)
			{
				NGUITools.Destroy(go);
				break;
			}
			renderer.ListView = this;
			itemRendererList.Add(renderer);
		}
		while (itemRendererList.Count > count)
		{
			int last = itemRendererList.Count - 1;
			AbstractItemRenderer renderer = itemRendererList[last];
			itemRendererList.RemoveAt(last);
			renderer.Data = null;
			NGUITools.Destroy(renderer.gameObject);
		}
		for (int i = 0; i < itemRendererList.Count; i++)
			itemRendererList[i].name = string.Format("{0:000}", i);
	}

	public override void Clean()
	{
		if (itemRendererList != null)
		{
			foreach (AbstractItemRenderer renderer in itemRendererList)
			{
				if (renderer != null)
					NGUITools.Destroy(renderer.gameObject);
			}
		}
		base.Clean();
	}

	/// <summary>Moves the panel to a position; an immediate move also shifts the clip to match.</summary>
	public void MoveToPosition(Vector3 target, bool immediately = false)
	{
		if (panel == null)
			return;
		if (scrollView != null)
			scrollView.DisableSpring();
		if (immediately)
		{
			Transform trans = panel.cachedTransform;
			Vector3 offset = target - trans.localPosition;
			Vector2 clipOffset = panel.clipOffset;
			clipOffset.x -= offset.x;
			clipOffset.y -= offset.y;
			panel.clipOffset = clipOffset;
			trans.localPosition = target;
			wasMoving = true;
		}
		else
		{
			spring = SpringPanel.Begin(panel.cachedGameObject, target, SPRING_STRENGTH);
			wasMoving = true;
		}
	}

	public void MoveToTop(bool immediately = false)
	{
		MoveToPosition(originPosition, immediately);
	}

	/// <summary>Scrolls so that the data item's renderer is at the start of the view, within the content.</summary>
	public void MoveToData(object data, bool immediately = false)
	{
		if (dataProvider == null)
			return;
		int index = dataProvider.IndexOf(data);
		if (index < 0)
			return;
		MoveToPosition(Clamp(PositionOf(index * CellSize)), immediately);
	}

	public virtual void MoveToNext(bool immediately = false)
	{
		MoveToPosition(Clamp(PositionOf(Offset + CellSize)), immediately);
	}

	public virtual void MoveToPrevious(bool immediately = false)
	{
		MoveToPosition(Clamp(PositionOf(Offset - CellSize)), immediately);
	}

	/// <summary>How far the content is scrolled from its start, along the scroll direction.</summary>
	protected float Offset
	{
		get
		{
			Vector3 delta = NowRelatePosition - originPosition;
			return IsHorizontal ? -delta.x : delta.y;
		}
	}

	/// <summary>The panel position that scrolls the content by the given distance.</summary>
	protected Vector3 PositionOf(float offset)
	{
		Vector3 pos = originPosition;
		if (IsHorizontal)
			pos.x -= offset;
		else
			pos.y += offset;
		return pos;
	}

	protected Vector3 Clamp(Vector3 pos)
	{
		Vector3 max = MaxPosition;
		pos.x = Mathf.Clamp(pos.x, Mathf.Min(originPosition.x, max.x), Mathf.Max(originPosition.x, max.x));
		pos.y = Mathf.Clamp(pos.y, Mathf.Min(originPosition.y, max.y), Mathf.Max(originPosition.y, max.y));
		return pos;
	}

	private static float Distance(Vector3 a, Vector3 b)
	{
		return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (panel == null)
			return;
		Vector3 pos = panel.cachedTransform.localPosition;
		if (pos != lastPosition)
		{
			lastPosition = pos;
			if (PositionChangedEvent != null)
				PositionChangedEvent();
		}
		if (wasMoving && !IsMoving)
		{
			wasMoving = false;
			if (MoveEndEvent != null)
				MoveEndEvent();
		}
	}
}
