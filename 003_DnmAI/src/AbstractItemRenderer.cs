/*
 * Base for list item renderers. It holds the item's data, its selection flag, the owning list and
 * the index, and calls Invalidate(false) whenever the data or the selection actually changes, so
 * subclasses only supply drawing.
 */
using UnityEngine;
using System;

public abstract class AbstractItemRenderer : UIComponent, IItemRenderer
{

	protected object data;
    public virtual object Data
    {
        get
        {
            return data;
        }
        set
        {
            // The update is skipped when the value is the same reference or, for non-null data,
            // Equals it; setting null over null does nothing.
            if (data == value)
            {
                return;
            }
            if (data != null && data.Equals(value))
            {
                return;
            }
            data = value;
            Invalidate(false);
        }
    }

    protected bool selected;
    public bool Selected
    {
        get 
        {
            return selected;
        }
        set
        {
            if (selected == value)
            {
                return;
            }
            selected = value;
            Invalidate(false);
        }
    }

	protected IItemList listView;
    public IItemList ListView
    {
        get
        {
            return listView;
        }
        set
        {
            listView = value;
        }
    }

    private int dataIndex;
    public int DataIndex
    {
        get
        {
            return dataIndex;
        }
        set
        {
            dataIndex = value;
        }
    }

    protected override void Initialize()
    {

    }

    protected override void Destroy()
    {

    }
}
