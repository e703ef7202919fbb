/*
 * Shows one calendar switch and keeps it in step with a remote service through JSON POSTs to
 * App.RestUrl. The constructor calls InitSettings, which asks for the stored value; CallService
 * posts the request and hands the raw reply, with a page id, to OnDataReceived, which sets
 * CalSwitch. Toggling the switch posts an update the same way. A rejected update shows the server
 * message and reloads the stored value. Any failure along the way shows the same "system is
 * offline" toast.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Setting : ContentPage
    {
        public Setting()
        {
            InitializeComponent();
            // Get_Settings Information
            InitSettings();
        }
        public void InitSettings()
        {
            // Prepare Post Call Preparation
            try
            {
                // The service tells requests apart by srvcID and eventID; mid identifies the
                // account from App.Amid.
                dynamic Parameters = new JObject();
                Parameters["srvcID"] = "F200";
                Parameters["eventID"] = "GET_SETTINGS";
                Parameters["mid"] = App.Amid;
                // Calling Post function to get data
                CallService("Get_Settings", Parameters);
            }
            catch (Exception e)
            {
                // CallService's task is not awaited, so this catch sees only errors raised before
                // its first await; later errors are caught inside CallService.
                Android.Widget.Toast.MakeText(Android.App.Application.Context, ("system is offline"), Android.Widget.ToastLength.Long).Show();
            }
        }
        void CalSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // Prepare Post Call Preparation
            try
            {
                dynamic Parameters = new JObject();
                Parameters["srvcID"] = "F100";
                Parameters["eventID"] = "UPDATE_SETTINGS";
                Parameters["mid"] = App.Amid;
                // The service takes the flag as a number: switched on sends 1, off sends 0.
                Parameters["IsCalender"] = e.Value ? 1 : 0;
                // Calling Post function to get data
                CallService("Update_Settings", Parameters);
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, ("system is offline"), Android.Widget.ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// CallingPageId is not sent; it only tells OnDataReceived which reply handling to use.
        /// </summary>
        public async Task CallService(string CallingPageId, JObject job)
        {
            if (!App.CheckConnection()) // If no inmternet
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, ("system is offline"), Android.Widget.ToastLength.Long).Show();
                // Returning here skips OnDataReceived, so the switch keeps its current position.
                return;
            }
            try
            {
                string jsonRequest = JsonConvert.SerializeObject(job);
                var content = new StringContent(jsonRequest, Encoding.UTF8, "text/json");
                HttpClient httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(App.RestUrl);
                var response = await httpClient.PostAsync(App.RestUrl, content);
                // The body is passed on as text whatever the HTTP status, so an error page reaches
                // JObject.Parse and ends in the catch there.
                var result = response.Content.ReadAsStringAsync().Result;
                OnDataReceived(CallingPageId, result);
            }
            catch (Exception e)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, ("system is offline"), Android.Widget.ToastLength.Long).Show();
            }
        }
        public async void OnDataReceived(string CallingPageId, object result)
        {
            try
            {
                dynamic MyObject = JObject.Parse(result.ToString());
                // Handle the returned data (result) 
                if (CallingPageId == "Update_Settings")
                {
                    // "100" is the success code; success needs no further work because the switch
                    // already shows the new value.
                    if (MyObject["r_code"].ToString() == "100")
                    {
                    }
                    else
                    {
                        await DisplayAlert("Alert", MyObject["r_data"].ToString(), "OK");
                        // Reloading fetches the stored value, so the switch returns to what the
                        // server holds.
                        InitSettings();
                    }
                }
                if (CallingPageId == "Get_Settings")
                {
                    if (MyObject["r_code"].ToString() == "100")
                    {
                        // The flag is the first element of three nested arrays under
                        // r_data.result; "1" turns the switch on, any other value turns it off.
                        var isSwitched = MyObject["r_data"]["result"][0][0][0].ToString();
                        if (isSwitched == "1")
                        {
                            CalSwitch.IsToggled = true;
                        }
                        else
                        {
                            CalSwitch.IsToggled = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A reply without r_code or r_data, or one that is not JSON, also lands here.
                Android.Widget.Toast.MakeText(Android.App.Application.Context, ("system is offline"), Android.Widget.ToastLength.Long).Show();
            }
        }
    }
}
