/*
 * Sends the sign-up request when the register button is clicked and IsValid returns true. It shows
 * the activity indicator and copies the form's fields, App.DeviceID, the image's base64 text and
 * the selected office categories into one JSON object. It then passes that object to CallService
 * as "Registraion". An exception thrown while this runs is caught and shown as a short "system is
 * offline" toast.
 */
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    public partial class SignUP : ContentPage
    {


        async void OnButtonClicked(object sender, EventArgs args)
        {
            try
            {
                if (IsValid())
                {
                    activityIndicator.IsVisible = true;
                    dynamic values = new JObject();

                    // Category pairs are rebuilt from scratch on every click, so a second attempt
                    // after a failed one does not repeat the earlier pairs.
                    sbCategory = new StringBuilder("");
                    sbDevice = new StringBuilder("");

                   
                    values["srvcID"] = "F100";
                   
                        values["eventID"] = "REGISTER";
                   
                    values["name"] = txtname.Text != "" ? txtname.Text : "" ;
                   
                   
                        values["company_name"] = txtCompanyName.Text != "" ? txtCompanyName.Text : "";
                  
                  
                        values["address"] = txtCompanyadd.Text != "" ? txtCompanyadd.Text : "";
                    
                        values["state_id"] = StateId.ToString();
                  
                  
                        values["website"] = txtWebsite.Text != "" ? txtWebsite.Text : "";
                   
                    values["email"] = txtEmail.Text != "" ? txtEmail.Text : "";                   
                    values["phone"] = txtPhone.Text != "" ? txtPhone.Text : "";
                    values["AboutUs"] = txtAboutUs.Text != "" ? txtAboutUs.Text : "";
                    values["deviceID"] = App.DeviceID;
                    values["loggin_Status"] = 0;
                    values["Image"] = ImageBase64;
                    App.Mob = txtPhone.Text;
                    values["password"] = txtPassword.Text;
                    // The Count check matters: on an empty list the builder stays empty and
                    // Remove(Length - 1, 1) would throw, because the start index would be -1.
                    if (ofcList.Count > 0)
                    {
                        for (int i = 0; i < ofcList.Count; i++)
                        {
                            sbCategory.Append(ofcList[i].Id + "-" + ofcList[i].Qty + ",");
                        }
                        // Drops the trailing comma: categories Id 2 Qty 3 and Id 5 Qty 1 build
                        // "2-3,5-1," and send "2-3,5-1".
                        values["OfficeCategory"] = sbCategory.Remove(sbCategory.Length - 1, 1).ToString();
                    }
                    else
                    {
                        values["OfficeCategory"] = "";
                    }
                    
                    
                    values["payment_mode"] = "0";
                    values["status"] = "0";
                    values["transaction_ID"] = "0";

                    this.CallService("Registraion", values);
                }
            }
            catch
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Short).Show();
            }
        }
    }
}
