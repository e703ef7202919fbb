/*
 * Exercises the member directory: the category list, the members of one category, filtering by
 * category, state and location, searching inside a category, the member card's actions, and the
 * month availability calendar. Each test registers extra members through AppSession.Register, logs
 * in as the main member and moves by tapping list rows. Members returns the names the employee
 * list shows. Some checks read shared state directly, such as App.GetEmpList and the phone's
 * action log, to see what a page loaded or handed to the platform.
 */
using System;
using System.Linq;
using Photographer.Models;
using Photographer.Views;
using Xamarin.Forms;
using Xunit;

namespace Photographer.Tests
{
    public class DirectoryTests
    {
        static string[] Members(AppSession app)
            => Phone.Screen.Rows(app.Find<ListView>("lstEmpDetail")).Select(c => ((EmpDetails)c.BindingContext).Name).ToArray();

        [Fact]
        public void Directory_CategoryListsItsMembers()
        {
            using (var app = new AppSession())
            {
                app.Register("9000000002", name: "Meera Shah", category: "Videographer");
                app.OpenDashboardAs("9876543210");
                app.Tap("Directory");
                Assert.Equal("Photographer", ((OfficeCategoryList)Phone.Screen.Rows(app.Find<ListView>("lstCategory"))[0].BindingContext).CategoryName);
                // Row 2 is the category the registered member joined, which the single-member
                // assertion below confirms.
                app.TapRow(2);
                Assert.IsType<CategoryEmployee>(app.Top);
                // Reads the static list the page loaded, not the rendered rows.
                var meera = Assert.Single(App.GetEmpList);
                Assert.Equal(new[] { "Meera Shah", "Meera Shah Studio", "12 MG Road, Pune", "redStatus.png" }, new[] { meera.Name, meera.CompanyName, meera.Address, meera.LoginStatus });
                Assert.Contains("Meera Shah Studio", Phone.Screen.Show(app.Phone));

                // Back returns to the category list. Row 3 is a category with no registered
                // member, so the empty label shows instead of rows.
                Phone.Screen.Back();
                app.TapRow(3);
                Assert.Equal("No Member Found !!!", app.Find<Label>("lblNoData").Text);
            }
        }

        [Fact]
        public void FilterDirectory_ByCategoryStateAndLocation()
        {
            using (var app = new AppSession())
            {
                app.Register("9000000002", name: "Meera Shah", category: "Videographer", state: "Gujarat", address: "CG Road, Ahmedabad");
                app.Register("9000000003", name: "Arjun Rao", category: "Videographer", state: "Karnataka", address: "Brigade Road, Bengaluru");
                app.OpenDashboardAs("9876543210");
                // With the first state and category rows gone, a picker position no longer equals
                // its id, so a search finds the members only if it sends the stored ids.
                app.Sql("DELETE FROM states WHERE id = 1; DELETE FROM categories WHERE id = 1"); // ids now differ from picker positions
                app.Tap("Directory");
                app.Tap("btnFilterDir");
                app.Pick("PCategory", "Videographer");
                app.Pick("PState", "All State");
                app.Tap("btnSearch");
                Assert.Equal(new[] { "Meera Shah", "Arjun Rao" }, Members(app));

                // Back returns to the filter page, which keeps its picker choices, so each search
                // below changes one field at a time.
                Phone.Screen.Back();
                app.Pick("PCategory", "All Category");
                app.Pick("PState", "Karnataka");
                app.Tap("btnSearch");
                Assert.Equal(new[] { "Arjun Rao" }, Members(app));

                Phone.Screen.Back();
                app.Pick("PState", "All State");
                // The location is matched against part of the address: "Ahmedabad" is found inside
                // "CG Road, Ahmedabad".
                app.Type("txtLocation", "Ahmedabad");
                app.Tap("btnSearch");
                Assert.Equal(new[] { "Meera Shah" }, Members(app));
            }
        }

        [Fact]
        public void Outlets_BeforeLogIn_ListWithoutChatAndCalendar()
        {
            using (var app = new AppSession())
            {
                app.Register("9000000002", name: "Lens Mart", category: "Outlets");
                // No login happens first, so Outlets is reached from the start page and the card
                // runs without a logged-in member.
                app.Tap("Outlets");
                Assert.Equal(new[] { "Lens Mart" }, Members(app));
                app.TapRow(1);
                Assert.IsType<CategoryEmpDetails>(app.Top);
                Assert.Equal("Lens Mart", app.Find<Label>("lblname").Text);
                Assert.False(app.Shows("Chat"));
                Assert.False(app.Shows("ImgCalender"));
            }
        }

        [Fact]
        public void MemberList_SearchByNameAddressOrCompany()
        {
            using (var app = new AppSession())
            {
                app.Register("9000000002", name: "Meera Shah", category: "Videographer", address: "CG Road, Ahmedabad");
                app.Register("9000000003", name: "Arjun Rao", category: "Videographer", address: "Brigade Road, Bengaluru");
                app.OpenDashboardAs("9876543210");
                app.Tap("Directory");
                app.TapRow(2);
                app.Type("SSearchName", "Arjun");
                Assert.Equal(new[] { "Arjun Rao" }, Members(app));
                app.Type("SSearchName", "Ahmedabad");
                Assert.Equal(new[] { "Meera Shah" }, Members(app));
                // Register gives each member a company named after them plus " Studio" (see the
                // card values above), so "Rao Studio" matches only through the company name.
                app.Type("SSearchName", "Rao Studio");
                Assert.Equal(new[] { "Arjun Rao" }, Members(app));
            }
        }

