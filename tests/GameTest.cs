using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on a new data folder with no objects, unpaid billing and no server.
public abstract class GameTest
{
	protected GameServer m_Server;

	protected GameTest() { Begin("google", "google"); }

	protected void Begin(string installer, string previous_market)
	{
		// Every test gets a new temp folder, so no saved file carries over.
		Host.Reset(Directory.CreateTempSubdirectory().FullName);
		Host.SceneBuilder = Program.BuildScene;
		Application.installerName = installer;
		PlayerPrefs.SetString("previous_market", previous_market);
		PlayerPrefs.SetString("uuid", "u1");
		// Until StartServer runs, API calls are aimed at port 1 on this machine.
		CWebApiUrl.url_api = "http://localhost:1/api/";
		GoogleIAB.m_Owned.Clear();
		GoogleIAB.m_Paid = false;
		GoogleIAB.m_QueryError = null;
		GoogleIAB.m_Supported = true;
		CAddOn.m_AppmartShop = null;
		AppMart_Android.m_BuyAnswer = "Error: purchase failed";
	}

	// The game server stand-in on a free port, with player u1.
	protected JsonObject StartServer(int player_status, int progress_status)
	{
		// Port 0 lets the system pick a free port. The probe is stopped so the server can bind it.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string file = Path.Combine(Application.persistentDataPath, "players.json");
		// The store lists the two products the tests buy and the single player u1.
		File.WriteAllText(file, "{\"products\":[\"gem_100\",\"gem_500\"],\"players\":{\"u1\":{\"player_status\":" + player_status + ",\"progress_status\":" + progress_status + "}}}");
		m_Server = new GameServer(port, file);
		CWebApiUrl.url_web = "http://localhost:" + port + "/";
		CWebApiUrl.url_api = CWebApiUrl.url_web + "api/";
		return (JsonObject)m_Server.m_Store["players"]["u1"];
	}

	protected static void SaveStatus(int player_status, int progress_status)
	{
		CFileManager.SaveObject("player.play_status/header.json", "{\"player_status\":" + player_status + ",\"progress_status\":" + progress_status + "}");
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Host.Step();
	}

	/// <summary>
	/// Steps one frame per loop with a 1 ms sleep so background work can answer. Past the limit the
	/// test fails and prints the whole log.
	/// </summary>
	protected static void Until(Func<bool> done, int seconds = 10)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out; log:\n" + string.Join("\n", Host.Logs));
			Host.Step();
			Thread.Sleep(1);
		}
	}

	protected static bool Logged(string start) { return Host.Logs.Any(l => l.StartsWith(start)); }

	/// <summary>
	/// Counts exact lines, while Logged matches by prefix.
	/// </summary>
	protected static int Count(string line) { return Host.Logs.Count(l => l == line); }

	// Loads the title, waits out its fade and taps.
	protected static void TitleTap()
	{
		if (Application.loadedLevelName != "Title") Application.LoadLevel("Title");
		// 30 frames cover the title fade, so the touch is taken.
		Frames(30);
		Host.Touch(TouchPhase.Ended);
		Frames(1);
	}
}
