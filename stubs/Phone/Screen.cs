// Stand-in for the phone's screen and touch: shows the top page as text and carries out the user's actions on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Plugin.InputKit.Shared.Controls;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;

namespace Phone
{
    public static class Screen
    {
        /// <summary>The page the user sees: the top of the navigation stack, or the open tab.</summary>
        public static Page Top => Open(Application.Current.MainPage);

        static Page Open(Page page)
            => page is NavigationPage navigation ? Open(navigation.CurrentPage)
             : page is TabbedPage tabs ? Open(tabs.CurrentPage ?? tabs.Children.First())
             : page;

        /// <summary>The page class the user sees (the tabbed page rather than its tab).</summary>
        public static Page TopPage => Top.Parent as TabbedPage ?? Top;

        // ---- what is on the screen ----

        public static string Show(RecordingPhone phone)
        {
            var text = new StringBuilder();
            var tabs = Top.Parent as TabbedPage;
            text.AppendLine($"== {TopPage.GetType().Name}: {TopPage.Title}" + (tabs == null ? "" : " | tabs: " + string.Join(" ", tabs.Children.Select(t => t == Top ? $"<{t.Title}>" : t.Title))));
            if (Top.ToolbarItems.Count > 0) text.AppendLine("toolbar: " + string.Join(" ", Top.ToolbarItems.Select(t => $"[{t.Text ?? t.Icon?.File}]")));
            foreach (var (element, depth) in Visible(Top, 0))
            {
                var line = Describe(element);
                if (line != null) text.AppendLine(new string(' ', depth) + line);
            }
            foreach (var dialog in phone.Dialogs) text.AppendLine((dialog.Message == null ? "SHEET " : "ALERT ") + dialog);
            return text.ToString();
        }

        static IEnumerable<(Element, int)> Visible(Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible) yield break;
            yield return (element, depth);
            if (element is ListView || element is Page && element != Top) yield break;
            foreach (var child in element.LogicalChildren.Where(c => c != null && !(c is ToolbarItem)))
                foreach (var item in Visible(child, depth + 1)) yield return item;
        }

