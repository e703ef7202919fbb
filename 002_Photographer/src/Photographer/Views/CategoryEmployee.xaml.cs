/*
 * Loads a list of members from a REST service, shows them in a list with a text filter, and opens
 * a detail page for a tapped member. The constructor picks one of three request builders by the
 * mode string. Each builder fills a JObject with srvcID, eventID and ids and hands it to
 * CallService, which posts it as JSON to App.RestUrl and passes the reply text to OnDataReceived.
 * OnDataReceived turns the rows into EmpDetails, binds them to lstEmpDetail and stores them in
 * App.GetEmpList, which the search handler reads back. The Process indicator is started in the
 * constructor and hidden in OnDataReceived or when a request fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryEmployee : ContentPage
    {
        /// <summary>
        /// Holds the list currently loaded or filtered; it is replaced on each load and on each
        /// search keystroke.
        /// </summary>
        List<EmpDetails> members;
        public CategoryEmployee(string mode)
        {
            try
            {
                members = new List<EmpDetails>();
                InitializeComponent();
                Process.IsRunning = true;
                Process.IsVisible = true;
                // Mode "1" is queued on the main thread, so it runs after the constructor returns,
                // while modes "2" and "3" start their request right away. Any other mode sends no
                // request, and the indicator keeps running.
                if (mode == "1")
                {
                    Device.BeginInvokeOnMainThread(GetMemberCategoryWise);
                }
                else if (mode == "2")
                {
                    GetMemberFilterWise();
                }
                else if (mode == "3")
                {
                    GetMemberStudioStolenWise();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
        public void GetMemberStudioStolenWise()
        {
            try
            {
                // Sends fixed ids, category "18" and mid "0", rather than values from App, with an
                // empty page id that OnDataReceived does not read.
                dynamic MemberDetails = new JObject();
                MemberDetails["srvcID"] = "F200";
                MemberDetails["eventID"] = "REGISTRATION_OFCCAT_LIKE";
                MemberDetails["mid"] = "0";
                MemberDetails["category_id"] = "18";

                // The returned Task is not awaited, so an exception thrown after CallService's
                // first await is handled by CallService's own catch, not by the catch here.
                CallService("", MemberDetails);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
        public void GetMemberCategoryWise()
        {
            try
            {
                dynamic MemberDetails = new JObject();
                MemberDetails["srvcID"] = "F200";
                MemberDetails["eventID"] = "REGISTRATION_OFCCAT_LIKE";
                // Reads App.OfcId and App.Amid, so these must be set before this page is built in
                // mode "1".
                MemberDetails["category_id"] = App.OfcId;
                MemberDetails["mid"] = App.Amid;

                CallService("Registration_ofccat_like", MemberDetails);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
        public void GetMemberFilterWise()
        {
            try
            {
                dynamic MemberDetails = new JObject();
                MemberDetails["srvcID"] = "F200";
                MemberDetails["eventID"] = "REGISTRATION_MEMFILWISE";
                // Filter mode sends the category, member, location and state values held on App,
                // which must already be filled in.
                MemberDetails["category_id"] = App.Category_Id;
                MemberDetails["mid"] = App.Amid;
                MemberDetails["address"] = App.Location;
                MemberDetails["state_id"] = App.State_Id;
                CallService("registration_memfilwise", MemberDetails);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
        public async Task CallService(string CallingPageId, JObject job)
        {
            // When there is no connection it returns after the toast without hiding the Process
            // indicator.
            if (!App.CheckConnection())
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
                return;
            }

            try
            {
                // The body is the JObject serialized to JSON with media type text/json, posted to
                // App.RestUrl, which is also set as the client's base address.
                var content = new StringContent(JsonConvert.SerializeObject(job), Encoding.UTF8, "text/json");
                HttpClient client = new HttpClient() { BaseAddress = new Uri(App.RestUrl) };
                string jsonstr = (await client.PostAsync(App.RestUrl, content)).Content.ReadAsStringAsync().Result;
                OnDataReceived(CallingPageId, jsonstr);
            }
            catch (Exception ex)
            {
                Process.IsRunning = false;
                Process.IsVisible = false;
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
        public void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {
                // A reply with r_code "100" counts as success. r_data holds a JSON string that is
                // parsed a second time, and result[0] is an array of rows. Each row is a
                // positional array of eleven values, read as item[0] to item[10].
                JObject json = JObject.Parse(oj.ToString());
                if (json["r_code"].ToString() == "100")
                {
                    members = new List<EmpDetails>();
                    foreach (var item in JObject.Parse(json["r_data"].ToString())["result"][0].ToArray())
                    {
                        EmpDetails details = new EmpDetails
                        {
                            Id = int.Parse(item[0].ToString()),
                            Name = item[1].ToString(),
                            CompanyName = item[2].ToString(),
                            Address = item[3].ToString(),
                            EmailUrl = item[4].ToString(),
                            MobNo = item[5].ToString(),
                            WebSite = item[6].ToString(),
                            Icon = "User.png",
                            AboutUs = item[7].ToString(),
                            IsCalender = int.Parse(item[8].ToString()),
                            LoginStatus = item[9].ToString() == "1" ? "greenStatus.png" : "redStatus.png",
                            Base64Image = item[10].ToString()
                        };
                        members.Add(details);
                    }
                    lstEmpDetail.ItemsSource = members;
                    // The search handler filters this shared copy, and each successful load
                    // overwrites it.
                    App.GetEmpList = members;
                    stNoData.IsVisible = false;
                    lstEmpDetail.IsVisible = true;
                    Searchstl.IsVisible = true;
                }
                else
                {
                    // Any code other than "100" hides the search bar and the list and shows the
                    // no-data label.
                    Searchstl.IsVisible = false;
                    lstEmpDetail.ItemsSource = null;
                    stNoData.IsVisible = true;
                    lstEmpDetail.IsVisible = false;
                    lblNoData.Text = "No Member Found !!!";
                }
                Process.IsRunning = false;
                Process.IsVisible = false;
            }
            catch (Exception ex)
            {
                Process.IsRunning = false;
                Process.IsVisible = false;
                Toast.MakeText(Android.App.Application.Context, "System is Offline", ToastLength.Long).Show();
            }
        }
        public void lstEmpDetail_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // If the tapped item is not an EmpDetails, item is null and item.Id throws, which
                // ends in the toast. PushAsync is not awaited.
                var item = e.Item as EmpDetails;
                Navigation.PushAsync(new CategoryEmpDetails(item.Id));
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
        void SSearchName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Copies the full stored list on every keystroke, so each filter runs against all
                // loaded members rather than the previous result. If App.GetEmpList is null,
                // ToList throws and the toast is shown.
                members = App.GetEmpList.ToList();
                if (members.Count > 0)
                {
                    string keyword = SSearchName.Text;
                    lstEmpDetail.BeginRefresh();
                    // A blank or whitespace-only keyword restores the whole list.
                    if (string.IsNullOrWhiteSpace(keyword))
                    {
                        lstEmpDetail.ItemsSource = members;
                    }
                    else
                    {
                        // Case-insensitive substring match on Name, Address or CompanyName; for
                        // example, the keyword "ann" matches the name "Joanne". The result is a
                        // lazy query that is evaluated when the list enumerates it.
                        lstEmpDetail.ItemsSource = members.Where(i => i.Name.ToLower().Contains(keyword.ToLower()) || i.Address.ToLower().Contains(keyword.ToLower()) || i.CompanyName.ToLower().Contains(keyword.ToLower()));
                    }
                    lstEmpDetail.EndRefresh();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }

        }
    }
}
