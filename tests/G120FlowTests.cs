/*
 * The G120 menu action of the InverterEdge window is driven end to end here, and the project,
 * export file and drive values it leaves behind are checked. Run shows the window, invokes the
 * private menu handler by reflection and waits on the window's private BackgroundWorker, so
 * assertions read results only once that worker is idle. Open keeps a timer answering any file
 * dialog with a given path, for tests that open an existing project. Each User gets a function
 * from message text to DialogResult and is later asked which messages were seen.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.HW.Features;
using Xunit;
using Window = OneButtonCommissioning.InverterEdge;

// 一键调试 > G120 through the host stand-in, with the drive stand-in at 127.0.0.1.
public class G120FlowTests
{
    /// <summary>
    /// Non-public instance members: the handler, the worker field and the dialog's controls are all
    /// private.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Folder and file name of the project the G120 run creates; tests use it both to seed an
    /// earlier project and to find the new .ap17 file.
    /// </summary>
    const string Name = "01_G120_OneButton_Config_Commissioning";

    static void Run(Window window)
    {
        // Show raises Load, so list edits that a test attaches to window.Load run before the menu
        // handler starts.
        window.Show();
        // The handler gets a null sender and EventArgs.Empty and returns while its work goes on in
        // the background worker read next.
        typeof(Window).GetMethod("g120ToolStripMenuItem_Click", Private).Invoke(window, new object[] { null, EventArgs.Empty });
        var worker = (BackgroundWorker)typeof(Window).GetField("backgroundWorker_Openness", Private).GetValue(window);
        // The wait is only on the worker's IsBusy flag going false, with 120 passed to Pump as the
        // limit.
        Support.Pump(() => !worker.IsBusy, 120);
    }

    /// <summary>Answers the open dialog (a form under Mono): types the file name and clicks Open.</summary>
    static IDisposable Open(string file)
    {
        // A WinForms timer ticks on the UI thread, which keeps pumping messages while a modal file
        // dialog is up, so a tick can reach the dialog.
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            // ToList copies the open forms first, because clicking Open closes the dialog and
            // changes Application.OpenForms while it is being walked.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "DialogForm").ToList())
            {
                // The dialog form's private owner field holds the FileDialog, whose private file
                // name box and Open button are set next.
                var dialog = f.GetType().GetField("owner", Private).GetValue(f);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog)).Text = file;
                ((Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(dialog)).PerformClick();
            }
        };
        timer.Start();
        // The timer answers every dialog that opens while it runs; disposing the returned timer at
        // the end of the using block stops it.
        return timer;
    }

    /// <summary>
    /// Single makes a parameter that is absent or listed twice fail the test; the Link attribute is
    /// read when the element has no Value.
    /// </summary>
    static string Value(XElement driveObject, string name) =>
        driveObject.Elements("P").Where(p => (string)p.Attribute("Name") == name).Select(p => (string)(p.Attribute("Value") ?? p.Attribute("Link"))).Single();

    [Fact]
    public void NewProjectConfiguresDownloadsAndCopiesTheDriveFromTheLists()
    {
        // The project, its backup folder and the exported AML file are all looked for under this
        // folder.
        string root = Support.WorkFolder();
        using (var drive = new Drive(serial: false))
        using (var user = new User())
        using (var window = new Window())
        {
            Directory.CreateDirectory(Path.Combine(root, Name)); // an earlier project
            Run(window);
            // The joined list of seen messages becomes the failure text, so a run that ends early
            // shows every message it raised.
            Assert.True(user.Saw("SINAMICS G120 自动组态与调试结束"), string.Join(" | ", user.Seen));
            // Only a backup's name is eight digits, an underscore and six digits; the new project
            // folder does not match, so exactly one backup must exist.
            Assert.Single(Directory.GetDirectories(root), d => Regex.IsMatch(Path.GetFileName(d), @"^\d{8}_\d{6}$")); // the earlier project, backed up

            var devices = XDocument.Load(Path.Combine(root, Name, Name + ".ap17")).Root.Elements("Device").ToList();
            // The list's drive comes first and its copy follows with the suffix _1.
            Assert.Equal(new[] { "G120_Drive1", "G120_Drive1_1" }, devices.Select(d => (string)d.Attribute("Name")));
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, devices.Select(d => (string)d.Element("Node").Attribute("Address")));
            foreach (var d in devices)
            {
                Assert.Equal("PN/IE_1", (string)d.Element("Node").Attribute("Subnet"));
                var o = d.Element("DriveObject");
                // Both devices carry the same telegram settings, so the copy keeps what the
                // original was given.
                Assert.Equal(new[] { "999", "2", "4" }, new[] { "Telegram", "AddIn", "AddOut" }.Select(a => (string)o.Attribute(a)));
                Assert.Equal(new[] { "1500", "10", "0", "0:r722:0", "20", "400", "1.9", "1024" },
                    new[] { "p1082", "p1120", "p1080", "p840", "p1300", "p304", "p305", "p408[1]" }.Select(n => Value(o, n)));
            }
            Assert.Contains("G120_Drive1", File.ReadAllText(Path.Combine(root, "DeviceFile_G120.aml")));
            // Parsing with the invariant culture keeps the decimal point fixed whatever the
            // machine's culture.
            Assert.Equal(0.0021f, float.Parse(drive.Get("p341"), CultureInfo.InvariantCulture));
            Assert.Equal(17.5f, float.Parse(drive.Get("p344"), CultureInfo.InvariantCulture));
            Assert.Equal("0", drive.Get("p10"));
        }
    }

    [Fact]
    public void OpeningAProjectOfAnotherFamilyIsRefused()
    {
        string root = Support.WorkFolder();
        // A project holding only an S120 control unit is built and saved in the current directory
        // for the dialog to open.
        var other = new TiaPortal(TiaPortalMode.WithUserInterface).Projects.Create(new DirectoryInfo(Environment.CurrentDirectory), "S120_Project");
        other.Devices.CreateWithItem("OrderNumber:6SL3040-1MA01-0AA0/V5.2/S120", "S120_CU", null);
        other.Save();
        string file = Path.Combine(Environment.CurrentDirectory, "S120_Project", "S120_Project.ap17");

        using (Open(file))
        using (var user = new User(t => t.StartsWith("如创建一个新项目") ? DialogResult.Cancel : DialogResult.OK))
        using (var window = new Window())
        {
            Run(window);
            Assert.True(user.Saw("暂不支持除了G120系列变频器以外的产品"), string.Join(" | ", user.Seen));
            Assert.False(user.Saw("请确认是否下载设备"));
            // The refusal comes before anything is created, so no new G120 project folder appears.
            Assert.False(Directory.Exists(Path.Combine(root, Name)));
        }
    }
    [Fact]
    public void OpenedG120ProjectAddressesItsNewCopiesNotItsOtherDevices()
    {
        Support.WorkFolder();
        var project = new TiaPortal(TiaPortalMode.WithUserInterface).Projects.Create(new DirectoryInfo(Environment.CurrentDirectory), "G120_Project");
        // The first node creates the subnet and the second joins it, so both drives share PN/IE_1.
        Subnet subnet = null;
        foreach (var (name, ip) in new[] { ("D1", "127.0.0.1"), ("Old", "127.0.0.9") })
        {
            // The network node is reached through the second device item's first child, whose
            // NetworkInterface service has the node.
            var node = project.Devices.CreateWithItem("OrderNumber:6SL3244-0BB12-1FA0/V4.7.10", name, null).DeviceItems[1].DeviceItems[0].GetService<NetworkInterface>().Nodes.First();
            node.SetAttribute("Address", ip);
            if (subnet == null) subnet = node.CreateAndConnectToSubnet("PN/IE_1"); else node.ConnectToSubnet(subnet);
        }
        project.Save();
        string file = Path.Combine(Environment.CurrentDirectory, "G120_Project", "G120_Project.ap17");

        using (Open(file))
        using (var user = new User(t => t.StartsWith("如创建一个新项目") || t.Contains("下载设备") ? DialogResult.Cancel : DialogResult.OK))
        using (var window = new Window())
        {
            Run(window);
            Assert.True(user.Saw("SINAMICS G120 自动组态与调试结束"), string.Join(" | ", user.Seen));
            var nodes = XDocument.Load(file).Root.Elements("Device").ToDictionary(d => (string)d.Attribute("Name"), d => d.Element("Node"));
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.9", "127.0.0.2" }, new[] { "D1", "Old", "D1_1" }.Select(n => (string)nodes[n].Attribute("Address")));
            Assert.Equal("PN/IE_1", (string)nodes["D1_1"].Attribute("Subnet"));
        }
    }

    [Fact]
    public void AbsoluteEncoderWithoutCodingOrResolutionsIsRejected()
    {
        string list = Path.Combine(Support.WorkFolder(), "G120_Device_List.xlsx");
        using (var user = new User())
        using (var window = new Window())
        {
            // A handler added here runs after the window's own Load handlers, so the edit lands on
            // the list the window has in place.
            window.Load += (s, e) =>
            {
                IWorkbook book;
                using (var f = File.OpenRead(list)) book = new XSSFWorkbook(f);
                // Zero-based indexes: the fourth row, sixth column.
                book.GetSheetAt(0).GetRow(3).GetCell(5).SetCellValue("SSI+HTL"); // encoder type; the list has no coding or resolutions
                using (var f = File.Create(list)) book.Write(f);
            };
            Run(window);
            Assert.True(user.Saw("编码器配置错误"), string.Join(" | ", user.Seen));
            Assert.True(user.Saw("编码器多圈分辨率参数错误"));
            // Both encoder messages appear and the run stops before asking to download.
            Assert.False(user.Saw("请确认是否下载设备"));
        }
    }

    [Fact]
    public void ListSavedInAnotherFormatIsRefused()
    {
        string list = Path.Combine(Support.WorkFolder(), "G120_Device_List.xlsx");
        using (var user = new User())
        using (var window = new Window())
        {
            window.Load += (s, e) =>
            {
                var book = new NPOI.HSSF.UserModel.HSSFWorkbook(); // an .xls workbook under the .xlsx name
                book.CreateSheet("Sheet1");
                // File.Create truncates the .xlsx, so the list now holds only the .xls workbook
                // bytes.
                using (var f = File.Create(list)) book.Write(f);
            };
            Run(window);
            // Only the prefix of the run's last message is checked, so any detail after it may
            // vary.
            Assert.StartsWith("配置表为空", user.Seen.Last());
        }
    }
}
