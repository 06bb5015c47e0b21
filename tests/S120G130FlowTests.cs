/*
 * The S120 and G130 menu actions of InverterEdge are run here and the .ap17 project, AML export
 * and drive values they leave are checked. Run creates and shows a window, lets the test change
 * files through the optional loaded action, clicks the handler through Support.Click, disposes the
 * window and only then asserts the end message and loads the project XML. Edit rewrites the first
 * sheet of a deployed device list with NPOI. Tests vary the list, inject a fault or a silent drive
 * from inside message box callbacks, and check that projects of another family are refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Siemens.Engineering;
using Xunit;

// S120 and G130 one-button commissioning (一键调试 > S120 / G130) through the engineering host stand-in,
// with the drive stand-in at 127.0.0.1 for the S7 writes of the identification.
public class S120G130FlowTests
{
    static readonly BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// The project file is named after its folder: a folder ending in
    /// 01_S120_OneButton_Config_Commissioning holds 01_S120_OneButton_Config_Commissioning.ap17.
    /// </summary>
    static XElement Run(string handler, string project, User user, Action loaded = null)
    {
        using (var window = new OneButtonCommissioning.InverterEdge())
        {
            window.Show();
            // loaded runs after Show has raised Load, so list changes are in place before the menu
            // click.
            loaded?.Invoke();
            Support.Click(window, handler);
        }
        // Every run must reach the end message; otherwise the test fails here with the messages
        // seen.
        Assert.True(user.Saw("自动组态与调试结束"), string.Join("|", user.Seen));
        return XElement.Load(Path.Combine(project, Path.GetFileName(project) + ".ap17"));
    }

    /// <summary>Changes the first sheet of a deployed device list.</summary>
    static void Edit(string list, Action<ISheet> change)
    {
        IWorkbook book;
        // The whole workbook is read and the read stream closed before File.Create truncates the
        // same file for writing.
        using (var f = File.OpenRead(list)) book = new XSSFWorkbook(f);
        change(book.GetSheetAt(0));
        using (var f = File.Create(list)) book.Write(f);
    }

    /// <summary>
    /// First throws when the parameter is absent; only the Value attribute is returned, null when
    /// the element has none.
    /// </summary>
    static string Value(XElement driveObject, string name) =>
        (string)driveObject.Elements("P").First(p => (string)p.Attribute("Name") == name).Attribute("Value");

    [Fact]
    public void S120NewProjectIsBuiltIdentifiedCopiedAndExported()
    {
        string folder = Support.WorkFolder();
        // The motor module's fault is pending online and the acknowledgement clears it.
        Action fault = () =>
        {
            var drive = Type.GetType("Siemens.Engineering.Online.Drive, Siemens.Engineering").GetMethod("At", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "127.0.0.1" });
            ((List<Dictionary<string, object>>)drive.GetType().GetField("Values", Private).GetValue(drive))[2]["r2131"] = 1;
        };
        using (var drive = new Drive(serial: false))
        using (var user = new User(t => { if (t.StartsWith("请确认是否对整流模块")) fault(); return DialogResult.OK; }))
        {
            // The device list is missing: the run puts the template back, as it does for the first run.
            var project = Run("s120ToolStripMenuItem_Click", Path.Combine(folder, "01_S120_OneButton_Config_Commissioning"), user,
                () => File.Delete(Path.Combine(folder, "S120_Device_List.xlsx")));
            // This message must not appear: the fault set during the prompt has to be acknowledged
            // by the run.
            Assert.False(user.Saw("故障无法复位"));
            Assert.Equal("13", drive.Get("r3925", 3));   // standstill (p1910) and rotating (p1960) identification
            var devices = project.Elements("Device").ToList();
            // The list's drive comes first and its copy follows with the suffix _1.
            Assert.Equal(new[] { "S120_Drive_1", "S120_Drive_1_1" }, devices.Select(d => (string)d.Attribute("Name")));
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, devices.Select(d => (string)d.Element("Node").Attribute("Address")));
            foreach (var d in devices)
            {
                // Plug order numbers are compared in document order, so an extra, missing or
                // reordered plug on either device fails.
                Assert.Equal(new[] { "OrderNumber:6SL3130-7TE21-6AA3", "OrderNumber:6SL3120-1TE13-0AD0", "OrderNumber:1FK7022-5AK71-1LG0", "OrderNumber:XExxxxx-xxxxx-xxxx//SIN_COS.2001", "OrderNumber:6SL3055-0AA00-3AA1" },
                    d.Elements("Plug").Select(p => (string)p.Attribute("Id")));
                foreach (var name in new[] { "Control_Unit_1", "Line_Module_1", "Motor_Module_1", "TM31_1" })
                    Assert.Contains(d.Elements("Item"), i => (string)i.Attribute("Name") == name);
                var objects = d.Elements("DriveObject").ToList();
                // Four drive objects in order; indexes 1, 2 and 3 are the ones whose parameters
                // are checked next.
                Assert.Equal(new[] { "390", "370", "105", "1" }, objects.Select(o => (string)o.Attribute("Telegram")));
                Assert.Equal("600", Value(objects[1], "p210"));
                Assert.Equal("21", Value(objects[2], "p1300"));
                Assert.Equal("3000", Value(objects[2], "p1082"));
                Assert.Equal("4000", Value(objects[3], "p4099"));
            }
            // The AML export is named after the first drive, not after its copy.
            Assert.True(File.Exists(Path.Combine(folder, "DeviceFile_S120_Drive_1.aml")));
        }
    }

    [Fact]
    public void S120RotatingMeasurementEndsWhenTheDriveStopsAnswering()
    {
        string folder = Support.WorkFolder();
        using (var drive = new Drive(serial: false))
        using (var user = new User(t => { if (t.StartsWith("危险")) drive.Dispose(); return DialogResult.OK; }))
        {
            Run("s120ToolStripMenuItem_Click", Path.Combine(folder, "01_S120_OneButton_Config_Commissioning"), user);
            // The run names p1960 as the parameter it could no longer read.
            Assert.True(user.Saw("动态辨识的原因：无法读取参数p1960"), string.Join("|", user.Seen));
        }
    }

    [Fact]
    public void G130NewProjectIsBuiltIdentifiedCopiedAndExported()
    {
        string folder = Support.WorkFolder();
        using (var drive = new Drive(serial: false))
        using (var user = new User())
        {
            // Sheet row 14 of the list has no cells at all: it is read as a blank row.
            var project = Run("g130ToolStripMenuItem_Click", Path.Combine(folder, "01_G130_OneButton_Config_Commissioning"), user,
                () => Edit(Path.Combine(folder, "G130_Device_List.xlsx"), sheet => sheet.RemoveRow(sheet.GetRow(13))));
            Assert.Equal("8", drive.Get("r3925", 2));   // rotating measurement (p1960)
            var devices = project.Elements("Device").ToList();
            // The list's drive and its _1 copy, as for S120.
            Assert.Equal(new[] { "G130_Drive_1", "G130_Drive_1_1" }, devices.Select(d => (string)d.Attribute("Name")));
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, devices.Select(d => (string)d.Element("Node").Attribute("Address")));
            foreach (var d in devices)
            {
                Assert.Equal(new[] { "OrderNumber:6SL3310-1xE32-1Axx//15001", "OrderNumber:1LA8315-4PM80", "OrderNumber:XExxxxx-xxxxx-xxxx//SIN_COS.2001", "OrderNumber:6SL3055-0AA00-3AA1" },
                    d.Elements("Plug").Select(p => (string)p.Attribute("Id")));
                Assert.Equal(2, d.Elements("Link").Count());   // DRIVE-CLiQ: control unit to power unit and to TM31
                foreach (var name in new[] { "Control_Unit_1", "Drive_1", "TM31_1" })
                    Assert.Contains(d.Elements("Item"), i => (string)i.Attribute("Name") == name);
                var objects = d.Elements("DriveObject").ToList();
                // Three drive objects here against four for S120, as G130 has no separate line
                // module.
                Assert.Equal(new[] { "390", "20", "1" }, objects.Select(o => (string)o.Attribute("Telegram")));
                Assert.Equal("21", Value(objects[1], "p1300"));
                Assert.Equal("1500", Value(objects[1], "p1082"));
                Assert.Equal("4000", Value(objects[2], "p4099"));
            }
            Assert.True(File.Exists(Path.Combine(folder, "DeviceFile_G130_Drive_1.aml")));
        }
    }

    [Fact]
    public void G130TM31ParametersReachTheTM31WhenThereIsNoPowerUnit()
    {
        string folder = Support.WorkFolder();
        using (var user = new User())
        {
            // The power unit's order number is left blank: the device has the control unit and the TM31.
            var project = Run("g130ToolStripMenuItem_Click", Path.Combine(folder, "01_G130_OneButton_Config_Commissioning"), user,
                () => Edit(Path.Combine(folder, "G130_Device_List.xlsx"), sheet => sheet.GetRow(2).GetCell(3).SetCellValue("")));
            Assert.False(user.Saw("无法创建TM31端子模块"), string.Join("|", user.Seen));
            var device = project.Elements("Device").First();
            Assert.Single(device.Elements("Link"));   // DRIVE-CLiQ: control unit to TM31
            // With no power unit the TM31 is the second drive object, where in the full G130
            // device it is the third.
            Assert.Equal("4000", Value(device.Elements("DriveObject").ElementAt(1), "p4099"));
        }
    }

    [Fact]
    public void ProjectOfAnotherFamilyIsRefused()
    {
        string folder = Support.WorkFolder();
        // The folder is made before Projects.Create is given it as a DirectoryInfo.
        Directory.CreateDirectory(folder);
        var other = new TiaPortal(TiaPortalMode.WithUserInterface).Projects.Create(new DirectoryInfo(folder), "G120_Project");
        other.Devices.CreateWithItem("OrderNumber:6SL3210-1KE12-3UP1/4.7.10", "G120C_1", null);
        other.Save();
        string path = Path.Combine(folder, "G120_Project", "G120_Project.ap17");
        // The file dialog: the path is typed into its file name box and Open is clicked.
        var dialog = new Timer { Interval = 100 };
        dialog.Tick += (s, e) =>
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "DialogForm").ToList())
            {
                var owner = form.GetType().GetField("owner", Private).GetValue(form);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(owner)).Text = path;
                ((Button)form.AcceptButton).PerformClick();
            }
        };
        // The timer starts before the window and lives through both clicks, so it answers the
        // dialog each handler opens.
        dialog.Start();
        using (dialog)
        using (var user = new User(t => t.StartsWith("如创建一个新项目") ? DialogResult.Cancel : DialogResult.OK))
        using (var window = new OneButtonCommissioning.InverterEdge())
        {
            window.Show();
            Support.Click(window, "s120ToolStripMenuItem_Click");
            // Both handlers run in the same window one after the other, and each must give its own
            // refusal.
            Support.Click(window, "g130ToolStripMenuItem_Click");
            Assert.True(user.Saw("S120一键调试暂不支持除了S120系列变频器以外的产品"), string.Join("|", user.Seen));
            Assert.True(user.Saw("G130/G150一键调试暂不支持除了G130、G150系列变频器以外的产品"));
            // Neither run reaches the end message.
            Assert.False(user.Saw("自动组态与调试结束"));
        }
    }
}
