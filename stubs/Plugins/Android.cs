// Stand-in for Xamarin.Android: Toast and ToastLength (nothing else in Android.Widget) and Application.Context.
using Xamarin.Forms;

namespace Android.Content
{
    public class Context { }
}

namespace Android.App
{
    public static class Application
    {
        public static Android.Content.Context Context { get; } = new Android.Content.Context();
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    /// <summary>A toast is handed to the phone, which shows or records it.</summary>
    public sealed class Toast
    {
        readonly string text;
        Toast(string text) { this.text = text; }

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Device.Phone.Toast(text);
    }
}
