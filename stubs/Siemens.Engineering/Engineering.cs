// Stand-in for the engineering host's API: the host program cannot run here (see the README).
// Projects live in memory and are saved as a small XML file (<name>.ap17) in their own folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Siemens.Engineering.Cax;
using Siemens.Engineering.HW;
using Siemens.Engineering.Library;

namespace Siemens.Engineering
{
    /// <summary>
    /// Only WithUserInterface exists here; the real enum also has WithoutUserInterface.
    /// </summary>
    public enum TiaPortalMode { WithUserInterface }

    /// <summary>The running host. It holds the open projects.</summary>
    public class TiaPortal
    {
        static readonly List<TiaPortal> running = new List<TiaPortal>();

        /// <summary>
        /// The mode argument is ignored and no host process starts; the instance is only added to a
        /// static list, unlike the real constructor, which launches the host.
        /// </summary>
        public TiaPortal(TiaPortalMode mode)
        {
            Projects = new ProjectComposition();
            lock (running) running.Add(this);
        }

        public ProjectComposition Projects { get; }

        /// <summary>
        /// Lists only the TiaPortal objects created in this program, not host processes running on
        /// the machine, and Attach hands back that same object.
        /// </summary>
        public static IList<TiaPortalProcess> GetProcesses()
        {
            lock (running) return running.Select(p => new TiaPortalProcess(p)).ToList();
        }
    }

    public class TiaPortalProcess
    {
        readonly TiaPortal portal;
        internal TiaPortalProcess(TiaPortal portal) { this.portal = portal; }
        public TiaPortal Attach() => portal;
    }

    public class ProjectComposition
    {
        readonly List<Project> list = new List<Project>();
        public int Count => list.Count;
        public Project this[int index] => list[index];

        /// <summary>Makes the folder dir/name with the project file in it.</summary>
        public Project Create(DirectoryInfo targetDirectory, string name)
        {
            var folder = new DirectoryInfo(Path.Combine(targetDirectory.FullName, name));
            if (folder.Exists) throw new IOException("The project folder already exists: " + folder.FullName);
            folder.Create();
            var project = new Project(this, new FileInfo(Path.Combine(folder.FullName, name + Project.Extension)));
            project.Save();
            list.Add(project);
            return project;
        }

        /// <summary>Reads back a file written by Project.Save.</summary>
        public Project Open(FileInfo path)
        {
            if (!path.Exists) throw new FileNotFoundException("The project file does not exist.", path.FullName);
            var project = new Project(this, path);
            project.Load(XDocument.Load(path.FullName).Root);
            list.Add(project);
            return project;
        }

        internal void Remove(Project p) => list.Remove(p);
    }

    public class Project : EngineeringObject
    {
        internal const string Extension = ".ap17";
        readonly ProjectComposition owner;
        readonly FileInfo file;
        internal readonly List<Subnet> Subnets = new List<Subnet>();

        internal Project(ProjectComposition owner, FileInfo file)
        {
            this.owner = owner;
            this.file = file;
            Devices = new DeviceComposition(this);
            ProjectLibrary = new ProjectLibrary();
        }

        public DeviceComposition Devices { get; }
        public ProjectLibrary ProjectLibrary { get; }

        /// <summary>Writes subnets and devices (items, names, addresses, telegrams, parameters) to the project file.</summary>
        public void Save()
        {
            new XElement("Project",
                Subnets.Select(s => new XElement("Subnet", new XAttribute("Name", s.Name))),
                Devices.Select(d => d.ToXml())).Save(file.FullName);
        }

        public void Close() => owner.Remove(this);

        internal void Load(XElement root)
        {
            foreach (var s in root.Elements("Subnet")) Subnets.Add(new Subnet((string)s.Attribute("Name")));
            foreach (var d in root.Elements("Device")) Devices.Add(Device.FromXml(this, d, null));
        }

        internal override object Service(Type type) => type == typeof(CaxProvider) ? new CaxProvider(this) : null;
    }

