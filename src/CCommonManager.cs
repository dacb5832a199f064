/*
 * Keeps, per scene name, the header, title and tab strings set with SetData, and derives header
 * and footer types from them. A scene never set counts as all empty, so both types are NONE.
 * UpdateView only records the scene; the next Update logs its data once and clears it. Awake takes
 * the installer name and the saved previous_market.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The market the game runs on and the common header and tab bar of each scene.
/// </summary>
public class CCommonManager : CSingleton<CCommonManager>
{
	public enum eCOMMON_HEADER_TYPE
	{
		NONE,
		HEADER,
	}

	public enum eCOMMON_FOOTER_TYPE
	{
		NONE,
		TAB,
	}

	public string m_Market;
	public string m_InstallationSource;
	public string m_PreviousMarket;

	//! シーンごとのヘッダー・タイトル・タブ
	private Dictionary<string, string[]> m_SceneData = new Dictionary<string, string[]>();
	private eCOMMON_HEADER_TYPE m_HeaderType;
	private eCOMMON_FOOTER_TYPE m_FooterType;
	private string m_ViewScene;

	void Awake()
	{
		m_InstallationSource = Application.installerName;
		m_PreviousMarket = PlayerPrefs.GetString("previous_market");
		// m_Market starts as the saved previous market, not the installer; CWebViewMakeURL puts
		// m_Market in page URLs, while CWebApi sends m_InstallationSource.
		m_Market = m_PreviousMarket;
	}

	public void SetData(string scene, string header, string title, string tab)
	{
		m_SceneData[scene] = new string[] { header, title, tab };
	}

	// 共通コンテンツの有りなしを設定する
	public void SetCurrentScene(string scene)
	{
		string[] data = GetData(scene);
		// Null or empty means none; for example, SetData("Title", "", "T", "tab") gives header
		// NONE and footer TAB.
		m_HeaderType = string.IsNullOrEmpty(data[0]) ? eCOMMON_HEADER_TYPE.NONE : eCOMMON_HEADER_TYPE.HEADER;
		m_FooterType = string.IsNullOrEmpty(data[2]) ? eCOMMON_FOOTER_TYPE.NONE : eCOMMON_FOOTER_TYPE.TAB;
	}

	public eCOMMON_HEADER_TYPE GetHeaderType()
	{
		return m_HeaderType;
	}

	public eCOMMON_FOOTER_TYPE GetFooterType()
	{
		return m_FooterType;
	}

	// 表示はフレームの更新で行う
	public void UpdateView(string scene)
	{
		m_ViewScene = scene;
	}

	void Update()
	{
		if (m_ViewScene != null)
		{
			string[] data = GetData(m_ViewScene);
			Debug.Log("view " + m_ViewScene + ": header " + data[0] + " title " + data[1] + " tab " + data[2]);
			m_ViewScene = null;
		}
	}

	private string[] GetData(string scene)
	{
		string[] data;
		// An unknown scene gets a fresh array of three nulls, which is not stored.
		return m_SceneData.TryGetValue(scene, out data) ? data : new string[3];
	}
}
