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
                    string sel;
                    int selectedIndex;
                    sel = Convert.ToString(Category.SelectedIndex);
                    if (int.TryParse(sel, out selectedIndex) == true && selectedIndex != -1)
                    {
                        //display info
                        Category.Title = "Category";
                        dispCategory.IsVisible = true;
                        disList.IsVisible = true;

                        //add item to list
                        var SelectedCat = Category.Items[selectedIndex];
                        var item1 = ofcList.SingleOrDefault(r => r.CategoryName == SelectedCat);
                        if (item1 == null)
                        {
                            var Cat1 = App.GetOfcCatList.SingleOrDefault(i => i.CategoryName == SelectedCat);
                            OfficeCategoryList Off_CatLst = new OfficeCategoryList();
                            Off_CatLst.Id = Cat1.Id;
                            Off_CatLst.CategoryName = Cat1.CategoryName;
                            Off_CatLst.Qty = !string.IsNullOrWhiteSpace(txtNoofDevice.Text) ? Convert.ToInt32(txtNoofDevice.Text) : 0;
                            ofcList.Add(Off_CatLst);
                            //refresh list
                            lstCategory.ItemsSource = null;
                            lstCategory.ItemsSource = ofcList;
                        }
                        else
                        {
                            DisplayAlert("Alert", "Category Already Selected", "OK");
                            Category.Focus();
                        }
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
