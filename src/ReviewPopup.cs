/*
 * Popup that asks for a review. When shown it stores the configured popup id and logs an analytics
 * event with the user's stage. Review opens either the native review sheet or the store URL, logs
 * again and closes; the back button just closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReviewPopup : DGPopup {

	public bool isNative = false;

	public ReviewPopup() : base() { }

	public override void Start() {
		base.Start();
		// The id is recorded as soon as the popup appears, before any click, so it counts as shown
		// even if dismissed.
		PlayerPrefs.SetInt(Define.KEY_REVIEWED_ID, DGSingleton<ConfigManager>.Instance.REVIEW_POPUP_ID);
		if (GoogleAnalyticsV4.getInstance() != null)
			GoogleAnalyticsV4.getInstance().LogEvent("Review", "ShowPopup", DGSingleton<GameData>.Instance.user.Stage.ToString(), 1);
	}

	public override void Close() {
		base.Close();
	}

	public void OnClickReview() {
		if(isNative)
			DGSingleton<DGNative>.Instance.ShowNativeReview();
		else
			Application.OpenURL(Define.ReviewUrl);


		if (GoogleAnalyticsV4.getInstance() != null)
			GoogleAnalyticsV4.getInstance().LogEvent("Review", "GoWrite", DGSingleton<GameData>.Instance.user.Stage.ToString(), 1);
		Close();
	}

	public override void OnBackButtonPressed () {
		Close ();
	}
}
