/*
 * A page for creating a new booking or editing an existing one, with the mode chosen by the string
 * passed to the constructor. Every server exchange builds a JObject request and hands it to
 * CallService with a tag string. CallService posts it to App.RestUrl and passes the reply text to
 * OnDataReceived, where the tag decides how the reply is handled. The category list and the
 * remaining quantity for a category and date are loaded this way. The remaining figure lands in
 * txtRemaing, and IsValid checks the entered quantity against it. The button text set in the
 * constructor decides whether a submit sends a book request or an update request.
 */
using Newtonsoft.Json.Linq;
using Photographer.Models;
using Syncfusion.SfCalendar.XForms;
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
    public partial class MyDiary : ContentPage
    {
        public string Shift = "";
        public string ShiftName = "";
        /// <summary>
        /// Quantity of the booking being edited, set only in mode "3". It stays 0 otherwise, so
        /// IsValid counts the whole entered quantity as new demand.
        /// </summary>
        int oldqty = 0;
        /// <summary>
        /// Category id of the booking being edited, set only in mode "3" and sent by loadRemaining.
        /// </summary>
        int categoryId;
        /// <summary>
        /// Filled from App.GetBookingList in mode "3". Only its first element is read.
        /// </summary>
        List<BookingList> lstBooking;
        StringBuilder sb;
        public string Date1;
        /// <summary>
        /// Keeps the constructor argument: "1" fixes the date, "3" edits an existing booking, and
        /// any other value books freely from today on.
        /// </summary>
        public string pageMode = "0";
        public string value1;
        public DateTime date1;
        /// <summary>
        /// Id of the booking being edited. It is sent as booking_id in the update request.
        /// </summary>
        public string SrNo;
        OfficeCategoryList ofc;

        /// <summary>
        /// Sets up the controls for one of three modes. In mode "3" an empty App.GetBookingList
        /// makes lstBooking[0] throw. That exception, like any other here, ends setup early and is
        /// shown as a toast with the full exception text.
        /// </summary>
        public MyDiary(string BookingStatus)
        {
            try
            {   


                InitializeComponent();
                pageMode = BookingStatus;

                if (BookingStatus == "1")
                {
                    btnBook.Text = "BOOK";

                    // Rebuilding the DateTime from year, month and day drops the time of day from
                    // App.BookingDate. Setting the minimum and maximum to the same day leaves that
                    // day as the only choice.
                    dtDate.MinimumDate = new DateTime(App.BookingDate.Year, App.BookingDate.Month, App.BookingDate.Day);
                    dtDate.MaximumDate = new DateTime(App.BookingDate.Year, App.BookingDate.Month, App.BookingDate.Day);
                    dtDate.Date = new DateTime(App.BookingDate.Year, App.BookingDate.Month, App.BookingDate.Day);
                    dtDate.TextColor = Color.Black;
                    dtTime.Time = DateTime.Now.TimeOfDay;
                    Category.IsVisible = lblCategory.IsVisible = Remaing.IsVisible = txtRemaing.IsVisible = true;

                }
                else if (BookingStatus == "3")
                {
                    // Edit mode fills every field from the first stored booking and switches the
                    // button to the update path.
                    btnBook.Text = "Update";
                    lstBooking = App.GetBookingList;
                    // Only a minimum is set, so the date can move later than the stored booking
                    // date but not earlier.
                    dtDate.MinimumDate = new DateTime(App.BookingDate.Year, App.BookingDate.Month, App.BookingDate.Day);
                    dtDate.Date = new DateTime(App.BookingDate.Year, App.BookingDate.Month, App.BookingDate.Day);
                    dtTime.Time = lstBooking[0].Time.TimeOfDay;
                    SrNo = lstBooking[0].Id;

                    dtDate.TextColor = Color.Black;
                    txtClientName.Text = lstBooking[0].Name;
                    txtclientaddress.Text = lstBooking[0].Address;
                    txtShiftDescription.Text = lstBooking[0].ShiftDescription;

                    if (!string.IsNullOrWhiteSpace(lstBooking[0].Shift))
                    {
                        PShowCalender.SelectedItem = lstBooking[0].Shift;
                    }
                    txtDescription.Text = lstBooking[0].Description;
                    // Posted to the main thread instead of called directly, so it runs after the
                    // constructor returns and sees categoryId assigned below.
                    Device.BeginInvokeOnMainThread(loadRemaining);

                    if (!string.IsNullOrWhiteSpace(lstBooking[0].Category))
                    {
                        Category.SelectedItem = lstBooking[0].Category;
                        categoryId = lstBooking[0].CategoryId;
                    }
                    // The category picker is hidden in edit mode. The category can't be changed,
                    // and the update request carries no category.
                    lblCategory.IsVisible = false;
                    Category.IsVisible = false;

                    Remaing.IsVisible = txtRemaing.IsVisible = true;
                    txtQty.Text = lstBooking[0].Qty.ToString();
                    // Keeping the original quantity lets IsValid count only the change against the
                    // remaining stock.
                    oldqty = lstBooking[0].Qty;
                }
                else
                {
                    btnBook.Text = "BOOK";
                    dtDate.MinimumDate = DateTime.Now.AddDays(0);
                    dtTime.Time = DateTime.Now.TimeOfDay;
                    dtDate.TextColor = Color.Black;
                    // Fills the category picker. The reply is handled under the
                    // "BindMastersMEMWISE" tag.
                    Device.BeginInvokeOnMainThread(InitMasters);
                    Category.IsVisible = lblCategory.IsVisible = Remaing.IsVisible = txtRemaing.IsVisible = true;

                    ofc = new OfficeCategoryList();
                }

                // Pressing Enter in the name field moves focus to the address field.
                txtClientName.Completed += (sender, e) => { txtclientaddress.Focus(); };
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, ex.ToString(), Android.Widget.ToastLength.Long).Show();
            }
        }


        /// <summary>
        /// Asks for the remaining quantity of categoryId on the picked date. The reply, tagged
        /// "CheckCategoryWiseQty", writes txtRemaing. The returned task isn't awaited.
        /// </summary>
        private void loadRemaining()
        {
            dynamic job = new JObject();
            job["srvcID"] = "F200";
            job["eventID"] = "GET_REMAININGQTYCATEGORYWISE";
            job["Category"] = categoryId;
            job["mid"] = App.Amid;
            job["booking_date"] = dtDate.Date.ToString("yyyy-MM-dd");
            CallService("CheckCategoryWiseQty", job);
        }
        /// <summary>
        /// Requests the category list for App.Amid. CallService handles failures inside its own
        /// task, so this catch only sees errors raised while building the request.
        /// </summary>
        public void InitMasters()
        {
            try
            {

                dynamic job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_MASTERSMEMBERWISE";
                job["mid"] = App.Amid;
                CallService("BindMastersMEMWISE", job);
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline 11", Android.Widget.ToastLength.Long).Show();
            }
        }

        private async void btnMydiary_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BookingDateList());
        }

        /// <summary>
        /// Returns false, after a message, when the client name is blank or the quantity change
        /// exceeds the remaining stock. A blank quantity skips the stock check. Example with oldqty
        /// 5 and new quantity 8: Netrem is 3, so a remaining of 4 passes and a remaining of 2 is
        /// rejected. Example with oldqty 5 and new quantity 3: Netrem is 2 and it is added to the
        /// remaining, so a decrease passes whenever the remaining isn't negative. For a new booking
        /// (oldqty 0) with 10 entered and 6 remaining, 6 &lt; 10 rejects it.
        /// </summary>
        public bool IsValid()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(txtClientName.Text))
                {
                    // The alert isn't awaited, so the method returns false while the dialog is
                    // still showing.
                    DisplayAlert("Alert", "Please Fill Booking Details", "OK");
                    txtClientName.Focus();
                    return false;
                }
                if (!string.IsNullOrWhiteSpace(txtQty.Text))
                {
                    // Text that isn't an integer makes Convert throw. The catch below then shows a
                    // toast and returns false.
                    int totRem = Convert.ToInt32(txtRemaing.Text);
                    int newqty = Convert.ToInt32(txtQty.Text);
                    int Netrem = 0;
                    if (oldqty > newqty)
                    {
                        Netrem = Math.Abs(oldqty - newqty);
                        totRem = totRem + Netrem;
                    }
                    else
                    {
                        Netrem = Math.Abs(newqty - oldqty);
                    }
                    if (totRem < Netrem)
                    {
                        DisplayAlert("Alert", "Please Enter Less Than Remaing Qty", "OK");
                        txtQty.Focus();
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "Please Select the Booking's Date", Android.Widget.ToastLength.Long).Show();
                return false;
            }
        }



        /// <summary>
        /// After validation and a confirmation dialog, sends a book or update request depending on
        /// the button text. The reply is handled in OnDataReceived under "Booking" or
        /// "UpdateBooking".
        /// </summary>
        private async void btnBook_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (IsValid())
                {

                    if (btnBook.Text == "BOOK")
                    {
                        if (await DisplayAlert("Booking", "Confirm Booking?", "Yes", "No") == true)
                        {
                            sb = new StringBuilder();
                            dynamic job = new JObject();
                            job["srvcID"] = "F100";
                            job["eventID"] = "BOOK_EQUIPMENT";
                            job["booking_time"] = dtTime.Time.ToString();
                            // With no category selected, category is null and category.Id throws.
                            // The outer catch turns that into the "Please Select Category" toast.
                            OfficeCategoryList category = (OfficeCategoryList)Category.SelectedItem;
                            job["Category"] = category.Id;

                            job["booking_date"] = dtDate.Date.ToString("yyyy-MM-dd");
                            job["qty"] = txtQty.Text;
                            job["client_name"] = txtClientName.Text;
                            job["client_address"] = txtclientaddress.Text != "" ? txtclientaddress.Text : "";
                            job["shift_description"] = txtShiftDescription.Text != "" ? txtShiftDescription.Text : "";

                            string shiftType = "";
                            try
                            {
                                // A "None" selection is sent as an empty shift. A null
                                // SelectedItem throws on ToString, and the catch also falls back
                                // to an empty shift.
                                shiftType = PShowCalender.SelectedItem.ToString() != "None" ? PShowCalender.SelectedItem.ToString() : "";
                            }
                            catch (Exception)
                            {
                                shiftType = "";
                            }

                            job["Shift"] = shiftType;

                            job["Description"] = txtDescription.Text != "" ? txtDescription.Text : "";
                            job["Status"] = "Book";
                            job["mid"] = App.Amid;
                            // Not awaited. The result appears only through OnDataReceived.
                            CallService("Booking", job);
                        }
                    }
                    else if (btnBook.Text == "Update")
                    {
                        if (await DisplayAlert("Booking", "Do you want to Update?", "Yes", "No") == true)
                        {
                            sb = new StringBuilder();
                            dynamic job = new JObject();
                            job["srvcID"] = "F100";
                            // The update request uses the key "Qty", while the book request uses
                            // "qty". It also carries booking_id but no Category, Status or mid.
                            job["eventID"] = "UPDATE_EQUIPMENT";
                            job["booking_time"] = dtTime.Time.ToString();
                            job["booking_date"] = dtDate.Date.ToString("yyyy-MM-dd");
                            job["Qty"] = txtQty.Text;
                            job["client_name"] = txtClientName.Text;
                            job["client_address"] = txtclientaddress.Text != "" ? txtclientaddress.Text : "";
                            string shiftType = "";
                            try
                            {
                                shiftType = PShowCalender.SelectedItem.ToString() != "None" ? PShowCalender.SelectedItem.ToString() : "";
                            }
                            catch (Exception)
                            {
                                shiftType = "";
                            }
                            job["shift_description"] = txtShiftDescription.Text != "" ? txtShiftDescription.Text : "";
                            job["Shift"] = shiftType;
                            job["Description"] = txtDescription.Text != "" ? txtDescription.Text : "";
                            job["booking_id"] = SrNo;
                            CallService("UpdateBooking", job);
                        }
                    }
                }

            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "Please Select Category", Android.Widget.ToastLength.Long).Show();
            }
        }




        //Connection To Ruuning Server
        public async Task CallService(string CallingPageId, JObject job)
        {

            // When the connection check fails, the method returns before sending, so
            // OnDataReceived isn't called and the page stays unchanged.
            if (!App.CheckConnection())
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
                return;
            }

            try
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(job);
                StringContent content = new StringContent(json, Encoding.UTF8, "text/json");

                // Each call creates its own HttpClient and posts the serialized JSON as
                // "text/json" to App.RestUrl.
                var client = new HttpClient();
                client.BaseAddress = new Uri(App.RestUrl);
                var response = await client.PostAsync(App.RestUrl, content);
                // Reading .Result blocks until the reply body is read. The body is passed on
                // whatever the HTTP status code is.
                string result = response.Content.ReadAsStringAsync().Result;
                OnDataReceived(CallingPageId, result);
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline11 11 ", Android.Widget.ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Parses the reply, which is expected to carry r_code and r_data. Any parse error or
        /// missing key falls into the empty catch at the end, so a malformed reply leaves the page
        /// unchanged without a message.
        /// </summary>
        public async void OnDataReceived(string CallingPageId, Object oj)
        {
            try
            {
                JObject jsonDataObject = JObject.Parse(oj.ToString());
                if (CallingPageId == "Booking")
                {
                    // A booking counts as done only when r_code is "100" and r_data is "Success".
                    // Any other reply shows r_data to the user.
                    if (jsonDataObject["r_code"].ToString() == "100" && jsonDataObject["r_data"].ToString() == "Success")
                    {
                        await DisplayAlert("Booking", "Booking Done Successfully !!!", "OK");
                        await Navigation.PushAsync(new BookingDateList());
                    }
                    else
                    {
                        await DisplayAlert("Alert", jsonDataObject["r_data"].ToString(), "OK");
                    }
                }
                else if (CallingPageId == "UpdateBooking")
                {
                    if (jsonDataObject["r_code"].ToString() == "100")
                    {
                        await DisplayAlert("Booking", "Booking Update Successfully !!!", "OK");
                        // The button text is reset before BookingDateList is pushed on top of this
                        // page.
                        btnBook.Text = "BOOK";
                        await Navigation.PushAsync(new BookingDateList());
                    }
                    else
                    {
                        await DisplayAlert("Alert", jsonDataObject["r_data"].ToString(), "OK");
                    }
                }
                else if (CallingPageId == "BindMastersMEMWISE")
                {
                    if (jsonDataObject["r_code"].ToString() == "100")
                    {
                        List<OfficeCategoryList> categories = new List<OfficeCategoryList>();
                        // r_data holds a JSON string. The first element of its "result" array is
                        // the list of rows, each an array with the id at index 0 and the name at
                        // index 1.
                        JToken[] rows = JObject.Parse(jsonDataObject["r_data"].ToString())["result"][0].ToArray();
                        if (rows.Count() > 0)
                        {
                            for (int i = 0; i < rows.Count(); i++)
                            {
                                #region Category List
                                JToken[] row = rows[i].ToArray();
                                categories.Add(new OfficeCategoryList()
                                {

                                    Id = Int32.Parse(row[0].ToString()),
                                    CategoryName = row[1].ToString(),
                                });
                                #endregion


                            }

                            Category.ItemsSource = categories;

                            // The same list is also stored on App.GetOfcCatList.
                            App.GetOfcCatList = categories;

                        }
                    }
                }
                else if (CallingPageId == "CheckCategoryWiseQty")
                {
                    if (jsonDataObject["r_code"].ToString() == "100")
                    {
                        string jd = jsonDataObject["r_data"][0].ToString();
                        int itotRemain = 0;
                        int idiff = 0;
                        // r_data[0] is a JSON string whose result[0][0][0] holds the total
                        // quantity for the category and date.
                        int totqty = int.Parse(JObject.Parse(jsonDataObject["r_data"][0].ToString())["result"][0][0][0].ToString());
                        int perday = totqty;

                        // r_data[1] holds the booked rows. The first cell of each row is a
                        // quantity, and the quantities are summed into itotRemain.
                        JObject json = JObject.Parse(jsonDataObject["r_data"][1].ToString());


                        // An empty row list prints as "[]", meaning nothing is booked, so the
                        // whole total remains.
                        if (json["result"][0].ToString() == "[]")
                        {
                            itotRemain = 0;
                        }
                        else
                        {
                            JToken[] jqty = json["result"][0].ToArray();
                            if (jqty.Count() > 0)
                            {
                                for (int k = 0; k < jqty.Count(); k++)
                                {
                                    string getqty = jqty[k][0].ToString();
                                    itotRemain = itotRemain + int.Parse(getqty);
                                }
                            }
                        }

                        // Example: a total of 10 with booked rows [3] and [2] gives 10 - 5, so
                        // txtRemaing shows "5".
                        idiff = perday - itotRemain;
                        txtRemaing.Text = idiff.ToString();

                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Refreshes the remaining quantity whenever the date changes. It uses the picked category,
        /// or BookingPage.CategoryId when no category is selected. Any error is ignored silently.
        /// </summary>
        public void dtDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                dynamic job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_REMAININGQTYCATEGORYWISE";
                OfficeCategoryList category = (OfficeCategoryList)Category.SelectedItem;
                if (category == null)
                {
                    job["Category"] = BookingPage.CategoryId;
                    job["mid"] = App.Amid;
                    job["booking_date"] = dtDate.Date.ToString("yyyy-MM-dd");
                    CallService("CheckCategoryWiseQty", job);
                }
                else
                {
                    job["Category"] = category.Id;
                    job["mid"] = App.Amid;
                    job["booking_date"] = dtDate.Date.ToString("yyyy-MM-dd");
                    CallService("CheckCategoryWiseQty", job);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
