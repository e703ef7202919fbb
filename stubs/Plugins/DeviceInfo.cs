// Stand-in for Plugin.DeviceInfo (Xam.Plugin.DeviceInfo): the device's id is a stable id of this machine.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Id { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static Abstractions.IDeviceInfo Current { get; } = new MachineInfo();

        sealed class MachineInfo : Abstractions.IDeviceInfo
        {
            public string Id { get; } = MachineId();

            static string MachineId()
            {
                var source = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                // Gives the first 8 SHA-256 bytes as 16 lowercase hex digits; the plugin returns
                // the platform's own device id.
                using (var sha = SHA256.Create())
                    return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(source)), 0, 8).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
