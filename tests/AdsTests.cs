using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class AdsTests : GameTest
{
	static bool? ShowInterstitial()
	{
		bool? result = null;
		AdsManager.Instance.ShowInterstitialAds(ok => result = ok);
		Host.Run(2);
		return result;
	}

	static void Home()
	{
		Assert.True(Commands.Click("OnClickHome"));
		Host.Run(2);
		Assert.Equal("Main", Host.ActiveScene);
	}

	// Job 10: the interstitial waits for ADS_PLAY_COUNT_LIMIT boards, calls back true and its close resets the count.
	[Fact]
	public void InterstitialShowsAtPlayCountLimitAndItsCloseResetsTheCount()
	{
		RemoteSettings.Set("{\"ADS_TIME_LIMIT\":0,\"ADS_LAUNCH_TIME_LIMIT\":0}");
		Play(GameMode.Classic);
		for (int play = 1; play < 3; play++)
		{
			Assert.Equal(play, GameData.Instance.adPlayCount);
			Home();
			Assert.True(Commands.Click("OnClickPlayClassic"));
			Host.Run(3);
		}
		Assert.Equal(0, InterstitialAd.shownCount);
		Assert.Equal(3, GameData.Instance.adPlayCount);
		Assert.True(ShowInterstitial());
		Assert.Equal(1, InterstitialAd.shownCount);
		Assert.Equal(0, GameData.Instance.adPlayCount);
		Home();
		Assert.Equal(1, InterstitialAd.shownCount);
	}

	// Job 10: rewarded video calls back true on a reward, nothing without one, false when not loaded.
	[Fact]
	public void RewardVideoCallsBackTrueOnlyOnAReward()
	{
		Boot();
		List<bool> calls = new List<bool>();
		AdsManager.Instance.ShowRewardVideo(calls.Add);
		Host.Run(1);
		RewardBasedVideoAd.Instance.rewardOnShow = false;
		AdRequest.failLoads = true;
		AdsManager.Instance.ShowRewardVideo(calls.Add);
		Host.Run(1);
		AdsManager.Instance.ShowRewardVideo(calls.Add);
		Host.Run(1);
		Assert.Equal(new[] { true, false }, calls);
		Assert.Equal(2, RewardBasedVideoAd.Instance.shownCount);
	}

	// Job 11: a restored ads-free receipt sets IsAdsFree, destroys the banner and drops its margins.
	[Fact]
	public void RestoredAdsFreeReceiptRemovesTheBannerMargins()
	{
		UnityPurchasing.MarkOwned(Define.IAP_ADS_FREE);
		Boot();
		MainScene main = MainScene.Instance;
		Assert.True(GameData.Instance.IsAdsFree);
		Assert.Equal(Vector2.zero, main.uiMain.offsetMin);
		Assert.Equal(Vector2.zero, main.uiPopup.offsetMin);
		Assert.Equal(Vector2.zero, main.adsBackground.offsetMax);
		Assert.True(BannerView.last.isDestroyed);
		Assert.False(BannerView.last.isShown);
	}

	// Each interstitial gate alone declines: time since the last ad, since launch, ad not loaded, ads-free.
	[Fact]
	public void InterstitialDeclinedBeforeTimeLimitsWhenNotLoadedAndWhenAdsFree()
	{
		RemoteSettings.Set("{\"ADS_PLAY_COUNT_LIMIT\":0,\"ADS_TIME_LIMIT\":3600,\"ADS_LAUNCH_TIME_LIMIT\":0}");
		Play(GameMode.Classic);
		Assert.False(ShowInterstitial());
		ConfigManager.Instance.ADS_TIME_LIMIT = 0;
		ConfigManager.Instance.ADS_LAUNCH_TIME_LIMIT = 3600;
		Assert.False(ShowInterstitial());
		Assert.Equal(0, InterstitialAd.shownCount);
		ConfigManager.Instance.ADS_LAUNCH_TIME_LIMIT = 0;
		AdRequest.failLoads = true;
		Assert.True(ShowInterstitial());
		Assert.False(ShowInterstitial());
		Assert.Equal(1, InterstitialAd.shownCount);
		AdRequest.failLoads = false;
		UnityPurchasing.MarkOwned(Define.IAP_ADS_FREE);
		Home();
		Assert.True(GameData.Instance.IsAdsFree);
		Assert.True(Commands.Click("OnClickPlayClassic"));
		Host.Run(3);
		Assert.False(ShowInterstitial());
		Assert.Equal(1, InterstitialAd.shownCount);
	}

	// A banner that failed to load is dropped (margins kept) and ResetBanner makes a new one that shows.
	[Fact]
	public void BannerThatFailedToLoadIsDroppedAndResetMakesANewOne()
	{
		AdRequest.failLoads = true;
		Boot();
		BannerView failed = BannerView.last;
		Assert.True(failed.isDestroyed);
		Assert.False(failed.isShown);
		Assert.Equal(100, MainScene.Instance.uiMain.offsetMin.y);
		AdRequest.failLoads = false;
		AdsManager.Instance.ResetBanner();
		Assert.NotSame(failed, BannerView.last);
		Assert.True(BannerView.last.isShown);
		AdsManager.Instance.HideBanner();
		Assert.False(BannerView.last.isShown);
		Assert.False(failed.isShown);
	}
}
