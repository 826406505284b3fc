/*
 * Drives in-app diamond purchases. A server list of diamond goods is filtered and turned into
 * PayStoreProduct entries keyed by product ID, then those IDs are passed to StoreBinding to fetch
 * store prices. StorePlugin events carry the rest: ProductReceivedHandler copies store data into
 * matching entries and publishes a list sorted by diamond amount. A successful purchase saves its
 * transaction locally, and CommandPurchase sends the receipt to the server. The callback given to
 * GetDiamondGoods is stored and fired once, with false on every failure path.
 */
using DivinaMProtocol;
using DivinaMProtocol.Common;
using DivinaMProtocol.Consume;
using System.Collections.Generic;
using System;

public class PayStoreModule : ModuleBase<PayStoreModule>
{
    /// <summary>
    /// Read once in Startup from the IAP_ENABLE constant; IsOpen also requires the store to allow
    /// payments.
    /// </summary>
    private bool isOpen;
    private List<PayStoreProduct> productList;
    /// <summary>
    /// Rebuilt on each non-empty goods response and stays null before one arrives; FindProduct
    /// returns null in that case.
    /// </summary>
    private Dictionary<string, PayStoreProduct> productMap;

    /// <summary>
    /// 每月鑽石上限
    /// </summary>
    public int DiamondLimit;

    public List<PayStoreProduct> ProductList { get { return productList; } }
    /// <summary>
    /// Checked on every read, so store payment availability is queried each time.
    /// </summary>
    public bool IsOpen { get { return isOpen && StoreBinding.canMakePayments(); } }
    public override void Startup()
    {
        isOpen = ConstDataUtil.GetIVariable("IAP_ENABLE") == 1;
    }

    public override void Initialize()
    {
        this.RegisterCommandHandler<GetDiamondGoodsReq>(GetDiamondGoodsHandler);
        this.RegisterCommandHandler<ConsumeFromReceiptReq>(ConsumeFromReceiptHandler);
        this.RegisterCommandHandler<ConsumeReq>(ConsumeHandler);

        // The store events are static, so Dispose must remove these same handlers or the module
        // would keep receiving them.
        StorePlugin.productListReceived += ProductReceivedHandler;
        StorePlugin.productListRequestFailed += ProductReceivedFailedHandler;
        StorePlugin.purchaseSuccessful += PurchaseSuccessfulHandler;
        StorePlugin.purchaseFailed += PurchaseFailedHandler;
    }

    public override void Dispose()
    {
        StorePlugin.productListReceived -= ProductReceivedHandler;
        StorePlugin.productListRequestFailed -= ProductReceivedFailedHandler;
        StorePlugin.purchaseSuccessful -= PurchaseSuccessfulHandler;
        StorePlugin.purchaseFailed -= PurchaseFailedHandler;

        base.Dispose();
    }

    public PayStoreProduct FindProduct(string productID)
    {
        if (productMap == null)
        {
            return null;
        }

        PayStoreProduct item = null;
        productMap.TryGetValue(productID, out item);

        return item;
    }

    #region Event Handler
    private void GetDiamondGoodsHandler(object obj)
    {
        GetDiamondGoodsRes res = (GetDiamondGoodsRes)obj;
        // A null or empty goods list reports false at once and leaves the previous product map
        // untouched.
        if (res == null || res.goodsList == null || res.goodsList.Count <= 0)
        {
            Call_GetDiamondGoodsCallBack(false);
        }
        else
        {
            // Only product IDs containing this fixed substring are kept; the others are skipped
            // and never sent to the store.
            string fillter = null;
            fillter = "divinacute.jp.android";
            productMap = new Dictionary<string, PayStoreProduct>();

            List<String> idList = new List<string>();
            foreach (DiamondGoodsData info in res.goodsList)
            {
                if (string.IsNullOrEmpty(fillter) == false && info.productID.Contains(fillter) == false)
                {
                    continue;
                }

                PayStoreProduct item = PayStoreProduct.Create(info);
                productMap.Add(item.ProductID, item);
                idList.Add(info.productID);
            }
            try
            {
                // A throw from the store request is routed to the failure handler, so the waiting
                // callback still fires with false.
                StoreBinding.requestProductData(idList.ToArray(), idList.Count);
            }
            catch (Exception e)
            {
                ProductReceivedFailedHandler(e.Message);
            }
        }
    }

