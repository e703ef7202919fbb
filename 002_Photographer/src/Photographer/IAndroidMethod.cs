/*
 * Declares a CloseApp call for a platform project to implement.
 */
namespace Photographer
{
    public interface IAndroidMethod
    {
        void CloseApp();
    }
}
