/*
 * Defines the Condition predicate and a hosted service that builds five counter-based achievement
 * trackers at Initialise, registering each under the same key it uses for its PlayerPrefs value.
 * Initialise must run before any other method, because the lookup dictionary is null until then.
 * Increment, SetValue and Complete route by key through GetAchievement, which logs and returns
 * null for unknown keys, so those calls then do nothing. Complete reaches only toggles, and Reset
 * reaches only trackers implementing IAchievementReset.
 */
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames.BasicApi;
using Assets.Scripts.Services;

/// <summary>
/// Predicate on a tracker's counter. Trackers use the delegate instance itself as a dictionary key.
/// </summary>
public delegate bool Condition(int value);
internal class AchievementService : IHostedService
{
    public AchievementService()
    {
    }
    public void Update(float elapsedTime)
    {

    }

    public void Initialise(GameObject gameObject)
    {
        _notificationService = ServiceManager.GetService<NotificationService>();
        _achievementLookup = new Dictionary<string, IAchievement>();

        Achievement totalLevels = new Achievement("HexMerge_totalLevels");
        // Equality checks fire only when the counter lands exactly on the number. Stepping by 1
        // hits each one, but SetValue jumping from 4 to 6 passes the 5 condition by.
        totalLevels.RegisterCondition("ACHIEVEMENT_ID_LEVELS_5", (int value) => value == 5);
        totalLevels.RegisterCondition("ACHIEVEMENT_ID_LEVELS_10", (int value) => value == 10);
        totalLevels.RegisterCondition("ACHIEVEMENT_ID_LEVELS_20", (int value) => value == 20);
        totalLevels.RegisterCondition("ACHIEVEMENT_ID_LEVELS_30", (int value) => value == 30);
        totalLevels.RegisterCondition("ACHIEVEMENT_ID_LEVELS_40", (int value) => value == 40);
        totalLevels.RegisterCondition("ACHIEVEMENT_ID_LEVELS_50", (int value) => value == 50);

        Achievement personalBest = new Achievement("HexMerge_personalBest");
        // Threshold checks can fire together: SetValue(25000) from 0 posts the 10000 and 20000 IDs
        // in one call.
        personalBest.RegisterCondition("ACHIEVEMENT_ID_BEST_10000", (int value) => value >= 10000);
        personalBest.RegisterCondition("ACHIEVEMENT_ID_BEST_20000", (int value) => value >= 20000);
        personalBest.RegisterCondition("ACHIEVEMENT_ID_BEST_30000", (int value) => value >= 30000);
        personalBest.RegisterCondition("ACHIEVEMENT_ID_BEST_40000", (int value) => value >= 40000);
        personalBest.RegisterCondition("ACHIEVEMENT_ID_BEST_50000", (int value) => value >= 50000);

        AchievementProgressive totalTilesTurned = new AchievementProgressive("HexMerge_totalTilesTurned");
        totalTilesTurned.RegisterCondition("ACHIEVEMENT_ID_TILES_1000", (int value) => value >= 1000);
        totalTilesTurned.RegisterCondition("ACHIEVEMENT_ID_TILES_100000", (int value) => value >= 100000);
        totalTilesTurned.RegisterCondition("ACHIEVEMENT_ID_TILES_1000000", (int value) => value >= 1000000);

        AchievementToggle tutorialComplete = new AchievementToggle("HexMerge_tutorialComplete");
        // Met once Complete sets the counter to 1.
        tutorialComplete.RegisterCondition("ACHIEVEMENT_ID_TUTORIAL", (int value) => value == 1);


        AchievementToggle comboHex = new AchievementToggle("HexMerge_HexCombo");
        comboHex.RegisterCondition("ACHIEVEMENT_ID_HEX_COMBO", (int value) => value == 1);

        // Add throws ArgumentException on a repeated key.
        _achievementLookup.Add("HexMerge_totalLevels", totalLevels);
        _achievementLookup.Add("HexMerge_personalBest", personalBest);
        _achievementLookup.Add("HexMerge_HexCombo", comboHex);
        _achievementLookup.Add("HexMerge_totalTilesTurned", totalTilesTurned);
        _achievementLookup.Add("HexMerge_tutorialComplete", tutorialComplete);

        // Restores met flags from the saved counters, so earned achievements are not posted again.
        foreach(IAchievement achievement in _achievementLookup.Values)
        {
            achievement.Evaluate();
        }
    }

    public void Reset()
    {
        // Of the trackers built here, only the two Achievement instances implement
        // IAchievementReset.
        foreach(KeyValuePair<string, IAchievement> achievement in _achievementLookup)
        {
            if(achievement.Value is IAchievementReset currentAchievement)
            {
                currentAchievement.Reset();
            }
        }
    }

    public void Increment(string achievement, int increment = 1) {
        IAchievement foundAchievement = GetAchievement(achievement);

        if (foundAchievement != null) {
            foundAchievement.Increment(increment);
        }
    }

    public void Complete(string achievement) {
        IAchievement foundAchievement = GetAchievement(achievement);

        // An Achievement or AchievementProgressive key does nothing here, since only
        // IAchievementToggle exposes Complete to this method.
        if (foundAchievement is IAchievementToggle toggle) {
            toggle.Complete();
        }
    }

    public void SetValue(string achievement, int value) {
        IAchievement foundAchievement = GetAchievement(achievement);

        if (foundAchievement != null) {
            foundAchievement.SetValue(value);
        }
    }

    public IAchievement GetAchievement(string id) {
        IAchievement achievement;

        if (_achievementLookup.TryGetValue(id, out achievement)) {
            return achievement;
        }
        else {
            Debug.Log("Failed to retrieve achievement");
            return null;
        }
    }


    Dictionary<string, IAchievement> _achievementLookup;
    NotificationService _notificationService;
}
