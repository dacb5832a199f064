// Stand-in for the native web view: it takes a URL (reporting it loaded at once), margins and
// visibility, and passes on a message from the page (host side: SendMessageFromPage).
using System;
using UnityEngine;

public class WebViewObject
{
	public static WebViewObject Current;
	public string Url;
	public int[] Margins;
	public bool Visible;
	private Action<string> m_OnMessage;
	private Action<string> m_OnLoaded;

	public void Init(Action<string> onMessage, Action<string> onLoaded)
	{
		m_OnMessage = onMessage;
		m_OnLoaded = onLoaded;
		Current = this;
	}

	public void SetMargins(int left, int top, int right, int bottom) { Margins = new[] { left, top, right, bottom }; }

	public void SetVisibility(bool visible) { Visible = visible; }

	public void LoadURL(string url)
	{
		Url = url;
		Debug.Log("web view: " + url + " margins " + string.Join(",", Margins));
		m_OnLoaded(url);
	}

	public void SendMessageFromPage(string message) { m_OnMessage(message); }
}
