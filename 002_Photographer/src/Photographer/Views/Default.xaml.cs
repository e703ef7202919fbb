/*
 * A startup page that checks the app version with a REST service, then asks for the device's login
 * status, and opens a version page, the login page or the dashboard. The constructor stores the
 * device id and app version in static App fields, then sends the version request. CallService
 * posts each JSON request to App.RestUrl and passes the reply, with a caller tag, to
 * OnDataReceived, which branches on that tag. If the version is accepted, InitDevice sends the
 * login-status request. On the dashboard path, timers keep requesting banners and notifications.
 * Replies tagged GetBanners or GetNotifications match no branch, so they are parsed and then
 * ignored.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Default : ContentPage
    {
        /// <summary>
        /// Counts the offline toasts shown, so at most two appear while this page exists. It is
        /// never reset.
        /// </summary>
        int countOffline;
        
        public Default()
        {
            InitializeComponent();
            // This must run before VerifyAppVersion, because that request reads App.Version.
            getDeviceInfo();
            VerifyAppVersion();
        }

        void getDeviceInfo()
        {
            App.DeviceID = CrossDeviceInfo.Current.Id;
            App.Version = DependencyService.Get<IAppVersionProvider>().AppVersion;

        }
        public void VerifyAppVersion()
        {
            try
            {
                dynamic dJobj = new JObject();
                dJobj["srvcID"] = "F200";
                dJobj["eventID"] = "VERIFY_APPVERSION";
                dJobj["app_version"] = App.Version;
                // The returned Task is not awaited, so the constructor finishes before the reply
                // arrives. The reply is handled under the Check_AppVersion tag.
                CallService("Check_AppVersion", dJobj);
            }
            catch (Exception ex)
            {

            }
        }

        public void InitDevice()
        {
            try
            {
                dynamic dJobj = new JObject();
                dJobj["srvcID"] = "F200";
                dJobj["eventID"] = "GETLOGGIN_STATUS";
                // App.DeviceID was filled by getDeviceInfo in the constructor.
                dJobj["deviceID"] = App.DeviceID;
                CallService("Login_Status", dJobj);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// CallingPageId is not sent to the server. It only selects the branch in OnDataReceived
        /// that handles this reply.
        /// </summary>
        public async Task CallService(string CallingPageId, JObject job)
        {
            
            if (!App.CheckConnection())
            {
                // The first two offline calls show a toast. Every later offline call returns
                // silently, and OnDataReceived is not reached.
                if (countOffline < 2)
                {
                    Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Short).Show();
                    countOffline++;
                }
                
                return;
            }
            try
            {
                string json = JsonConvert.SerializeObject(job);
                var content = new StringContent(json, Encoding.UTF8, "text/json");
                HttpClient client = new HttpClient();
                // The client's BaseAddress and the post target are the same absolute URL, so the
                // post goes to App.RestUrl itself.
                client.BaseAddress = new Uri(App.RestUrl);

                var resp = await client.PostAsync(App.RestUrl, content);
                // Any failure while posting or reading the body shows the same offline toast as
                // having no connection.
                var responseString = resp.Content.ReadAsStringAsync().Result;
                OnDataReceived(CallingPageId, responseString);
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Short).Show();
            }
        }

        //****************************Parsing JSON*********************************//
        public async void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {
                // oj is the raw response string. Text that is not JSON throws here and ends in the
                // offline toast.
                JObject job = JObject.Parse(oj.ToString());


                if (CallingPageId == "Login_Status")
                {
                    // r_data holds JSON text and is parsed a second time. result[0] is a list of
                    // rows, and each row is an array of columns.
                    if (job["r_code"].ToString() == "100")
                    {
                        var data = JObject.Parse(job["r_data"].ToString());
                        var rows = data["result"][0].ToArray();
                        if (rows.Count() > 0)
                        {
                            // Only the first row is read, and its columns 1 to 4 fill the App
                            // fields. For example, with the row [7, "A1", "Sam", "555", "pw"],
                            // Amid becomes "A1" and Mob becomes "555". Column 0 is not used.
                            var row = rows[0].ToArray();
                            App.Amid = row[1].ToString();
                            App.name = row[2].ToString();
                            App.Mob = row[3].ToString();
                            App.Password = row[4].ToString();
                            // The status is set to "1" whenever a row exists. The choice of page
                            // below depends only on App.isLoggedIn.
                            App.Status = "1"; // login status true

                            if (App.isLoggedIn)
                            {
                                getDeviceInfo();
                                // On this path InitBanner and InitNotifications also run inside
                                // Init and InitNoti, so two requests of each kind go out at once.
                                InitNotifications();
                                InitNoti();
                                InitBanner();
                                Init();
                                App.isDashboard = true;
                                await Navigation.PushAsync(new DashBoard());
                            }
                            else
                            {
                                if (App.isLoggedIn)
                                {
                                    getDeviceInfo();
                                    InitNotifications();
                                    InitNoti();
                                    InitBanner();
                                    Init();
                                    App.isDashboard = true;
                                    await Navigation.PushAsync(new DashBoard());
                                }
                                else
                                {
                                    await Navigation.PushAsync(new LogIn());
                                }
                            }
                        }
                        else
                        {
                            // With an empty result, a logged-in user still reaches the dashboard.
                            // Here the page is pushed before polling starts.
                            App.Status = "0"; // login status false
                            if (App.isLoggedIn)
                            {
                                await Navigation.PushAsync(new DashBoard());
                                getDeviceInfo();
                                InitNotifications();
                                InitNoti();
                                InitBanner();
                                Init();
                                App.isDashboard = true;
                            }
                            else
                            {
                                await Navigation.PushAsync(new LogIn());
                            }
                        }
                    }
                    else
                    {
                        // A reply code other than "100" sends a logged-in user to the dashboard
                        // without starting any polling.
                        App.Status = "0"; // login status false
                        if (App.isLoggedIn)
                        {
                            await Navigation.PushAsync(new DashBoard());
                            App.isDashboard = true;
                        }
                        else
                        {
                            await Navigation.PushAsync(new LogIn());
                        }
                    }
                }
                else if (CallingPageId == "Check_AppVersion")
                {
                    var data = JObject.Parse(job["r_data"].ToString());
                    var rows = data["result"][0].ToArray();
                    var row = rows[0].ToArray();
                    // A value of "1" in column 0 of the first row means the version is accepted.
                    // Any other value shows VersionInformation, and the login-status request is
                    // never sent.
                    if (row[0].ToString() != "1")
                    {
                        await Navigation.PushAsync(new VersionInformation());
                    }
                    else {
                        InitDevice();
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Sends one banner request now and then one every five seconds. The callback returns true,
        /// so the timer never stops, and each call to Init adds another timer.
        /// </summary>
        private void Init()
        {
            try
            {
                InitBanner();
                Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                {
                    // The timer callback hands the request to the main thread, because CallService
                    // may show a toast and its reply may push pages.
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

        private void InitBanner()
        {
            try
            {
                dynamic dJobj = new JObject();
                dJobj["srvcID"] = "F200";
                dJobj["eventID"] = "GET_BANNER";
                CallService("GetBanners", dJobj);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Uses the same pattern as Init: one notification request now, then one every three
        /// seconds, with no way to stop it.
        /// </summary>
        private void InitNoti()
        {
            try
            {
                InitNotifications();
                Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                {
                    Device.BeginInvokeOnMainThread(InitNotifications);
                    return true;
                });
            }
            catch (Exception ex)
            {
            }
        }

        private void InitNotifications()
        {
            try
            {
                dynamic dJobj = new JObject();
                dJobj["srvcID"] = "F200";
                dJobj["eventID"] = "GET_NOTIFICATIONS";
                CallService("GetNotifications", dJobj);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
