/*
 * Shows the diamond store as a closable popup. On show it displays VIP info, then either the
 * closed-store view or the goods fetched from PayStoreModule. A click on a product starts a
 * purchase through PayStoreController.StartPurchase. Unlike the store page, it lists the module's
 * products unfiltered and does nothing on purchase success or failure except refresh VIP info on
 * level-up.
 */
using UnityEngine;
using System;
using DivinaMProtocol;

public class PayStorePopupController : UIViewContainer
{
    [SerializeField]
    private UIButton closeBtn;
    [SerializeField]
    private UIListBase productListView;
    [SerializeField]
    private GameObject closeView;
    [SerializeField]
    private VIPInfoView vipInfoView;
    [SerializeField]
    private GameObject diamondInfoView;

    public override string Title { get { return ConstDataUtil.GetUIText(657); } }

    protected override void Awake()
    {
        base.Awake();
        productListView.ItemClickEvent += ItemClickHandler;
        EventDelegate.Add(closeBtn.onClick, closeBtnClickHandler);
        diamondInfoView.SetActive(true);
    }

    void ItemClickHandler(object data)
    {
        Action<bool> func1 = loadEffectSuccess =>
        {
            vipInfoView.Show(ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo, null, true);
        };
        // Success and failure callbacks do nothing here; only a VIP level-up refreshes the VIP
        // panel.
        Action func2 = () => {};
        Action func3 = () => { };

        PayStoreController.StartPurchase(data as PayStoreProduct, gameObject, func2, func3, func1);
    }

    //刚跳转到该页面
    protected override void OnShow(object info)
    {
        base.OnShow(info);
        NGUITools.SetActive(closeView, false);
        vipInfoView.Show(ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo, null, true);
    }
    protected override void OnShowLater()
    {
        // A closed store shows closeView; otherwise the list is shown and goods are requested.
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

    void closeBtnClickHandler()
    {
        Singleton<UIManager>.Instance.Close(UIName.PayStorePopup);
    }

    void GetDiamondGoods()
    {
        Action<bool> func = hadItems =>
        {
            // Loading, opened before the request, is closed in this callback. With goods the list
            // is rebuilt and refreshed; without them closeView appears.
            Singleton<UIManager>.Instance.Close(UIName.Loading);
            if (hadItems)
            {
                productListView.DataProvider = ModuleBase<PayStoreModule>.Instance.ProductList;
                productListView.Invalidate(true);
                productListView.Refresh(true);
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

    protected override void OnHideLater()
    {
        // Dropping the provider on hide forces a fresh list on the next show.
        productListView.DataProvider = null;
    }
}
