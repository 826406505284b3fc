/*
 * Selector over item table rows, whose visible list can be narrowed by item type through
 * TypeFilter.
 */
using System;
using System.Collections;
using DivinaMProtocol;
using System.Collections.Generic;

public class ItemDataSelector : SelectorBase<ITEM_DATA, SelectorOption>
{
    private BackpackFilter typeFilter;

    public BackpackFilter TypeFilter
    {
        get
        {
            return typeFilter;
        }
        set
        {
            // Reassigning the same filter does nothing; a new filter flags the list for rebuilding
            // and invalidates the view.
            if (typeFilter == value)
            {
                return;
            }
            typeFilter = value;
            isUpdateList = true;
            Invalidate(false);
        }
    }

    protected override List<ITEM_DATA> UpdateListView(List<ITEM_DATA> source)
    {
        var target = new List<ITEM_DATA>();

        if (source != null)
        {
            foreach (var item in source)
            {
                // A null filter keeps every row, and a null source yields an empty list.
                if (TypeFilter != null && !TypeFilter.Contains((ItemType)item.n_TYPE))
                {
                    continue;
                }

                target.Add(item);
            }
        }

        return target;
    }

    public ITEM_DATA FindData(int itemID)
    {
        // Linear scan returning the first matching row or null; dataProvider must be non-null and
        // hold only ITEM_DATA.
        foreach (ITEM_DATA item in (IEnumerable)dataProvider)
        {
            if (item.n_ID == itemID)
            {
                return item;
            }
        }

        return null;
    }

}
