using Photographer.Models;
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Net.Http.Headers;
using Android.Content.Res;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Android.Graphics;
using Android.Util;
using Java.Text;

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
                await Navigation.PushAsync(new LogIn());
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }
    }
}
