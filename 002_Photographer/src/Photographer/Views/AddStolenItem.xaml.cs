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
        ItemsViewModel viewModel;

        List<StolenList> progress = new List<StolenList>();

        public AddStolenItem()
        {
            try
            {
                InitializeComponent();

                BindingContext = viewModel = new ItemsViewModel();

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
                dynamic GetStolen = new Newtonsoft.Json.Linq.JObject();
        
                GetStolen["srvcID"] = "F200";
                GetStolen["eventID"] = "STOLEN_ITEM_DATA";
                GetStolen["mid"] = App.Amid;
                CallService(GetStolen);
            }
            catch (Exception err)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }

        public async Task CallService(global::Newtonsoft.Json.Linq.JObject job)
        {
            if (App.CheckConnection() == false)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
                return;
            }
            try
            {
                dynamic JSONDataString = JsonConvert.SerializeObject(job);
                var content = new StringContent(JSONDataString, Encoding.UTF8, "text/json");

                var http = new HttpClient { BaseAddress = new Uri(App.RestUrl) };

                var response = await http.PostAsync(string.Format(App.RestUrl), content);
                var data = response.Content.ReadAsStringAsync().Result;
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
                    var JSON_SKILL_TEMP_DATA = JsonValue["r_data"];
                    var JSON_SKILL_DATA = Newtonsoft.Json.Linq.JObject.Parse(JSON_SKILL_TEMP_DATA.ToString());
                    var userDetails = JSON_SKILL_DATA["result"][0].ToArray();

                    int nrFieldsInCurrentStolen;
                    nrFieldsInCurrentStolen = userDetails.Count();

                    for (int nrOfStolen = 0; nrOfStolen < nrFieldsInCurrentStolen; nrOfStolen++)
                    {
                        var myDetails = userDetails[nrOfStolen].ToArray();

                        CurrentStolen.Add(new StolenList { Id = int.Parse(myDetails[0].ToString()), mid = int.Parse(myDetails[1].ToString()), Name = myDetails[2].ToString(), Description = myDetails[3].ToString(), SrNo = myDetails[4].ToString(), ProductNo = myDetails[5].ToString() });
                       
                    }

                    StolenListView.ItemsSource = CurrentStolen;
                    App.GetStolenList = CurrentStolen;

                    stNoData.IsVisible = false;
                    StolenListView.IsVisible = true;
                }
                else
                {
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

            if (viewModel.Items.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);
        }

        async void StolenListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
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
