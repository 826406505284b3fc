/*
 * Confirmation popup for selling several items at once. OnShow keeps the list it is given.
 * OnShowLater builds display copies whose stack is the amount to sell and shows the total price.
 * Confirm first checks those copies for high-level items and, if any are found, shows a warning
 * popup whose confirmation completes the sale. The sale sends the original list to the item module
 * and closes the view; cancel closes it without selling.
 */
using UnityEngine;
using System.Collections.Generic;
using DivinaMProtocol;

public class ItemSoldConfirmController : UIViewContainer
{
    public ItemSelector ItemSoldView;
    public UIButton confirmSoldButton;
    public UIButton cancelSoldButton;

    public UILabel labelTotalSellPrice;
	
	public GameObject groupObject;
    
    private List<BackpackItem> sellDataList;

    public GameObject objInfoMoney;
    public GameObject objInfoChip;
    public UISprite spriteBackground;
    public UILabel labelChip;
    
    [SerializeField]
    public int iPanelIdentify;
    
    public override string Title
    {
        get
        {
            return string.Empty;
        }
    }
    
    protected override void OnShowLater()
    {
        int totalSellPrice = 0;
        List<BackpackItem> tempList = new List<BackpackItem>();
        
        // OnShowLater iterates sellDataList, which OnShow set. Each entry adds price times sell
        // stack, so price 10 with 3 to sell adds 30; null entries are skipped.
        foreach (BackpackItem item in sellDataList)
        {
            if (item == null)
            {
                continue;
            }
            // The copy keeps the UID and item ID but takes SellStack as its stack, so the list
            // shows how many units will be sold rather than how many are owned.
            BackpackItem soldItem = new BackpackItem(new DivinaMProtocol.Common.ItemInfo { m_iUniqueID = item.UniqueID, m_iItemID = item.ItemID }, item.Data);
            soldItem.UpdateStackNum(item.SellStack);
            tempList.Add(soldItem);
            
            totalSellPrice += item.Price * item.SellStack;
        }
        
        labelTotalSellPrice.text = totalSellPrice.ToString();
       
        ItemSoldView.Clean();
        ItemSoldView.DataProvider = tempList;
        ItemSoldView.AllowMultiSelect = false;
        ItemSoldView.UseSelectEffect = false;
        ItemSoldView.IsDragable = false;

        ItemSoldView.Invalidate(true);
        ItemSoldView.Refresh(true);
        
        groupObject.SetActive(true);
    }

    protected override void OnHide()
    {
        ItemSoldView.DataProvider = null;
    }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(confirmSoldButton.gameObject).onClick += OnConfirmSoldButton;
        UIEventListener.Get(cancelSoldButton.gameObject).onClick += OnCancelSoldButton;
    }

    protected override void OnShow(object info)
    {
        // A null info returns before sellDataList is touched; info of any other type sets it to
        // null.
        if (info == null) { return; }

        sellDataList = info as List<BackpackItem>;
        if (sellDataList == null) { return; }
        
        labelTotalSellPrice.text = "";
        
        NGUITools.SetActive(objInfoChip, false);
    }

    void OnConfirmSoldButton(GameObject button)
    {
        // The warning check runs on the display copies, while DoSoldOut sells the original list.
        List<BackpackItem> warningItemList = DNMTools.FindWarningCardOrItem(ItemSoldView.DataProvider as List<BackpackItem>);
        
        if(warningItemList.Count > 0)
        {
            HighLevelCardOrItemWarningSubPanelController.Data data = new HighLevelCardOrItemWarningSubPanelController.Data
            {
                ResultListData = warningItemList.ConvertAll(x=>((object)x)),
                OnConfirmButtonClicked = OnSoldWarningFinished,
                ReplaceDescription = ConstDataUtil.GetUIText(833),
            };
            
            Singleton<UIManager>.Instance.Popup(UIName.HighLevelCardOrItemWarning, data, false, false);
        }
        else
        {
            DoSoldOut();
        }
    }
        
    void OnSoldWarningFinished(UIView view)
    {
        DoSoldOut();
    }
    
    void DoSoldOut()
    {
        // The provider is cleared before closing, the same as on cancel.
        ModuleBase<ItemModule>.Instance.SellListItem(sellDataList);
       
        ItemSoldView.DataProvider = null;
        Singleton<UIManager>.Instance.Close(this);
    }

    void OnCancelSoldButton(GameObject button)
    {
        ItemSoldView.DataProvider = null;
        Singleton<UIManager>.Instance.Close(this);
    }
}
