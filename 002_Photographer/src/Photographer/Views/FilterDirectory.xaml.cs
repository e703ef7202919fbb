/*
 * Builds a search filter page. Construction triggers a master-data request to the REST service,
 * and the reply fills a category picker and a state picker and is stored on App. Picker changes
 * update CategoryId and StateId. The search button copies those ids and the location text into
 * App's static properties and opens CategoryEmployee. Control runs from the constructor through
 * InitMasters and CallService to OnDataReceived, and every failure shows the same "system is
 * offline" toast.
 */
using Android.Widget;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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
    public partial class FilterDirectory : ContentPage
    {
        /// <summary>
        /// Both ids start at 0, which is also the id of the "All" entries, so searching without
        /// touching a picker sends 0.
        /// </summary>
        public  int StateId;
        public int CategoryId;
        List<OfficeCategoryList> ofcList = new List<OfficeCategoryList>();
        OfficeCategoryList ofc = new OfficeCategoryList();
        public FilterDirectory()
        {
            
            InitializeComponent();
          
            InitMasters();
        }
        public void InitMasters()
        {
            try
            {
                // The request body carries only a service id and an event id, and the first
                // argument of CallService routes the reply.
                dynamic job = new JObject();
                job.srvcID = "F200";
                job.eventID = "GET_MASTERS";
                // CallService is not awaited, so the constructor returns before the pickers are
                // filled. Failures after its first await are handled inside CallService, not by
                // this catch.
                CallService("BindMasters", job);
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        public async Task CallService(string CallingPageId, JObject job)
        {
            // When there is no connection, the method stops before any request is built.
            if (!App.CheckConnection())
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                return;
            }
            try
            {
                var stringPayload = JsonConvert.SerializeObject(job);
                var httpContent = new StringContent(stringPayload, Encoding.UTF8, "text/json");
                var httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(App.RestUrl);
                var httpResponse = await httpClient.PostAsync(App.RestUrl, httpContent);
                // The body is read whatever the HTTP status is. A non-JSON body makes
                // JObject.Parse throw in OnDataReceived, which then shows the toast.
                var responseContent = httpResponse.Content.ReadAsStringAsync().Result;
                OnDataReceived(CallingPageId, responseContent);
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
        public async void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {
                JObject response1 = JObject.Parse(oj.ToString());
                // Only "BindMasters" is handled, and only when r_code is "100". Any other reply is
                // parsed and then ignored.
                if(CallingPageId == "BindMasters") {
                    if ((response1["r_code"]).ToString() == "100")
                    {
                        // This local list, not the field of the same name, feeds the picker and
                        // App.GetOfcCatList.
                        var ofcList = new List<OfficeCategoryList>();
                        // r_data holds a JSON string that is parsed a second time. Its result[0]
                        // is an array of rows, and each row's first element is the id and its
                        // second the name. For example, a row [3, "X"] becomes Id 3 with
                        // CategoryName "X".
                        JToken[] result = JObject.Parse((response1["r_data"]).ToString())["result"][0].ToArray();
                        // Inserted first, so picker index 0 means every category with id 0.
                        ofcList.Add(new OfficeCategoryList()
                        {
                            Id = 0,
                            CategoryName = "All Category"
                        });
                        for (int i = 0; i < result.Count(); i++)
                        {
                            JToken[] res1 = result[i].ToArray();
                            ofcList.Add(new OfficeCategoryList()
                            {
                                Id = int.Parse((res1[0]).ToString()),
                                CategoryName = (res1[1]).ToString(),
                            });
                        }
                        PCategory.ItemsSource = ofcList;
                        App.GetOfcCatList = ofcList;
                        var StatesList = new List<States>();
                        // result[1] holds the states in the same row shape, with the id first and
                        // the name second.
                        JToken[] result1 = JObject.Parse((response1["r_data"]).ToString())["result"][1].ToArray();
                        StatesList.Add(new States()
                        {
                            state_id = 0,
                            state_name = "All State"
                        });
                        for (int i = 0; i < result1.Count(); i++)
                        {
                            JToken[] res1 = result1[i].ToArray();
                            StatesList.Add(new States()
                            {
                                state_id = int.Parse((res1[0]).ToString()),
                                state_name = (res1[1]).ToString()
                            });
                        }
                        PState.ItemsSource = StatesList;
                        App.GetStatesList = StatesList;
                    }
                }
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            } 
        }
        private async void btnSearch_Clicked(object sender, EventArgs e)
        {
            try
            {
                App.Category_Id = CategoryId;
                App.State_Id = StateId;
                // A location that was never typed is stored as an empty string instead of null.
                App.Location = (txtLocation.Text == null) ? "" : txtLocation.Text;
                await Navigation.PushAsync(new CategoryEmployee("2"));
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            } 
        }

        private void PState_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast assumes the picker's items are the States objects bound in OnDataReceived.
            StateId = ((States)PState.SelectedItem).state_id;
        }

        private void PCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            CategoryId = ((OfficeCategoryList)PCategory.SelectedItem).Id;
        }
    }

}
