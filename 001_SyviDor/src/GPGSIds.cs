/// <summary>
/// Google Play Games resource ids. The value is a placeholder to be replaced by the real id.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard_high_scores_hexmerge = "LEADERBOARD_ID_HIGH_SCORES";
}
