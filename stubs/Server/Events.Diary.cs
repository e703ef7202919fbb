// Replacement for the app's backend: diary and calendar events (GET_MASTERSMEMBERWISE, GET_REMAININGQTYCATEGORYWISE, BOOK_EQUIPMENT, UPDATE_EQUIPMENT, GET_BOOKINGDATE, PERTICULAREMOVE_BOOKINGDATE, CLEAR_BOOKINGDATE, ATTEND, GET_BOOKING_DATEEMPWISE, GET_LOADCALENDAR, GET_REMAINBOOKQTYCATEGORYWISE, BIND_SHIFTBOOKWISE).
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static partial class Events
    {
        /// <summary>A date the app sends as yyyy-MM-dd or yyyy/MM/dd (any separator), as yyyy-MM-dd; anything else as it came.</summary>
        static string Day(string text)
        {
            var m = Regex.Match(text ?? "", @"^\s*(\d{4})\D(\d{1,2})\D(\d{1,2})");
            return m.Success ? $"{m.Groups[1].Value}-{int.Parse(m.Groups[2].Value):D2}-{int.Parse(m.Groups[3].Value):D2}" : text;
        }

        /// <summary>A TimeSpan the app sends ("HH:mm:ss" or "HH:mm:ss.fffffff") as HH:mm:ss; null when it is not a time.</summary>
        static string Clock(string text)
            => TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var t) ? new DateTime(t.Ticks % TimeSpan.TicksPerDay).ToString("HH:mm:ss", CultureInfo.InvariantCulture) : null;

        public static JObject GET_MASTERSMEMBERWISE(JObject q)
            => Result(Rows("SELECT c.id, c.name FROM member_categories mc JOIN categories c ON c.id = mc.category_id WHERE mc.mid = $1 ORDER BY c.id", Number(q, "mid")));

        // r_data is an array of two objects: [{"result":[[[total]]]},{"result":[[[qty],[qty],...]]}]
        public static JObject GET_REMAININGQTYCATEGORYWISE(JObject q)
        {
            int mid = Number(q, "mid"), category = Number(q, "Category");
            var total = Rows("SELECT COALESCE((SELECT qty FROM member_categories WHERE mid = $1 AND category_id = $2), 0)", mid, category);
            var booked = Rows("SELECT qty FROM bookings WHERE mid = $1 AND category_id = $2 AND booking_date = $3 ORDER BY booking_id", mid, category, Day(Text(q, "booking_date")));
            return Reply("100", new JArray(new JObject { ["result"] = new JArray { total } }, new JObject { ["result"] = new JArray { booked } }));
        }

        public static JObject BOOK_EQUIPMENT(JObject q)
        {
            Exec(@"INSERT INTO bookings (mid, category_id, booking_date, booking_time, qty, client_name, client_address, shift_description, shift, description, status)
                   VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, 'Book')",
                Number(q, "mid"), Number(q, "Category"), Day(Text(q, "booking_date")) ?? Today(), Clock(Text(q, "booking_time")) ?? "00:00:00", Number(q, "qty"),
                Text(q, "client_name"), Text(q, "client_address"), Text(q, "shift_description"), Text(q, "Shift") ?? "", Text(q, "Description"));
            return Success();
        }

        public static JObject UPDATE_EQUIPMENT(JObject q)
        {
            var changed = Exec(@"UPDATE bookings SET booking_date = COALESCE($2, booking_date), booking_time = COALESCE($3, booking_time), qty = $4, client_name = $5,
                   client_address = $6, shift_description = $7, shift = $8, description = $9 WHERE booking_id = $1",
                Number(q, "booking_id"), Day(Text(q, "booking_date")), Clock(Text(q, "booking_time")), Number(q, "Qty"), Text(q, "client_name"),
                Text(q, "client_address"), Text(q, "shift_description"), Text(q, "Shift") ?? "", Text(q, "Description"));
            return changed > 0 ? Success() : Message("101", "Booking Not Found");
        }

        public static JObject GET_BOOKINGDATE(JObject q)
        {
            var rows = Rows(@"SELECT b.booking_time, b.booking_date, b.client_name, b.client_address, b.shift_description, b.shift, b.description,
                   CAST(b.booking_id AS TEXT), c.name, b.category_id, b.qty
                   FROM bookings b LEFT JOIN categories c ON c.id = b.category_id WHERE b.mid = $1 ORDER BY b.booking_date, b.booking_time, b.booking_id", Number(q, "mid"));
            return ResultOr101(rows, "No Booking Found");
        }

        public static JObject PERTICULAREMOVE_BOOKINGDATE(JObject q)
            => Exec("DELETE FROM bookings WHERE booking_id = $1", Number(q, "booking_id")) > 0 ? Success() : Message("101", "Booking Not Found");

        public static JObject CLEAR_BOOKINGDATE(JObject q)
        {
            Exec("DELETE FROM bookings WHERE mid = $1", Number(q, "mid"));
            return Success();
        }

        // The app sends no booking_id and no mid: the booking is found by client name, date and category.
        public static JObject ATTEND(JObject q)
            => Exec("UPDATE bookings SET status = 'Attend' WHERE client_name IS $1 AND booking_date = $2 AND category_id = $3",
                   Text(q, "client_name"), Day(Text(q, "date")), Number(q, "category_id")) > 0 ? Success() : Message("101", "Booking Not Found");

        // Column [1] is dd/MM/yyyy: MyCalender splits it on '/'.
        public static JObject GET_BOOKING_DATEEMPWISE(JObject q)
            => Result(Rows("SELECT booking_id, strftime('%d/%m/%Y', booking_date), shift FROM bookings WHERE mid = $1 ORDER BY booking_date, booking_time, booking_id", Number(q, "mid")));

        public static JObject GET_LOADCALENDAR(JObject q) => BookedMonth(q);

        public static JObject GET_REMAINBOOKQTYCATEGORYWISE(JObject q) => BookedMonth(q);

        /// <summary>rs[0] = [[the member's qty of the category]] (always one row), rs[1] = [date, booked qty] per booked day of the month.</summary>
        static JObject BookedMonth(JObject q)
        {
            int mid = Number(q, "mid"), category = Number(q, "Category");
            var month = $"{Number(q, "Year"):D4}-{Number(q, "Month"):D2}";
            return Result(
                Rows("SELECT COALESCE((SELECT qty FROM member_categories WHERE mid = $1 AND category_id = $2), 0)", mid, category),
                Rows(@"SELECT booking_date, SUM(qty) FROM bookings WHERE mid = $1 AND category_id = $2 AND substr(booking_date, 1, 7) = $3
                       GROUP BY booking_date ORDER BY booking_date", mid, category, month));
        }

        public static JObject BIND_SHIFTBOOKWISE(JObject q)
        {
            int mid = Number(q, "mid");
            var day = Day(Text(q, "booking_date"));
            return Result(Rows("SELECT COUNT(*) FROM bookings WHERE mid = $1 AND booking_date = $2", mid, day),
                Rows("SELECT booking_id, shift FROM bookings WHERE mid = $1 AND booking_date = $2 ORDER BY booking_time, booking_id", mid, day));
        }
    }
}
