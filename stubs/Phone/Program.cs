// Stand-in for the phone and the app's Android head project: starts the platform (the Xamarin.Forms stand-in's main loop
// under the phone's en-IN locale), registers the platform services the app asks DependencyService for, loads new App(),
// then shows the top page as text after each typed action.
using System;
using System.Globalization;
using System.Linq;
using Photographer;
using Xamarin.Forms;

namespace Phone
{
    public sealed class AppVersionProvider : IAppVersionProvider
    {
        public string AppVersion => typeof(App).Assembly.GetName().Version.ToString(2);
    }

    public sealed class AndroidMethod : IAndroidMethod
    {
        public static bool Closed { get; private set; }
        public void CloseApp() => Closed = true;
    }

    public static class Program
    {
        const string Help = @"Actions:
  type <entry> [row <n>] <text>   tap <button|item|text> [row <n>]   row <n> [<list>]
  pick <picker> <item>       toggle <switch>                    date <picker> dd/MM/yyyy    time <picker> HH:mm
  answer <button>            tab <title>                        back    wait <seconds>    show    help    quit
Elements are named by their x:Name; buttons, toolbar items and tappable labels also by their text.";

        /// <summary>Does what the Android head project did: the platform, its services, then the app.</summary>
        public static MainLoop Boot(IPhone phone)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-IN");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-IN");
            var loop = MainLoop.Start();
            Device.Phone = phone;
            DependencyService.Register<IAppVersionProvider, AppVersionProvider>();
            DependencyService.Register<IAndroidMethod, AndroidMethod>();
            new App();
            return loop;
        }

        public static void Main(string[] args)
        {
            var phone = new RecordingPhone();
            phone.PhotoPicker = () =>
            {
                Console.Write("Pick a photo: path of an image file (empty for none)? ");
                var path = Console.ReadLine()?.Trim();
                return string.IsNullOrEmpty(path) ? null : path;
            };
            var loop = Boot(phone);
            Console.WriteLine(Help);
            while (!AndroidMethod.Closed)
            {
                loop.RunUntilIdle(TimeSpan.FromSeconds(20));
                Console.WriteLine();
                Console.Write(Screen.Show(phone));
                foreach (var line in phone.Log) Console.WriteLine("phone: " + line);
                phone.Log.Clear();
                if (AndroidMethod.Closed) break;
                Console.Write("> ");
                var input = Console.ReadLine();
                if (input == null || input.Trim() == "quit") break;
                try { Act(input.Trim(), phone, loop); }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
            }
            Console.WriteLine("The app was closed.");
        }

        static void Act(string input, RecordingPhone phone, MainLoop loop)
        {
            var words = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            string Rest(int from) => string.Join(" ", words.Skip(from));
            switch (words[0])
            {
                case "type":
                    if (words.Length > 3 && words[2] == "row") Screen.Type(words[1], Rest(4), int.Parse(words[3]));
                    else Screen.Type(words[1], Rest(2));
                    break;
                case "tap":
                    var at = Array.IndexOf(words, "row");
                    if (at > 1 && at == words.Length - 2) Screen.Tap(string.Join(" ", words.Skip(1).Take(at - 1)), int.Parse(words[at + 1]));
                    else Screen.Tap(Rest(1));
                    break;
                case "row": Screen.TapRow(int.Parse(words[1]), words.Length > 2 ? words[2] : null); break;
                case "pick": Screen.Pick(words[1], Rest(2)); break;
                case "toggle": Screen.Toggle(words[1]); break;
                case "date": Screen.SetDate(words[1], DateTime.ParseExact(words[2], "dd/MM/yyyy", CultureInfo.InvariantCulture)); break;
                case "time": Screen.SetTime(words[1], TimeSpan.Parse(words[2], CultureInfo.InvariantCulture)); break;
                case "answer": if (!phone.Answer(Rest(1))) Console.WriteLine("! no open alert with that button"); break;
                case "tab": Screen.OpenTab(Rest(1)); break;
                case "back": Screen.Back(); break;
                case "wait": loop.RunFor(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture))); break;
                case "show": break;
                case "help": Console.WriteLine(Help); break;
                default: Console.WriteLine("! unknown action; type help"); break;
            }
        }
    }
}
