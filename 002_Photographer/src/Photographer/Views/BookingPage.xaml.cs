/*
 * Shows one booking's details, lets the user mark it attended through a JSON POST, and navigates
 * to other pages. The booking constructor copies a BookingList into the labels and keeps its Id
 * and CategoryId. The attend handler builds a request from label text and CategoryId; CallService
 * posts it and hands the reply text to OnDataReceived, which checks r_code. The edit handler
 * rebuilds a BookingList from the labels, stores it with the date on App, then opens MyDiary with
 * "3".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Photographer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Android.Widget;
using Android.App;


namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingPage : ContentPage
    {
        /// <summary>
        /// Only the edit handler fills this, with a fresh one-item list each time.
        /// </summary>
        List<BookingList> lstBooking;
        public string SrNo = "";
        /// <summary>
        /// Static, so every BookingPage shares it and the most recently constructed booking's value
        /// is what attend and edit read.
        /// </summary>
        public static string CategoryId = "";
        public string value1;
        public string BookDate;
        /// <summary>
        /// SrNo stays empty here and CategoryId keeps whatever an earlier page set.
        /// </summary>
        public BookingPage()
        {
            InitializeComponent();
        }
        public BookingPage(BookingList booking)
        {
            try
            {
                InitializeComponent();
                SrNo = booking.Id;
                lablName.Text = booking.Name;
                BookDate = booking.BookingDate;
                lblDate.Text = booking.BookingDate;
                // The format gives 12-hour time with AM/PM, for example 14:05 becomes "02:05 PM".
                // The edit handler parses this text back.
                lblTime.Text = booking.Time.ToString("hh:mm tt");
                lblAddress.Text = booking.Address;
                lblShift.Text = booking.Shift;
                lblDescription.Text = booking.Description;
                lblShiftDescription.Text = booking.ShiftDescription;
                lblCategory.Text = booking.Category;
                lblQty.Text = booking.Qty.ToString();
                // Kept as text here; the edit handler turns it back into an int with
                // Convert.ToInt32.
                CategoryId = booking.CategoryId.ToString();

            }
            catch (Exception ex)
            {

            }
        }

        public async Task CallService(string CallingPageId, JObject job)
        {
            // When the check fails, only the toast is shown and no request is sent.
            if (!App.CheckConnection())
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
            else
            {
                try
                {
                    var json = JsonConvert.SerializeObject(job);
                    // The body is the serialized JObject, sent as UTF-8 with media type text/json.
                    var content = new StringContent(json, Encoding.UTF8, "text/json");
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(App.RestUrl);
                    var response = await client.PostAsync(App.RestUrl, content);
                    // The reply body is passed on whatever the status code, so OnDataReceived
                    // decides success from its contents.
                    string jsonResult = response.Content.ReadAsStringAsync().Result;
                    OnDataReceived(CallingPageId, jsonResult);
                }
                catch (Exception e)
                {
                    Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();


                }
            }

        }

        /// <summary>
        /// Only the "Attend" id is acted on. A reply that is not JSON or lacks r_code or r_data
        /// throws and falls into the toast below.
        /// </summary>
        public async void OnDataReceived(string CallingPageId, object result)
        {
            try
            {
                JObject job = JObject.Parse(result.ToString());
                if (CallingPageId == "Attend")
                {
                    // "100" is the success code; any other value shows the server's r_data text.
                    if (job["r_code"].ToString() == "100")
                    {
                        await DisplayAlert("Attend", "User Attend Successfully !!!", "OK");
                        await Navigation.PushAsync(new DashBoard());
                    }
                    else
                    {
                        await DisplayAlert("Alert", job["r_data"].ToString(), "OK");


                    }
                }


            }

            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();

            }



        }


        private async void btnAttend_Clicked(object sender, EventArgs e)
        {
            try
            {
                // DisplayAlert yields true only when "Yes" is tapped.
                if (await DisplayAlert("Booking", "Attend Booking?", "Yes", "No"))
                {
                    JObject job = new JObject();
                    job["srvcID"] = "F100";
                    job["eventID"] = "ATTEND";
                    job["client_name"] = lablName.Text;
                    // The label is parsed with the current culture and only its date part is sent,
                    // as yyyy-MM-dd.
                    var date = DateTime.Parse(lblDate.Text);
                    job["date"] = date.Date.ToString("yyyy-MM-dd");
                    job["category_id"] = CategoryId;
                    job["Status"] = "Attend";
                    // Not awaited, so this handler returns at once; failures inside the call go to
                    // CallService's and OnDataReceived's own handlers.
                    CallService("Attend", job);
                }
            }

            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }

        private async void btnCancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MyDiary("2"));

        }

        private async void tbiHomePage_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DashBoard());
        }

        private async void tbiEdit_Clicked(object sender, EventArgs e)
        {
            try
            {
                lstBooking = new List<BookingList>();

                // Time and Qty are parsed back from the label text, so values that no longer parse
                // throw and the navigation is skipped.
                lstBooking.Add(new BookingList()
                {
                    Time = DateTime.Parse(lblTime.Text),
                    BookingDate = lblDate.Text,
                    Name = lablName.Text,
                    Address = lblAddress.Text,
                    ShiftDescription = lblShiftDescription.Text,
                    Shift = lblShift.Text,
                    Description = lblDescription.Text,
                    Id = SrNo,
                    CategoryId = Convert.ToInt32(CategoryId),
                    Category = lblCategory.Text,
                    Qty = Convert.ToInt32(lblQty.Text)
                });
                // Both App values are set before the push, so they are in place when MyDiary is
                // constructed.
                App.BookingDate = Convert.ToDateTime(lblDate.Text);
                App.GetBookingList = lstBooking;
                await Navigation.PushAsync(new MyDiary("3"));
            }
            catch (Exception ex)
            {
                
            }
        }
    }
}
