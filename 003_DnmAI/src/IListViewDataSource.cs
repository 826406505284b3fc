/*
 * List view contracts: a data source supplies the item count and item views by index, and a
 * delegate receives clicks and selections.
 */
using UnityEngine;

public interface IListViewDataSource
{
	int NumberOfItems();
	UIListViewItem ItemAtIndex(int index);
	UIListViewItem UpdateItemAtIndex(int index, UIListViewItem item);
}

public interface IListViewDelegate
{
	void DidClickItemAtIndex(UIListViewItem listViewItem, int index);
	void DidSelectItemAtIndex(UIListViewItem listViewItem, int index, bool checkmarkState);
}
