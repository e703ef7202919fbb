/*
 * Handles the add-category button on the sign-up page. After validation, it looks up the picked
 * category in the app-wide category list and appends it, with a device quantity, to the page's own
 * selection list, which the list view then redisplays. A category already in the list is rejected
 * with an alert, and any exception thrown here shows a long toast instead.
 */
using Photographer.Models;
using Photographer.Views;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Android;
using Android.App;
using Android.Content;
using Plugin.DeviceInfo.Abstractions;
using Android.Widget;

namespace Photographer.Views
{
    public partial class SignUP : ContentPage
    {
        void btnAddCategory_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (IsValidCat() == true)
                {
                    int selectedIndex = Category.SelectedIndex;
                    // -1 means no category is picked, so nothing is added and the quantity box
                    // keeps its text.
                    if (selectedIndex != -1)
                    {
                        //display info
                        Category.Title = "Category";
                        dispCategory.IsVisible = true;
                        disList.IsVisible = true;

                        //add item to list
                        var SelectedCat = Category.Items[selectedIndex];
                        var catStatus = ofcList.SingleOrDefault(r => r.CategoryName == SelectedCat);
                        if (catStatus == null)
                        {
                            var catType = App.GetOfcCatList.SingleOrDefault(i => i.CategoryName == SelectedCat);
                            OfficeCategoryList AddCat = new OfficeCategoryList();
                            AddCat.Id = catType.Id;
                            AddCat.CategoryName = catType.CategoryName;
                            // Blank text gives a quantity of 0 and "3" gives 3; non-numeric text
                            // makes Convert throw, so the catch runs and the category is not
                            // added.
                            AddCat.Qty = !string.IsNullOrWhiteSpace(txtNoofDevice.Text) ? Convert.ToInt32(txtNoofDevice.Text) : 0;
                            ofcList.Add(AddCat);
                            //refresh list
                            lstCategory.ItemsSource = null;
                            // Setting the source to null and then back to the same list makes the
                            // list view rebuild its rows.
                            lstCategory.ItemsSource = ofcList;
                        }
                        else
                        {
                            DisplayAlert("Alert", "Category Already Selected", "OK");
                            Category.Focus();
                        }
                        // The quantity box is cleared whether the category was added or rejected.
                        txtNoofDevice.Text = "";
                    }
                }
            }
            catch (Exception)
            {
                Toast.MakeText(Android.App.Application.Context, "system is offline", ToastLength.Long).Show();
            }
        }
    }
}