        static string Describe(Element element)
        {
            var name = NameOf(element);
            var tap = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? " (tap)" : "";
            var off = element is VisualElement v && !v.IsEnabled && !(element is Layout) ? " (disabled)" : "";
            string Named(string kind) => name == null ? kind : $"{kind} {name}";
            switch (element)
            {
                case Label label: return label.Text == null && tap == "" ? null : $"{Named("label")}: {label.Text}{tap}";
                case Entry entry: return $"{Named("entry")}: \"{entry.Text}\"" + (entry.Placeholder == null ? "" : $" ({entry.Placeholder})") + off;
                case Editor editor: return $"{Named("editor")}: \"{editor.Text}\"{off}";
                case Button button: return $"{Named("button")}: [{button.Text ?? button.Image?.File}]{off}";
                case Picker picker:
                    return $"{Named("picker")}" + (picker.Title == null ? "" : $" ({picker.Title})") + $": {string.Join(" | ", picker.Items)}; selected: {picker.Items.ElementAtOrDefault(picker.SelectedIndex) ?? "none"}{off}";
                case Switch toggle: return $"{Named("switch")}: {(toggle.IsToggled ? "on" : "off")}{off}";
                case DatePicker date: return $"{Named("date")}: {date.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)}{off}";
                case TimePicker time: return $"{Named("time")}: {time.Time:hh\\:mm}{off}";
                case Image image: return image.Source == null && tap == "" ? null : $"{Named("image")}: {image.Source}{tap}";
                case CheckBox check: return $"{Named("check")}: [{(check.IsChecked ? "x" : " ")}] {check.Text}";
                case SfCalendar calendar:
                    return $"{Named("calendar")}: {calendar.MoveToDate:MMMM yyyy}" + (calendar.BlackoutDates.Count == 0 ? "" : "; booked: " + string.Join(", ", calendar.BlackoutDates.Select(d => d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture))));
                case ActivityIndicator busy: return busy.IsRunning ? "(busy)" : null;
                case ListView list:
                    var rows = Rows(list);
                    return $"{Named("list")}: {rows.Count} rows" + string.Concat(rows.Select((cell, i) => $"\n   row {i + 1}: " + string.Join(" | ", Visible(cell, 0).Select(e => Describe(e.Item1)).Where(s => s != null))));
                default: return tap == "" ? null : $"{Named(element.GetType().Name)}{tap}";
            }
        }

        /// <summary>The rows of a list, each built from its item template and bound to its item.</summary>
        public static List<Cell> Rows(ListView list)
            => (list.ItemsSource ?? new object[0]).Cast<object>().Select(list.CreateCell).ToList();

        // ---- finding what the user points at ----

        /// <summary>The x:Name (or field name) of an element on the page, or inside a list row's template.</summary>
        public static string NameOf(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                var hit = e.NameScope?.FirstOrDefault(p => p.Value == element).Key;
                if (hit != null) return hit;
                if (e is Page page)
                    foreach (var field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                        if (field.GetValue(page) == element) return field.Name;
            }
            return null;
        }

        static IEnumerable<Element> Everything(Element root) => Visible(root, 0).Select(e => e.Item1);

        /// <summary>The visible element of that name on the page, or the first visible one that shows that text.</summary>
        public static T Find<T>(string nameOrText, Element within = null) where T : Element
        {
            var all = Everything(within ?? Top).OfType<T>().ToList();
            return all.FirstOrDefault(e => NameOf(e) == nameOrText) ?? all.FirstOrDefault(e => TextOf(e) == nameOrText)
                ?? all.FirstOrDefault(e => e.GetType().Name.ToLowerInvariant() == nameOrText)
                ?? throw new InvalidOperationException($"No {typeof(T).Name} '{nameOrText}' on {TopPage.GetType().Name}");
        }

        static string TextOf(Element e) => e is Button b ? b.Text ?? b.Image?.File : e is Label l ? l.Text : e is ToolbarItem t ? t.Text : (e as Image)?.Source?.ToString();

        // ---- the user's actions ----

        /// <summary>Taps into an entry or editor by name (an unnamed one by its kind, "entry"), which focuses it, and types;
        /// with a row number, the one inside that list row.</summary>
        public static void Type(string entry, string text, int row = 0)
        {
            var view = Find<InputView>(entry, Row(row));
            view.Focus();
            view.Text = text;
        }

        static Element Row(int row) => row == 0 ? null : Rows(Everything(Top).OfType<ListView>().First())[row - 1];

        /// <summary>Taps a button, toolbar item or tappable view by name or text; with a row number, the one inside that row of the first visible list.</summary>
        public static void Tap(string target, int row = 0)
        {
            var item = Top.ToolbarItems.FirstOrDefault(t => t.Text == target || NameOf(t) == target);
            if (item != null && row == 0) { item.Activate(); return; }
            var view = Find<View>(target, Row(row));
            if (view is Button button) { button.SendClicked(); return; }
            for (var e = view; e != null; e = e.Parent as View)
            {
                var tap = e.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null) { tap.SendTapped(e); return; }
            }
            throw new InvalidOperationException($"'{target}' cannot be tapped");
        }

        /// <summary>Taps row n (from 1) of a list (the first visible list when none is named).</summary>
        public static void TapRow(int row, string list = null)
        {
            var view = list == null ? Everything(Top).OfType<ListView>().First() : Find<ListView>(list);
            view.SendItemTapped(view.ItemsSource.Cast<object>().ElementAt(row - 1));
        }

        public static void Pick(string picker, string item)
        {
            var view = Find<Picker>(picker);
            var index = view.Items.IndexOf(item);
            if (index < 0) throw new InvalidOperationException($"'{item}' is not in {picker}");
            view.SelectedIndex = index;
        }

        public static void Toggle(string name) { var view = Find<Switch>(name); view.IsToggled = !view.IsToggled; }

        public static void SetDate(string name, DateTime date) => Find<DatePicker>(name).Date = date;

        public static void SetTime(string name, TimeSpan time) => Find<TimePicker>(name).Time = time;

        public static void OpenTab(string title)
        {
            var tabs = (TabbedPage)TopPage;
            tabs.CurrentPage = tabs.Children.First(t => t.Title == title);
        }

        /// <summary>The phone's back key.</summary>
        public static void Back() => Application.Current.MainPage.SendBackButtonPressed();
    }
}
