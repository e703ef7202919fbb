/*
 * Covers stolen-item reports: a member adding and viewing their own items, and searching by serial
 * number both before and after logging in. ReportItem posts an item directly to the server under a
 * member's id, so the search tests have a known item to find. Logged out, the search shows the
 * owner's details but no website, plus a prompt to register. Logged in, the website and email can
 * be opened from the result.
 */
using System.Linq;
using Photographer.Views;
using Xamarin.Forms;
using Xunit;

namespace Photographer.Tests
{
    public class StolenTests
    {
        [Fact]
        public void MyStolenItems_ReportListAndView()
        {
            using (var app = new AppSession())
            {
                app.OpenDashboardAs("9876543210");
                app.Tap("Add stolen Items");
                Assert.IsType<AddStolenItem>(app.Top);
                Assert.Equal("No Stolen Found !!!", app.Find<Label>("lblNoData").Text);

                app.Tap("btnAdd");
                app.Type("txtTitle", "Canon 5D Mark IV");
                app.Tap("Save");
                // With only the title filled, the save is refused.
                Assert.Equal("Please Fill Detail's", app.Alert());
                app.Type("txtDesc", "Stolen at a wedding in Pune");
                app.Type("txtSrNo", "CN5D-0042");
                app.Type("txtProducNo", "EOS-5D4");
                app.Tap("Save");
                Assert.Equal("Item Save Successfully !!!", app.Alert());

                // After saving, the app stays on the same page, and its list now holds the one new
                // item.
                Assert.IsType<AddStolenItem>(app.Top);
                Assert.Equal("Canon 5D Mark IV", ((Models.StolenList)Phone.Screen.Rows(app.Find<ListView>("StolenListView")).Single().BindingContext).Name);
                app.TapRow(1);
                Assert.IsType<ItemDetailPage>(app.Top);
                Assert.Equal(new[] { "Canon 5D Mark IV", "Stolen at a wedding in Pune", "CN5D-0042", "EOS-5D4" },
                    new[] { "lblName", "lblDescription", "lblSrNo", "lblProductNo" }.Select(n => app.Find<Label>(n).Text));
            }
        }

        static void ReportItem(AppSession app, string phone)
        {
            var mid = app.MemberId(phone);
            app.Post(new { srvcID = "F100", eventID = "STOLEN_ITEM", mid, Name = "Nikon D850", Description = "Taken from the studio", SrNo = "NK850-777", ProductNo = "D850" });
        }

        [Fact]
        public void SearchSerial_BeforeLogIn_ShowsTheOwnerButNotHisContacts()
        {
            using (var app = new AppSession())
            {
                app.Register("9876543210");
                ReportItem(app, "9876543210");

                app.Tap("SEARCH STOLEN");
                app.Tap("btnSearch");
                Assert.Equal("Please Enter Serial No", app.Alert());
                app.Type("txtSerialKey", "XX-1");
                app.Tap("btnSearch");
                // An unmatched serial shows the empty label, not an alert.
                Assert.Equal("No Stolen Found !!!", app.Find<Label>("lblNoData").Text);
                // A part of the serial is enough to match "NK850-777".
                app.Type("txtSerialKey", "NK850");
                app.Tap("btnSearch");
                app.TapRow(1);

                Assert.IsType<ViewMoreDetails>(app.Top);
                Assert.Equal(new[] { "Ravi Kumar", "Ravi Kumar Studio", "12 MG Road, Pune", "9876543210", "Taken from the studio", "NK850-777", "D850" },
                    new[] { "lblName", "lblCompName", "lblAddress", "lblContNo", "lblDescription", "lblSrNo", "lblProductNo" }.Select(n => app.Find<Label>(n).Text));
                Assert.False(app.Shows("lblWebSite"));
                app.Tap("Register to View More");
                Assert.IsType<SignUP>(app.Top);
            }
        }

        [Fact]
        public void SearchSerial_AsMember_ShowsWebsiteAndEmailThatOpen()
        {
            using (var app = new AppSession())
            {
                app.OpenDashboardAs("9876543210");
                ReportItem(app, "9876543210");
                // The dashboard's button label differs in case from the start page's "SEARCH
                // STOLEN".
                app.Tap("Search Stolen");
                app.Type("txtSerialKey", "NK850-777");
                app.Tap("btnSearch");
                app.TapRow(1);

                app.Tap("lblWebSite");
                app.Tap("lblEmail");
                Assert.Equal(new[] { "link: https://www.ravistudio.in/", "e-mail: to ravi@studio.in, subject From All India Photographers" }, app.Phone.Log.Skip(app.Phone.Log.Count - 2));
            }
        }

        [Fact]
        public void HomePage_SerialSearchFillsNameAndLocation()
        {
            using (var app = new AppSession())
            {
                app.Register("9876543210");
                ReportItem(app, "9876543210");
                // HomePage is pushed directly. Its search fills the item's name and the owner's
                // address into entries rather than listing rows.
                app.Top.Navigation.PushAsync(new HomePage());
                app.Run();
                app.Type("txtSerialNo", "NK850-777");
                app.Tap("btnSearch");
                Assert.Equal("Nikon D850", app.Find<Entry>("txtName").Text);
                Assert.Equal("12 MG Road, Pune", app.Find<Entry>("txtlocation").Text);
            }
        }
    }
}
