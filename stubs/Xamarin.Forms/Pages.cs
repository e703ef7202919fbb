// Stand-in for Xamarin.Forms: the application, pages and navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        Page mainPage;

        public Application() { Current = this; }

        public static Application Current { get; set; }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                // The setter sends disappearing to the old page and appearing to the new one at
                // once, while Xamarin.Forms raises these when the platform actually shows the
                // page.
                mainPage?.SendDisappearing();
                mainPage = value;
                value.Parent = this;
                value.SendAppearing();
            }
        }

        public override IEnumerable<Element> LogicalChildren => new Element[] { MainPage };
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
    }

    public class Page : VisualElement
    {
        public string Title { get; set; }
        public bool IsBusy { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; }

        public Page() { ToolbarItems = new ElementCollection<ToolbarItem>(this); }

        /// <summary>The navigation of the nearest NavigationPage above this page.</summary>
        public INavigation Navigation
        {
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                    if (e is NavigationPage navigationPage) return navigationPage.Stack;
                // Here the getter itself throws when no NavigationPage is above the page; in
                // Xamarin.Forms, Navigation always returns an object and only the push fails.
                throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            }
        }

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => MainLoop.WaitForUser(Device.Phone.DisplayAlert(this, title, message, accept, cancel));

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
            => MainLoop.WaitForUser(Device.Phone.DisplayActionSheet(this, title, cancel, destruction, buttons));

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        public virtual void SendAppearing() => OnAppearing();
        public void SendDisappearing() => OnDisappearing();

        /// <summary>The phone's back key: true when the page handled it itself.</summary>
        public virtual bool SendBackButtonPressed() => OnBackButtonPressed();
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;
        public View Content { get => content; set { content = value; if (value != null) value.Parent = this; } }
        public override IEnumerable<Element> LogicalChildren => new Element[] { Content }.Concat(ToolbarItems);
    }

    [ContentProperty("Children")]
    public class TabbedPage : Page
    {
        public TabbedPage() { Children = new ElementCollection<Page>(this); }
        public IList<Page> Children { get; }
        public Page CurrentPage { get; set; }
        public override IEnumerable<Element> LogicalChildren => Children.Concat<Element>(ToolbarItems);
        public override void SendAppearing() { base.SendAppearing(); (CurrentPage ?? Children.FirstOrDefault())?.SendAppearing(); }
    }

    public class NavigationPage : Page
    {
        internal readonly NavigationProxy Stack;

        public NavigationPage(Page root)
        {
            Stack = new NavigationProxy(this);
            Stack.Pages.Add(root);
            root.Parent = this;
        }

        public Page CurrentPage => Stack.Pages.Last();
        public override IEnumerable<Element> LogicalChildren => new Element[] { CurrentPage };
        /// <summary>
        /// Only the top page gets appearing here, and the NavigationPage's own OnAppearing never
        /// runs, unlike Xamarin.Forms, which calls it too.
        /// </summary>
        public override void SendAppearing() => CurrentPage.SendAppearing();

        public override bool SendBackButtonPressed()
        {
            if (CurrentPage.SendBackButtonPressed()) return true;
            if (Stack.Pages.Count < 2) return false;
            Stack.PopAsync();
            return true;
        }

        /// <summary>
        /// Both setters do nothing here, unlike Xamarin.Forms, where they set attached properties
        /// on the page.
        /// </summary>
        public static void SetHasNavigationBar(BindableObject page, bool value) { }
        public static void SetHasBackButton(Page page, bool value) { }
    }

    internal sealed class NavigationProxy : INavigation
    {
        readonly NavigationPage owner;
        internal readonly List<Page> Pages = new List<Page>();

        public NavigationProxy(NavigationPage owner) { this.owner = owner; }

        public IReadOnlyList<Page> NavigationStack => Pages;

        public Task PushAsync(Page page)
        {
            owner.CurrentPage.SendDisappearing();
            Pages.Add(page);
            page.Parent = owner;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            var page = owner.CurrentPage;
            if (Pages.Count < 2) return Task.FromResult<Page>(null);
            Pages.RemoveAt(Pages.Count - 1);
            page.SendDisappearing();
            owner.CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }
    }
}
