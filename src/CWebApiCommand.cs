using UnityEngine;

/// <summary>
/// A command sent by the server or a page ("scene:NAME" opens that scene) and its action.
/// </summary>
public class CWebApiCommand : CSingleton<CWebApiCommand>
{
	public enum eCOMMAND_ACTION
	{
		NONE,
		SCENE_CHANGE,
	}

	private const string SCENE_COMMAND = "scene:";

	private eCOMMAND_ACTION m_Action;
	private string m_Param;

	public void SetCommand(string command)
	{
		m_Action = command != null && command.StartsWith(SCENE_COMMAND) ? eCOMMAND_ACTION.SCENE_CHANGE : eCOMMAND_ACTION.NONE;
		m_Param = m_Action == eCOMMAND_ACTION.NONE ? null : command.Substring(SCENE_COMMAND.Length);
	}

	public eCOMMAND_ACTION CommandActionCheck()
	{
		return m_Action;
	}

	public void CommandAction()
	{
		if (m_Action == eCOMMAND_ACTION.SCENE_CHANGE)
		{
			Debug.Log("command: scene " + m_Param);
			CSceneManager.Instance.NextSceneFadeAnime(m_Param, CGlobalConfig.FadeTime, false, false, string.Empty);
		}
		m_Action = eCOMMAND_ACTION.NONE;
	}
}
