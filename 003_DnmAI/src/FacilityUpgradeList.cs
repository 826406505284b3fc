/*
 * Popup listing what a facility offers at its current level: workshop items for the three craft
 * types, or medicinal items for the medicinal type. It shows the matching background and a header
 * built from the facility's name. Only workshop lists react to selection, which closes this popup
 * and opens the workshop list page. OnReset clears the list data.
 */
using System;

using DivinaMProtocol;

using Galnevia.Common;

using UnityEngine;

public class FacilityUpgradeList : UIViewContainer
{
    public UIList FacilityList;
    public UILabel labelDescribe;
    public DNMButton btnClose;
    public GameObject textureCraft; //製造場
    public GameObject textureMedicinal; //藥品場
    private FacilityItem currentItem;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(1125);
        }
    }

    protected override void OnShow(object info)
    {
        if(info is FacilityItem)
        {
            NGUITools.SetActive(textureCraft, false);
            NGUITools.SetActive(textureMedicinal, false);
            currentItem = info as FacilityItem; 
            UpdateFacilityList();
        }
        else
        {
            Debug.LogWarning("顯示失敗, 傳入的資料不正確");
        }

        UIEventListener.Get(btnClose.gameObject).onClick += CloseUI;
    }

    protected override void OnReset()
    {
        FacilityList.DataProvider = null;
    }

    protected override void OnHideLater()
    {
    }

    // Helpers
    public void UpdateFacilityList()
    {
        // The handler is removed first so repeated refreshes never stack it, and so it stays
        // detached while the list is rebuilt below.
        FacilityList.OnSelectionChanged -= SelectFacilityHandler;
        // Other facility types leave the data provider and both textures as they were.
        if (currentItem.Type == FacilityType.Craft1
            || currentItem.Type == FacilityType.Craft2
            || currentItem.Type == FacilityType.Craft3)
        {
            FacilityList.DataProvider = ModuleBase<TerritoryModule>.Instance.ListWorkShopItemByTypeInNowLv(currentItem.Type);
            NGUITools.SetActive(textureCraft, true);
        }
        //藥品類型
        else if (currentItem.Type == FacilityType.Medicinal)
        {
            FacilityList.DataProvider = ModuleBase<TerritoryModule>.Instance.ListMedicinalItemByTypeInNowLv();
            NGUITools.SetActive(textureMedicinal, true);
        }
       
        // Index -1 makes the rebuilt list start with nothing selected, before the handler is
        // attached again.
        FacilityList.SelectedIndex = -1;
        FacilityList.Invalidate(true);
        FacilityList.Refresh(true);

        //未開放不能選中
        if (currentItem.Type == FacilityType.Craft1
           || currentItem.Type == FacilityType.Craft2
           || currentItem.Type == FacilityType.Craft3)
        {
            // Only workshop types get the handler, so medicinal entries are display-only.
            FacilityList.OnSelectionChanged += SelectFacilityHandler;
        }

        //設定上面文字
        Galnevia.Common.DataRow data = ConstDataUtil.DataReader.GetRow(524, currentItem.NowLevelData.n_ID);
        // NGUI color tags: black wraps the whole text, the facility name is red, and each [-]
        // closes the most recent color.
        labelDescribe.text = "[000000]" + "[FF0000]" + data.Field<string>("s_NAME")
            + "[-]" + ConstDataUtil.GetUIText(999) + "[-]";
    }

    //選中版位
    private void SelectFacilityHandler()
    {
        Singleton<UIManager>.Instance.Close(UIName.FacilityUpgradeList);
        Singleton<UIManager>.Instance.OpenNextPage(UIName.WorkshopList, null);
    }

    private void CloseUI(GameObject go)
    {
        Singleton<UIManager>.Instance.Close(UIName.FacilityUpgradeList);
    }
}
