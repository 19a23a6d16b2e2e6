/*
 * Holds one registered callback, its id and its firing interval in seconds.
 */
namespace Assets.Scripts.Services
{
    public class TimedEventDetail
    {
        public TimedEventDetail()
        {
        }

        public int Id { get; set; }
        public TimedEvenCallback Call { get; set; }
        public int Interval { get; set; }
    }
}
