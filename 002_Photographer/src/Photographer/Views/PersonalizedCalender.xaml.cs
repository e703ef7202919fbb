/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalizedCalender : ContentPage
    {
        public PersonalizedCalender()
        {
            // Builds the page's XAML-declared controls; run it before touching any named element.
            InitializeComponent();
        }
    }
}
