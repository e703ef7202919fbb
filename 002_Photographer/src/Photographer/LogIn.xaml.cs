/*
 * Runs a login screen that posts JSON requests to App.RestUrl through CallService, which passes
 * each reply's text to OnDataReceived together with a caller tag, and OnDataReceived branches on
 * that tag to fill labels or the banner image, or to navigate. The constructor fills the stored
 * credentials, starts the sliding animations of two notification labels, and sends the first
 * banner and notification requests. Repeating timers refresh notifications, the banner and the
 * animations. Each timer captures the `showing` token and stops once the token changes, so
 * OnDisappearing ends them and OnAppearing starts a fresh set. A successful login leads to another
 * request or another page, depending on a status field and a date in the returned record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.DeviceInfo;
using System.Threading.Tasks;
using Photographer.Models;
using ImageCircle.Forms.Plugin.Abstractions;
using System.IO;
using Photographer.Views;

namespace Photographer
{
    public partial class LogIn : ContentPage
    {
        public bool chckTime;
        public string No = "";
        public int SrNo;
        /// <summary>
        /// The token is non-null from construction, so the first OnAppearing does not start a
        /// second set of timers next to the ones the constructor starts.
        /// </summary>
        object showing = new object(); // this showing of the page: the timers started in it run until the page disappears
        public LogIn()
        {

            InitializeComponent();

            lblVersion.Text = "Version .: " + App.Version;
            getDeviceInfo();

            InitNotifications();
            InitNoti();
            tomovetoLF();
            InitBanner();

            Init();

            // The fields are prefilled from App. A successful login writes the mobile number back
            // to App.Mob.
            txtMobileNo.Text = App.Mob;
            txtPassword.Text = App.Password;
            // Pressing Enter moves focus from mobile to password, then to the login button.
            this.txtMobileNo.Completed += (sender, e) => {
                txtPassword.Focus();

            };
            this.txtPassword.Completed += (sender, e) => {
                btnSignup.Focus();

            };

        }
        /// <summary>
        /// Snaps the label to -500 across and 200 up in two 10 ms steps. It then slides to 450 over
        /// 5 s and back to -400 over 5 s, about 10 s in all, and the 14-second timer restarts it.
        /// </summary>
        public async void tomovetoLF()
        {
            await LatestNotificatins.TranslateTo(-500, 0, 10);
            await LatestNotificatins.TranslateTo(-500, -200, 10);
            await LatestNotificatins.TranslateTo(450, 0, 5000);
            await LatestNotificatins.TranslateTo(-400, 0, 5000);
        }
        /// <summary>
        /// Same path for the second label. It runs once from InitNoti and again every 18 seconds.
        /// </summary>
        public async void tomovetoLF1()
        {
            await LatestNotificatins1.TranslateTo(-500, 0, 10);
            await LatestNotificatins1.TranslateTo(-500, -200, 10);
            await LatestNotificatins1.TranslateTo(450, 0, 5000);
            await LatestNotificatins1.TranslateTo(-400, 0, 5000);
        }
        void getDeviceInfo()
        {

            // UpdateLoginStatus later sends this ID.
            App.DeviceID = CrossDeviceInfo.Current.Id;

        }

        public async void InitNotifications()
        {
            try
            {
                JObject job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_NOTIFICATIONS";
                // The call is not awaited. The reply arrives later through OnDataReceived under
                // "GetNotifications", and CallService catches its own request errors.
                CallService("GetNotifications", job);
            }
            catch (Exception ex)
            {


            }
        }

        public void InitBanner()
        {
            try
            {
                JObject job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_BANNER";
                CallService("GetBanners", job);
            }
            catch (Exception ex)
            {

            }

        }

        List<BannerList> BannerLst = new List<BannerList>();
        /// <summary>
        /// Counts offline toasts so that at most two are shown while the page lives. Nothing resets
        /// it, so later offline calls return silently.
        /// </summary>
        private int countOffline;

        public async void InitNoti()
        {
            try
            {
                tomovetoLF1();
                var started = showing;
                // Every 14 seconds the first label is shown again and its slide is restarted.
                Device.StartTimer(TimeSpan.FromSeconds(14), delegate
                {
                    if (started != showing) return false;
                    LatestNotificatins.IsVisible = true;
                    // When the two labels share either their X or their Y offset, the second one
                    // is hidden; otherwise it is shown.
                    if ((LatestNotificatins1.TranslationX == LatestNotificatins.TranslationX) || (LatestNotificatins1.TranslationY == LatestNotificatins.TranslationY))
                    {
                        LatestNotificatins1.IsVisible = false;
                    }
                    else
                    {

                        LatestNotificatins1.IsVisible = true;
                    }
                    Task.Run(() => tomovetoLF());
                    return true;
                });


                Device.StartTimer(TimeSpan.FromSeconds(18), delegate

                {
                    if (started != showing) return false;
                    if ((LatestNotificatins1.TranslationX == LatestNotificatins.TranslationX) || (LatestNotificatins1.TranslationY == LatestNotificatins.TranslationY))
                    {
                        LatestNotificatins1.IsVisible = false;
                    }
                    else
                    {

                        LatestNotificatins1.IsVisible = true;
                    }
                    Task.Run(() => tomovetoLF1());
                    return true;
                });
                // Every 10 seconds the notifications are requested again on the main thread, so
                // the label text follows the server.
                Device.StartTimer(TimeSpan.FromSeconds(10), () =>
                {
                    if (started != showing) return false;
                    Device.BeginInvokeOnMainThread(InitNotifications);

                    return true;
                });
            }
            catch (Exception ex)
            {

            }

        }
        public void Init()
        {
            try
            {
                InitBanner();
                var started = showing;

                // Every 7 seconds DisplayImage runs, and it only re-requests the banner.
                Device.StartTimer(TimeSpan.FromSeconds(7), () =>
                {
                    if (started != showing) return false;

                    Device.BeginInvokeOnMainThread(DisplayImage);

                    return true;
                });


            }

            catch (Exception ex)
            {

            }
        }
        public void DisplayImage()
        {
            InitBanner();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The token is null only after OnDisappearing, so the timers restart only when the
            // page is returned to.
            if (showing == null)
            {
                showing = new object();
                InitNoti();
                Init();
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // At their next tick, timers started under the old token find that it no longer
            // matches, return false and stop.
            showing = null;
        }
        private void btnSearch_Clicked(object sender, EventArgs e)
        {

        }
        private async void btnSignup_Clicked(object sender, EventArgs e)
        {
            try
            {

                // Both fields must hold non-blank text, or the request is not sent.
                if (String.IsNullOrWhiteSpace(txtPassword.Text) || string.IsNullOrWhiteSpace(txtMobileNo.Text))
                {
                    await DisplayAlert("Error", "Please Check Empty Fields And Try Again", "Ok");
                    txtMobileNo.Focus();
                    return;
                }
                JObject job = new JObject();
                job["srvcID"] = "F000";
                job["password"] = txtPassword.Text;
                job["phone"] = txtMobileNo.Text;
                CallService("VerifyLogin", job);
            }
            catch (Exception ex)
            {

            }
        }
        public async Task CallService(string CallingPageId, JObject job)
        {
            // When offline, the request is dropped without retry.
            if (!App.CheckConnection())
            {
                if (countOffline < 2)
                {
                    Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Short).Show();
                    countOffline++;
                }
                return;
            }
            try
            {
                // The body is the serialized job in UTF-8 with content type "text/json", posted to
                // RestUrl itself.
                HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(job), Encoding.UTF8, "text/json");
                var httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(App.RestUrl);

                var httpResponse = await httpClient.PostAsync(App.RestUrl, httpContent);
                string jsonDataString = httpResponse.Content.ReadAsStringAsync().Result;
                OnDataReceived(CallingPageId, jsonDataString);

            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }

        public async void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {
                // Any parse failure or missing key falls into the empty catch, which leaves the
                // page unchanged.
                var job = JObject.Parse(oj.ToString());
                if (CallingPageId == "VerifyLogin")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        // r_data is turned to text and parsed again. The first row of result[0]
                        // supplies index 0 to App.Amid, 3 to App.name, 4 to the status and 5 to a
                        // date.
                        var results = JObject.Parse(job["r_data"].ToString())["result"][0].ToArray();
                        JToken[] member = results[0].ToArray();

                        App.Amid = member[0].ToString();
                        App.name = member[3].ToString();
                        string Status = member[4].ToString();
                        App.Mob = txtMobileNo.Text;
                        DateTime dt = new DateTime(2018, 11, 01);
                        DateTime date = Convert.ToDateTime(member[5].ToString());
                        // A record dated after the fixed cutoff goes straight to OnlinePage
                        // whatever its status. Older records branch on Status, and values other
                        // than "0" and "3" do nothing.
                        if (dt < date)
                        {
                            await Navigation.PushAsync(new OnlinePage());
                        }
                        else
                        {


                            if (Status == "0")
                            {
                                await Navigation.PushAsync(new OTP("2"));
                            }
                            else if (Status == "3")
                            {
                                // If App.Status is not "1", a status update is sent and its reply
                                // opens DashBoard. Only the direct path sets App.isLoggedIn.
                                if (App.Status != "1")
                                {
                                    UpdateLoginStatus();
                                }
                                else
                                {
                                    await Navigation.PushAsync(new DashBoard());
                                    App.isLoggedIn = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(Android.App.Application.Context, "Wrong Username and Password !!!", Android.Widget.ToastLength.Long).Show();
                        Clear();
                    }
                }
                else if (CallingPageId == "GetBanners")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        // The banner comes from the third field of the first row of result[0].
                        JToken banner = job["r_data"]["result"][0][0];
                        {
                            // The first 22 characters are dropped and the rest is decoded as
                            // Base64. Text that is too short or not valid Base64 throws into the
                            // empty catch.
                            string image = banner[2].ToString().Substring(22);
                            byte[] Base64Stream = Convert.FromBase64String(image);
                            // The factory wraps the same byte array in a new stream each time the
                            // image asks for one.
                            myLocalImage.Source = ImageSource.FromStream(
                                () => new MemoryStream(Base64Stream));
                        }
                    }
                }
                else if (CallingPageId == "UPDATElOGIN_STATUS")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        await Navigation.PushAsync(new DashBoard());
                    }
                }
                else if (CallingPageId == "GetNotifications")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        StringBuilder SB = new StringBuilder("");
                        StringBuilder SB1 = new StringBuilder("");
                        // Each row's first field is one notification text.
                        var results = JObject.Parse(job["r_data"].ToString())["result"][0].ToArray();
                        if (results.Count() > 0)
                        {
                            for (int i = 0; i < results.Count(); i++)
                            {
                                {
                                    JToken[] notification = results[i].ToArray();
                                    SB.Append(notification[0].ToString() + "  **** ");
                                    SB1.Append(notification[0].ToString());
                                }
                            }
                            // For rows "A" and "B", SB holds "A  **** B  **** " and becomes "A
                            // **** B  **** *". The replace then gives "A  **** B  ", removing only
                            // the trailing separator. SB1 holds "AB" and is left as it is unless
                            // the text itself contains the pattern.
                            SB.Append("*");
                            SB.Replace("**** *", "");
                            SB1.Replace("**** *", "");
                        }
                        LatestNotificatins.Text = SB.ToString();
                        LatestNotificatins1.Text = SB1.ToString();
                    }
                    else
                    {
                        // This fallback changes only the first label; the second one keeps its old
                        // text.
                        LatestNotificatins.Text = "Latest Notificaitons are coming as ... !!!";
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        public void Clear()
        {
            // Both fields are cleared and focus returns to the mobile field for a new attempt.
            txtMobileNo.Text = txtPassword.Text = "";
            txtMobileNo.Focus();
        }

        private async void btnSearch_Clicked_1(object sender, EventArgs e)
        {
            // App.No is set to "2" before SearchBarPage opens.
            App.No = "2";
            await Navigation.PushAsync(new SearchBarPage());
        }

        private async void btnNewUser_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SignUP());

        }

        private async void btnForget_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ForgotPassword());

        }
        public void UpdateLoginStatus()
        {
            try
            {
                JObject job = new JObject();
                job["srvcID"] = "F100";
                job["eventID"] = "UPDATELOGIN_STATUS";
                job["deviceID"] = App.DeviceID;
                job["phone"] = txtMobileNo.Text;
                // loggin_Status is sent as the number 1, not as a string.
                job["loggin_Status"] = 1;
                // This tag must match the OnDataReceived branch character for character, including
                // its lowercase "l", while eventID is spelled differently.
                CallService("UPDATElOGIN_STATUS", job);
            }
            catch (Exception ex)
            {

            }
        }
        private async void btnoutlets_Clicked(object sender, EventArgs e)
        {
            // The flag, the button's text as category name, and "3" are passed on before
            // CategoryEmployee opens.
            App.Before_LoginStatus = 1;
            App.Category_Name = btnoutlets.Text;
            await Navigation.PushAsync(new CategoryEmployee("3"));

        }
    }
}
