// Stand-in for Plugin.InputKit: its CheckBox, a plain view holding what the app sets.
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : View
    {
        public string Text { get; set; }
        public bool IsChecked { get; set; }
        public Color TextColor { get; set; } = Color.Default;
    }
}
