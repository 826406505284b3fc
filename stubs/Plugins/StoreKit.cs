// Stand-in for the native in-app store plug-in (StoreKit binding: StoreBinding, StorePlugin and
// their product/transaction data). The store answers unpaid: product data comes back empty and a
// purchase ends in purchaseFailed, unless a test's own call sets NextTransaction first.
using System;
using UnityEngine;

public class StoreKitProduct
{
	public string productIdentifier;
	public string localizedTitle;
	public string localizedDescription;
	public string price;
	public string priceLocale;
}

public class StoreKitTransaction
{
	public string originalJson;
	public string transactionReceipt;
}

/// <summary>
/// The store's events, raised on the caller's thread as the native side would through the engine.
/// </summary>
public static class StorePlugin
{
	public static event Action<StoreKitProduct[]> productListReceived;
	public static event Action<string> productListRequestFailed;
	public static event Action<StoreKitTransaction> purchaseSuccessful;
	public static event Action<string> purchaseFailed;
	public static event Action<string> purchaseCancelled;

	internal static void RaiseProductList(StoreKitProduct[] products)
	{
		if (productListReceived != null)
		{
			productListReceived(products);
		}
	}

	internal static void RaisePurchase(StoreKitTransaction transaction)
	{
		if (transaction != null)
		{
			if (purchaseSuccessful != null)
			{
				purchaseSuccessful(transaction);
			}
		}
		else if (purchaseFailed != null)
		{
			purchaseFailed("store unavailable: no payment was made");
		}
	}
}

public static class StoreBinding
{
	/// <summary>
	/// Test hook, set only by a test's own call: the next purchaseProduct succeeds with this
	/// transaction (then it is cleared). Left null, every purchase fails.
	/// </summary>
	public static StoreKitTransaction NextTransaction;

	public static bool canMakePayments()
	{
		return true;
	}

	/// <summary>
	/// The stand-in store knows no products, so the list comes back empty.
	/// </summary>
	public static void requestProductData(string[] productIdentifiers, int count)
	{
		StorePlugin.RaiseProductList(new StoreKitProduct[0]);
	}

	public static void purchaseProduct(string productIdentifier)
	{
		Debug.Log("StoreBinding.purchaseProduct " + productIdentifier);
		StoreKitTransaction transaction = NextTransaction;
		NextTransaction = null;
		StorePlugin.RaisePurchase(transaction);
	}
}
