namespace Assets.Scripts.Services
{
    /// <summary>
    /// The kinds of notification a badge can listen for.
    /// </summary>
    public enum NotificationType
    {
        Achievement,
        Highscore,
        Settings
    }

    /// <summary>
    /// Called by TimedEventsService each time a registered interval comes round.
    /// </summary>
    public delegate void TimedEvenCallback();
}
