/*
 * Page whose OK button clears App.Mob and then pushes a new LogIn page.
 */
using System;
using Xamarin.Forms;

namespace Photographer.Views {
    [Xamarin.Forms.Xaml.XamlCompilation (Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AdminApproved : ContentPage {
        public AdminApproved() {
            InitializeComponent();
        }


        async void btnOK_Clicked(object sender, EventArgs e)
        {
            // Cleared first, so App.Mob is already empty when the LogIn page is constructed.
            App.Mob = "";
            await Navigation.PushAsync(new LogIn());
        }
    }
}
