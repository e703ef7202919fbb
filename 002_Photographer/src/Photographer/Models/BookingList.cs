/*
 * Carries one booking: name, address, shift, category and description with a quantity. BookingDate
 * is text while Time is a DateTime, and Id is a string though CategoryId and Qty are ints.
 */
namespace Photographer.Models
{
    public class BookingList
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string BookingDate { get; set; }
        public System.DateTime Time { get; set; }
        public string Address { get; set; }
        public string ShiftDescription { get; set; }
        public string Shift { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public int CategoryId { get; set; }
        public int Qty { get; set; }
    }
}
