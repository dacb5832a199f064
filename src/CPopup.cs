/*
 * CreatePopup logs its title, message and buttons and makes this popup m_OpenPopup, which
 * Program's press command reaches; it stays set after a press. ButtonPress passes the index to
 * OnButtonPressed, which must be set first or the call throws NullReferenceException. SetStatus
 * and GetStatus keep any values with the popup, and an unset key reads as null.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A message window with one or two buttons; a pressed button calls OnButtonPressed(popup, index).
/// </summary>
public class CPopup : MonoBehaviour
{
	public enum eWINDOW_TYPE
	{
		NORMAL,
	}

	public enum eTITLE_TYPE
	{
		confirm,
	}

	public enum eBUTTON_TYPE
	{
		none,
		OK,
		retry,
		cancel,
	}

	//! 表示中のポップアップ
	public static CPopup m_OpenPopup;

	public int PopupID;
	public System.Action<CPopup, int> OnButtonPressed;
	private Hashtable m_Status = new Hashtable();

	public void CreatePopup(eWINDOW_TYPE window, eTITLE_TYPE title, int depth, string message, eBUTTON_TYPE button1, eBUTTON_TYPE button2)
	{
		Debug.Log("popup " + title + ": " + message + " [" + button1 + "]" + (button2 == eBUTTON_TYPE.none ? "" : " [" + button2 + "]"));
		m_OpenPopup = this;
	}

	// index 0 が一つ目のボタン
	public void ButtonPress(int index)
	{
		OnButtonPressed(this, index);
	}

	public void SetStatus(string key, object value)
	{
		m_Status[key] = value;
	}

	public object GetStatus(string key)
	{
		return m_Status[key];
	}
}
