using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

// Test helpers: a user who answers message boxes, the UI loop, a working folder, the drive stand-in.
static class Support
{
    public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Support).Assembly.Location), "..", "..", ".."));

    /// <summary>A working folder whose parent holds the shipped workbooks, as the program is run; returns its C:\Siemens Drive.</summary>
    public static string WorkFolder()
    {
        string parent = Path.Combine(Path.GetTempPath(), "ie-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Directory.CreateDirectory(Path.Combine(parent, "run", "C:"));
        foreach (string f in Directory.GetFiles(Path.Combine(Root, "003_InverterEdge", "data")))
            File.Copy(f, Path.Combine(parent, Path.GetFileName(f)));
        Environment.CurrentDirectory = Path.Combine(parent, "run");
        return Path.Combine(parent, "run", "C:", "Siemens Drive");
    }

    /// <summary>Calls one of the window's handlers, as a click does, and waits until the run it starts has ended.</summary>
    public static void Click(Form window, string handler, int seconds = 120)
    {
        window.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { window, EventArgs.Empty });
        var worker = (System.ComponentModel.BackgroundWorker)window.GetType().GetField("backgroundWorker_Openness", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        Pump(() => !worker.IsBusy, seconds);
    }

    /// <summary>Runs the UI loop of this thread until the condition holds.</summary>
    public static void Pump(Func<bool> until, int seconds = 60)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!until())
        {
            if (DateTime.Now > end) throw new TimeoutException();
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }
}

/// <summary>Answers every message box as a user would: the answer is chosen from its text; every text is kept.</summary>
sealed class User : IDisposable
{
    public readonly List<string> Seen = new List<string>();
    readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
    static readonly FieldInfo text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

    public User(Func<string, DialogResult> answer = null)
    {
        // Mono's WinForms posts every completion (a BackgroundWorker's among them) through one control that
        // its sync context makes on the thread that first needs it; that must be this thread, whose loop runs,
        // not a job's thread that shows the first message box and then ends.
        RuntimeHelpers.RunClassConstructor(typeof(WindowsFormsSynchronizationContext).TypeHandle);
        timer.Tick += (s, e) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                string t = (string)text.GetValue(box);
                lock (Seen) Seen.Add(t);
                box.DialogResult = answer == null ? DialogResult.OK : answer(t);
                box.Close();
            }
        };
        timer.Start();
    }

    public bool Saw(string part) { lock (Seen) return Seen.Any(t => t.Contains(part)); }

    public void Dispose() { timer.Dispose(); }
}

/// <summary>The drive stand-in (stubs/DriveSim) on a socat pty pair and on TCP at 127.0.0.1 (S7_PORT).</summary>
sealed class Drive : IDisposable
{
    static int count;
    public readonly string Port = "/dev/ttyUSB" + (Process.GetCurrentProcess().Id % 1000 * 10 + count++ % 10);
    readonly string dump = Path.GetTempFileName();
    readonly Process socat, sim;
    /// <summary>The lines that make the drive stand-in a V20, as ./start.sh v20 reads them.</summary>
    public static readonly string V20 = File.ReadAllText(Path.Combine(Support.Root, "stubs", "DriveSim", "v20.txt"));

    /// <summary>extra: lines of the params.txt format that add to or replace lines of the shipped table.</summary>
    public Drive(string extra = "", bool serial = true)
    {
        string dir = Path.GetDirectoryName(dump), far = dump + ".pty", table = dump + ".params";
        File.WriteAllText(table, File.ReadAllText(Path.Combine(Support.Root, "stubs", "DriveSim", "params.txt")) + "\n" + extra + "\n");
        string tcp = (20000 + Process.GetCurrentProcess().Id % 4000 * 10 + count).ToString();
        Environment.SetEnvironmentVariable("S7_PORT", tcp);
        string args = "--params " + table + " --dump " + dump + " --idtime 300 --tcp 127.0.0.1:" + tcp;
        if (serial)
        {
            File.Delete(Port); // a link left by an earlier run
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " pty,raw,echo=0,link=" + far) { UseShellExecute = false });
            Support.Pump(() => File.Exists(Port) && File.Exists(far), 10);
            args += " --serial " + far;
        }
        sim = Process.Start(new ProcessStartInfo("mono", Path.Combine(Support.Root, "stubs", "DriveSim", "bin", "Debug", "DriveSim.exe") + " " + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
        string line;
        while ((line = sim.StandardOutput.ReadLine()) != "ready")
            if (line == null) throw new InvalidOperationException("the drive stand-in did not start");
    }

    /// <summary>The value the drive holds, e.g. Get("p1082"), Get("p840", 1) or Get("p2051", 0, 1) for index 1.</summary>
    public string Get(string name, int driveObject = 0, int index = 0)
    {
        string key = driveObject + ":" + name + "[" + index + "] ";
        foreach (string line in File.ReadAllLines(dump))
            if (line.StartsWith(key)) return line.Substring(key.Length);
        return null;
    }

    /// <summary>Stops the drive and keeps its port, as a drive that is switched off: nothing answers any more.</summary>
    public void Silence() { sim.Kill(); sim.WaitForExit(); }

    /// <summary>Changes a value in the running drive, as the drive itself does, e.g. Set("r2139", "8") for a fault.</summary>
    public void Set(string name, string value)
    {
        sim.StandardInput.WriteLine("set " + name + " " + value);
        while (!sim.StandardOutput.ReadLine().StartsWith("ok")) { } // its answer, after other lines the drive may print
    }

    public void Dispose()
    {
        foreach (var p in new[] { sim, socat }) if (p != null && !p.HasExited) { p.Kill(); p.WaitForExit(); }
    }
}
