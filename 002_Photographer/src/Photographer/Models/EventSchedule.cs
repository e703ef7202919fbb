/*
 * Describes one calendar day: its date, which of morning, evening or full-day shifts apply, two
 * colors as strings, and booked counts as text.
 */
namespace Photographer.Models
{
    public class EventSchedule
    {
        public int Day { get; set; }
        public System.DateTime Date { get; set; }
        public bool isMorningShift { get; set; }
        public bool isEveningShift { get; set; }
        public bool isFullday { get; set; }
        public string Color1 { get; set; }
        public string Color2 { get; set; }
        public string Booked { get; set; }
        public string UnBooked { get; set; }
    }
}
