/*
 * Shows the details of one employee, looked up by id in App.GetEmpList, and lets the user start a
 * chat, dial, send an e-mail, open a calendar page or open a web link. The constructor stores the
 * id and builds the XAML before Init fills the labels. The tap handlers then read their targets
 * back from those labels, so they depend on Init having filled them. Each handler catches any
 * exception and shows a long Android toast instead.
 */
using Plugin.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Android.Widget;
using Plugin.Connectivity;
using Photographer.Models;
using Photographer.Settings;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryEmpDetails : ContentPage
    {
        /// <summary>
        /// Set in Init to the matching entry of App.GetEmpList.
        /// </summary>
        EmpDetails employee;
        List<DevicesList> DevList = new List<DevicesList>();
        private int Code;
        public CategoryEmpDetails(int Id)
        {
            // Init reads Code, so it must be assigned before Init runs.
            Code = Id;
            InitializeComponent();
            Init();
        }
        public void Init()
        {
            // A Before_LoginStatus of 1 hides the chat and calendar entries; any other value shows
            // them.
            Chat.IsVisible = App.Before_LoginStatus == 1 ? false : true;
            Calender.IsVisible = App.Before_LoginStatus == 1 ? false : true;
            this.BackgroundColor = Constant.BackgroundColor;
            lblContact.TextColor = lblname1.TextColor = lblContactDetail.TextColor = lblAddress1.TextColor = lblCmpName.TextColor = lblWebSite1.TextColor = Constant.TextColor;

            try
            {
                // Single throws when no entry, or more than one, has this Id. The catch then shows
                // the toast, and the labels keep their XAML defaults.
                employee = App.GetEmpList.Single(e => e.Id == Code);
                // Publishes the selected id on the App class as a string.
                App.Umid = employee.Id.ToString();
                lblname.Text = employee.Name;
                lblCompanyName.Text = employee.CompanyName;
                lblAddress.Text = employee.Address;
                lblWebSite.Text = employee.WebSite;
                ImgCalender.IsVisible = employee.IsCalender == 0 ? false : true;
                // The mail entry is shown only for a non-empty address. A null EmailUrl also
                // passes this test and leaves the label empty.
                if (employee.EmailUrl != "") { lblEmail.Text = employee.EmailUrl; Mail.IsVisible = true; }
                else
                {
                    Mail.IsVisible = false;
                } 
                // Dialing later uses this label text, so the prefix added here, along with its
                // leading space, is part of the number passed to the dialer.
                lblMobilename.Text = " +91" + employee.MobNo;
                lblAboutUs.Text = employee.AboutUs;
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();

            }
          
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new Chat(lblname.Text));
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }

        private void TapGestureRecognizer1_Tapped(object sender, EventArgs e)
        {
            try
            {
                var phoneDialer = CrossMessaging.Current.PhoneDialer;
                // When the device cannot place calls, nothing happens and no message is shown.
                if (phoneDialer.CanMakePhoneCall)
                    phoneDialer.MakePhoneCall(lblMobilename.Text);
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();

            }


        }

        private async void TapGestureRecognizer5_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new DemoCalender());
            }
            catch (Exception)
            {

                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }

        private void TapGestureRecognizer2_Tapped(object sender, EventArgs e)
        {
            try
            {
                var email = CrossMessaging.Current.EmailMessenger;
                if (email.CanSendEmail)
                {
                    // Send simple e-mail to single receiver without attachments, CC, or BCC.
                    email.SendEmail(lblEmail.Text, "From All India Photographers");
                }

            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();

            }


        }

        private void TapGestureRecognizer_Tapped1(object sender, EventArgs e)
        {
            try
            {
                // The tapped label's own text is the source, so this handler can serve any label
                // that holds a link.
                string URL = TrimTextToURL.TrimText.trim(((Label)sender).Text);


                if (URL.Contains("http://") || URL.Contains("https://"))
                {
                    Device.OpenUri(new Uri(URL));
                }

            }
            catch (Exception)
            {

                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();

            }


        }

        async void btnPhoneCall_Clicked(object sender, EventArgs e)
        {

        }


    }
}
