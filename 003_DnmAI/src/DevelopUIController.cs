/*
 * Shows the territory's facility list and opens the upgrade page for a selected facility that is
 * not yet at max level. OnShow reloads the list from TerritoryModule with nothing selected, and
 * OnReset drops the data.
 */
using UnityEngine;


public class DevelopUIController : UIViewContainer
{
	#region 参数
	public UIList FacilityList;
	#endregion

    #region Window Method
    public override string Title
    {
        get
        {
			return ConstDataUtil.GetUIText(538);
        } 
    }
	
	protected override void OnShow (object info)
	{
		// The handler is detached while the list is reloaded and its selection reset to -1, so
		// that setup cannot open a page. Removing it first also keeps repeated shows from
		// subscribing it twice.
		FacilityList.OnSelectionChanged   -= SelectFacilityHandler;
		FacilityList.DataProvider = ModuleBase<TerritoryModule>.Instance.ListFacilities();
		FacilityList.SelectedIndex          = -1;
		FacilityList.Invalidate(true);
		FacilityList.Refresh(true);
		FacilityList.OnSelectionChanged   += SelectFacilityHandler;
	}
	
	protected override void OnReset ()
	{
		FacilityList.DataProvider = null;
	}
	
	protected override void OnHideLater ()
	{
	}

    #endregion

    #region 事件处理
	private void SelectFacilityHandler()
	{
		FacilityItem item = FacilityList.SelectedItem as FacilityItem;
		if (null != item && !item.IsMaxLevel)
		{
            Singleton<UIManager>.Instance.OpenNextPage(UIName.UpgradeFacility, item);   
		}
	}
    #endregion

}
