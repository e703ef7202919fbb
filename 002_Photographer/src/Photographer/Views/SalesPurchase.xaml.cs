/*
 * Loads, searches and saves sales and purchase descriptions on a two-tab page by exchanging JSON
 * with a remote service. Each request is a JObject holding a service id, an event id and App.Amid,
 * passed to CallService together with a tag string. CallService posts it and hands the reply text
 * to OnDataReceived, which picks a branch by that tag and by the reply's r_code to fill a list,
 * show an empty-state panel or show an alert. Fetched lists are also kept on App so the search
 * boxes can filter them locally, and a successful save reloads the matching list.
 */
using Photographer.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using Photographer.Models;
using Android.Widget;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesPurchase : TabbedPage
    {
        SalesPurchaseViewModel viewModel;
        /// <summary>
        /// Sent as the image field of a sales save request; the purchase save request carries no
        /// image.
        /// </summary>
        public string ImgBase64;
        public SalesPurchase()
        {

            InitializeComponent();
            // Both fetches start without being awaited, so their replies may arrive in either
            // order; each reply only touches its own tab's controls.
            InitSales();
            InitPurchase();
            txtSDescription.Focus();
        }
        public void InitSales()
        {
            // The call is not awaited, so this catch sees only errors raised before the request
            // starts; later failures are handled by CallService's own catch.
            try
            {
                dynamic json = new JObject();
                json["srvcID"] = "F200";
                json["eventID"] = "GET_SALESDESCRIPTION";
                json["mid"] = App.Amid;
                CallService("Get_SalesDesc", json);


            }
            catch (Exception e)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
        public void InitPurchase()
        {
            try
            {
                dynamic json = new JObject();
                json["srvcID"] = "F200";
                json["eventID"] = "GET_PURCHASEDESCRIPTION";
                json["mid"] = App.Amid;
                CallService("Get_PurchaseDesc", json);


            }
            catch (Exception e)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
        /// <summary>
        /// Each call builds its own HttpClient, posts the serialized request, reads the whole reply
        /// as text and passes it on with the caller's tag, which is the only thing telling
        /// OnDataReceived how to read it.
        /// </summary>
        public async Task CallService(string CallingPageId, JObject job)
        {
            // With no connection the method returns before building a request, so OnDataReceived
            // is not called and the page keeps whatever it showed.
            if (App.CheckConnection() == false)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                return;
            }
            try
            {
                var body = JsonConvert.SerializeObject(job);

                // The body goes out as UTF-8 with the media type "text/json".
                var contents = new StringContent(body, Encoding.UTF8, "text/json");
                HttpClient httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(App.RestUrl);

                var postResult = await httpClient.PostAsync(App.RestUrl, contents);

                var str = postResult.Content.ReadAsStringAsync().Result;
                // The raw reply string is passed as an object; OnDataReceived turns it back into
                // text with ToString before parsing.
                OnDataReceived(CallingPageId, str);

            }
            catch (Exception c)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
        /// <summary>
        /// Every branch expects a JSON object with r_code and r_data; a reply that is not JSON,
        /// lacks these keys or has a malformed row throws and ends in the offline toast.
        /// </summary>
        public void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {


                JObject data = JObject.Parse(oj.ToString());

                if (CallingPageId == "Get_SalesDesc")
                {
                    // For a fetch, "100" is the only success code; any other code hides the list
                    // and shows the no-data panel.
                    if (data["r_code"].ToString() == "100")
                    {


                        sales = new List<SalesPurchaseList>();

                        // r_data holds a second JSON document as a string, so it is parsed again;
                        // element 1 of its result array holds the rows.
                        JObject joResponse = JObject.Parse(data["r_data"].ToString());
                        var rows = joResponse["result"][1].ToArray();


                        // When the code is 100 but no rows arrive, the list view, the panels and
                        // the App copy are left as they were, while the local field already points
                        // to the new empty list.
                        if (rows.Count() > 0)
                        {

                            for (int i = 0; i < rows.Count(); i++)
                            {
                                // Each row is read by position: id, description, date, time. For
                                // example, a row ["7","Lens hire","a","b"] becomes Id 7 with
                                // Description "Lens hire"; an id that is not an integer makes
                                // int.Parse throw.
                                var row = rows[i].ToArray();
                                sales.Add(new SalesPurchaseList()
                                {

                                    Id = int.Parse(row[0].ToString()),
                                    Description = row[1].ToString(),
                                    Date = row[2].ToString(),
                                    Time = row[3].ToString(),
                                });


                            }
                            SDescription.ItemsSource = sales;
                            // This copy is what SSearchDesc_TextChanged filters, so searches only
                            // see rows from the latest non-empty fetch.
                            App.GetSalesPurchaseList = sales;
                            satNoData.IsVisible = false;
                            SDescription.IsVisible = true;



                        }

                    }
                    else
                    {
                        satNoData.IsVisible = true;
                        SDescription.IsVisible = false;
                        lblNoSalesData.Text = "No Sales Found !!!";
                    }
                }
                // This check opens a new if chain, so the save and remove branches below are its
                // else-if arms and are tested only when the tag is not "Get_PurchaseDesc".
                if (CallingPageId == "Get_PurchaseDesc")
                {
                    if (data["r_code"].ToString() == "100")
                    {


                        purchases = new List<PurchaseList>();

                        JObject joResponse = JObject.Parse(data["r_data"].ToString());
                        var rows = joResponse["result"][1].ToArray();


                        if (rows.Count() > 0)
                        {

                            for (int i = 0; i < rows.Count(); i++)
                            {
                                var row = rows[i].ToArray();
                                purchases.Add(new PurchaseList()
                                {

                                    Id = int.Parse(row[0].ToString()),
                                    Description = row[1].ToString(),
                                    Date = row[2].ToString(),
                                    Time = row[3].ToString(),
                                });


                            }
                            PDescription.ItemsSource = purchases;
                            App.GetPurchaseList = purchases;
                            stNoData.IsVisible = false;
                            PDescription.IsVisible = true;


                        }

                    }

                    else
                    {
                        stNoData.IsVisible = true;
                        PDescription.IsVisible = false;
                        lblNoData.Text = "No Puchase Found !!!";
                    }
                }
                else if (CallingPageId == "Save_SalesDesc")
                {
                    // Saves use three outcomes: "101" shows the server's message, "100" with
                    // r_data "Success" counts as saved, and anything else also shows r_data.
                    if (data["r_code"].ToString() == "101")
                    {
                        DisplayAlert("Alert", data["r_data"].ToString(), "Ok");
                    }
                    else if (data["r_code"].ToString() == "100" && data["r_data"].ToString() == "Success")
                    {
                        DisplayAlert("Sales", "Sales Saved Successfully !!!", "Ok");
                        // Reloading refreshes both the list view and the App copy used by search
                        // before the entry box is cleared for the next description.
                        InitSales();
                        txtSDescription.Text = "";
                        txtSDescription.Focus();

                    }
                    else
                    {
                        DisplayAlert("Alert", data["r_data"].ToString(), "Ok");
                    }
                }
                else if (CallingPageId == "Save_PurchaseDesc")
                {
                    if (data["r_code"].ToString() == "101")
                    {
                        DisplayAlert("Alert", data["r_data"].ToString(), "Ok");
                    }
                    else if (data["r_code"].ToString() == "100" && data["r_data"].ToString() == "Success")
                    {
                        DisplayAlert("Purchase", "Purchase Saved Successfully !!!", "Ok");
                        InitPurchase();
                        txtPDescription.Text = "";
                        txtPDescription.Focus();

                    }
                    else
                    {
                        DisplayAlert("Alert", data["r_data"].ToString(), "Ok");
                    }
                }
                else if (CallingPageId == "Remove_SalesDesc")
                {
                    if (data["r_code"].ToString() == "101")
                    {
                        DisplayAlert("Alert", data["r_data"].ToString(), "Ok");
                    }
                    else if (data["r_code"].ToString() == "100")
                    {
                        DisplayAlert("Sales Purchase", "Sale Deleted Successfully !!!", "Ok");
                        InitSales();
                        txtSDescription.Focus();
                    }
                    else
                    {
                        DisplayAlert("Alert", data["r_data"].ToString(), "Ok");
                    }
                }
                else if (CallingPageId == "Remove_PurchaseDesc")
                {
                    if (data["r_code"].ToString() == "101")
                    {
                        DisplayAlert("Alert", data["r_data"].ToString(), "Ok");
                    }
                    else if (data["r_code"].ToString() == "100")
                    {
                        DisplayAlert("Sales Purchase", "Purchase Deleted Successfully !!!", "Ok");
                        InitPurchase();
                        txtPDescription.Focus();
                    }
                    else
                    {
                        DisplayAlert("Alert", data["r_data"].ToString(), "Ok");
                    }
                }
            }
            catch (Exception e)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        private async void SDescription_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Tapping a row opens a fresh SalesPurchase page, which runs both fetches again in
                // its constructor.
                await Navigation.PushAsync(new SalesPurchase());

            }
            catch (System.Exception B)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
       
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A blank or whitespace-only description is stopped here, so no request is sent
                // and focus returns to the box.
                if (string.IsNullOrWhiteSpace(txtSDescription.Text))
                { await DisplayAlert("Sales", "Please Enter Description", "OK");txtSDescription.Focus(); return; }
                


                dynamic json = new JObject();
                json["srvcID"] = "F100";
                json["eventID"] = "SAVE_SALESDESCRIPTION";
                json["Description"] = txtSDescription.Text;
                json["mid"] = App.Amid;
                json["Type"] = "Sales";
                json["image"] = ImgBase64;

                // The tag routes the reply to the "Save_SalesDesc" branch of OnDataReceived.
                CallService("Save_SalesDesc", json);
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Copies the stream from its current position to its end into memory and returns it as
        /// Base64; every 3 input bytes become 4 characters, so 3 bytes give a 4-character string.
        /// The input stream is not disposed here.
        /// </summary>
        public static string StreamToBase64String(Stream input)
        {
            // Save it to memory
            using (var mStream = new MemoryStream())
            {
                input.CopyTo(mStream);
                // Convert to a base64 string
                string base64 = System.Convert.ToBase64String(mStream.ToArray());
                return base64;
            }
        }
        private async void TapGestureRecognizer1_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                // Same check as the sales tab, applied to the purchase entry box.
                if (string.IsNullOrWhiteSpace(txtPDescription.Text))
                {await DisplayAlert("Purchase", "Please Enter Description", "OK");txtPDescription.Focus();return; }
               

                dynamic json = new JObject();
                json["srvcID"] = "F100";
                json["eventID"] = "SAVE_PURCHASEDESCRIPTION";               
                json["mid"] = App.Amid;
                json["Description"] = txtPDescription.Text;
                json["Type"] = "Purchase";
               
                // The tag routes the reply to the "Save_PurchaseDesc" branch of OnDataReceived.
                CallService("Save_PurchaseDesc", json);
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }



        /// <summary>
        /// Both lists are replaced on each successful fetch and again on each search keystroke.
        /// </summary>
        List<SalesPurchaseList> sales = new List<SalesPurchaseList>();
        List<PurchaseList> purchases = new List<PurchaseList>();
        public string stream = "";

        private void SSearchDesc_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Each keystroke starts from a fresh copy of the App list, so narrowing and
                // widening the search both work; if no fetch has stored a list yet, ToList throws
                // and the offline toast appears.
                sales = App.GetSalesPurchaseList.ToList();
                var keyword = SSearchDesc.Text;
                SDescription.BeginRefresh();

                if (string.IsNullOrWhiteSpace(keyword))
                {
                    SDescription.ItemsSource = sales;
                }
                else
                {

                    // Matching ignores case by lowering both sides, so the keyword "LENS" matches
                    // "Lens hire"; the Where result is lazy and is enumerated by the list view.
                    SDescription.ItemsSource = sales.Where(i => i.Description.ToLower().Contains(keyword.ToLower()));
                }

                // BeginRefresh and EndRefresh bracket the swap of ItemsSource so the list shows
                // its refresh state during it.
                SDescription.EndRefresh();
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        private void PSearchDesc_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Mirrors the sales search: copy from App, show everything for a blank keyword,
                // otherwise keep rows whose description contains it, ignoring case.
                purchases = App.GetPurchaseList.ToList();
                var keyword = PSearchDesc.Text;
                
                PDescription.BeginRefresh();

                if (string.IsNullOrWhiteSpace(keyword))
                {
                    PDescription.ItemsSource = purchases;
                }
                else
                {

                    PDescription.ItemsSource = purchases.Where(i => i.Description.ToLower().Contains(keyword.ToLower()));
                }

                PDescription.EndRefresh();
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
    }
}
