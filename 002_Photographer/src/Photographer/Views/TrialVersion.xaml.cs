/*
 * Page whose OK button pushes a login page onto the navigation stack, then clears the shared
 * App.Mob value.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrialVersion : ContentPage
    {
        public TrialVersion()
        {
            InitializeComponent();
        }

        private async void btnOK_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LogIn());
            // This runs only after the push is awaited, so App.Mob is cleared once the login page
            // is on the stack.
            App.Mob = "";
        }
    }
}
