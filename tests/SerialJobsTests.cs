/*
 * The G120XA and V20 parameter uploads and the G120XA one-button tuning run here against a Drive
 * configured by lines of parameter text. Deploy copies a workbook from the parent of the current
 * directory into a new work folder, and Run executes a job on a background thread while the test
 * thread pumps messages, so User can answer message boxes and its callbacks can silence or change
 * the drive mid-run. Backup reads the backup workbook back as one string, Holds reads values from
 * the drive, and Names turns an expected state string into the names to read.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using G120XA_Onebuttontuning;
using G120XA_Parameter_Upload_en;
using V20_Parameter_Upload_cn;
using V20_Parameter_Upload_en;
using Xunit;

// The serial jobs of 001 and 005 through the drive stand-in: the parameter uploads into the backup
// workbooks and the one-button tuning, with the message boxes answered as a user would.
public class SerialJobsTests
{
    // Values for the listed parameters that the shipped table leaves at 0.
    const string Values = "p840 U32 0 0x082AFC00\np2051 U32 8 0x0034FC00 0x003FFC01 0\nr2114 U32 2 86400000 12\nr2124 I32 2 -5 70000\nr3925 U32 0 5";
    /// <summary>
    /// Motor data in the name=value form Holds returns; the tuning tests prepend it to their
    /// expected state, so Names yields the motor parameters to read back.
    /// </summary>
    const string MotorData = "p300=12 p304=380 p305=2.1 p307=0.75 p308=0.82 p310=60 p311=1750 p1300=2 p10=0";

    /// <summary>A working folder with the named workbook in its C:\Siemens Drive, as the window deploys it.</summary>
    static string Deploy(string workbook)
    {
        string drive = Support.WorkFolder();
        Directory.CreateDirectory(drive);
        // The source is the parent of the current directory, the same folder that tests delete
        // parameter lists from; File.Copy fails if the target exists, so each call needs a fresh
        // folder.
        File.Copy(Path.Combine(Directory.GetParent(Environment.CurrentDirectory).FullName, workbook), Path.Combine(drive, workbook));
        return drive;
    }

    /// <summary>Runs the job on its own thread while this one answers the message boxes.</summary>
    static void Run(Action job, int seconds = 60)
    {
        Exception error = null;
        // IsBackground keeps a job that never ends from holding the process open after the test.
        var thread = new Thread(() => { try { job(); } catch (Exception e) { error = e; } }) { IsBackground = true };
        thread.Start();
        Support.Pump(() => !thread.IsAlive, seconds);
        // ExceptionDispatchInfo rethrows the job's exception on the test thread with its original
        // stack trace.
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>"number=value" of each filled row of the backup workbook.</summary>
    static string Backup(string drive, string workbook)
    {
        DataTable rows = new G120XA_Upload_en().ReadSheet1ofExcel(Path.Combine(drive, workbook));
        // Column 0 holds the parameter and column 4 its value, so a row for p2051 index 1 yields
        // p2051[1]=r63[1].
        return string.Join(" ", rows.Rows.Cast<DataRow>().Select(r => r[0] + "=" + r[4]));
    }

    /// <summary>"name=value" as the drive holds them ("p2051[1]" for an index); BICO values in hex.</summary>
    static string Holds(Drive drive, string names)
    {
        return string.Join(" ", names.Split(' ').Select(n =>
        {
            // p2051[1] splits into p2051, 1 and an empty string, giving index 1; p10 splits into
            // one part, giving index 0.
            string[] p = n.Split('[', ']');
            string v = drive.Get(p[0], 0, p.Length > 1 ? int.Parse(p[1]) : 0);
            // Only integers above 0xFFFF become hex, so 0x082AFC00 keeps its hex form while 1750
            // stays decimal; negatives and non-numbers stay as read.
            return n + "=" + (long.TryParse(v, out long x) && x > 0xFFFF ? "0x" + x.ToString("X8") : v);
        }));
    }

    /// <summary>
    /// p300=12 p304=380 gives p300 p304.
    /// </summary>
    static string Names(string state) => string.Join(" ", state.Split(' ').Select(e => e.Split('=')[0]));

    [Fact]
    public void G120XAUploadFillsTheBackupAndSetsTheBaudRateBack()
    {
        string drive = Deploy("G120XA parameter backup.xlsx");
        using (var user = new User())
        using (var sim = new Drive(Values))
        {
            // The G120XA upload is started through its Upload_cn method.
            Run(() => new G120XA_Upload_en().Upload_cn(sim.Port));
            Assert.Equal("upload complete", user.Seen.Last());
            // p2010 is back at 6 after the upload.
            Assert.Equal("6", sim.Get("p2010"));
        }
        // Indexes of p2051 past 1 read 0000, and r899 and r3925 are written in hex with the Hex
        // suffix.
        Assert.Equal("p10=0 r2=31 p840=r2090[0] r899=0031Hex p1082=1500 p2020=6 p2051[0]=r52[0] p2051[1]=r63[1] p2051[2]=0000 "
            + "p2051[3]=0000 p2051[4]=0000 p2051[5]=0000 p2051[6]=0000 p2051[7]=0000 r2114[0]=86400000 r2114[1]=12 "
            + "r2124[0]=-5 r2124[1]=70000 r3925=00000005Hex p2040=100", Backup(drive, "G120XA parameter backup.xlsx"));
    }

    [Theory]
    [InlineData("cn", "上传结束")]
    [InlineData("en", "upload complete")]
    public void V20UploadFillsTheBackupAndSetsP10Back(string language, string done)
    {
        string drive = Deploy("V20 parameter backup.xlsx");
        using (var user = new User())
        using (var sim = new Drive(Drive.V20 + "p10 U16 0 1\n" + Values))
        {
            Run(() => { if (language == "cn") new V20_Upload_cn().Upload_cn(sim.Port); else new V20_Upload_en().Upload_en(sim.Port); });
            Assert.Equal(done, user.Seen.Last());
            // Both p10 and p2010 are back at their starting values after the upload.
            Assert.Equal("p10=1 p2010=6", Holds(sim, "p10 p2010"));
        }
        Assert.Equal("p300=0 p304=400 p840=r2090[0] r899=0031Hex p1082=1500 p2020=6 r2114[0]=86400000 r2114[1]=12 r2124[0]=-5 r2124[1]=70000",
            Backup(drive, "V20 parameter backup.xlsx"));
    }

    /// <summary>An upload that can't begin says why and leaves the drive at 9600 and the backup as they were.</summary>
    [Theory]
    [InlineData("port", "错误44：串口打开失败！")]
    [InlineData("drive", "通讯建立失败，请检查数据电缆以及串口设置")]
    [InlineData("list", "数据绑定 Excel 失败！")]
    public void V20UploadThatCannotBeginSaysWhyAndWritesNothing(string missing, string says)
    {
        string backup = Path.Combine(Deploy("V20 parameter backup.xlsx"), "V20 parameter backup.xlsx");
        byte[] before = File.ReadAllBytes(backup);
        // Deleting the Chinese V20 parameter list from the deploy source makes the list case fail
        // at the data binding step.
        if (missing == "list") File.Delete(Path.Combine(Directory.GetParent(Environment.CurrentDirectory).FullName, "V20 parameter list-202005_V3.97Cn.xlsx"));
        using (var user = new User())
        using (var sim = new Drive(Drive.V20))
        {
            // In the drive case the drive stops answering before the job starts.
            if (missing == "drive") sim.Silence();
            // A port path with no device behind it makes the port case fail at opening.
            Run(() => new V20_Upload_cn().Upload_cn(missing == "port" ? "/dev/ttyUSB-none" : sim.Port));
            Assert.StartsWith(says, user.Seen.Last());
            Assert.Equal("6", sim.Get("p2010"));
        }
        // The backup is compared byte for byte, so any write to it fails the test.
        Assert.Equal(before, File.ReadAllBytes(backup));
    }

    /// <summary>
    /// Suffix written after name[index] in the value column of a row that could not be read.
    /// </summary>
    const string Failed = "=错误002：参数上传出错";

    /// <summary>A parameter that the drive refuses, or each one after the drive stops answering, gets a row that says so.</summary>
    [Theory]
    [InlineData(false, "上传结束", "p300=0 p304=400 p840=0000 r899=0031Hex p1082[0]" + Failed + " p2020=6 r2114[0]=0 r2114[1]=0 r2124[0]=0 r2124[1]=0")]
    [InlineData(true, "P2010修改失败，请手动恢复", "p300[0]" + Failed + " p304[0]" + Failed + " p840[0]" + Failed + " r899[0]" + Failed
        + " p1082[0]" + Failed + " p2020[0]" + Failed + " r2114[0]" + Failed + " r2124[0]" + Failed)]
    public void V20UploadWritesARowForAParameterThatItCannotRead(bool stop, string done, string rows)
    {
        string drive = Deploy("V20 parameter backup.xlsx");
        using (var sim = new Drive(Drive.V20 + "p1082 OFF 0 0"))
        using (var user = new User(t => { if (stop && t.StartsWith("通讯建立成功")) sim.Silence(); return DialogResult.OK; }))
        {
            Run(() => new V20_Upload_cn().Upload_cn(sim.Port));
            Assert.Equal(done, user.Seen.Last());
        }
        Assert.Equal(rows, Backup(drive, "V20 parameter backup.xlsx"));
    }

    /// <summary>The G120XA or the English V20 upload, as the upload buttons make it.</summary>
    static object Job(string job) => job == "G120XA" ? (object)new G120XA_Upload_en() : new V20_Upload_en();

    /// <summary>
    /// Dispatch is by the job's type: a G120XA job calls Upload_cn and a V20 job calls Upload_en.
    /// </summary>
    static void Upload(object job, string port, int seconds = 60) => Run(() => { if (job is G120XA_Upload_en g) g.Upload_cn(port); else ((V20_Upload_en)job).Upload_en(port); }, seconds);

    /// <summary>
    /// The private SerialPort field sp1 shows whether the job closed its port.
    /// </summary>
    static bool PortOpen(object job) => ((SerialPort)job.GetType().GetField("sp1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(job)).IsOpen;

    [Theory]
    [InlineData("G120XA")]
    [InlineData("V20")]
    public void UploadWithoutDriveSaysCommunicationFailedAndWritesNothing(string job)
    {
        string drive = Deploy(job + " parameter backup.xlsx");
        string port = "/dev/ttyUSB19", far = Path.Combine(Path.GetTempPath(), "nodrive.pty");
        byte[] before = File.ReadAllBytes(Path.Combine(drive, job + " parameter backup.xlsx"));
        object upload = Job(job);
        // File.Delete does nothing when the link does not exist.
        File.Delete(port); // a link left by an earlier run
        using (var user = new User())
        using (var socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + far) { UseShellExecute = false }))
        {
            // The upload starts only after socat has created the port link, with 10 as the wait
            // limit.
            Support.Pump(() => File.Exists(port), 10);
            try { Upload(upload, port); }
            finally { socat.Kill(); }
            Assert.StartsWith("Communication Failed", user.Seen.Last());
        }
        Assert.Equal(before, File.ReadAllBytes(Path.Combine(drive, job + " parameter backup.xlsx")));
        // The job must close its port after the failed connection.
        Assert.False(PortOpen(upload));
    }

    [Fact]
    public void V20UploadOnAPortThatDoesNotOpenSaysSoAndStops()
    {
        Deploy("V20 parameter backup.xlsx");
        using (var user = new User())
        {
            Upload(Job("V20"), "/dev/ttyUSB_none");
            Assert.Equal("error44：Open serial port failed！", user.Seen.Last());
        }
    }

    [Theory]
    [InlineData("G120XA", "G120XA parameter list-202008_V1.03En.xlsx")]
    [InlineData("V20", "V20 parameter list-202005_V3.97En.xlsx")]
    public void UploadWithoutItsListSetsTheDriveBackTo9600AndClosesThePort(string job, string list)
    {
        Deploy(job + " parameter backup.xlsx");
        // Removing the English parameter list makes the job fail after it has switched the drive's
        // baud rate.
        File.Delete(Path.Combine(Directory.GetParent(Environment.CurrentDirectory).FullName, list));
        object upload = Job(job);
        using (var user = new User())
        using (var sim = new Drive(job == "V20" ? Drive.V20 : ""))
        {
            Upload(upload, sim.Port);
            Assert.StartsWith("Failed to get Excel data", user.Seen.Last());
            // p2010 is 6 again, so the drive is back at 9600 even though the upload failed.
            Assert.Equal("6", sim.Get("p2010"));
        }
        Assert.False(PortOpen(upload));
    }

    [Fact]
    public void V20DriveThatStopsAnsweringLeavesAnErrorRowForEachParameter()
    {
        string drive = Deploy("V20 parameter backup.xlsx");
        // sim is declared before User so the callback can reach the drive that the second using
        // creates.
        Drive sim = null;
        using (var user = new User(t => { if (t.StartsWith("Communication Successful")) sim.Silence(); return DialogResult.OK; }))
        using (sim = new Drive(Drive.V20))
            Upload(Job("V20"), sim.Port, 120); // under Mono each unanswered read waits for the 3 s ReadTimeout
        // Every parameter of the V20 backup gets an error row, none a value.
        Assert.Equal(string.Join(" ", "p300 p304 p840 r899 p1082 p2020 r2114 r2124".Split(' ').Select(n => n + "[0]=error002：parameters upload failed")),
            Backup(drive, "V20 parameter backup.xlsx"));
    }

    [Theory]
    [InlineData("G120XA")]
    [InlineData("V20")]
    public void ParameterThatTheDriveRefusesGetsAnErrorRowAndTheUploadGoesOn(string job)
    {
        string drive = Deploy(job + " parameter backup.xlsx");
        using (var user = new User())
        using (var sim = new Drive((job == "V20" ? Drive.V20 : "") + "\np1082 OFF 0 0"))
        {
            Upload(Job(job), sim.Port);
            Assert.Equal("upload complete", user.Seen.Last());
        }
        // Only the stretch around p1082 is checked: r899 before it and p2020 after it are still
        // uploaded.
        Assert.Contains("r899=0031Hex p1082[0]=error002：parameters upload failed p2020=6", Backup(drive, job + " parameter backup.xlsx"));
    }

    [Fact]
    public void TuningSetsMotorDataIdentifiesAndSetsTheMacro()
    {
        Deploy("G120XA_Device_List.xlsm");
        using (var user = new User())
        using (var sim = new Drive())
        {
            // Tuning gets 240 as its limit, as it includes identification.
            Run(() => new Onebuttontuing().OneButtonTuning(sim.Port), 240);
            Assert.Equal("Parameter have been set ", user.Seen.Last());
            // The expected state names every parameter that Holds reads back, with BICO sources in
            // hex.
            string state = MotorData + " r3925=5 p1910=0 p15=51 p1080=10 p1082=1750 p1120=5 p1121=5 p640=3.2 p2020=8 p2040=200 "
                + "p840=0x082AFC00 p844=0x082AFC01 p848=0x082AFC02 p2103=0x082AFC07 p2104=0x02D2FC05 p1055=0x082AFC08 p1056=0x082AFC09 "
                + "p2051[0]=0x0034FC00 p2051[1]=0x003FFC01 p971=0";
            Assert.Equal(state, Holds(sim, Names(state)));
        }
    }

    [Fact]
    public void TuningDeclinedSetsOnlyTheMotorData()
    {
        Deploy("G120XA_Device_List.xlsm");
        // Cancel only for messages containing identif; all others are answered OK.
        using (var user = new User(t => t.Contains("identif") ? DialogResult.Cancel : DialogResult.OK))
        using (var sim = new Drive())
        {
            // The clock starts before the run so the whole job is timed, message boxes included.
            var watch = Stopwatch.StartNew();
            Run(() => new Onebuttontuing().OneButtonTuning(sim.Port));
            Assert.Equal("Macro parameter setting failed,motor parameters setting are completed.", user.Seen.Last());
            // Identification and the macro are skipped: r3925 and p15 stay 0, p1082 stays 1500 and
            // p971 is 1.
            string state = MotorData + " r3925=0 p15=0 p1082=1500 p971=1";
            Assert.Equal(state, Holds(sim, Names(state)));
            // Each write is confirmed by the reply to its own send (about 5 s of waits in all), not after
            // the replies that every earlier step left unread (another 7 s of waits).
            Assert.InRange(watch.Elapsed.TotalSeconds, 0, 9);
        }
    }

    [Fact]
    public void TuningWithoutTheDeviceListSaysSoAndEnds()
    {
        Support.WorkFolder(); // nothing deployed
        using (var user = new User())
        {
            // No workbook is deployed, so the run stops before it uses the port.
            Run(() => new Onebuttontuing().OneButtonTuning("/dev/ttyUSB17"));
            Assert.StartsWith("Data binding execl failed!", user.Seen.Last());
        }
    }

    [Fact]
    public void TuningStopsBeforeIdentificationWhenTheDriveFaultsMeanwhile()
    {
        Deploy("G120XA_Device_List.xlsm");
        using (var sim = new Drive())
        using (var user = new User(t => { if (t.Contains("identified automatically")) sim.Set("r2139", "8"); return DialogResult.OK; }))
        {
            Run(() => new Onebuttontuing().OneButtonTuning(sim.Port), 240);
            Assert.Equal("Please reset the fault!", user.Seen.Last());
        }
    }

    // A status word that the drive answers with an error: an unreadable fault word stops the run before
    // any write, as a fault does; the wait for identification ends after 100 polls and the run goes on.
    [Theory]
    [InlineData("r2139", "Please reset fault!")]
    [InlineData("r899", "Parameter have been set ")]
    public void TuningWithAStatusWordThatTheDriveCannotReadEnds(string word, string last)
    {
        Deploy("G120XA_Device_List.xlsm");
        using (var user = new User())
        using (var sim = new Drive(word + " U16 -1 0")) // count -1: no index is valid, so each read answers an error
        {
            Run(() => new Onebuttontuing().OneButtonTuning(sim.Port), 240);
            // In both cases the run first asks for the device status to be checked, then ends with
            // the message given by the theory.
            Assert.True(user.Saw("Please check the status of the device"));
            Assert.Equal(last, user.Seen.Last());
        }
    }
}
