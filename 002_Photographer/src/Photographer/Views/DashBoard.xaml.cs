/*
 * Dashboard page whose buttons mostly open another page by pushing a new instance onto the
 * navigation stack, so Back returns here. Only the stolen-item search writes the shared static
 * App.No before navigating, and the feedback and help buttons do nothing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashBoard : ContentPage
    {
        public DashBoard()
        {
            // Builds the XAML layout, whose Clicked attributes must name these handlers exactly or
            // loading fails.
            InitializeComponent();
        }

        /// <summary>
        /// Handlers are async void as event signatures require, so awaiting PushAsync finishes
        /// navigation without blocking the UI.
        /// </summary>
        private async void btnMyDiary_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BookingDateList());
        }

        private async void btnAddstolenItems_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AddStolenItem());
        }

        private async void btnDirectory_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Directory());
        }

        private async void btnNotifications_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Notifications());
        }

        private void btnFeedback_Clicked(object sender, EventArgs e)
        {
        }

        private async void btnSearchStolen_Clicked(object sender, EventArgs e)
        {
            // Assigned before SearchBarPage is constructed, so any read of App.No during its
            // creation already sees "1".
            App.No = "1";
            await Navigation.PushAsync(new SearchBarPage());
        }

        private async void btnSalesPurchase_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SalesPurchase());
        }

        private void btnHelp_Clicked(object sender, EventArgs e)
        {
        }

        private async void btnSettings_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Setting());
        }

        private async void btnContactUs_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ContactUs());
        }

        private async void btnProfile_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EmployeeProfile());
        }
    }
}
