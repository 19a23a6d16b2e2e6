// Stand-in for the Google Play Games plugin (sign-in, leaderboards, achievements and events) and
// for the engine's Social API, whose active platform it is. Google Play cannot be reached here:
// sign-in always succeeds, and whatever is reported or shown is kept in PlayGamesPlatform's
// public static lists so a run can show it. UnityStandIn.Engine.Reset clears them.
using System;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    /// <summary>Forwards to PlayGamesPlatform, the only platform here.</summary>
    public static class Social
    {
        public static ILocalUser localUser { get { return PlayGamesPlatform.Instance.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            PlayGamesPlatform.Instance.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowAchievementsUI() { PlayGamesPlatform.Instance.ShowAchievementsUI(); }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEventsClient
    {
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        /// <summary>Achievement progress reports, in order: (achievement id, progress).</summary>
        public static readonly List<KeyValuePair<string, double>> ReportedProgress = new List<KeyValuePair<string, double>>();
        /// <summary>Achievement increments, in order: (achievement id, steps).</summary>
        public static readonly List<KeyValuePair<string, int>> AchievementIncrements = new List<KeyValuePair<string, int>>();
        /// <summary>Scores reported, in order: (leaderboard id, score).</summary>
        public static readonly List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();
        /// <summary>Each event's total increments.</summary>
        public static readonly Dictionary<string, ulong> EventCounts = new Dictionary<string, ulong>();
        /// <summary>The UIs shown, in order: "achievements" or "leaderboard:{id}".</summary>
        public static readonly List<string> ShownUIs = new List<string>();

        private static PlayGamesPlatform instance;

        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { instance = new PlayGamesPlatform(); }

        public static PlayGamesPlatform Activate() { return Instance; }

        public ILocalUser localUser { get; } = new LocalUser();

        public IEventsClient Events { get; } = new EventsClient();

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            ReportedProgress.Add(new KeyValuePair<string, double>(achievementID, progress));
            callback?.Invoke(true);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            AchievementIncrements.Add(new KeyValuePair<string, int>(achievementID, steps));
            callback?.Invoke(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            ReportedScores.Add(new KeyValuePair<string, long>(board, score));
            callback?.Invoke(true);
        }

        public void ShowAchievementsUI() { ShownUIs.Add("achievements"); }

        public void ShowLeaderboardUI(string leaderboardId) { ShownUIs.Add("leaderboard:" + leaderboardId); }

        internal static void ResetStandIn()
        {
            instance = null;
            ReportedProgress.Clear();
            AchievementIncrements.Clear();
            ReportedScores.Clear();
            EventCounts.Clear();
            ShownUIs.Clear();
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        private class EventsClient : IEventsClient
        {
            public void IncrementEvent(string eventId, uint stepsToIncrement)
            {
                EventCounts.TryGetValue(eventId, out ulong count);
                EventCounts[eventId] = count + stepsToIncrement;
            }
        }
    }
}
