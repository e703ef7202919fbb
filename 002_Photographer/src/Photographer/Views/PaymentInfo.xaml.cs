/*
 * Runs a payment page where the user picks a payment mode, confirms it, and sends a JSON request
 * to App.RestUrl. The request carries a fixed service id, an event id, the mode and the phone
 * number held in App.Mob. The raw reply goes to OnDataReceived, which opens a follow-up page for
 * that mode when r_code is "100" and otherwise shows r_data in an alert. Errors at each stage end
 * in a long "system is offline" Android toast. The routing string given to CallService must match
 * a literal tested in OnDataReceived.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentInfo : ContentPage
    {
        Models.EmpDetails emp;
        public PaymentInfo()
        {
            emp = new Models.EmpDetails();
            InitializeComponent();          
        }
        async void btnPayNow_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A SelectedIndex of -1 means nothing is chosen in the picker, so the alert
                // returns before any request is built.
                if (PPayMode.SelectedIndex == -1)
                {
                    await DisplayAlert("Payment", "Please Select Payment Mode", "OK");
                    return;
                }
                // The two-button DisplayAlert returns true only for "Yes"; "No" leaves the page as
                // it is.
                if (await DisplayAlert("Payment", "Do you want to Pay ?", "Yes", "No"))
                {
                    // Index 0 maps to cash and 1 to Paytm, so the picker's item order must follow
                    // these cases; any other index does nothing.
                    switch (PPayMode.SelectedIndex)
                    {
                        case 0:
                            dynamic JobCash = new JObject();
                            JobCash["srvcID"] = "F100";
                            JobCash["eventID"] = "PAY_CASH";
                            JobCash["payment_mode"] = "Cash";
                            JobCash["phone"] = App.Mob;
                            // The first argument only routes the reply; OnDataReceived compares it
                            // with "PAY_CASH" exactly.
                            CallService("PAY_CASH", JobCash);
                            break;
                        case 1:
                            dynamic JobOnline = new JObject();
                            JobOnline["srvcID"] = "F100";
                            JobOnline["eventID"] = "PAY_PAYTM";
                            JobOnline["payment_mode"] = "Paytm";
                            JobOnline["phone"] = App.Mob;
                            // This routing key is "Pay_Paytm", spelled differently from the
                            // eventID "PAY_PAYTM", and OnDataReceived tests this exact spelling.
                            CallService("Pay_Paytm", JobOnline);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }
        public async Task CallService(string CallingPageId, JObject job)
        {
            // The connection check runs before serialization, so no request is attempted while
            // offline.
            if (!App.CheckConnection())
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
                return;
            }
            try
            {
                var json = JsonConvert.SerializeObject(job);
                var content = new StringContent(json, Encoding.UTF8, "text/json");
                var httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(App.RestUrl);
                // The body is read as text whatever the HTTP status, then handed on for parsing.
                string response = (await httpClient.PostAsync(App.RestUrl, content)).Content.ReadAsStringAsync().Result;
                OnDataReceived(CallingPageId, response);
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }
        public async void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {
                // The reply must be a JSON object with r_code, plus r_data on failure; non-JSON
                // text or a missing key throws and ends in the toast.
                JObject job = JObject.Parse(oj.ToString());
                if (CallingPageId == "PAY_CASH")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        // Only the cash branch clears App.Mob after success; the Paytm branch
                        // keeps it.
                        App.Mob = "";
                        await Navigation.PushAsync(new Cash());
                    }
                    else
                    {
                        await DisplayAlert("Alert", job["r_data"].ToString(), "Ok");
                    }
                }
                if (CallingPageId == "Pay_Paytm")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        await Navigation.PushAsync(new Paytm());
                    }
                    else
                    {
                        await DisplayAlert("Alert", job["r_data"].ToString(), "Ok");
                    }
                }
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }
        async void btnBack_Clicked(object sender, EventArgs e)
        {
            // Back pushes a new LogIn page onto the navigation stack rather than popping this one.
            await Navigation.PushAsync(new LogIn());
        }
    }
}
