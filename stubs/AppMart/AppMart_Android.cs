// Stand-in for the appmart billing plug-in. It answers through GameObject.SendMessage; a purchase
// answers an error unless a test's own call sets m_BuyAnswer.
using UnityEngine;

public class AppMart_Android
{
	public static string m_BuyAnswer = "Error: purchase failed";
	private string m_ObjectName;
	private string m_CallbackMethod;
	private bool m_Pending;

	public AppMart_Android(string objectName, string callbackMethod, bool debug)
	{
		m_ObjectName = objectName;
		m_CallbackMethod = callbackMethod;
	}

	public void BuyItem(string itemId)
	{
		m_Pending = m_BuyAnswer.StartsWith("WaitForValidationPurchase");
		Answer(m_BuyAnswer);
	}

	public void ConfirmSettlement()
	{
		Answer(m_Pending ? "successPurchase" : "Error: no settlement");
		m_Pending = false;
	}

	private void Answer(string text) { GameObject.Find(m_ObjectName).SendMessage(m_CallbackMethod, text); }
}
