/*
 * Declares a read-only AppVersion string for a platform to supply.
 */
namespace Photographer
{
    public interface IAppVersionProvider
    {
        string AppVersion { get; }
    }
}
