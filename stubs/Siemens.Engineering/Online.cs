// Stand-in for the engineering host's API: the host program cannot run here (see the README).
// Connection lookup, download, upload and going online. The drives that downloads reach are kept in
// memory by IP address; a drive reacts to the commissioning parameters the way a drive does, and a
// number written online also reaches the drive stand-in (stubs/DriveSim) that serves the address.
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Engineering.Connection;
using Siemens.Engineering.Download.Configurations;
using Siemens.Engineering.HW;
using Siemens.Engineering.Upload.Configurations;
using Sharp7;

namespace Siemens.Engineering.Online
{
    /// <summary>A drive on the network: the parameters of its drive objects as last downloaded and changed online.</summary>
    internal class Drive
    {
        static readonly Dictionary<string, Drive> network = new Dictionary<string, Drive>();
        internal List<Dictionary<string, object>> Values;
        internal string Address;

        internal static Drive At(string address)
        {
            lock (network) return network.TryGetValue(address, out var drive) ? drive : null;
        }

        internal static Drive Load(string address, List<Dictionary<string, object>> values)
        {
            lock (network)
            {
                if (!network.TryGetValue(address, out var drive)) network[address] = drive = new Drive { Address = address };
                drive.Values = Copy(values);
                return drive;
            }
        }

        internal static List<Dictionary<string, object>> Copy(List<Dictionary<string, object>> values) =>
            values.Select(v => new Dictionary<string, object>(v)).ToList();

        /// <summary>
        /// Quick commissioning (p3900), motor identification (p1910), rotating measurement (p1960)
        /// and saving (p971) run to the end at once and reset their parameter to 0; the end of quick
        /// commissioning also ends commissioning mode (p10 = 0). Acknowledging (p2104) clears the faults (r2131).
        /// </summary>
        internal static void React(Dictionary<string, object> values, string key, object value)
        {
            if (value is IConvertible && Convert.ToDouble(value) == 0) return;
            switch (key)
            {
                case "p3900": values[key] = 0; values["p10"] = 0; break;
                case "p1910": case "p1960": case "p971": values[key] = 0; break;
                case "p2104": values.Remove("r2131"); break;
            }
        }

        /// <summary>
        /// Writes a number (key pNNN or pNNN[i]) to the drive stand-in at this address through the S7 stand-in,
        /// drive object = index + 1, as the flows count drive objects for S7; where none serves the address, nothing more happens.
        /// </summary>
        internal void Send(int index, string key, object value)
        {
            if (!(value is IConvertible) || value is string) return;
            var client = new S7Client();
            if (client.ConnectTo(Address, 0, 0) != 0) return;
            var name = key.TrimEnd(']').Split('[');
            var buffer = new byte[4];
            if (value is float || value is double) S7.SetRealAt(buffer, 0, Convert.ToSingle(value));
            else S7.SetDWordAt(buffer, 0, unchecked((uint)Convert.ToInt64(value)));
            var write = new S7MultiVar(client);
            write.Add(S7Consts.S7AreaDB, S7Consts.S7WLByte, int.Parse(name[0].Substring(1)), (index + 1) * 1024 + (name.Length > 1 ? int.Parse(name[1]) : 0), 4, ref buffer);
            write.Write();
            client.Disconnect();
        }
    }

    public class OnlineProvider
    {
        readonly Device device;
        internal OnlineProvider(Device device) { this.device = device; }

        /// <summary>Connects to the drive at the device's address; there must be one.</summary>
        public void GoOnline()
        {
            device.Online = Drive.At(device.Node.Address) ?? throw new InvalidOperationException("No drive is reachable at " + device.Node.Address + ".");
        }

        public void GoOffline() { device.Online = null; }
    }
}

namespace Siemens.Engineering.Connection
{
    public interface IConfiguration { }

    /// <summary>The ways to reach a device: mode "PN/IE", one PC interface, the device's subnet and address.</summary>
    public class ConnectionConfiguration
    {
        internal ConnectionConfiguration(Device device) { Modes = new ConfigurationModeComposition(device); }
        public ConfigurationModeComposition Modes { get; }
    }

    public class ConfigurationModeComposition
    {
        readonly Device device;
        internal ConfigurationModeComposition(Device device) { this.device = device; }
        public ConfigurationMode Find(string name) => name == "PN/IE" ? new ConfigurationMode(device) : null;
    }

    public class ConfigurationMode
    {
        internal ConfigurationMode(Device device) { PcInterfaces = new ConfigurationPcInterfaceComposition(device); }
        public ConfigurationPcInterfaceComposition PcInterfaces { get; }
    }

