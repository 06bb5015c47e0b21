/*
 * S210 commissioning is checked through the window's menu and directly through S210DAL. The first
 * test builds a new project and checks its two devices; the second writes a list with only a
 * header cell and calls BeginCreatS210 itself.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

// S210 commissioning (S210DAL) started from the window's menu.
public class S210Tests
{
    [Fact]
    public void NewProjectHoldsTheListsDrivesAndItsCopy()
    {
        string folder = Support.WorkFolder();
        using (var user = new User())
        using (var window = new OneButtonCommissioning.InverterEdge())
        {
            window.Show();
            Support.Click(window, "s210ToolStripMenuItem_Click");
            Assert.True(user.Saw("S210创建完成"), string.Join("|", user.Seen));
        }
        // Descendants finds devices and their drive objects at any depth of the project XML.
        var devices = XDocument.Load(Path.Combine(folder, "01_S210_OneButton_Config_Commissioning", "01_S210_OneButton_Config_Commissioning.ap17")).Descendants("Device").ToList();
        Assert.Equal(new[] { "S210_1", "S210_1_1" }, devices.Select(d => (string)d.Attribute("Name")));
        Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, devices.Select(d => (string)d.Element("Node").Attribute("Address")));
        foreach (var d in devices)
        {
            // Only the first drive object of each device is checked.
            Assert.Equal("105", (string)d.Descendants("DriveObject").First().Attribute("Telegram"));
            Assert.Equal("3000", (string)d.Descendants("P").First(p => (string)p.Attribute("Name") == "p1082").Attribute("Value"));
        }
    }

    [Fact]
    public void ListWithNoDriveIsRefused()
    {
        string folder = Support.WorkFolder();
        Directory.CreateDirectory(folder);
        var book = new NPOI.XSSF.UserModel.XSSFWorkbook();
        // One header cell in the first row and no data rows.
        book.CreateSheet("sheet1").CreateRow(0).CreateCell(0).SetCellValue("名称");
        using (var file = File.Create(Path.Combine(folder, "S210_Device_List.xlsx"))) book.Write(file);
        using (var user = new User())
        {
            // The call returns false, shows the empty-list message and creates no project folder.
            Assert.False(new Drive_S210.S210DAL().BeginCreatS210(true, null));
            Assert.True(user.Saw("配置表为空"));
        }
        Assert.False(Directory.Exists(Path.Combine(folder, "01_S210_OneButton_Config_Commissioning")));
    }
}
