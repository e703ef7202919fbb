/*
 * Shows one item's name, description and serial and product numbers, found by id in the list
 * App.GetStolenList returns; the constructor stores the id, loads the XAML, then fills the labels.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Photographer.Models;
using Plugin.Messaging;

namespace Photographer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetailPage : ContentPage
    {
        int Code;
        public ItemDetailPage(int Id)
        {
            Code = Id;

            InitializeComponent();
            // Must follow InitializeComponent, which creates the labels Init fills.
            Init();
        }
        public void Init()
        {
            try
            {
                // Single throws when no item or more than one item has this id, so either case
                // shows the toast below.
                StolenList item = App.GetStolenList.Single(e => e.Id == Code);
                lblName.Text = item.Name;
                lblDescription.Text = item.Description;
                lblSrNo.Text = item.SrNo;
                lblProductNo.Text = item.ProductNo;
            }
            catch (Exception)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "system is offline", Android.Widget.ToastLength.Long).Show();
            }
        }
    }
}
