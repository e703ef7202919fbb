/*
 * Implements a forgot-password screen that checks the entered mobile number and posts a
 * VERIFY_NUMBER request as JSON to App.RestUrl. The submit handler starts CallService without
 * awaiting it, and CallService hands the raw response text to OnDataReceived. A reply code of
 * "100" stores the number in App.Mob and opens the OTP page; any other code shows the reply's
 * r_data in an alert. Exceptions are caught and shown as an Android "system is offline" toast.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgotPassword : ContentPage
	{
		public ForgotPassword()
		{
			InitializeComponent();
			// Pressing Enter in the mobile field moves focus to the submit button.
			txtMobileNo.Completed += (object sender, EventArgs e) => {
				btnSubmit.Focus();
			};
		}
		void TxtPassword1_Completed(object sender, EventArgs e)
		{
			btnSubmit.Focus();
		}
		/// <summary>
		/// Turns four random bytes into a uint and takes it modulo 9000, then adds 1000, giving
		/// 1000 to 9999; for example 12345 % 9000 = 3345, plus 1000 gives 4345.
		/// </summary>
		public int GenerateRandomNo()
		{
			int _min = 1000;
			int _max = 9999;
			using (var _rdm = RandomNumberGenerator.Create())
			{
				byte[] bytes = new byte[4];
				_rdm.GetBytes(bytes);
				return _min + (int)(BitConverter.ToUInt32(bytes, 0) % (uint)(_max - _min + 1));
			}
		}
		private async void btnSubmit_Clicked(object sender, EventArgs e)
		{
			try
			{
				if(!string.IsNullOrWhiteSpace(txtMobileNo.Text))
				{
					// Only the character count is checked here.
					if (txtMobileNo.Text.Length != 10)
					{
						await this.DisplayAlert("Alert", "Please Enter Correct Mobile No", "Ok");
						txtMobileNo.Focus();
					}
					else
					{
						JObject job = new JObject
						{
							["srvcID"] = "F100",
							["eventID"] = "VERIFY_NUMBER",
							["phone"] = txtMobileNo.Text
						};
						// The returned task is discarded, so this handler returns before the reply
						// arrives.
						_ = CallService(job);
					}
				}
				else
				{
					await this.DisplayAlert("Error", "Please Enter the Mobile Numbers ", "Ok");
					txtMobileNo.Focus();
				}
			}
			catch(Exception)
			{
				Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
			}
		}
		public async Task CallService(JObject job)
		{
			if (!App.CheckConnection())
			{
				Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
			}
			else
			{
				try
				{
					var json = JsonConvert.SerializeObject(job);
					var content = new StringContent(json, Encoding.UTF8, "text/json");
					var http = new HttpClient { BaseAddress = new Uri(App.RestUrl) };
					var httpResponse = await http.PostAsync(App.RestUrl, content);

					string dataString = httpResponse.Content.ReadAsStringAsync().Result;

					OnDataReceived(dataString);
				}
				catch (Exception)
				{
					Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
				}
			}


		}

		public async void OnDataReceived(object oj)
		{
			try
			{
				var job = JObject.Parse(oj.ToString());
				// If r_code is absent, the lookup yields null and ToString throws, which ends in
				// the toast.
				if (job["r_code"].ToString() == "100")
				{

					App.Mob = txtMobileNo.Text;
					await this.Navigation.PushAsync(new OTP("1")); //1 -forgot
				}
				else
				{
					await this.DisplayAlert("Alert", job["r_data"].ToString(), "OK");
				}
			}
			catch (Exception)
			{
				Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
			}
		}

	}

}
