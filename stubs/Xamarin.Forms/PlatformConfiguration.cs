// Stand-in for Xamarin.Forms.PlatformConfiguration.AndroidSpecific: the namespace and its static Application type.
namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public static class Application { }
}
