// Stand-in for Syncfusion's SfCalendar (Syncfusion.SfCalendar.XForms): a plain view holding the settings the app sets,
// and the platform's ICalendarDirection, which moves the calendar shown last by a month.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

[assembly: Dependency(typeof(Syncfusion.SfCalendar.XForms.CalendarDirection))]

namespace Syncfusion.SfCalendar.XForms
{
    public enum ViewMode { MonthView, YearView }
    public enum TransitionMode { Float, Card, None }
    public enum SelectionMode { SingleSelection, MultiSelection, RangeSelection, MultiRangeSelection }

    public class MonthLabelSettings
    {
        public string DateFormat { get; set; }
        public string DayFormat { get; set; }
        public int DayLabelSize { get; set; }
    }

    public class MonthViewSettings
    {
        public Color CurrentMonthBackgroundColor { get; set; }
        public Color CurrentMonthTextColor { get; set; }
        public Color DateSelectionColor { get; set; }
        public Color SelectedDayTextColor { get; set; }
        public MonthLabelSettings MonthLabelSettings { get; set; }
    }

    /// <summary>
    /// Holds settings only and draws nothing; the Syncfusion control renders a month grid and
    /// raises selection events.
    /// </summary>
    public class SfCalendar : View
    {
        /// <summary>
        /// Records itself as Last for CalendarDirection to move; the Syncfusion control keeps no
        /// such static.
        /// </summary>
        public SfCalendar() { Last = this; }

        internal static SfCalendar Last { get; private set; }

        public DateTime MinDate { get; set; }
        public DateTime MaxDate { get; set; }
        public DateTime MoveToDate { get; set; } = DateTime.Today;
        public MonthViewSettings MonthViewSettings { get; set; }
        public ViewMode ViewMode { get; set; }
        public TransitionMode TransitionMode { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public bool ShowInlineEvents { get; set; }
        public List<DateTime> BlackoutDates { get; set; } = new List<DateTime>();
    }

    public interface ICalendarDirection
    {
        void Forward();
        void Backward();
    }

    public sealed class CalendarDirection : ICalendarDirection
    {
        public void Forward() { if (SfCalendar.Last != null) SfCalendar.Last.MoveToDate = SfCalendar.Last.MoveToDate.AddMonths(1); }
        public void Backward() { if (SfCalendar.Last != null) SfCalendar.Last.MoveToDate = SfCalendar.Last.MoveToDate.AddMonths(-1); }
    }
}
