/*
 * Lets the user enter a code received by phone, then posts it as JSON to the REST service and
 * reacts to the reply. The mode given to the constructor sets the button text, and the click
 * handler reads that text back to choose between an OTP check and a verification-code check.
 * CallService sends each request and hands the raw reply, tagged with a caller id, to
 * OnDataReceived. Depending on that id and the reply, OnDataReceived shows an alert and may open
 * the login or set-password page. A tap gesture asks the service to resend the code for App.Mob.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using System.Net.Http;
using TrimTextToURL;
using Plugin.DeviceInfo;
using Plugin.Messaging;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTP : ContentPage
    {
        public OTP(string mode)
        {   
            InitializeComponent();
            Init(mode);
        }

        public void Init(string mode)
        {
            try
            {
                // Only the exact string "1" picks the verification-code wording; any other mode,
                // null included, gets the OTP wording.
                lblCode.Text = mode == "1" ? "Enter Verification Code" : "Enter OTP Code";
                btnVerifyOtp.Text = mode == "1" ? "Verify Verification Code" : "Verify OTP";
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long)
                .Show();
            }
        }

        public bool IsValid()
        {
            try
            {
                // Whitespace-only input counts as empty.
                if (string.IsNullOrWhiteSpace(txtOtp.Text))
                {
                    // The alert is not awaited, so focus moves and false is returned while it is
                    // still showing.
                    DisplayAlert("Alert", "Please Enter Code", "OK");
                    txtOtp.Focus();
                    return false;
                }
                else
                    return true;
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long)
                .Show();
                return false;
            }
        }

        private void btnVerifyOtp_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (IsValid())
                {
                    // Dispatch depends on the exact button texts set in Init, so changing the
                    // wording there without changing it here sends no request.
                    if (btnVerifyOtp.Text == "Verify OTP")
                    {
                        JObject job = new JObject();
                        job["srvcID"] = "F100";
                        job["eventID"] = "VERIFY_OTP";
                        job["phone"] = App.Mob;
                        job["otp"] = txtOtp.Text;
                        job["status"] = "3";
                        // CallService is not awaited, so this handler returns at once and the
                        // reply is processed later in OnDataReceived; errors inside CallService
                        // are caught there.
                        CallService("VERIFY_OTP", job);
                    }

                    if (btnVerifyOtp.Text == "Verify Verification Code")
                    {
                        JObject job = new JObject();
                        job["srvcID"] = "F100";
                        job["eventID"] = "VERIFICATION_CODE";
                        job["phone"] = App.Mob;
                        job["otp"] = txtOtp.Text;
                        CallService("VERIFICATION_CODE", job);
                    }
                }
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long)
              .Show();
            }
        }

        /// <summary>
        /// CallingPageId is not sent to the server; it is passed through to OnDataReceived to pick
        /// how the reply is handled.
        /// </summary>
        public async Task CallService(string CallingPageId, JObject job)
        {
            // When App.CheckConnection returns false, a toast is shown and no request is made.
            if (!App.CheckConnection())
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long)
                                                        .Show();
                return;
            }

            try
            {
                var json = JsonConvert.SerializeObject(job);

                var content = new StringContent(json, Encoding.UTF8, "text/json");

                HttpClient client = new HttpClient();

                client.BaseAddress = new Uri(App.RestUrl);

                // The request goes to App.RestUrl itself, the same value set as the base address.
                var response = await client.PostAsync(App.RestUrl, content);

                // The body is read as text whatever the HTTP status code, so an error body is
                // still passed on and parsed.
                string result = response.Content.ReadAsStringAsync().Result;

                OnDataReceived(CallingPageId, result);
            }
            catch (Exception ee)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long)
                                                        .Show();
            }
        }



        public async void OnDataReceived(string CallingPageId, object oj)
        {
            //CallingPageId => VERIFY_OTP
            //oj => result string RESPONSE


            try
            {
                // The reply must be a JSON object; anything else throws here and ends in the
                // offline toast.
                JObject job = JObject.Parse((oj).ToString());

                if (CallingPageId == "VERIFY_OTP")
                {
                    // An r_code of "100" means the service succeeded; r_data then holds a second
                    // JSON document as text, which is parsed again below.
                    if (job["r_code"].ToString() == "100")
                    {
                        JObject data = JObject.Parse((job["r_data"]).ToString());
                        // The return field is compared as text, so only a value whose string form
                        // is exactly True counts as success.
                        if (data["return"].ToString() == "True")
                        {
                            await DisplayAlert("Registraion", "Registraion Created Successfully !!!", "OK");

                            // After OTP verification succeeds, the user is sent to the login page.
                            await Navigation.PushAsync(new LogIn());
                        }
                        else
                        {
                            await DisplayAlert("Alert", (data["result"]).ToString(), "Ok");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alert", (job["r_data"]).ToString(), "Ok");
                    }
                }

                // These checks are separate ifs, but an id matches at most one of them.
                if (CallingPageId == "VERIFICATION_CODE")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        JObject data = JObject.Parse((job["r_data"]).ToString());
                        if (data["return"].ToString() == "True")
                        {
                            (data["result"][0]).ToArray()[0].ToArray();

                            await DisplayAlert("Alert", "Verification Successfully !!!", "OK");

                            // After the verification code succeeds, the user goes on to set a
                            // password.
                            await Navigation.PushAsync(new SetPassword());
                        }
                        else
                        {
                            await DisplayAlert("Alert", (data["result"]).ToString(), "Ok");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Error", (job["r_data"]).ToString(), "Ok");
                    }

                }

                // A resend reply only needs r_code "100"; r_data is not parsed in that case.
                if (CallingPageId == "RESENDMOB_CODE")
                {
                    if (job["r_code"].ToString() == "100")
                    {
                        await DisplayAlert("OTP CODE", "Otp Sent Successfully !!!", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Error", (job["r_data"]).ToString(), "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long)
                                                        .Show();
            }
        }



        /// <summary>
        /// Returns a four-digit number from 1000 to 9999 built from cryptographic random bytes.
        /// </summary>
        public int GenerateRandomNo()
        {
            int _min = 1000;
            int _max = 9999;
            byte[] bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            // The range holds 9000 values, so the unsigned value is reduced mod 9000 and offset by
            // 1000; for example, 12345 % 9000 = 3345, which gives 4345.
            return _min + (int)(BitConverter.ToUInt32(bytes, 0) % (uint)(_max - _min + 1));
        }



        /// <summary>
        /// Resending uses the VERIFY_NUMBER event for App.Mob, and its reply is handled under the
        /// RESENDMOB_CODE id.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                JObject job = new JObject();
                job["srvcID"] = "F100";
                job["eventID"] = "VERIFY_NUMBER";
                job["phone"] = App.Mob;
                CallService("RESENDMOB_CODE", job);
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long)
                                                        .Show();
            }

        }

        /// <summary>
        /// Opens the page for entering a different mobile number.
        /// </summary>
        private async void TapGestureRecognizer1_Tapped(object sender, EventArgs e)
        {
                await Navigation.PushAsync(new NewMobNo());
        }
    }
}
