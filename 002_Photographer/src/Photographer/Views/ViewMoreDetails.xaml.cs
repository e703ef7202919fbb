/*
 * Fetches details for one serial number from the REST service and fills the page's labels with
 * them. The constructor builds a JSON request and starts CallService, which posts it to
 * App.RestUrl and passes the reply text to OnDataReceived. OnDataReceived reads the fields by
 * position, and App.No decides whether the website and email rows or the view-more label are
 * shown. The tap handlers open a sign-up page, the website or an email composer.
 */
namespace Photographer.Views {
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using Android.Widget;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Plugin.Messaging;
    using TrimTextToURL;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewMoreDetails : ContentPage {
        public ViewMoreDetails(string SrNo) {
            try {
                InitializeComponent();
                dynamic job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_EQUIPMENT_NAME";
                job["SrNo"] = SrNo;
                // CallService is not awaited, so the constructor returns before any data arrives,
                // and failures after its first await are caught inside CallService, not here.
                CallService(job);
            }
            catch (Exception) {
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }

        public async Task CallService(JObject job) {
            // When the connection check fails, no request is sent and the labels keep their XAML
            // values.
            if (!App.CheckConnection()) {
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                return;
            }
            try {
                var json = JsonConvert.SerializeObject(job);
                StringContent content = new StringContent(json, Encoding.UTF8, "text/json");
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.RestUrl);
                // PostAsync does not throw on a non-success status, so an error body still reaches
                // OnDataReceived, where a parse failure ends in the same toast.
                string result = (await client.PostAsync(App.RestUrl, content)).Content.ReadAsStringAsync().Result;
                OnDataReceived(result);
            }
            catch (Exception) {
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }

        public void OnDataReceived(object response) {
            try {
                JObject data = JObject.Parse(response.ToString());
                // Only r_code "100" fills the labels; any other code leaves the page unchanged and
                // shows no message.
                if (data["r_code"].ToString() == "100") {
                    // r_data holds JSON as a string, so it is parsed a second time; the first
                    // child of the first result entry must have at least nine children, or the
                    // indexing throws and the toast appears.
                    JToken[] values = JObject.Parse(data["r_data"].ToString())["result"][0].ToArray()[0].ToArray();
                    lblName.Text = values[0].ToString();
                    lblCompName.Text = values[1].ToString();
                    lblAddress.Text = values[2].ToString();
                    lblContNo.Text = values[3].ToString();
                    lblDescription.Text = values[6].ToString();
                    lblSrNo.Text = values[7].ToString();
                    lblProductNo.Text = values[8].ToString();
                    // "1" shows the website and email rows, "2" fills but hides them and shows the
                    // view-more label, and any other value keeps the XAML visibility.
                    if (App.No == "1") {
                        lblWebSite.Text = values[4].ToString();
                        lblEmail.Text = values[5].ToString();
                        lblWebSite.IsVisible = lblEmail.IsVisible = WebSite.IsVisible = Email.IsVisible = true;
                        lblViewMore.IsVisible = false;
                    }
                    else if (App.No == "2") {
                        lblWebSite.Text = values[4].ToString();
                        lblEmail.Text = values[5].ToString();
                        lblViewMore.IsVisible = true;
                        lblWebSite.IsVisible = lblEmail.IsVisible = WebSite.IsVisible = Email.IsVisible = false;
                    }
                }
            }
            catch (Exception) {
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new SignUP());
        }

        public void OnWebsiteClicked(object sender, EventArgs e) {
            string url = TrimText.trim(lblWebSite.Text);
            if (url.Contains("http://") || url.Contains("https://")) {
                Device.OpenUri(new Uri(url));
            }
        }

        public void OnEmailClicked(object sender, EventArgs e) {
            var emailMessenger = CrossMessaging.Current.EmailMessenger;
            // Nothing happens when the device cannot send email; the message body is left null.
            if (emailMessenger.CanSendEmail) {
                emailMessenger.SendEmail(lblEmail.Text, "From All India Photographers", null);
            }
        }
    }
}
