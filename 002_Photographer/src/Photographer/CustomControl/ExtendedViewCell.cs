/*
 * Adds a bindable SelectedBackgroundColor to a list cell, defaulting to Color.Default; the
 * property only stores the value, and nothing shown here paints it.
 */
using Xamarin.Forms;

namespace Photographer.CustomControl
{
    public class ExtendedViewCell : ViewCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(ExtendedViewCell), Color.Default);

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }
    }
}
