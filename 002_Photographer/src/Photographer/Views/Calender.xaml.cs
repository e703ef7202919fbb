/*
 * Shows a month calendar of the current user's bookings, with booked days blacked out. The
 * constructor builds the calendar in code and then calls Init, which builds a JSON request and
 * passes it to CallService. CallService posts the request to App.RestUrl and hands the raw
 * response text to OnDataReceived. OnDataReceived parses the booked dates, keeps them in
 * bookingDates and sets them as the calendar's blackout dates. Every failure path shows the same
 * "system is offline" toast.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Android.Widget;

namespace Photographer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Calender : ContentPage
	{
		/// <summary>
		/// Built in code rather than in XAML, and set as the page content in the constructor.
		/// </summary>
		SfCalendar calendar;
		/// <summary>
		/// Filled on each successful response; each entry holds a date and its shift text.
		/// </summary>
		List<BookingDateCal> bookingDates;
		public Calender ()
		{
			InitializeComponent ();
			IsBusy = false;
            calendar = new SfCalendar();
			// Earliest selectable day is the first day of the current month.
			calendar.MinDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
			// Latest selectable day is April 1 of the year six years after the current one.
			calendar.MaxDate = new DateTime(DateTime.Now.Year + 6, 04, 01);
			MonthLabelSettings labelSettings = new MonthLabelSettings();
			labelSettings.DateFormat = "dd";
			labelSettings.DayLabelSize = 10;
			labelSettings.DayFormat = "EEE";
			labelSettings.DayLabelSize = 12;
			calendar.MonthViewSettings = new MonthViewSettings { MonthLabelSettings = labelSettings };
			// Replaces whatever content InitializeComponent loaded from the XAML, so only the
			// calendar is shown.
			this.Content = calendar;
			Init();
		}

        #region --Set-Intial-Propertiesy---
        //  A Json object is created to get the list of booked dates
        public void Init()
        {
            try
            {
                JObject job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_BOOKING_DATEEMPWISE";
                job["mid"] = App.Umid;
                CallService(job);
            }
            catch (Exception ex)
            {
               
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }

        #endregion

        #region --web-Method--
        public async System.Threading.Tasks.Task CallService(JObject job)
        {
            // When there is no connection, the request is skipped and only the toast is shown.
            if (App.CheckConnection())
                try
                {
                    var json = JsonConvert.SerializeObject(job);

                    var content = new StringContent(json, Encoding.UTF8, "text/json");

                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(App.RestUrl);
                    HttpResponseMessage response = await client.PostAsync(App.RestUrl, content);
                    // Blocks on the body read, then passes the whole response text on for parsing.
                    string oj = response.Content.ReadAsStringAsync().Result;

                    OnDataReceived(oj);
                }
                catch (Exception ex) {

                    Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                }
            else
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
        }
        #endregion

        #region --Delegate-for-request--
        public void OnDataReceived(object oj)
        {
            try
            {
                JObject job = JObject.Parse(oj.ToString());
                // Only r_code "100" is handled; any other code leaves the calendar unchanged
                // without a message.
                if (job["r_code"].ToString() == "100")
                {
                    bookingDates = new List<BookingDateCal>();
                    // get the list of booked dates
                    DateTime d;
                    // r_data holds JSON as a string, so it is parsed a second time; the rows are
                    // the children of the first element of "result".
                    JToken[] getBookingDates = JObject.Parse(job["r_data"].ToString())["result"][0].ToArray();
                    for (int i = 0; i < getBookingDates.Count(); i++)
                    {
                        JToken[] getbookings = getBookingDates[i].ToArray();
                        // Each row's second token is the date and its third is the shift; rows
                        // whose date does not parse are skipped.
                        if (DateTime.TryParse(getbookings[1].ToString(), out d))
                        {
                            bookingDates.Add(new BookingDateCal { Date = d,Shift= getbookings[2].ToString() });
                        }
                    }
                    if (bookingDates.Count > 0)
                    {
                        // With no parsed dates, any earlier blackout list is left as it was.
                        calendar.BlackoutDates = bookingDates.Select(b => b.Date).ToList();
                    }
                        
                }
                
            }
            catch (Exception ex)
            {

                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        #endregion

        #region --help-button--
        async void tbiHelp_Clicked(System.Object sender, System.EventArgs e)
        {

            await Navigation.PushAsync(new Help());
        }
        #endregion
    }
}