        [Fact]
        public void MemberCard_CallMailLinksChatAndCalendarSetting()
        {
            using (var app = new AppSession())
            {
                app.Register("9000000002", name: "Meera Shah", category: "Videographer");
                app.Register("9000000003", name: "Arjun Rao", category: "Videographer");
                // Turns off the calendar setting for the second member only. His card should hide
                // the calendar icon while the first member's card still shows it.
                app.Post(new { srvcID = "F100", eventID = "UPDATE_SETTINGS", mid = app.MemberId("9000000003"), IsCalender = 0 });
                app.OpenDashboardAs("9876543210");
                app.Tap("Directory");
                app.TapRow(2);
                app.TapRow(1);
                Assert.True(app.Shows("ImgCalender"));
                app.Tap("phone.png");
                app.Tap("mail.png");
                app.Tap("lblWebSite");
                app.Tap("lblAboutUs");
                // Compares only the last four log entries. The call entry prefixes the dialled
                // number with +91, and the website and about-us taps log the same link.
                Assert.Equal(new[] { "call:  +919000000002", "e-mail: to ravi@studio.in, subject From All India Photographers",
                    "link: https://www.ravistudio.in/", "link: https://www.ravistudio.in/" }, app.Phone.Log.Skip(app.Phone.Log.Count - 4));
                app.Tap("Chat.png");
                Assert.IsType<Chat>(app.Top);

                Phone.Screen.Back();
                // Two Backs are needed: one from the chat to the card, and one from the card to
                // the member list.
                Phone.Screen.Back();
                app.TapRow(2);
                Assert.Equal("Arjun Rao", app.Find<Label>("lblname").Text);
                Assert.False(app.Shows("ImgCalender"));
            }
        }

        [Fact]
        public void Availability_MonthOfBookingsLoadAndShiftsOfADay()
        {
            using (var app = new AppSession())
            {
                app.Register("9000000002", name: "Meera Shah", category: "Videographer", qty: 5);
                var meera = app.MemberId("9000000002");
                var today = DateTime.Today;
                // Day 12 exists in every month, so the bookings always land in the current month
                // whichever day the test runs.
                var day = new DateTime(today.Year, today.Month, 12);
                foreach (var shift in new[] { "Morning", "Evening" })
                    app.Post(new { srvcID = "F100", eventID = "BOOK_EQUIPMENT", booking_time = "10:00:00", Category = 2, booking_date = day.ToString("yyyy-MM-dd"),
                        qty = "2", client_name = "Client " + shift, client_address = "Pune", shift_description = "", Description = "", Shift = shift, Status = "Book", mid = meera });
                app.OpenDashboardAs("9876543210");
                app.Tap("Directory");
                app.TapRow(2);
                app.TapRow(1);
                app.Tap("ImgCalender");

                Assert.IsType<DemoCalender>(app.Top);
                var days = Phone.Screen.Rows(app.Find<ListView>("calender")).Select(c => (EventSchedule)c.BindingContext).ToList();
                Assert.Equal(DateTime.DaysInMonth(today.Year, today.Month), days.Count);
                // Index 11 is day 12. Booked is 4 (2 on Morning plus 2 on Evening), unbooked is 5
                // − 4 = 1, and the day is Green. Day 11 has nothing booked: 0, 5, Black.
                Assert.Equal(new[] { "4", "1", "Green" }, new[] { days[11].Booked, days[11].UnBooked, days[11].Color1 });
                Assert.Equal(new[] { "0", "5", "Black" }, new[] { days[10].Booked, days[10].UnBooked, days[10].Color1 });

                app.Tap("btnLoad");
                Assert.Equal("Please Select Mentionatory Fields", app.Alert());
                app.Pick("Category", "Videographer");
                // PMonth items are in month order, so month − 1 is the index. In December,
                // AddMonths(1).Month is 1, which gives index 0 for January.
                app.Pick("PMonth", app.Find<Picker>("PMonth").Items[today.AddMonths(1).Month - 1]);
                app.Tap("btnLoad");
                days = Phone.Screen.Rows(app.Find<ListView>("calender")).Select(c => (EventSchedule)c.BindingContext).ToList();
                Assert.All(days, d => Assert.Equal("0", d.Booked));

                app.Pick("PMonth", app.Find<Picker>("PMonth").Items[today.Month - 1]);
                app.Tap("btnLoad");
                // Row 12 is day 12. Its detail list shows both shifts in the order they were
                // posted.
                app.TapRow(12);
                Assert.IsType<CalenderDetails>(app.Top);
                Assert.Equal(new[] { "Morning", "Evening" }, Phone.Screen.Rows(app.Find<ListView>("BookShiftList")).Select(c => ((BookingDateCal)c.BindingContext).Shift));

                Phone.Screen.Back();
                app.Sql("DROP TABLE bookings"); // the server now fails to answer
                // Picks February unless the current month is February, in which case it picks
                // March, so the loaded month always differs from the current one.
                var other = today.Month == 2 ? 3 : 2;
                app.Pick("PMonth", app.Find<Picker>("PMonth").Items[other - 1]);
                app.Tap("btnLoad");
                days = Phone.Screen.Rows(app.Find<ListView>("calender")).Select(c => (EventSchedule)c.BindingContext).ToList();
                // Even when the request fails, the page builds a full month of rows for the chosen
                // month, with every count left at 0.
                Assert.Equal(DateTime.DaysInMonth(today.Year, other), days.Count);
                Assert.All(days, d => Assert.Equal("0", d.UnBooked));
            }
        }
    }
}
