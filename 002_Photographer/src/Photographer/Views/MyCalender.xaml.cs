/*
 * Shows a Syncfusion calendar page for one identifier and marks the dates already booked for it as
 * blackout dates. The constructor sets the calendar as the page content. Init then sends a
 * GET_BOOKING_DATEEMPWISE request through CallService, which passes the response text to
 * OnDataReceived. That handler parses the booking dates and reads the calendar back from Content,
 * so Content must still hold it. Each failure along the way, including no connection, ends in the
 * same "system is offline" toast.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using Photographer.Views;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Photographer.Views
{
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\MyCalender.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class MyCalender : ContentPage
	{
		public string Date1;
		public string value1;
		public DateTime date1;
		/// <summary>
		/// Booking dates from the last successful response, rebuilt each time r_code is 100.
		/// </summary>
		public List<DateTime> bookingDates;

		public MyCalender(string Id)
		{
			try
			{
				DependencyService.Get<Syncfusion.SfCalendar.XForms.ICalendarDirection>().Forward();
				DependencyService.Get<Syncfusion.SfCalendar.XForms.ICalendarDirection>().Backward();
				InitializeComponent();
				var calendar = new Syncfusion.SfCalendar.XForms.SfCalendar();
				Content = calendar;
				calendar.MinDate = new DateTime(2014, 04, 01);
				// The upper bound moves with the clock: the first of April, six years after the
				// current year.
				calendar.MaxDate = new DateTime(DateTime.Now.Year + 6, 04, 01);
				Content = calendar;
				var monthLabelSettings = new Syncfusion.SfCalendar.XForms.MonthLabelSettings()
				{
					DateFormat = "dd",
					DayFormat = "EEE",
					DayLabelSize = 12,

				};
				var monthViewSettings = new Syncfusion.SfCalendar.XForms.MonthViewSettings()
				{
					CurrentMonthBackgroundColor = Color.White,
					CurrentMonthTextColor = Color.Black,
					DateSelectionColor = Color.FromHex("#ff0000"),
					SelectedDayTextColor = Color.FromHex("#000000"),
					MonthLabelSettings = monthLabelSettings
				};
				calendar.MonthViewSettings = monthViewSettings;
				Content = calendar;
				calendar.ViewMode = Syncfusion.SfCalendar.XForms.ViewMode.YearView;
				Content = calendar;
				calendar.TransitionMode = Syncfusion.SfCalendar.XForms.TransitionMode.Card;
				Content = calendar;
				calendar.ShowInlineEvents = true;
				// Runs only after Content holds the calendar, because OnDataReceived casts Content
				// back to SfCalendar.
				Init(Id);
			}
			catch (Exception ex)
			{
				Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
			}
		}

		public void Init(string Id)
		{
			try
			{

				JObject job = new JObject();
				job["srvcID"] = "F200";
				job["eventID"] = "GET_BOOKING_DATEEMPWISE";
				job["mid"] = Id;

				// CallService is not awaited, so Init returns before the response arrives;
				// CallService handles its own errors.
				CallService(job);
			}
			catch (Exception ex)
			{
				Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
			}

		}

		public async void tbiHomePage_Clicked(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new DashBoard());
		}

		public async Task CallService(JObject job)
		{
			// With no connection nothing is posted and no blackout dates are set.
			if (!(App.CheckConnection()))
			{

				Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
				return;
			}
			try
			{
				var json = JsonConvert.SerializeObject(job);

				HttpContent content = new StringContent(json, Encoding.UTF8, "text/json");

				var client = new HttpClient();

				client.BaseAddress = new Uri(App.RestUrl);

				var result = (await client.PostAsync(App.RestUrl, content)).Content.ReadAsStringAsync().Result;

				OnDataReceived(result);
			}
			catch (Exception ex)
			{
				Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
			}
		}

		public void OnDataReceived(object oj)
		{
			try
			{
				var jsonObject = JObject.Parse(oj.ToString());

				if (jsonObject["r_code"].ToString() == "100")
				{
					bookingDates = new List<DateTime>();
					// r_data holds JSON as a string, so it is parsed a second time; the bookings
					// are the items of the first entry of its result array.
					var bookings = JObject.Parse(jsonObject["r_data"].ToString())["result"][0].ToArray();

					for (int i = 0; i < bookings.Count(); i++)
					{
						// The second value of each booking is read as day/month/year, so text such
						// as 7/3/2020 gives year 2020, month 3, day 7; a non-numeric part makes
						// int.Parse throw, ending in the toast below.
						string[] dateParts = bookings[i].ToArray()[1].ToString().Split('/');

						DateTime date = new DateTime(int.Parse(dateParts[2]), int.Parse(dateParts[1]), int.Parse(dateParts[0]));

						bookingDates.Add(date);
					}

					var calendar = (Syncfusion.SfCalendar.XForms.SfCalendar)Content;

					List<DateTime> dateTimes = new List<DateTime>();

					// With no bookings the calendar is left unchanged.
					if (bookingDates.Count > 0)
					{
						for (int i = 0; i < bookingDates.Count; i++)
						{
							dateTimes.Add(new DateTime(bookingDates[i].Year, bookingDates[i].Month, bookingDates[i].Day));

						}

						calendar.BlackoutDates = dateTimes;

						Content = calendar;
					}
				}
			}
			catch (Exception ex)
			{
				Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
			}
		}

	}
}
