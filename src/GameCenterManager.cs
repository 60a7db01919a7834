/*
 * Handles Google Play Games sign-in, the leaderboard UI and score and achievement reports through
 * Unity's Social API. Start activates the platform and tries a silent sign-in unless the last
 * attempt failed. That failure is remembered in the PlayerPrefs key "GameCenterFail" across
 * launches. Only a successful sign-in from ShowLeaderBoard clears it again, so after one failure
 * the user must open the leaderboard to sign in. Every report method does nothing while the local
 * user is not signed in, and ignores the result callback.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenterManager : DG.DGSingleton<GameCenterManager> {

    // Use this for initialization
    void Start()
    {
        // The default configuration is built without extra options; the platform must be
        // initialised before Activate.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration
            .Builder().Build();

        PlayGamesPlatform.InitializeInstance(config);

        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        // 0 means the last attempt did not fail, so sign-in is tried. A stored 1 skips automatic
        // sign-in on this and later launches.
        if (PlayerPrefs.GetInt("GameCenterFail", 0) == 0)
        {
            // Login Test
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    PlayerPrefs.SetInt("GameCenterFail", 0);


                }
                else
                {
                    PlayerPrefs.SetInt("GameCenterFail", 1);
                }
            });
        }
    }

    /// <summary>
    /// If the user is not signed in, this asks for sign-in first and opens the board only on
    /// success. Success also resets the failure flag, so automatic sign-in resumes next launch.
    /// </summary>
    public void ShowLeaderBoard()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            Debug.Log("Social not authenticated");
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

    /// <summary>
    /// The board id is passed through as given; the score is reported only while signed in.
    /// </summary>
    public void ReportLeaderboard(string board, int score)
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(score, board, (bool isOk) =>
            {
            });
        }
    }

    /// <summary>
    /// The thresholds are checked independently, so every achievement at or below the level is
    /// reported again on each call. For example, level 250 reports the 10, 50, 100 and 200
    /// achievements, four calls in total.
    /// </summary>
    public void ReportLevelAchievement(int level)
    {
        if (Social.localUser.authenticated)
        {
            if (level >= 10)
            {
                // A progress value of 100 marks the achievement as fully complete.
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_10, 100, (bool isOk) =>
                {
                });
            }
            if (level >= 50)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_50, 100, (bool isOk) =>
                {
                });
            }
            if (level >= 100)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_100, 100, (bool isOk) =>
                {
                });
            }
            if (level >= 200)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_200, 100, (bool isOk) =>
                {
                });
            }
            if (level >= 300)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_300, 100, (bool isOk) =>
                {
                });
            }
            if (level >= 400)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_400, 100, (bool isOk) =>
                {
                });
            }
            if (level >= 500)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_500, 100, (bool isOk) =>
                {
                });
            }
            if (level >= 600)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_600, 100, (bool isOk) =>
                {
                });
            }
            if (level >= 700)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_700, 100, (bool isOk) =>
                {
                });
            }
            if (level >= 800)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_800, 100, (bool isOk) =>
                {
                });
            }
            if (level >= 900)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_900, 100, (bool isOk) =>
                {
                });
            }
            if (level >= 1000)
            {
                Social.ReportProgress(Define.ACHIEVEMENT_LEVEL_1000, 100, (bool isOk) =>
                {
                });
            }
        }
    }

    /// <summary>
    /// Reports the tournament-play achievement as complete each time it is called while signed in.
    /// </summary>
    public void ReportTournamentPlay()
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportProgress(Define.ACHIEVEMENT_TOURNAMENT_PLAY, 100, (bool isOk) =>
            {
            });
        }
    }

    /// <summary>
    /// Reports the top-three achievement the same way.
    /// </summary>
    public void ReportTournamentTop3()
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportProgress(Define.ACHIEVEMENT_TOURNAMENT_TOP_3, 100, (bool isOk) =>
            {
            });
        }
    }
}
