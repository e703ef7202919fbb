/*
 * Shows a page whose OK button clears the shared static App.Mob string and then navigates to a new
 * LogIn page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CashDue : ContentPage
    {
        public CashDue()
        {
            InitializeComponent ();
        }

        async void btnOK_Clicked(object sender, EventArgs e)
        {
            App.Mob = "";
            // PushAsync stacks LogIn on top of this page rather than replacing it, so back
            // navigation can return here.
            await Navigation.PushAsync(new LogIn());  
        }
    }
}
