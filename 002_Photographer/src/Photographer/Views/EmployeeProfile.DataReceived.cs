/*
 * Turns JSON responses from the profile API into on-screen values for the employee profile page,
 * and checks the form before it is sent. OnDataReceived picks a branch from the caller tag and
 * reads each response the same way: the r_code status string, then r_data, which holds JSON text
 * whose result array contains tables of rows read by position. Parsed lists are put on pickers and
 * also stored on App. StateId, base64Image and ofcList are page fields that the branches write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photographer.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photographer.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.IO;
using Plugin.DeviceInfo;

namespace Photographer.Views
{
    public partial class EmployeeProfile : ContentPage
    {
        #region "Convert Data Into Objects For Retrieving From API"
        /// <summary>
        /// Branches on the caller tag, and unknown tags do nothing. Any exception from parsing or
        /// from a UI update is caught and ignored, so a malformed response can leave the page
        /// partly updated.
        /// </summary>
        public async void OnDataReceived(string CallingPageId, object oj)
        {
            try
            {
                JObject job = JObject.Parse(oj.ToString());

                if (CallingPageId == "BindMasters")
                {
                    string statusCode = job["r_code"].ToString();
                    // Only status "100" is handled, so any other code leaves the pickers unfilled.
                    if (statusCode == "100")
                    {
                        List<OfficeCategoryList> list = new List<OfficeCategoryList>();
                        // r_data is a string, so it is parsed again. Table 0 of result holds the
                        // categories, and each row is [id, name].
                        JToken[] ja = JObject.Parse(job["r_data"].ToString())["result"][0].ToArray();
                        if (ja.Count() > 0)
                        {
                            for (int i = 0; i < ja.Count(); i++)
                            {
                                JToken[] js = ja[i].ToArray();
                                list.Add(new OfficeCategoryList { Id = int.Parse(js[0].ToString()), CategoryName = js[1].ToString() });
                            }
                            // The same list feeds the Category picker and App.GetOfcCatList.
                            Category.ItemsSource = list;
                            App.GetOfcCatList = list;
                        }

                        //state
                        List<States> Stateslist = new List<States>();

                        // Table 1 of the same result holds the states, with each row as [state_id,
                        // state_name].
                        JToken[] jaState = JObject.Parse(job["r_data"].ToString())["result"][1].ToArray();
                        if (jaState.Count() > 0)
                        {
                            for (int i = 0; i < jaState.Count(); i++)
                            {
                                JToken[] js = jaState[i].ToArray();

                                Stateslist.Add(new States
                                {
                                    state_id = int.Parse(js[0].ToString()),
                                    state_name = js[1].ToString()
                                });
                            }
                            PState.ItemsSource = Stateslist;
                            App.GetStatesList = Stateslist;
                        }
                    }
                }
                else if (CallingPageId == "BindProfileDetails")
                {
                    string statusCode = job["r_code"].ToString();
                    if (statusCode == "100")
                    {
                       
                        // Only the first row of table 0 is read. The columns are used by position:
                        // 0 name, 1 company address, 2 state name, 3 website, 4 email, 6 state id,
                        // 7 company name, 8 about text, 9 password.
                        JToken[] array = JObject.Parse(job["r_data"].ToString())["result"][0].ToArray();

                        JToken[] js = array[0].ToArray();
                        txtname.Text = js[0].ToString();
                        PState.Title = js[2].ToString();
                        // The picker index is the state id minus one, so id "5" selects index 4. A
                        // blank id selects index 0.
                        PState.SelectedIndex = (!string.IsNullOrWhiteSpace(js[6].ToString())) ? Convert.ToInt32(js[6].ToString()) - 1 : 0;
                        txtWebsite.Text = js[3].ToString();
                        txtEmail.Text = js[4].ToString();
                        txtCompanyName.Text = js[7].ToString();
                        txtCompanyadd.Text = js[1].ToString();
                        txtAboutUs.Text = js[8].ToString();
                        // Environment line breaks become "\n" before the about text is measured
                        // and shown in txtAboutUs1.
                        string netText = js[8].ToString().Replace(Environment.NewLine, "\n");
                        int length = netText.Length;
                        // Integer division rounds the length down to a multiple of 30. For
                        // example, 95 characters gives 90, which is over 80, so the height is set
                        // to 90. 70 characters gives 60, and the height is left as it was.
                        int NewSize = 30 * (length / 30);
                        if (NewSize > 80)
                        {
                            txtAboutUs.HeightRequest = NewSize;
                        }
                        
                        txtAboutUs1.Text = netText;
                        txtPassword.Text = js[9].ToString();
                        // StateId changes only when an id is present, so a blank id keeps the
                        // earlier value.
                        if (!string.IsNullOrWhiteSpace(js[6].ToString())) StateId = int.Parse(js[6].ToString());
                    }
                }

                else if (CallingPageId == "EditEmpProfile")
                {
                    string statusCode = job["r_code"].ToString();
                    // Status "101" is accepted with no action.
                    if (statusCode == "101")
                    {
                    }
                    else if (statusCode == "100")
                    {
                        await DisplayAlert("Alert", "Profile Update Succesfully !!!", "Ok");
                        // Reloads the profile after the alert is closed, so the fields show what
                        // was saved.
                        BindEmpProfile();
                    }

                }
                else if (CallingPageId == "AddCategory" || CallingPageId == "DelItem" || CallingPageId == "editQty")
                {
                }
                else if (CallingPageId == "loadEmpImg")
                {
                    string statusCode = job["r_code"].ToString();
                    if (statusCode == "100")
                    {
                        JToken[] array = JObject.Parse(job["r_data"].ToString())["result"][0].ToArray();
                        JToken[] js = array[0].ToArray();
                        // A blank image column shows the bundled placeholder image.
                        if (string.IsNullOrWhiteSpace(js[0].ToString()))
                        {
                            Image1.Source = "user1.png";
                        }
                        else
                        {
                            // The decoded bytes are kept, and the lambda builds a new MemoryStream
                            // each time the image source is read.
                            base64Image = js[0].ToString();
                            byte[] Base64Stream = Convert.FromBase64String(base64Image);
                            Image1.Source = ImageSource.FromStream(() => new MemoryStream(Base64Stream));
                        }

                    }
                }
                else if (CallingPageId == "loadCategoryList")
                {
                    // This branch does not check r_code. Each row is [id, name, qty] and is added
                    // to the existing ofcList.
                    JToken[] ja = JObject.Parse(job["r_data"].ToString())["result"][0].ToArray();
                    if (ja.Count() > 0)
                    {
                        for (int i = 0; i < ja.Count(); i++)
                        {
                            JToken[] js = ja[i].ToArray();
                            ofcList.Add(new OfficeCategoryList
                            {
                                Id = int.Parse(js[0].ToString()),
                                CategoryName = js[1].ToString(),
                                Qty = int.Parse(js[2].ToString()),
                            });
                        }
                        lstCategory.ItemsSource = ofcList;
                        // The category list area is shown only when at least one row arrived.
                        disList.IsVisible = true;
                    }
                    
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region "ISVALID() ==> Validations Before Registration"

        /// <summary>
        /// Only the name field is required.
        /// </summary>
        public bool IsValid()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(txtname.Text))
                {
                    // The alert is not awaited, so false is returned while the alert is still on
                    // screen.
                    DisplayAlert("Alert", "Please Fill Mandatory Fields", "OK");
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // An exception during the check counts as invalid.
                return false;
            }
        }

        #endregion
    }
}
