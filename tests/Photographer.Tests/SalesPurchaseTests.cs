using System;
using System.Linq;
using Photographer.Models;
using Photographer.Views;
using Xamarin.Forms;
using Xunit;

namespace Photographer.Tests
{
    public class SalesPurchaseTests
    {
        static string[] Notes(AppSession app, string list)
            => Phone.Screen.Rows(app.Find<ListView>(list)).Select(c => c.BindingContext).Select(n => n is PurchaseList p ? p.Description : ((SalesPurchaseList)n).Description).ToArray();

        [Fact]
        public void Sales_EmptyListSaveAndSearch()
        {
            using (var app = new AppSession())
            {
                app.OpenDashboardAs("9876543210");
                app.Tap("Sale/Purchase");
                Assert.IsType<SalesPurchase>(app.Top);
                Assert.Equal("No Sales Found !!!", app.Find<Label>("lblNoSalesData").Text);

                app.Tap("btnForget");
                Assert.Equal("Please Enter Description", app.Alert());
                app.Type("txtSDescription", "Selling a Sony A7 III");
                app.Tap("btnForget");
                Assert.Equal("Sales Saved Successfully !!!", app.Alert());
                app.Type("txtSDescription", "Selling two softboxes");
                app.Tap("btnForget");
                app.Alert();
                Assert.Equal(new[] { "Selling two softboxes", "Selling a Sony A7 III" }, Notes(app, "SDescription"));
                var note = (SalesPurchaseList)Phone.Screen.Rows(app.Find<ListView>("SDescription"))[0].BindingContext;
                Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), note.Date);

                app.Type("SSearchDesc", "sony");
                Assert.Equal(new[] { "Selling a Sony A7 III" }, Notes(app, "SDescription"));
            }
        }

        [Fact]
        public void Purchase_EmptyListSaveAndSearch()
        {
            using (var app = new AppSession())
            {
                app.OpenDashboardAs("9876543210");
                app.Tap("Sale/Purchase");
                Phone.Screen.OpenTab("Purchase");
                Assert.Equal("No Puchase Found !!!", app.Find<Label>("lblNoData").Text);

                app.Tap("btnForget1");
                Assert.Equal("Please Enter Description", app.Alert());
                app.Type("txtPDescription", "Buying a gimbal");
                app.Tap("btnForget1");
                Assert.Equal("Purchase Saved Successfully !!!", app.Alert());
                app.Type("txtPDescription", "Buying 64 GB cards");
                app.Tap("btnForget1");
                app.Alert();
                Assert.Equal(new[] { "Buying 64 GB cards", "Buying a gimbal" }, Notes(app, "PDescription"));

                app.Type("PSearchDesc", "GIMBAL");
                Assert.Equal(new[] { "Buying a gimbal" }, Notes(app, "PDescription"));
            }
        }
    }
}
