/*
 * Declares an empty model type with no members.
 */
namespace Photographer.Models
{
    public class Item
    {
    }
}
