using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of a list view; a click on it goes to the controller that made it, with its index.
/// </summary>
public class UIListViewItem : MonoBehaviour
{
	public int index;

	public IListViewDelegate listViewDelegate;

	void OnClick()
	{
		if (listViewDelegate != null)
			listViewDelegate.DidClickItemAtIndex(this, index);
	}
}

/// <summary>
/// Fills a list view with rows: ReloadData asks the subclass (the data source) for the number of
/// rows and for each row, keeps them, and lays them out with the grid or table on listView.
/// ClearData destroys the rows it made.
/// </summary>
public abstract class UIListViewController : MonoBehaviour, IListViewDataSource, IListViewDelegate
{
	/// <summary>The object the rows are made under.</summary>
	public GameObject listView;

	public GameObject listViewItemPrefab;

	private readonly List<UIListViewItem> items = new List<UIListViewItem>();

	public abstract int NumberOfItems();

	public abstract UIListViewItem ItemAtIndex(int index);

	/// <summary>Gives the row for index in place of item: by default a new one, item destroyed.</summary>
	public virtual UIListViewItem UpdateItemAtIndex(int index, UIListViewItem item)
	{
		if (item != null)
			NGUITools.Destroy(item.gameObject);
		return ItemAtIndex(index);
	}

	public virtual void DidClickItemAtIndex(UIListViewItem listViewItem, int index)
	{
	}

	public virtual void DidSelectItemAtIndex(UIListViewItem listViewItem, int index, bool checkmarkState)
	{
	}

	/// <summary>Builds the rows again from the data source, reusing rows already made.</summary>
	public virtual void ReloadData()
	{
		int count = NumberOfItems();
		for (int i = items.Count - 1; i >= count; i--)
		{
			if (items[i] != null)
				NGUITools.Destroy(items[i].gameObject);
			items.RemoveAt(i);
		}
		for (int i = 0; i < count; i++)
		{
			UIListViewItem item = i < items.Count && items[i] != null ? UpdateItemAtIndex(i, items[i]) : ItemAtIndex(i);
			if (i < items.Count)
				items[i] = item;
			else
				items.Add(item);
			if (item == null)
				continue;
			item.index = i;
			item.listViewDelegate = this;
		}
		if (listView == null)
			return;
		UIGrid grid = listView.GetComponent<UIGrid>();
		if (grid != null)
			grid.Reposition();
		UITable table = listView.GetComponent<UITable>();
		if (table != null)
			table.Reposition();
	}

	/// <summary>Destroys the rows made by ReloadData.</summary>
	public virtual void ClearData()
	{
		foreach (UIListViewItem item in items)
		{
			if (item != null)
				NGUITools.Destroy(item.gameObject);
		}
		items.Clear();
	}
}
