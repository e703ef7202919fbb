/*
 * Lists a member's booking dates fetched from a REST service and lets the user remove one booking,
 * clear them all or open one in detail. Each action builds a JSON request with a service id and
 * event id, and hands it to CallService together with a tag string. CallService posts the request
 * to App.RestUrl and passes the raw reply to OnDataReceived, which uses the tag to pick how to
 * handle it. A successful delete calls Init again, so the list is reloaded from the server. The
 * lstBooking field is filled by the load branch and read later when a tapped item is opened.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.CustomControl;
using Photographer.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingDateList : ContentPage
    {
        public string Date1;
        public string value1;
        public DateTime date1;
        /// <summary>
        /// Rebuilt on every successful load and bound as the list's ItemsSource; "Show Details"
        /// looks up the tapped booking here.
        /// </summary>
        List<BookingList> lstBooking;
        public BookingDateList()
        {
            InitializeComponent();
            // Init starts the first load without awaiting it, so the page appears before the
            // bookings arrive.
            Init();
        }
        public void Init()
        {
            try
            {
                // Using a dynamic JObject makes each indexer key a property of the posted JSON;
                // "mid" carries App.Amid to identify the member.
                dynamic mInputJson = new JObject();
                mInputJson["srvcID"] = "F200"; // CONSTANT
                mInputJson["eventID"] = "GET_BOOKINGDATE";
                mInputJson["mid"] = App.Amid;
                // The "GetBookingDate" tag selects the load branch in OnDataReceived.
                CallService("GetBookingDate", mInputJson);
            }
            catch (Exception ex)
            {

            }
        }
        public async Task CallService(string CallingPageId, JObject job)
        {
            if (!App.CheckConnection())
            {
                // When the connection check fails, no request is sent and OnDataReceived is not
                // reached, so the list keeps whatever it showed before.
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
                return;
            }
            try
            {
                var mInputString = JsonConvert.SerializeObject(job);
                // The serialized JObject is sent as a UTF-8 body with content type "text/json".
                HttpContent mHttpContentInput = new System.Net.Http.StringContent(mInputString, Encoding.UTF8, "text/json");
                // Create a new client.
                HttpClient mClient = new HttpClient();
                mClient.BaseAddress = new Uri(App.RestUrl);

                // Any failure while posting or reading the reply lands in the catch below and
                // shows the same offline toast.
                var mResult = await mClient.PostAsync(App.RestUrl, mHttpContentInput);
                var responseString = mResult.Content.ReadAsStringAsync().Result;
                // The reply body goes on as a string, still carrying the caller's tag.
                OnDataReceived(CallingPageId, responseString);

            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }
        // The responses are sent back to this function in would be a JSON string. Cast them into a JObject.
        public async void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {
                // The reply is expected to hold "r_code" and "r_data" properties.
                JObject job = JObject.Parse(oj.ToString());
                if (CallingPageId == "GetBookingDate")
                {

                    // Only code "100" fills the list; any other code shows the no-data panel.
                    if (job["r_code"].ToString() == "100")
                    {
                        lstBooking = new List<BookingList>();
                        // r_data is itself a JSON string, so it is parsed a second time;
                        // "result"[0] holds the rows, each row being a positional array.
                        var rows = JObject.Parse(job["r_data"].ToString())["result"][0].ToArray();

                        int count = rows.Count();
                        for (int i = 0; i < count; i++)
                        {
                            // Fields are mapped by position: for an 11-element row, index 0 is
                            // parsed as a DateTime and indexes 9 and 10 as integers. A shorter row
                            // or a bad value throws, and since ItemsSource is set only after the
                            // loop, the old list stays on screen.
                            var row = rows[i].ToArray();
                            lstBooking.Add(new BookingList
                            {
                                Time = DateTime.Parse(row[0].ToString()),
                                BookingDate = row[1].ToString(),
                                Name = row[2].ToString(),
                                Address = row[3].ToString(),
                                ShiftDescription = row[4].ToString(),
                                Shift = row[5].ToString(),
                                Description = row[6].ToString(),
                                Id = row[7].ToString(),
                                Category = row[8].ToString(),
                                CategoryId = Convert.ToInt32(row[9].ToString()),
                                Qty = Convert.ToInt32(row[10].ToString())

                            });
                        }
                        lstBookingDateList.ItemsSource = lstBooking;
                        stNoData.IsVisible = false;
                        lstBookingDateList.IsVisible = true;


                    }
                    else
                    {
                        lstBookingDateList.ItemsSource = null;
                        stNoData.IsVisible = true;
                        lstBookingDateList.IsVisible = false;
                        lblNoData.Text = "No Booking Found !!!";
                    }

                }
                // The tag never changes within a call, so at most one of these branches runs.
                if (CallingPageId == "ClearBookingDate")
                {
                    // Code "101" and any unknown code both show the server's r_data text; only
                    // "100" counts as success.
                    if (job["r_code"].ToString() == "101")
                    {
                        await DisplayAlert("Alert", job["r_data"].ToString(), "Ok");
                    }
                    else if (job["r_code"].ToString() == "100")
                    {
                        await DisplayAlert("Alert", "Booking Deleted Successfully !!!", "OK");
                        // Reloading after success keeps the list in step with the server.
                        Init();
                    }
                    else
                        await DisplayAlert("Alert", job["r_data"].ToString(), "Ok");

                }

                // Handled the same way as clearing all, but for a single booking.
                if (CallingPageId == "PerticularRemoveBookingDate")
                {
                    if (job["r_code"].ToString() == "101")
                    {
                        await DisplayAlert("Alert", job["r_data"].ToString(), "Ok");
                    }
                    else if (job["r_code"].ToString() == "100")
                    {
                        await DisplayAlert("Alert", "Booking Deleted Successfully !!!", "OK");
                        Init();
                    }
                    else
                        await DisplayAlert("Alert", job["r_data"].ToString(), "Ok");

                }
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }

        private async void lstBookingDateList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Pressing Cancel or dismissing the sheet returns a value that matches neither
                // option, so nothing happens.
                var Option = await DisplayActionSheet("Choose Options", "Cancel", "", new string[] { "Remove", "Show Details" });
                if (Option == "Remove")
                {
                    var ans = await DisplayAlert("Alert", "Are you sure you want to  remove?", "Yes", "No");
                    if (ans == true)
                    {
                        var item = e.Item as BookingList;

                        dynamic mInputJson = new JObject();
                        mInputJson["srvcID"] = "F100"; // CONSTANT
                        mInputJson["eventID"] = "PERTICULAREMOVE_BOOKINGDATE";
                        // Only the tapped booking's Id is sent; unlike the other requests, this
                        // one carries no member id.
                        mInputJson["booking_id"] = item.Id;
                        CallService("PerticularRemoveBookingDate", mInputJson);
                    }

                }
                else if (Option == "Show Details")
                {
                    var item = e.Item as BookingList;
                    // Single throws if no booking, or more than one, has this Id; the catch turns
                    // that into a toast.
                    BookingList booking = lstBooking.Single(w => w.Id == item.Id);
                    await Navigation.PushAsync(new BookingPage(booking));
                }
            }
            catch(Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MyDiary("2"));
        }

        private async void tbiClearAll_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Asking for confirmation first means nothing is sent unless the user answers Yes.
                var ans = await DisplayAlert("Alert", "Are you sure you want to  clear all?", "Yes", "No");
                if (ans == true)
                {
                    dynamic mInputJson = new JObject();
                    mInputJson["srvcID"] = "F100"; // CONSTANT
                    mInputJson["eventID"] = "CLEAR_BOOKINGDATE";
                    mInputJson["mid"] = App.Amid;
                    // The "ClearBookingDate" tag routes the reply to the clear branch, which
                    // reloads the list on success.
                    CallService("ClearBookingDate", mInputJson);
                }
            }
            catch(Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }

    }
}
