/*
 * Page whose OK button pushes a new LogIn page onto the navigation stack, showing an Android toast
 * instead if that navigation throws.
 */
using Photographer.Models;
using System;

using Android.App;
using Android.Content;
using Android.Widget;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Cash : ContentPage
    {
        EmpDetails emp = new EmpDetails();
        public Cash()
        {
            InitializeComponent();
            
        }

        private async void btnOK_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Pushing keeps this page on the stack, so Back returns to it.
                await Navigation.PushAsync(new LogIn());
            }
            catch (Exception ex)
            {
                // Every exception is reported with the same long toast, built from the Android
                // application context.
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }
    }
}
