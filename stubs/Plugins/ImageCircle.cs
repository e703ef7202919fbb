// Stand-in for ImageCircle (Xam.Plugins.Forms.ImageCircle): a plain image.
namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Xamarin.Forms.Image { }
}
