/*
 * NextSceneFadeAnime only records the target scene, URL, header and footer flags and a countdown.
 * Update subtracts each frame's deltaTime and, once the countdown reaches zero, publishes the URL
 * and flags through the properties and loads the scene. A second call before then replaces the
 * first. m_NextSceneData carries values across the change by key.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Scene changes: fades out, then loads the next scene and hands it its URL and fade types.
/// </summary>
public class CSceneManager : CSingleton<CSceneManager>
{
	public string SceneURL { get; private set; }
	public string SceneTitle { get; set; }
	public string SceneHeader { get; set; }
	public string SceneTab { get; set; }
	public bool FadeHeaderType { get; private set; }
	public bool FadeFooterType { get; private set; }

	//! 次のシーンへ渡すデータ
	public Hashtable m_NextSceneData = new Hashtable();

	private string m_NextScene;
	private string m_NextURL;
	private bool m_NextFadeHeader;
	private bool m_NextFadeFooter;
	private float m_FadeTime;

	public string GetSceneName()
	{
		return Application.loadedLevelName;
	}

	public object getNextSceneData(string key)
	{
		// A key not present gives null.
		return m_NextSceneData[key];
	}

	public void clearSceneData(string key)
	{
		m_NextSceneData.Remove(key);
	}

	public void NextSceneFadeAnime(string scene, float time, bool fade_header, bool fade_footer, string url)
	{
		m_NextScene = scene;
		m_FadeTime = time;
		m_NextURL = url;
		m_NextFadeHeader = fade_header;
		m_NextFadeFooter = fade_footer;
	}

	void Update()
	{
		if (m_NextScene == null)
		{
			return;
		}
		m_FadeTime -= Time.deltaTime;
		// For example, 0.5 seconds at 30 frames a second loads after about 15 frames; a time of 0
		// or less loads on the next Update.
		if (m_FadeTime <= 0f)
		{
			SceneURL = m_NextURL;
			FadeHeaderType = m_NextFadeHeader;
			FadeFooterType = m_NextFadeFooter;
			Application.LoadLevel(m_NextScene);
			// Cleared after the load so Update goes idle until the next request.
			m_NextScene = null;
		}
	}
}
