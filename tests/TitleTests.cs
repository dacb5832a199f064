using System.IO;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
	[Fact]
	public void OpeningLoadsSavedDataStartsBgmOnceAndWaitsForTouchAfterFade()
	{
		CFileManager.SaveObject("resource_revision.json", "{\"main\":3}");
		CFileManager.SaveObject("filter.json", "{\"ng\":[\"word\"]}");
		CSceneManager.Instance.m_NextSceneData["TAB_DISP_OFF"] = true;
		Application.LoadLevel("Title");
		// Two frames load the saved files and start the BGM.
		Frames(2);
		Assert.Equal(3, CDownloadList.m_ResourceRevision["main"]);
		Assert.True(CFilterManager.Instance.m_Filters.ContainsKey("ng"));
		Assert.Null(CSceneManager.Instance.getNextSceneData("TAB_DISP_OFF"));
		Assert.True(CSoundManager.IsPlayCommonBGM(0));
		Assert.Equal(0, CSaveLoadManager.LoadInt("update_count"));
		Assert.Equal(1, CSaveLoadManager.LoadInt("restore"));

		// A touch before the fade ends plays no sound effect.
		Host.Touch(TouchPhase.Ended);
		Frames(1);
		Assert.False(Logged("PlayCommonSE"));
		TitleTap();
		Assert.True(Logged("PlayCommonSE 0"));

		// Reloading the title leaves the running BGM alone, so it is logged once.
		Application.LoadLevel("Title");
		Frames(2);
		Assert.Equal(1, Count("PlayCommonBGM 0"));
	}

	[Fact]
	public void WithoutLoadedSoundTitleStillFadesInAndTakesTheTouch()
	{
		// Built without the scene, so no sound is loaded. The title still fades in and restores.
		new GameObject("StartTexture").AddComponent<CStartTextureAnime>();
		new GameObject().AddComponent<CSceneTitle>();
		Frames(30);
		Host.Touch(TouchPhase.Ended);
		Until(() => Logged("WebApi RESTORE_ALL_DATA"));
		Assert.True(Logged("fade in"));
		Assert.False(Logged("PlayCommonBGM"));
	}

	[Fact]
	public void StartTextPulsesBetweenMinAndMaxAndGoesOnAfterReset()
	{
		GameObject obj = new GameObject("StartTexture");
		UITexture texture = obj.AddComponent<UITexture>();
		CStartTextureAnime anime = obj.AddComponent<CStartTextureAnime>();
		float min = 1f, max = 0f, previous = 1f;
		for (int i = 0; i < 400; i++)
		{
			Frames(1);
			// Alpha moves at most 0.01 per frame. One sweep from 1 to 0.2 takes 80 frames, so 400
			// frames cover several full cycles.
			Assert.InRange(System.Math.Abs(texture.color.a - previous), 0f, 0.0101f);
			previous = texture.color.a;
			min = System.Math.Min(min, previous);
			max = System.Math.Max(max, previous);
		}
		Assert.Equal(0.2f, min);
		Assert.Equal(1f, max);

		// Reset puts alpha back to 1, and it falls from there: three frames give about 0.97.
		anime.AnimeReset();
		Assert.Equal(1f, texture.color.a);
		Frames(3);
		Assert.InRange(texture.color.a, 0.97f, 0.999f);
	}

	[Fact]
	public void RestoreFromServerSavesStatusFileAndReloadsTitle()
	{
		StartServer(0, 8);
		TitleTap();
		// The first tap restores from the server and reloads the title, hence two loads.
		Until(() => Count("scene loaded: Title") == 2);
		Assert.Contains("\"progress_status\":8", CFileManager.LoadObject("player.play_status/header.json", false));
		TitleTap();
		Until(() => Logged("WebApi PRODUCT_ID_LIST"));
		// The second tap goes on to the product check without restoring again.
		Assert.Equal(1, Count("WebApi RESTORE_ALL_DATA error_code 0"));
	}

	[Fact]
	public void RestoreOfUnknownPlayerFailsAndTitleStaysWaiting()
	{
		StartServer(0, 8);
		PlayerPrefs.SetString("uuid", "nobody");
		TitleTap();
		Until(() => Logged("WebApi RESTORE_ALL_DATA error_code 1"));
		// After a failed restore, further touches play no sound and start nothing.
		Host.Touch(TouchPhase.Ended);
		Frames(30);
		Assert.Equal(1, Count("PlayCommonSE 0"));
		Assert.False(Logged("WebApi INIT_GAME"));
		Assert.Null(CFileManager.LoadObject("player.play_status/header.json", false));
	}

	[Fact]
	public void OtherInstallationSourceReRegistersThenRoutesAndEqualMarketsSkipIt()
	{
		// Markets differ, so the title re-registers as google before routing.
		Begin("google", "appmart");
		var player = StartServer(0, 8);
		SaveStatus(0, 8);
		TitleTap();
		Until(() => Application.loadedLevelName == "MyPage");
		Assert.Equal("google", (string)player["market"]);
		Assert.Equal("google", PlayerPrefs.GetString("previous_market"));
		Assert.Equal("google", CCommonManager.Instance.m_Market);

		Begin("appmart", "appmart");
		StartServer(0, 8);
		SaveStatus(0, 8);
		TitleTap();
		Until(() => Application.loadedLevelName == "MyPage");
		Assert.False(Logged("WebApi REREGIST"));
	}

	[Fact]
	public void RoutingAfterTitleFollowsPlayerAndProgressStatus()
	{
		// Each entry holds player status, progress status, expected scene and expected target_key.
		foreach (var route in new[] { (1, 8, "LocalTakeOver", (string)null), (0, 9, "MyPage", (string)null), (0, 1, "Scenario", "prologescenario.B.1"), (0, 0, "Scenario", "prologescenario.A.1") })
		{
			Begin("appmart", "appmart");
			var player = StartServer(route.Item1, route.Item2);
			SaveStatus(route.Item1, route.Item2);
			// Made so its removal on the Scenario routes can be seen.
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "adventure"));
			TitleTap();
			Until(() => Application.loadedLevelName == route.Item3);
			Assert.Equal(route.Item4, (string)player["target_key"]);
			Assert.Equal(route.Item4 == null, Directory.Exists(Path.Combine(Application.persistentDataPath, "adventure")));
		}
	}
}
