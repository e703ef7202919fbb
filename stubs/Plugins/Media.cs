// Stand-in for Plugin.Media (Xam.Plugin.Media): picking a photo asks the phone for a file.
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public sealed class MediaFile
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }

    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new PhoneMedia();

        sealed class PhoneMedia : IMedia
        {
            /// <summary>
            /// Always true here; the plugin checks the platform.
            /// </summary>
            public bool IsPickPhotoSupported => true;

            /// <summary>
            /// Options are ignored here; the plugin resizes and compresses the photo by them.
            /// </summary>
            public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                var path = await Device.Phone.PickPhoto();
                return string.IsNullOrEmpty(path) ? null : new MediaFile(path);
            }
        }
    }
}
