using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Phone;
using Photographer;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Photographer.Tests
{
    /// <summary>
    /// One run of the app as the phone runs it: the backend replacement on a free port with a new database,
    /// App.RestUrl pointed at it, and the app booted on the stand-in's main loop by the phone's own Boot.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        /// <summary>
        /// The server process owns the database file and is killed in Dispose before the file is
        /// deleted.
        /// </summary>
        readonly Process server;
        readonly List<string> serverOutput = new List<string>();
        /// <summary>
        /// A new file per session, so no test sees another's rows.
        /// </summary>
        readonly string database = Path.Combine(Path.GetTempPath(), $"photographer-{Guid.NewGuid():N}.db");
        public readonly RecordingPhone Phone = new RecordingPhone();
        public readonly MainLoop Loop;
        public readonly string Url;

        /// <summary>
        /// beforeStart runs after the app's statics are cleared and before Boot, so anything it
        /// sets is what the first page sees.
        /// </summary>
        public AppSession(Action<AppSession> beforeStart = null)
        {
            // Port 0 makes the OS choose a free port. The listener is stopped so the server can
            // bind that port, and the port is reserved only while the listener runs.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}/";
            server = Process.Start(new ProcessStartInfo("dotnet", $"Server.dll --port {port} --db \"{database}\"")
            {
                WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true, UseShellExecute = false
            });
            // Output arrives on another thread, hence the lock. A null line marks the end of the
            // stream.
            server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (serverOutput) serverOutput.Add(e.Data); };
            server.BeginOutputReadLine();
            var clock = Stopwatch.StartNew();
            // This waits for the server's start-up line, polling every 50 ms. It fails at once if
            // the server exits, or after 30 s.
            while (!serverOutput.ToList().Any(line => line.StartsWith("Photographer server")))
            {
                Assert.False(server.HasExited, "the server stopped");
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "the server did not start");
                System.Threading.Thread.Sleep(50);
            }
            // The App statics live for the whole test process and would carry over from the
            // previous session, which is also why tests run one at a time.
            ClearApp();
            beforeStart?.Invoke(this);
            Loop = Program.Boot(Phone);
            Run();
        }

        /// <summary>The app's statics as a new process has them, App.RestUrl pointed at this server.</summary>
        void ClearApp()
        {
            // Only writable public static fields are reset: value types to their default,
            // references to null. Init-only fields are left as they are.
            foreach (var field in typeof(App).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => !f.IsInitOnly))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            // This is set after the reset, which would otherwise have cleared it.
            App.RestUrl = Url;
        }

        /// <summary>Starts the app again on this device (a new process): new App(), whose root is a new Default.</summary>
        public void Restart()
        {
            ClearApp();
            // The same main loop is kept. Only the app's statics and root page start again.
            new App();
            Run();
        }

        /// <summary>Runs the app until it is idle (waiting for the user).</summary>
        public void Run() => Assert.True(Loop.RunUntilIdle(TimeSpan.FromSeconds(30)), "the app did not become idle");

        public Page Top => Screen.TopPage;
        public T Find<T>(string name) where T : Element => Screen.Find<T>(name);

        /// <summary>Whether a visible element of that name (or text) is on the screen.</summary>
        public bool Shows(string name)
        {
            // Find throws InvalidOperationException when nothing matches. Any other exception
            // still propagates.
            try { Screen.Find<Element>(name); return true; }
            catch (InvalidOperationException) { return false; }
        }

        public void Type(string entry, string text, int row = 0) { Screen.Type(entry, text, row); Run(); }
        public void Tap(string target, int row = 0) { Screen.Tap(target, row); Run(); }
        public void TapRow(int row, string list = null) { Screen.TapRow(row, list); Run(); }
        public void Pick(string picker, string item) { Screen.Pick(picker, item); Run(); }

        /// <summary>The text of the oldest open alert; answers it with its first button.</summary>
        public string Alert(string button = null)
        {
            var dialog = Phone.Dialogs.FirstOrDefault() ?? throw new Xunit.Sdk.XunitException("no alert is open");
            // The app handles the answer during the Run that follows.
            Assert.True(Phone.Answer(button ?? dialog.Buttons[0]));
            Run();
            // An alert with no message is identified by its title.
            return dialog.Message ?? dialog.Title;
        }

        /// <summary>The OTPs the server "sent by SMS" to the phone, oldest first.</summary>
        public List<string> Otps(string phone)
        {
            // The phone goes into the pattern unescaped, so it must be digits. "SMS to 9876543210:
            // 4821" gives "4821".
            lock (serverOutput)
                return serverOutput.Select(line => Regex.Match(line, $@"^SMS to {phone}: (\d+)$")).Where(m => m.Success).Select(m => m.Groups[1].Value).ToList();
        }

        /// <summary>
        /// This throws when the server has logged no OTP for that phone yet.
        /// </summary>
        public string Otp(string phone) => Otps(phone).Last();

        /// <summary>Asks the server directly (to see what it stored).</summary>
        public JObject Post(object request)
        {
            using (var client = new HttpClient())
            {
                // Blocking on Result keeps the test synchronous. The body is the request object as
                // JSON, sent as text/json.
                var reply = client.PostAsync(Url, new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "text/json")).Result;
                return JObject.Parse(reply.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>Reads or changes the server's stored data by hand (a test's own setup and checks); the first value.</summary>
        public object Sql(string sql)
        {
            // A separate connection beside the server's own, opened on the same file.
            using (var db = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + database))
            {
                db.Open();
                // The first column of the first row, or null when there are no rows. SQLite
                // integers come back as long, hence 0L in the checks.
                using (var command = db.CreateCommand()) { command.CommandText = sql; return command.ExecuteScalar(); }
            }
        }

        /// <summary>A small picture file (1 or 2 pixels wide), as a photo the user picks.</summary>
        public static string Photo(int width = 1)
        {
            // The name depends only on the width, so repeated calls overwrite the same file.
            var path = Path.Combine(Path.GetTempPath(), $"photographer-test-{width}.png");
            // Any width other than 1 writes the second picture.
            File.WriteAllBytes(path, Convert.FromBase64String(width == 1
                ? "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgKDwIAAK8AXAD1A0bAAAAAElFTkSuQmCC"
                : "iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAIAAAB7QOjdAAAADUlEQVR4nGP4zwAE/wEHAAH/4iOeWQAAAABJRU5ErkJggg=="));
            return path;
        }

        /// <summary>Registers a member from the login page through the app's sign-up and OTP pages; ends on LogIn.</summary>
        public void Register(string phone, string password = "secret", string name = "Ravi Kumar", string category = "Photographer", int qty = 3,
            string state = "Maharashtra", string address = "12 MG Road, Pune")
        {
            Tap("NEW USER");
            Type("txtCompanyName", name + " Studio");
            Type("txtname", name);
            Type("txtCompanyadd", address);
            Pick("PState", state);
            Type("txtWebsite", "www.ravistudio.in");
            Type("txtEmail", "ravi@studio.in");
            Type("txtPhone", phone);
            Pick("Category", category);
            Type("txtNoofDevice", qty.ToString());
            Tap("btnAddCategory");
            // The picker must be set before Image1 is tapped, because the tap asks for the file.
            Phone.PhotoPicker = () => Photo();
            Tap("Image1");
            Type("txtAboutUs", "Weddings and events, www.ravistudio.in");
            Type("txtPassword", password);
            Type("txtRePassword", password);
            Tap("Register");
            // The OTP is read from the server's log only after Register was tapped.
            Type("txtOtp", Otp(phone));
            Tap("Verify OTP");
            // The text is compared exactly as the app spells it.
            Assert.Equal("Registraion Created Successfully !!!", Alert());
        }

        /// <summary>The member id the server gives a phone (asked as the login page asks).</summary>
        public string MemberId(string phone, string password = "secret")
            => Post(new { srvcID = "F000", phone, password })["r_data"]["result"][0][0][0].ToString();

        /// <summary>Logs in on the login page; App.Amid is then the member's id, set by the login page itself.</summary>
        public void LogIn(string phone, string password = "secret")
        {
            Type("txtMobileNo", phone);
            Type("txtPassword", password);
            Tap("LOG IN");
        }

        /// <summary>Registers a member and logs in as the login page does (its membership check sends a new member to
        /// OnlinePage, with App.Amid set), then opens the dashboard behind that check, as a test's own step.</summary>
        public void OpenDashboardAs(string phone, string name = "Ravi Kumar", string category = "Photographer", int qty = 3)
        {
            Register(phone, name: name, category: category, qty: qty);
            LogIn(phone);
            // A new member's login ends on OnlinePage. The dashboard is pushed by hand on top of
            // it.
            Assert.IsType<Views.OnlinePage>(Top);
            Top.Navigation.PushAsync(new Views.DashBoard());
            Run();
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the server has already exited.
            // WaitForExit releases the database file before it is deleted.
            try { server.Kill(); server.WaitForExit(); } catch (InvalidOperationException) { }
            File.Delete(database);
        }
    }
}
