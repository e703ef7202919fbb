/*
 * Covers the logged-in member's profile: viewing the registered details, editing and saving them,
 * managing the member's categories, opening the about-us link, and the calendar setting switch.
 * Profile logs in and opens View Profile. Categories formats the on-screen category rows as "name
 * qty". Stored asks the server for the same list and formats it identically, so a test can compare
 * the screen with the server after each change.
 */
using System.Linq;
using Photographer.Models;
using Photographer.Views;
using Xamarin.Forms;
using Xunit;

namespace Photographer.Tests
{
    public class ProfileTests
    {
        static string[] Categories(AppSession app)
            => Phone.Screen.Rows(app.Find<ListView>("lstCategory")).Select(c => (OfficeCategoryList)c.BindingContext).Select(c => $"{c.CategoryName} {c.Qty}").ToArray();

        static string[] Stored(AppSession app)
            => app.Post(new { srvcID = "F200", eventID = "GET_CATEGORY", mid = App.Amid })["r_data"]["result"][0].Select(r => $"{r[1]} {r[2]}").ToArray();

        static AppSession Profile()
        {
            var app = new AppSession();
            app.OpenDashboardAs("9876543210");
            app.Tap("View Profile");
            return app;
        }

        [Fact]
        public void ViewProfile_ShowsTheMemberAsRegistered()
        {
            using (var app = Profile())
            {
                Assert.IsType<EmployeeProfile>(app.Top);
                Assert.Equal(new[] { "Ravi Kumar", "Ravi Kumar Studio", "www.ravistudio.in", "ravi@studio.in" },
                    new[] { "txtname", "txtCompanyName", "txtWebsite", "txtEmail" }.Select(n => app.Find<Entry>(n).Text));
                Assert.Equal("12 MG Road, Pune", app.Find<Editor>("txtCompanyadd").Text);
                Assert.Equal("Maharashtra", ((States)app.Find<Picker>("PState").SelectedItem).state_name);
                // The image source's text form describes the loaded picture by its size and is
                // compared as a string.
                Assert.Equal("picture of 69 bytes", app.Find<Image>("Image1").Source.ToString());
                Assert.Equal(new[] { "Photographer 3" }, Categories(app));
                // The picker offers every category, including ones the member does not have.
                Assert.Contains("Candid Photographer", app.Find<Picker>("Category").Items);
            }
        }

        [Fact]
        public void EditProfile_SavesTheChangesAndChecksTheConfirmation()
        {
            using (var app = Profile())
            {
                app.Tap("btnEdit");
                Assert.True(app.Find<Entry>("txtname").IsEnabled);
                app.Type("txtname", "Ravi K.");
                app.Type("txtCompanyName", "Ravi Photo Co");
                app.Type("txtCompanyadd", "5 FC Road, Pune");
                app.Pick("PState", "Goa");
                app.Type("txtWebsite", "www.raviphoto.com");
                app.Type("txtEmail", "ravi@raviphoto.com");
                app.Type("txtAboutUs", "Weddings\nand events");
                // Replacing PhotoPicker makes the image tap return photo 2, whose bytes are
                // checked against the server below.
                app.Phone.PhotoPicker = () => AppSession.Photo(2);
                app.Tap("Image1");
                app.Type("txtPassword", "new-secret");
                app.Type("txtRePassword", "typo");
                app.Tap("btnEdit1");
                // A mismatched confirmation stops the save. The next tap with the matching value
                // goes through.
                Assert.Equal("Wrong Confirm Password", app.Alert());
                app.Type("txtRePassword", "new-secret");
                app.Tap("btnEdit1");
                Assert.Equal("Profile Update Succesfully !!!", app.Alert());

                Assert.Equal("Ravi K.", app.Find<Entry>("txtname").Text);
                Assert.Equal("Weddings\nand events", app.Find<Label>("txtAboutUs1").Text);
                var profile = app.Post(new { srvcID = "F200", eventID = "GET_EMPPROFILE", mid = App.Amid })["r_data"]["result"][0][0];
                // The indexes pick columns from the profile row in the order the expected values
                // list them: name, address, state, website, email, company and password.
                Assert.Equal(new[] { "Ravi K.", "5 FC Road, Pune", "Goa", "www.raviphoto.com", "ravi@raviphoto.com", "Ravi Photo Co", "new-secret" },
                    new[] { 0, 1, 2, 3, 4, 7, 9 }.Select(i => profile[i].ToString()));
                // The stored image is the Base64 text of the picked file's bytes.
                Assert.Equal(System.Convert.ToBase64String(System.IO.File.ReadAllBytes(AppSession.Photo(2))),
                    app.Post(new { srvcID = "F200", eventID = "LOAD_EMP_IMG", mid = App.Amid })["r_data"]["result"][0][0][0].ToString());
            }
        }

        [Fact]
        public void Categories_AddEditAndRemove()
        {
            using (var app = Profile())
            {
                app.Tap("btnEdit");
                app.Tap("btnAddCategory");
                Assert.Equal("Please Select Category", app.Alert());
                app.Pick("Category", "Photographer");
                app.Tap("btnAddCategory");
                // Photographer is already one of the member's categories, so adding it again is
                // refused.
                Assert.Equal("Category Already Selected", app.Alert());
                app.Pick("Category", "Drone Operator");
                app.Type("txtNoofDevice", "2");
                app.Tap("btnAddCategory");
                Assert.Equal(new[] { "Photographer 3", "Drone Operator 2" }, Categories(app));
                Assert.Equal(new[] { "Photographer 3", "Drone Operator 2" }, Stored(app));

                // Row 1's edit icon turns its quantity into an entry; the save icon on the same
                // row stores the new value on the server.
                app.Tap("edit32.png", row: 1);
                app.Type("entry", "5", row: 1);
                app.Tap("saveblue32.png", row: 1);
                Assert.Equal(new[] { "Photographer 5", "Drone Operator 2" }, Stored(app));

                app.Tap("delete32.png", row: 2);
                // Only the name is compared here, because the list's shown quantity after the
                // inline edit is not asserted.
                Assert.Equal("Photographer", Assert.Single(Categories(app)).Split(' ')[0]);
                Assert.Equal(new[] { "Photographer 5" }, Stored(app));
            }
        }

        [Fact]
        public void AboutUs_LinkOpens()
        {
            using (var app = Profile())
            {
                app.Tap("txtAboutUs1");
                // The website is stored without a scheme and is opened as an https link with a
                // trailing slash.
                Assert.Equal("link: https://www.ravistudio.in/", app.Phone.Log.Last());
            }
        }

        [Fact]
        public void CalenderSetting_ShowsAndStoresTheSwitch()
        {
            using (var app = new AppSession())
            {
                app.OpenDashboardAs("9876543210");
                app.Tap("Setting");
                Assert.True(app.Find<Switch>("CalSwitch").IsToggled);
                Phone.Screen.Toggle("CalSwitch");
                // Run lets the toggle handler finish its post before the server is queried.
                app.Run();
                Assert.Equal("0", app.Post(new { srvcID = "F200", eventID = "GET_SETTINGS", mid = App.Amid })["r_data"]["result"][0][0][0].ToString());
                Phone.Screen.Back();
                app.Tap("Setting");
                // Reopening the page reads the setting back, so the switch now starts off.
                Assert.False(app.Find<Switch>("CalSwitch").IsToggled);
            }
        }
    }
}
