/*
 * Drives the diary screens end to end through an AppSession: each test signs in, opens My Diary,
 * then taps, types and answers alerts, and checks both the rendered rows and the stored data.
 * WithBooking posts one booking straight to the server and then opens the diary, so the detail,
 * edit, remove and attend tests all start from the same single row. Bookings reads what the list
 * shows rather than what the server holds.
 */
using System;
using System.Linq;
using Photographer.Models;
using Photographer.Views;
using Xamarin.Forms;
using Xunit;

namespace Photographer.Tests
{
    public class DiaryTests
    {
        /// <summary>
        /// A fixed offset from the run day. Formatted as yyyy-MM-dd, it is both the posted booking
        /// date and the date each test expects to see in a row.
        /// </summary>
        static readonly DateTime Day = DateTime.Today.AddDays(3);

        /// <summary>
        /// Casts each rendered row's binding context to BookingList, so the assertions check what
        /// the list displays after its reload.
        /// </summary>
        static BookingList[] Bookings(AppSession app)
            => Phone.Screen.Rows(app.Find<ListView>("lstBookingDateList")).Select(c => (BookingList)c.BindingContext).ToArray();

        /// <summary>The member (quantity 3 of Photographer) with one booking of 2 on Day, booked on the server; the diary open.</summary>
        static AppSession WithBooking()
        {
            var app = new AppSession();
            app.OpenDashboardAs("9876543210");
            // The time 18:30:00 is expected on the details page as "06:30 pm". The quantity of 2
            // matches what the add test books through the form.
            app.Post(new { srvcID = "F100", eventID = "BOOK_EQUIPMENT", booking_time = "18:30:00", Category = 1, booking_date = Day.ToString("yyyy-MM-dd"), qty = "2",
                client_name = "Sharma Wedding", client_address = "Koregaon Park", shift_description = "Reception", Description = "Two cameras", Shift = "Evening", Status = "Book", mid = App.Amid });
            // This must come after the post so that the diary loads with the booking already
            // present, and the returned session sits on the list.
            app.Tap("My Diary");
            return app;
        }

        [Fact]
        public void AddBooking_ChecksTheRemainingQuantityAndListsIt()
        {
            using (var app = new AppSession())
            {
                app.OpenDashboardAs("9876543210");
                app.Tap("My Diary");
                Assert.Equal("No Booking Found !!!", app.Find<Label>("lblNoData").Text);
                app.Tap("Add Booking");
                Assert.Equal(new[] { "Photographer" }, app.Find<Picker>("Category").Items);

                app.Type("txtQty", "1");
                app.Type("txtClientName", "Sharma Wedding");
                // With no date chosen, BOOK is refused with a toast. The toast is recorded in the
                // phone log, not raised as an alert, so Alert() would not see it.
                app.Tap("BOOK");
                Assert.Contains("toast: Please Select the Booking's Date", app.Phone.Log);

                app.Pick("Category", "Photographer");
                Phone.Screen.SetDate("dtDate", Day);
                // Run lets the date-changed work finish. The remaining quantity is then 3, which
                // is the member's full quantity because nothing is booked yet.
                app.Run();
                Assert.Equal("3", app.Find<Entry>("txtRemaing").Text);
                app.Type("txtClientName", "");
                app.Tap("BOOK");
                Assert.Equal("Please Fill Booking Details", app.Alert());
                app.Type("txtClientName", "Sharma Wedding");
                // 5 is more than the remaining 3, so the quantity check rejects it even though
                // every other field is filled.
                app.Type("txtQty", "5");
                app.Tap("BOOK");
                Assert.Equal("Please Enter Less Than Remaing Qty", app.Alert());
                app.Type("txtQty", "2");
                app.Pick("PShowCalender", "Evening");
                app.Tap("BOOK");
                // Alert("Yes") answers the confirmation and returns its text. The following
                // Alert() reads the success message that appears after it.
                Assert.Equal("Confirm Booking?", app.Alert("Yes"));
                Assert.Equal("Booking Done Successfully !!!", app.Alert());

                Assert.IsType<BookingDateList>(app.Top);
                var booking = Assert.Single(Bookings(app));
                Assert.Equal(new[] { "Sharma Wedding", Day.ToString("yyyy-MM-dd"), "Evening", "Photographer", "2" },
                    new[] { booking.Name, booking.BookingDate, booking.Shift, booking.Category, booking.Qty.ToString() });

                app.Tap("Add Booking");
                app.Pick("Category", "Photographer");
                Phone.Screen.SetDate("dtDate", Day);
                app.Run();
                // Reopening the form for the same category and day now shows 1: the 3 available
                // minus the 2 just booked.
                Assert.Equal("1", app.Find<Entry>("txtRemaing").Text);
            }
        }

