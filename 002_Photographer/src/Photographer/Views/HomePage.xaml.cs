/*
 * Looks up equipment by serial number and shows its name and location. The search button builds a
 * JSON request object from the typed serial and hands it to CallService, which posts it to
 * App.RestUrl. CallService then passes the reply text to OnDataReceived, which parses it and fills
 * the two text fields. Each failure path ends in the same short "system is offline" toast.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Linq;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {

     public  int Value = 1;


        public HomePage()
        {
            InitializeComponent();      
        }

        async void  btnLed_Clicked(object sender, EventArgs e)
        {

        }

        async void btnBooking_Clicked(object sender, System.EventArgs e)
        {
        
        }


        private void btnSearch_Clicked(object sender, EventArgs e)
        {
            try
            {
                // An empty or null serial sends no request; the user gets an alert and focus
                // returns to the serial field.
                if (!string.IsNullOrEmpty(txtSerialNo.Text))
                {                  
                    dynamic job = new JObject();
                    job["srvcID"] = "F200";
                    job["eventID"] = "EQUIPMENT_ID";
                    job["equipment_id"] = txtSerialNo.Text;
                    // CallService is started without await, so errors after its first await are
                    // handled by its own catch rather than this one.
                    CallService(job);
                }
                else
                {                 
                    DisplayAlert("Error", "Please Enter Serial No", "OK");
                    txtSerialNo.Focus();
                }              

            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Short).Show();
            }
        }

       

        public async Task CallService(JObject job)
        {
                      
            // Connectivity is checked before any request is built, so an offline device never
            // reaches the HTTP call.
            if (!App.CheckConnection())
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Short).Show();
                return;
            }
            try
            {
              
                    string json = JsonConvert.SerializeObject(job);
                    var content = new StringContent(json, Encoding.UTF8, "text/json");
                    var client = new HttpClient();
                    client.BaseAddress = new Uri(App.RestUrl);
                    // The response body is read as a raw string and handed to OnDataReceived
                    // unchanged.
                    var result = await client.PostAsync(App.RestUrl, content);
                    String response = result.Content.ReadAsStringAsync().Result;
                     OnDataReceived(response);


            }
            catch (Exception e)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Short).Show();
            }

        }

        public void OnDataReceived( object oj)
        {
            try
            {
                JObject json = JObject.Parse(oj.ToString());
                // Fields are updated only when r_code reads "100"; any other code leaves them as
                // they were and shows no message.
                if (json["r_code"].ToString() == "100")
                {
                    // r_data carries JSON inside a string, so it is parsed a second time.
                    JObject resobj = JObject.Parse(json["r_data"].ToString());

                    // The first row of the first result supplies the values, e.g. a row ["Cam
                    // A","Hall 2"] sets txtName to Cam A and txtlocation to Hall 2.
                    JToken[] rows = resobj["result"][0].ToArray();
                    JToken[] row = rows[0].ToArray();                 
                    txtName.Text = row[0].ToString();
                    txtlocation.Text = row[1].ToString();

                }
            
            }
            catch(Exception e)
            {
                // A missing key or too-short array also ends here, shown with the same offline
                // toast.
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Short).Show();
                
            }
        }

        
    }
}
