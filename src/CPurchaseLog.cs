using UnityEngine;

/// <summary>
/// The purchase log text.
/// </summary>
public class CPurchaseLog
{
	public static string m_Text = string.Empty;

	public static void AddLineText(string text)
	{
		m_Text += text + "\n";
		Debug.Log("purchase log: " + text);
	}

	public static void clearText()
	{
		m_Text = string.Empty;
	}
}
