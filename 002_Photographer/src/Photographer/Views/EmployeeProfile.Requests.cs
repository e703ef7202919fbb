/*
 * Builds small JSON requests for this profile page and sends them to the app's REST endpoint. Each
 * request is a JObject with a service id (srvcID), an event name (eventID) and sometimes the
 * member id App.Amid. CallService posts it and hands the raw reply text, tagged with a caller
 * string such as "BindMasters", to OnDataReceived. The callers start CallService without awaiting
 * it, so their own catch blocks only see errors raised before its first await.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application;
using Object = Java.Lang.Object;

namespace Photographer.Views
{
    public partial class EmployeeProfile : ContentPage
    {

        /// <summary>
        /// Requests the master data and tags the reply "BindMasters"; InitMasters1 sends the same
        /// request.
        /// </summary>
        public void InitMasters()
        {

            try
            {
                dynamic job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_MASTERS";

              
                CallService("BindMasters", job);
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(global::Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }


      
        public void displayTextName5(object sender, FocusEventArgs e)
        {
            // Focusing the password field shows the confirm-password row and enables the re-entry
            // box.
            stConfirmPwrd.IsVisible = true;
            txtRePassword.IsEnabled = true;
        }

        public void displayTextName6(object sender, FocusEventArgs e)
        {

        }
        void Category_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        void btnCatRemove_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The button's CommandParameter must hold a boxed int, or the cast throws and the
                // catch below silently ends the removal.
                Button btn = (Button)sender;
                int id = (int)btn.CommandParameter;
                // SingleOrDefault throws if two items share the id; a missing id leaves ofcList
                // unchanged, but the delete request is still sent.
                var itemToRemove = ofcList.SingleOrDefault(r => r.Id == id);
                if (itemToRemove != null)
                {
                    ofcList.Remove(itemToRemove);
                }

                // The item is removed from the local list before the server is asked to delete it,
                // so the screen does not wait for the reply.
                dynamic job = new JObject();
                job["srvcID"] = "F100";
                job["eventID"] = "DELETE_ITEMS";
                job["id"] = id;
                job["mid"] = App.Amid;
                CallService("DelItem", job);

                // Clearing ItemsSource before setting ofcList again makes the list bind afresh and
                // show the removal.
                lstCategory.ItemsSource = null;
                lstCategory.ItemsSource = ofcList;
            }
            catch (Exception exp)
            {

            }

        }

        public void InitMasters1()
        {

            try
            {
                dynamic job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_MASTERS";

               
                CallService("BindMasters", job);
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(global::Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }
        public void BindEmpProfile()
        {
            try
            {
                // Asks for this member's profile, keyed by App.Amid, and tags the reply
                // "BindProfileDetails".
                dynamic job = new JObject();
                job["srvcID"] = "F200";
                job["eventID"] = "GET_EMPPROFILE";
                job["mid"] = App.Amid;
             
                CallService("BindProfileDetails", job);
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(global::Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }


        }

        public async System.Threading.Tasks.Task CallService(string CallingPageId, JObject job)
        {
            // When there is no connection, nothing is sent and OnDataReceived is not called.
            if (!App.CheckConnection())
            {
                Android.Widget.Toast.MakeText(global::Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
            else
            {
                try
                {
                    var json = JsonConvert.SerializeObject(job);
                    // Sends the serialized JObject as UTF-8 with content type "text/json".
                    var requestContent = new StringContent(json, Encoding.UTF8, "text/json");

                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(App.RestUrl);
                    // Posts to App.RestUrl and blocks on reading the body as a string.
                    var response = (await client.PostAsync(App.RestUrl, requestContent)).Content.ReadAsStringAsync().Result;
                    OnDataReceived(CallingPageId, response);



                }
                catch (Exception exp)
                {
                    // Any failure while sending or reading shows the same offline message, and
                    // OnDataReceived is skipped.
                    Android.Widget.Toast.MakeText(global::Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
                }

            }
        }


    }
}
