/*
 * Handles events on the employee profile page: adding an office category with a device quantity,
 * picking a profile photo, choosing a state and opening a link from the about text. Adding a
 * category sends it through CallService before it joins ofcList, the collection bound to
 * lstCategory. Picking a photo stores the image as a Base64 string in ImageBase64 and shows it in
 * Image1. Choosing a state sets StateId, and tapping the link opens it in the device browser.
 */
using Newtonsoft.Json.Linq;
using Photographer.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using TrimTextToURL;
using Xamarin.Forms;

namespace Photographer.Views
{
    public partial class EmployeeProfile : ContentPage
    {
        private void btnAddCategory_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens unless IsValidCat returns true and a category is selected.
                if (IsValidCat())
                {
                    int selIdx = Category.SelectedIndex;
                    if (selIdx != -1)
                    {
                        Category.Title = "Category";
                        dispCategory.IsVisible = true;
                        disList.IsVisible = true;
                        var CatName = Category.Items[selIdx];
                        // The check keeps category names unique in ofcList, so this
                        // SingleOrDefault never meets a duplicate.
                        var catStatus = ofcList.SingleOrDefault(r => r.CategoryName == CatName);
                        if (catStatus == null)
                        {
                            var catType = App.GetOfcCatList.SingleOrDefault(i => i.CategoryName == CatName);
                            var AddCat = new OfficeCategoryList();
                            AddCat.Id = catType.Id;
                            AddCat.CategoryName = catType.CategoryName;
                            // A blank quantity becomes 0. Any exception in this handler, including
                            // a non-numeric quantity, ends in the offline toast.
                            AddCat.Qty = !string.IsNullOrWhiteSpace(txtNoofDevice.Text) ? Convert.ToInt32(txtNoofDevice.Text) : 0;
                            dynamic param = new JObject();
                            param["srvcID"] = "F100";
                            param["eventID"] = "ADD_NEW_CATEGORY";
                            param["category_id"] = AddCat.Id;
                            param["qty"] = AddCat.Qty;
                            param["mid"] = App.Amid;
                            // The category is sent to the service before it is added to the local
                            // list.
                            CallService("AddCategory", param);
                            ofcList.Add(AddCat);
                            // ofcList is the same instance on every add, so clearing ItemsSource
                            // first makes the list view bind to it again and show the new row.
                            lstCategory.ItemsSource = null;
                            lstCategory.ItemsSource = ofcList;
                        }
                        else
                        {
                            DisplayAlert("Alert", "Category Already Selected", "OK");
                            Category.Focus();
                        }
                        // The quantity box is cleared whether the category was added or rejected
                        // as a duplicate.
                        txtNoofDevice.Text = "";
                    }
                }
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Copies the stream from its current position to its end, then encodes those bytes as
        /// Base64.
        /// </summary>
        public static string StreamToBase64String(Stream input)
        {

            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return Convert.ToBase64String(ms.ToArray());
            }
        }
        /// <summary>
        /// To Select Profile Picture
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Alert", "picking a photo is not supported", "ok");
                    return;
                }
                var option = new Plugin.Media.Abstractions.PickMediaOptions() { CompressionQuality = 50, PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small };
                var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(option);
                if (file == null)
                    return;
                // The first stream is disposed once it has been encoded, so the image source below
                // opens a new stream each time it loads.
                using (var myimage = file.GetStream())
                    ImageBase64 = StreamToBase64String(myimage);

                Image1.Source = ImageSource.FromStream(() => file.GetStream());
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "Please allow storage permission", Android.Widget.ToastLength.Long).Show();
            }

        }
        /// <summary>
        /// To Get Selected Index from State DropDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PState_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Drop-down indexes start at 0, so the first state gives StateId 1. With no selection
            // the index is -1, which gives 0.
            StateId = PState.SelectedIndex + 1;
        }

        // link to url
        #region link opens xamarin

        public void goToLink(object sender, System.EventArgs e)
        {
            var linkClicked = TrimText.trim(txtAboutUs1.Text);
            if (linkClicked.Contains("http://") || linkClicked.Contains("https://"))
            {
                Device.OpenUri(new Uri(linkClicked));
            }
        }
        #endregion
    }
}
