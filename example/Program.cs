// Plays the Unity player's part: builds each scene's objects as the scene file would, runs the
// frames, prints the log and takes typed lines.
// Usage: example DATA_DIR [Title | WebViewRoom URL]; the market's installer comes from $MARKET.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void BuildScene(string name)
	{
		if (name == "Title")
		{
			new GameObject("SoundManagerObject");
			GameObject start_texture = new GameObject("StartTexture");
			start_texture.AddComponent<UITexture>();
			start_texture.AddComponent<CStartTextureAnime>();
			new GameObject("SceneTitle").AddComponent<CSceneTitle>();
		}
		else if (name == "WebViewRoom")
		{
			new GameObject("SceneWebViewRoom").AddComponent<CSceneWebViewRoom>();
		}
	}

	public static void Main(string[] args)
	{
		// DATA_DIR must be given: with no arguments, reading args[0] throws before anything runs.
		Application.persistentDataPath = args[0];
		// This is set before anything touches CCommonManager, whose Awake copies installerName
		// only once.
		Application.installerName = Environment.GetEnvironmentVariable("MARKET") ?? "google";
		Host.OnLog = Console.WriteLine;
		Host.SceneBuilder = BuildScene;
		// WebViewRoom also needs the URL as args[2]. With fewer arguments the Title scene loads
		// instead.
		if (args.Length > 2 && args[1] == "WebViewRoom")
			CSceneManager.Instance.NextSceneFadeAnime("WebViewRoom", CGlobalConfig.FadeTime, true, true, args[2]);
		else
			Application.LoadLevel("Title");

		BlockingCollection<string> lines = new BlockingCollection<string>();
		// Console.ReadLine blocks, so it runs on a background thread and the frame loop only
		// drains the queue. When input ends, quit is queued, so closing stdin stops the program.
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) lines.Add(line); lines.Add("quit"); }) { IsBackground = true }.Start();
		while (true)
		{
			string line;
			while (lines.TryTake(out line))
			{
				// This splits into at most two parts, so the argument keeps its spaces (a whole
				// page message).
				string[] words = line.Trim().Split(' ', 2);
				string arg = words.Length > 1 ? words[1] : "";
				switch (words[0])
				{
					case "tap": Host.Touch(TouchPhase.Ended); break;
					case "press": if (CPopup.m_OpenPopup != null) CPopup.m_OpenPopup.ButtonPress(int.Parse(arg)); break;
					case "page": if (WebViewObject.Current != null) WebViewObject.Current.SendMessageFromPage(arg); break;
					case "buy": CAddOnCheck.Instance.BuyAddon(arg, ""); break;
					case "check": CAddOn.Instance.check(); break;
					case "finish": CAddOn.Instance.finish(arg); break;
					case "quit": return;
				}
			}
			Host.Step();
			// 33 ms gives about 30 frames a second, the same as CGlobalConfig.FrameRate.
			Thread.Sleep(33);
		}
	}
}
