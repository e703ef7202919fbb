// Stand-in for the phone: what the app asks a phone to show or do. Alerts and action sheets stay open until answered;
// toasts, opened links, calls, e-mails and picked photos are written to a log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Phone
{
    public class RecordingPhone : IPhone
    {
        public sealed class Dialog
        {
            public string Title, Message;
            public string[] Buttons;
            internal TaskCompletionSource<string> Answer = new TaskCompletionSource<string>();
            public override string ToString() => $"{Title}: {Message} " + string.Join(" ", Buttons.Select(b => $"[{b}]"));
        }

        readonly List<Dialog> dialogs = new List<Dialog>();

        /// <summary>The open alerts and action sheets, oldest first.</summary>
        public IReadOnlyList<Dialog> Dialogs => dialogs;

        /// <summary>What the app asked the phone to do: "toast: ...", "link: ...", "call: ...", "e-mail: ...", "photo: ...".</summary>
        public List<string> Log { get; } = new List<string>();

        public bool IsConnected { get; set; } = true;

        /// <summary>Gives the path of the photo the user picks (null: none).</summary>
        public Func<string> PhotoPicker { get; set; } = () => null;

        Task<string> Open(string title, string message, IEnumerable<string> buttons)
        {
            var dialog = new Dialog { Title = title, Message = message, Buttons = buttons.Where(b => !string.IsNullOrEmpty(b)).ToArray() };
            dialogs.Add(dialog);
            return dialog.Answer.Task;
        }

        public async Task<bool> DisplayAlert(Page page, string title, string message, string accept, string cancel)
            => await Open(title, message, new[] { accept, cancel }) == accept;

        public Task<string> DisplayActionSheet(Page page, string title, string cancel, string destruction, string[] buttons)
            => Open(title, null, buttons.Append(destruction).Append(cancel));

        /// <summary>Taps a button of the oldest open alert or action sheet; false when none has that button.</summary>
        public bool Answer(string button)
        {
            var dialog = dialogs.FirstOrDefault();
            if (dialog == null || !dialog.Buttons.Contains(button)) return false;
            dialogs.Remove(dialog);
            dialog.Answer.SetResult(button);
            return true;
        }

        public void Toast(string text) => Log.Add("toast: " + text);
        public void OpenUri(Uri uri) => Log.Add("link: " + uri);
        public void MakePhoneCall(string number) => Log.Add("call: " + number);
        public void SendEmail(string to, string subject, string message) => Log.Add($"e-mail: to {to}" + (subject == null ? "" : $", subject {subject}"));

        public Task<string> PickPhoto()
        {
            var path = PhotoPicker();
            Log.Add("photo: " + (path ?? "none"));
            return Task.FromResult(path);
        }
    }
}
