/*
 * Displays a XAML-defined page whose button click pushes a new LogIn page onto the navigation
 * stack.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlinePage : ContentPage
    {
        public OnlinePage()
        {
            InitializeComponent();
        }
        async void Button_Clicked(object sender, EventArgs e)
        {
            // Each click creates a fresh LogIn instance.
            await Navigation.PushAsync(new LogIn());
        }

    }
}
