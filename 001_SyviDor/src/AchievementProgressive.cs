/*
 * Keeps a PlayerPrefs-backed integer counter with threshold conditions, each tied to an
 * achievement ID, and posts each one the first time the counter satisfies it. Unlike Achievement
 * it offers no Reset, so the service's reset pass leaves it alone. Evaluate should run after all
 * RegisterCondition calls, so that thresholds already reached on a saved counter are marked met
 * rather than posted again.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Services;

/// <summary>
/// Repeats two IAchievement signatures, so the single public Increment and SetValue methods
/// implement both interfaces.
/// </summary>
public interface IAchievementProgressive
{
    void Increment(int increment = 1);
    void SetValue(int newVal);
}

public class AchievementProgressive : IAchievement, IAchievementProgressive
{
    public AchievementProgressive(string saveName)
    {
        _saveName = saveName;
        _value = PlayerPrefs.GetInt(_saveName, 0);
        _googlePlayService = ServiceManager.GetService<GooglePlayService>();
        _conditions = new Dictionary<Condition, AchievementDetails>();
    }

    public void RegisterCondition(string achievementName, Condition comparison)
    {
        // Dictionary.Add throws if the same delegate instance is registered twice.
        _conditions.Add(comparison, new AchievementDetails { AchievementID = achievementName, Status = false });
    }

    public void Evaluate()
    {
        foreach (KeyValuePair<Condition, AchievementDetails> comparison in _conditions)
        {
            if (comparison.Key(_value))
            {
                _conditions[comparison.Key].Status = true;
            }
        }
    }

    public void Complete()
    {
        if (_value != 1)
        {
            _value = 1;
            IncrementalEvaluation();
        }
    }

    public void Increment(int increment = 1)
    {

        // Increments are dropped once all thresholds are met, which freezes the saved total at
        // that point.
        if (_conditions.Count(x => x.Value.Status) != _conditions.Count)
        {
            _value += increment;
        }
        IncrementalEvaluation();
    }

    public void SetValue(int newVal)
    {
        // Lower or equal values are ignored, and nothing is saved.
        if (newVal > _value)
        {
            _value = newVal;
            IncrementalEvaluation();
        }
    }

    /// <summary>
    /// Each newly crossed threshold is posted once, and the total is saved.
    /// </summary>
    private void IncrementalEvaluation()
    {
        foreach (KeyValuePair<Condition, AchievementDetails> comparison in _conditions)
        {
            if (comparison.Key(_value) && !comparison.Value.Status)
            {

                _googlePlayService.PostAchievement(comparison.Value.AchievementID);
                _conditions[comparison.Key].Status = true;
                ServiceManager.GetService<NotificationService>().AddNotification(NotificationType.Achievement, new NotificationDetial());
            }
        }
        PlayerPrefs.SetInt(_saveName, _value);
    }

    private int _value;

    private readonly string _saveName;

    private readonly Dictionary<Condition, AchievementDetails> _conditions;
    private readonly GooglePlayService _googlePlayService;
}
