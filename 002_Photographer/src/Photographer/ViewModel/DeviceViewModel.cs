/*
 * Declares an empty view-model type with no members.
 */
namespace Photographer.ViewModel
{
    public class DeviceViewModel
    {
    }
}
