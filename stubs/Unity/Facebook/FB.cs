// Stand-in for the Facebook SDK (Facebook.Unity): init completes at once; there is no deferred deep link.
using System;
using UnityEngine;

namespace Facebook.Unity
{
	public interface IAppLinkResult { string Url { get; } }

	public static class FB
	{
		public static bool IsInitialized;
		public static int activateCount;

		static FB() { Host.Resetting += () => { IsInitialized = false; activateCount = 0; }; }

		public static void Init(Action onInitComplete) { IsInitialized = true; onInitComplete?.Invoke(); }
		public static void ActivateApp() => activateCount++;

		public static class Mobile
		{
			public static void FetchDeferredAppLinkData(Action<IAppLinkResult> callback) => callback?.Invoke(new NoLink());
		}

		class NoLink : IAppLinkResult { public string Url => null; }
	}
}
