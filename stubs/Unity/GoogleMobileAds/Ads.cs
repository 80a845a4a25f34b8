// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): ads load and close at once; tests read and set the statics.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs { public string Message; }
	public class Reward : EventArgs { public string Type; public double Amount; }
	public enum AdPosition { Top, Bottom }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdRequest
	{
		/// Test setting: every LoadAd fails.
		public static bool failLoads;

		static AdRequest() { Host.Resetting += () => failLoads = false; }

		public class Builder
		{
			public Builder AddTestDevice(string deviceId) => this;
			public AdRequest Build() => new AdRequest();
		}
	}

	/// What the three ad kinds share: a load that answers at once, and a close.
	public abstract class Ad
	{
		public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		protected bool loaded;

		public bool IsLoaded() => loaded;

		protected void Load()
		{
			loaded = !AdRequest.failLoads;
			if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
			else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
		}

		protected void Close()
		{
			loaded = false;
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}

		protected void Clear()
		{
			OnAdLoaded = OnAdClosed = null;
			OnAdFailedToLoad = null;
			loaded = false;
		}
	}

	public class InterstitialAd : Ad
	{
		public static int shownCount;

		static InterstitialAd() { Host.Resetting += () => shownCount = 0; }
		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request) => Load();
		public void Show() { if (!loaded) return; shownCount++; Close(); }
		public void Destroy() => loaded = false;
	}

	public class BannerView : Ad
	{
		/// The banner made last, for tests.
		public static BannerView last;
		public bool isShown, isDestroyed;
		public event EventHandler<EventArgs> OnAdOpening;

		static BannerView() { Host.Resetting += () => last = null; }
		public BannerView(string adUnitId, AdSize size, AdPosition position) { last = this; }

		// A loaded banner shows itself, as the SDK's does.
		public void LoadAd(AdRequest request) { isShown = !isDestroyed && !AdRequest.failLoads; Load(); }
		public void Show() => isShown = Alive();
		public void Hide() => isShown = !Alive();
		bool Alive() => isDestroyed ? throw new InvalidOperationException("the banner was destroyed") : true;
		public void Destroy() { isDestroyed = true; isShown = false; }
	}

	public class RewardBasedVideoAd : Ad
	{
		public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
		/// Test setting: Show rewards before it closes.
		public bool rewardOnShow = true;
		public int shownCount;
		public event EventHandler<Reward> OnAdRewarded;

		// A reset world is a new app: the SDK forgets its listeners and its loaded video.
		RewardBasedVideoAd() { Host.Resetting += () => { Clear(); OnAdRewarded = null; shownCount = 0; rewardOnShow = true; }; }

		public void LoadAd(AdRequest request, string adUnitId) => Load();

		public void Show()
		{
			if (!loaded) return;
			shownCount++;
			if (rewardOnShow) OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
			Close();
		}
	}
}
