/*
 * CreateByType makes a fresh WebViewObject, sets its margins for the header and footer when they
 * exist, and loads the URL. CheckOnLoad turns true after the page-loaded callback. Every page
 * message goes to the given callback, and it is kept as the pending command only while
 * IsCommandLock is false. CreateByType sets the lock, so the scene must clear it. TakeCommand
 * hands the command out once.
 */
using UnityEngine;

/// <summary>
/// Wraps the native web view; the page's commands stay locked until IsCommandLock is cleared.
/// </summary>
public class CWebView : CSingleton<CWebView>
{
	private const int HEADER_HEIGHT = 88;
	private const int FOOTER_HEIGHT = 100;

	public bool IsCommandLock;

	private WebViewObject m_WebView;
	private bool m_Loaded;
	private string m_Command;
	private System.Action<string> m_Callback;

	public void CreateByType(string url, CCommonManager.eCOMMON_HEADER_TYPE header, CCommonManager.eCOMMON_FOOTER_TYPE footer, bool visible, System.Action<string> callback)
	{
		IsCommandLock = true;
		m_Loaded = false;
		// Starts each page with no load mark and no pending command.
		m_Command = null;
		m_Callback = callback;
		m_WebView = new WebViewObject();
		m_WebView.Init(OnMessage, loaded_url => m_Loaded = true);
		m_WebView.SetMargins(0, header == CCommonManager.eCOMMON_HEADER_TYPE.NONE ? 0 : HEADER_HEIGHT, 0, footer == CCommonManager.eCOMMON_FOOTER_TYPE.NONE ? 0 : FOOTER_HEIGHT);
		m_WebView.SetVisibility(visible);
		m_WebView.LoadURL(url);
	}

	public bool CheckOnLoad(int index)
	{
		return m_WebView != null && m_Loaded;
	}

	// 実行待ちのコマンドを取り出す
	public string TakeCommand()
	{
		string command = m_Command;
		m_Command = null;
		return command;
	}

	private void OnMessage(string message)
	{
		if (m_Callback != null)
		{
			m_Callback(message);
		}
		if (IsCommandLock)
		{
			Debug.Log("web view command locked: " + message);
			return;
		}
		// A later message overwrites one not yet taken.
		m_Command = message;
	}
}
