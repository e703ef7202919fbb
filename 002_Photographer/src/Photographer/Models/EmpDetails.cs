/*
 * Carries one directory member's contact and profile details. IsCalender is an int rather than a
 * bool, LoginStatus is text, and Base64Image holds the picture as a Base64 string.
 */
namespace Photographer.Models
{
    public class EmpDetails
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string EmailUrl { get; set; }
        public string MobNo { get; set; }
        public string WebSite { get; set; }
        public string Icon { get; set; }
        public string AboutUs { get; set; }
        public int IsCalender { get; set; }
        public string LoginStatus { get; set; }
        public string Base64Image { get; set; }
    }
}
