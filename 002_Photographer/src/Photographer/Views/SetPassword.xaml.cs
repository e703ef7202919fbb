/*
 * Lets the user choose a new password by entering it twice and sending it, together with the phone
 * number held in App.Mob, to the REST service at App.RestUrl. A submit click runs IsValid, builds
 * a JSON request and passes it to CallService, which posts it and hands the reply text to
 * OnDataReceived. That method reads r_code from the reply and either clears App.Mob and opens the
 * login page or shows the reply's r_data as an alert. Failures at each step are reported with an
 * Android toast.
 */
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetPassword : ContentPage
    {
        public SetPassword()
        {
            InitializeComponent();
            // Pressing the keyboard's done key moves focus from the password entry to the
            // confirmation entry, and then to the submit button.
            txtPassword.Completed += TxtPassword_Completed;
            txtConfirmPassword.Completed += TxtConfirmPassword_Completed;
            
        }

        private void TxtConfirmPassword_Completed(object sender, EventArgs e)
        {
            btnSubmit.Focus();
        }

        private void TxtPassword_Completed(object sender, EventArgs e)
        {  
            txtConfirmPassword.Focus(); 
        }

        public bool IsValid()
        {
            try
            {
                // This branch runs only when both entries are blank; if just one is blank, the
                // texts differ and the next check reports a mismatch instead.
                if (string.IsNullOrWhiteSpace(txtPassword.Text) && string.IsNullOrWhiteSpace(txtConfirmPassword.Text))
                {
                    DisplayAlert("Alert", "Please Enter Password", "OK");
                    txtPassword.Focus();
                    return false;
                }
                if (txtPassword.Text != txtConfirmPassword.Text)
                {
                    DisplayAlert("Alert", "Password Doesn't Match Plz Try Again", "OK");
                    txtPassword.Focus();
                    return false;
                }
                
                return true;
            }
            catch (Exception)
            {

                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
                return false;
            }

        }


        private void btnSubmit_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (IsValid())
                {
                    // The request names the service and event, and identifies the account by the
                    // phone number stored in App.Mob.
                    dynamic job = new JObject();
                    job["srvcID"] = "F100";
                    job["eventID"] = "NEW_PASSWORD";
                    job["phone"] = App.Mob;
                    job["password"] = txtPassword.Text;
                    CallService(job);
                }
            }
            catch (Exception)
            {

                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }

        public async Task CallService(JObject job)
        {
            // With no connection the request is never built or sent; the user only sees the
            // offline toast.
            if (!App.CheckConnection())
            {
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
                return;

            }
            try
            {
                // The body is the request JSON encoded as UTF-8 and sent with the text/json
                // content type.
                var content = new StringContent(JsonConvert.SerializeObject(job), Encoding.UTF8, "text/json");
                var client = new HttpClient();
                client.BaseAddress = new Uri(App.RestUrl);
                var response = await client.PostAsync(App.RestUrl, content);
                // The raw reply text is passed on without checking the HTTP status, so an error
                // page is parsed like any other reply.
                var result = response.Content.ReadAsStringAsync().Result;
                OnDataReceived(result);
            }
            catch (Exception)
            {

                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }

        public async void OnDataReceived(object oj)
        {
            try
            {
                JObject job = JObject.Parse(oj.ToString());
                // An r_code of "100" marks success; any other code shows the server's r_data text
                // as the alert message.
                if (job["r_code"].ToString() == "100")
                {
                    // The stored phone number is cleared once the password has been set.
                    App.Mob = string.Empty;

                    await DisplayAlert("Password", "Password Update Successfully !!!", "Ok");
                    await Navigation.PushAsync(new LogIn());
                    return;

                }
                await DisplayAlert("Alert", job["r_data"].ToString(), "OK");
            }
            catch (Exception)
            {

                // A reply that is not JSON, or that lacks r_code or r_data, ends here and shows
                // the offline toast.
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }

        }
    }

}
