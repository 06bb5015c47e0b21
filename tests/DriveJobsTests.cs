/*
 * Runs the main window's drive jobs end to end. Each test opens a fresh window, fires a private
 * menu handler by reflection, and answers its dialogs through a User whose callback picks each
 * DialogResult. Afterwards it compares the name=value state a Drive object holds with the expected
 * text. Tunings run on the window's background worker, so Run waits for it through Support.Pump,
 * while an upload is waited for through its button. Parameter-window tests find their form through
 * the static Window.currentForm. ListAlso edits a parameter list in the parent folder so the
 * window lists a parameter the drive lacks.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using G120XA_Parameter_Upload_en;
using NPOI.XSSF.UserModel;
using Sharp7;
using Xunit;
using Window = OneButtonCommissioning.InverterEdge;

// The drive jobs of the window through its menu handlers and the drive stand-in: the port and address
// dialogs, the G120X/G120XA, V20 and PN tunings, and the online parameter windows.
public class DriveJobsTests
{
    /// <summary>
    /// Selects the window's private instance handlers and fields, which the tests reach by name.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    // The G120XA device list's motor data, and what its macro 202 sets after them (BICO sources in hex).
    const string MotorData = "p300=12 p304=380 p305=2.1 p307=0.75 p308=0.82 p310=60 p311=1750 p1300=2 p10=0";
    /// <summary>
    /// Space-separated name=value pairs in the form Holds prints them, so an expected state can be
    /// compared to the drive as a whole string.
    /// </summary>
    const string Macro202 = MotorData + " p15=51 p1080=10 p1082=1750 p1120=5 p1121=5 p640=3.2 p2020=8 p2040=200 p840=0x082AFC00 p844=0x082AFC01 "
        + "p848=0x082AFC02 p2103=0x082AFC07 p2104=0x02D2FC05 p1055=0x082AFC08 p1056=0x082AFC09 p2051[0]=0x0034FC00 p2051[1]=0x003FFC01";

    static Window Open()
    {
        Support.WorkFolder();
        Window.currentForm = null; // as at a program start
        var window = new Window();
        window.Show();
        return window;
    }

    /// <summary>
    /// Calls the handler as the menu would, with a null sender and empty event arguments.
    /// </summary>
    static void Click(Window window, string handler) =>
        typeof(Window).GetMethod(handler, Private).Invoke(window, new object[] { null, EventArgs.Empty });

    /// <summary>
    /// Searches nested controls too; Single throws if no control or more than one has the name.
    /// </summary>
    static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

    /// <summary>Starts a tuning by its menu handler and waits for the worker.</summary>
    static void Run(Window window, string handler, int seconds)
    {
        Click(window, handler);
        var worker = (BackgroundWorker)typeof(Window).GetField("backgroundWorker_Openness", Private).GetValue(window);
        // The tuning runs on this worker, so the test polls IsBusy until it clears or the time
        // limit passes.
        Support.Pump(() => !worker.IsBusy, seconds);
    }

    /// <summary>串口设置: picks the port in the dialog's list and confirms.</summary>
    static void ChoosePort(Window window, string port)
    {
        Click(window, "CommSeleToolStripMenuItem_Click");
        // Single requires exactly one port dialog to be open when the handler returns.
        var dialog = Application.OpenForms.OfType<SPSelect.SPortSelection>().Single();
        Find<ComboBox>(dialog, "comboBox_Port").SelectedItem = port;
        Find<Button>(dialog, "button_Confirm").PerformClick();
    }

    /// <summary>IP地址设置: types the address and confirms.</summary>
    static void SetAddress(Window window, string ip)
    {
        Click(window, "iP地址设置ToolStripMenuItem_Click");
        var dialog = Application.OpenForms.OfType<IPSelection.Form1>().Single();
        Find<TextBox>(dialog, "textBox_IP").Text = ip;
        Find<Button>(dialog, "button_Confirm").PerformClick();
    }

    /// <summary>Fills the parameter window's fields and presses the button; returns the value field.</summary>
    static string Press(Form form, string button, string parameter, string value = "")
    {
        Find<TextBox>(form, "textBox_Para").Text = parameter;
        // The index is always 0, and the value is cleared for reads, so the returned text is what
        // the read filled in.
        Find<TextBox>(form, "textBox_Index").Text = "0";
        Find<TextBox>(form, "textBox_Value").Text = value;
        Find<Button>(form, button).PerformClick();
        return Find<TextBox>(form, "textBox_Value").Text;
    }

    /// <summary>"name=value" as the drive holds them ("p2051[1]" for an index); BICO values in hex.</summary>
    static string Holds(Drive drive, string state) => string.Join(" ", state.Split(' ').Select(e => e.Split('=')[0]).Select(n =>
    {
        // "p2051[1]" splits into "p2051", "1" and an empty string, giving index 1; "p300" stays
        // one piece and gets index 0.
        string[] p = n.Split('[', ']');
        string v = drive.Get(p[0], 0, p.Length > 1 ? int.Parse(p[1]) : 0);
        // Values above 0xFFFF are printed as eight hex digits, so "65536" becomes "0x00010000",
        // while "1750" and "2.1" (which fails long.TryParse) stay as read.
        return n + "=" + (long.TryParse(v, out long x) && x > 0xFFFF ? "0x" + x.ToString("X8") : v);
    }));

    /// <summary>Puts a row before the END row of a parameter list in the parent folder.</summary>
    static void ListAlso(string list, params string[] cells)
    {
        string path = Path.Combine(Directory.GetParent(Environment.CurrentDirectory).FullName, list);
        XSSFWorkbook book;
        using (var s = File.OpenRead(path)) book = new XSSFWorkbook(s);
        var sheet = book.GetSheetAt(0);
        int end = sheet.LastRowNum;
        // If the last row is 120, it moves to 121 and the new row is created at 120.
        sheet.ShiftRows(end, end, 1);
        var row = sheet.CreateRow(end);
        for (int i = 0; i < cells.Length; i++) row.CreateCell(i).SetCellValue(cells[i]);
        // File.Create truncates, so the workbook replaces the list it was read from.
        using (var s = File.Create(path)) book.Write(s);
    }

    [Fact]
    public void PortChosenInTheDialogCarriesTheG120XATuningToThatDriveTwice()
    {
        using (var sim = new Drive())
        using (var user = new User(t => t.Contains("identif") ? DialogResult.Cancel : DialogResult.OK)) // motor data only, to keep the run short
        using (var window = Open())
        {
            ChoosePort(window, sim.Port);
            Assert.Equal(sim.Port, window.comPort);
            // The second run's limit is 1.5 times the first run's length: a 20-second first run
            // gives the second run 30 seconds.
            int seconds = 60;
            for (int run = 0; run < 2; run++) // the second run opens the port again and takes about the time of the first
            {
                DateTime start = DateTime.Now;
                Run(window, "g120XAToolStripMenuItem_Click", seconds);
                seconds = (int)((DateTime.Now - start).TotalSeconds * 1.5);
                Assert.Equal("Macro parameter setting failed,motor parameters setting are completed.", user.Seen.Last());
                // Each motor-data name must hold exactly its listed value after every run.
                Assert.Equal(MotorData, Holds(sim, MotorData));
            }
        }
    }

    [Fact]
    public void V20TuningWritesTheListAndNamesTheFirstWriteThatFails()
    {
        using (var sim = new Drive(Drive.V20))
        using (var user = new User())
        using (var window = Open())
        {
            ChoosePort(window, sim.Port);
            Run(window, "v20ToolStripMenuItem_Click", 30);
            Assert.Equal("装置参数设置完成", user.Seen.Last());
            string state = "p10=0 p304=400 p305=1.9 p307=0.75 p308=0.8 p310=50 p311=1395 p717=0";
            Assert.Equal(state, Holds(sim, state));

            // A port with no drive behind it: the first row's write gets no reply.
            string port = "/dev/ttyUSB18", far = Path.GetTempFileName() + ".pty";
            // File.Delete does not throw when the link is absent.
            File.Delete(port); // a link left by an earlier run
            // socat joins two linked pseudo-terminals; nothing answers on the far end, so writes
            // to port get no reply.
            using (var socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + far) { UseShellExecute = false }))
            {
                // Waits up to 10 seconds for socat to create the link before the port is chosen.
                Support.Pump(() => File.Exists(port), 10);
                try
                {
                    ChoosePort(window, port);
                    Run(window, "v20ToolStripMenuItem_Click", 30);
                }
                finally { socat.Kill(); }
            }
            Assert.Equal("参数P10写入失败", user.Seen.Last());
        }
    }

    [Theory]
    [InlineData("g120XG120XAToolStripMenuItem_Click", "G120XA parameter list-202008_V1.03En.xlsx", "G120XA parameter backup.xlsx", "upload complete")]
    [InlineData("v20ToolStripMenuItem1_Click", "V20 parameter list-202005_V3.97Cn.xlsx", "V20 parameter backup.xlsx", "上传结束")]
    public void ParameterWindowWritesReadsBackReportsAMissingParameterAndUploads(string handler, string list, string backup, string done)
    {
        // A handler starting with "v20" gets the V20 drive variant; others get the default.
        using (var sim = new Drive(handler.StartsWith("v20") ? Drive.V20 : ""))
        using (var user = new User())
        using (var window = Open())
        {
            // The row is placed before END, so the window offers p1001; reading it then yields the
            // error message with number 0.
            ListAlso(list, "p1001", "Fixed speed setpoint 1", "FLOAT", "U, T", "ALL"); // listed, but not in this drive
            ChoosePort(window, sim.Port);
            Click(window, handler);
            Form form = Window.currentForm;
            Assert.True(form.Visible);

            Press(form, "button_Write", "p1082", "1234.5");
            Assert.Equal("参数写入成功！", user.Seen.Last());
            Assert.Equal("1234.5", sim.Get("p1082"));
            Assert.Equal("1234.5", Press(form, "button_Read", "p1082"));

            Press(form, "button_Read", "p1001");
            Assert.Equal("参数访问出错，错误号：0", user.Seen.Last());

            var upload = Find<Button>(form, "button_Upload");
            upload.PerformClick();
            // The upload button is enabled again when the upload ends, so the test waits for that
            // for up to 60 seconds.
            Support.Pump(() => upload.Enabled, 60);
            Assert.Equal(done, user.Seen.Last());
            DataTable rows = new G120XA_Upload_en().ReadSheet1ofExcel(Path.Combine(Environment.CurrentDirectory, "C:", "Siemens Drive", backup));
            // Column 0 of the backup holds the parameter name and column 4 its value.
            Assert.Contains("p1082=1234.5", rows.Rows.Cast<DataRow>().Select(r => r[0] + "=" + r[4]));
        }
    }

    [Fact]
    public void AddressSetInTheDialogCarriesThePNTuningToThatDrive()
    {
        using (var sim = new Drive(serial: false))
        using (var user = new User(t => t.StartsWith("Motor data") ? DialogResult.Cancel : DialogResult.OK))
        using (var window = Open())
        {
            // The surrounding spaces are trimmed before the address is stored.
            SetAddress(window, " 127.0.0.1 ");
            Assert.Equal("127.0.0.1", window.G120XG120XA_PN_IP);
            Run(window, "g120XG120XAPNToolStripMenuItem_Click_1", 60);
            Assert.Equal("Automatic identification unsuccessful,all parameters have been set", user.Seen.Last());
            Assert.Equal(Macro202, Holds(sim, Macro202));
        }
    }

    [Fact]
    public void PNParameterWindowWritesReadsBackAndShowsTheClientsErrorWithoutADrive()
    {
        using (var user = new User())
        using (var window = Open())
        {
            SetAddress(window, "127.0.0.1");
            Click(window, "g120XG120XAPNToolStripMenuItem1_Click");
            Form form = Window.currentForm;
            // The drive exists only inside this block, so the same window first reaches it and
            // then finds nothing at the address.
            using (var sim = new Drive(serial: false))
            {
                Press(form, "button_Write", "p1082", "1234.5");
                Assert.Equal("参数写入成功！", user.Seen.Last());
                Assert.Equal("1234.5", sim.Get("p1082"));
                Assert.Equal("1234.5", Press(form, "button_Read", "p1082"));
            }
            Press(form, "button_Read", "p1082");
            // The message ends with the S7 client's text for a failed TCP connection.
            Assert.Equal("没有连接到设备：" + new S7Client().ErrorText(S7Client.errTCPConnectionFailed), user.Seen.Last());
        }
    }
}
