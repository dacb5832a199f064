using UnityEngine;
using Xunit;

public class WebViewRoomTests : GameTest
{
	// Opens the room as another scene would, and runs up to the frame of its start.
	private static void OpenRoom(string url, string header, string tab)
	{
		CSceneManager.Instance.SceneTitle = "Room";
		CSceneManager.Instance.SceneHeader = header;
		CSceneManager.Instance.SceneTab = tab;
		CSceneManager.Instance.NextSceneFadeAnime("WebViewRoom", 0.1f, true, false, url);
		Until(() => Application.loadedLevelName == "WebViewRoom");
		Frames(1);
	}

	[Fact]
	public void OpeningPageMakesUrlAndPassesHeaderAndTab()
	{
		OpenRoom("/room/top.html", "room_header", "");
		// The leading slash is dropped, the path joins url_web, and uuid and market follow "?".
		Assert.Equal(CWebApiUrl.url_web + "room/top.html?uuid=u1&market=google", WebViewObject.Current.Url);
		// A header gives a top margin of 88.
		Assert.Equal(new[] { 0, 88, 0, 0 }, WebViewObject.Current.Margins);
		Frames(1);
		Assert.True(Logged("view WebViewRoom: header room_header title Room tab "));

		Begin("google", "google");
		OpenRoom("http://localhost/room?id=2", "", "home");
		// A URL that already has a query gets the parameters after "&".
		Assert.Equal("http://localhost/room?id=2&uuid=u1&market=google", WebViewObject.Current.Url);
		// A tab gives a bottom margin of 100.
		Assert.Equal(new[] { 0, 0, 0, 100 }, WebViewObject.Current.Margins);
	}

	[Fact]
	public void CommandsUnlockAndFadeInAfterLoadAndWaitTime()
	{
		OpenRoom("/room/top.html", "", "");
		// Commands stay locked for 30 frames after start. Fade-in comes on the 31st.
		Frames(30);
		Assert.True(CWebView.Instance.IsCommandLock);
		Assert.False(Logged("fade in"));
		Frames(1);
		Assert.False(CWebView.Instance.IsCommandLock);
		Assert.True(Logged("fade in 0.5s header:True(0) footer:False(0)"));
	}

	[Fact]
	public void PageCommandOpensSceneOnlyAfterUnlock()
	{
		OpenRoom("/room/top.html", "", "");
		// Sent while locked, this command is dropped, so the room stays open.
		WebViewObject.Current.SendMessageFromPage("scene:MyPage");
		Frames(40);
		Assert.Equal("WebViewRoom", Application.loadedLevelName);
		WebViewObject.Current.SendMessageFromPage("scene:MyPage");
		Until(() => Application.loadedLevelName == "MyPage");
	}
}
