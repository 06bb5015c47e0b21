// Stand-in for the engineering host's API: the host program cannot run here (see the README).
// Drive objects, their parameters and telegrams, and the drive functions (hardware projection,
// drive object type). A parameter named pNNN, pNNN[i] or rNNN exists in every drive object and reads
// 0 until written; a BICO value is the parameter it points at.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Siemens.Engineering.HW;
using Siemens.Engineering.MC.Drives.DFI;
using Siemens.Engineering.MC.Drives.Enums;
using Siemens.Engineering.Online;

namespace Siemens.Engineering.MC.Drives
{
    public class DriveObjectContainer
    {
        internal DriveObjectContainer(DriveObject driveObject) { DriveObjects = new DriveObjectComposition(driveObject); }
        public DriveObjectComposition DriveObjects { get; }
    }

    public class DriveObjectComposition
    {
        readonly DriveObject[] list;
        internal DriveObjectComposition(params DriveObject[] list) { this.list = list; }
        public DriveObject this[int index] => list[index];
    }

    /// <summary>Holds the online drive object only while the device is online.</summary>
    public class OnlineDriveObjectContainer
    {
        internal OnlineDriveObjectContainer(Device device, int index)
        {
            OnlineDriveObjects = new OnlineDriveObjectComposition(device.Online == null ? new OnlineDriveObject[0]
                : new[] { new OnlineDriveObject(new DriveParameterComposition(device.Online.Values, index, device.Online)) });
        }
        public OnlineDriveObjectComposition OnlineDriveObjects { get; }
    }

    public class OnlineDriveObjectComposition
    {
        readonly OnlineDriveObject[] list;
        internal OnlineDriveObjectComposition(OnlineDriveObject[] list) { this.list = list; }
        public OnlineDriveObject this[int index] => list[index];
    }

    public class DriveObject : EngineeringObject
    {
        internal readonly Device Device;
        internal readonly int Index;
        internal MotorType? Motor;
        internal bool? AbsoluteEncoder;

        internal DriveObject(Device device, int index)
        {
            Device = device;
            Index = index;
            Telegrams = new TelegramComposition();
        }

        public DriveParameterComposition Parameters => new DriveParameterComposition(Device.Values, Index, null);
        public TelegramComposition Telegrams { get; }

        internal override object Service(Type type) => type == typeof(DriveFunctionInterface) ? new DriveFunctionInterface(this) : null;

        internal XElement ToXml()
        {
            var t = Telegrams;
            return new XElement("DriveObject",
                new XAttribute("Telegram", t.Main.TelegramNumber), new XAttribute("In", t.Main.In), new XAttribute("Out", t.Main.Out),
                t.Additional == null ? null : new XAttribute("AddIn", t.Additional.In), t.Additional == null ? null : new XAttribute("AddOut", t.Additional.Out),
                Device.Values[Index].Select(p => p.Value is ParameterLink l
                    ? new XElement("P", new XAttribute("Name", p.Key), new XAttribute("Link", l.Index + ":" + l.Key + ":" + l.Bit))
                    : new XElement("P", new XAttribute("Name", p.Key), new XAttribute("Type", Type.GetTypeCode(p.Value?.GetType())),
                        new XAttribute("Value", Convert.ToString(p.Value, CultureInfo.InvariantCulture)))));
        }

        internal void FromXml(XElement x)
        {
            var t = Telegrams;
            t.Main = new Telegram((int)x.Attribute("Telegram"), (int)x.Attribute("In"), (int)x.Attribute("Out"));
            if (x.Attribute("AddIn") != null) t.Additional = new Telegram(999, (int)x.Attribute("AddIn"), (int)x.Attribute("AddOut"));
            var values = Device.Values[Index];
            values.Clear();
            foreach (var p in x.Elements("P"))
            {
                var link = ((string)p.Attribute("Link"))?.Split(':');
                values[(string)p.Attribute("Name")] = link != null ? new ParameterLink(int.Parse(link[0]), link[1], int.Parse(link[2]))
                    : Convert.ChangeType((string)p.Attribute("Value"), (TypeCode)Enum.Parse(typeof(TypeCode), (string)p.Attribute("Type")), CultureInfo.InvariantCulture);
            }
        }
    }

    public class OnlineDriveObject : EngineeringObject
    {
        internal OnlineDriveObject(DriveParameterComposition parameters) { Parameters = parameters; }
        public DriveParameterComposition Parameters { get; }
        internal override object Service(Type type) => type == typeof(OnlineDriveFunctionInterface) ? new OnlineDriveFunctionInterface() : null;
    }

    /// <summary>A BICO connection: the source drive object (by index in the device) and parameter, and the bit or -1.</summary>
    internal sealed class ParameterLink
    {
        internal readonly int Index, Bit;
        internal readonly string Key;
        internal ParameterLink(int index, string key, int bit) { Index = index; Key = key; Bit = bit; }
    }

