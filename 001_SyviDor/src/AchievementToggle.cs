/*
 * Tracks a PlayerPrefs-backed counter whose conditions each post an achievement once met. Complete
 * is the usual entry point and sets the counter to 1. Unlike the other trackers, it saves the
 * counter only when some condition is newly met, so a change that meets nothing stays in memory.
 * Evaluate, run after registration, stops a saved 1 from being posted again.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Services;

/// <summary>
/// AchievementService.Complete finds toggles through this interface.
/// </summary>
public interface IAchievementToggle
{
    void Complete();
}

public class AchievementToggle : IAchievement, IAchievementToggle
{
    public AchievementToggle(string saveName) {
        _saveName = saveName;
        _value = PlayerPrefs.GetInt(_saveName, 0);
        _googlePlayService = ServiceManager.GetService<GooglePlayService>();
        _conditions = new Dictionary<Condition, AchievementDetails>();
    }

    public void RegisterCondition(string achievementName, Condition comparison) {
        _conditions.Add(comparison, new AchievementDetails { AchievementID = achievementName, Status = false });
    }

    public void Evaluate() {
        foreach (KeyValuePair<Condition, AchievementDetails> comparison in _conditions) {
            if (comparison.Key(_value)) {
                _conditions[comparison.Key].Status = true;
            }
        }
    }

    public void Complete() {
        // Once the saved value is 1, later Complete calls skip evaluation entirely.
        if (_value != 1) {
            _value = 1;
            IncrementalEvaluation();
        }
    }

    public void Increment(int increment = 1) {

        // With no registered conditions both counts are 0, so the counter never grows.
        if (_conditions.Count(x => x.Value.Status) != _conditions.Count) {
            _value += increment;
        }
        IncrementalEvaluation();
    }

    public void SetValue(int newVal) {
        if (newVal > _value) {
            _value = newVal;
            IncrementalEvaluation();
        }
    }

    private void IncrementalEvaluation() {
        foreach (KeyValuePair<Condition, AchievementDetails> comparison in _conditions) {
            if (comparison.Key(_value) && !comparison.Value.Status) {

                _googlePlayService.PostAchievement(comparison.Value.AchievementID);
                _conditions[comparison.Key].Status = true;
                ServiceManager.GetService<NotificationService>().AddNotification(NotificationType.Achievement, new NotificationDetial());
                // Saving inside the loop writes once per newly met condition, and not at all
                // otherwise.
                PlayerPrefs.SetInt(_saveName, _value);
            }
        }
    }

    private int _value;

    private readonly string _saveName;

    private readonly Dictionary<Condition, AchievementDetails> _conditions;
    private readonly GooglePlayService _googlePlayService;
}
