using UnityEngine;

/// <summary>
/// Adds the common query keys (uuid, market) to a page URL.
/// </summary>
public class CWebViewMakeURL : CSingleton<CWebViewMakeURL>
{
	public string AddCommonKey(string url)
	{
		return url + (url.Contains("?") ? "&" : "?") + "uuid=" + System.Uri.EscapeDataString(PlayerPrefs.GetString("uuid")) + "&market=" + System.Uri.EscapeDataString(CCommonManager.Instance.m_Market);
	}
}
