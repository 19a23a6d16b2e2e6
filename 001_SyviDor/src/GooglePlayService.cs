/*
 * Wraps Google Play Games sign-in, leaderboard, achievement and event calls behind the game's
 * hosted-service interface. Initialise activates Play Games as the Social platform and starts a
 * sign-in whose result is ignored. Score and achievement posts are then skipped silently until the
 * user is authenticated. The Show and SignIn methods authenticate again and hide the given
 * processing panel in the callback, whatever the outcome.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlayService : IHostedService
{
    public GooglePlayService()
    {
    }

    public void Initialise(GameObject gameObject)
    {
        PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.InitializeInstance(configuration);
        // Activate makes Play Games the backend of Social, which the Social.localUser and
        // Social.ReportProgress calls below rely on.
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate(delegate (bool successful)
        {
        });
    }

    public void Update(float dt)
    {
    }

    public void PostHighscore(long score)
    {
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ReportScore(score, GPGSIds.leaderboard_high_scores_hexmerge, delegate (bool success)
            {
            });
        }
    }

    public void PostAchievement(string key)
    {
        if (Social.localUser.authenticated)
        {
            // Progress 100 reports the achievement as fully complete.
            Social.ReportProgress(key, 100, delegate (bool success)
            {
            });
        }
    }

    public void ShowAchievements(GameObject processingPanel)
    {
        // The achievements UI is opened even when authentication fails.
        Social.localUser.Authenticate(delegate (bool successful)
        {
            Social.ShowAchievementsUI();
            processingPanel.SetActive(false);
        });
    }

    public void ShowHiScores(GameObject processingPanel)
    {
        Social.localUser.Authenticate(delegate (bool successful)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(GPGSIds.leaderboard_high_scores_hexmerge);
            processingPanel.SetActive(false);
        });
    }

    public void IncrementEvent(string eventName, uint amount)
    {
        GooglePlayGames.BasicApi.Events.IEventsClient eventsClient = PlayGamesPlatform.Instance.Events;
        if (eventsClient != null)
        {
            eventsClient.IncrementEvent(eventName, amount);
        }
    }

    public void IncrementAchievement(string eventName, int amount)
    {
        // Unlike the posts above, this call does not check authentication first. The eventName
        // argument is used as the achievement id.
        PlayGamesPlatform.Instance.IncrementAchievement(eventName, amount, delegate (bool value)
        {
        });
    }

    public void SignIn(GameObject processingPanel)
    {
        Social.localUser.Authenticate(delegate (bool success)
        {
            processingPanel.SetActive(false);
        });
    }
}
