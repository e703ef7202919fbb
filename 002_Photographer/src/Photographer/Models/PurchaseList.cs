/*
 * Carries one purchase entry for a member id; date, time and count are all kept as strings.
 */
namespace Photographer.Models
{
    public class PurchaseList
    {
        public int Id { get; set; }
        public int mid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string Count { get; set; }
    }
}
