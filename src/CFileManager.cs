/*
 * Reads and writes whole text files at persistentDataPath joined with the key; a missing file
 * reads as null and is logged only when error_log is set.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Data files under persistentDataPath, by key (a relative path).
/// </summary>
public class CFileManager
{
	public static string LoadObject(string key, bool error_log)
	{
		string path = Path.Combine(Application.persistentDataPath, key);
		if (!File.Exists(path))
		{
			if (error_log)
			{
				Debug.Log("file not found: " + key);
			}
			return null;
		}
		return File.ReadAllText(path);
	}

	public static void SaveObject(string key, string data)
	{
		string path = Path.Combine(Application.persistentDataPath, key);
		// Missing folders are made first, so a key such as player.play_status/header.json can be
		// written.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, data);
	}
}
