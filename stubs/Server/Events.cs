// Replacement for the app's backend: the storage and reply helpers every event handler uses.
// Each public static method of Events named after an eventID answers that event (see server-contract: one handler per event).
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static partial class Events
    {
        public static SqliteConnection Db;
        static readonly Random random = new Random();

        static SqliteCommand Command(string sql, object[] args)
        {
            var command = Db.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < args.Length; i++) command.Parameters.AddWithValue("$" + (i + 1), args[i] ?? DBNull.Value);
            return command;
        }

        /// <summary>Runs SQL whose parameters are $1, $2, ...; returns the rows changed.</summary>
        public static int Exec(string sql, params object[] args)
        {
            using (var command = Command(sql, args)) return command.ExecuteNonQuery();
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (var command = Command(sql, args))
            {
                var value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        /// <summary>A result set: one JSON array per row, the columns in the order the SQL selects them (NULL becomes "").</summary>
        public static JArray Rows(string sql, params object[] args)
        {
            var rows = new JArray();
            using (var command = Command(sql, args))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    rows.Add(new JArray(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "" : reader.GetValue(i))));
            return rows;
        }

        /// <summary>{"r_code":"100","r_data":{"result":[set0, set1, ...]}}</summary>
        public static JObject Result(params JArray[] sets) => Reply("100", new JObject { ["result"] = new JArray(sets) });

        /// <summary>The rows as result set 0, or 101 with the message when there are none.</summary>
        static JObject ResultOr101(JArray rows, string none) => rows.Count > 0 ? Result(rows) : Message("101", none);

        /// <summary>{"r_code":code,"r_data":text}; "Success" with code 100 is what the app waits for after a change.</summary>
        public static JObject Message(string code, string text) => Reply(code, text);

        public static JObject Success() => Message("100", "Success");

        /// <summary>{"r_code":"100","r_data":{"return":"True"|"False","result":result}} (OTP and mobile number checks)</summary>
        public static JObject Return(bool ok, JToken result) => Reply("100", new JObject { ["return"] = ok ? "True" : "False", ["result"] = result });

        static JObject Reply(string code, JToken data) => new JObject { ["r_code"] = code, ["r_data"] = data };

        /// <summary>A text field of the request (null when absent or null).</summary>
        public static string Text(JObject request, string key) => request[key]?.Type == JTokenType.Null ? null : (string)request[key];

        /// <summary>A number field the app sends as a number or as a digit string (0 when absent or blank).</summary>
        public static int Number(JObject request, string key)
            => int.TryParse(Text(request, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0;

        public static string Today() => DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        public static string Now() => DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>Makes an OTP here (never the app) and "sends" it by SMS: prints it on the console.</summary>
        public static int SendOtp(string phone)
        {
            var code = random.Next(1000, 10000);
            Console.WriteLine($"SMS to {phone}: {code}");
            return code;
        }
    }
}
