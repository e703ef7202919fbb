/*
 * Shared page colors: a white background and a fixed hex text color.
 */
using Xamarin.Forms;

namespace Photographer.Settings
{
    public static class Constant
    {
        public static readonly Color BackgroundColor = Color.White;
        public static readonly Color TextColor = Color.FromHex("#274668");
    }
}
