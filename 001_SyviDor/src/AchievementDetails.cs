/// <summary>
/// Holds one achievement ID and whether its condition has been met.
/// </summary>
public class AchievementDetails
{
    public string AchievementID { get; set; }

    public bool Status { get; set; }
}
