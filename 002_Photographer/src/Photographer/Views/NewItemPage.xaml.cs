/*
 * Collects a stolen item's title, description, serial number and product number, and posts them as
 * JSON to the app's REST endpoint. Each entry's Completed event moves focus to the next field and
 * finally to the save button. On save, the first three fields are validated, then the fields and
 * the app-level mid value are sent through CallService. The reply is handled in OnDataReceived,
 * which confirms success, opens AddStolenItem and clears the form, or shows the server's r_data
 * message. Failures surface as a "system is offline" toast.
 */
using System;
using System.Net.Http;
using System.Text;
using Android.App;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewItemPage : ContentPage
    {
        public NewItemPage()
        {
            InitializeComponent();

            // Pressing the keyboard's done key walks the fields in order: Title, Description,
            // Serial number, Product number, then the save button.
            txtTitle.Completed += (sender, e) =>
            {
                txtDesc.Focus();
            };

            txtDesc.Completed += (sender, e) =>
            {
                txtSrNo.Focus();
            };

            txtSrNo.Completed += (sender, e) =>
            {
                txtProducNo.Focus();
            };

            txtProducNo.Completed += (sender, e) =>
            {
                btnSave.Focus();
            };


        }

        //IsValid
        public bool IsValid()
        {
            try
            {
                // Product number is not checked, so it may be left empty; whitespace-only text
                // counts as empty.
                if (string.IsNullOrWhiteSpace(txtTitle.Text) ||
                       string.IsNullOrWhiteSpace(txtDesc.Text) || string.IsNullOrWhiteSpace(txtSrNo.Text))
                {
                    DisplayAlert("Alert", "Please Fill Detail's", "Ok");
                    txtTitle.Focus();
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                return false;
            }

        }

        //Data Post Serivice Call
        public async System.Threading.Tasks.Task CallService(JObject job)
        {
            // With no connection nothing is posted and only a toast is shown.
            if (App.CheckConnection() == false)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
            else
            {
                try
                {
                    string json = JsonConvert.SerializeObject(job);
                    // The same URL serves as both base address and request target, so the post
                    // goes to App.RestUrl itself.
                    var content = new StringContent(json, Encoding.UTF8, "text/json");

                    var client = new HttpClient();
                    client.BaseAddress = new Uri(App.RestUrl);
                    var response = await client.PostAsync(App.RestUrl, content);
                    var responseString = response.Content.ReadAsStringAsync().Result;
                    OnDataReceived(responseString);

                }

                catch (Exception)
                {
                    Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();

                }
            }
        }


        //OnDataReceived
        public async void OnDataReceived(object oj)
        {
            try
            {

                // The reply must be a JSON object, otherwise Parse throws and the catch shows the
                // offline toast.
                JObject job = JObject.Parse(oj.ToString());

                // Both conditions must hold; for example r_code "100" with r_data "Duplicate"
                // takes the else branch and shows "Duplicate". A missing key yields null, so
                // ToString throws and the toast appears instead.
                if ((job["r_code"]).ToString() == "100" && (job["r_data"]).ToString() == "Success")
                {
                    await DisplayAlert("Stolen Item", "Item Save Successfully !!!", "OK");
                    await Navigation.PushAsync(new AddStolenItem());
                    // Clear runs after the push completes, so the fields are empty if the user
                    // comes back to this page.
                    Clear();


                }
                else
                {
                    await DisplayAlert("Alert", (job["r_data"]).ToString(), "Ok");


                }

            }

            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();

            }
        }

        //Clear Text
        public void Clear()
        {
            txtTitle.Text = txtDesc.Text = txtSrNo.Text = txtProducNo.Text = "";
        }

        //BtnSave Click
        private void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (IsValid())
                {

                    dynamic jDesc = new JObject();

                    // srvcID and eventID are constant for every save; only mid and the four field
                    // texts vary.
                    jDesc["srvcID"] = "F100";
                    jDesc["eventID"] = "STOLEN_ITEM";
                    jDesc["mid"] = App.Amid;
                    jDesc["Name"] = txtTitle.Text;
                    jDesc["Description"] = txtDesc.Text;
                    jDesc["SrNo"] = txtSrNo.Text;
                    jDesc["ProductNo"] = txtProducNo.Text;

                    // Errors from the post are caught inside CallService, not by this handler's
                    // catch.
                    CallService(jDesc);
                }
            }

            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();

            }
        }
    }
}
