/*
 * Backs a page with two actions: OK opens the LogIn page, while Cancel asks the server to remove
 * the registration for the phone number held in App.Mob. The request flows from btnCancel_Clicked
 * through CallService, which posts it as JSON to App.RestUrl, into OnDataReceived, which parses
 * the reply. A reply with r_code "100" and r_data "Success" clears App.Mob and opens LogIn; any
 * other reply shows r_data in an alert. Failures here show the same "system is offline" toast.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Text;
using Android.Widget;
using Photographer.Models;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Paytm : ContentPage
    {
        private EmpDetails emp;

        public Paytm()
        {
            InitializeComponent();
            emp = new EmpDetails();
        }
        private  async void btnCancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                var regdel = new JObject();
                regdel["srvcID"] = "F100";
                regdel["eventID"] = "REMOVE_REGISTRATION";
                regdel["phone"] = App.Mob;
                regdel["status"] = "0";
                // CallService is not awaited, so this handler returns before the reply arrives;
                // CallService catches its own errors and shows a toast.
                CallService(regdel);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }

        async void btnOK_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new LogIn());
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        public async Task CallService(JObject job)
        {
            // Checked first, so no request is built or sent while App.CheckConnection reports no
            // connection.
            if (!App.CheckConnection())
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                return;
            }
            try
            {
                var json = JsonConvert.SerializeObject(job);
                var content = new StringContent(json, Encoding.UTF8, "text/json");
                var client = new HttpClient();
                client.BaseAddress = new Uri(App.RestUrl);

                HttpResponseMessage response = await client.PostAsync(App.RestUrl, content);
                // The body is passed on as a raw string; all parsing happens in OnDataReceived.
                string result = response.Content.ReadAsStringAsync().Result;
                OnDataReceived(result);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        public async void OnDataReceived(Object oj)
        {
            try
            {
                // A reply that is not JSON, or lacks r_code or r_data, throws here or on the next
                // line and ends in the offline toast.
                JObject job = JObject.Parse(oj.ToString());
                if (job["r_code"].ToString() == "100" && job["r_data"].ToString() == "Success")
                {
                    await DisplayAlert("Paytm", "Registraion Cancelled !!!", "OK");
                    // The stored phone is cleared only after the server confirms removal.
                    App.Mob = "";
                    await Navigation.PushAsync(new LogIn());
                }
                else
                {
                    await DisplayAlert("Alert", job["r_data"].ToString(), "Ok");
                }
            }
            catch (Exception ec)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
    }
}
