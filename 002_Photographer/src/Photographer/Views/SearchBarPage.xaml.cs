/*
 * Lets the user look up items by serial number. The search button copies the entry text into Val
 * and calls Init, which builds a JSON request and posts it through CallService to App.RestUrl. The
 * response text goes to OnDataReceived, which either fills the list and App.GetStolenList or shows
 * the no-data panel. Tapping a row opens ViewMoreDetails for that row's SrNo. Each catch block and
 * the connection check show the same offline toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Photographer.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Android.Widget;
using Android.App;

namespace Photographer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchBarPage : ContentPage
	{
		/// <summary>
		/// Holds the rows from the last successful response; a new list is built on each successful
		/// search.
		/// </summary>
		List<StolenList> stolenItems;
		/// <summary>
		/// Set by btnSearch_Clicked just before Init, which sends it as SrNo.
		/// </summary>
		public string Val;
		
		public SearchBarPage ()
		{
			try
			{
				InitializeComponent();
			}
			catch(Exception ex)
			{
				Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
				return;
			}
		}

		public	void Init()
		{
			try
			{
				var jsonObj = new JObject();
				jsonObj["srvcID"] = "F200";
				jsonObj["eventID"] = "EQUIPMENT_ID_LIKE";
				jsonObj["SrNo"] = Val;

				// CallService is not awaited here, so its failures are caught and toasted inside
				// CallService rather than by this catch.
				CallService("GetNamebyID", jsonObj);
			}
			catch(Exception)
			{
				Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
				return;
			}
		}
		public async Task CallService(string CallingPageId, JObject job)
		{
			if (!App.CheckConnection())
			{
				Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
				return;
			}

			try
			{
				var json = JsonConvert.SerializeObject(job);
				var content = new StringContent(json, Encoding.UTF8, "text/json");
				HttpClient client = new HttpClient();
				client.BaseAddress = new Uri(App.RestUrl);

				// Posts the JSON body to App.RestUrl and passes the raw response text to
				// OnDataReceived.
				var response = await client.PostAsync(App.RestUrl, content);
				string result = response.Content.ReadAsStringAsync().Result;

				OnDataReceived(result);
			}
			catch(Exception)
			{
				Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
			}
		}

		public void OnDataReceived(object oj)
		{
			try
			{
				var jsonObj = JObject.Parse(oj.ToString());
				// Only an r_code of "100" fills the list. Any other value shows the no-data panel,
				// and a missing r_code throws into the catch.
				if (jsonObj["r_code"].ToString() == "100")
				{
					stolenItems = new List<StolenList>();
					// r_data holds JSON text that is parsed a second time. Each row under
					// result[0] is a positional array. For example, ["7","3","Cam","Lens","A1"]
					// gives Id 7, mid 3, Name Cam, Description Lens and SrNo A1.
					var data = JObject.Parse(jsonObj["r_data"].ToString());
					var rows = data["result"][0].ToArray();
					for (int i = 0; i < rows.Count(); i++)
					{
						var row = rows[i].ToArray();
						stolenItems.Add(new StolenList { Id = int.Parse(row[0].ToString()), mid = int.Parse(row[1].ToString()), Name = row[2].ToString(), Description = row[3].ToString(), SrNo=row[4].ToString() });
					}
					lstSellers.ItemsSource = stolenItems;
					// The same list is also shared app-wide through App.GetStolenList.
					App.GetStolenList = stolenItems;
					stNoData.IsVisible = false;
					lstSellers.IsVisible = true;
				}
				else
				{
					lstSellers.ItemsSource = null;
					stNoData.IsVisible = true;
					lstSellers.IsVisible = false;
					lblNoData.Text = "No Stolen Found !!!";
				}
			}
			catch (Exception ex)
			{
				Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
				return;
			}
		}
	

		private async void lstSellers_OnItemTapped(System.Object sender, ItemTappedEventArgs e)
		{
			try
			{
				// A tapped item that is not a StolenList becomes null, so item.SrNo throws and the
				// toast is shown.
				StolenList item = e.Item as StolenList;

				await Navigation.PushAsync(new ViewMoreDetails(item.SrNo));
			}
			catch (Exception ex)
			{
				Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
				return;
			}
		}

		private void btnSearch_Clicked(object sender, EventArgs e)
		{
			try
			{
				// Whitespace-only input counts as empty and triggers the alert instead of a
				// search.
				if (!string.IsNullOrWhiteSpace(txtSerialKey.Text))
				{
					Val = txtSerialKey.Text;
					Init();
				}
				else
				{
					DisplayAlert("Alert", "Please Enter Serial No", "OK");
					txtSerialKey.Focus();
				}
			}
			catch(Exception ex)
			{
				Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
				return;
			}
		}
	}
}
