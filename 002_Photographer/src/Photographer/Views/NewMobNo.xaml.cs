/*
 * Lets the user replace the mobile number held in App.Mob. The page shows the current number,
 * checks that two entered numbers match, and posts a JSON request naming the old and new numbers
 * to App.RestUrl. A reply with r_code "100" and a return of "True" stores the new number and opens
 * the OTP page with "2". Other replies show their message in an alert, and exceptions show a
 * "system is offline" toast.
 */
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewMobNo : ContentPage
    {

        public NewMobNo()
        {
            InitializeComponent();
            // The label shows the number held before the change; App.Mob is overwritten only after
            // a successful reply.
            lblMobileNo.Text = App.Mob;
        }

        /// <summary>
        /// Returns false if either entry is blank or the two differ. The comparison is exact, so
        /// "98765 " and "98765" count as different. The alerts are not awaited, so the result
        /// returns while the alert is still open.
        /// </summary>
        public bool IsValid()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(txtMobileNo.Text) || string.IsNullOrWhiteSpace(txtConfirmMobileNo.Text))
                {
                    DisplayAlert("Alert", "Please Fill Mandatory Fields", "OK");
                    return false;
                }
                else if (txtMobileNo.Text != txtConfirmMobileNo.Text)
                {
                    DisplayAlert("Error", "MobNo Doesn't Match", "OK");
                    txtMobileNo.Focus();
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                return false;
            }
        }

        /// <summary>
        /// Reads four random bytes as an unsigned int, takes it modulo 9000 and adds 1000, giving
        /// 1000 to 9999. For example, 9005 % 9000 = 5, which returns 1005.
        /// </summary>
        public int GenerateRandomNo()
        {
            int _min = 1000;
            int _max = 9999;
            byte[] _bytes = new byte[4];
            using (RandomNumberGenerator _rdm = RandomNumberGenerator.Create())
            {
                _rdm.GetBytes(_bytes);
            }
            return _min + (int)(BitConverter.ToUInt32(_bytes, 0) % (uint)(_max - _min + 1));
        }

        private async void btnChangeMobNo_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // A request is built only when both entries are filled and equal.
                if (IsValid())
                {
                    JObject Job = new JObject();
                    Job["srvcID"] = "F100";
                    Job["eventID"] = "UPDATE_MOBNO";
                    Job["OldMobNo"] = App.Mob;
                    Job["NewMobNo"] = txtMobileNo.Text;
                    // CallService catches its own request errors and shows the offline toast
                    // itself.
                    CallService(Job);
                }
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        public async Task CallService(JObject job)
        {
            // With no connection, no request is sent and only the toast appears.
            if (!App.CheckConnection())
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
            else
            {
                try
                {
                    var json = JsonConvert.SerializeObject(job);
                    var content = new StringContent(json, Encoding.UTF8, "text/json");
                    var client = new HttpClient();
                    client.BaseAddress = new Uri(App.RestUrl);
                    var response = await client.PostAsync(App.RestUrl, content);
                    // The raw response body is passed on as a string, so OnDataReceived is called
                    // after every completed post.
                    var responseValues = response.Content.ReadAsStringAsync().Result;
                    OnDataReceived(responseValues);
                }
               catch(Exception)
                {
                    Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                }
            }
        }

        public async void OnDataReceived(Object oj)
        {
            try
            {
                // The reply is expected to hold r_code and r_data, and r_data is itself a JSON
                // string with return and result fields.
                JObject job = JObject.Parse(oj.ToString());
                if (job["r_code"].ToString() == "100")
                {
                    JObject data = JObject.Parse(job["r_data"].ToString());
                    if (data["return"].ToString() == "True")
                    {
                        await DisplayAlert("Registraion", "MobNo Update Successfully !!!", "OK");
                        App.Mob = txtMobileNo.Text;
                        // App.Mob changes only after the success alert is closed, and then the OTP
                        // page opens with "2".
                        await Navigation.PushAsync(new OTP("2"));
                    }
                    else
                    {
                        await DisplayAlert("Alert", data["result"].ToString(), "Ok");
                    }
                }
                else
                {
                    // For any code other than "100", r_data is shown unparsed.
                    await DisplayAlert("Alert", job["r_data"].ToString(), "Ok");
                }
            }
        catch(Exception)
            {
                // A missing key or a reply that is not JSON also lands here and shows the same
                // offline toast.
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }

    }
}
