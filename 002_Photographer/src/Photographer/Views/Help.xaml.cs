/*
 * Code-behind for a XAML page whose btnOK_Clicked handler pops it, returning to the page beneath
 * it on the stack.
 */
using System;
using Xamarin.Forms;

namespace Photographer.Views {
    [Xamarin.Forms.Xaml.XamlCompilation (Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Help : ContentPage {
        public Help() {
            InitializeComponent();
        }

        async void btnOK_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
