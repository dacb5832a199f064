/*
 * Keeps one clip per name, bgm_N or se_N, made once by Load. Two AudioSources are made on first
 * play, each on its own object kept across scenes. PlayCommonBGM reads its clip with the indexer,
 * so a number never loaded throws KeyNotFoundException, while PlayCommonSE uses GetValueOrDefault
 * and passes null instead.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Common BGM and SE by number. The sound art is missing: each clip is a blank placeholder.
/// </summary>
public class CSoundManager
{
	private static Dictionary<string, AudioClip> m_Clips = new Dictionary<string, AudioClip>();
	private static AudioSource m_BGMSource;
	private static AudioSource m_SESource;

	public static void LoadCommonBGM(int no) { Load("bgm_" + no); }
	public static void LoadCommonSE(int no) { Load("se_" + no); }
	public static bool LoadCheckCommonBGM(int no) { return m_Clips.ContainsKey("bgm_" + no); }
	public static bool LoadCheckCommonSE(int no) { return m_Clips.ContainsKey("se_" + no); }

	public static bool IsPlayCommonBGM(int no)
	{
		// True only when the BGM source is playing the clip named for that number, for example
		// bgm_3 for 3.
		return m_BGMSource != null && m_BGMSource.isPlaying && m_BGMSource.clip.name == "bgm_" + no;
	}

	public static void PlayCommonBGM(int no)
	{
		Debug.Log("PlayCommonBGM " + no);
		Source(ref m_BGMSource).clip = m_Clips["bgm_" + no];
		m_BGMSource.Play();
	}

	public static void PlayCommonSE(int no)
	{
		Debug.Log("PlayCommonSE " + no);
		Source(ref m_SESource).PlayOneShot(m_Clips.GetValueOrDefault("se_" + no));
	}

	private static void Load(string name)
	{
		if (!m_Clips.ContainsKey(name))
		{
			// One sample, one channel, 44100 Hz, named with the key so IsPlayCommonBGM can match
			// clip.name.
			m_Clips[name] = AudioClip.Create(name, 1, 1, 44100, false);
		}
	}

	private static AudioSource Source(ref AudioSource source)
	{
		if (source == null)
		{
			GameObject obj = new GameObject("CSoundManager");
			Object.DontDestroyOnLoad(obj);
			source = obj.AddComponent<AudioSource>();
		}
		return source;
	}
}
