/*
 * Holds one notification's message text for NotificationService's per-type lists.
 */
namespace Assets.Scripts.Services
{
    public class NotificationDetial
    {
        public NotificationDetial()
        {
        }

        public string Message { get; set; }
    }
}
