/*
 * Pushes pages straight onto the current top page's navigation stack and runs the session so that
 * their loading finishes before the assertions. The static App fields the pages read, Mob and
 * Umid, are set by the test first, because no login fills them. WithBookings registers a member
 * with quantity 5 and posts one booking on each of days 12, 14 and 20 of the current month, using
 * the Morning, Evening and Full Day shifts. The calendar tests check that those days are coloured
 * or blacked out.
 */
using System;
using System.Linq;
using Photographer.Models;
using Photographer.Views;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xunit;

namespace Photographer.Tests
{
    /// <summary>Pages that nothing in the app opens, opened by the test itself.</summary>
    public class OrphanPageTests
    {
        static void Open(AppSession app, Page page)
        {
            app.Top.Navigation.PushAsync(page);
            // PushAsync is not awaited. Run drives the pending work so that the page's own loading
            // has completed.
            app.Run();
        }

        [Fact]
        public void PaymentInfo_StoresTheModeAndOpensItsPage_AgainAfterAFailedReply()
        {
            using (var app = new AppSession())
            {
                app.Register("9876543210");
                App.Mob = "9876543210";
                Open(app, new PaymentInfo());
                app.Tap("btnPayNow");
                Assert.Equal("Please Select Payment Mode", app.Alert());
                app.Pick("PPayMode", "Paytm");
                app.Tap("btnPayNow");
                Assert.Equal("Do you want to Pay ?", app.Alert("Yes"));
                Assert.IsType<Paytm>(app.Top);
                // Reversing the stack makes ElementAt(1) the page under the top one, so the
                // payment page stays beneath the opened payment-mode page.
                Assert.IsType<PaymentInfo>(app.Top.Navigation.NavigationStack.Reverse().ElementAt(1));
                Assert.Equal("Paytm", app.Sql("SELECT payment_mode FROM members"));

                Phone.Screen.Back();
                // Renaming the table makes the server reply fail. The error text the server
                // returns is then shown as the alert.
                app.Sql("ALTER TABLE members RENAME TO members_away"); // the server fails to answer
                app.Pick("PPayMode", "Cash");
                app.Tap("btnPayNow");
                app.Alert("Yes");
                Assert.Equal("SQLite Error 1: 'no such table: members'.", app.Alert());
                app.Sql("ALTER TABLE members_away RENAME TO members");
                // The payment-mode picker still holds Cash, so the same tap succeeds once the
                // table name is restored.
                app.Tap("btnPayNow");
                app.Alert("Yes");
                Assert.IsType<Cash>(app.Top);
                Assert.Equal("Cash", app.Sql("SELECT payment_mode FROM members"));
            }
        }

        [Fact]
        public void TransactionId_IsStoredForThePhoneThenLogIn()
        {
            using (var app = new AppSession())
            {
                app.Register("9876543210");
                App.Mob = "9876543210";
                Open(app, new TransactionID());
                app.Tap("btnOK");
                Assert.Equal("Please Enter Transaction Id", app.Alert());
                app.Type("txtTransactionId", "TXN-778899");
                app.Tap("btnOK");
                Assert.IsType<LogIn>(app.Top);
                Assert.Equal("TXN-778899", app.Sql("SELECT transaction_id FROM members"));
            }
        }

        static string WithBookings(AppSession app)
        {
            app.Register("9000000002", name: "Meera Shah", category: "Videographer", qty: 5);
            var meera = app.MemberId("9000000002");
            // Each tuple gives a day of the current month and a shift. Every booking has quantity
            // 1, so none of them fills the member's 5.
            foreach (var (day, shift) in new[] { (12, "Morning"), (14, "Evening"), (20, "Full Day") })
                app.Post(new { srvcID = "F100", eventID = "BOOK_EQUIPMENT", booking_time = "10:00:00", Category = 2, qty = "1", client_name = "Client", Status = "Book", mid = meera,
                    booking_date = new DateTime(DateTime.Today.Year, DateTime.Today.Month, day).ToString("yyyy-MM-dd"), Shift = shift });
            return meera;
        }

        [Fact]
        public void EventsCalender_ColoursTheBookedDaysAndMovesBetweenMonths()
        {
            using (var app = new AppSession())
            {
                // The page reads App.Umid to decide whose bookings it colours.
                App.Umid = WithBookings(app);
                Open(app, new EventsCalender());
                EventSchedule[] Days() => Phone.Screen.Rows(app.Find<ListView>("calender")).Select(c => (EventSchedule)c.BindingContext).ToArray();
                var days = Days();
                Assert.Equal(DateTime.Today.ToString("MMM yyyy"), app.Find<Label>("monthName").Text);
                // Color1 follows the morning shift and Color2 the evening shift: day 12 Morning
                // gives Blue Black, 14 Evening gives Black Blue, 20 Full Day gives Blue Blue, and
                // the unbooked 13 gives Black Black. Index d − 1 maps a day to its row.
                Assert.Equal(new[] { "Blue Black", "Black Blue", "Blue Blue", "Black Black" },
                    new[] { 12, 14, 20, 13 }.Select(d => days[d - 1].Color1 + " " + days[d - 1].Color2));

                app.Tap("Next");
                Assert.Equal(DateTime.Today.AddMonths(1).ToString("MMM yyyy"), app.Find<Label>("monthName").Text);
                Assert.All(Days(), d => Assert.False(d.isMorningShift || d.isEveningShift));
                app.Tap("Prev");
                // Prev returns to the current month and reloads it, so day 12's morning flag is
                // set again.
                Assert.True(Days()[11].isMorningShift);
            }
        }

        [Fact]
        public void MyCalender_BlacksOutTheBookedDates()
        {
            using (var app = new AppSession())
            {
                var meera = WithBookings(app);
                // This page takes the member id through its constructor instead of App.Umid.
                Open(app, new MyCalender(meera));
                var calendar = Assert.IsType<SfCalendar>(((ContentPage)app.Top).Content);
                Assert.Equal(new[] { 12, 14, 20 }.Select(d => new DateTime(DateTime.Today.Year, DateTime.Today.Month, d)), calendar.BlackoutDates);
                Assert.Equal(ViewMode.YearView, calendar.ViewMode);
                Assert.True(calendar.MaxDate > DateTime.Today);
            }
        }

        [Fact]
        public void Calender_BlacksOutTheBookedDatesOfTheMember()
        {
            using (var app = new AppSession())
            {
                App.Umid = WithBookings(app);
                Open(app, new Calender());
                var calendar = Assert.IsType<SfCalendar>(((ContentPage)app.Top).Content);
                Assert.Equal(new[] { 12, 14, 20 }.Select(d => new DateTime(DateTime.Today.Year, DateTime.Today.Month, d)), calendar.BlackoutDates);
                Assert.True(calendar.MaxDate > calendar.MinDate);
            }
        }
    }
}