    /// <summary>The parameters of one drive object, offline or online (where the drive reacts to writes).</summary>
    public class DriveParameterComposition
    {
        static readonly Regex Pattern = new Regex(@"^([pr])(\d+)(?:\[(\d+)\])?$");
        readonly List<Dictionary<string, object>> set;
        internal readonly int Index;
        readonly Drive online;   // the drive written to online, null offline

        internal DriveParameterComposition(List<Dictionary<string, object>> set, int index, Drive online)
        {
            this.set = set;
            Index = index;
            this.online = online;
        }

        /// <summary>Returns null for a name that is not a parameter name.</summary>
        public DriveParameter Find(string name)
        {
            // Any well-formed pNNN, pNNN[i] or rNNN name is found here, whether or not the drive
            // object has it; in Openness, Find gives null for a parameter the drive object does
            // not have.
            var m = Pattern.Match(name ?? "");
            if (!m.Success) return null;
            var key = m.Groups[1].Value + int.Parse(m.Groups[2].Value);
            if (m.Groups[3].Success && int.Parse(m.Groups[3].Value) != 0) key += "[" + int.Parse(m.Groups[3].Value) + "]";
            return new DriveParameter(this, key, -1);
        }

        internal DriveParameterComposition Other(int index) => new DriveParameterComposition(set, index, online);

        internal object Get(string key) => set[Index].TryGetValue(key, out var v) ? v : 0;

        internal void Set(string key, object value)
        {
            if (key[0] == 'r') throw new InvalidOperationException("Parameter " + key + " is read-only.");
            set[Index][key] = value;
            if (online == null) return;
            Drive.React(set[Index], key, value);
            online.Send(Index, key, value);
        }
    }

    public class DriveParameter
    {
        readonly DriveParameterComposition owner;
        readonly string key;
        readonly int bit;

        internal DriveParameter(DriveParameterComposition owner, string key, int bit)
        {
            this.owner = owner;
            this.key = key;
            this.bit = bit;
        }

        public string Name => bit < 0 ? key : key + "." + bit;
        public DriveParameterBits Bits => new DriveParameterBits(this);
        internal DriveParameter Bit(int index) => new DriveParameter(owner, key, index);

        /// <summary>A number, or for a BICO input the DriveParameter (or bit) it is connected to.</summary>
        public object Value
        {
            get
            {
                var v = owner.Get(key);
                if (bit >= 0) return v is ParameterLink ? 0 : (int)((Convert.ToInt64(v) >> bit) & 1);
                return v is ParameterLink l ? new DriveParameter(owner.Other(l.Index), l.Key, l.Bit) : v;
            }
            set
            {
                if (bit >= 0)
                {
                    var word = owner.Get(key) is ParameterLink ? 0 : Convert.ToInt64(owner.Get(key));
                    word = Convert.ToInt64(value) != 0 ? word | (1L << bit) : word & ~(1L << bit);
                    owner.Set(key, unchecked((int)word));
                }
                else owner.Set(key, value is DriveParameter p ? new ParameterLink(p.owner.Index, p.key, p.bit) : value);
            }
        }
    }

    public class DriveParameterBits
    {
        readonly DriveParameter parameter;
        internal DriveParameterBits(DriveParameter parameter) { this.parameter = parameter; }
        public DriveParameter this[int index] => parameter.Bit(index);
    }

    public class TelegramComposition
    {
        internal Telegram Main = new Telegram(1, 2, 2);
        internal Telegram Additional;

        public Telegram Find(TelegramType type) => Main;

        public bool CanInsertAdditionalTelegram(int sendLength, int receiveLength) =>
            Additional == null && sendLength >= 0 && receiveLength >= 0 && sendLength + receiveLength > 0;

        public Telegram InsertAdditionalTelegram(int sendLength, int receiveLength)
        {
            if (!CanInsertAdditionalTelegram(sendLength, receiveLength)) throw new InvalidOperationException("The additional telegram cannot be inserted.");
            return Additional = new Telegram(999, receiveLength, sendLength);
        }
    }

    /// <summary>A telegram number with its input and output sizes in words; 999 is the free telegram.</summary>
    public class Telegram
    {
        int number;
        internal int In, Out;
        internal Telegram(int number, int input, int output) { this.number = number; In = input; Out = output; }

        public int TelegramNumber
        {
            get => number;
            set => number = CanChangeTelegram(value) ? value : throw new ArgumentException("Telegram " + value + " is not possible.");
        }

        /// <summary>
        /// Any positive number is accepted here, while in Openness this check depends on the
        /// telegrams the drive object supports.
        /// </summary>
        public bool CanChangeTelegram(int telegramNumber) => telegramNumber > 0;

