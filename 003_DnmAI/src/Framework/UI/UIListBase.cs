using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data-bound list: hands the items of DataProvider to its item renderers in order (renderer i
/// shows item i), keeps the selection, and raises selection, data and click events. Subclasses
/// decide where the renderers come from (children, a pool, a prefab).
/// </summary>
public abstract class UIListBase : UIComponent, IItemList
{
	protected IList dataProvider;
	protected int selectedIndex = -1;
	protected List<AbstractItemRenderer> itemRendererList;

	private bool isAutoHide;
	private int position;

	public event Action OnSelectionChanged;
	public event Action OnDataProviderChaged;
	public event Action<object> ItemClickEvent;

	public virtual IList DataProvider
	{
		get { return dataProvider; }
		set
		{
			dataProvider = value;
			Invalidate();
			if (OnDataProviderChaged != null)
				OnDataProviderChaged();
		}
	}

	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			if (selectedIndex == value)
				return;
			selectedIndex = value;
			Invalidate();
			if (OnSelectionChanged != null)
				OnSelectionChanged();
		}
	}

	/// <summary>The item at SelectedIndex, or null; setting an item not in the data clears the selection.</summary>
	public object SelectedItem
	{
		get
		{
			if (dataProvider == null || selectedIndex < 0 || selectedIndex >= dataProvider.Count)
				return null;
			return dataProvider[selectedIndex];
		}
		set { SelectedIndex = dataProvider != null ? dataProvider.IndexOf(value) : -1; }
	}

	public virtual int Position
	{
		get { return position; }
		set { position = value; }
	}

	/// <summary>Renderers without data are hidden.</summary>
	public bool IsAutoHide
	{
		get { return isAutoHide; }
		set
		{
			isAutoHide = value;
			Invalidate();
		}
	}

	public int ItemRendererNum
	{
		get { return itemRendererList != null ? itemRendererList.Count : 0; }
	}

	public List<AbstractItemRenderer> ListItemRenderers()
	{
		return itemRendererList;
	}

	public AbstractItemRenderer FindItemRenderer(int index)
	{
		if (itemRendererList == null || index < 0 || index >= itemRendererList.Count)
			return null;
		return itemRendererList[index];
	}

	public AbstractItemRenderer FindItemRendererByData(object data)
	{
		if (itemRendererList == null || data == null)
			return null;
		foreach (AbstractItemRenderer renderer in itemRendererList)
		{
			if (renderer.Data != null && renderer.Data.Equals(data))
				return renderer;
		}
		return null;
	}

	public void DispatchItemClick(object data)
	{
		if (ItemClickEvent != null)
			ItemClickEvent(data);
	}

	/// <summary>Makes every renderer draw again, even when its data did not change.</summary>
	public void Refresh(bool immediately = false)
	{
		if (itemRendererList == null)
			return;
		foreach (AbstractItemRenderer renderer in itemRendererList)
			renderer.Invalidate(immediately);
	}

	/// <summary>Drops the data, the selection and the renderer list.</summary>
	public virtual void Clean()
	{
		dataProvider = null;
		selectedIndex = -1;
		itemRendererList = new List<AbstractItemRenderer>();
		Invalidate();
	}

	protected override void Redraw()
	{
		if (itemRendererList == null)
			return;
		int count = dataProvider != null ? dataProvider.Count : 0;
		for (int i = 0; i < itemRendererList.Count; i++)
		{
			AbstractItemRenderer renderer = itemRendererList[i];
			renderer.ListView = this;
			renderer.DataIndex = i;
			renderer.Data = i < count ? dataProvider[i] : null;
			renderer.Selected = i == selectedIndex;
			if (isAutoHide)
				NGUITools.SetActive(renderer.gameObject, i < count);
		}
	}
}
