/*
 * Acts as a list item that wraps a nested UISimpleList on the same GameObject. Its data becomes
 * the inner list's DataProvider, and itemIndex mirrors the inner selection. Inner selection
 * changes are pushed up to the owning list view's SelectedItem.
 */
using System.Collections;
using UnityEngine;


[RequireComponent(typeof(UISimpleList))]
public class UIPageItemRenderer : AbstractItemRenderer
{
	private UISimpleList simpleList;

	/// <summary>
	/// A value of -1 means nothing is selected in the inner list.
	/// </summary>
	private int itemIndex = -1;



	public int ItemRendererNum
	{
		get
		{
			return simpleList.ItemRendererNum;
		}
	}
	
	public int ItemIndex
	{
		get
		{
			return itemIndex;
		}
		
		set
		{
			if(itemIndex == value)
			{
				return;
			}
			
			itemIndex = value;
			
			Invalidate(false);
		}
	}
	
	public bool IsAutoHide
	{
		get
		{
			return simpleList.IsAutoHide;
		}
		set
		{
			simpleList.IsAutoHide = value;
		}
	}
	
	public AbstractItemRenderer FindItemRendererByData(object data)
	{
		return simpleList.FindItemRendererByData(data);
	}
	
	
	protected override void Initialize()
	{
		simpleList = GetComponent<UISimpleList>();
		simpleList.OnSelectionChanged += OnChangeHandler;
	}
	
	private void OnChangeHandler()
	{
		if(itemIndex == simpleList.SelectedIndex)
		{
			return;
		}
		
		itemIndex = simpleList.SelectedIndex;
		listView.SelectedItem = simpleList.SelectedItem;
	}
	
	protected override void Redraw()
	{
		if(!selected)
		{
			itemIndex = -1;
		}
		
		// New data forces a full Invalidate, while the same data only needs a Refresh.
		if((object)simpleList.DataProvider != data)
		{
			simpleList.DataProvider = data as IList;
			simpleList.SelectedIndex = itemIndex;
			simpleList.Invalidate(true);
		}
		else
		{
			simpleList.SelectedIndex = itemIndex;
			simpleList.Refresh(true);
		}
	}
}
