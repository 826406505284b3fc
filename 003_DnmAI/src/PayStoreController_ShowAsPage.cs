/*
 * Runs in-app diamond purchases, for this page and for other callers through the static
 * StartPurchase. StartPurchase checks limits and any pending transaction, then stores the caller's
 * callbacks and starting VIP state in static fields. It attaches handlers to the StorePlugin
 * events and starts the platform purchase; the success handler passes the transaction to
 * PayStoreModule and the failure handler cleans up. CloseSucssessMessageHandler later compares the
 * VIP level, may play a level-up effect and VIP popup, and may open the attendance book. The page
 * itself loads goods on show, filters them by an added service and starts a purchase on item
 * click.
 */
using System;
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;
using UnityEngine;

public partial class PayStoreController : UIViewContainer
{
    #region LevelUpEffect
    const string LEVEL_UP_EFFECT_PATH = "U_MAIN_042_FX_01";
    const string VIP_LEVEL_UP_POPUP_PREFAB = "UI/Gacha/VIPLevelUpPopup";
    /// <summary>
    /// These are static because the store event handlers are static. They hold only the latest
    /// StartPurchase call's callbacks and starting state, so one purchase context is kept at a
    /// time.
    /// </summary>
    private static Action _SuccessFunc;
    private static Action _FailedFunc;
    private static Action<bool> _OnVipLevelUp;
    private static int _OldVipLevel;
    private static GameObject _EffectParent;
    /// <summary>
    /// Attendance group and diamond total are captured when a purchase starts; ShowVIPLevelUpPopup
    /// compares prevGroup with the current group and then updates it.
    /// </summary>
    private static int prevGroup, diamondNum;
    /// <summary>
    /// Reset to false by each StartPurchase; when true, the attendance book opens after the success
    /// message or the VIP popup.
    /// </summary>
    private static bool bAddService;
    #endregion

    public GameObject diamondInfoView;
    public UIListBase productListView;
    public GameObject closeView;
    public VIPInfoView vipInfoView;
    public UIButton vipDetailBtn;

    private List<PayStoreProduct> MyProductList;

    /// <summary>
    /// 購買物品，點下購買物品後執行的流程
    /// </summary>
    /// <param name="item">Item.</param>
    /// <param name="effectParent">Effect parent.</param>
    /// <param name="successFunc">Success func.</param>
    /// <param name="failedFunc">Failed func.</param>
    /// <param name="onVipLevelUp">On vip level up.</param>
    public static void StartPurchase(
        PayStoreProduct item,
        GameObject effectParent,
        Action successFunc,
        Action failedFunc,
        Action<bool> onVipLevelUp = null)
    {
        if (item == null) { return; }
        // The price string is parsed to decimal and rounded to an int diamond amount before
        // PayStoreModule checks the limit; for example, "4.99" becomes 5.
        if (ModuleBase<PayStoreModule>.Instance.CheckDiamondLimit(Mathf.RoundToInt((float)ConstDataUtil.StringToDecimal(item.Price))))
        {
            UnityEngine.Debug.LogWarning("ShowMessage(980)");
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(980));
            return;
        }

        var lastTransaction = ModuleBase<PlayerDataModule>.Instance.LocalData.LastStoreTransaction;
        // A stored earlier transaction blocks a new purchase, and the player is asked to log in
        // again.
        if (lastTransaction != null)
        {
            UnityEngine.Debug.LogWarning("ShowReloginDialog==Response_Result.err_InvalidReceipt");
            DNMTools.ShowReloginDialog(ConstDataUtil.GetMessage(1958));
            return;
        }

        prevGroup = ModuleBase<PlayerDataModule>.Instance.VipAttendanceGroup; 
        diamondNum = ModuleBase<PlayerDataModule>.Instance.TotalDiamond; //一開始的鑽石數量        

        _SuccessFunc = successFunc;
        _FailedFunc = failedFunc;
        _OnVipLevelUp = onVipLevelUp;
        _OldVipLevel = ModuleBase<PlayerDataModule>.Instance.VIPLevel;
        _EffectParent = effectParent; bAddService = false;

