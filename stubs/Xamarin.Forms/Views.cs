// Stand-in for Xamarin.Forms: views, layouts, cells, templates, styles and resources. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class VisualElement : Element
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Clr(typeof(VisualElement), nameof(BackgroundColor));
        Style style;

        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public Color BackgroundColor { get; set; } = Color.Default;
        public double HeightRequest { get; set; } = -1;
        public double WidthRequest { get; set; } = -1;
        public double TranslationX { get; set; }
        public double TranslationY { get; set; }
        public double Scale { get; set; } = 1;
        public ResourceDictionary Resources { get; set; }
        public bool IsFocused { get; private set; }
        public event EventHandler<FocusEventArgs> Focused;

        public Style Style
        {
            get => style;
            // Setters are copied onto the element once, when the style is assigned; replacing the
            // style or setting null leaves the earlier values in place, whereas Xamarin.Forms
            // takes back the old style's setters.
            set { style = value; foreach (var setter in value?.Setters ?? new List<Setter>()) SetValue(setter.Property, setter.Value); }
        }

        /// <summary>
        /// Always succeeds and marks the element focused, and nothing here ever clears IsFocused;
        /// Xamarin.Forms leaves both to the platform.
        /// </summary>
        public bool Focus()
        {
            IsFocused = true;
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Clr(typeof(View), nameof(VerticalOptions));
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public Thickness Margin { get; set; }
        public IList<IGestureRecognizer> GestureRecognizers { get; }

        public View()
        {
            var gestures = new ObservableCollection<IGestureRecognizer>();
            gestures.CollectionChanged += (s, e) => { foreach (var g in e.NewItems?.OfType<Element>() ?? Enumerable.Empty<Element>()) g.Parent = this; };
            GestureRecognizers = gestures;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var g in GestureRecognizers.OfType<Element>()) if (!g.ContextSet) g.Parent = this;
        }
    }

    /// <summary>Animations end at once with their end value.</summary>
    public static class ViewExtensions
    {
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            view.TranslationX = x;
            view.TranslationY = y;
            return Task.FromResult(false);
        }

        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
        {
            view.Scale = scale;
            return Task.FromResult(false);
        }
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Clr(typeof(Layout), nameof(Padding));
        public Thickness Padding { get; set; }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() { Children = new ElementCollection<T>(this); }
        public IList<T> Children { get; }
        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public sealed class RowDefinition { }
    public sealed class ColumnDefinition { }

    public class Grid : Layout<View>
    {
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
    }

    public class AbsoluteLayout : Layout<View>
    {
        public const double AutoSize = -1;
        /// <summary>
        /// Both do nothing here, unlike Xamarin.Forms, where they store the flags and bounds used
        /// to place the child.
        /// </summary>
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) { }
        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) { }
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        View content;
        public View Content { get => content; set { content = value; if (value != null) value.Parent = this; } }
        public override IEnumerable<Element> LogicalChildren => new Element[] { Content };
    }

    public class Frame : ContentView { }

    public class ScrollView : ContentView { }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Clr(typeof(Label), nameof(Text));
        public string Text { get; set; }
        public Color TextColor { get; set; } = Color.Default;
        public double FontSize { get; set; } = 14;
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class Button : View
    {
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Clr(typeof(Button), nameof(CommandParameter));
        public string Text { get; set; }
        public Color TextColor { get; set; } = Color.Default;
        public Color BorderColor { get; set; } = Color.Default;
        public int BorderRadius { get; set; }
        public double FontSize { get; set; } = 14;
        public FontAttributes FontAttributes { get; set; }
        public FileImageSource Image { get; set; }
        public object CommandParameter { get; set; }
        public event EventHandler Clicked;

        /// <summary>A tap on the button.</summary>
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public abstract class InputView : View
    {
        string text;
        public Keyboard Keyboard { get; set; } = Keyboard.Default;
        public Color TextColor { get; set; } = Color.Default;
        public double FontSize { get; set; } = 14;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler Completed;

        public string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value;
                if (old != value) TextChanged?.Invoke(this, new TextChangedEventArgs(old, value));
            }
        }

        /// <summary>The return key.</summary>
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Clr(typeof(Entry), nameof(Text));
        public string Placeholder { get; set; }
        public Color PlaceholderColor { get; set; } = Color.Default;
        public bool IsPassword { get; set; }
    }

    public class Editor : InputView { }

    public class Image : View
    {
        public ImageSource Source { get; set; }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
    }

    public class Switch : View
    {
        bool toggled;
        public event EventHandler<ToggledEventArgs> Toggled;

        public bool IsToggled
        {
            get => toggled;
            set { if (toggled == value) return; toggled = value; Toggled?.Invoke(this, new ToggledEventArgs(value)); }
        }
    }

    public class DatePicker : View
    {
        DateTime date = DateTime.Today;
        public string Format { get; set; } = "d";
        public Color TextColor { get; set; } = Color.Default;
        public DateTime MinimumDate { get; set; } = new DateTime(1900, 1, 1);
        public DateTime MaximumDate { get; set; } = new DateTime(2100, 12, 31);
        public event EventHandler<DateChangedEventArgs> DateSelected;

        public DateTime Date
        {
            get => date;
            set
            {
                var old = date;
                // Only the time of day is cut off, and MinimumDate and MaximumDate are not
                // enforced here, while Xamarin.Forms clamps the date into that range.
                date = value.Date;
                if (old != date) DateSelected?.Invoke(this, new DateChangedEventArgs(old, date));
            }
        }
    }

    public class TimePicker : View
    {
        public string Format { get; set; } = "t";
        public TimeSpan Time { get; set; }
    }

    public class Picker : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Clr(typeof(Picker), nameof(ItemsSource));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Clr(typeof(Picker), nameof(SelectedItem));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Clr(typeof(Picker), nameof(SelectedIndex));
        IList itemsSource;
        int selectedIndex = -1;
        object selectedItem;

        public string Title { get; set; }
        public Color TextColor { get; set; } = Color.Default;
        public IList<string> Items { get; } = new List<string>();
        public BindingBase ItemDisplayBinding { get; set; }
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// The source is copied into Items once, through ItemDisplayBinding as it stands at that
        /// moment; later changes to the collection or to the binding are not picked up here, unlike
        /// Xamarin.Forms.
        /// </summary>
        public IList ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                Items.Clear();
                foreach (var item in value ?? new object[0])
                    Items.Add(ItemDisplayBinding is Binding b && b.TryEvaluate(item, typeof(string), out var text) ? text?.ToString() : item?.ToString());
                SelectedIndex = Math.Max(-1, Math.Min(SelectedIndex, Items.Count - 1));
                UpdateSelectedItem();
            }
        }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (selectedIndex == value) return;
                selectedIndex = value;
                UpdateSelectedItem();
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                SelectedIndex = ItemsSource != null ? ItemsSource.IndexOf(value) : Items.IndexOf(value as string);
            }
        }

        void UpdateSelectedItem()
            => selectedItem = selectedIndex < 0 || selectedIndex >= Items.Count ? null : ItemsSource != null ? ItemsSource[selectedIndex] : Items[selectedIndex];
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Clr(typeof(ListView), nameof(ItemsSource));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Clr(typeof(ListView), nameof(SelectedItem));

        readonly Dictionary<object, Cell> cells = new Dictionary<object, Cell>(ReferenceEqualityComparer.Instance);
        IEnumerable itemsSource;
        DataTemplate itemTemplate;

        /// <summary>Setting it (or the template) makes new rows, as the platform would.</summary>
        public IEnumerable ItemsSource { get => itemsSource; set { itemsSource = value; cells.Clear(); } }
        public DataTemplate ItemTemplate { get => itemTemplate; set { itemTemplate = value; cells.Clear(); } }
        /// <summary>
        /// Setting it directly raises no ItemSelected here; in Xamarin.Forms, any change of the
        /// selected item does.
        /// </summary>
        public object SelectedItem { get; set; }
        public bool HasUnevenRows { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public bool IsRefreshing { get; set; }
        public int RowHeight { get; set; } = -1;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        /// <summary>
        /// Only sets the flag, and there is no Refreshing event or refresh command here, unlike
        /// Xamarin.Forms, which raises and runs them.
        /// </summary>
        public void BeginRefresh() => IsRefreshing = true;
        public void EndRefresh() => IsRefreshing = false;
        /// <summary>
        /// Does nothing here, where Xamarin.Forms scrolls the item into view.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated) { }

        /// <summary>The row of an item, built from the item template and bound to the item.</summary>
        public Cell CreateCell(object item)
        {
            if (item != null && cells.TryGetValue(item, out var made)) return made;
            var cell = ItemTemplate?.CreateContent() as Cell ?? new TextCell { Text = item?.ToString() };
            if (item != null) cells[item] = cell;
            cell.Parent = this;
            cell.BindingContext = item;
            return cell;
        }

        /// <summary>A tap on the row of an item.</summary>
        public void SendItemTapped(object item)
        {
            // ItemSelected is raised on every tap here, even for the item already selected;
            // Xamarin.Forms raises it only when the selection changes, and then raises ItemTapped.
            SelectedItem = item;
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item));
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item));
        }
    }

    public abstract class Cell : Element { }

    public class TextCell : Cell
    {
        public string Text { get; set; }
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;
        public View View { get => view; set { view = value; if (value != null) value.Parent = this; } }
        public override IEnumerable<Element> LogicalChildren => new Element[] { View };
    }

    public class DataTemplate
    {
        readonly Func<object> loadTemplate;
        public DataTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate; }
        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type)) { }
        public object CreateContent() => loadTemplate();
    }

    public interface IGestureRecognizer { }

    public class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public event EventHandler Tapped;

        /// <summary>A tap on the view that holds this recognizer.</summary>
        public void SendTapped(View sender)
        {
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    public class ToolbarItem : Element
    {
        public string Text { get; set; }
        public FileImageSource Icon { get; set; }
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
        public event EventHandler Clicked;

        /// <summary>A tap on the item.</summary>
        public void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();
        public void Add(string key, object value) => items.Add(key, value);
        public object this[string key] { get => items[key]; set => items[key] = value; }
        public bool ContainsKey(string key) => items.ContainsKey(key);
        public bool TryGetValue(string key, out object value) => items.TryGetValue(key, out value);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public sealed class Command : ICommand
    {
        readonly Action<object> execute;
        public Command(Action execute) { this.execute = _ => execute(); }
        public Command(Action<object> execute) { this.execute = execute; }
        /// <summary>
        /// Handlers are ignored and CanExecute is always true, so the command can never be disabled
        /// here; Xamarin.Forms also takes a canExecute function and raises CanExecuteChanged from
        /// ChangeCanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute(parameter);
    }
}
