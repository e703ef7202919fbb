/*
 * Builds the item template for the category list. Each row is a cell holding a horizontal stack
 * with the category name, a read-only quantity field, and edit and remove image buttons. Both
 * buttons carry the row item's Id as CommandParameter and route their Clicked events to page
 * handlers.
 */
namespace Photographer.Views
{
    using System;
    using System.Net.Http;
    using Photographer.CustomControl;
    using Photographer.Models;
    using Photographer.Settings;
    using Plugin.DeviceInfo;
    using Plugin.InputKit.Shared.Controls;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Employee Profile
    /// </summary>
    public partial class EmployeeProfile : ContentPage
    {
        /// <summary>
        /// Item template of the category list
        /// </summary>
        private DataTemplate CreateCategoryTemplate()
        {
            // Xamarin.Forms calls this factory for each row it creates, so every row gets its own
            // controls and handler subscriptions, bound to that row's item.
            return new DataTemplate(() =>
            {
                var cell = new ExtendedViewCell();
                // Set through the bindable property so the custom cell paints WhiteSmoke when its
                // row is selected.
                cell.SetValue(ExtendedViewCell.SelectedBackgroundColorProperty, Color.WhiteSmoke);

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var lblCategoryName = new Label
                {
                    FontSize = 15,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 150,
                    VerticalOptions = LayoutOptions.Center
                };
                lblCategoryName.SetBinding(Label.TextProperty, "CategoryName");
                layout.Children.Add(lblCategoryName);

                var qtyEntry = new Entry
                {
                    FontSize = 15,
                    WidthRequest = 50,
                    Keyboard = Keyboard.Numeric,
                    IsEnabled = false
                };
                // The entry is disabled, so the quantity is shown but cannot be typed over here.
                qtyEntry.SetBinding(Entry.TextProperty, "Qty");
                layout.Children.Add(qtyEntry);

                var btnCatEdit = new Button();
                btnCatEdit.Clicked += OnEdit;
                btnCatEdit.WidthRequest = 50;
                btnCatEdit.BackgroundColor = Color.Transparent;
                btnCatEdit.Image = "edit32.png";
                // No Command is set; the bound Id only rides on the button, so OnEdit can tell
                // which row was tapped by reading it from the sender.
                btnCatEdit.SetBinding(Button.CommandParameterProperty, "Id");
                layout.Children.Add(btnCatEdit);

                var btnCatRemove = new Button
                {
                    WidthRequest = 50,
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.FromHex("#FAFAFA"),
                    Image = "delete32.png"
                };
                btnCatRemove.SetBinding(Button.CommandParameterProperty, "Id");
                // The remove button's handler gets the row's Id the same way, from its sender's
                // CommandParameter.
                btnCatRemove.Clicked += btnCatRemove_Clicked;
                layout.Children.Add(btnCatRemove);

                cell.View = layout;
                return cell;
            });
        }
    }
}
