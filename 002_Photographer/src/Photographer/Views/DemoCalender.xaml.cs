/*
 * Shows a month of days with booked and remaining counts for an office category. The constructor
 * sets the month and year pickers, then sends two service requests: one for the category list and
 * one for the calendar. Each request is a JSON object posted by CallService. The caller's key
 * picks the branch of OnDataReceived that handles the response. That branch parses the tabular
 * r_data, fills the shared bookingDates and TotalQty fields, and calls BindEvent to rebuild the
 * day list. The Load button repeats this for the picked category, month and year, and tapping a
 * day that has bookings opens a detail page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemoCalender : ContentPage
    {
        /// <summary>
        /// Month number from 1 to 12 that BindEvent uses to build every date. It is set in the
        /// constructor and refreshed from the picker only on the quantity path of OnDataReceived.
        /// </summary>
        public int mnth;
        List<EventSchedule> lstEvents;
        List<BookingDateCal> bookingDates;
        /// <summary>
        /// Total quantity read from the first result table; each day's unbooked count starts at
        /// this value and is reduced by that day's booking count.
        /// </summary>
        public int TotalQty;
        public int LoaddataAccdCat;
        public bool chckPmnthClck;
        public DemoCalender()
        {
            InitializeComponent();

          
            InitMasters();
            // The picker index is zero-based, so March (month 3) selects index 2. The year is set
            // as a string, so it only selects something if the picker holds string items.
            PMonth.SelectedIndex = DateTime.Now.Month - 1;
            mnth = DateTime.Now.Month;
            PYear.SelectedItem = DateTime.Now.Year.ToString();
            Category.Title = App.Category_Name;
            // Neither request is awaited, so the category response and the calendar response may
            // arrive in either order.
            Get_LoadCalendar();

        }

        /// <summary>
        /// Requests the current month and year, sending App.OfcId as the category rather than a
        /// picker value; the reply is handled by the GET_LOADCALENDAR branch.
        /// </summary>
        public void Get_LoadCalendar()
        {
            try
            {
               
                JObject dataCategory = new JObject();
                dataCategory["srvcID"] = "F200";
                dataCategory["eventID"] = "GET_LOADCALENDAR";
                dataCategory["Category"] = App.OfcId;
                dataCategory["mid"] = App.Umid;
                dataCategory["Year"] = PYear.SelectedItem.ToString();
                dataCategory["Month"] = (PMonth.SelectedIndex + 1).ToString();
                // The returned Task is not awaited, so this catch only covers building the
                // request; failures during the call are handled inside CallService.
                CallService("GET_LOADCALENDAR", dataCategory);
            }
            catch (Exception ex) { Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show(); }
        }

        public void InitMasters()
        {
            try
            {
              
                JObject dataCategory = new JObject();
                dataCategory["srvcID"] = "F200";
                dataCategory["eventID"] = "GET_MASTERSMEMBERWISE";
                dataCategory["mid"] = App.Umid;
                // The routing key differs from the eventID; OnDataReceived matches on this first
                // argument, not on the eventID.
                CallService("BindMastersMEMWISE", dataCategory);
               
              
            }
            catch (Exception ex) { Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show(); }
        }


        /// <summary>
        /// Serializes job, posts it as text/json to App.RestUrl and passes the raw body with
        /// CallingPageId to OnDataReceived. When the connection check fails, nothing is sent and
        /// the spinner is left as it was.
        /// </summary>
        public async Task CallService(string CallingPageId, JObject job)
        {
            if (!App.CheckConnection())
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
            else
            {
                try
                {
                 
                    var json = JsonConvert.SerializeObject(job);
                    var content = new StringContent(json, Encoding.UTF8, "text/json");                    
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(App.RestUrl);                    
                    var response = await client.PostAsync(App.RestUrl, content);
                    // Blocks until the body is read; the HTTP status is not checked, so any body
                    // returned goes straight to parsing.
                    var result = response.Content.ReadAsStringAsync().Result;

                    OnDataReceived(CallingPageId, result);

                }
                catch (Exception ex)
                {
                    Process.IsRunning = false;
                    Process.IsVisible = false;
                    Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                }
            }
        }


        public async void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {
                // Expects an r_code string and an r_data string that itself parses to JSON, whose
                // result property is a list of tables; columns in each row are read by position. A
                // missing key or a bad number throws into the catch below, which hides the
                // spinner.
                JObject jo = JObject.Parse(oj.ToString());

                if (CallingPageId == "BindMastersMEMWISE")
                {
                    // Only r_code "100" counts as success; on anything else the category picker
                    // keeps its previous items.
                    if (jo["r_code"].ToString() == "100")
                    {


                        List<OfficeCategoryList> categories = new List<OfficeCategoryList>();
                        var data = JObject.Parse(jo["r_data"].ToString());
                        var rows = data["result"][0].ToArray();

                        if (rows.Count() > 0)
                        {
                            for (int i = 0; i < rows.Count(); i++)
                            {
                                var row = rows[i].ToArray();
                                categories.Add(new OfficeCategoryList
                                {
                                    Id = int.Parse(row[0].ToString()),
                                    CategoryName = row[1].ToString()
                                });
                            }
                            Category.ItemsSource = categories;
                            // The same list is kept on App so other pages can reuse it.
                            App.GetOfcCatList = categories;
                        }
                    }

                }
                else if (CallingPageId == "GET_REMAINBOOKQTYCATEGORYWISE")
                {
                    bookingDates = new List<Photographer.Models.BookingDateCal>();

                    if (jo["r_code"].ToString() == "100")
                    {
                        // result[0] holds one row whose first column is the total quantity;
                        // result[1] holds one row per booked date, with the date first and the
                        // count second.
                        var totals = JObject.Parse(jo["r_data"].ToString())["result"][0].ToArray();
                        var total = totals[0].ToArray();
                        TotalQty = Convert.ToInt32(total[0].ToString());

                        var data = JObject.Parse(jo["r_data"].ToString());
                        var rows = data["result"][1].ToArray();
                        if (rows.Count() > 0)
                        {
                            for (int i = 0; i < rows.Count(); i++)
                            {
                                var row = rows[i].ToArray();
                                bookingDates.Add(new Photographer.Models.BookingDateCal
                                {
                                    Date = Convert.ToDateTime(row[0].ToString()),
                                    Count = Convert.ToInt32(row[1].ToString())
                                });
                            }
                        }
                        var month = PMonth.SelectedIndex + 1;
                        mnth = month;
                        var yr = PYear.SelectedItem;
                        // For picker index 4 this builds "1/5/" plus the year. Whether that parses
                        // as day-first or month-first depends on the culture, but BindEvent takes
                        // only the year from dt and the month from mnth.
                        var dt = Convert.ToDateTime("1/" + month + "/" + yr);
                        App.GetbookingDates = bookingDates;
                        BindEvent(dt);
                    }
                    else
                    {
                        // On failure a placeholder entry with zero quantity strings is added and
                        // TotalQty is reset, so every day is bound showing 0 unbooked.
                        bookingDates.Add(new Models.BookingDateCal { BookQty = "0", RemaingQty = "0" });
                        mnth = PMonth.SelectedIndex + 1;
                        TotalQty = 0;
                        BindEvent(Convert.ToDateTime("1/" + mnth + "/" + PYear.SelectedItem));
                    }


                }
                else if (CallingPageId == "GET_LOADCALENDAR")
                {
                    // Parses the same way as the quantity branch but binds with DateTime.Now, so
                    // the year is the current one and the month comes from mnth as set in the
                    // constructor.
                    bookingDates = new List<Photographer.Models.BookingDateCal>();
                    if (jo["r_code"].ToString() == "100")
                    {
                        var totals = JObject.Parse(jo["r_data"].ToString())["result"][0].ToArray();
                        var total = totals[0].ToArray();
                        TotalQty = Convert.ToInt32(total[0].ToString());

                        var data = JObject.Parse(jo["r_data"].ToString());
                        var rows = data["result"][1].ToArray();
                        if (rows.Count() > 0)
                        {
                            for (int i = 0; i < rows.Count(); i++)
                            {
                                var row = rows[i].ToArray();
                                bookingDates.Add(new Photographer.Models.BookingDateCal
                                {
                                    Date = Convert.ToDateTime(row[0].ToString()),
                                    Count = Convert.ToInt32(row[1].ToString())
                                });
                            }
                        }
                        App.GetbookingDates = bookingDates;
                        BindEvent(DateTime.Now);
                    }
                    else
                    {
                        // Unlike the quantity branch, TotalQty is not reset here, so it keeps
                        // whatever value it had before.
                        bookingDates.Add(new Models.BookingDateCal { BookQty = "0", RemaingQty = "0" });
                        BindEvent(DateTime.Now);
                    }

                }
            }
            catch (Exception ex) { Process.IsRunning = Process.IsVisible = false; Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show(); }

        }

        /// <summary>
        /// All three pickers must have a selection. DisplayAlert is not awaited, so false is
        /// returned while the alert is still showing.
        /// </summary>
        public bool IsValid()
        {
            try
            {
                if (PYear.SelectedIndex == -1 || Category.SelectedIndex == -1 || PMonth.SelectedIndex == -1)
                {
                    DisplayAlert("Alert", "Please Select Mentionatory Fields", "Ok");
                    PYear.Focus();
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex) { Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show(); return false; }

        }

        private void btnLoad_Clicked(object sender, EventArgs e)
        {
            chckPmnthClck = true;
            Get_BookQty();
        }

        public void Get_BookQty()
        {
            try
            {
                if (IsValid())
                {
                    // The spinner shown here is hidden by BindEvent on success or by the catch
                    // blocks in CallService and OnDataReceived on failure.
                    Process.IsRunning = true;
                    Process.IsVisible = true;                    
                    Get_BookingQty();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex) { Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show(); }
        }

        public void Get_BookingQty()
        {
            try
            {
              
                JObject dataCategory = new JObject();
                dataCategory["srvcID"] = "F200";
                dataCategory["eventID"] = "GET_REMAINBOOKQTYCATEGORYWISE";
                // The cast relies on Category.ItemsSource having been filled with
                // OfficeCategoryList items by the masters response; IsValid has already ensured
                // that an item is selected.
                var cat = (OfficeCategoryList)Category.SelectedItem;
                dataCategory["Category"] = cat.Id;
                dataCategory["mid"] = App.Umid;
                dataCategory["Year"] = PYear.SelectedItem.ToString();
                dataCategory["Month"] = (PMonth.SelectedIndex + 1).ToString();

                CallService("GET_REMAINBOOKQTYCATEGORYWISE", dataCategory);
            }
            catch (Exception ex) { Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show(); }
        }

        /// <summary>
        /// Builds one EventSchedule per day of the month given by date.Year and mnth, and replaces
        /// the list's source with it.
        /// </summary>
        private void BindEvent(DateTime date)
        {
            try
            {
                lstEvents = new List<EventSchedule>();
                var firstDayOfMonth = new DateTime(date.Year, mnth, 1);
                // The first of the next month minus one day gives the month length, for example 29
                // for February in a leap year.
                var lastDay = firstDayOfMonth.AddMonths(1).AddDays(-1);
                for (int i = 1; i <= lastDay.Day; i++)
                {
                    var currentDate = new DateTime(date.Year, mnth, i);
                    EventSchedule availDate = new EventSchedule();
                    availDate.Day = currentDate.Day;
                    availDate.isMorningShift = false;
                    availDate.isEveningShift = false;
                    availDate.isFullday = false;
                    availDate.Color1 = "Black";
                    availDate.Color2 = "Black";
                    availDate.Booked = "0";
                    availDate.UnBooked = TotalQty.ToString();
                    // Dates are compared as yyyy-MM-dd strings, so the time of day is ignored.
                    // With TotalQty 10 and a count of 3 on the 12th, day 12 gets Booked "3",
                    // UnBooked "7" and a Green Color1. If two entries share a date, the later one
                    // wins.
                    foreach (var booking in bookingDates)
                    {
                        int bookQty = booking.Count;
                        if (currentDate.ToString("yyyy-MM-dd") == booking.Date.ToString("yyyy-MM-dd"))
                        {
                            var RemaingQty = TotalQty - bookQty;
                            availDate.Booked = bookQty.ToString();
                            availDate.UnBooked = RemaingQty.ToString();
                            availDate.Color1 = "Green";
                        }
                    }
                    lstEvents.Add(availDate);
                }
                calender.ItemsSource = lstEvents;
                Process.IsRunning = false;
                Process.IsVisible = false;
            }
            catch (Exception ex) { Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show(); }

        }
        /// <summary>
        /// Copies the tapped day's counts to App and rebuilds its date from the pickers' current
        /// values, not from the month that was bound. It stores the picked category name when there
        /// is one and opens the details page only for Green days.
        /// </summary>
        private async void calender_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var item = e.Item as EventSchedule;
                App.Booked = Convert.ToInt32(item.Booked);
                App.UnBooked = Convert.ToInt32(item.UnBooked);
                var yr = PYear.SelectedItem.ToString();
                var month = (PMonth.SelectedIndex + 1).ToString();
                var day = item.Day.ToString();
                // Built as year/month/day, for example day 9 with picker index 4 gives the year
                // followed by "/5/9", which Convert.ToDateTime parses under the current culture.
                var DateSelected = yr + "/" + month + "/" + day;
                item.Date = Convert.ToDateTime(DateSelected);
                var cat = (OfficeCategoryList)Category.SelectedItem;
                if (cat != null)
                {
                    App.Category_Name = cat.CategoryName;
                }
                if (item.Color1 == "Green")
                {
                    await Navigation.PushAsync(new CalenderDetails(item.Date));
                }
            }
            catch (Exception ex) { Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show(); }
        }
       
    }
}
