/*
 * Loads office categories from the REST service when the page is built and shows them in a list,
 * or a no-data panel if the service reports failure. Init builds the request, CallService posts it
 * and hands the raw reply to OnDataReceived along with a caller id, and OnDataReceived uses that
 * id to pick the parsing branch. Tapping a category copies its id and name into App-level fields
 * and then opens CategoryEmployee; the filter button opens FilterDirectory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Android.Widget;
using Android.App;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using Photographer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Directory : ContentPage
    {
        public int Value = 1;
        public Directory()
        {
            InitializeComponent();
            Init();
        }
        DetailsViewModel vm;
        /// <summary>
        /// The task from CallService is not awaited, so Init returns before the reply arrives;
        /// errors raised after the post starts are handled inside CallService, not by this catch.
        /// </summary>
        public void Init()
        {
            try
            {
                dynamic jobject = new JObject();
                jobject["srvcID"] = "F200";
                jobject["eventID"] = "CATEGORY_MASTER";
                // The id "BindOfficeCategory" must match the string tested in OnDataReceived, or
                // the reply is parsed by no branch and the list stays unchanged.
                CallService("BindOfficeCategory", jobject);
            }
            catch (Exception ex)
            {
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }

        #region API
        //call API
        public async Task CallService(string CallingPageId, JObject job)
        {
            // When there is no connection, the request is never sent and the list is left
            // untouched.
            if (App.CheckConnection() == false)
            {
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
                return;
            }
            try
            {
                string json = JsonConvert.SerializeObject(job);
                var content = new StringContent(json, Encoding.UTF8, "text/json");
                var client = new System.Net.Http.HttpClient();
                client.BaseAddress = new Uri(App.RestUrl);
                HttpResponseMessage response = await client.PostAsync(App.RestUrl, content);
                // Calling .Result here blocks until the body has been read, so the full string is
                // passed on to the parser.
                string result = response.Content.ReadAsStringAsync().Result;
                OnDataReceived(CallingPageId, result);
            }
            catch (Exception ex)
            {
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }
        #endregion

        #region PARSINGJSON
        // bind response
        public void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {
                var json = JObject.Parse(oj.ToString());
                if (CallingPageId == "BindOfficeCategory")
                {
                    // Only r_code "100" counts as success; any other code shows the no-data panel,
                    // and a missing r_code throws, which is caught and shows the offline toast.
                    if (json["r_code"].ToString() == "100")
                    {
                        List<OfficeCategoryList> CategoryList = new List<OfficeCategoryList>();

                        // r_data holds JSON text, so it is parsed a second time; result[0] must be
                        // an array of rows such as [[5,"Weddings"]], which gives Id 5 and
                        // CategoryName "Weddings".
                        var categories = JObject.Parse(json["r_data"].ToString())["result"][0].ToArray();
                        for (int i = 0; i < categories.Count(); i++)
                        {
                            var row = categories[i].ToArray();
                            OfficeCategoryList category = new OfficeCategoryList();
                            // A first cell that is not an integer makes int.Parse throw, and the
                            // whole list is dropped.
                            category.Id = int.Parse(row[0].ToString());
                            category.CategoryName = row[1].ToString();
                            CategoryList.Add(category);
                        }
                        lstCategory.ItemsSource = CategoryList;
                        stNoData.IsVisible = false;
                        lstCategory.IsVisible = true;
                    }
                    else
                    {
                        lstCategory.ItemsSource = null;
                        stNoData.IsVisible = true;
                        lstCategory.IsVisible = false;
                        lblNoData.Text = "No Directory Found !!!";
                    }
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }
        #endregion
        private async void lstCategory_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                OfficeCategoryList item = e.Item as OfficeCategoryList;
                // The selection is written to the App fields before the push, so they are already
                // set when CategoryEmployee is created.
                App.OfcId = item.Id;
                App.Category_Name = item.CategoryName;
                await Navigation.PushAsync(new Views.CategoryEmployee("1"));
            }
            catch (Exception ex)
            {
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }
        private async void btnFilterDir_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Views.FilterDirectory());
        }
    }
}
