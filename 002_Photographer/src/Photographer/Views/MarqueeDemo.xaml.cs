/*
 * Fetches notifications when the page is built. The constructor calls InitNotifications, which
 * builds a small JSON request; CallService posts it to the REST endpoint and hands the reply text
 * to OnDataReceived, which parses it and binds a list to listView. Being offline and caught
 * exceptions are both reported with the same short Android toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Photographer.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Android.Widget;
using Android.App;

namespace Photographer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MarqueeDemo : ContentPage
    {
        List<CardNoList> NotificationList = new List<CardNoList>();

        public MarqueeDemo ()
        {
			InitializeComponent ();
            // Runs after InitializeComponent so that listView exists by the time a reply is bound
            // to it.
            InitNotifications();
        }

        public void InitNotifications()
        {
            try
            {
                dynamic serializedOption = new JObject();
                // The request body holds just these two fields, serialized as a JSON object.
                serializedOption["srvcID"] = "F200";
                serializedOption["eventID"] = "GET_NOTIFICATIONS";
                this.CallService(serializedOption);
            }
            catch (Exception e)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }

        public async Task CallService(JObject job)
        {
            // Connectivity is checked before any network work, so no request is made while
            // offline.
            if (App.CheckConnection() == false)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
                return;
            }
            try
            {
                var data = JsonConvert.SerializeObject(job);
                StringContent content = new StringContent(data, System.Text.Encoding.UTF8, "text/json");

                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.RestUrl);
                var response = await client.PostAsync(App.RestUrl, content);
                // The reply body is passed on as raw text; OnDataReceived does all the parsing.
                String serviceListResult = response.Content.ReadAsStringAsync().Result;

                OnDataReceived(serviceListResult);
            }
            catch (Exception e)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }

        public async void OnDataReceived(object oj)
        {
            try
            {
                JObject joj = JObject.Parse(oj.ToString());

                // Only an r_code of the string 100 rebinds the list. A reply without r_code throws
                // here and ends in the toast.
                if (joj["r_code"].ToString() == "100")
                {
                    // r_data holds JSON text, so it is parsed a second time below to reach the
                    // first element of its result array.
                    List<CardNoList> notifications = new List<CardNoList>();

                    //parsed json array into array of object
                    JToken[] jsonVal = JObject.Parse(joj["r_data"].ToString())["result"][0].ToArray();

                    listView.ItemsSource = notifications;
                }
            }
            catch (Exception e)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }
    }
}