    public class ConfigurationPcInterfaceComposition
    {
        readonly ConfigurationPcInterface[] list;
        internal ConfigurationPcInterfaceComposition(Device device) { list = new[] { new ConfigurationPcInterface(device) }; }
        public ConfigurationPcInterface this[int index] => list[index];
    }

    public class ConfigurationPcInterface
    {
        internal ConfigurationPcInterface(Device device) { Subnets = new ConfigurationSubnetComposition(device); }
        public ConfigurationSubnetComposition Subnets { get; }
    }

    public class ConfigurationSubnetComposition
    {
        readonly Device device;
        internal ConfigurationSubnetComposition(Device device) { this.device = device; }
        public ConfigurationSubnet Find(string name) =>
            device.Node.Subnet != null && device.Node.Subnet.Name == name ? new ConfigurationSubnet(device) : null;
    }

    public class ConfigurationSubnet
    {
        internal ConfigurationSubnet(Device device) { Addresses = new ConfigurationAddressComposition(device); }
        public ConfigurationAddressComposition Addresses { get; }
    }

    public class ConfigurationAddressComposition
    {
        readonly Device device;
        internal ConfigurationAddressComposition(Device device) { this.device = device; }
        public ConfigurationAddress Find(string address) => device.Node.Address == address ? new ConfigurationAddress(address) : null;
    }

    public class ConfigurationAddress : IConfiguration
    {
        internal readonly string Address;
        internal ConfigurationAddress(string address) { Address = address; }
    }
}

namespace Siemens.Engineering.Download
{
    using Siemens.Engineering.Online;

    public enum DownloadOptions { Software }

    public delegate void DownloadConfigurationDelegate(DownloadConfiguration downloadConfiguration);

    public class DownloadProvider
    {
        readonly Device device;
        internal DownloadProvider(Device device) { this.device = device; }

        public ConnectionConfiguration Configuration => new ConnectionConfiguration(device);

        /// <summary>Loads the device's parameters into the drive at the address; the check must be confirmed before.</summary>
        public void Download(IConfiguration configuration, DownloadConfigurationDelegate preDownloadConfigurationDelegate,
            DownloadConfigurationDelegate postDownloadConfigurationDelegate, DownloadOptions downloadOptions)
        {
            var address = configuration as ConfigurationAddress ?? throw new ArgumentException("No target address.");
            var check = new StartDriveDownloadCheckConfiguration("Download to " + address.Address + ": confirm the drive check.");
            preDownloadConfigurationDelegate?.Invoke(check);
            if (!check.Checked) throw new InvalidOperationException("The download check was not confirmed.");
            var drive = Drive.Load(address.Address, device.Values);
            if (device.Online != null) device.Online = drive;
            postDownloadConfigurationDelegate?.Invoke(new DownloadConfiguration("Download to " + address.Address + " completed."));
        }
    }
}

namespace Siemens.Engineering.Download.Configurations
{
    public class DownloadConfiguration
    {
        internal DownloadConfiguration(string message) { Message = message; }
        public string Message { get; }
    }

    public class StartDriveDownloadCheckConfiguration : DownloadConfiguration
    {
        internal StartDriveDownloadCheckConfiguration(string message) : base(message) { }
        public bool Checked { get; set; }
    }
}

namespace Siemens.Engineering.Upload
{
    using Siemens.Engineering.Online;

    public delegate void UploadConfigurationDelegate(UploadConfiguration uploadConfiguration);

    public class StationUploadProvider
    {
        readonly Device device;
        internal StationUploadProvider(Device device) { this.device = device; }

        public ConnectionConfiguration Configuration => new ConnectionConfiguration(device);

        /// <summary>Reads the drive's parameters back into the device.</summary>
        public void StationUpload(IConfiguration configuration, UploadConfigurationDelegate preUploadConfigurationDelegate)
        {
            var address = configuration as ConfigurationAddress ?? throw new ArgumentException("No source address.");
            var drive = Drive.At(address.Address) ?? throw new InvalidOperationException("No drive is reachable at " + address.Address + ".");
            preUploadConfigurationDelegate?.Invoke(new UploadConfiguration("Upload from " + address.Address + "."));
            var values = Drive.Copy(drive.Values);
            for (int i = 0; i < values.Count && i < device.Values.Count; i++) device.Values[i] = values[i];
        }
    }
}

namespace Siemens.Engineering.Upload.Configurations
{
    public class UploadConfiguration
    {
        internal UploadConfiguration(string message) { Message = message; }
        public string Message { get; }
    }
}
