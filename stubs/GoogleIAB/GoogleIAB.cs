// Stand-in for the Google Play billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase).
// It answers unpaid: the inventory is empty and a purchase fails. Only a test's own call sets
// m_Owned, m_Paid, m_QueryError or m_Supported.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
	public string productId;
	public string originalJson;
	public string signature;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void Raise(Delegate handler, params object[] args) { if (handler != null) handler.DynamicInvoke(args); }
	internal static void BillingSupported(bool supported) { if (supported) Raise(billingSupportedEvent); else Raise(billingNotSupportedEvent, "Billing service unavailable on device."); }
	internal static void QuerySucceeded(List<GooglePurchase> purchases) { Raise(queryInventorySucceededEvent, purchases); }
	internal static void QueryFailed(string error) { Raise(queryInventoryFailedEvent, error); }
	internal static void PurchaseSucceeded(GooglePurchase purchase) { Raise(purchaseSucceededEvent, purchase); }
	internal static void PurchaseFailed(string error, int response) { Raise(purchaseFailedEvent, error, response); }
	internal static void ConsumeSucceeded(GooglePurchase purchase) { Raise(consumePurchaseSucceededEvent, purchase); }
	internal static void ConsumeFailed(string error) { Raise(consumePurchaseFailedEvent, error); }
}

public static class GoogleIAB
{
	public static List<GooglePurchase> m_Owned = new List<GooglePurchase>();
	public static bool m_Paid;
	public static string m_QueryError;
	public static bool m_Supported = true;

	/// <summary>
	/// In this stub the supported or not-supported event is raised at once inside init, whereas the
	/// plugin reports it later, after binding to the billing service.
	/// </summary>
	public static void init(string publicKey) { GoogleIABManager.BillingSupported(m_Supported); }
	/// <summary>
	/// This stub ignores the setting; the plugin uses it to turn its own signature check on or off.
	/// </summary>
	public static void setAutoVerifySignatures(bool verify) { }
	public static void enableLogging(bool enable) { }
	public static bool areSubscriptionsSupported() { return m_Supported; }
	public static void unbindService() { }

	public static void queryInventory(string[] skus)
	{
		if (m_QueryError != null) GoogleIABManager.QueryFailed(m_QueryError);
		else GoogleIABManager.QuerySucceeded(new List<GooglePurchase>(m_Owned));
	}

	public static void purchaseProduct(string sku)
	{
		if (m_Owned.Exists(p => p.productId == sku) || !m_Paid)
		{
			if (m_Paid) GoogleIABManager.PurchaseFailed("Item Already Owned", 7);
			else GoogleIABManager.PurchaseFailed("User canceled", 1);
			return;
		}
		GooglePurchase purchase = new GooglePurchase { productId = sku, originalJson = "{\"productId\":\"" + sku + "\",\"purchaseToken\":\"" + Guid.NewGuid() + "\"}", signature = "signed" };
		m_Owned.Add(purchase);
		GoogleIABManager.PurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = m_Owned.Find(p => p.productId == sku);
		if (purchase == null)
		{
			GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
			return;
		}
		m_Owned.Remove(purchase);
		GoogleIABManager.ConsumeSucceeded(purchase);
	}
}