    private void ConsumeFromReceiptHandler(object data)
    {
        // A response of another type is ignored. Otherwise the saved transaction and store item
        // are cleared even when the result is not 1900 and an error is shown.
        ConsumeFromReceiptRes res = data as ConsumeFromReceiptRes;
        if (res != null)
        {
            if ((int)res.iResultValue != 1900)
            {
                PopupError(res.iResultValue);
            }

            ModuleBase<PlayerDataModule>.Instance.LocalData.LastStoreTransaction = null;
            ModuleBase<PlayerDataModule>.Instance.LocalData.LastStoreItem = null;
        }
    }

    private void ConsumeHandler(object data)
    {
        ConsumeRes res = (ConsumeRes)data;
        if ((int)res.iResultValue != 1900)
        {
            PopupError(res.iResultValue);
        }
    }

    /// <summary>
    /// Store products with no matching server entry are skipped, so only goods present in both
    /// sources are listed.
    /// </summary>
    private void ProductReceivedHandler(StoreKitProduct[] products)
    {
        List<PayStoreProduct> tempList = new List<PayStoreProduct>();
        foreach (StoreKitProduct data in products)
        {
            PayStoreProduct item = FindProduct(data.productIdentifier);
            if (item == null)
            {
                continue;
            }

            // Case-insensitive match. A "JPY" locale becomes "¥" before it is copied, so a price
            // of "480" displays as "¥ 480" through GetPriceLocalString.
            if (string.Compare(data.priceLocale, "JPY", true) == 0) {
                data.priceLocale = "¥"; // solve cant use JPY icon issue
            }
            item.UpdateProduct(data);
            tempList.Add(item);
        }

        // Ascending by diamond amount, e.g. 60, 300, 980, regardless of store order.
        tempList.Sort((x, y) => { return x.CurrentNum.CompareTo(y.CurrentNum); });
        productList = tempList;

        // Reports false when no store product matched a server entry.
        Call_GetDiamondGoodsCallBack(productList != null && productList.Count != 0);
    }

    private void ProductReceivedFailedHandler(string error)
    {
        UnityEngine.Debug.LogError("無法取回商品列表, error=" + error);

        Call_GetDiamondGoodsCallBack(false);
    }

    private void PurchaseSuccessfulHandler(StoreKitTransaction transacion)
    {
        // Saved to local data immediately, so the pending purchase persists until
        // ConsumeFromReceiptHandler clears it.
        ModuleBase<PlayerDataModule>.Instance.LocalData.LastStoreTransaction = transacion;
        ModuleBase<PlayerDataModule>.Instance.SaveLocalData();
    }

    private void PurchaseFailedHandler(string error)
    {
        UnityEngine.Debug.LogError(error);
    }
    #endregion

    #region Command Handler
    /// <summary>
    /// 向伺服器請求可購買的商品列表
    ///
    /// 請求完成後會由 GetDiamondGoodsHandler() 處理，並透過StoreBinding.requestProductData() 
    /// 取得商品詳細資料，而最後會呼叫 ProductReceivedHandler()。
    /// 若StoreBinding.requestProductData()呼叫失敗也會呼叫 ProductReceivedFailedHandler()
    /// </summary>
    private Action<bool> _GetDiamondGoodsCallBack;
    /// <summary>
    /// Replaces any callback still pending. The reply reaches GetDiamondGoodsHandler through the
    /// registered handler, which is why no per-send callback is passed.
    /// </summary>
    public void GetDiamondGoods(Action<bool> endFunc = null)
    {
        _GetDiamondGoodsCallBack = endFunc;
        Singleton<GameServerService>.Instance.SendCommand(new GetDiamondGoodsReq(), (Action<ServerServiceEvent>)null);
    }