        /// <summary>Only the free telegram has a free size; with allowNumberChange a standard telegram becomes 999.</summary>
        public bool ChangeSize(AddressIoType addressIoType, int newSize, bool allowNumberChange)
        {
            if (newSize < 0 || (number != 999 && !allowNumberChange)) return false;
            number = 999;
            if (addressIoType == AddressIoType.Input) In = newSize; else Out = newSize;
            return true;
        }
    }
}

namespace Siemens.Engineering.MC.Drives.Enums
{
    public enum TelegramType { MainTelegram }
    public enum MotorType { AF_Motor }
    public enum EncoderInterface { Terminal, DSub, DRIVECliQ, HTL_TTL_P24_N15_RS422, EncoderInterface1 }
    public enum EncoderType { InterfaceModule_1V_HTL, InterfaceModule_1Vpp_TTL, Ssi, EnDat, EncoderEvaluationwithABCTrack, HTLTTL }
    public enum AbsoluteIncrementalFlag { Incremental, Absolute }
    public enum RotaryLinearFlag { Rotary }
}

namespace Siemens.Engineering.MC.Drives.DFI
{
    public class DriveFunctionInterface
    {
        internal DriveFunctionInterface(DriveObject driveObject)
        {
            HardwareProjection = new HardwareProjection(driveObject);
            DriveObjectFunctions = new DriveObjectFunctions(driveObject);
        }
        public HardwareProjection HardwareProjection { get; }
        public DriveObjectFunctions DriveObjectFunctions { get; }
    }

    public class DriveObjectFunctions
    {
        internal DriveObjectFunctions(DriveObject driveObject) { DriveObjectTypeHandler = new DriveObjectTypeHandler(driveObject); }
        public DriveObjectTypeHandler DriveObjectTypeHandler { get; }
    }

    /// <summary>A motor axis (r107 11 or 12) can be switched between servo and vector; r107 shows the type.</summary>
    public class DriveObjectTypeHandler
    {
        readonly DriveObject driveObject;
        internal DriveObjectTypeHandler(DriveObject driveObject) { this.driveObject = driveObject; }

        int Type => Convert.ToInt32(driveObject.Device.Values[driveObject.Index]["r107"]);

        public DriveObjectTypeComposition PossibleDriveObjectTypes => new DriveObjectTypeComposition(Type == 11 || Type == 12
            ? new[] { new DriveObjectType("High dynamic (servo)", 11), new DriveObjectType("Universal (vector)", 12) }
            : new DriveObjectType[0]);

        public bool ChangeDriveObjectType(DriveObjectType driveObjectType)
        {
            if (driveObjectType == null || !PossibleDriveObjectTypes.Any(t => t.Number == driveObjectType.Number)) return false;
            driveObject.Device.Values[driveObject.Index]["r107"] = driveObjectType.Number;
            return true;
        }
    }

    public class DriveObjectTypeComposition : IEnumerable<DriveObjectType>
    {
        readonly DriveObjectType[] list;
        internal DriveObjectTypeComposition(DriveObjectType[] list) { this.list = list; }
        public IEnumerator<DriveObjectType> GetEnumerator() => ((IEnumerable<DriveObjectType>)list).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DriveObjectType
    {
        internal readonly int Number;
        internal DriveObjectType(string name, int number) { Name = name; Number = number; }
        public string Name { get; }
    }

    /// <summary>
    /// Motor and encoder configuration entries. Entries start with the drive object's current
    /// parameter values; projecting writes them to pNNN[index] (pNNN.b sets bit b).
    /// </summary>
    public class HardwareProjection
    {
        static readonly int[] ChosenMotor = { 304, 305, 306, 307, 308, 309, 310, 311, 335 }, ChosenMotorOptional = { 340 };
        static readonly int[] EnteredMotor = { 304, 305, 307, 310, 311, 350, 354, 356, 358, 360 }, EnteredMotorOptional = { 308, 340 };
        static readonly string[] Incremental = { "p404.12", "p404.13", "p404.14", "p404.20", "p404.21", "p404.22", "p405.0", "p405.1", "p405.2", "p408", "p410.0", "p410.1", "p418", "p419", "p425", "p432", "p433" };
        static readonly string[] Absolute = { "p404.2", "p421", "p423", "p429.0" };
        readonly DriveObject driveObject;
        internal HardwareProjection(DriveObject driveObject) { this.driveObject = driveObject; }

        /// <summary>
        /// The data set index is ignored, the type is only recorded for
        /// GetCurrentMotorConfiguration, and the call always succeeds; in Openness it sets the
        /// motor type of the given motor data set in the drive's configuration.
        /// </summary>
        public bool SetMotorType(MotorType motorType, int motorDataSetIndex)
        {
            driveObject.Motor = motorType;
            return true;
        }

