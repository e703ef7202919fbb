/*
 * Shows the bookings for one calendar day. The constructor stores the chosen date, Init fills the
 * header labels from values held on App, and BindBookShift asks the server for that day's shifts.
 * CallService posts the request as JSON to App.RestUrl and hands the reply text to OnDataReceived,
 * which turns each returned row into a BookingDateCal and binds the list to BookShiftList. Each
 * stage catches its own exceptions and shows the same offline toast, and since ItemsSource is set
 * only at the end, a failure leaves the list as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalenderDetails : ContentPage
    {
        DateTime dtDate;
        List<BookingDateCal> bookingDates;

        public CalenderDetails(DateTime Date1)
        {
            InitializeComponent();
            // dtDate must be set before Init runs, because both the date label and the request
            // read it.
            dtDate = Date1;
            Init();
        }

        public void Init() {
            try
            {
                this.lblCategories.Text = App.Category_Name;
                // The label shows the date day first, while BindBookShift sends the same date to
                // the server year first.
                this.lblDate.Text = dtDate.Date.ToString("dd/MM/yyyy");
                this.lblFree.Text = App.UnBooked.ToString();
                this.lblBooked.Text = App.Booked.ToString();
                BindBookShift();
            }
            catch (Exception)
            {


                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }

        }

        public void BindBookShift() {

            try
            {
                dynamic job = new JObject();

                job["srvcID"] = "F200";
                job["eventID"] = "BIND_SHIFTBOOKWISE";
                job["booking_date"] = dtDate.Date.ToString("yyyy/MM/dd");
                job["mid"] = App.Umid;
                // CallService is not awaited, so Init returns before the reply arrives and the
                // list fills in later.
                CallService(job);
            }
            catch (Exception)
            {

                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
 

        }


        public async Task CallService(JObject job)
        {
            // Without a connection no request is sent and the list stays empty.
            if (!App.CheckConnection())
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();

                return;
            }

            try
            {
                var json = JsonConvert.SerializeObject(job);
                var content = new StringContent(json, Encoding.UTF8, "text/json");
                var client = new HttpClient();
                client.BaseAddress = new Uri(App.RestUrl);
                var response = await client.PostAsync(App.RestUrl, content);
                // The reply body is read whole as text, whatever the HTTP status, and is parsed
                // only in OnDataReceived.
                var returnValues = response.Content.ReadAsStringAsync().Result;

                OnDataReceived(returnValues);
            }
            catch (Exception)
            {
                    Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }


        }


        public void OnDataReceived(object oj)
        {

            try
            {
                var output = JObject.Parse(oj.ToString());
                var r_code = output["r_code"];

                // Any other code leaves the list unchanged and shows no message.
                if (r_code.ToString() == "100")
                {
                    List<BookingDateCal> datas = new List<BookingDateCal>();

                    // r_data holds a JSON string that has to be parsed a second time, and the
                    // shift rows are the second element of its result array.
                    var record = JObject.Parse(output["r_data"].ToString())["result"][1];
                    var records = record.ToArray();
                    for (int i = 0; i < records.Count(); i++)
                    {
                        var rowresults = records[i].ToArray();
                        var booking = new BookingDateCal();
                        // Each row is read by position, with the first value as the numeric Id and
                        // the second as the Shift text; a first value that is not a number throws
                        // and ends in the toast.
                        booking.Id = int.Parse(rowresults[0].ToString());
                        booking.Shift = rowresults[1].ToString();
                        
                        datas.Add(booking);
                    }

                    BookShiftList.ItemsSource = datas;
                }
            }
            catch (Exception)
            {


                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }


        }


    }
}
