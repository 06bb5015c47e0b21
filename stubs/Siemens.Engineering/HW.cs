// Stand-in for the engineering host's API: the host program cannot run here (see the README).
// The hardware tree of a device. Device.DeviceItems = [drive unit, control unit, plugged modules...];
// Device.Items = [control unit, then one item per drive object of the plugged modules];
// Items[0].Items[0] is the drive unit, which carries the download, online and upload services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Siemens.Engineering.Download;
using Siemens.Engineering.HW.Features;
using Siemens.Engineering.Library.MasterCopies;
using Siemens.Engineering.MC.Drives;
using Siemens.Engineering.Online;
using Siemens.Engineering.Upload;

namespace Siemens.Engineering.HW
{
    public enum DeviceItemClassifications { None, HM }

    public enum AddressIoType { Input, Output }

    public class Subnet
    {
        internal Subnet(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>The address node of a network interface.</summary>
    public class Node
    {
        readonly Device device;
        internal string Address = "";
        internal Subnet Subnet;
        internal Node(Device device) { this.device = device; }

        /// <summary>
        /// Only the Address attribute is accepted here, and only when it parses as an IP address;
        /// any other name throws ArgumentException, while a real node has further attributes.
        /// </summary>
        public void SetAttribute(string name, object value)
        {
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (name != "Address") throw new ArgumentException("Unknown attribute " + name);
            if (!IPAddress.TryParse(text, out _)) throw new ArgumentException("Not an IP address: " + text);
            Address = text;
        }

        public object GetAttribute(string name) => name == "Address" ? Address : throw new ArgumentException("Unknown attribute " + name);

        public Subnet CreateAndConnectToSubnet(string name)
        {
            var subnets = device.Project.Subnets;
            if (subnets.Any(s => s.Name == name)) throw new InvalidOperationException("A subnet named " + name + " already exists.");
            Subnet = new Subnet(name);
            subnets.Add(Subnet);
            return Subnet;
        }

        public void ConnectToSubnet(Subnet subnet) { Subnet = subnet; }
        public Subnet ConnectedSubnet => Subnet;
    }

    public class NodeComposition : IEnumerable<Node>
    {
        readonly Node[] nodes;
        internal NodeComposition(params Node[] nodes) { this.nodes = nodes; }
        public IEnumerator<Node> GetEnumerator() => ((IEnumerable<Node>)nodes).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DeviceItemComposition : IEnumerable<DeviceItem>
    {
        internal readonly List<DeviceItem> List = new List<DeviceItem>();
        public DeviceItem this[int index] => List[index];
        public IEnumerator<DeviceItem> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DeviceItemAssociation : IEnumerable<DeviceItem>
    {
        internal readonly List<DeviceItem> List = new List<DeviceItem>();
        public int Count => List.Count;
        public DeviceItem this[int index] => List[index];
        public IEnumerator<DeviceItem> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// In PlugNew the positionNumber is only recorded with the plug call, and the new item is
    /// appended to the end of the target's DeviceItems instead of being placed at that slot as in
    /// the real API.
    /// </summary>
    public abstract class HardwareObject : EngineeringObject
    {
        public DeviceItemComposition DeviceItems { get; } = new DeviceItemComposition();
        public DeviceItemAssociation Items { get; } = new DeviceItemAssociation();
        internal abstract Device Owner { get; }

        /// <summary>typeIdentifier is "OrderNumber:&lt;order number&gt;[/&lt;firmware&gt;]".</summary>
        public DeviceItem PlugNew(string typeIdentifier, string name, int positionNumber) =>
            Owner.Plug(this, typeIdentifier, name, positionNumber);
    }

    public class DeviceItem : HardwareObject
    {
        readonly Device device;
        internal int DriveObjectIndex = -1;
        internal bool DriveUnit;
        internal Node Node;
        internal NetworkPort Port;

        internal DeviceItem(Device device, string name) { this.device = device; Name = name; }
        internal override Device Owner => device;

        public string Name { get; set; }
        public DeviceItemClassifications Classification { get; internal set; }

        internal override object Service(Type type)
        {
            if (type == typeof(DriveObjectContainer) && DriveObjectIndex >= 0) return new DriveObjectContainer(device.DriveObjects[DriveObjectIndex]);
            if (type == typeof(OnlineDriveObjectContainer) && DriveObjectIndex >= 0) return new OnlineDriveObjectContainer(device, DriveObjectIndex);
            if (type == typeof(DownloadProvider) && DriveUnit) return new DownloadProvider(device);
            if (type == typeof(OnlineProvider) && DriveUnit) return new OnlineProvider(device);
            if (type == typeof(StationUploadProvider) && DriveUnit) return new StationUploadProvider(device);
            if (type == typeof(NetworkInterface) && Node != null) return new NetworkInterface(Node);
            if (type == typeof(NetworkPort)) return Port;
            return null;
        }

        internal override IDictionary<string, object> Attributes() =>
            new Dictionary<string, object> { { "Name", Name }, { "Classification", Classification } };
    }

    public class Device : HardwareObject, IMasterCopySource
    {
        internal readonly Project Project;
        internal readonly string Id;
        /// <summary>
        /// Name is an internal field here, readable from outside only through GetAttributes, while
        /// the real Device exposes a public Name property.
        /// </summary>
        internal string Name;
        internal readonly List<DeviceItem> All = new List<DeviceItem>();      // every item, in creation order
        internal readonly List<XElement> Plugs = new List<XElement>();        // PlugNew calls, replayed on load
        internal readonly List<DriveObject> DriveObjects = new List<DriveObject>();
        internal readonly List<Dictionary<string, object>> Values = new List<Dictionary<string, object>>(); // parameters per drive object
        internal Drive Online;                                                  // the drive this device is online with

        internal override Device Owner => this;
        public string TypeIdentifier { get; }

        internal Device(Project project, string id, string name, string deviceName)
        {
            Project = project;
            Id = id;
            Name = deviceName ?? name;
            var parts = OrderNumber(id).Split('/');
            // Without a family part the order number decides: the compact inverter has its power unit built in.
            var family = parts.Length > 2 ? parts[2] : parts[0].StartsWith("6SL3210-1KE") ? "G120C-2" : "G120-2";
            TypeIdentifier = "System:Device." + family;

            var unit = NewItem(name);
            var cu = NewItem("Control_Unit");
            unit.DriveUnit = true;
            cu.Classification = DeviceItemClassifications.HM;
            unit.DriveObjectIndex = cu.DriveObjectIndex = NewDriveObject(1);
            DeviceItems.List.AddRange(new[] { unit, cu });
            Items.List.Add(cu);
            cu.Items.List.Add(unit);
            if (family == "G120C-2") cu.DeviceItems.List.Add(NewItem("Power unit"));
            var pn = NewItem("PROFINET interface");
            pn.Node = new Node(this);
            cu.DeviceItems.List.AddRange(new[] { pn, NewItem("Ethernet interface"), Interface(4) });
        }

        internal Node Node => All.First(i => i.Node != null).Node;

        internal static string OrderNumber(string typeIdentifier)
        {
            const string prefix = "OrderNumber:";
            if (typeIdentifier == null || !typeIdentifier.StartsWith(prefix) || typeIdentifier.Length == prefix.Length || typeIdentifier[prefix.Length] == '/')
                throw new ArgumentException("No catalogue entry for " + typeIdentifier);
            return typeIdentifier.Substring(prefix.Length);
        }

        DeviceItem NewItem(string name)
        {
            var item = new DeviceItem(this, name);
            All.Add(item);
            return item;
        }

        int NewDriveObject(int type)
        {
            Values.Add(new Dictionary<string, object> { { "r107", type } });
            DriveObjects.Add(new DriveObject(this, DriveObjects.Count));
            return DriveObjects.Count - 1;
        }

        DeviceItem Interface(int ports)
        {
            var dq = NewItem("Drive bus interface");
            for (int i = 0; i < ports; i++)
            {
                var port = NewItem("Port_" + (i + 1));
                port.Port = new NetworkPort();
                dq.DeviceItems.List.Add(port);
            }
            return dq;
        }

        /// <summary>
        /// A component plugged into an item joins that item. A module plugged into the device gets
        /// its own drive object: 6SL3130…/6SL3330… is an infeed (r107 20 or 30 when the 9th character is 6 or 1,
        /// else 10), 6SL3055… a terminal module (r107 200), anything else a motor module (r107 11) with as many
        /// axes as the 9th character of its order number says (2 for a double module).
        /// </summary>
        internal DeviceItem Plug(HardwareObject target, string typeIdentifier, string name, int position)
        {
            var order = OrderNumber(typeIdentifier);
            Plugs.Add(new XElement("Plug", new XAttribute("At", target is DeviceItem t ? All.IndexOf(t) : -1),
                new XAttribute("Id", typeIdentifier), new XAttribute("Name", name ?? ""), new XAttribute("Position", position)));
            var item = NewItem(name);
            target.DeviceItems.List.Add(item);
            if (target is DeviceItem) { target.Items.List.Add(item); return item; }

            var body = NewItem("Module");
            body.DeviceItems.List.Add(Interface(3));
            item.DeviceItems.List.Add(body);
            var infeed = order.StartsWith("6SL3130") || order.StartsWith("6SL3330");
            var kind = order.Length > 8 ? order[8] : ' ';
            item.DriveObjectIndex = NewDriveObject(infeed ? (kind == '6' ? 20 : kind == '1' ? 30 : 10) : order.StartsWith("6SL3055") ? 200 : 11);
            Items.List.Add(item);
            if (kind == '2' && Values[item.DriveObjectIndex]["r107"].Equals(11))
            {
                var second = NewItem(name + "_2");
                second.DriveObjectIndex = NewDriveObject(11);
                item.DeviceItems.List.Add(second);
                Items.List.Add(second);
            }
            return item;
        }

        internal override IDictionary<string, object> Attributes() =>
            new Dictionary<string, object> { { "Name", Name }, { "TypeIdentifier", TypeIdentifier } };

        internal XElement ToXml() => new XElement("Device", new XAttribute("Id", Id), new XAttribute("Name", Name),
            Plugs,
            All.Select((i, n) => new XElement("Item", new XAttribute("I", n), new XAttribute("Name", i.Name ?? ""))),
            All.Where(i => i.Node != null).Select(i => new XElement("Node", new XAttribute("I", All.IndexOf(i)),
                new XAttribute("Address", i.Node.Address), new XAttribute("Subnet", i.Node.Subnet?.Name ?? ""))),
            All.Where(i => i.Port?.Partner != null && All.IndexOf(i) < All.FindIndex(p => p.Port == i.Port.Partner)).Select(i =>
                new XElement("Link", new XAttribute("A", All.IndexOf(i)), new XAttribute("B", All.FindIndex(p => p.Port == i.Port.Partner)))),
            DriveObjects.Select(d => d.ToXml()));

        /// <summary>Rebuilds a device by replaying its plug calls, then restores its state. A new name makes a copy, which joins no subnet.</summary>
        internal static Device FromXml(Project project, XElement x, string newName)
        {
            var items = x.Elements("Item").ToList();
            var device = new Device(project, (string)x.Attribute("Id"), newName ?? (string)items[0].Attribute("Name"), newName ?? (string)x.Attribute("Name"));
            foreach (var p in x.Elements("Plug"))
            {
                var at = (int)p.Attribute("At");
                device.Plug(at < 0 ? device : (HardwareObject)device.All[at], (string)p.Attribute("Id"), (string)p.Attribute("Name"), (int)p.Attribute("Position"));
            }
            foreach (var i in newName == null ? items : items.Skip(1)) device.All[(int)i.Attribute("I")].Name = (string)i.Attribute("Name");
            foreach (var n in x.Elements("Node"))
            {
                var node = device.All[(int)n.Attribute("I")].Node;
                node.Address = (string)n.Attribute("Address");
                if (newName == null) node.Subnet = project.Subnets.FirstOrDefault(s => s.Name == (string)n.Attribute("Subnet"));
            }
            foreach (var l in x.Elements("Link")) device.All[(int)l.Attribute("A")].Port.ConnectToPort(device.All[(int)l.Attribute("B")].Port);
            var objects = x.Elements("DriveObject").ToList();
            for (int i = 0; i < objects.Count; i++) device.DriveObjects[i].FromXml(objects[i]);
            return device;
        }
    }

    public class DeviceComposition : IEnumerable<Device>
    {
        readonly Project project;
        readonly List<Device> list = new List<Device>();
        internal DeviceComposition(Project project) { this.project = project; }

        public int Count => list.Count;
        public Device this[int index] => list[index];
        public IEnumerator<Device> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>typeIdentifier is "OrderNumber:&lt;order number&gt;/&lt;firmware&gt;[/&lt;family&gt;]"; the device's TypeIdentifier is "System:Device.&lt;family&gt;".</summary>
        public Device CreateWithItem(string typeIdentifier, string name, string deviceName) =>
            Add(new Device(project, typeIdentifier, name, deviceName));

        /// <summary>A new device copying the master copy's source, named like it with a number appended.</summary>
        public Device CreateFrom(MasterCopy masterCopy) =>
            Add(Device.FromXml(project, masterCopy.Content, UniqueName((string)masterCopy.Content.Attribute("Name"))));

        internal Device Add(Device device) { list.Add(device); return device; }

        internal string UniqueName(string name)
        {
            var candidate = name;
            for (int n = 1; list.Any(d => d.Name == candidate); n++) candidate = name + "_" + n;
            return candidate;
        }
    }
}

namespace Siemens.Engineering.HW.Features
{
    /// <summary>
    /// Only Nodes is offered here; the real interface also has Ports, IoControllers and
    /// IoConnectors.
    /// </summary>
    public class NetworkInterface
    {
        internal NetworkInterface(Node node) { Nodes = new NodeComposition(node); }
        public NodeComposition Nodes { get; }
    }

    /// <summary>A port of the drive bus; connecting it records the partner on both sides.</summary>
    public class NetworkPort
    {
        internal NetworkPort Partner;

        public void ConnectToPort(NetworkPort partnerPort)
        {
            if ((Partner != null && Partner != partnerPort) || (partnerPort.Partner != null && partnerPort.Partner != this))
                throw new InvalidOperationException("The port is already connected.");
            Partner = partnerPort;
            partnerPort.Partner = this;
        }
    }
}