        #region 先判斷是不是會超過鑽石量
        try
        {
            // checked makes an int overflow of the sum throw; going over DIAMOND_MAX throws the
            // same exception, so both cases share message 839 below.
            int GosingDiamond = checked(ModuleBase<PlayerDataModule>.Instance.TotalDiamond + item.CurrentNum);
            if (GosingDiamond > ConstDataUtil.GetIVariable("DIAMOND_MAX"))
            {
                throw new OverflowException();
            }
        }
        catch (OverflowException)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(839));
            return;
        }
        #endregion

        // Loading stays open until a store handler closes it. Each handler detaches all three, so
        // they run once per purchase.
        Singleton<UIManager>.Instance.Open(UIName.Loading);
        StorePlugin.purchaseSuccessful += PurchaseSussfulHandler;
        StorePlugin.purchaseCancelled += PurchaseFailedHandler;
        StorePlugin.purchaseFailed += PurchaseFailedHandler;
        // The product's price and currency are kept in local data so the success handler can send
        // them with the transaction.
        ModuleBase<PlayerDataModule>.Instance.LocalData.LastStoreItem
            = new StoreKitProduct { price = item.Price, priceLocale = item.Currency };
        StoreBinding.purchaseProduct(item.ProductID);
    }

    static void PurchaseFailedHandler(string error)
    {
        Singleton<UIManager>.Instance.Close(UIName.Loading);
        // Cancellation and failure share this handler: the pending store item is dropped and
        // nothing is sent to the server.
        ModuleBase<PlayerDataModule>.Instance.LocalData.LastStoreItem = null;
        StorePlugin.purchaseSuccessful -= PurchaseSussfulHandler;
        StorePlugin.purchaseCancelled -= PurchaseFailedHandler;
        StorePlugin.purchaseFailed -= PurchaseFailedHandler;
    }

    static void PurchaseSussfulHandler(StoreKitTransaction transaction)
    {
        Singleton<UIManager>.Instance.Close(UIName.Loading);
        StorePlugin.purchaseSuccessful -= PurchaseSussfulHandler;
        StorePlugin.purchaseCancelled -= PurchaseFailedHandler;
        StorePlugin.purchaseFailed -= PurchaseFailedHandler;
        // The transaction is sent together with the item saved in StartPurchase; ConsumeHandler
        // receives the result.
        ModuleBase<PayStoreModule>.Instance.CommandPurchase(
            transaction,
            ModuleBase<PlayerDataModule>.Instance.LocalData.LastStoreItem,
            ConsumeHandler);
    }

    static void CloseSucssessMessageHandler(GameObject go)
    {
        // If the VIP level changed since StartPurchase, the level-up effect is loaded, and either
        // load outcome ends in ShowVIPLevelUpPopup. Without a change, only the attendance book may
        // open.
        if (_OldVipLevel != ModuleBase<PlayerDataModule>.Instance.VIPLevel)
        {
            IAssetToken token = Singleton<AssetManager>.Instance.LoadAsset(AssetHelper.GetFX(LEVEL_UP_EFFECT_PATH));
            token.OnComplete += LoadLevelupEndHandler;
            token.OnError += LoadLevelupErrorHandler;
        }
        else if (bAddService)
        {
            Singleton<UIManager>.Instance.Popup(UIName.AttendanceBook, true, false, false, false);
        }
    }

    static void ShowVIPLevelUpPopup()
    {
        // No popup appears in the battle scene; the attendance book check and the prevGroup update
        // below are skipped too.
        if (Application.loadedLevelName == "6Battle3DScene")
        {
            return;
        }

        GameObject prefab = Resources.Load(VIP_LEVEL_UP_POPUP_PREFAB) as GameObject;
        if (prefab == null)
        {
            UnityEngine.Debug.LogError("無法載入 VIP 升級介面");
            return;
        }

        // The popup is parented under the effect parent passed to StartPurchase and shown with the
        // current VIP info.
        GameObject popup = NGUITools.AddChild(_EffectParent, prefab);
        UIView view = popup.GetComponent<UIView>();
        if (view == null)
        {
            UnityEngine.Debug.LogError("VIP 升級介面沒有 UIView Component");
            return;
        }

        NGUITools.SetActive(popup, true);
        Singleton<UIManager>.Instance.Popup(view, ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo, false, false, false);

        int currentGroup = ModuleBase<PlayerDataModule>.Instance.VipAttendanceGroup;
        // If the VIP attendance group changed, the attendance book waits until the level-up view
        // finishes hiding; otherwise it opens at once when bAddService is set. prevGroup then
        // moves to the current group, so later checks compare against it.
        if (prevGroup != currentGroup)
        {
            Singleton<UIManager>.Instance.HideEndEvent += CheckLevelUpCloseHandler;
        }
        else if (bAddService)
        {
            Singleton<UIManager>.Instance.Popup(UIName.AttendanceBook, true, false, false, false);
        }
        prevGroup = currentGroup;
    }

    static void CheckLevelUpCloseHandler(UIView view)
    {
        // HideEndEvent fires for any view. Only the VIP level-up view's hide opens the attendance
        // book, and it also removes this handler so this happens once.
        if (view is VIPLevelUpController)
        {
            Singleton<UIManager>.Instance.HideEndEvent -= CheckLevelUpCloseHandler;
            Singleton<UIManager>.Instance.Popup(UIName.AttendanceBook, true, false, false, false);
        }
    }

    static void LoadLevelupErrorHandler(IAssetToken arg1, string arg2)
    {
        // A failed effect load still shows the popup, and the caller's level-up callback receives
        // false.
        ShowVIPLevelUpPopup();
        if (_OnVipLevelUp != null)
        {
            _OnVipLevelUp(false);
        }
    }

    static void LoadLevelupEndHandler(IAssetToken token)
    {
        GameObject effect = token.Content as GameObject;
        if (effect != null)
        {
            // Alpha is set from 1 to 1 after a 0.4 second delay. The sequence lists this before
            // the effect operation, which places the loaded effect at Vector3.zero under the
            // effect parent.
            AlphaOperation alphaOperation = new AlphaOperation(_EffectParent, 0f);
            alphaOperation.Delay = 0.4f;
            alphaOperation.FromValue = 1f;
            alphaOperation.ToValue = 1f;
            SequenceOperation sequence = new SequenceOperation(new IOperation[]
            {
                alphaOperation,
                new NcEffectOperation(_EffectParent, effect, Vector3.zero, -1f)
            });
            sequence.Execute(null);
        }

        // The popup and the true callback follow whenever the asset load completes, even if its
        // content is not a GameObject.
        ShowVIPLevelUpPopup();
        if (_OnVipLevelUp != null)
        {
            _OnVipLevelUp(true);
        }
    }

    public override string Title { get { return ConstDataUtil.GetUIText(657); } }

    protected override void Awake()
    {
        productListView.ItemClickEvent += ItemClickHandler;
        EventDelegate.Add(vipDetailBtn.onClick, VIPDetailBtnClickHandler);

        base.Awake();
        diamondInfoView.SetActive(true);
    }

    void OnDisable()
    {
        // Detaches the static store handlers when this page is disabled; removing a handler that
        // is not attached has no effect.
        StorePlugin.purchaseSuccessful -= PurchaseSussfulHandler;
        StorePlugin.purchaseCancelled -= PurchaseFailedHandler;
        StorePlugin.purchaseFailed -= PurchaseFailedHandler;
    }

    //刚跳转到该页面
    protected override void OnShow(object info)
    {
        vipInfoView.Show(ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo, null, true);
        NGUITools.SetActive(closeView, false);
    }
    protected override void OnShowLater()
    {
        // A closed store shows closeView instead of requesting goods.
        if (!ModuleBase<PayStoreModule>.Instance.IsOpen)
        {
            NGUITools.SetActive(closeView, true);
        }
        else
        {
            NGUITools.SetActive(productListView.gameObject, true);
            GetDiamondGoods();
        }
    }

    protected override void OnHideLater()
    {
        // Clearing the provider on hide means the next show rebuilds the list from a fresh
        // request.
        productListView.DataProvider = null;
    }

    //进入VIP等级详细信息页面
    void VIPDetailBtnClickHandler()
    {
        Singleton<UIManager>.Instance.OpenNextPage(UIName.VIP);
    }

    void ItemClickHandler(object data)
    {
        // Mapped to StartPurchase as follows. func2 is the success callback and rebuilds the
        // filtered list. func3 is the failure callback and returns to the previous page. func1 is
        // the VIP level-up callback and refreshes the VIP panel whether or not the effect loaded.
        Action<bool> func1 = loadEffectSuccess =>
        {
            vipInfoView.Show(ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo, null, true);
        };
        Action func2 = () =>
        {
            productListView.DataProvider = GetProductListDataProvider();
            productListView.Invalidate(true);
        };
        Action func3 = () =>
        {
            Singleton<UIManager>.Instance.OpenPrevPage();
        };

        StartPurchase(data as PayStoreProduct, gameObject, func2, func3, func1);
    }

    void GetDiamondGoods()
    {
        Action<bool> func = hadItems =>
        {
            // Loading, opened before the request, is closed here; if there are no goods, closeView
            // is shown.
            Singleton<UIManager>.Instance.Close(UIName.Loading);
            if (hadItems)
            {
                productListView.DataProvider = GetProductListDataProvider();
                productListView.Invalidate(true);
            }
            else
            {
                productListView.DataProvider = null;
                NGUITools.SetActive(closeView, true);
            }
        };

        Singleton<UIManager>.Instance.Open(UIName.Loading);
        ModuleBase<PayStoreModule>.Instance.GetDiamondGoods(func);
    }

    List<PayStoreProduct> GetProductListDataProvider()
    {
        // Without an added service of type 1, the module's own list is returned unchanged.
        AddedServiceData service = ModuleBase<PlayerDataModule>.Instance.AddedServices.GetServiceByType(1);
        if (service == null)
        {
            return ModuleBase<PayStoreModule>.Instance.ProductList;
        }
        MyProductList =  new List<PayStoreProduct>();
        foreach (var item in ModuleBase<PayStoreModule>.Instance.ProductList){
            // With a service, type-1 products are kept only when FreeNum matches the service ID;
            // other types always stay. For example, with service ID 5, a type-1 item with FreeNum
            // 3 is skipped and one with FreeNum 5 is kept.
            if(item.ProductType==1 && item.FreeNum != service.ID){
                continue;//不可购买项目
            }
            MyProductList.Add(item);
        }
        return MyProductList;
    }
}
