using UnityEngine;

/// <summary>
/// Base of every scene: hands the scene manager and the fade to the scene and drives it.
/// </summary>
public class CSceneBase : MonoBehaviour
{
	protected CSceneManager m_csmanager;
	protected CFadeAnime m_FadeAnimeObj;

	void Start()
	{
		m_csmanager = CSceneManager.Instance;
		m_FadeAnimeObj = CFadeAnime.Instance;
		_Start();
	}

	void Update()
	{
		_Update();
	}

	protected virtual void _Start() { }

	protected virtual void _Update() { }

	// 開いているページから届いたコマンドを実行する
	protected void CommandAction()
	{
		string command = CWebView.Instance.TakeCommand();
		if (command != null)
		{
			CWebApiCommand.Instance.SetCommand(command);
			CWebApiCommand.Instance.CommandAction();
		}
	}
}
