/*
 * Deletes the adventure folder under persistentDataPath with everything in it; nothing happens
 * when it does not exist.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// The adventure (scenario) save data.
/// </summary>
public class CAdventureSaveLoadManager
{
	private const string SAVE_DIRECTORY = "adventure";

	public static void DeleteAllSaveData()
	{
		string path = Path.Combine(Application.persistentDataPath, SAVE_DIRECTORY);
		if (Directory.Exists(path))
		{
			Directory.Delete(path, true);
		}
	}
}
