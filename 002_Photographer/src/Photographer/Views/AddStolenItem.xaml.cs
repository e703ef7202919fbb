/*
 * Shows a list of stolen items fetched from a REST service, or a no-data panel when there are
 * none. The constructor calls Init, which builds a JSON request carrying App.Amid and hands it to
 * CallService. CallService posts the request to App.RestUrl and passes the reply text to
 * OnDataReceived. OnDataReceived turns positional rows into StolenList objects, binds them to
 * StolenListView and stores them on App.GetStolenList. Tapping a row opens ItemDetailPage for its
 * Id, and the add button opens NewItemPage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Photographer.Models;
using Photographer.Views;
using Photographer.ViewModel;
using Android.Widget;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddStolenItem : ContentPage
    {
        /// <summary>
        /// Serves as the BindingContext, and OnAppearing loads its Items when the collection is
        /// empty.
        /// </summary>
        ItemsViewModel viewModel;

        List<StolenList> progress = new List<StolenList>();

        public AddStolenItem()
        {
            try
            {
                InitializeComponent();

                // The same instance goes to BindingContext and to the field, so OnAppearing checks
                // the collection the page is bound to.
                BindingContext = viewModel = new ItemsViewModel();

                // Runs after InitializeComponent because the reply handler uses the named controls
                // StolenListView, stNoData and lblNoData.
                Init();
            }
            catch (Exception err)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }

        }
        public void Init()
        {
            this.BackgroundColor = Settings.Constant.BackgroundColor;
            try
            {
                // A dynamic JObject lets the request keys be set with indexer syntax.
                dynamic GetStolen = new Newtonsoft.Json.Linq.JObject();
        
                GetStolen["srvcID"] = "F200";
                GetStolen["eventID"] = "STOLEN_ITEM_DATA";
                GetStolen["mid"] = App.Amid;
                // The returned Task is not awaited, so Init returns before the reply arrives, and
                // exceptions inside the call are caught in CallService rather than here.
                CallService(GetStolen);
            }
            catch (Exception err)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }

        public async Task CallService(global::Newtonsoft.Json.Linq.JObject job)
        {
            // When there is no connection, the method returns before any HTTP work, and the list
            // keeps its current state.
            if (App.CheckConnection() == false)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
                return;
            }
            try
            {
                string json = JsonConvert.SerializeObject(job);
                var content = new StringContent(json, Encoding.UTF8, "text/json");

                var http = new HttpClient { BaseAddress = new Uri(App.RestUrl) };

                var response = await http.PostAsync(App.RestUrl, content);
                var data = response.Content.ReadAsStringAsync().Result;
                // The reply text is passed on whatever the HTTP status is, and OnDataReceived
                // decides by r_code.
                OnDataReceived(data);

            }
            catch (Exception err)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }

        public void OnDataReceived(object oj)
        {
            try
            {
                var JsonValue = Newtonsoft.Json.Linq.JObject.Parse(oj.ToString());
                if (JsonValue["r_code"].ToString() == "100")
                {
                    List<StolenList> CurrentStolen = new List<StolenList>();
                    // r_data is turned back into text and parsed again as its own object.
                    var data = Newtonsoft.Json.Linq.JObject.Parse(JsonValue["r_data"].ToString());
                    // Only the first element of result is read, and each of its entries is a
                    // positional array.
                    var stolenItems = data["result"][0].ToArray();

                    for (int i = 0; i < stolenItems.Count(); i++)
                    {
                        var row = stolenItems[i].ToArray();

                        // Fields map by position: 0 to Id, 1 to mid (both parsed as int), then
                        // Name, Description, SrNo and ProductNo. For example, a row
                        // ["7","3","Bike",…] gives Id 7 and mid 3. A non-numeric id throws, and
                        // the catch below shows the toast.
                        CurrentStolen.Add(new StolenList { Id = int.Parse(row[0].ToString()), mid = int.Parse(row[1].ToString()), Name = row[2].ToString(), Description = row[3].ToString(), SrNo = row[4].ToString(), ProductNo = row[5].ToString() });
                       
                    }

                    StolenListView.ItemsSource = CurrentStolen;
                    App.GetStolenList = CurrentStolen;

                    stNoData.IsVisible = false;
                    StolenListView.IsVisible = true;
                }
                else
                {
                    // Any r_code other than "100" clears the list and shows the no-data panel.
                    StolenListView.ItemsSource = null;
                    stNoData.IsVisible = true;
                    StolenListView.IsVisible = false;
                    lblNoData.Text = "No Stolen Found !!!";
                }
            }
            catch (Exception err)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Item;
            if (item == null)
                return;

            StolenListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads the view model's items only while its collection is empty, so later
            // appearances do not reload them.
            if (viewModel.Items.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);
        }

        async void StolenListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // If the tapped item is not a StolenList, cur is null, and the Id access throws
                // into the catch below.
                var cur = e.Item as StolenList;
                await Navigation.PushAsync(new ItemDetailPage(cur.Id));
            }
            catch(Exception err)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }

        async void btnAdd_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewItemPage());
        }
    }
}
