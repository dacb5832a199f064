using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class TitlePurchaseCheckTests : GameTest
{
	private JsonObject m_Player;

	/// <summary>
	/// Null means nothing pending. Otherwise a receipt is stored while billing still owns the item,
	/// so the title check must send and consume it.
	/// </summary>
	private void Pending(string addon_id)
	{
		m_Player = StartServer(0, 8);
		SaveStatus(0, 8);
		if (addon_id == null) return;
		ReceiptSyori.ReceiptManager.Instance.add(addon_id + "&{}&sig", "android_receipt");
		GoogleIAB.m_Owned.Add(new GooglePurchase { productId = addon_id, originalJson = "{}", signature = "sig" });
	}

	[Fact]
	public void NothingPendingChecksInventoryAndRoutesOn()
	{
		Pending(null);
		TitleTap();
		Until(() => Application.loadedLevelName == "MyPage");
		Assert.True(Logged("WebApi PRODUCT_ID_LIST error_code 0"));
		Assert.Equal(GoogleIABEventListener.Status_Type.RESTORE_OK, GoogleIABEventListener.Instance.StatusType);
		Assert.False(Logged("addon check time out"));
	}

	[Fact]
	public void PendingPurchaseIsSentAndConsumedBeforeRouting()
	{
		Pending("gem_100");
		TitleTap();
		Until(() => Application.loadedLevelName == "MyPage");
		Assert.Equal("gem_100", (string)m_Player["purchases"][0]["addon_id"]);
		Assert.Empty(GoogleIAB.m_Owned);
	}

	[Fact]
	public void BillingNotAvailableAsksThenReInitsAndChecksAgain()
	{
		Pending(null);
		GoogleIAB.m_Supported = false;
		TitleTap();
		Until(() => Logged("popup confirm: GooglePlayにアクセスできません。"));
		Assert.Equal(GoogleIABEventListener.IAB_SPSTATE.DISABLE, GoogleIABEventListener.Instance.m_iabsupport);
		GoogleIAB.m_Supported = true;
		CPopup.m_OpenPopup.ButtonPress(0);
		Until(() => Application.loadedLevelName == "MyPage");
	}

	[Fact]
	public void RefusedPendingPurchaseStaysUnconsumedUntilTimeLimitPasses()
	{
		// gem_999 is not among the server's products, and the test expects PURCHASE to answer code
		// 2.
		Pending("gem_999");
		TitleTap();
		Until(() => Logged("WebApi PURCHASE error_code 2"));
		Assert.NotEqual("MyPage", Application.loadedLevelName);
		// Routing waits for the check's time limit, so the wait is longer. The refused item stays
		// owned.
		Until(() => Application.loadedLevelName == "MyPage", 30);
		Assert.True(Logged("addon check time out"));
		Assert.Single(GoogleIAB.m_Owned);
	}
}
