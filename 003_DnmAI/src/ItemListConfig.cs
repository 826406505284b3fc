/*
 * List and renderer contracts: the list owns the data and selection, and each renderer its item,
 * index and list.
 */
using System.Collections;
using UnityEngine;

public interface IItemList
{
	IList DataProvider { get; set; }
	int SelectedIndex { get; set; }
	object SelectedItem { get; set; }
	int Position { get; set; }
	void DispatchItemClick(object data);
}

public interface IItemRenderer
{
	object Data { get; set; }
	bool Selected { get; set; }
	int DataIndex { get; set; }
	IItemList ListView { get; set; }
}
