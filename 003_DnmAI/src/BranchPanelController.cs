/*
 * Gallery screen that hosts the BranchListSelector grid and a two-entry filter menu. When Show
 * receives a bool, it asks GalleryModule to refresh from the server and fills the grid from the
 * IIIUSTRATIONS table only in the callback. Until then isUpdated stays false, so CheckCreated
 * reports not ready and filter changes are ignored. Taps on grid items arrive as the
 * OnGalleryDetailInfoClick message and open the detail page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DivinaMProtocol;
using Galnevia.Common;

/// <summary>
/// gallery 界面。显示时会向服务器请求更新GalleryModule，之后生成gallery列表。
/// </summary>
public class BranchPanelController : UIViewContainer
{
    public BranchListSelector branchGridList;
    /// <summary>
    /// False while a server refresh is pending. It is set to true by OnGalleryDataUpdated, or at
    /// once when Show requests no refresh.
    /// </summary>
    private bool isUpdated = false;
    public TypeSelector FilterSelector;

    #region override method
    public override string Title
    {
        get { return ConstDataUtil.GetUIText(576); }
    }

    protected override void Awake()
    {
        base.Awake();

        FilterSelector.OnSelectionChanged += FilterSelectionChangedHandler;

        FilterSelector.DataProvider = ListFilterItem();
    }

    public override bool CheckCreated() {
        if (base.CheckCreated() && isUpdated) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 绘制Filter选项内容
    /// </summary>
    /// <returns></returns>
    List<MenuData> ListFilterItem()
    {
        // Each menu item carries its filter enum as Data, which FilterSelectionChangedHandler
        // casts back.
        List<MenuData> result = new List<MenuData> 
        { 
            new MenuData(ConstDataUtil.GetUIText(517), BranchListSelector.BranchFilterType.ALL), 
            new MenuData(ConstDataUtil.GetUIText(774), BranchListSelector.BranchFilterType.CANBEMATERIALIZE), 
        };
        return result;
    }

    public override void Show( object data = null, Action<UIView> callback = null, bool useTransition = true )
    {
        isUpdated = false;
        // Only a bool argument starts the server request. Any other data, null included, marks the
        // view ready without refilling the grid.
        if (data is bool) {
            ModuleBase<GalleryModule>.Instance.GetGalleryDataFromServer(OnGalleryDataUpdated);
        }
        else {
            isUpdated = true;
        }
        base.Show(data, callback, useTransition);
    }

    /// <summary>
    /// Filter绘制事件
    /// </summary>
    /// <param name="item"></param>
    private void FilterSelectionChangedHandler( MenuData item )
    {
        if (isUpdated) {
            // Data holds a boxed BranchFilterType. Unboxing it to int works because int is the
            // enum's underlying type, and the second cast restores the enum.
            branchGridList.TypeFilter = (BranchListSelector.BranchFilterType)(int)item.Data;
        }
    }

    private void OnGalleryDataUpdated()
    {
        List<IIIUSTRATIONS> gallery_list = Galnevia.Common.ConstDataReader.Instance.GetTable("IIIUSTRATIONS"). ListRows<IIIUSTRATIONS>();

        // The whole table is handed to the grid; BranchListSelector.UpdateListView applies the
        // filter.
        branchGridList.DataProvider = gallery_list;
        branchGridList.Invalidate(true);
        branchGridList.Refresh(true);

        isUpdated = true;
    }
    #endregion

    protected override void OnReset()
    {
        branchGridList.DataProvider = null;
    }

    /// <summary>
    /// onclick event message
    /// </summary>
    /// <param name="data"></param>
    void OnGalleryDetailInfoClick(object data)
    {
        Singleton<UIManager>.Instance.OpenNextPage(UIName.GalleryDetail, data);
    }
}
