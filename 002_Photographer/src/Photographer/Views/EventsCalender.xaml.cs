/*
 * Shows a month grid of one employee's bookings, with each day flagged for morning, evening or
 * full-day shifts. The constructor shows the spinner and starts a POST request built from
 * App.Umid. The JSON reply is turned into the bookingDates list, and BindEvent then builds one
 * EventSchedule per day of the shown month and binds them to the calender view. The next and
 * previous taps rebuild the grid from the month text in monthName, using the bookingDates already
 * loaded without a new request. Every failure path shows the same "system is offline" toast.
 */
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsCalender : ContentPage
    {
        /// <summary>
        /// Per-day cells for the month now shown; replaced on each BindEvent call and used as the
        /// calender's ItemsSource.
        /// </summary>
        List<EventSchedule> lstEvents;
        /// <summary>
        /// Booked dates and shift names from the last reply; null until OnDataReceived runs, and
        /// read by every later month change.
        /// </summary>
        List<BookingDateCal> bookingDates;
        public EventsCalender()
        {
            InitializeComponent();
            // The spinner stays visible until BindEvent finishes or CallService reports a failure.
            Process.IsRunning = true;
            Process.IsVisible = true;
            Init();
        }
        public void Init()
        {
            try
            {
                // The request names a service and an event and carries the user id from App.Umid,
                // which the server uses to pick the bookings.
                dynamic job = new JObject();
                job.srvcID = "F200";
                job.eventID = "GET_BOOKING_DATEEMPWISE";
                job.mid = App.Umid;
                CallService(job);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Stops early with the spinner hidden when App.CheckConnection fails; otherwise it posts
        /// the JSON and passes the raw reply text to OnDataReceived.
        /// </summary>
        public async Task CallService(JObject job)
        {

            if (!App.CheckConnection())
            {
                Process.IsRunning = false;
                Process.IsVisible = false;
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                return;
            }

            try
            {
                var json = JsonConvert.SerializeObject(job);

                HttpContent content = new StringContent(json, Encoding.UTF8, "text/json");
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(App.RestUrl);

                HttpResponseMessage response = await client.PostAsync(App.RestUrl, content);
                string res = response.Content.ReadAsStringAsync().Result;
                OnDataReceived(res);
            }
            catch (Exception ex)
            {
                Process.IsRunning = false;
                Process.IsVisible = false;
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Expects r_code "100" for success, with r_data holding a JSON string whose "result"[0]
        /// children are rows read by position: index 1 is a date and index 2 is a shift name.
        /// </summary>
        public void OnDataReceived(object oj)
        {
            try
            {
                bookingDates = new List<BookingDateCal>();
                DateTime dt;
                JObject joRslt = JObject.Parse(oj.ToString());
                if (joRslt["r_code"].ToString() == "100")
                {
                    var rows = JObject.Parse(joRslt["r_data"].ToString())["result"][0].ToArray();
                    if (rows.Count() > 0)
                    {
                        for (int i = 0; i < rows.Count(); i++)
                        {
                            var row = rows[i].ToArray();
                            // Rows whose date doesn't parse are skipped, so a bad row drops only
                            // that day.
                            if (DateTime.TryParse(row[1].ToString(), out dt))
                            {
                                bookingDates.Add(new BookingDateCal()
                                {
                                    Date = dt,
                                    Shift = row[2].ToString()
                                });
                            }
                        }
                    }
                    BindEvent(DateTime.Now);
                }
                else
                {
                    // On a non-success code, a single entry for today with Shift "0" is stored;
                    // BindEvent treats a first entry of "0" as "no bookings" and marks no day.
                    if (DateTime.TryParse(DateTime.Now.ToString(), out dt))
                    {
                        bookingDates.Add(new BookingDateCal()
                        {
                            Date = dt,
                            Shift = "0"
                        });
                    }
                    BindEvent(DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        private void BindEvent(DateTime date)
        {
            try
            {
                lstEvents = new List<EventSchedule>();

                monthName.Text = date.ToString("MMM yyyy");
                var firstDayOfMonth = new DateTime(date.Year, date.Month, 1);
                // Adding a month to day 1 and stepping back one day gives the month's last day;
                // for a 29-day February the loop runs from day 1 to day 29.
                var lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddDays(-1);

                for (int i = 1; i <= lastDayOfMonth.Day; i++)
                {
                    var day = new DateTime(date.Year, date.Month, i);
                    EventSchedule obj = new EventSchedule();
                    obj.Day = day.Day;
                    obj.isMorningShift = false;
                    obj.isEveningShift = false;
                    obj.isFullday = false;
                    obj.Color1 = "Black";
                    obj.Color2 = "Black";
                    // The check covers both an empty list (a success reply with no rows) and the
                    // "0" placeholder, leaving every day black.
                    if (bookingDates != null && bookingDates.Count > 0 && bookingDates[0].Shift != "0")
                    {
                        foreach (var item in bookingDates)
                        {
                            // Comparing as yyyy-MM-dd strings ignores the time of day. Several
                            // entries for one day add up, so a morning row and an evening row set
                            // both flags, but isFullday stays false.
                            if (day.ToString("yyyy-MM-dd") == item.Date.ToString("yyyy-MM-dd"))
                            {
                                if (item.Shift.ToLower() == "morning")
                                {
                                    obj.isMorningShift = true;
                                    obj.Color1 = "Blue";
                                }
                                else if (item.Shift.ToLower() == "evening")
                                {
                                    obj.isEveningShift = true;
                                    obj.Color2 = "Blue";
                                }
                                else if (item.Shift.ToLower() == "full day")
                                {
                                    // Only a "full day" shift sets isFullday, and it colours both
                                    // halves of the cell.
                                    obj.isMorningShift = true;
                                    obj.isEveningShift = true;
                                    obj.isFullday = true;
                                    obj.Color1 = "Blue";
                                    obj.Color2 = "Blue";
                                }
                            }
                        }

                    }
                    lstEvents.Add(obj);
                }
                // Assigning a new list, rather than changing the old one, is what refreshes the
                // grid.
                calender.ItemsSource = lstEvents;
                Process.IsRunning = false;
                Process.IsVisible = false;
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
        void TapNext_Tapped(object sender, EventArgs e)
        {
            try
            {
                Process.IsRunning = true;
                Process.IsVisible = true;
                // monthName holds "MMM yyyy", so prefixing "1 " parses to the first of the shown
                // month, and AddMonths moves to the next one; for example, "1 Dec" plus a year
                // rolls over to January of the next year.
                var month = DateTime.Parse("1 " + monthName.Text).AddMonths(1);
                BindEvent(month);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        void TapPrev_Tapped(object sender, EventArgs e)
        {
            try
            {
                Process.IsRunning = true;
                Process.IsVisible = true;
                // This mirrors the next-month handler, stepping back one month from the parsed
                // first day.
                var month = DateTime.Parse("1 " + monthName.Text).AddMonths(-1);
                BindEvent(month);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
    }
}
