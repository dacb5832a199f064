/*
 * Wraps PlayerPrefs; LoadInt gives -1, the GetErrorCode value, for a key never saved, so that
 * cannot be told from a saved -1.
 */
using UnityEngine;

/// <summary>
/// Saved values (PlayerPrefs).
/// </summary>
public class CSaveLoadManager
{
	public static int GetErrorCode()
	{
		return -1;
	}

	public static int LoadInt(string key)
	{
		return PlayerPrefs.GetInt(key, GetErrorCode());
	}

	public static void Save(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static void Save(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}
}
