using UnityEngine;

/// <summary>
/// The "please wait" indicator.
/// </summary>
public class CWaitAnime
{
	public static bool m_Waiting;

	public static void waitStart()
	{
		m_Waiting = true;
		Debug.Log("wait start");
	}

	public static void waitEnd()
	{
		m_Waiting = false;
		Debug.Log("wait end");
	}
}
