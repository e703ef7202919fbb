/*
 * Switches the employee profile page between read-only and edit mode and, on leaving edit mode,
 * packs the form into a JSON request passed to CallService. The enabled state of Image1 picks the
 * mode: when it is disabled, a click unlocks the fields, and when it is enabled, a click saves.
 * Saving goes ahead only if the password matches its confirmation or the confirmation panel is
 * hidden; otherwise the user gets an alert and an Android toast. IsValidCat separately checks that
 * a category has been chosen.
 */
using System;
using Plugin.Media;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Photographer.Views
{
    public partial class EmployeeProfile : ContentPage
    {

        void btnEdit_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Image1's enabled flag marks the current mode, so it must change together with
                // the other controls or the next click takes the wrong branch.
                if (!Image1.IsEnabled)
                {
                    Image1.IsEnabled = true;
                    txtCompanyName.IsEnabled = true;
                    txtname.IsEnabled = true;
                    txtCompanyadd.IsEnabled = true;
                    lstCategory.IsEnabled = true;
                    PState.IsEnabled = true;
                    txtWebsite.IsEnabled = true;
                    txtEmail.IsEnabled = true;
                    Category.IsEnabled = true;
                    txtNoofDevice.IsEnabled = true;
                    btnAddCategory.IsEnabled = true;
                    txtAboutUs.IsEnabled = true;
                    // txtAboutUs1 is the read-only About Us display, and txtAbt and txtAboutUs are
                    // the editable pair, so the two sets swap visibility.
                    txtAboutUs1.IsVisible = false;
                    txtAbt.IsVisible = true;
                    txtAboutUs.IsVisible = true;
                    txtPassword.IsEnabled = true;
                    btnEdit.IsVisible = false;
                    btnEdit1.IsVisible = true;
                }
                else if (txtPassword.Text == txtRePassword.Text || stConfirmPwrd.IsVisible == false)
                {
                    lstCategory.IsEnabled = false;
                    Image1.IsEnabled = false;
                    txtCompanyName.IsEnabled = false;
                    txtname.IsEnabled = false;
                    txtCompanyadd.IsEnabled = false;
                    PState.IsEnabled = false;
                    txtWebsite.IsEnabled = false;
                    txtEmail.IsEnabled = false;
                    Category.IsEnabled = false;
                    txtNoofDevice.IsEnabled = false;
                    btnAddCategory.IsEnabled = false;
                    txtAboutUs.IsEnabled = false;
                    txtAbt.IsVisible = false;
                    txtAboutUs.IsVisible = false;
                    txtAboutUs1.IsVisible = true;
                    txtPassword.IsEnabled = false;
                    btnEdit.IsVisible = true;
                    btnEdit1.IsVisible = false;
                    // Hiding the confirmation panel means the next save skips the password match
                    // unless the panel is shown again.
                    stConfirmPwrd.IsVisible = false;

                    // dynamic allows string-indexed assignment on the JObject.
                    dynamic body = new Newtonsoft.Json.Linq.JObject();

                    body["srvcID"] = "F100";
                    body["eventID"] = "UPDATE_EMPPROFILE";
                    body["name"] = txtname.Text != "" ? txtname.Text : "";
                    body["company_name"] = txtCompanyName.Text != "" ? txtCompanyName.Text : "";
                    body["address"] = txtCompanyadd.Text != "" ? txtCompanyadd.Text : "";

                    if (StateId.ToString() == "0")
                        st_id = StateId.ToString();
                      
                    else
                        st_id = (StateId.ToString() != "") ? StateId.ToString() : "";

                    // st_id is a field on the page; it is set from StateId's text just above and
                    // sent as state_id.
                    body["state_id"] = st_id;
                    body["website"] = txtWebsite.Text != "" ? txtWebsite.Text : ""; ;
                    body["email"] = txtEmail.Text != "" ? txtEmail.Text : ""; ;
                    body["AboutUs"] = txtAboutUs.Text != "" ? txtAboutUs.Text : ""; ;
                    // ImageBase64 takes priority, and base64Image is used only when ImageBase64 is
                    // null.
                    if (ImageBase64 == null)
                    { body["Image"] = base64Image; }
                    else { body["Image"] = ImageBase64; }

                    body["mid"] = App.Amid;
                    body["password"] = txtPassword.Text;

                    // "EditEmpProfile" and the body go to CallService, which handles the request
                    // and its response.
                    CallService("EditEmpProfile", body);

                }
                else
                {
                    // The fields stay editable so the user can correct the password, and focus
                    // returns to it.
                    DisplayAlert("Alert", "Wrong Confirm Password", "OK");
                    Android.Widget.Toast.MakeText(Android.App.Application.Context, "Wrong Confirm Pass..!", Android.Widget.ToastLength.Long).Show();
                    txtPassword.Focus();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns false with an alert when SelectedIndex is -1 (nothing chosen), and also returns
        /// false if any exception is thrown.
        /// </summary>
        public bool IsValidCat()
        {
            try
            {
                if (Category.SelectedIndex == -1)
                {
                    DisplayAlert("Alert", "Please Select Category", "OK");
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


    }
}
