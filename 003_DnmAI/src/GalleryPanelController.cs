/*
 * Hosts the gallery grid and its filter menu. Show with a bool argument asks the server for
 * fragment data. Until OnGalleryDataUpdated loads every IIIUSTRATIONS row into the grid,
 * CheckCreated reports false and filter changes are ignored. Any other argument marks the page
 * ready at once and keeps the current list. Cells call OnGalleryDetailInfoClick through
 * SendMessageUpwards, which opens the detail page with the clicked row.
 */
using UnityEngine;
using Galnevia.Common;
using System.Collections.Generic;
/// <summary>
/// 圖鑑面板
/// </summary>
public class GalleryPanelController : UIViewContainer 
{
	/// <summary>
	/// 圖鑑清單
	/// </summary>
	public GalleryListSelector galleryGridList;
	private bool isUpdated;
	
	public override string Title
	{
		get
		{
			return ConstDataUtil.GetUIText(576);
		}
	}
	
	/// <summary>
	/// 篩選選單
	/// </summary>
	public TypeSelector FilterSelector;
	
	protected override void Awake ()
	{
		base.Awake();
		FilterSelector.OnSelectionChanged += FilterSelectionChangedHandler;
		FilterSelector.DataProvider = ListFilterItem();
	}
	
	public override bool CheckCreated()
	{
		return base.CheckCreated() && isUpdated;
	}
	
	private List<MenuData> ListFilterItem()
	{
		return new List<MenuData>()
		{
			new MenuData(ConstDataUtil.GetUIText(517), GalleryListSelector.GalleryFilterType.ALL),
			new MenuData(ConstDataUtil.GetUIText(774), GalleryListSelector.GalleryFilterType.CANBEMATERIALIZE)
		};
	}
	
	public override void Show (object data = null, System.Action<UIView> callback = null, bool useTransition = true)
	{
		
		// Cleared before base.Show, so the creation check waits for the server reply when one is
		// requested.
		isUpdated = false;
		if(data is bool)
		{
			ModuleBase<GalleryModule>.Instance.GetGalleryDataFromServer(OnGalleryDataUpdated);
		}
		else
		{
			isUpdated = true;
		}
		base.Show(data, callback, useTransition);
	}
	
	private void FilterSelectionChangedHandler(MenuData item)
	{
		if(isUpdated)
		{
			galleryGridList.TypeFilter = (GalleryListSelector.GalleryFilterType)item.Data;
		}
	}

	private void OnGalleryDataUpdated()
	{
		List<IIIUSTRATIONS> gallerys = ConstDataReader.Instance.GetTable("IIIUSTRATIONS").ListRows<IIIUSTRATIONS>();
		galleryGridList.DataProvider = gallerys;
		// The list is invalidated and refreshed only after fresh rows are set, and the ready flag
		// is raised last.
		galleryGridList.Invalidate(true);
		galleryGridList.Refresh(true);
		isUpdated = true;
	}
	
	protected override void OnReset()
	{
		galleryGridList.DataProvider = null;
	}
	
	private void OnGalleryDetailInfoClick(object data)
	{
		Singleton<UIManager>.Instance.OpenNextPage(UIName.GalleryDetail, data);
	}
}
