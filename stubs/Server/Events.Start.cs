// Replacement for the app's backend: start-up events (app version, this device's login, banner, notifications) and masters.
using Newtonsoft.Json.Linq;

namespace Server
{
    public static partial class Events
    {
        public static JObject VERIFY_APPVERSION(JObject q)
            => Result(Rows("SELECT CASE WHEN EXISTS (SELECT 1 FROM app_versions WHERE version = $1) THEN '1' ELSE '0' END", Text(q, "app_version")));

        public static JObject GET_MASTERS(JObject q)
            => Result(Rows("SELECT id, name FROM categories ORDER BY id"), Rows("SELECT id, name FROM states ORDER BY id"));

        /// <summary>The member logged in on this device: [device_id, mid, name, phone, password]; an empty set when none.</summary>
        public static JObject GETLOGGIN_STATUS(JObject q)
            => Result(Rows(@"SELECT d.device_id, m.mid, m.name, m.phone, m.password FROM devices d JOIN members m ON m.mid = d.mid
                             WHERE d.device_id = $1 AND d.loggin_status = 1", Text(q, "deviceID")));

        /// <summary>The first banner: [id, title, image], the image as data:image/png;base64,...</summary>
        public static JObject GET_BANNER(JObject q)
        {
            var rows = Rows("SELECT id, title, image FROM banners ORDER BY id LIMIT 1");
            return ResultOr101(rows, "No Banner Found");
        }

        /// <summary>One row per notification: [text].</summary>
        public static JObject GET_NOTIFICATIONS(JObject q)
        {
            var rows = Rows("SELECT text FROM notifications ORDER BY id");
            return ResultOr101(rows, "No Notifications Found");
        }
    }
}