    private void Call_GetDiamondGoodsCallBack(bool success)
    {
        if (_GetDiamondGoodsCallBack == null) { return; }
        Action<bool> callBack = _GetDiamondGoodsCallBack;
        // The callback is cleared before it is called, so each request reports once.
        _GetDiamondGoodsCallBack = null;
        callBack(success);
    }
    /// <summary>
    /// 購買結果為成功時呼叫此方法執行杯購商品的扣款
    /// </summary>
    public void CommandPurchase(StoreKitTransaction transaction, StoreKitProduct data, Action<ServerServiceEvent> callback)
    {
		// Price and currency come from the store product as given. The store type is always
		// ANDROID; the receipt is the transaction's originalJson and the signature its
		// transactionReceipt.
		ConsumeFromReceiptReq req = new ConsumeFromReceiptReq();
        req.price = data.price;
        req.currency = data.priceLocale;
        req.type = ConsumeFromReceiptReq.StoreType.ANDROID;
        req.Receipt = transaction.originalJson;
        req.Signture = transaction.transactionReceipt;
        SendCommand(req, callback);
    }
    #endregion

    /// <summary>
    /// Returns false when no limit is set (&lt;= 0). Otherwise it is true once this month's
    /// consumption plus the pending price reaches the limit: 9000 + 1000 &gt;= 10000 gives true.
    /// </summary>
    public bool CheckDiamondLimit(int nowItemPrice = 0)
    {
        if (DiamondLimit <= 0)
        {
            return false;
        }
        return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.MonthConsumption + nowItemPrice >= DiamondLimit;
    }

    /// <summary>
    /// False until a product list has been received; true as soon as any listed product has
    /// ProductType 1.
    /// </summary>
    public bool CheckMonthServiceProduct()
    {
        if (this.ProductList == null) { return false; }

        foreach (PayStoreProduct item in this.ProductList)
        {
            if (item.ProductType == 1)
            {
                return true;
            }
        }
        return false;
    }
}

/// <summary>
/// Server-side amounts and types are set once by Create; the store's price, title, locale and
/// description are filled later by UpdateProduct.
/// </summary>
public class PayStoreProduct
{
    private int currentNum = 0; // 幣值
    private int consumeNum = 0; // 付款金額
    private string productID = null;
    private string priceLocale;
    private string description = null;
    private string price = null; // 費用
    private string name = null;
    private int freeNum;
    private int productType;
    private int addedProductType;
    private int addedProductLimitOnce;
    private long productSeq;

    public PayStoreProduct() { }

    public int ProductType { get { return productType; } }
    public int AddedProductType { get { return addedProductType; } }
    public int AddedProductLimitOnce { get { return addedProductLimitOnce; } }
    public long ProductSeq { get { return productSeq; } }
    public int FreeNum { get { return freeNum; } }
    public string Name { get { return name; } }
    public int ConsumeNum { get { return consumeNum; } }
    public int CurrentNum { get { return currentNum; } }
    public string ProductID { get { return productID; } }
    public string Price { get { return price; } }
    public string Description { get { return description; } }
    public string Currency { get { return priceLocale; } }

    public string GetPriceLocalString()
    {
        return priceLocale + " " + price;
    }

    public void UpdateProduct(StoreKitProduct productData)
    {
        price = productData.price;
        name = productData.localizedTitle;
        priceLocale = productData.priceLocale;
        description = productData.localizedDescription;
    }

    /// <summary>
    /// Copies the server's cunsumeNum field into consumeNum; store fields stay null until
    /// UpdateProduct runs.
    /// </summary>
    public static PayStoreProduct Create(DiamondGoodsData data)
    {
        return new PayStoreProduct()
        {
            currentNum = data.currentNum,
            consumeNum = data.cunsumeNum,
            productID = data.productID,
            freeNum = data.freeNum,
            productSeq = data.productSeq,
            productType = data.productType,
            addedProductType = data.addedProductType,
            addedProductLimitOnce = data.addedProductLimitOnce
        };
    }
}
