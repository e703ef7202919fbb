using System.Collections.ObjectModel;
using System.Windows.Input;
using Photographer.Models;
using Xamarin.Forms;

namespace Photographer.ViewModel
{
    public class ItemsViewModel
    {
        public ObservableCollection<StolenList> Items { get; } = new ObservableCollection<StolenList>();

        // the page loads the stolen list itself (AddStolenItem.Init); the command reloads the items from the list it left in App
        public ICommand LoadItemsCommand { get; }

        public ItemsViewModel()
        {
            LoadItemsCommand = new Command(() =>
            {
                Items.Clear();
                foreach (var item in App.GetStolenList ?? new System.Collections.Generic.List<StolenList>()) Items.Add(item);
            });
        }
    }
}
