/*
 * Checks the first launch from the splash scene: the switch to Main after two seconds, plus what
 * that launch sets up, namely the prefs reset, launch count, IAP product registration, scheduled
 * notifications, the launch analytics call and the user id.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class LaunchTests : GameTest
{
	[Fact]
	public void SplashMovesToMainAfterTwoSeconds()
	{
		// A gem count seeded before launch must be wiped by the one-time reset.
		PlayerPrefs.SetInt(Define.GEM_COUNT, 7);
		Host.LoadScene(Define.SCENE_SPLASH);
		Host.Run(1.9f);
		Assert.Equal("Splash", Host.ActiveScene);
		Host.Run(0.2f);
		Assert.Equal("Main", Host.ActiveScene);
		Assert.Equal(0, PlayerPrefs.GetInt(Define.GEM_COUNT));
		Assert.Equal(1, PlayerPrefs.GetInt("RESET_1"));
		Assert.Equal(1, PlayerPrefs.GetInt(Define.KEY_LAUNCH_COUNT));
		Assert.Equal(9, UnityPurchasing.registered.Count);
		Assert.Contains(UnityPurchasing.registered, p => p.id == Define.IAP_ADS_FREE && p.type == ProductType.NonConsumable);
		Assert.Equal(new[] { 3, 5, 7, 14, 21, 28 }, Assets.SimpleAndroidNotifications.NotificationManager.scheduled.Select(n => (int)n.delay.TotalDays));
		lock (server.received)
			Assert.Single(server.received["/analytics/log_launch"]);
		Assert.Equal(1, PlayerPrefs.GetInt(Define.KEY_USER_ID));
	}
}
