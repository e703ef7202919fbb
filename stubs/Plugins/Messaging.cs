// Stand-in for Plugin.Messaging (Xam.Plugins.Messaging): calls and e-mails are handed to the phone.
using Xamarin.Forms;

namespace Plugin.Messaging
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }
        void MakePhoneCall(string number, string name = null);
    }

    public interface IEmailTask
    {
        bool CanSendEmail { get; }
        void SendEmail(string to, string subject = null, string message = null);
    }

    public sealed class CrossMessaging : IPhoneCallTask, IEmailTask
    {
        public static CrossMessaging Current { get; } = new CrossMessaging();

        public IPhoneCallTask PhoneDialer => this;
        public IEmailTask EmailMessenger => this;

        /// <summary>
        /// Both are always true here; the plugin checks whether the device can call or send e-mail.
        /// </summary>
        public bool CanMakePhoneCall => true;
        public bool CanSendEmail => true;
        public void MakePhoneCall(string number, string name = null) => Device.Phone.MakePhoneCall(number);
        public void SendEmail(string to, string subject = null, string message = null) => Device.Phone.SendEmail(to, subject, message);
    }
}
