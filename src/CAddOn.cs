/*
 * Handles in-app add-on purchases through one of two billing paths, chosen by
 * CCommonManager.Instance.m_Market. For "appmart", it calls AppMart_Android directly and gets
 * results as messages in RecievedResultAppMart. Otherwise it makes GoogleIAB calls and, each frame
 * in UpdateAddon, polls GoogleIABEventListener.Instance.StatusType according to m_primeState. A
 * purchase moves the state to RECEIPT, an inventory query to RESTORE or CONSUME_RESTORESTART, and
 * a consume to CONSUME; once a result is handled, the state returns to NO. Queried purchases are
 * kept in m_restorelist and m_purchases, are consumed from index 0 and are reported to
 * onAddonBuyComplete one at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CAddOn : MonoBehaviour {
	
	public bool m_AppmartDebug = true;
	/// <summary>
	/// Static, so one AppMart_Android connection is shared by every CAddOn; Awake creates it only
	/// when it is still null, and OnPopupImperfectAddonPressedReinit replaces it.
	/// </summary>
	public static AppMart_Android m_AppmartShop = null;
	public string m_SettlementId = string.Empty;
	
	private string m_AppmartAddonID = string.Empty;
	
	private string m_inst { get; set; }
	/// <summary>
	/// Set to true by BuyAddOn on the Google path; cleared when the last queued item is consumed,
	/// when a query finds nothing, on most onFailed codes, or when a retry popup is cancelled.
	/// </summary>
	public bool m_buyendflg { get; private set; }
	public bool m_buypopupflg { get; set; }
	/// <summary>
	/// This class only writes 0 to it, in Awake and on a Google billing error.
	/// </summary>
	public int m_newbuyflg { get; set; }

	private bool m_shopin_flg = false;

	private checkFunc onTransactionCheckEnded;
	public resultFunc onAddonComplete;
	public resultFunc onAddonFailed;	
	public resultFunc onAddonCheckFailed;
	public resultFunc onAddonFinish;
	public resultFunc onAddonError;
	public buyResultFunc onAddonBuyComplete;

	/// <summary>
	/// Callback stored by finishAllTransaction and run by OnFinishAllTransaction.
	/// </summary>
	private finishFunc onFinishAllTransactionEnded;
	
	private GameObject GetObj;
	/// <summary>
	/// True from an appmart BuyItem call until a resume, an error message or a "Not AppMart"
	/// message stops the wait animation and timeout.
	/// </summary>
	private bool m_AppmartStartFlag;
	
	public bool m_appmartExist;

	private static CAddOn instance;

	public static CAddOn Instance
	{
		get
		{
			if(instance == null)
			{
				// AddComponent runs Awake right away, so CCommonManager.Instance must already hold
				// its market settings. The object is named "CAddOn", and Awake passes that name to
				// AppMart_Android.
				instance = new GameObject("CAddOn").AddComponent<CAddOn>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Call before BuyAddOn or check on the Google path: it clears the listener's status, starts
	/// GoogleIAB with an empty key and no automatic signature check, and loads stored receipt data.
	/// The appmart path needs no setup here.
	/// </summary>
	public void Init()
	{
		m_shopin_flg = false;

		if(CCommonManager.Instance.m_Market == "appmart")
		{
		}
		else
		{
			GoogleIABEventListener.Instance.StateReset();
			GoogleIAB.init("");
			GoogleIAB.setAutoVerifySignatures(false);
			GoogleIAB.enableLogging(true);
			ReceiptSyori.ReceiptManager.Instance.initData();
		}
	}

	/// <summary>
	/// Restarts GoogleIAB with the same empty key that Init uses, without resetting the listener or
	/// receipt data.
	/// </summary>
	public void ReInit()
	{
		GoogleIAB.init("");
	}

	public void setBuyEndFlg(bool _flg){
		m_buyendflg = _flg;
	}
	
	public void SetShopInFlg(bool _flg)
	{
		m_shopin_flg = _flg;
	}
	
	//AddonId_GOOGLE作成用
	public void setProductIDList(string[] str){
		// Stores a copy, so later changes to the caller's array don't alter the list passed to
		// queryInventory.
		m_productIDList = (string[])str.Clone();
	}

	public string[] getProductIDList(){
		return m_productIDList;
	}

	private static CAddOn m_AppmartInstance = null;
	
	/// <summary>
	/// Drives the per-frame switch in UpdateAddon. NO does nothing, and each other value waits for
	/// a matching listener status.
	/// </summary>
	public enum Prime_State
	{
	    NO = 0,
	    GET_IDLIST,
		RECEIPT,
		RESTORE,
		CONSUME,
		CONSUME_RESTORESTART ,
	};

	private List<string> m_restorelist;
	private List<GooglePurchase> m_purchases;
	private bool m_restoreflg;
	private string[] m_productIDList;

	public Prime_State m_primeState { get; private set; }

	string m_getlist_after_addonid = null;

	/// <summary>
	/// The state UpdateAddon moves to once the server product ID list is ready.
	/// </summary>
	Prime_State m_getlist_after_state;

	/// <summary>
	/// Only stores the add-on ID and enters GET_IDLIST. The state taken after the list arrives is
	/// whatever m_getlist_after_state holds.
	/// </summary>
	public void ServerProductIDListGetBegin(string addon_id) {
		m_getlist_after_addonid = addon_id;

		m_primeState = Prime_State.GET_IDLIST;
	}

	/// <summary>
	/// Used by check to fetch the product ID list first and then continue in the given state. The
	/// CONSUME_RESTORESTART target keeps the current lists, and any other target clears them.
	/// </summary>
	public void ServerProductIDListGetBeginState(Prime_State state) {
		m_getlist_after_state = state;

		m_primeState = Prime_State.GET_IDLIST;

		
	}

	void Awake(){
		m_buypopupflg = false;
    	m_buyendflg = false;

		//Android用 AppMart用の初期化
		if(CCommonManager.Instance.m_InstallationSource == "appmart"){
			if(m_AppmartInstance == null) {
				m_AppmartInstance = this;
				DontDestroyOnLoad(transform);
				if(m_AppmartShop == null) {
					m_appmartExist = true;
					// Passes this object's name and the callback method name, so store results
					// come back into RecievedResultAppMart.
					m_AppmartShop = new AppMart_Android(gameObject.name, "RecievedResultAppMart", m_AppmartDebug);
				}
			}
		}
		
		//Apkがアップデートされた場合m_productIDListの初期化、前ストアがAppMartではない場合の初期化
		if(CCommonManager.Instance.m_InstallationSource != "appmart" || CCommonManager.Instance.m_PreviousMarket != "appmart")
		{
			//初期化
			m_restorelist = new List<string>();
			// Allocates the Google-path lists and starts in NO, so UpdateAddon does nothing until
			// BuyAddOn, check or a popup retry starts a flow.
			m_purchases = new List<GooglePurchase>();
			m_restoreflg = false;
	    	m_primeState = Prime_State.NO;
			m_newbuyflg = 0;
		}
	}
	
	void Update(){

		UpdateAddon ();
	}

	/// <summary>
	/// Runs once per frame. Each waiting state checks the listener's status and, on success or
	/// error, sets the state back to NO, so each result is handled only once.
	/// </summary>
	void UpdateAddon(){

		//appmartだったらこの先の処理は行わない

		// Appmartを使うパターン
		if (CCommonManager.Instance.m_Market == "appmart") {
			// appmart
			return;
		} 

		// GooglePlayを使うパターン
		switch (m_primeState) {
		case Prime_State.NO:
			{

			}
			break;
			
		case Prime_State.GET_IDLIST:
			{
				// Polled every frame until getServerProductIDList returns true. The inventory
				// query then uses m_productIDList, so the list must have been set through
				// setProductIDList.
				if (CAddOnCheck.Instance.getServerProductIDList ()) {
					if(m_getlist_after_state == Prime_State.CONSUME_RESTORESTART)
					{
						// The listener status is reset before the query, so a status left by an
						// earlier operation can't satisfy the new state.
						GoogleIABEventListener.Instance.StateReset();
						
						m_primeState = m_getlist_after_state;
						
						string[] productlist = m_productIDList;

						GoogleIAB.queryInventory(productlist);
					}
					else
					{
						GoogleIABEventListener.Instance.StateReset();

						m_primeState = m_getlist_after_state;
						
						string[] productlist = m_productIDList;
						
                        //思わぬ不具合があるのでここでreset

						//初期化
						m_restorelist.Clear();
						m_purchases.Clear();
						m_restoreflg = true;

						GoogleIAB.queryInventory(productlist);
					}

				} else {
					
				}
			}
			break;
			
		case Prime_State.RECEIPT:
			{

				//正常にレシートが取得できたケース
				if(GoogleIABEventListener.Instance.StatusType == GoogleIABEventListener.Status_Type.BILLING_OK)
				{
					// The pending add-on ID is cleared before the receipt is saved and reported.
					PlayerPrefs.SetString("BuyAddonID", null);

					//レシートを保存
					ReceiptSyori.ReceiptManager.Instance.add(GoogleIABEventListener.Instance.m_game_api_receiptdata,"android_receipt");
					// The receipt string is split on '&' in onComplete into add-on ID, receipt and
					// signature.
					onComplete(GoogleIABEventListener.Instance.m_game_api_receiptdata);
				  
					m_primeState = Prime_State.NO;
				}
				//何らかの理由によりレシートが取得できなかった場合
				else if(GoogleIABEventListener.Instance.StatusType == GoogleIABEventListener.Status_Type.BILLING_ERROR)
				{
					m_primeState = Prime_State.NO;

					//連打状態を解除する
					m_newbuyflg = 0;

					onFailed(GoogleIABEventListener.Instance.m_error);
				}
			}
			break;
			
		case Prime_State.RESTORE:
			{

				//正常に全レシートを取得できたケース
				if (GoogleIABEventListener.Instance.StatusType == GoogleIABEventListener.Status_Type.RESTORE_OK) {
					
					// A successful query ends the wait animation and timeout whether or not any
					// purchases were found.
					CWaitAnime.waitEnd();

					CAddOnCheck.Instance.callTimeOutStop();
					
					CPurchaseLog.clearText();
					
					m_primeState = Prime_State.NO;
					
					if(GoogleIABEventListener.Instance.m_restorelist.Count > 0)
					{
						// These take the listener's lists themselves, not copies, so the RemoveAt
						// calls in CONSUME change them too.
						m_restorelist = GoogleIABEventListener.Instance.m_restorelist;
						m_purchases = GoogleIABEventListener.Instance.m_purchases;
						
						
						m_restoreflg = true;


						PlayerPrefs.SetString("BuyAddonID", null);

						//AddOn焼けPlayerPrefsに保存
						int i2 = 0;
						for (i2=0; i2<m_restorelist.Count; i2++) {
							ReceiptSyori.ReceiptManager.Instance.add(m_restorelist[i2],"android_receipt");
						}

						
						//購入ストックが終わるまでコールバック
						onComplete (m_restorelist [0]);
					}
					else
					{
						m_buyendflg = false;
						CSaveLoadManager.Save("buyaddon", 0);	//フラグ解除
					}
				}
				//何らかの理由によりレシートを取得できなかったケース
				else if (GoogleIABEventListener.Instance.StatusType == GoogleIABEventListener.Status_Type.RESTORE_CONNECTIONFAILED) {
					
					CWaitAnime.waitEnd();

					CAddOnCheck.Instance.callTimeOutStop();

					string mess = "Can't start async operation (refresh inventory) because another async operation(launchPurchaseFlow) is in progress.";
					// Only this exact message, about an async purchase flow still in progress,
					// leads to a repeat purchase of the stored BuyAddonID with empty conditions.
					if(GoogleIABEventListener.Instance.m_error.CompareTo(mess)==0) {
						//（全ストックのリストア）待ち時間改善策
						string conditions = "";
						conditions = "";

						//何らかの理由によりリストア後に保存してあったデータから復元できなくなった場合の不具合改善策
						if(PlayerPrefs.GetString("BuyAddonID")==null) {
							//何もしない
						}
						else {
							CAddOnCheck.Instance.BuyAddon(PlayerPrefs.GetString("BuyAddonID"), conditions);
						}
					}
					else {

						m_primeState = Prime_State.NO;
						
						if(PlayerPrefs.GetString("BuyAddonID")!=null) {
							CPopup popup = new GameObject().AddComponent<CPopup>();
							popup.PopupID = 1;
							popup.OnButtonPressed = OnPopupRestoreConnectionFailedPressed;
	
							// While CAddOnCheck.Instance.addPopupCount() returns less than 4, the
							// popup offers only retry. After that it also offers cancel, which the
							// handler receives as an index other than 0.
							if(CAddOnCheck.Instance.addPopupCount()<4) {
								popup.CreatePopup(CPopup.eWINDOW_TYPE.NORMAL, CPopup.eTITLE_TYPE.confirm, 615, "通信エラーが発生しました。", CPopup.eBUTTON_TYPE.retry, CPopup.eBUTTON_TYPE.none);
							}
							else {
								popup.CreatePopup(CPopup.eWINDOW_TYPE.NORMAL, CPopup.eTITLE_TYPE.confirm, 615, "通信エラーが発生しました。\n再試行しますか？", CPopup.eBUTTON_TYPE.retry, CPopup.eBUTTON_TYPE.cancel);
							}
						}
					}
				}
			}
			break;
		case Prime_State.CONSUME:
			{

				//正常にAddonのコンシュームをした場合
				if(GoogleIABEventListener.Instance.StatusType == GoogleIABEventListener.Status_Type.CONSUME_SUCCESS)
				{
					CWaitAnime.waitEnd();

					CAddOnCheck.Instance.callTimeOutStop();
					
					m_primeState = Prime_State.NO;
					
					// The two lists are kept in step, so index 0 of each refers to the same
					// purchase; one stored receipt is deleted for each consumed item.
					if(m_restorelist.Count>0) {
						
						m_restorelist.RemoveAt(0);
						m_purchases.RemoveAt(0);
						
						ReceiptSyori.ReceiptManager.Instance.delete("android_receipt");	
						
						if(m_restorelist.Count>0) {
							//次のストックのコンシュームします
							//コールバック
							onComplete (m_restorelist[0]);
						}
						else {
							//全て終わったので各フラグをクリア
							m_restoreflg = false;
							m_buyendflg = false;
							CSaveLoadManager.Save("buyaddon", 0);		//フラグ解除
						}
					}
					else {
						m_restoreflg = false;
						CSaveLoadManager.Save("buyaddon", 0);		//フラグ解除
						ReceiptSyori.ReceiptManager.Instance.delete("android_receipt");	
						
						m_buyendflg = false;
					}
				}
				else if(GoogleIABEventListener.Instance.StatusType == GoogleIABEventListener.Status_Type.CONSUME_ERROR)
				{
					CWaitAnime.waitEnd();

					CAddOnCheck.Instance.callTimeOutStop();
					
					m_primeState = Prime_State.NO;
					
					// The listener's current list decides the outcome. If it is empty, nothing is
					// left to consume and the flow ends; otherwise a retry popup carrying the
					// add-on ID is shown.
					m_restorelist = GoogleIABEventListener.Instance.m_restorelist;

					if(CAddOnCheck.Instance.m_received_addon_id!=null) {
						if(m_restorelist.Count==0) {
							m_restoreflg = false;
							CSaveLoadManager.Save("buyaddon", 0);		//フラグ解除
							ReceiptSyori.ReceiptManager.Instance.delete("android_receipt");
							m_buyendflg = false;
						}
						else {
				
							CPopup popup = new GameObject().AddComponent<CPopup>();
							popup.SetStatus("addonid", CAddOnCheck.Instance.m_received_addon_id);
	
							popup.PopupID = 1;
							popup.OnButtonPressed = OnPopupConsumeConnectionFailedPressed;
	
							if(CAddOnCheck.Instance.addPopupCount()<4) {
								popup.CreatePopup(CPopup.eWINDOW_TYPE.NORMAL, CPopup.eTITLE_TYPE.confirm, 615, "エラーが発生しました。", CPopup.eBUTTON_TYPE.retry, CPopup.eBUTTON_TYPE.none);
							}
							else {
								popup.CreatePopup(CPopup.eWINDOW_TYPE.NORMAL, CPopup.eTITLE_TYPE.confirm, 615, "エラーが発生しました。\n再試行しますか？", CPopup.eBUTTON_TYPE.retry, CPopup.eBUTTON_TYPE.cancel);
							}
						}
					}
				}
			}
			break;
		// Re-queries inventory after a failed consume and consumes the first result directly
		// through finish, without calling onComplete.
		case Prime_State.CONSUME_RESTORESTART:
			{

				//正常にAddonのコンシュームをした場合
				if(GoogleIABEventListener.Instance.StatusType == GoogleIABEventListener.Status_Type.RESTORE_OK)
				{

					CWaitAnime.waitEnd();

					CAddOnCheck.Instance.callTimeOutStop();
					
					CPurchaseLog.clearText();
					
					m_primeState = Prime_State.NO;
					
					// Branches on the purchase count, because finish needs
					// m_purchases[0].productId.
					if(GoogleIABEventListener.Instance.m_purchases.Count>0)
					{
						m_restorelist = GoogleIABEventListener.Instance.m_restorelist;
						m_purchases = GoogleIABEventListener.Instance.m_purchases;
						
						m_restoreflg = true;

						PlayerPrefs.SetString("BuyAddonID", null);

						//AddOn焼けPlayerPrefsに保存
						int i2 = 0;
						for (i2=0; i2<m_restorelist.Count; i2++) {
							ReceiptSyori.ReceiptManager.Instance.add(m_restorelist[i2],"android_receipt");
						}

						//最初のストックをコンシュームする
						finish(m_purchases[0].productId);
					}
					else
					{
						m_restoreflg = false;
						CSaveLoadManager.Save("buyaddon", 0);	//フラグ解除
						ReceiptSyori.ReceiptManager.Instance.delete("android_receipt");	

						m_buyendflg = false;
					}
				}
				//何らかの理由によりリストアできなかったケース
				else if (GoogleIABEventListener.Instance.StatusType == GoogleIABEventListener.Status_Type.RESTORE_CONNECTIONFAILED) {

					CWaitAnime.waitEnd();

					CAddOnCheck.Instance.callTimeOutStop();
					
					m_primeState = Prime_State.NO;
					
					if(CAddOnCheck.Instance.m_received_addon_id!=null) {
						
						CPopup popup = new GameObject().AddComponent<CPopup>();
						popup.SetStatus("addonid", CAddOnCheck.Instance.m_received_addon_id);
						popup.PopupID = 1;
						popup.OnButtonPressed = OnPopupConsumeConnectionFailedPressed;
	
						if(CAddOnCheck.Instance.addPopupCount()<4) {
							popup.CreatePopup(CPopup.eWINDOW_TYPE.NORMAL, CPopup.eTITLE_TYPE.confirm, 615, "通信エラーが発生しました。", CPopup.eBUTTON_TYPE.retry, CPopup.eBUTTON_TYPE.none);
						}
						else {
							popup.CreatePopup(CPopup.eWINDOW_TYPE.NORMAL, CPopup.eTITLE_TYPE.confirm, 615, "通信エラーが発生しました。\n再試行しますか？", CPopup.eBUTTON_TYPE.retry, CPopup.eBUTTON_TYPE.cancel);
						}
					}
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// On retry (index 0), queries inventory for the popup's single add-on ID and waits in RESTORE;
	/// any other button only clears m_buyendflg.
	/// </summary>
	void OnPopupRestoreConnectionFailedPressed(CPopup popup, int index)
	{	
		string addon_id = (string)popup.GetStatus("addonid");

		Destroy(popup.gameObject);
		
		if (index == 0) 
		{	
			CWaitAnime.waitStart();
			
			GoogleIABEventListener.Instance.StateReset();

			string[] productlist = new string[] { addon_id };
			
			//初期化
			m_restorelist.Clear();
			m_purchases.Clear();
			m_restoreflg = true;

			GoogleIAB.queryInventory(productlist);
			
			m_primeState = Prime_State.RESTORE;
		} else {
			m_buyendflg = false;
		}
	}
	
	/// <summary>
	/// Same retry shape as above, but waits in CONSUME_RESTORESTART, so the queried item is
	/// consumed straight away.
	/// </summary>
	void OnPopupConsumeConnectionFailedPressed(CPopup popup, int index)
	{	
		string addon_id = (string)popup.GetStatus("addonid");

		Destroy(popup.gameObject);
		
		if (index == 0) 
		{			
			CWaitAnime.waitStart();
			
			GoogleIABEventListener.Instance.StateReset();

			string[] productlist = new string[] { addon_id };
			GoogleIAB.queryInventory(productlist);
			
			m_primeState = Prime_State.CONSUME_RESTORESTART;
		} else {
			m_buyendflg = false;
		}
	}
	
	/// <summary>
	/// Static guard: BuyAddOn returns at once while it is true. onComplete, onFailed, onEnd,
	/// onClose and release set it back to false.
	/// </summary>
	static bool move_now = false;
	
//アドオンの購入
	public void BuyAddOn(string _addon_id) {

		if(move_now) {
			return;
		}

		CWaitAnime.waitStart();
		
		CPurchaseLog.AddLineText( "buyAddOn addon_id=" + _addon_id );
	   
		
		// Marks a purchase in progress before any store call; onFailed, onEnd, onClose and the end
		// of consumption write 0 again.
		CSaveLoadManager.Save("buyaddon", 1);

		if(CCommonManager.Instance.m_Market == "appmart"){
			// If an earlier message showed the appmart app is missing, shows a popup whose OK
			// button rebuilds m_AppmartShop and sets m_appmartExist to true again.
			if(!m_appmartExist) {
				CAddOnCheck.Instance.callTimeOutStop();
				CWaitAnime.waitEnd();
				
				CPopup popup = new GameObject().AddComponent<CPopup>();
				popup.PopupID = 1;
				popup.OnButtonPressed = OnPopupImperfectAddonPressedReinit;
				popup.CreatePopup(CPopup.eWINDOW_TYPE.NORMAL, CPopup.eTITLE_TYPE.confirm, 615, "appmartがインストールされていません。", CPopup.eBUTTON_TYPE.OK, CPopup.eBUTTON_TYPE.none);
				return;
			}
			if(m_AppmartShop != null)
			{
				m_AppmartStartFlag = true;
				// Kept for onComplete, because appmart result messages carry a settlement ID but
				// no add-on ID.
				m_AppmartAddonID = _addon_id;
				m_AppmartShop.BuyItem(_addon_id);
			}
		}else{
			//初期化
			m_restorelist.Clear();
			m_purchases.Clear();
				
			//レシートィを受け取る
				m_primeState = Prime_State.RECEIPT;
			
			//指定の商品を購入
			GoogleIAB.purchaseProduct(_addon_id);
		
			m_buyendflg = true;
		}
	}
	
	void OnPopupImperfectAddonPressedSimple(CPopup popup, int index)
	{
		Destroy(popup.gameObject);
	}
	
	void OnPopupImperfectAddonPressedReinit(CPopup popup, int index)
	{	
		Destroy(popup.gameObject);

		m_appmartExist = true;
		
		m_AppmartShop = new AppMart_Android(gameObject.name, "RecievedResultAppMart", m_AppmartDebug);
	}

//アドオンの購入完了

	public void finish(string addon_id) {

		if(addon_id == null) {
			addon_id = "";
		}

		if(CCommonManager.Instance.m_Market == "appmart"){
			ReceiptSyori.ReceiptManager.Instance.delete("android_receipt");
			m_restoreflg = false;
			m_buyendflg = false;
		}else{
			CAddOnCheck.Instance.m_received_addon_id = addon_id;
		
			m_primeState = Prime_State.CONSUME;
		
			GoogleIAB.consumeProduct(addon_id);
		}
	   
	}

//アドオンチェック
	public void check() {
		if(CCommonManager.Instance.m_Market == "appmart"){
			return;
		}
		
		CWaitAnime.waitStart();
		
		//商品IDを取得できていないケースはProductIDを取得
		if(!CAddOnCheck.Instance.m_getidlistcomplete) {
			
			ServerProductIDListGetBeginState(Prime_State.RESTORE);
		}
		else {
			GoogleIABEventListener.Instance.StateReset();
			
			m_primeState = Prime_State.RESTORE;
			string[] productlist = m_productIDList;
			
			//初期化
			m_restorelist.Clear();
			m_purchases.Clear();
			m_restoreflg = true;
			
			GoogleIAB.queryInventory(productlist);
			
		}
	}
	
	public void checkend() {
	}

	//購入履歴を復元
	public void restore() {
	}

	//ロック解除
	void release(){
		move_now = false;
	}

	//正常に終了
	public void onComplete(string str) {
		move_now = false;

		if(onAddonBuyComplete != null)
		{
			System.Collections.Hashtable pDatas = new System.Collections.Hashtable();

			string addon_id = "";
			string receipt = "";
			string signature = "";
			
			if(CCommonManager.Instance.m_Market == "appmart"){
				addon_id = m_AppmartAddonID;
				receipt = str;
			}else{
				string[] sp = str.Split('&');
				addon_id = sp[0];
				if(sp.Length >= 2) {
					receipt = sp[1];
				}
				if(sp.Length >= 3) {
					signature = sp[2];
				}
			}
			
			pDatas.Add("addon_id", addon_id);
			pDatas.Add("receipt", receipt);
			pDatas.Add("signature", signature);
			
			onAddonBuyComplete(pDatas);
		}
	}

	//終了もしくは失敗
	public void onFailed(string str) {
		
			move_now = false;
			
			if(str == null) {
				// The replacement string has no ':', so the code switch below is skipped for it.
				str = "no_thing_item_key";
			}

			CWaitAnime.waitEnd();
			
			if(onAddonFailed != null)
			{
				if(str != null) {
	
					string[] temp = str.Split(':');
				
					// Needs at least three ':'-separated parts, and the second is read as the
					// code. For example, "x:7:y" gives code 7, which restarts the check through
					// OnBeginCheckStart. Code 8 leaves m_buyendflg as it is, and every other code
					// clears it.
					if(3 <= temp.Length){
						int code = int.Parse(temp[1]);
						
						switch (code) {
						case -1002:
						case 7:
							CAddOnCheck.Instance.OnBeginCheckStart();
							break;
							
						case 8:

							break;
							
						case -1005:
							m_buyendflg = false;
							break;
						default:
							m_buyendflg = false;
							break;
						}
					}
			
					onAddonFailed(str);
				}
			}
	
			CSaveLoadManager.Save("buyaddon", 0);		//フラグ解除
	}

	//購入に失敗
	private void onError(string mess) {
		if(mess == null) {
			mess = "";
		}
		
		if(onAddonError != null)
		{
			onAddonError(mess);
		}
	}
	
	//購入にチェックに失敗
	private void onCheckFailed(string addon_id) {
		if(onAddonCheckFailed != null)
		{
			onAddonCheckFailed(addon_id);
		}
	}
	
	//購入が完了
	private void onFinish(string str) {
		Debug.Log("Addon ##################### onFinish");
        
		if(onAddonFinish != null)
		{
			onAddonFinish(str);
		}
	}


	/// <summary>
	/// Releases the move_now guard and the saved purchase flag without touching m_primeState.
	/// </summary>
	public void onEnd(string str) {
		Debug.Log("AddonActivity ########## onEnd " );

		move_now = false;

		CSaveLoadManager.Save("buyaddon", 0);		//フラグ解除
	}

	public void onClose(string str) {
		
		move_now = false;

		CSaveLoadManager.Save("buyaddon", 0);		//フラグ解除
	}

	public void onService(string str) {
	}
	
	private void OnTransactionCheckEnded()
	{
		if(onTransactionCheckEnded != null) {
			onTransactionCheckEnded();
		}		
	}
	//-----------------------------------------------------
	//全てのトランザクションが終わったことを確認する通知を行う
	//-----------------------------------------------------
	public delegate void checkFunc();
	
	//-----------------------------------------------------
	//全てのトランザクションが終わったか確認する。
	//-----------------------------------------------------
	public void finishAllTransaction(finishFunc func)
	{
		onFinishAllTransactionEnded = func;
	}
	
	//-----------------------------------------------------
	//全てのトランザクションが終わったことを通知する
	//-----------------------------------------------------
	public delegate void finishFunc();
	
	//-----------------------------------------------------
	//全てのトランザクションが終わったことを通知する。
	//-----------------------------------------------------
	private void OnFinishAllTransaction()
	{
		if(onFinishAllTransactionEnded != null) {
			onFinishAllTransactionEnded();
		}		
	}

	//--------------------------------コールバック--------------------------------------
	//定型

	public delegate void resultFunc(string key);

	public delegate void buyResultFunc(System.Collections.Hashtable result);


	//--------------------------------コールバック-------------------------------------
	//ログ確認用	
	private void onPurchaseLog(string log)
	{
		Debug.Log("onPurchaseLog=" + log);
		
		CPurchaseLog.AddLineText( log);
	}
	
    /// <summary>
    /// On the appmart path, returning to the app after BuyItem ends the wait animation and timeout
    /// even if no result message has arrived.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
		if(CCommonManager.Instance.m_Market == "appmart"){
			//ポーズが解除された時にコネクションが終了してないなら呼ぶ
			if(!pauseStatus)
			{
				if(m_AppmartStartFlag)
				{
					CAddOnCheck.Instance.callTimeOutStop();
					CWaitAnime.waitEnd();
					m_AppmartStartFlag = false;
				}
			}
		}
    }
    
    void OnApplicationQuit() {
		//GoogleIABオブジェクトを閉じる
		GoogleIAB.unbindService();
    }

	//AppmartのCallBack
	public void RecievedResultAppMart(string _item){
		if(!_item.Contains("Error") && !_item.Contains("Resume")){
			
			if(_item.Contains("WaitForValidationPurchase")){
				CWaitAnime.waitStart();
				// Takes the text between the first and second '='. For example,
				// "WaitForValidationPurchase=abc" gives "abc", which goes into a JSON receipt
				// together with m_AppmartAddonID.
				m_SettlementId = _item.Split('=')[1];

				string receipt = "{\"settlementId\":\"" + m_SettlementId + "\",\"productId\":\"" + m_AppmartAddonID + "\"}";
				onComplete(receipt);//コールバック呼んだ後は必ず正常になっているものとする
			
			}else if(_item.Contains("successPurchase")){
				CWaitAnime.waitEnd();
			}
		}else if(_item.Contains("Not AppMart")){
			
			if(m_AppmartStartFlag)
			{
				CAddOnCheck.Instance.callTimeOutStop();
				CWaitAnime.waitEnd();
				m_AppmartStartFlag = false;
			
			
				CPopup popup = new GameObject().AddComponent<CPopup>();
				popup.PopupID = 1;
				popup.OnButtonPressed = OnPopupImperfectAddonPressedSimple;
				popup.CreatePopup(CPopup.eWINDOW_TYPE.NORMAL, CPopup.eTITLE_TYPE.confirm, 615, "appmartがインストールされていません。", CPopup.eBUTTON_TYPE.OK, CPopup.eBUTTON_TYPE.none);
			}
			
			m_appmartExist = false;

		}else{
			//ダイアログにある「接続エラー」を表示する
			if(m_AppmartStartFlag)
			{
				CAddOnCheck.Instance.callTimeOutStop();
				CWaitAnime.waitEnd();
				m_AppmartStartFlag = false;
			}
			
			CPopup popup = new GameObject().AddComponent<CPopup>();
			popup.PopupID = 1;
			popup.OnButtonPressed = OnPopupImperfectAddonPressedSimple;
			popup.CreatePopup(CPopup.eWINDOW_TYPE.NORMAL, CPopup.eTITLE_TYPE.confirm, 615, "エラーが発生しました。", CPopup.eBUTTON_TYPE.OK, CPopup.eBUTTON_TYPE.none);
		}
	}
	
	public void AppmartConfirmSettlement()
	{
		// Uses the static shop, so it requires an AppMart_Android instance created by Awake or by
		// the reinit popup.
		m_AppmartShop.ConfirmSettlement();
	}
}
