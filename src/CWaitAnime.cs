using UnityEngine;

/// <summary>
/// The "please wait" indicator.
/// </summary>
public class CWaitAnime
{
	public static void waitStart()
	{
		Debug.Log("wait start");
	}

	public static void waitEnd()
	{
		Debug.Log("wait end");
	}
}
