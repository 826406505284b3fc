/*
 * Holds the per-row selection state that SelectorBase.Redraw copies onto each row renderer, and
 * reports clicks back up. Every setter changes its field and calls Invalidate only when the value
 * differs, so SelectorBase can assign every property on each redraw and then call
 * UpdateProperties, which redraws only the rows whose state changed. OnClick sends an
 * ItemClickHandler message up the hierarchy, which reaches SelectorBase's private handler by name,
 * and also tells the owning listView about the click.
 */
using UnityEngine;

/// <summary>
/// 物品S选择器的列表渲染器的基础类，在此类中实现通用的控制
/// </summary>
public abstract class AbstractSelectorItemRenderer : AbstractItemRenderer
{
    /// <summary>
    /// 是否是移除按钮
    /// </summary>
    private bool isRemoveTarget = false;

    /// <summary>
    /// Compared by reference, so assigning the same option object again does not invalidate the
    /// row.
    /// </summary>
    private object option = null;

    /// <summary>
    /// Position of this row's data in the selector's selected list, or -1 when it is not selected;
    /// for example the third selected item gets 2.
    /// </summary>
    private int selectedIndex = -1;

    private int sortType = 0;

    private bool allowMultiSelect = false;

    private bool hideSelectTip = false;

    /// <summary>
    /// Set by SelectorBase only while its select effect is on: when the selection is full
    /// unselected rows get true, otherwise selected rows do.
    /// </summary>
    protected bool useBlack = false;

    protected int strengthenAttrGold = 0;

    public int StrengthenAttrGold
    {
        get
        {
            return strengthenAttrGold;
        }

        set
        {
            if (strengthenAttrGold == value)
            {
                return;
            }
            strengthenAttrGold = value;
            this.Invalidate();
        }
    }

    public bool AllowMultiSelect
    {
        get
        {
            return allowMultiSelect;
        }

        set
        {
            if (allowMultiSelect == value)
            {
                return;
            }
            allowMultiSelect = value;
            this.Invalidate();
        }
    }

    public bool HideSelectTip
    {
        get
        {
            return hideSelectTip;
        }

        set
        {
            if (hideSelectTip == value)
            {
                return;
            }
            hideSelectTip = value;
            this.Invalidate();
        }
    }

    public int SortType
    {
        get
        {
            return sortType;
        }

        set
        {
            if (sortType == value)
            {
                return;
            }
            sortType = value;
            this.Invalidate();
        }
    }

    public object Option
    {
        get
        {
            return option;
        }

        set
        {
            if (option == value)
            {
                return;
            }
            option = value;
            this.Invalidate();
        }
    }

    public bool UseBlack
    {
        get
        {
            return useBlack;
        }

        set
        {
            if (useBlack == value)
            {
                return;
            }
            useBlack = value;
            this.Invalidate();
        }
    }

    public bool IsRemoveTarget
    {
        get
        {
            return isRemoveTarget;
        }

        set
        {
            if (isRemoveTarget == value)
            {
                return;
            }
            isRemoveTarget = value;
            this.Invalidate();
        }
    }

    public int SelectedIndex
    {
        get
        {
            return selectedIndex;
        }

        set
        {
            if (selectedIndex == value)
            {
                return;
            }
            selectedIndex = value;
            this.Invalidate();
        }
    }

    /// <summary>
    /// Redraws now if the properties just set changed anything; unchanged rows are left alone.
    /// </summary>
    public void UpdateProperties()
    {
        if (isInvalid)
        {
            Invalidate(true);
        }
    }

    //用于派遣点击消息
    public virtual void OnClick()
    {
        // DontRequireReceiver keeps this from logging an error when no ancestor handles the
        // message; renaming ItemClickHandler in SelectorBase would silently stop selection from
        // working.
        SendMessageUpwards("ItemClickHandler", data, SendMessageOptions.DontRequireReceiver);
        if (listView != null)
        {
            listView.SelectedItem = data;
            listView.DispatchItemClick(this.data);
        }
    }
}
