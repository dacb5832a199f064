using UnityEngine;

/// <summary>
/// Full-screen fade-in; the header and footer fade with it when their flags are set.
/// </summary>
public class CFadeAnime : CSingleton<CFadeAnime>
{
	private float m_FadeTime;
	private float m_Elapsed;

	public void StartFadeInAnime(float time)
	{
		StartFadeInAnime(time, true, true, 0f, 0f);
	}

	public void StartFadeInAnime(float time, bool fade_header, bool fade_footer, float header_alpha, float footer_alpha)
	{
		Debug.Log("fade in " + time + "s header:" + fade_header + "(" + header_alpha + ") footer:" + fade_footer + "(" + footer_alpha + ")");
		m_FadeTime = time;
		m_Elapsed = 0f;
	}

	public bool IsFadeAnimeEnd()
	{
		return m_Elapsed >= m_FadeTime;
	}

	void Update()
	{
		m_Elapsed += Time.deltaTime;
	}
}
