/*
 * A plain data holder for a category's id, name and quantity.
 */
namespace Photographer.Models
{
    public class OfficeCategoryList
    {
        public int Id { get; set; }
        public string CategoryName { get; set; }
        public int Qty { get; set; }
    }
}
