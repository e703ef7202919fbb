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
		public List<DateTime> bookingDates;

		public MyCalender(string Id)
		{
			try
			{
				DependencyService.Get<Syncfusion.SfCalendar.XForms.ICalendarDirection>().Forward();
				DependencyService.Get<Syncfusion.SfCalendar.XForms.ICalendarDirection>().Backward();
				InitializeComponent();
				var Calender = new Syncfusion.SfCalendar.XForms.SfCalendar();
				Content = Calender;
				Calender.MinDate = new DateTime(2014, 04, 01);
				Calender.MaxDate = new DateTime(DateTime.Now.Year + 6, 04, 01);
				Content = Calender;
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
				Calender.MonthViewSettings = monthViewSettings;
				Content = Calender;
				Calender.ViewMode = Syncfusion.SfCalendar.XForms.ViewMode.YearView;
				Content = Calender;
				Calender.TransitionMode = Syncfusion.SfCalendar.XForms.TransitionMode.Card;
				Content = Calender;
				Calender.ShowInlineEvents = true;
				Init(Id);
			}
			catch (Exception ex)
			{
				var toast = Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long);
				toast.Show();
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

				CallService(job);
			}
			catch (Exception ex)
			{
				var toast = Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long);
				toast.Show();
			}

		}

		public async void tbiHomePage_Clicked(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new DashBoard());
		}

		public async Task CallService(JObject job)
		{
			if (!(App.CheckConnection()))
			{

				var toast = Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long);
				toast.Show();
				return;
			}
			try
			{
				var response = JsonConvert.SerializeObject(job);

				HttpContent PostContent = new StringContent(response, Encoding.UTF8, "text/json");

				var client = new HttpClient();

				client.BaseAddress = new Uri(App.RestUrl);

				var uri = string.Format(App.RestUrl);

				var result = (await client.PostAsync(uri, PostContent)).Content.ReadAsStringAsync().Result;

				OnDataReceived(result);
			}
			catch (Exception ex)
			{
				var toast = Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long);
				toast.Show();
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
					var title = JObject.Parse(jsonObject["r_data"].ToString())["result"][0].ToArray();

					for (int i = 0; i < title.Count(); i++)
					{
						string[] a1 = title[i].ToArray()[1].ToString().Split('/');

						DateTime _d = new DateTime(int.Parse(a1[2]), int.Parse(a1[1]), int.Parse(a1[0]));

						bookingDates.Add(_d);
					}

					var Calender = (Syncfusion.SfCalendar.XForms.SfCalendar)Content;

					List<DateTime> dateTimes = new List<DateTime>();

					if (bookingDates.Count > 0)
					{
						for (int i = 0; i < bookingDates.Count; i++)
						{
							dateTimes.Add(new DateTime(bookingDates[i].Year, bookingDates[i].Month, bookingDates[i].Day));

						}

						Calender.BlackoutDates = dateTimes;

						Content = Calender;
					}
				}
			}
			catch (Exception ex)
			{
				var toast = Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Long);
				toast.Show();
			}
		}

	}
}
