/*
 * Signs the player into Google Play Games through Unity's Social API, and wraps leaderboard
 * display, score reporting and stage-achievement reporting. Start activates the Play Games
 * platform and tries an automatic sign-in unless an earlier attempt failed, which is remembered in
 * PlayerPrefs under "GameCenterFail". After such a failure, ShowLeaderBoard is the path that signs
 * in again. The reporting methods do nothing while the player is signed out.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using DG;

public class GameCenterManager : DGSingleton<GameCenterManager> {

    void Start()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        // Activate makes Play Games the platform behind Social, so every later Social call here
        // goes to it.
        PlayGamesPlatform.Activate();

        // Once sign-in has failed, later launches skip the automatic attempt. A successful sign-in
        // from ShowLeaderBoard resets the flag to 0.
        if (PlayerPrefs.GetInt("GameCenterFail", 0) == 0)
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    PlayerPrefs.SetInt("GameCenterFail", 0);
                    CreateLeaderBoard();

                    if (Social.localUser != null && !string.IsNullOrEmpty(Social.localUser.userName))
                    {
                        DGAnalytics.Instance.LogSocialName(Social.localUser.userName);
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("GameCenterFail", 1);
                }
            });
        }

        // Runs right after Authenticate is started, without waiting for its callback, so it logs
        // the name only if the user is already signed in. The callback above may log the name
        // again on success.
        if (Social.localUser != null && Social.localUser.authenticated && !string.IsNullOrEmpty(Social.localUser.userName))
        {
            DGAnalytics.Instance.LogSocialName(Social.localUser.userName);
        }
    }

    void CreateLeaderBoard()
    {
    }

    public void ShowLeaderBoard()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            Debug.Log("Social not authenticated");
            // A successful sign-in here also clears the failure flag, re-enabling the automatic
            // attempt in Start, before opening the leaderboard.
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    PlayerPrefs.SetInt("GameCenterFail", 0);
                    Debug.Log("Authenticated, checking achievements");
                    Social.ShowLeaderboardUI();
                }
                else
                {
                    Debug.Log("Failed to authenticate");
                }
            });
        }
    }

    public void ReportLeaderboard(string board, int score)
    {
        if (Social.localUser.authenticated)
        {
            // The report result is ignored, and scores reported while signed out are not sent.
            Social.ReportScore(score, board, (bool isOk) =>
            {
            });
        }
    }

    public void ReportLevelAchievement(int level)
    {
        if (Social.localUser.authenticated)
        {
            // The checks are independent rather than else-if. Level 35 reports the 10, 20 and 30
            // achievements, and each call repeats every lower threshold; a level under 10 reports
            // nothing.
            if (level >= 10)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_STAGE_10, 100, (bool isOk) =>
                {
                });
            }

            if (level >= 20)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_STAGE_20, 100, (bool isOk) =>
                {
                });
            }

            if (level >= 30)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_STAGE_30, 100, (bool isOk) =>
                {
                });
            }

            if (level >= 40)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_STAGE_40, 100, (bool isOk) =>
                {
                });
            }

            if (level >= 50)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_STAGE_50, 100, (bool isOk) =>
                {
                });
            }

            if (level >= 60)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_STAGE_60, 100, (bool isOk) =>
                {
                });
            }

            if (level >= 70)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_STAGE_70, 100, (bool isOk) =>
                {
                });
            }

            if (level >= 80)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_STAGE_80, 100, (bool isOk) =>
                {
                });
            }

            if (level >= 90)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_STAGE_90, 100, (bool isOk) =>
                {
                });
            }

            if (level >= 100)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_STAGE_100, 100, (bool isOk) =>
                {
                });
            }
        }
    }
}
