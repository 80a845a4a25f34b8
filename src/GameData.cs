/*
 * Holds session-wide game state in one singleton, and exposes settings that read from and write
 * straight to PlayerPrefs. The volume setters also push the new value to the music and sound
 * managers. Turning ads-free on removes the banner through AdsManager and through whichever scene
 * object is present.
 */
using UnityEngine;
using GooglePlayGames.BasicApi;
using DG;

public class GameData : DGSingleton<GameData> 
{
    public GameMode gameMode;
    public int stage = 0;
    public Stage stageData = null;
    /// <summary>
    /// Compared with ConfigManager.ADS_PLAY_COUNT_LIMIT before each interstitial, and reset to 0 by
    /// AdsManager when one closes.
    /// </summary>
    public int adPlayCount = 0;
    public bool isAdsShown = false;
    public User user = new User();
    
    // 클랙식 라운드
    public int classicLevel = 0;
    public int targetScore = 0;
    public int score = 0;
    public int lastClearScore = 0;
    public bool isShownCross = false;

    public float screenRate = 1f;

    public System.DateTime launchTime;

    public override void Awake()
    {
        base.Awake();

        launchTime = System.DateTime.UtcNow;
    }

    public int BgmVolumn
    {
        get
        {
            return PlayerPrefs.GetInt("BgmVolumn", 100);
        }

        set
        {
            PlayerPrefs.SetInt("BgmVolumn", value);
            MusicManager.Instance.SetVolumn(value);
        }
    }

    public int SoundFxVolumn
    {
        get
        {
            return PlayerPrefs.GetInt("SoundFxVolumn", 100);
        }

        set
        {
            PlayerPrefs.SetInt("SoundFxVolumn", value);
            SFXManager.Instance.SetVolumn(value);
        }
    }

    public bool IsNotificationOn
    {
        get
        {
            return PlayerPrefs.GetInt("isNotificationOn", 0) == 1;
        }

        set
        {
            PlayerPrefs.SetInt("isNotificationOn", (value == true) ? 1 : 0);
        }
    }

    public bool IsAdsFree
    {
        get 
        {   
            // Only the stored value 123 counts as ads-free. A missing key reads as 0 and setting
            // false stores 18, and both read as false. AdsManager rechecks this on each
            // interstitial request, so turning it on stops interstitials at once.
            return PlayerPrefs.GetInt("AdsFree", 0) == 123;
        }

        set 
        {
            if (value == true)
            {
                PlayerPrefs.SetInt("AdsFree", 123);

                AdsManager.Instance.DestroyBanner();

                // MainScene is preferred; GameManager is told only when no MainScene instance
                // exists.
                if (MainScene.Instance != null)
                {
                    MainScene.Instance.RemoveBannerAds();
                }
                else if (GameManager.Instance != null)
                {
                    GameManager.Instance.RemoveBannerAds();
                }
            }
            else
            {
                PlayerPrefs.SetInt("AdsFree", 18);
            }
            

            // Writes PlayerPrefs to disk now rather than waiting for a later save or quit.
            PlayerPrefs.Save();
        }
    }
}
