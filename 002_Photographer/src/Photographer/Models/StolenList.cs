/*
 * Carries one stolen-item entry for a member id, with SrNo and ProductNo kept as text.
 */
namespace Photographer.Models
{
    public class StolenList
    {
        public int Id { get; set; }
        public int mid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SrNo { get; set; }
        public string ProductNo { get; set; }
    }
}
