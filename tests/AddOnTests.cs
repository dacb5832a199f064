using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class AddOnTests : GameTest
{
	private JsonObject m_Player;
	private string m_Failed;

	/// <summary>
	/// Installer and previous market are equal, so no market change runs. Any failure text from the
	/// add-on is kept in m_Failed for the asserts.
	/// </summary>
	private void StartShop(string installer)
	{
		Begin(installer, installer);
		m_Player = StartServer(0, 8);
		CAddOn.Instance.Init();
		CAddOn.Instance.onAddonFailed = error => m_Failed = error;
	}

	/// <summary>
	/// A player with no purchases has no "purchases" key, so an empty array is returned for it.
	/// </summary>
	private JsonArray Purchases() { return (JsonArray)m_Player["purchases"] ?? new JsonArray(); }

	private static ReceiptSyori.ReceiptManager Receipts { get { return ReceiptSyori.ReceiptManager.Instance; } }

	/// <summary>
	/// The receipt JSON holds only the product id, and the signature is fixed text.
	/// </summary>
	private static GooglePurchase Owned(string id) { return new GooglePurchase { productId = id, originalJson = "{\"productId\":\"" + id + "\"}", signature = "sig" }; }

	[Fact]
	public void BuyOnGooglePlayFailsUnpaidAndIsSentAndConsumedWhenPaid()
	{
		StartShop("google");
		CAddOnCheck.Instance.BuyAddon("gem_100", "");
		Frames(1);
		Assert.Equal("purchaseFailed:1:User canceled", m_Failed);
		// An unpaid buy saves nothing under "buyaddon" and leaves the buy flag off.
		Assert.Equal(0, CSaveLoadManager.LoadInt("buyaddon"));
		Assert.False(CAddOn.Instance.m_buyendflg);

		GoogleIAB.m_Paid = true;
		CAddOnCheck.Instance.BuyAddon("gem_100", "");
		Frames(1);
		Assert.StartsWith("gem_100&", Receipts.getData(1, "android_receipt"));
		// Waits for getFactor to fall to zero before reading the server's purchase list.
		Until(() => Receipts.getFactor() == 0);
		Assert.Equal("gem_100", (string)Purchases()[0]["addon_id"]);
		Assert.Equal("signed", (string)Purchases()[0]["signature"]);
		Assert.Empty(GoogleIAB.m_Owned);
		Assert.False(CAddOn.Instance.m_buyendflg);

		// An item already owned fails with code 7, which starts a check that restores it.
		GoogleIAB.m_Owned.Add(Owned("gem_500"));
		CAddOnCheck.Instance.BuyAddon("gem_500", "");
		Until(() => GoogleIAB.m_Owned.Count == 0);
		Assert.StartsWith("purchaseFailed:7:", m_Failed);
		Assert.Equal("gem_500", (string)Purchases()[1]["addon_id"]);
	}

	[Fact]
	public void BuyOnAppmartAnswersErrorNotInstalledAndValidation()
	{
		StartShop("appmart");
		CAddOnCheck.Instance.BuyAddon("gem_100", "");
		// Begin sets the buy answer to an error, which shows the generic error popup.
		Assert.True(Logged("popup confirm: エラーが発生しました。"));

		AppMart_Android.m_BuyAnswer = "Error: Not AppMart";
		CAddOnCheck.Instance.BuyAddon("gem_100", "");
		Assert.False(CAddOn.Instance.m_appmartExist);
		// Cleared so the check below matches only the popup from this buy.
		Host.Logs.Clear();
		CAddOnCheck.Instance.BuyAddon("gem_100", "");
		Assert.True(Logged("popup confirm: appmartがインストールされていません。"));
		// Closing the popup sets m_appmartExist back to true, so the next buy reaches AppMart
		// again.
		CPopup.m_OpenPopup.ButtonPress(0);
		Assert.True(CAddOn.Instance.m_appmartExist);

		AppMart_Android.m_BuyAnswer = "WaitForValidationPurchase=S1";
		CAddOnCheck.Instance.BuyAddon("gem_100", "");
		// Set by hand so the wait below ends only when the validation flow clears it.
		CAddOn.Instance.setBuyEndFlg(true);
		Until(() => !CAddOn.Instance.m_buyendflg);
		// The receipt is built from the settlement id in the answer and the product bought.
		Assert.Equal("{\"settlementId\":\"S1\",\"productId\":\"gem_100\"}", (string)Purchases()[0]["receipt"]);
	}

	[Fact]
	public void CheckGetsProductIdsThenRestoresAndConsumesEachOwnedItem()
	{
		StartShop("google");
		CAddOn.Instance.setBuyEndFlg(true);
		CSaveLoadManager.Save("buyaddon", 1);
		CAddOn.Instance.check();
		Until(() => !CAddOn.Instance.m_buyendflg);
		Assert.True(CAddOnCheck.Instance.m_getidlistcomplete);
		Assert.Equal(0, CSaveLoadManager.LoadInt("buyaddon"));

		GoogleIAB.m_Owned.AddRange(new[] { Owned("gem_100"), Owned("gem_500") });
		CAddOn.Instance.setBuyEndFlg(true);
		CAddOn.Instance.check();
		Frames(1);
		// One frame after the check, both owned items are queued.
		Assert.Equal(2, Receipts.getFactor());
		Until(() => !CAddOn.Instance.m_buyendflg);
		Assert.Empty(GoogleIAB.m_Owned);
		Assert.Equal(new[] { "gem_100", "gem_500" }, Purchases().Select(p => (string)p["addon_id"]));
		Assert.Equal(0, Receipts.getFactor());
	}

	[Fact]
	public void FailedQueryAndConsumeShowRetryPopups()
	{
		StartShop("google");
		GoogleIAB.m_QueryError = "Query failed";
		CAddOn.Instance.check();
		Until(() => Logged("popup"));
		// The first three failures offer only retry.
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal("popup confirm: 通信エラーが発生しました。 [retry]", Host.Logs.Last(l => l.StartsWith("popup")));
			CPopup.m_OpenPopup.ButtonPress(0);
			Frames(1);
		}
		// The fourth failure adds cancel.
		Assert.Equal("popup confirm: 通信エラーが発生しました。\n再試行しますか？ [retry] [cancel]", Host.Logs.Last(l => l.StartsWith("popup")));
		Assert.Equal(4, Host.Logs.Count(l => l.StartsWith("popup")));
		CAddOn.Instance.setBuyEndFlg(true);
		// Cancel ends the check and clears the buy flag set just before.
		CPopup.m_OpenPopup.ButtonPress(1);
		Assert.False(CAddOn.Instance.m_buyendflg);

		// The item is gone when the consume runs, then owned again for the retry.
		GoogleIAB.m_QueryError = null;
		GoogleIAB.m_Owned.Add(Owned("gem_100"));
		CAddOn.Instance.check();
		Until(() => GoogleIABEventListener.Instance.StatusType == GoogleIABEventListener.Status_Type.RESTORE_OK);
		// Removed once restore is done, so the consume fails and its popup carries the add-on id.
		GoogleIAB.m_Owned.Clear();
		Until(() => Logged("popup confirm: エラーが発生しました。"));
		Assert.Equal("gem_100", CPopup.m_OpenPopup.GetStatus("addonid"));
		GoogleIAB.m_Owned.Add(Owned("gem_100"));
		CPopup.m_OpenPopup.ButtonPress(0);
		Until(() => GoogleIAB.m_Owned.Count == 0 && !CAddOn.Instance.m_buyendflg);
	}
}
