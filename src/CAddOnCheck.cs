/*
 * Sits between CAddOn's purchase flow and the game server. It fetches the product ID list once
 * through CWebApiUserData and hands it to CAddOn. When CAddOn reports a finished purchase through
 * onAddonBuyComplete, it starts a 60-second count and posts the purchase. On error code 0 it tells
 * CAddOn to finish that addon ID. Complete is the CWebApiUserDataDelegate callback for both
 * requests, and Update ends the wait and clears CAddOn's buy end flag when the count runs out,
 * unless callTimeOutStop zeroed it first.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The purchase check around CAddOn: product IDs from the server, the time limit, the popup count,
/// and sending each purchase to the server before it is finished.
/// </summary>
public class CAddOnCheck : CSingleton<CAddOnCheck>, CWebApiUserDataDelegate
{
	//! 課金チェックの制限時間(秒)
	private const float TIME_OUT = 60f;

	public string m_received_addon_id;
	public bool m_getidlistcomplete;

	private bool m_idlistrequest;
	private float m_TimeOut;
	private int m_PopupCount;

	void Awake()
	{
		// Points CAddOn's completion callback here, replacing any callback set before, so every
		// purchase reaches OnAddonBuyComplete.
		CAddOn.Instance.onAddonBuyComplete = OnAddonBuyComplete;
	}

	void Update()
	{
		// Zero or less means no count is running; the count drops by each frame's deltaTime.
		if (m_TimeOut > 0f)
		{
			m_TimeOut -= Time.deltaTime;
			if (m_TimeOut <= 0f)
			{
				Debug.Log("addon check time out");
				CWaitAnime.waitEnd();
				CAddOn.Instance.setBuyEndFlg(false);
			}
		}
	}

	// サーバーから商品IDを一度だけ取得する
	public bool getServerProductIDList()
	{
		// Sends at most one request while one is pending and returns false until the list has
		// arrived, so callers poll; a failed request clears m_idlistrequest so the next call
		// retries.
		if (!m_getidlistcomplete && !m_idlistrequest)
		{
			m_idlistrequest = true;
			CWebApiUserData.Instance.ApiCall(this, CWebApiUrl.eTYPE.PRODUCT_ID_LIST, null);
		}
		return m_getidlistcomplete;
	}

	public void callTimeOutCheck()
	{
		m_TimeOut = TIME_OUT;
	}

	public void callTimeOutStop()
	{
		m_TimeOut = 0f;
	}

	public void resetPopupCount()
	{
		m_PopupCount = 0;
	}

	public int addPopupCount()
	{
		return ++m_PopupCount;
	}

	// 購入が残っている可能性があればチェックを始める
	public bool dataCheck(int buyaddon, string receipt)
	{
		// A saved receipt or buyaddon 1 starts a check; for example, dataCheck(0, null) clears the
		// buy end flag and returns false.
		if (receipt != null || buyaddon == 1)
		{
			CAddOn.Instance.check();
			return true;
		}
		CAddOn.Instance.setBuyEndFlg(false);
		return false;
	}

	public void OnBeginCheckStart()
	{
		CAddOn.Instance.check();
	}

	public void BuyAddon(string addon_id, string conditions)
	{
		PlayerPrefs.SetString("BuyAddonID", addon_id);
		CAddOn.Instance.BuyAddOn(addon_id);
	}

	// 購入をサーバーへ送り、受け取られたらコンシュームする
	private void OnAddonBuyComplete(Hashtable result)
	{
		callTimeOutCheck();
		// The result table becomes the request params, so it must hold addon_id, which Complete
		// reads back from m_params.
		CWebApiUserData.Instance.ApiCall(this, CWebApiUrl.eTYPE.PURCHASE, result);
	}

	public void Complete(int _error_code, CWebApi.CSendData _send_data, bool _download_flag)
	{
		if (_send_data.m_type == CWebApiUrl.eTYPE.PRODUCT_ID_LIST)
		{
			m_idlistrequest = false;
			if (_error_code == 0)
			{
				// CJsonmap gives JSON arrays as ArrayList, so the list is copied to string[]
				// before CAddOn gets it.
				CAddOn.Instance.setProductIDList((string[])((ArrayList)_send_data.m_result["product_ids"]).ToArray(typeof(string)));
				m_getidlistcomplete = true;
			}
		}
		else if (_error_code == 0)
		{
			// Any other type, PURCHASE here, finishes the addon only on code 0; otherwise it stays
			// unfinished.
			CAddOn.Instance.finish((string)_send_data.m_params["addon_id"]);
		}
	}
}