        [Fact]
        public void ShowDetails_ThenEditAndUpdate()
        {
            using (var app = WithBooking())
            {
                // Rows are counted from 1. Tapping a row raises an options alert rather than
                // opening a page.
                app.TapRow(1);
                Assert.Equal("Choose Options", app.Alert("Show Details"));
                Assert.IsType<BookingPage>(app.Top);
                Assert.Equal(new[] { "Sharma Wedding", "Photographer", Day.ToString("yyyy-MM-dd"), "2", "06:30 pm", "Koregaon Park", "Evening", "Two cameras" },
                    new[] { "lablName", "lblCategory", "lblDate", "lblQty", "lblTime", "lblAddress", "lblShift", "lblDescription" }.Select(n => app.Find<Label>(n).Text));

                app.Tap("EDIT");
                // EDIT reopens the MyDiary booking form, prefilled from the booking, with Update
                // in place of BOOK.
                Assert.IsType<MyDiary>(app.Top);
                Assert.Equal("Sharma Wedding", app.Find<Entry>("txtClientName").Text);
                Assert.Equal("2", app.Find<Entry>("txtQty").Text);
                Assert.Equal("Evening", app.Find<Picker>("PShowCalender").SelectedItem);
                app.Type("txtClientName", "Sharma Reception");
                app.Type("txtQty", "3");
                app.Tap("Update");
                Assert.Equal("Do you want to Update?", app.Alert("Yes"));
                Assert.Equal("Booking Update Successfully !!!", app.Alert());

                // Still exactly one row after the update, so Update replaced the booking instead
                // of adding a second one.
                var booking = Assert.Single(Bookings(app));
                Assert.Equal(new[] { "Sharma Reception", "3" }, new[] { booking.Name, booking.Qty.ToString() });
            }
        }

        [Fact]
        public void Remove_AfterConfirmation()
        {
            using (var app = WithBooking())
            {
                app.TapRow(1);
                app.Alert("Remove");
                // The confirmation text is compared exactly, including its double space.
                Assert.Equal("Are you sure you want to  remove?", app.Alert("Yes"));
                Assert.Equal("Booking Deleted Successfully !!!", app.Alert());
                Assert.Equal("No Booking Found !!!", app.Find<Label>("lblNoData").Text);
                // The count comes back from SQLite as a long, so the expected value is 0L; an int
                // 0 would not compare equal.
                Assert.Equal(0L, app.Sql("SELECT COUNT(*) FROM bookings"));
            }
        }

        [Fact]
        public void Attend_AfterConfirmation_MarksItAndOpensTheDashboard()
        {
            using (var app = WithBooking())
            {
                app.TapRow(1);
                app.Alert("Show Details");
                app.Tap("ATTEND");
                Assert.Equal("Attend Booking?", app.Alert("Yes"));
                Assert.Equal("User Attend Successfully !!!", app.Alert());
                Assert.IsType<DashBoard>(app.Top);
                // Attending only changes the stored status; the single booking row stays in the
                // table.
                Assert.Equal("Attend", app.Sql("SELECT status FROM bookings"));
            }
        }
    }
}
