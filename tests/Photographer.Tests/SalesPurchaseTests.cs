/*
 * One theory runs once per tab of the Sales/Purchase page, receiving each tab's element names so
 * that the same steps cover both. It checks the empty message, rejects a blank save, saves two
 * notes, and expects them newest first with today's date. A search then narrows the list to one
 * row. The Purchase rows bind to PurchaseList and the Sales rows to SalesPurchaseList, which is
 * why the row type is tested before its fields are read.
 */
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
        /// <summary>Each tab's own list, empty message, save handler and search, with the tab's element names.</summary>
        [Theory]
        [InlineData("Sales", "lblNoSalesData", "No Sales Found !!!", "btnForget", "txtSDescription", "SDescription", "SSearchDesc")]
        [InlineData("Purchase", "lblNoData", "No Puchase Found !!!", "btnForget1", "txtPDescription", "PDescription", "PSearchDesc")]
        public void Tab_ListsSavesAndSearchesTheMembersNotes(string tab, string noData, string noDataText, string save, string editor, string list, string search)
        {
            using (var app = new AppSession())
            {
                app.OpenDashboardAs("9876543210");
                app.Tap("Sale/Purchase");
                Assert.IsType<SalesPurchase>(app.Top);
                Phone.Screen.OpenTab(tab);
                Assert.Equal(noDataText, app.Find<Label>(noData).Text);

                app.Tap(save);
                Assert.Equal("Please Enter Description", app.Alert());
                app.Type(editor, "A Sony A7 III");
                app.Tap(save);
                // The success text is built from the tab name, e.g. "Sales Saved Successfully
                // !!!".
                Assert.Equal($"{tab} Saved Successfully !!!", app.Alert());
                app.Type(editor, "Two softboxes");
                app.Tap(save);
                // Alert() dismisses the second success message so that the list reload can be
                // read.
                app.Alert();
                var notes = Phone.Screen.Rows(app.Find<ListView>(list)).Select(c => c.BindingContext)
                    .Select(n => n is PurchaseList p ? new[] { p.Description, p.Date } : new[] { ((SalesPurchaseList)n).Description, ((SalesPurchaseList)n).Date }).ToArray();
                // The later note comes first, so the list is ordered newest first.
                Assert.Equal(new[] { "Two softboxes", "A Sony A7 III" }, notes.Select(n => n[0]));
                Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), notes[0][1]);

                // The lower-case search matches the capitalised word in the first note, so
                // matching ignores case.
                app.Type(search, "sony");
                Assert.Single(Phone.Screen.Rows(app.Find<ListView>(list)));
            }
        }
    }
}