        /// <summary>A motor type chosen with SetMotorType asks for its rating plate; an entered motor also for its equivalent circuit.</summary>
        public MotorConfiguration GetCurrentMotorConfiguration(int motorDataSetIndex)
        {
            bool chosen = driveObject.Motor != null;
            return new MotorConfiguration(Entries((chosen ? ChosenMotor : EnteredMotor).Select(n => "p" + n), motorDataSetIndex),
                Entries((chosen ? ChosenMotorOptional : EnteredMotorOptional).Select(n => "p" + n), motorDataSetIndex));
        }

        public bool ProjectMotorConfiguration(MotorConfiguration configuration, int motorDataSetIndex) =>
            Project(configuration.RequiredConfigurationEntries.Concat(configuration.OptionalConfigurationEntries), motorDataSetIndex);

        /// <summary>
        /// Only the absolute or incremental choice is kept here; the interface, encoder type,
        /// rotary or linear flag and data set index are ignored, while in Openness they select the
        /// encoder that is configured.
        /// </summary>
        public bool SetEncoder(EncoderInterface encoderInterface, EncoderType encoderType, AbsoluteIncrementalFlag absoluteIncremental, RotaryLinearFlag rotaryLinear, int encoderDataSetIndex)
        {
            driveObject.AbsoluteEncoder = absoluteIncremental == AbsoluteIncrementalFlag.Absolute;
            return true;
        }

        /// <summary>Empty until SetEncoder chose an encoder; an absolute encoder has the extra absolute entries.</summary>
        public EncoderConfiguration GetCurrentEncoderConfiguration(int encoderDataSetIndex) =>
            new EncoderConfiguration(Entries(driveObject.AbsoluteEncoder == null ? new string[0]
                : driveObject.AbsoluteEncoder == true ? Incremental.Concat(Absolute) : Incremental, encoderDataSetIndex));

        public bool ProjectEncoderConfiguration(EncoderConfiguration configuration, int encoderDataSetIndex) =>
            Project(configuration.RequiredConfigurationEntries, encoderDataSetIndex);

        ConfigurationEntryComposition Entries(IEnumerable<string> names, int index) =>
            new ConfigurationEntryComposition(names.Select(n => new ConfigurationEntry(n, Parameter(n, index).Value)).ToList());

        DriveParameter Parameter(string entryName, int index)
        {
            var parts = entryName.Split('.');
            var parameter = driveObject.Parameters.Find(parts[0] + "[" + index + "]");
            return parts.Length > 1 ? parameter.Bits[int.Parse(parts[1])] : parameter;
        }

        bool Project(IEnumerable<ConfigurationEntry> entries, int index)
        {
            var list = entries.ToList();
            if (list.Any(e => !(e.Value is IConvertible))) return false;
            foreach (var e in list) Parameter(e.Name, index).Value = e.Value;
            return true;
        }
    }

    public class MotorConfiguration
    {
        internal MotorConfiguration(ConfigurationEntryComposition required, ConfigurationEntryComposition optional)
        {
            RequiredConfigurationEntries = required;
            OptionalConfigurationEntries = optional;
        }
        public ConfigurationEntryComposition RequiredConfigurationEntries { get; }
        public ConfigurationEntryComposition OptionalConfigurationEntries { get; }
    }

    public class EncoderConfiguration
    {
        internal EncoderConfiguration(ConfigurationEntryComposition required) { RequiredConfigurationEntries = required; }
        public ConfigurationEntryComposition RequiredConfigurationEntries { get; }
    }

    public class ConfigurationEntryComposition : IEnumerable<ConfigurationEntry>
    {
        readonly List<ConfigurationEntry> list;
        internal ConfigurationEntryComposition(List<ConfigurationEntry> list) { this.list = list; }
        public int Count => list.Count;
        public IEnumerator<ConfigurationEntry> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One entry, named like "p304" or "p404.20"; Number is the parameter number.</summary>
    public class ConfigurationEntry
    {
        internal ConfigurationEntry(string name, object value)
        {
            Name = name;
            Number = int.Parse(name.Substring(1).Split('.')[0]);
            Value = value;
        }
        public string Name { get; }
        public int Number { get; }
        public object Value { get; set; }
    }

    public class OnlineDriveFunctionInterface
    {
        public DriveDomainFunctions DriveDomainFunctions { get; } = new DriveDomainFunctions();
    }

    /// <summary>
    /// PerformRAMtoROMCopyAllDriveObject only returns true here, while in Openness it has the
    /// online drive copy the parameters of all its drive objects from RAM to nonvolatile memory.
    /// </summary>
    public class DriveDomainFunctions
    {
        /// <summary>The drive keeps what it holds; there is nothing else to store here.</summary>
        public bool PerformRAMtoROMCopyAllDriveObject() => true;
    }
}
