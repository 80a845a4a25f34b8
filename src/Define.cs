/*
 * Collects app-wide constants as public static fields: service addresses, sign-in and notification
 * IDs, AdMob unit IDs, in-app purchase product IDs, board sizes, scene names, string keys, and
 * leaderboard and achievement IDs. The fields are static and not readonly, so any code can
 * reassign them at runtime. AdsManager takes its ad unit IDs from here, and GameCenterManager its
 * achievement IDs.
 */
using UnityEngine;
using System.Globalization;

public class Define
{
	#region Info
	public static string GameTitle = "Pop Star World";
	public static string ServerUrl = "https://popstar.calvano.com";
    public static string PromoUrl = "https://s3-us-west-2.amazonaws.com/veltavex/";
    public static string SupportEmail = "help@ixrera.kr";
	#endregion

	#region Login
	public static string GooglePubkey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	public static string GoogleProjectID = "YOUR_GOOGLE_PROJECT_ID";
	#endregion

	#region OneSignal
    public static string OneSignalID = "YOUR_ONESIGNAL_APP_ID";
	#endregion

    #region Rating Info
    /// <summary>
    /// On Android, the market scheme opens the app's listing in the Play Store app rather than in a
    /// browser.
    /// </summary>
    public static string ReviewUrl = "market://details?id=com.ixrera.aos.popstar";
    #endregion

	#region Ads Info
    /// <summary>
    /// Read by AdsManager.InitBanner, InitInterstitial and LoadRewardVideo, respectively, whenever
    /// that ad is created or requested.
    /// </summary>
    public static string AdMobBannerKey = "YOUR_ADMOB_BANNER_UNIT_ID";
    public static string AdMobInterstitialKey = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    public static string AdMobRewardKey = "YOUR_ADMOB_REWARD_UNIT_ID";
	#endregion

	#region IAP Key
    public static string IAP_ADS_FREE = "com.ixrera.popstar.iap.adsfree";
    public static string IAP_Gem_1 = "com.ixrera.popstar.iap.gem1";
    public static string IAP_Gem_5 = "com.ixrera.popstar.iap.gem5";
    public static string IAP_Gem_10 = "com.ixrera.popstar.iap.gem10";
    public static string IAP_Gem_20 = "com.ixrera.popstar.iap.gem20";
    public static string IAP_Gem_50 = "com.ixrera.popstar.iap.gem50";
    public static string IAP_Bundle_5 = "com.ixrera.popstar.iap.bundle5";
    public static string IAP_Bundle_30 = "com.ixrera.popstar.iap.bundle30";
    public static string IAP_Bundle_50 = "com.ixrera.popstar.iap.bundle50";

    #endregion

    public static int BOARD_SIZE_X = 10;
    public static int BOARD_SIZE_Y = 10;
    public static int MATCH_MIN_LIMIT = 2;
    public static int STAGE_MAX = 100;

    /// <summary>
    /// Groups digits with a space: 1234567 formatted with "N0" and this format gives "1 234 567".
    /// Every other property keeps the culture-independent default of a new NumberFormatInfo.
    /// </summary>
    public static NumberFormatInfo numFormat = new NumberFormatInfo() { NumberGroupSeparator = " " };

    /////////////
    //Scenes
    public static string SCENE_SPLASH = "Splash";
    public static string SCENE_MAIN = "Main";
    public static string SCENE_GAME = "Game";

	#region Static Params
	public static string KEY_LAUNCH_COUNT       = "launch_count";
	public static string STAGE                 = "stage";
	public static string GEM_COUNT             = "gemCount";
	public static string CHEST_COUNT           = "chestCount";
	public static string ROCKET_H_COUNT        = "rocketHCount";
	public static string ROCKET_V_COUNT        = "rocketVCount";
	public static string COLOR_BOMB_COUNT      = "colorBombCount";
	public static string BRUSH_COUNT           = "brushCount";
    public static string FACEBOOK_LIKE         = "facebook_like";
    public static string INHOUSE_OPEN_DATE     = "inhouse_open_date";
    public static string KEY_REVIEWED_ID       = "reviewed_id";
    public static string KEY_IOS_NATIVE_REVIEWED_ID       = "ios_native_reviewed_id";
	public static string KEY_USER_ID           = "user_id";

    public static string LEADER_BOARD_CLASSIC = "YOUR_LEADERBOARD_CLASSIC_ID";
    public static string LEADER_BOARD_ITEM = "YOUR_LEADERBOARD_ITEM_ID";

    /// <summary>
    /// ReportLevelAchievement reports each of these at 100 percent once the level reaches its
    /// number, from 10 up to 100 in steps of 10.
    /// </summary>
    public static string ACHIEVEMENT_STAGE_10 = "YOUR_ACHIEVEMENT_STAGE_10_ID";
    public static string ACHIEVEMENT_STAGE_20 = "YOUR_ACHIEVEMENT_STAGE_20_ID";
    public static string ACHIEVEMENT_STAGE_30 = "YOUR_ACHIEVEMENT_STAGE_30_ID";
    public static string ACHIEVEMENT_STAGE_40 = "YOUR_ACHIEVEMENT_STAGE_40_ID";
    public static string ACHIEVEMENT_STAGE_50 = "YOUR_ACHIEVEMENT_STAGE_50_ID";
    public static string ACHIEVEMENT_STAGE_60 = "YOUR_ACHIEVEMENT_STAGE_60_ID";
    public static string ACHIEVEMENT_STAGE_70 = "YOUR_ACHIEVEMENT_STAGE_70_ID";
    public static string ACHIEVEMENT_STAGE_80 = "YOUR_ACHIEVEMENT_STAGE_80_ID";
    public static string ACHIEVEMENT_STAGE_90 = "YOUR_ACHIEVEMENT_STAGE_90_ID"; 
    public static string ACHIEVEMENT_STAGE_100 = "YOUR_ACHIEVEMENT_STAGE_100_ID";
	#endregion
}
