/*
 * A Xamarin.Forms page whose content is defined entirely by its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Navigation : ContentPage
    {
        public Navigation()
        {
            // Builds the XAML-defined content; without it the page stays empty.
            InitializeComponent();
        }
    }
}
