/// <summary>
/// Answers whether a reward ad was watched to the end.
/// </summary>
public delegate void RewardCallback(bool success);

/// <summary>
/// A test on the tiles turned by one move; ScoreFactory keys its multiplier table on these.
/// </summary>
public delegate bool ScoreComparision(int tilesTurned);
