// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity): connected unless the phone says otherwise.
using Xamarin.Forms;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Abstractions.IConnectivity Current { get; } = new PhoneConnectivity();

        sealed class PhoneConnectivity : Abstractions.IConnectivity
        {
            /// <summary>
            /// Unlike the plugin, no real network state is read here.
            /// </summary>
            public bool IsConnected => Device.Phone?.IsConnected ?? true;
        }
    }
}
