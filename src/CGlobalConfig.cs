/// <summary>
/// ゲーム全体の設定
/// </summary>
public class CGlobalConfig
{
	/// <summary>
	/// Seconds CSceneManager counts down before loading the next scene.
	/// </summary>
	public const float FadeTime = 0.5f;
	public const int FrameRate = 30;
	public const float WebViewSceneFadeWaitTime = 1.0f;
	public const string GameKey = "1";
}
