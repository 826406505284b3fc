using System;
using UnityEngine;

/// <summary>
/// Scrolling list moved a page (the clip size) at a time. Pages are numbered from 1; a drag that
/// ends further than nextPageThreshold from the page turns it, otherwise it springs back.
/// </summary>
public class UIPagelist : UIList
{
	public float nextPageThreshold = 50f;

	private int currentPage = 1;

	public event Action PageChangedEvent;

	public int CurrentPage
	{
		get { return currentPage; }
	}

	public int TotalPage
	{
		get
		{
			int count = dataProvider != null ? dataProvider.Count : 0;
			return (count + ItemsPerPage - 1) / ItemsPerPage;
		}
	}

	private float PageSize
	{
		get
		{
			if (panel == null)
				return 0f;
			return IsHorizontal ? panel.baseClipRegion.z : panel.baseClipRegion.w;
		}
	}

	private int ItemsPerPage
	{
		get
		{
			float cell = CellSize;
			return cell > 0f ? Mathf.Max(1, Mathf.RoundToInt(PageSize / cell)) : 1;
		}
	}

	protected override void Initialize()
	{
		base.Initialize();
		if (scrollView != null)
			scrollView.onDragFinished += DragFinishedHandler;
	}

	protected override void Destroy()
	{
		if (scrollView != null)
			scrollView.onDragFinished -= DragFinishedHandler;
		base.Destroy();
	}

	/// <summary>Moves to a page; false when the page does not exist or is already the current one.</summary>
	public bool MoveToPage(int page, bool immediately = false)
	{
		if (page < 1 || page > TotalPage || page == currentPage)
			return false;
		currentPage = page;
		MoveToPosition(PositionOf((page - 1) * PageSize), immediately);
		if (PageChangedEvent != null)
			PageChangedEvent();
		return true;
	}

	public override void MoveToNext(bool immediately = false)
	{
		MoveToPage(currentPage + 1, immediately);
	}

	public override void MoveToPrevious(bool immediately = false)
	{
		MoveToPage(currentPage - 1, immediately);
	}

	private void DragFinishedHandler()
	{
		float diff = Offset - (currentPage - 1) * PageSize;
		if (diff > nextPageThreshold && MoveToPage(currentPage + 1))
			return;
		if (diff < -nextPageThreshold && MoveToPage(currentPage - 1))
			return;
		MoveToPosition(PositionOf((currentPage - 1) * PageSize));
	}

	protected override void Redraw()
	{
		base.Redraw();
		// A shorter list keeps the current page within its pages.
		int total = TotalPage;
		if (total > 0 && currentPage > total)
		{
			currentPage = total;
			MoveToPosition(PositionOf((currentPage - 1) * PageSize), true);
			if (PageChangedEvent != null)
				PageChangedEvent();
		}
	}
}
