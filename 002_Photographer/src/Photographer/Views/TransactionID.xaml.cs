/*
 * Collects a payment transaction id from the user and reports it to the REST service as a
 * registration-payment update. The button handler checks the input and builds a JSON request with
 * fixed service and event codes, the id, the phone number held in App.Mob and a status of "2".
 * CallService checks connectivity, posts the request to App.RestUrl and passes the response text
 * to OnDataReceived. OnDataReceived reads r_code, clears App.Mob and opens the LogIn page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionID : ContentPage
    {
        public TransactionID()
        {
           
                InitializeComponent();
        }
        private async void btnOK_Clicked(object sender, EventArgs e)
        {
            try
            {

                // Blank or whitespace-only input stops here with an alert and puts focus back on
                // the entry, so no request is sent.
                if (string.IsNullOrWhiteSpace(txtTransactionId.Text))
                {
                    await DisplayAlert("Alert", "Please Enter Transaction Id", "OK");
                    txtTransactionId.Focus();

                    return;
                }

                var jo = new JObject();
                jo["srvcID"] = "F100";
                jo["eventID"] = "UPDATE_REGISTRATION_PAYMENT";
                jo["transaction_ID"] = txtTransactionId.Text;
                // App.Mob must already hold the phone number at this point, because OnDataReceived
                // empties it once a response is parsed.
                jo["phone"] = App.Mob;
                jo["status"] = "2";

                CallService(jo);
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();

            }

        }

        public async System.Threading.Tasks.Task CallService(JObject job)
        {
            // Without a connection, the same offline toast used for failures is shown and nothing
            // is posted.
            if (!App.CheckConnection())
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
                return;
            }

            try
            {
                var json = JsonConvert.SerializeObject(job);
                // The body is sent as UTF-8 text with the "text/json" media type.
                var content = new StringContent(json, Encoding.UTF8, "text/json");

                var httpClient = new HttpClient();

                httpClient.BaseAddress = new Uri(App.RestUrl);
                var response = await httpClient.PostAsync(App.RestUrl, content);
                var result = response.Content.ReadAsStringAsync().Result;
                OnDataReceived(result);

            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();

            }
        }

        public async void OnDataReceived(object result)
        {
            try
            {
                // A response that is not a JSON object, or that has no r_code, throws here and
                // ends in the offline toast instead of navigation.
                var code = JObject.Parse(result.ToString())["r_code"];
                // Both branches clear App.Mob and push LogIn, so any parsed r_code leads to the
                // same result.
                if (code.ToString() == "100")
                {
                    App.Mob = "";
                    await Navigation.PushAsync(new LogIn());

                }
                else
                {
                    App.Mob = "";
                    await Navigation.PushAsync(new LogIn());
                }
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();

            }
        }
    }
}