    /// <summary>Base of the objects of the object model; gives their services.</summary>
    public abstract class EngineeringObject : IEngineeringObject
    {
        public T GetService<T>() where T : class => Service(typeof(T)) as T;
        internal virtual object Service(Type type) => null;
        internal virtual IDictionary<string, object> Attributes() => new Dictionary<string, object>();
    }

    public class EngineeringAttributeInfo
    {
        internal EngineeringAttributeInfo(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>Attribute access for every object of the model.</summary>
    public static class EngineeringAttributes
    {
        static IDictionary<string, object> Of(IEngineeringObject o) =>
            (o as EngineeringObject)?.Attributes() ?? new Dictionary<string, object>();

        public static IList<EngineeringAttributeInfo> GetAttributeInfos(this IEngineeringObject o) =>
            Of(o).Keys.Select(k => new EngineeringAttributeInfo(k)).ToList();

        public static IList<object> GetAttributes(this IEngineeringObject o, IEnumerable<string> names)
        {
            var all = Of(o);
            return names.Select(n => all.TryGetValue(n, out var v) ? v : throw new ArgumentException("Unknown attribute " + n)).ToList();
        }
    }
}

namespace Siemens.Engineering.Library
{
    using Siemens.Engineering.Library.MasterCopies;

    public class ProjectLibrary
    {
        public MasterCopyFolder MasterCopyFolder { get; } = new MasterCopyFolder();
    }
}

namespace Siemens.Engineering.Library.MasterCopies
{
    /// <summary>Something a master copy can be made of.</summary>
    public interface IMasterCopySource { }

    public class MasterCopyFolder
    {
        public MasterCopyComposition MasterCopies { get; } = new MasterCopyComposition();
    }

    public class MasterCopyComposition
    {
        readonly List<MasterCopy> list = new List<MasterCopy>();

        /// <summary>
        /// Accepts only devices and throws ArgumentException for any other source, while the real
        /// library can also make master copies of other objects such as blocks.
        /// </summary>
        public MasterCopy Create(IMasterCopySource sourceObject)
        {
            var device = sourceObject as Device ?? throw new ArgumentException("Only devices can be copied.");
            var copy = new MasterCopy(device.ToXml());
            list.Add(copy);
            return copy;
        }
    }

    /// <summary>A snapshot of a device; new devices made from it copy the device as it was.</summary>
    public class MasterCopy
    {
        internal readonly XElement Content;
        internal MasterCopy(XElement content) { Content = content; }
    }
}

namespace Siemens.Engineering.Cax
{
    public enum CaxImportOptions { None, MoveToParkingLot }

    /// <summary>Writes a device to an .aml file and reads such files back into the project.</summary>
    public class CaxProvider
    {
        readonly Project project;
        internal CaxProvider(Project project) { this.project = project; }

        /// <summary>
        /// Returns true in every case here, so a failure shows only as an exception from the file
        /// writes, not as a false result.
        /// </summary>
        public bool Export(Device device, FileInfo exportFilePath, FileInfo logFilePath)
        {
            new XElement("CAEXFile", new XAttribute("FileName", exportFilePath.Name),
                new XElement("InstanceHierarchy", new XAttribute("Name", device.Name), device.ToXml())).Save(exportFilePath.FullName);
            File.WriteAllText(logFilePath.FullName, "Exported device " + device.Name + " to " + exportFilePath.Name + Environment.NewLine);
            return true;
        }

        /// <summary>
        /// The import option is ignored here, so MoveToParkingLot behaves like None.
        /// </summary>
        public bool Import(FileInfo importFilePath, FileInfo logFilePath, CaxImportOptions importOption)
        {
            var log = new List<string>();
            foreach (var d in XDocument.Load(importFilePath.FullName).Descendants("Device").ToList())
            {
                var device = Device.FromXml(project, d, project.Devices.UniqueName((string)d.Attribute("Name")));
                project.Devices.Add(device);
                log.Add("Imported device " + device.Name);
            }
            File.WriteAllLines(logFilePath.FullName, log);
            return true;
        }
    }
}
