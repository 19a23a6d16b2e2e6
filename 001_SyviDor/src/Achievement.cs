/*
 * Tracks one integer counter saved in PlayerPrefs under the constructor's key, with predicate
 * conditions on it that each map to an achievement ID. RegisterCondition adds conditions, and
 * Evaluate then marks those already met without posting them, since met flags are not saved.
 * Increment, SetValue and Complete change the counter and go through IncrementalEvaluation, which
 * posts newly met IDs and saves the counter.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Services;

public interface IAchievement {
    void Evaluate();
    void Increment(int increment = 1);
    void SetValue(int newVal);
}

public interface IAchievementReset {
    void Reset();
}

public class Achievement : IAchievement, IAchievementReset {
    
    public Achievement(string saveName) {
        _saveName = saveName;
        _value = PlayerPrefs.GetInt(_saveName, 0);
        _googlePlayService = ServiceManager.GetService<GooglePlayService>();
        _conditions = new Dictionary<Condition, AchievementDetails>();
    }

    public void RegisterCondition(string achievementName, Condition comparison) {
        _conditions.Add(comparison, new AchievementDetails { AchievementID = achievementName, Status = false });
    }

    /// <summary>
    /// Only the Status of each stored details object changes, so the dictionary itself is not
    /// modified while it is being enumerated.
    /// </summary>
    public void Evaluate() {
        foreach (KeyValuePair<Condition, AchievementDetails> comparison in _conditions) {
            if (comparison.Key(_value)) {
                _conditions[comparison.Key].Status = true;
            }
        }
    }

    public void Complete() {
        if (_value != 1) {
            _value = 1;
            IncrementalEvaluation();
        }
    }

    public void Increment(int increment = 1) {

        // The counter stops growing once every condition is met, though evaluation and saving
        // still run.
        if (_conditions.Count(x => x.Value.Status) != _conditions.Count) {
            _value += increment;
        }
        IncrementalEvaluation();
    }

    public void SetValue(int newVal) {
        // Only raises the counter. From 15000, SetValue(12000) does nothing, while SetValue(21000)
        // posts every unmet condition that is true at 21000.
        if (newVal > _value) {
            _value = newVal;
            IncrementalEvaluation();
        }
    }

    /// <summary>
    /// Posts each newly met condition once and saves the counter.
    /// </summary>
    private void IncrementalEvaluation() {
        foreach (KeyValuePair<Condition, AchievementDetails> comparison in _conditions) {
            if (comparison.Key(_value) && !comparison.Value.Status) {
                
                _googlePlayService.PostAchievement(comparison.Value.AchievementID);
                _conditions[comparison.Key].Status = true;
                ServiceManager.GetService<NotificationService>().AddNotification(NotificationType.Achievement, new NotificationDetial());
            }
        }
        PlayerPrefs.SetInt(_saveName, _value);
    }

    /// <summary>
    /// Met flags stay set, and the saved key keeps its old value until the next evaluation writes
    /// it.
    /// </summary>
    public void Reset()
    {
        _value = 0;
    }

    private int _value;

    private readonly string _saveName;

    private readonly Dictionary<Condition, AchievementDetails> _conditions;
    private readonly GooglePlayService _googlePlayService;
}
