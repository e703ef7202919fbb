/*
 * Code-behind for a XAML page; btnOK_Clicked pops this page off the navigation stack, returning to
 * the page beneath it.
 */
using System;
using Xamarin.Forms;

namespace Photographer.Views {
    [Xamarin.Forms.Xaml.XamlCompilation (Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ContactUs : ContentPage {
        public ContactUs() {
            InitializeComponent();
        }

        async void btnOK_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
