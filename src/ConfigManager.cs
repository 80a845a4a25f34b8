/*
 * Holds ad pacing, review-popup and cross-promotion settings with built-in defaults, and
 * overwrites them from Unity Remote Settings when an update arrives. AdsManager reads the three
 * ADS_ limits each time it decides whether to show an interstitial. A remote change therefore
 * applies from the next request on.
 */
using UnityEngine;
using DG;

public class ConfigManager : DGSingleton<ConfigManager>
{
    public bool isSettingLoaded;
    /// <summary>
    /// ADS_PLAY_COUNT_LIMIT is compared with GameData.adPlayCount. ADS_TIME_LIMIT is seconds since
    /// the last closed interstitial, and ADS_LAUNCH_TIME_LIMIT is seconds since AdsManager started.
    /// </summary>
    public int ADS_PLAY_COUNT_LIMIT = 3;
    public int ADS_TIME_LIMIT = 1;
    public int ADS_LAUNCH_TIME_LIMIT = 1;
    public int REVIEW_POPUP_LEVEL = 20;
    public int REVIEW_POPUP_ID = 1;

    public int REVIEW_POPUP_IOS_NATIVE_LEVEL = 20;
    public int REVIEW_POPUP_IOS_NATIVE_ID = 1;
    public bool REVIEW_POPUP_IOS_NATIVE_WITH_UI = false;

    public bool IS_CROSS_ON = false;
    public string CROSS_TITLE_TEXT = string.Empty;
    public string CROSS_BODY_TEXT = string.Empty;
    public string CROSS_ICON_URL = string.Empty;
    public string CROSS_BANNER_URL = string.Empty;
    public string CROSS_CLICK_URL = string.Empty;

    public override void Awake()
    {
        base.Awake();
        // Values keep the defaults above until Remote Settings raises Updated.
        RemoteSettings.Updated += OnUpdated;
    }

    void OnUpdated()
    {
        // Each key is copied only when present, so a key missing from the remote set keeps its
        // current value instead of being reset.
        if (RemoteSettings.HasKey("ADS_TIME_LIMIT") == true)
            ADS_TIME_LIMIT = RemoteSettings.GetInt("ADS_TIME_LIMIT");

        if (RemoteSettings.HasKey("ADS_LAUNCH_TIME_LIMIT") == true)
            ADS_LAUNCH_TIME_LIMIT = RemoteSettings.GetInt("ADS_LAUNCH_TIME_LIMIT");

        if (RemoteSettings.HasKey("ADS_PLAY_COUNT_LIMIT") == true)
            ADS_PLAY_COUNT_LIMIT = RemoteSettings.GetInt("ADS_PLAY_COUNT_LIMIT");

        if(RemoteSettings.HasKey("REVIEW_POPUP_LEVEL") == true)
            REVIEW_POPUP_LEVEL = RemoteSettings.GetInt("REVIEW_POPUP_LEVEL");

        if (RemoteSettings.HasKey("REVIEW_POPUP_ID") == true)
            REVIEW_POPUP_ID = RemoteSettings.GetInt("REVIEW_POPUP_ID");

        if (RemoteSettings.HasKey("REVIEW_POPUP_IOS_NATIVE_LEVEL") == true)
            REVIEW_POPUP_IOS_NATIVE_LEVEL = RemoteSettings.GetInt("REVIEW_POPUP_IOS_NATIVE_LEVEL");

        if (RemoteSettings.HasKey("REVIEW_POPUP_IOS_NATIVE_ID") == true)
            REVIEW_POPUP_IOS_NATIVE_ID = RemoteSettings.GetInt("REVIEW_POPUP_IOS_NATIVE_ID");

        if (RemoteSettings.HasKey("REVIEW_POPUP_IOS_NATIVE_WITH_UI") == true)
            REVIEW_POPUP_IOS_NATIVE_WITH_UI = RemoteSettings.GetBool("REVIEW_POPUP_IOS_NATIVE_WITH_UI");

        if (RemoteSettings.HasKey("IS_CROSS_ON") == true)
            IS_CROSS_ON = RemoteSettings.GetBool("IS_CROSS_ON");

        if (RemoteSettings.HasKey("CROSS_TITLE_TEXT") == true)
            CROSS_TITLE_TEXT = RemoteSettings.GetString("CROSS_TITLE_TEXT");

        if (RemoteSettings.HasKey("CROSS_BODY_TEXT") == true)
            CROSS_BODY_TEXT = RemoteSettings.GetString("CROSS_BODY_TEXT");

        if (RemoteSettings.HasKey("CROSS_ICON_URL") == true)
            CROSS_ICON_URL = RemoteSettings.GetString("CROSS_ICON_URL");

        if (RemoteSettings.HasKey("CROSS_BANNER_URL") == true)
            CROSS_BANNER_URL = RemoteSettings.GetString("CROSS_BANNER_URL");

        if (RemoteSettings.HasKey("CROSS_CLICK_URL") == true)
            CROSS_CLICK_URL = RemoteSettings.GetString("CROSS_CLICK_URL");

        // Set after every update, even one that supplies none of the keys. It shows that an update
        // ran, not that any value changed.
        isSettingLoaded = true;
    }
}
