/*
 * Drives the main menu: tab panels, the gift chest, settings, Back handling, remote settings with
 * cross promotion, push-token registration, leaderboards and social sign-in. Each test instance
 * keeps PlayerPrefs in its own temporary JSON file. This lets Relaunch save the prefs, reset the
 * host, point prefs at the same file and boot again, imitating a real restart. Server traffic is
 * checked through Received, which copies under the server's lock the requests logged for one path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// A fresh file per test instance keeps prefs from leaking between tests.
	/// </summary>
	readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");

	public MenuTests()
	{
		PlayerPrefs.UseFile(prefs);
	}

	// Quits the app with its prefs saved, as the player does, and launches it again.
	void Relaunch()
	{
		// A session that threw fails the test before the relaunch.
		Assert.Empty(Host.Exceptions);
		PlayerPrefs.Save();
		Host.Reset();
		PlayerPrefs.UseFile(prefs);
		File.Delete(prefs);
		Boot();
	}

	List<JObject> Received(string path)
	{
		lock (server.received)
			return server.received.ContainsKey(path) ? server.received[path].ToList() : new List<JObject>();
	}

	static T Top<T>() where T : DGPopup
	{
		// LastOrDefault gives null when no popup is open, so IsType fails with a type mismatch
		// rather than an empty-sequence error.
		return Assert.IsType<T>(Commands.OpenPopups().LastOrDefault());
	}

	[Fact]
	public void TabsSlideTheirPanelsAndGiftOpensTheChest()
	{
		// With RESET_1 already 1, the one-time reset that zeroes gems on first launch does not
		// wipe the seeded count.
		PlayerPrefs.SetInt("RESET_1", 1);
		PlayerPrefs.SetInt("gemCount", 1234);
		Boot();
		MainScene main = MainScene.Instance;
		// The gem count is shown with a space as the thousands separator.
		Assert.Equal("1 234", main.txtGemCount.text);
		RectTransform[] panels = { main.uiShop, main.uiClassic, main.uiStage, main.uiItem };
		foreach (int tab in new[] { 3, 2, 1, 0 })
		{
			Assert.True(Commands.Click("OnClickTab" + new[] { "Shop", "Classic", "Stage", "Item" }[tab]));
			Host.Run(0.1f);
			// After 0.1 s the target panel is still moving: it is off its resting 0, but within
			// three 720-wide panels of it.
			Assert.InRange(Math.Abs(panels[tab].anchoredPosition.x), 1, 2159);
			Host.Run(0.2f);
			for (int i = 0; i < 4; i++)
				Assert.Equal((i - tab) * 720, panels[i].anchoredPosition.x, 0.01);
		}

		// Nine chests are not enough, so the gift tab shows NoChestPopup.
		GameData.Instance.user.ChestCount = 9;
		Commands.Click("OnClickTabGift");
		Top<NoChestPopup>();
		Commands.Click("Close");
		Host.Frame();
		Assert.Empty(Commands.OpenPopups());

		GameData.Instance.user.ChestCount = 10;
		GameData.Instance.user.GemCount = 3;
		Commands.Click("OnClickTabGift");
		Host.Frame();
		ChestPopup chest = Top<ChestPopup>();
		// All ten chests are consumed and award one of five gem amounts.
		int award = GameData.Instance.user.GemCount - 3;
		Assert.Equal(0, GameData.Instance.user.ChestCount);
		Assert.Contains(award, new[] { 5, 10, 15, 20, 25 });
		Assert.Equal(award.ToString(), chest.txtGem.text);
		Commands.Click("Close");
		Host.Run(0.5f);
		// The label counts up over about a second. At 0.5 s it lies between the old and new
		// totals, and by 1.1 s it matches 3 + award.
		Assert.InRange(int.Parse(main.txtGemCount.text), 4, 2 + award);
		Host.Run(0.6f);
		Assert.Equal((3 + award).ToString(), main.txtGemCount.text);
	}

	[Fact]
	public void ChestFireStepsItsTextureOffsetAtTenChests()
	{
		PlayerPrefs.SetInt("RESET_1", 1);
		PlayerPrefs.SetInt("chestCount", 10);
		Boot();
		Material material = MainScene.Instance.chestFire.GetComponent<OffsetLoop>().material;
		float last = material.mainTextureOffset.y;
		int steps = 0;
		for (int i = 0; i < 48; i++)
		{
			Host.Frame();
			if (material.mainTextureOffset.y == last)
				continue;
			// Each change must be a step of +0.25 that wraps at 1.
			Assert.Equal((last + 0.25f) % 1, material.mainTextureOffset.y);
			last = material.mainTextureOffset.y;
			steps++;
		}
		// 48 frames give 7 to 9 steps, a tolerance of one step either way.
		Assert.InRange(steps, 7, 9);
	}

	[Fact]
	public void GiftTabAnimationEventPlaysItsClip()
	{
		Boot();
		Commands.Click("OnClickTabGift");
		Host.Run(0.1f);
		Assert.Contains("CHEST", SFXManager.Instance.audioSource.Played);
	}

	[Fact]
	public void SettingsSetVolumesMuteAndCloseThroughTheAnimation()
	{
		Boot();
		Commands.Click("OnClickSetting");
		SettingPopup setting = Top<SettingPopup>();
		AudioSource music = MusicManager.Instance.audioSource, sfx = SFXManager.Instance.audioSource;
		Assert.Equal("100%", setting.txtBGM.text);
		setting.slBGM.value = 40;
		setting.slSFX.value = 57.9f;
		Assert.Equal("40%", setting.txtBGM.text);
		// 57.9 is shown as 57%, so the slider value is truncated, not rounded.
		Assert.Equal("57%", setting.txtSFX.text);
		// Music volume is scaled: 40% gives 0.06 and 100% gives 0.15, that is 0.15 × percent /
		// 100. Effects use percent / 100 directly, so 57% gives 0.57.
		Assert.Equal(0.06f, music.volume, 0.0001f);
		Assert.Equal(0.57f, sfx.volume, 0.0001f);
		Assert.Equal(57, PlayerPrefs.GetInt("SoundFxVolumn"));

		Commands.Click("OnClickBgmMute");
		Assert.Equal("0%", setting.txtBGM.text);
		Assert.Equal(0f, music.volume);
		// Unmuting restores 100, not the 40 set earlier.
		Commands.Click("OnClickBgmMute");
		Assert.Equal(100, GameData.Instance.BgmVolumn);
		Assert.Equal(0.15f, music.volume, 0.0001f);
		Commands.Click("OnClickSfxMute");
		Assert.Equal(0f, sfx.volume);
		Commands.Click("OnClickSfxMute");
		Assert.Equal(1f, sfx.volume, 0.0001f);

		Commands.Key(KeyCode.Escape);
		// Escape only starts the close animation, so the popup stays listed until the animation
		// ends.
		Assert.Equal("Popup-Setting Close", setting.anim.state);
		Assert.Same(setting, Commands.OpenPopups().Single());
		Host.Run(0.3f);
		Assert.Empty(Commands.OpenPopups());
		// After 0.3 s the popup has been destroyed, so Unity's overloaded equality reports it as
		// null.
		Assert.True(setting == null);
	}

	[Fact]
	public void EscapeClosesTheTopPopupElseAsksToQuit()
	{
		Boot();
		Commands.Click("OnClickTabGift");
		// The first Escape closes the gift popup. With nothing open, the next Escape opens
		// ExitPopup, and Escape on ExitPopup closes it without quitting.
		Commands.Key(KeyCode.Escape);
		Host.Frame();
		Assert.Empty(Commands.OpenPopups());
		Commands.Key(KeyCode.Escape);
		Top<ExitPopup>();
		Commands.Key(KeyCode.Escape);
		Host.Frame();
		Assert.Empty(Commands.OpenPopups());
		Assert.False(Application.QuitRequested);
		Commands.Key(KeyCode.Escape);
		// Escape reopens ExitPopup, and Quit requests the application quit.
		Assert.True(Commands.Click("OnClickQuit"));
		Assert.True(Application.QuitRequested);
	}

	[Fact]
	public void RemoteSettingsApplyAndCrossPromotionOpensOnceTexturesLoad()
	{
		RemoteSettings.Set(Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>
		{
			{ "ADS_PLAY_COUNT_LIMIT", 5 }, { "IS_CROSS_ON", true }, { "CROSS_TITLE_TEXT", "New Game" }, { "CROSS_BODY_TEXT", "Play it" },
			{ "CROSS_ICON_URL", Define.ServerUrl + "/icon.png" }, { "CROSS_BANNER_URL", Define.ServerUrl + "/banner.png" }, { "CROSS_CLICK_URL", "market://details?id=other" },
		}));
		Boot();
		ConfigManager config = ConfigManager.Instance;
		Assert.Equal(5, config.ADS_PLAY_COUNT_LIMIT);
		// Keys not sent keep their defaults of 20 and 1.
		Assert.Equal(20, config.REVIEW_POPUP_LEVEL);
		Assert.Equal(1, config.ADS_TIME_LIMIT);
		// The cross-promotion popup is checked with both images loaded from the test server.
		CrossAdsPopup cross = Top<CrossAdsPopup>();
		Assert.Equal("New Game", cross.txtTitle.text);
		Assert.Equal("Play it", cross.txtBody.text);
		Assert.NotNull(cross.imgIcon.texture);
		Assert.NotNull(cross.imgBanner.texture);
		Assert.True(Commands.Click("OnClickAds"));
		Assert.Equal(new[] { "market://details?id=other" }, Application.OpenedUrls);
		Host.Frame();
		Assert.Empty(Commands.OpenPopups());
	}

	[Fact]
	public void PushTokenTurnsNotificationsOnOnlyWhenTheServerAccepts()
	{
		const string path = "/user/register_remote_notification_token";
		string url = Define.ServerUrl;
		// Offline on the first boot, so no token is sent and notifications stay off.
		Application.internetReachability = NetworkReachability.NotReachable;
		Boot();
		Assert.Empty(Received(path));
		Assert.False(GameData.Instance.IsNotificationOn);
		// On a path the test server answers with a bad status, the registration fails and
		// notifications stay off.
		Define.ServerUrl = url + "/v2";
		Relaunch();
		Assert.False(GameData.Instance.IsNotificationOn);
		Define.ServerUrl = url;
		Relaunch();
		// Only an accepted registration turns notifications on, and exactly one request reaches
		// the server.
		Assert.True(GameData.Instance.IsNotificationOn);
		JObject sent = Assert.Single(Received(path));
		Assert.Equal(OneSignal.pushToken, (string)sent["token"]);
		Assert.Equal(OneSignal.playerId, (string)sent["one_signal_id"]);
	}

	static void PostScore(int userId, int score)
	{
		using (HttpClient client = new HttpClient())
		{
			string json = "{\"userId\":" + userId + ",\"score\":" + score + "}";
			// The JSON is encrypted with DGCipher and sent as the params form field, seeding other
			// users straight on the test server.
			FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "params", DGCipher.EncryptParam(json) } });
			Assert.True(client.PostAsync(Define.ServerUrl + "/analytics/log_classic_score", form).Result.IsSuccessStatusCode);
		}
	}

	[Fact]
	public void ClassicLeaderboardLoadsPagesAsTheListScrollsToTheBottom()
	{
		// Users 2 to 46 score 200 to 4600. This client's 2550 then ranks 22nd, behind the 21 users
		// at 2600 or more.
		for (int user = 2; user <= 46; user++)
			PostScore(user, user * 100);
		Boot();
		DGAnalytics.Instance.LogScore(2550, GameMode.Classic);
		MainScene main = MainScene.Instance;
		LeaderboardScroll board = main.leaderboardClassic;
		Commands.Click("OnClickTabClassic");
		Host.Frame();
		Assert.False(main.indicatorClassicRank.activeSelf);
		Assert.Equal(20, board.GetItemsCount());
		Assert.Equal(46, board.leaderboardMax);
		Assert.Equal("22", main.myClassicRank.txtRank.text);
		Assert.Equal("2 550", main.myClassicRank.txtScore.text);

		ScrollRect scroll = board.GetComponent<ScrollRect>();
		// Scrolling half way loads nothing.
		scroll.verticalNormalizedPosition = 0.5f;
		Host.Frame();
		Assert.Equal(20, board.GetItemsCount());
		// Each scroll to the bottom requests the next 20 rows (range_from 0, 20, 40) until all 46
		// are loaded. A further scroll at the end sends no request.
		foreach (int count in new[] { 40, 46, 46 })
		{
			scroll.verticalNormalizedPosition = 0;
			Host.Frame();
			Assert.Equal(count, board.GetItemsCount());
		}
		Assert.Equal(new[] { 0, 20, 40 }, Received("/analytics/get_leaderboard").Select(r => (int)r["range_from"]));
		LeaderboardRow[] rows = scroll.content.Cast<Transform>().Select(t => t.GetComponent<LeaderboardRow>()).ToArray();
		Assert.Equal(Enumerable.Range(1, 46).Select(r => r.ToString()), rows.Select(r => r.txtRank.text));
		// Row 0 holds the best score, user 46's 4600; index 21 is the 22nd row, this client's
		// entry.
		Assert.Equal("4 600", rows[0].txtScore.text);
		Assert.Equal("Player 1", rows[21].txtName.text);
	}

	[Fact]
	public void LeaderboardFailsWithoutIdOnABadStatusOrNoAnswer()
	{
		// Offline at boot, so no user id is obtained. Going online afterwards still leaves the
		// leaderboard empty and unrequested.
		Application.internetReachability = NetworkReachability.NotReachable;
		Boot();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		MainScene main = MainScene.Instance;
		Commands.Click("OnClickTabClassic");
		Host.Frame();
		Assert.False(main.indicatorClassicRank.activeSelf);
		Assert.False(main.leaderboardClassic.isLoading);
		Assert.Equal(0, main.leaderboardClassic.GetItemsCount());
		Assert.Empty(Received("/analytics/get_leaderboard"));

		DGAnalytics.Instance.LogScore(100, GameMode.Classic);
		Host.Run(0.1f);
		// Logging a score while online obtains user id 1.
		Assert.Equal(1, PlayerPrefs.GetInt(Define.KEY_USER_ID));
		string url = Define.ServerUrl;
		// A bad status on the item leaderboard leaves it empty and clears the rank text.
		Define.ServerUrl = url + "/v2";
		Commands.Click("OnClickTabItem");
		Host.Frame();
		Assert.False(main.indicatorItemRank.activeSelf);
		Assert.False(main.leaderboardItem.isLoading);
		Assert.Equal(0, main.leaderboardItem.GetItemsCount());
		Assert.Equal("", main.myItemRank.txtRank.text);

		Define.ServerUrl = url;
		// With the server disposed, the callback still runs and reports failure.
		server.Dispose();
		bool? ok = null;
		DGAnalytics.Instance.GetLeaderboard(GameMode.Classic, 0, (isOk, ranks, myRank, max) => ok = isOk);
		Host.Run(0.1f);
		Assert.False(ok);
	}

	[Fact]
	public void SocialNameIsSentOnceWhenAnIdIsKept()
	{
		const string path = "/analytics/set_social_name";
		Boot();
		Assert.True(Social.localUser.authenticated);
		Assert.Empty(Received(path));
		GameData.Instance.user.GemCount = 5;
		Relaunch();
		// A later call with another name sends nothing more: only the launch-time LocalPlayer name
		// reaches the server, and the relaunch keeps the gems and counts a second launch.
		DGAnalytics.Instance.LogSocialName("Other");
		Assert.Equal("LocalPlayer", (string)Assert.Single(Received(path))["name"]);
		Assert.Equal(2, PlayerPrefs.GetInt(Define.KEY_LAUNCH_COUNT));
		Assert.Equal(5, GameData.Instance.user.GemCount);
	}

	[Fact]
	public void FailedSignInSkipsSignInOnTheNextLaunch()
	{
		// A failed sign-in is recorded in GameCenterFail, so the next launch skips authentication.
		Social.failSignIn = true;
		Boot();
		Assert.Equal(1, Social.authenticateCount);
		Assert.Equal(1, PlayerPrefs.GetInt("GameCenterFail"));
		Relaunch();
		Assert.Equal(0, Social.authenticateCount);
		Assert.False(Social.localUser.authenticated);
	}
}
