/*
 * Awake subscribes to every GoogleIABManager event and turns each into a StatusType value plus its
 * data. The inventory query stores the purchases and their receipt strings, a purchase stores one
 * receipt string, and failures store the error text. Callers poll StatusType after a billing call;
 * StateReset puts it back to NONE so the next answer can be told apart.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Listens to the Google billing events and keeps their outcome for CAddOn.
/// </summary>
public class GoogleIABEventListener : CSingleton<GoogleIABEventListener>
{
	public enum Status_Type
	{
		NONE,
		BILLING_OK,
		BILLING_ERROR,
		RESTORE_OK,
		RESTORE_CONNECTIONFAILED,
		CONSUME_SUCCESS,
		CONSUME_ERROR,
	}

	public enum IAB_SPSTATE
	{
		UNINIT,
		DISABLE,
		CONNECT_FAILED,
	}

	public Status_Type StatusType { get; private set; }
	public IAB_SPSTATE m_iabsupport;
	public List<string> m_restorelist = new List<string>();
	public List<GooglePurchase> m_purchases = new List<GooglePurchase>();
	public string m_game_api_receiptdata;
	public string m_error = string.Empty;

	void Awake()
	{
		// Support sets UNINIT, and no support sets DISABLE.
		GoogleIABManager.billingSupportedEvent += () => m_iabsupport = IAB_SPSTATE.UNINIT;
		GoogleIABManager.billingNotSupportedEvent += error => m_iabsupport = IAB_SPSTATE.DISABLE;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent += error => SetError(Status_Type.RESTORE_CONNECTIONFAILED, error);
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceeded;
		// For example, response 1 with error "User canceled" stores "purchaseFailed:1:User
		// canceled".
		GoogleIABManager.purchaseFailedEvent += (error, response) => SetError(Status_Type.BILLING_ERROR, "purchaseFailed:" + response + ":" + error);
		// Only the status changes; the purchase stays in m_purchases and m_restorelist.
		GoogleIABManager.consumePurchaseSucceededEvent += purchase => StatusType = Status_Type.CONSUME_SUCCESS;
		GoogleIABManager.consumePurchaseFailedEvent += error => SetError(Status_Type.CONSUME_ERROR, error);
	}

	public void StateReset()
	{
		StatusType = Status_Type.NONE;
	}

	// 商品ID&レシート&署名
	private static string ReceiptData(GooglePurchase purchase)
	{
		return purchase.productId + "&" + purchase.originalJson + "&" + purchase.signature;
	}

	private void queryInventorySucceeded(List<GooglePurchase> purchases)
	{
		// Replaces both lists with the event's list and one receipt string per purchase, in the
		// same order.
		m_purchases = purchases;
		m_restorelist = purchases.ConvertAll(ReceiptData);
		StatusType = Status_Type.RESTORE_OK;
	}

	private void purchaseSucceeded(GooglePurchase purchase)
	{
		m_game_api_receiptdata = ReceiptData(purchase);
		StatusType = Status_Type.BILLING_OK;
	}

	private void SetError(Status_Type type, string error)
	{
		m_error = error;
		StatusType = type;
	}
}
