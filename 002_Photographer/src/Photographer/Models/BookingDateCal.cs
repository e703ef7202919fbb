/*
 * Carries a date, a shift and counts; booked and remaining quantities are strings, not numbers.
 */
namespace Photographer.Models
{
    public class BookingDateCal
    {
        public int Id { get; set; }
        public string Shift { get; set; }
        public System.DateTime Date { get; set; }
        public int Count { get; set; }
        public string BookQty { get; set; }
        public string RemaingQty { get; set; }
    }
}
