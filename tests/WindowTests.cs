/*
 * Drives the main window through its private handlers and fields, read by reflection, while a User
 * closes and records each message box. Showing the window runs its Load, which copies the
 * workbooks into the drive folder that Support.WorkFolder prepares. Each serial or PN menu item
 * must show one refusal and start nothing while no port or address is set. The selection dialog
 * must refuse an unsupported family and, for S210, set the series and run the worker. Each test
 * starts from a fresh work folder.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using InverterSelections;
using Xunit;
using Window = OneButtonCommissioning.InverterEdge;

// The main window through its own handlers: Load deploys the workbooks, the menu refuses the serial and
// PN items until a port or an address is set, and the selection dialog starts the chosen family's flow.
public class WindowTests
{
    const string NoPort = "请先选择连接变频器使用的串口号！", NoIp = "请先设置连接变频器使用的IP地址！";
    static readonly string[] Workbooks = { "G120_Device_List.xlsx", "G120XA_Device_List.xlsm", "V20_Device_List.xlsm",
        "G120XA parameter backup.xlsx", "V20 parameter backup.xlsx", "S120_Device_List.xlsx", "G130_Device_List.xlsx", "S210_Device_List.xlsx" };

    /// <summary>
    /// Reads a private instance field by name; a wrong name makes GetField return null and the call
    /// fail with NullReferenceException.
    /// </summary>
    static T Field<T>(object form, string name) =>
        (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

    /// <summary>
    /// Show, not construction alone, is what runs the window's Load handler that the workbook test
    /// relies on.
    /// </summary>
    static Window Open()
    {
        var window = new Window();
        window.Show();
        return window;
    }

    /// <summary>
    /// Counts visible forms so a test can prove that a click opened no new window.
    /// </summary>
    static int Shown() => Application.OpenForms.Cast<Form>().Count(f => f.Visible);

    [Fact]
    public void LoadDeploysTheEightWorkbooksAndKeepsTheUsersOwn()
    {
        string drive = Support.WorkFolder();
        using (Open())
            Assert.All(Workbooks, w => Assert.True(File.Exists(Path.Combine(drive, w)), w));
        // Later starts copy only what is missing: a filled-in list stays as the user left it.
        File.Delete(Path.Combine(drive, Workbooks[1]));
        // Overwriting a deployed workbook with known text checks that the next Load leaves
        // existing files alone.
        File.WriteAllText(Path.Combine(drive, Workbooks[0]), "mine");
        using (Open())
        {
            Assert.True(File.Exists(Path.Combine(drive, Workbooks[1])));
            Assert.Equal("mine", File.ReadAllText(Path.Combine(drive, Workbooks[0])));
        }
    }

    [Theory]
    [InlineData("g120XAToolStripMenuItem", NoPort)]         // 一键调试 > G120X/G120XA
    [InlineData("v20ToolStripMenuItem", NoPort)]            // 一键调试 > V20
    [InlineData("g120XG120XAToolStripMenuItem", NoPort)]    // 在线修改参数 > G120X/G120XA
    [InlineData("v20ToolStripMenuItem1", NoPort)]           // 在线修改参数 > V20
    [InlineData("g120XG120XAPNToolStripMenuItem", NoIp)]    // 一键调试 > G120X/G120XAPN
    [InlineData("g120XG120XAPNToolStripMenuItem1", NoIp)]   // 在线修改参数 > G120X/G120XAPN
    public void ItemRefusesUntilPortOrAddressIsSet(string item, string message)
    {
        Support.WorkFolder();
        using (var user = new User())
        using (var window = Open())
        {
            int shown = Shown();
            // The refusal box is modal, so PerformClick returns only after the User's timer,
            // ticking inside the box's loop, has closed it.
            Field<ToolStripMenuItem>(window, item).PerformClick();
            Assert.Equal(new[] { message }, user.Seen);
            Assert.False(Field<BackgroundWorker>(window, "backgroundWorker_Openness").IsBusy);
            Assert.Equal(shown, Shown());
        }
    }

    [Fact]
    public void SelectionDialogStartsTheChosenFamilyAndRejectsOtherText()
    {
        Support.WorkFolder();
        string status = null;
        using (var window = Open())
        using (var user = new User(t =>
        {
            // The label is read at the moment this prompt appears and kept for the final check.
            if (t.StartsWith("如创建一个新项目")) status = Field<ToolStripStatusLabel>(window, "toolStripStatusLabel1").Text;
            return DialogResult.OK;
        }))
        {
            var worker = Field<BackgroundWorker>(window, "backgroundWorker_Openness");
            Field<Button>(window, "button1").PerformClick();
            var dialog = Application.OpenForms.OfType<InverterSelection>().Single();
            var combo = Field<ComboBox>(dialog, "comboBox_InvSelection");
            var confirm = Field<Button>(dialog, "button_Confirm");

            // G150 is not among the supported families, so the dialog shows a refusal, stays open
            // and starts no run.
            combo.Text = "G150";
            confirm.PerformClick();
            Assert.True(user.Saw("目前仅支持S120系列变频器、S210系列变频器、G120系列变频器、G130系列变频器、G120XA/G120X变频器和V20变频器。"));
            Assert.True(dialog.Visible);
            Assert.False(worker.IsBusy);

            combo.SelectedItem = "S210";
            confirm.PerformClick();
            Assert.Equal(Window.InverterSeries.S210, window.SeriesSelection);
            Assert.True(dialog.IsDisposed);
            // The worker keeps running after the dialog closes; Pump waits up to 60 seconds for it
            // and otherwise throws TimeoutException.
            Support.Pump(() => !worker.IsBusy);
            Assert.Equal("当前状态：S210变频器一键调试正在进行", status);
        }
    }
}
