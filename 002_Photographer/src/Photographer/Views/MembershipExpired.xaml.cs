/*
 * Page with an OK button that empties App.Mob and navigates to a fresh LogIn page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MembershipExpired : ContentPage
    {
        public MembershipExpired()
        {
            InitializeComponent();
        }

        async void btnOK_Clicked(System.Object sender, System.EventArgs e)
        {
            // Runs before the push, so App.Mob is already empty when LogIn is constructed.
            App.Mob = "";
            await Navigation.PushAsync(new LogIn());
        }
    }
}
