/*
 * List view that lets the user pick one or several items of type T and tells listeners what is
 * selected. Property setters mostly set flags and call Invalidate; Redraw then rebuilds
 * dataProvider from sourceDataProvider through UpdateListView when isUpdateList is set, re-sorts
 * through SortList when isUpdateSort is set, and finally copies option, sort type, selection index
 * and darkening onto every row renderer, which must derive from AbstractSelectorItemRenderer.
 * Clicks reach Select through the ItemClickHandler message those renderers send. Subclasses change
 * filtering and order by overriding UpdateListView and SortList.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 物品S选择器的基础类，在此类中实现通用的控制
/// </summary>
public class SelectorBase<T, U> : UIItemList where U : SelectorOption
{
    private const float RECOVER_STRENGTH = float.MaxValue;

    protected T removeTarget = default(T);

    private bool allowMultiSelect = false;

    protected U option = default(U);

    protected int sortType = 0;

    /// <summary>
    /// Dirty flags consumed by Redraw; a list rebuild always sets isUpdateSort as well.
    /// </summary>
    protected bool isUpdateList = false, isUpdateSort = false;

    private List<T> selectedList = new List<T>();

    protected List<T> sourceDataProvider;

    private Vector3 origionalPoint;

    public event Action<T> OnRemoveClick;

    public event Action<List<T>> OnSelectedListChanged;

    public event Action<T> OnLockClick;

    protected bool useSelectEffect = true;

    /// <summary>
    /// 选择效果开关
    /// </summary>
    public bool UseSelectEffect
    {
        get
        {
            return useSelectEffect;
        }

        set
        {
            if (useSelectEffect == value)
            {
                return;
            }
            useSelectEffect = value;
            Invalidate();
        }
    }
    /// <summary>
    /// null 表示不排除
    /// </summary>
    private List<T> excludeList = null;

    public List<T> ExcludeList
    {
        get
        {
            return excludeList;
        }

        set
        {
            if (excludeList == value)
            {
                return;
            }
            excludeList = value;
            isUpdateList = true;
            Invalidate();
        }
    }

    public U Option
    {
        get
        {
            return option;
        }

        set
        {
            // No equality check, so assigning even the same option forces a list rebuild.
            option = value;
            isUpdateList = true;
            Invalidate();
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
            Invalidate();
        }
    }

    private int maxSelectedNum = 1;

    public bool IsMaxSelection 
    {
        get
        {
            // Exact equality with maxSelectedNum; Redraw uses it to choose which rows are
            // darkened.
            return selectedList.Count == maxSelectedNum;
        }
    }

    public T RemoveTarget
    {
        get
        {
            return removeTarget;
        }

        set
        {
            // For a reference type T, a null removeTarget skips the comparison, so any value is
            // stored.
            if (removeTarget != null && removeTarget.Equals(value))
            {
                return;
            }
            removeTarget = value;
            isUpdateSort = true;
            Invalidate();
        }
    }

    public List<T> SelectedList
    {
        get
        {
            return selectedList;
        }
        set
        {
            selectedList = value;

            Invalidate();

            if (OnSelectedListChanged != null)
            {
                OnSelectedListChanged(selectedList);
            }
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
            isUpdateSort = true;
            Invalidate();
            // Also calls Refresh(false) right away, unlike the other setters.
            Refresh(false);
    }
    }

    public int MaxSelectedNum
    {
        get
        {
            return maxSelectedNum;
        }

        set
        {
            if (maxSelectedNum == value)
            {
                return;
            }
            maxSelectedNum = value;
            // Trims the selection to its first maxSelectedNum items through SelectedList, so
            // OnSelectedListChanged fires: five selected and max set to 3 keeps the first three.
            if (selectedList.Count >= maxSelectedNum)
            {
                this.SelectedList = selectedList.GetRange(0, maxSelectedNum);
            }
        }
    }

    public override System.Collections.IList DataProvider
    {
        set
        {
            // A provider that is not a List<T> leaves sourceDataProvider null; setting data also
            // clears the selection, firing OnSelectedListChanged with an empty list.
            sourceDataProvider = value as List<T>;
            this.selectedIndex = -1;
            isUpdateList = true;
            isUpdateSort = true;
            SelectedList = new List<T>();
            Invalidate();
        }
    }

    #region Handler

    /// <summary>
    /// Invoked by name through the SendMessageUpwards call in AbstractSelectorItemRenderer.OnClick;
    /// the message data must be a T.
    /// </summary>
    private void ItemClickHandler(object data)
    {
        T targetItem = (T)data;
        Select(targetItem);
    }

    public void CleanSelection()
    {
        SelectedIndex = -1;
        SelectedList = new List<T>();
    }

    public void Select(T item)
    {
        // For a non-nullable value type T this comparison is always false.
        if (item == null)
        {
            return;
        }

        int index = selectedList.IndexOf(item);

        // Clicking an item that is already selected removes it, in both single and multi mode.
        if (index != -1)
        {
            selectedList.RemoveAt(index);
            Invalidate();
        }
        else
        {
            if (allowMultiSelect)
            {
                int selnum=selectedList.Count;
                // When the selection is full, further picks are ignored, yet OnSelectedListChanged
                // still fires below.
                if ( selnum < maxSelectedNum)
                {
                    selectedList.Add(item);                    
                    Invalidate();
                }
            }
            else
            {
                // In single mode the remove target raises OnRemoveClick instead of being selected;
                // in multi mode it is selected like any other item.
                if (item.Equals(removeTarget))
                {
                    if (OnRemoveClick != null)
                    {
                        OnRemoveClick(item);
                    }
                }
                else
                {
                    // Single mode replaces the previous selection.
                    selectedList.Clear();
                    selectedList.Add(item);
                    Invalidate();
                }
            }
        }

        if (OnSelectedListChanged != null)
        {
            OnSelectedListChanged(selectedList);
        }
    }

    private void LockClickHandler(object data)
    {
        T targetItem = (T)data;

        Invalidate();

        if (OnLockClick != null)
        {
            OnLockClick(targetItem);
        }
    }

    #endregion    

    protected override void Initialize()
    {
        IsAutoHide = true;
        base.Initialize();
        if(Panel != null)
        { 
            origionalPoint = Panel.transform.localPosition;
        }
        else
        {
            Debug.LogWarning("Could't found UIScrollView, Please add UIScrollView first!!");
        }
    }

    protected override void Redraw()
    {
        if (isUpdateList)
        {
            isUpdateList = false;
            dataProvider = UpdateListView(sourceDataProvider);
            // A rebuilt list is always re-sorted and the list view marked for update.
            isUpdateSort = true;
            isUpdateListView = true;
        }

        if (isUpdateSort)
        {
            isUpdateSort = false;
            // SortList runs only when there is data, but Refresh runs either way.
            if (dataProvider != null)
            {
                SortList();
            }
            Refresh(false);
        }

        base.Redraw();

        if (itemRendererList != null)
        {
            foreach (AbstractItemRenderer itemRenderer in itemRendererList)
            {
                // Throws InvalidCastException if a row renderer does not derive from
                // AbstractSelectorItemRenderer.
                AbstractSelectorItemRenderer selector = (AbstractSelectorItemRenderer)itemRenderer;
                selector.Option = option;
                selector.SortType = SortType;

                T info = (T)selector.Data;

                if (info != null)
                {
                    selector.IsRemoveTarget = info.Equals(removeTarget);
                    selector.AllowMultiSelect = allowMultiSelect;
                    selector.StrengthenAttrGold = strengthenAttrGold;
                    // -1 when the row's item is not selected, otherwise its position in selection
                    // order.
                    selector.SelectedIndex = selectedList.IndexOf(info);
					selector.HideSelectTip = !useSelectEffect;
					// With the select effect on, selected rows are darkened while the selection is
					// not full, and once it is full only unselected rows are: max 3 with two
					// selected darkens those two, with three selected every other row.
					if (useSelectEffect) {
						if (selector.SelectedIndex == -1) {
                            selector.UseBlack = IsMaxSelection;
						}
						else {
							selector.UseBlack = !IsMaxSelection;
						}
					}
					else {
						selector.UseBlack = false;
					}
                    // Redraws the row only if one of the assignments above changed it.
                    selector.UpdateProperties();
                }
            }
        }
    }

    /// <summary>
    /// 所有selector更新函数中的Redraw都有如下处理:
    /// 基于list的基础数据（列表种类类型由selector自己决定）进行转换生成新的list
    /// 最简单的重新生成全部的基础List内容。相应的不需要保存源list。
    /// 此情况由于完全重新创建list所以性能上并不理想，可以考虑对子类进行优化。
    /// 对于简单的结构（一个列表由一个对象内容完全确定,无内部额外结构）cost不是很大
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    protected virtual List<T> UpdateListView(List<T> source)
    {
        // The default returns the same list instance, so dataProvider and sourceDataProvider are
        // one object and in-place changes to either show in both.
        return source;
    }

    protected virtual void SortList()
    {
    }

    int strengthenAttrGold = 0;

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
            Invalidate();
        }
    }
}

public class SelectorOption
{

}
