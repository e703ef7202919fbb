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
        public void Init()
        {
            try
            {
                dynamic jobject = new JObject();
                jobject["srvcID"] = "F200";
                jobject["eventID"] = "CATEGORY_MASTER";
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
            if (App.CheckConnection() == false)
            {
                Toast.MakeText(global::Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
                return;
            }
            try
            {
                string jb = JsonConvert.SerializeObject(job);
                var content = new StringContent(jb, Encoding.UTF8, "text/json");
                var client = new System.Net.Http.HttpClient();
                client.BaseAddress = new Uri(App.RestUrl);
                HttpResponseMessage response = await client.PostAsync(string.Format(App.RestUrl), content);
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
                    if (json["r_code"].ToString() == "100")
                    {
                        List<OfficeCategoryList> StageList = new List<OfficeCategoryList>();

                        var comments = JObject.Parse(json["r_data"].ToString())["result"][0].ToArray();
                        for (int i = 0; i < comments.Count(); i++)
                        {
                            var getDetail = comments[i].ToArray();
                            OfficeCategoryList stage = new OfficeCategoryList();
                            stage.Id = int.Parse(getDetail[0].ToString());
                            stage.CategoryName = getDetail[1].ToString();
                            StageList.Add(stage);
                        }
                        lstCategory.ItemsSource = StageList;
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
