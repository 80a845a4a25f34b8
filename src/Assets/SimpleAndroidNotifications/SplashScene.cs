/*
 * Prepares the app at launch and then hands off to the main scene. It caps the frame rate on
 * mobile, turns off multitouch, scales down Android resolutions taller than 1280 pixels, clears
 * saved preferences once, counts launches, registers the in-app products, logs an analytics screen
 * and starts Facebook. After a two-second wait it loads the main scene asynchronously. The small
 * callback type holds a notification id and its data string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Facebook;
using Facebook.Unity;
using Assets.SimpleAndroidNotifications;

namespace Assets.SimpleAndroidNotifications {
	public class NotificationCallback {
		public int Id;
		public string Data;
	}
}

public class SplashScene : MonoBehaviour {

	public AudioSource audioIxrera;

	private void Awake() {
		// A stored 0–100 effects level times 0.01 gives an AudioSource volume of 0.0–1.0.
		audioIxrera.volume = DGSingleton<GameData>.Instance.SoundFxVolumn * 0.01f;
	}

	private IEnumerator Start () {

		if (Application.isMobilePlatform) {
			Application.targetFrameRate = 60;
		}

		Input.multiTouchEnabled = false;

		if (Application.platform == RuntimePlatform.Android) {
			if (Screen.currentResolution.height > 1280) {
				// Example: a 1080×1920 screen gives a rate of 1280/1920 ≈ 0.667 and runs at
				// 720×1280. MainScene reads screenRate later to scale the banner height on
				// Android.
				DGSingleton<GameData>.Instance.screenRate = 1280f / Screen.currentResolution.height;
				int width = (int)(Screen.currentResolution.width * DGSingleton<GameData>.Instance.screenRate);
				int height = (int)(Screen.currentResolution.height * DGSingleton<GameData>.Instance.screenRate);
				Screen.SetResolution(width, height, true);
			}
		}

		// On the first run the flag is absent, so every saved preference is wiped, including the
		// launch count. The flag is then set so the wipe never runs again on this install.
		if (PlayerPrefs.GetInt ("RESET_1", 0) == 0) {
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt("RESET_1", 1);
		}

		int launchCount = PlayerPrefs.GetInt (Define.KEY_LAUNCH_COUNT, 0);
		PlayerPrefs.SetInt(Define.KEY_LAUNCH_COUNT, launchCount + 1);
		DGSingleton<StoreManager>.Instance.SetupIap(
			Define.GooglePubkey, 
			new List<string> {
			Define.IAP_Gem_1,
			Define.IAP_Gem_5,
			Define.IAP_Gem_10,
			Define.IAP_Gem_20,
			Define.IAP_Gem_50,
			Define.IAP_Bundle_5,
			Define.IAP_Bundle_30,
			Define.IAP_Bundle_50
		}, new List<string> {
			Define.IAP_ADS_FREE
		}, null);

		if(GoogleAnalyticsV4.getInstance() != null)
			GoogleAnalyticsV4.getInstance().LogScreen ("Splash");

		FB.Init(() => {
			FB.ActivateApp();
			if (Application.isMobilePlatform) {
				FB.Mobile.FetchDeferredAppLinkData((IAppLinkResult result) => {
					Debug.Log("DeepLink " + result.Url);
				});
			}
		});

		yield return new WaitForSeconds(2.0f);
		SceneManager.LoadSceneAsync(Define.SCENE_MAIN);
	}
}
