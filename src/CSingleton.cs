using UnityEngine;

/// <summary>
/// One instance per game, on its own object that lives across scenes (as CAddOn.Instance).
/// </summary>
public class CSingleton<T> : MonoBehaviour where T : CSingleton<T>
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}
}
