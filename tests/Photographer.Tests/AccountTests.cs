using System.Linq;
using Photographer.Views;
using Xunit;

namespace Photographer.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// The ticker text is compared exactly, including the separators and the trailing spaces,
        /// so any change to how the login page joins notifications breaks this assertion.
        /// </summary>
        [Fact]
        public void Start_AcceptedVersionOpensLogInWithVersionTickerAndBanner()
        {
            using (var app = new AppSession())
            {
                Assert.IsType<LogIn>(app.Top);
                Assert.Equal("Version .: 1.0", app.Find<Xamarin.Forms.Label>("lblVersion").Text);
                Assert.Equal("Welcome to ALL INDIA PHOTOGRAPHERS  **** Report stolen equipment from the dashboard  **** Keep your diary bookings up to date  ",
                    app.Find<Xamarin.Forms.Label>("LatestNotificatins").Text);
                Assert.Equal("picture of 69 bytes", app.Find<Xamarin.Forms.Image>("myLocalImage").Source.ToString());
            }
        }

        /// <summary>
        /// Emptying app_versions before boot means the version check finds no accepted version, so
        /// the first page is VersionInformation instead of LogIn.
        /// </summary>
        [Fact]
        public void Start_OutdatedVersionOpensVersionInformationWhoseOkClosesTheApp()
        {
            using (var app = new AppSession(beforeStart: server => server.Sql("DELETE FROM app_versions")))
            {
                Assert.IsType<VersionInformation>(app.Top);
                app.Tap("OK");
                Assert.True(Phone.AndroidMethod.Closed);
            }
        }

        /// <summary>
        /// beforeStart runs after ClearApp has set RestUrl, so this override holds: port 1 on
        /// loopback refuses the connection and the app stays on its root Default page. The second
        /// session covers the other failure, where the server is up but its query fails because the
        /// table is gone.
        /// </summary>
        [Fact]
        public void Start_ServerDownOrFailingSaysSystemIsOffline()
        {
            using (var app = new AppSession(beforeStart: server => App.RestUrl = "http://127.0.0.1:1/"))
            {
                Assert.IsType<Default>(app.Top);
                Assert.Contains("toast: system is offline", app.Phone.Log);
            }
            using (var app = new AppSession(beforeStart: server => server.Sql("DROP TABLE app_versions")))
            {
                Assert.IsType<Default>(app.Top);
                Assert.Contains("toast: system is offline", app.Phone.Log);
            }
        }

        /// <summary>
        /// The Image is found before navigating, so later asserts read the same element even while
        /// another page covers it. RunFor lets 7.5 seconds of timers fire, and Run then waits until
        /// any request they started has finished. The banner must keep its old picture until Back
        /// shows the login page again.
        /// </summary>
        [Fact]
        public void LogIn_RefreshesItsBannerOnlyWhileShown()
        {
            using (var app = new AppSession())
            {
                var banner = app.Find<Xamarin.Forms.Image>("myLocalImage");
                app.Tap("NEW USER");
                app.Sql("UPDATE banners SET image = 'data:image/png;base64,' || '" + System.Convert.ToBase64String(System.IO.File.ReadAllBytes(AppSession.Photo(2))) + "'");
                app.Loop.RunFor(System.TimeSpan.FromSeconds(7.5));
                app.Run();
                Assert.Equal("picture of 69 bytes", banner.Source.ToString());
                Phone.Screen.Back();
                app.Run();
                Assert.Equal("picture of 70 bytes", banner.Source.ToString());
            }
        }

        /// <summary>
        /// On a fresh device both fields are null, not empty strings. Calling UpdateLoginStatus on
        /// the topmost LogIn in the stack stands in for the membership step that moves a member
        /// from OnlinePage to DashBoard.
        /// </summary>
        [Fact]
        public void Start_ResumesTheLoginThisDeviceStored()
        {
            using (var app = new AppSession())
            {
                Assert.IsType<LogIn>(app.Top);
                Assert.Null(app.Find<Xamarin.Forms.Entry>("txtMobileNo").Text);
                Assert.Null(app.Find<Xamarin.Forms.Entry>("txtPassword").Text);
                app.Register("9876543210");
                app.LogIn("9876543210");
                Assert.IsType<OnlinePage>(app.Top);
                app.Top.Navigation.NavigationStack.OfType<LogIn>().Last().UpdateLoginStatus();
                app.Run();
                Assert.IsType<DashBoard>(app.Top);

                // Restart resets App's statics and builds a new App but keeps the same
                // RecordingPhone. The prefilled fields therefore come from what the device stored,
                // and "secret" is the default password that Register and LogIn use.
                app.Restart();
                Assert.IsType<LogIn>(app.Top);
                Assert.Equal("9876543210", app.Find<Xamarin.Forms.Entry>("txtMobileNo").Text);
                Assert.Equal("secret", app.Find<Xamarin.Forms.Entry>("txtPassword").Text);
            }
        }

        /// <summary>
        /// Alert answers the oldest dialog with its first button and returns its text. No member
        /// exists yet, so any password fails; after a failed login the mobile field becomes an
        /// empty string, not null.
        /// </summary>
        [Fact]
        public void LogIn_ChecksEmptyFieldsAndWrongPassword()
        {
            using (var app = new AppSession())
            {
                app.Tap("LOG IN");
                Assert.Equal("Please Check Empty Fields And Try Again", app.Alert());
                app.LogIn("9876543210", "wrong");
                Assert.Contains("toast: Wrong Username and Password !!!", app.Phone.Log);
                Assert.Equal("", app.Find<Xamarin.Forms.Entry>("txtMobileNo").Text);
                Assert.IsType<LogIn>(app.Top);
            }
        }

        /// <summary>
        /// Adding the same category twice raises the alert, and Back then drops that half-filled
        /// sign-up page, so Register starts again from LogIn with a new one.
        /// </summary>
        [Fact]
        public void Register_WithOtp_CreatesTheMemberWhoseLogInMeetsTheMembershipCheck()
        {
            using (var app = new AppSession())
            {
                app.Tap("NEW USER");
                app.Pick("Category", "Videographer");
                app.Tap("btnAddCategory");
                app.Pick("Category", "Videographer");
                app.Tap("btnAddCategory");
                Assert.Equal("Category Already Selected", app.Alert());
                Phone.Screen.Back();
                app.Register("9876543210", category: "Drone Operator", qty: 4);
                Assert.IsType<LogIn>(app.Top);

                app.LogIn("9876543210");
                Assert.IsType<OnlinePage>(app.Top);
                // App.Amid is set by the login page itself, and the server is then queried
                // directly with it. In GET_CATEGORY the only row has the name at index 1 and the
                // quantity at index 2. GET_EMPPROFILE has the state at index 2 and the about text
                // at index 8. LOAD_EMP_IMG must return the picked file's bytes unchanged as
                // base64.
                var mid = App.Amid;
                var category = app.Post(new { srvcID = "F200", eventID = "GET_CATEGORY", mid })["r_data"]["result"][0].Single();
                Assert.Equal("Drone Operator", category[1].ToString());
                Assert.Equal("4", category[2].ToString());
                var profile = app.Post(new { srvcID = "F200", eventID = "GET_EMPPROFILE", mid })["r_data"]["result"][0][0];
                Assert.Equal("Maharashtra", profile[2].ToString());
                Assert.Equal("Weddings and events, www.ravistudio.in", profile[8].ToString());
                Assert.Equal(System.Convert.ToBase64String(System.IO.File.ReadAllBytes(AppSession.Photo())),
                    app.Post(new { srvcID = "F200", eventID = "LOAD_EMP_IMG", mid })["r_data"]["result"][0][0][0].ToString());
            }
        }

        /// <summary>
        /// A shorter sign-up than Register, with no photo, state or quantity. It shows these fields
        /// are enough to reach the OTP page.
        /// </summary>
        [Fact]
        public void Otp_WrongCodeShowsTheServersMessage_ResendAndNewNumberThenVerify()
        {
            using (var app = new AppSession())
            {
                app.Tap("NEW USER");
                app.Type("txtname", "Asha");
                app.Type("txtCompanyadd", "Park Street, Kolkata");
                app.Type("txtPhone", "9000000001");
                app.Pick("Category", "Photographer");
                app.Tap("btnAddCategory");
                app.Type("txtPassword", "pw");
                app.Type("txtRePassword", "pw");
                app.Tap("Register");
                Assert.IsType<OTP>(app.Top);

                app.Type("txtOtp", "99999");
                app.Tap("Verify OTP");
                Assert.Equal("Invalid OTP !!!", app.Alert());

                // Resending makes the server print a second SMS line for the same number, so Otps
                // counts 2.
                app.Tap("lblResendOtp");
                Assert.Equal("Otp Sent Successfully !!!", app.Alert());
                Assert.Equal(2, app.Otps("9000000001").Count);

                app.Tap("lblChangeMobNo");
                app.Type("txtMobileNo", "9000000002");
                app.Type("txtConfirmMobileNo", "9000000002");
                app.Tap("btnChangeMobNo");
                Assert.Equal("MobNo Update Successfully !!!", app.Alert());
                // After the number changes, the code is read from the SMS sent to the new number,
                // and the login then uses that number.
                app.Type("txtOtp", app.Otp("9000000002"));
                app.Tap("Verify OTP");
                Assert.Equal("Registraion Created Successfully !!!", app.Alert());
                app.LogIn("9000000002", "pw");
                Assert.IsType<OnlinePage>(app.Top);
            }
        }

        /// <summary>
        /// "98765" has only five digits, so it is rejected before any code is sent. Otp takes the
        /// latest SMS to the number, which is the reset code and not the earlier registration code.
        /// </summary>
        [Fact]
        public void ForgotPassword_CodeThenNewPasswordThatLogsIn()
        {
            using (var app = new AppSession())
            {
                app.Register("9876543210");
                app.Tap("FORGOT PASSWORD");
                app.Type("txtMobileNo", "98765");
                app.Tap("btnSubmit");
                Assert.Equal("Please Enter Correct Mobile No", app.Alert());
                app.Type("txtMobileNo", "9876543210");
                app.Tap("btnSubmit");
                app.Type("txtOtp", "1");
                app.Tap("Verify Verification Code");
                Assert.Equal("Invalid Verification Code !!!", app.Alert());
                app.Type("txtOtp", app.Otp("9876543210"));
                app.Tap("Verify Verification Code");
                Assert.Equal("Verification Successfully !!!", app.Alert());
                app.Type("txtPassword", "new-secret");
                app.Type("txtConfirmPassword", "other");
                app.Tap("btnSubmit");
                Assert.Equal("Password Doesn't Match Plz Try Again", app.Alert());
                app.Type("txtConfirmPassword", "new-secret");
                app.Tap("btnSubmit");
                Assert.Equal("Password Update Successfully !!!", app.Alert());
                app.LogIn("9876543210", "new-secret");
                Assert.IsType<OnlinePage>(app.Top);
            }
        }
    }
}
