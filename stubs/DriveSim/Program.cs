// Stand-in for a drive, so that the commissioning code can run without one. It holds the far end of a
// socat pty pair and answers each USS telegram once, in order, from its parameter table (Drive.cs); it
// also listens on TCP for the parameter reads and writes of the S7 client stand-in (stubs/Sharp7).
//   mono DriveSim.exe --params params.txt [--serial /tmp/drive-pty] [--tcp 127.0.0.1:10102]
//                     [--dump drive.txt] [--idtime 3000]
// TCP framing, one line each way: "W <db> <start> <hex bytes>" -> "<code>", "R <db> <start> <amount>"
// -> "<code> <hex bytes>"; db = parameter number, start = drive object * 1024 + index; code 0 = done.
// stdin: "set [do:]p1082[idx] value", "get [do:]p1082[idx]".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DriveSim
{
    static class Program
    {
        static Drive drive;

        static void Main(string[] args)
        {
            var opt = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2) opt[args[i].TrimStart('-')] = args[i + 1];
            string v;
            drive = new Drive(opt["params"], opt.TryGetValue("dump", out v) ? v : null,
                opt.TryGetValue("idtime", out v) ? int.Parse(v) : 3000);
            if (opt.TryGetValue("serial", out v)) { string path = v; new Thread(() => Serial(path)) { IsBackground = true }.Start(); }
            if (opt.TryGetValue("tcp", out v))
            {
                int colon = v.LastIndexOf(':');
                var listener = new TcpListener(IPAddress.Parse(v.Substring(0, colon)), int.Parse(v.Substring(colon + 1)));
                listener.Start();
                new Thread(() => { while (true) { TcpClient c = listener.AcceptTcpClient(); new Thread(() => Tcp(c)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
            }
            var timer = new Timer(_ => drive.Poll(), null, 100, 100);
            Console.WriteLine("ready");
            string line;
            while ((line = Console.ReadLine()) != null) Console.WriteLine(drive.Command(line));
            Thread.Sleep(Timeout.Infinite); // stdin closed: keep serving until killed
        }

        // ---- USS: STX LGE ADR PKW PZD BCC; LGE counts ADR..BCC. PKW 3 or 4 words, PZD 2 or 4 words.
        static void Serial(string path)
        {
            var port = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            var buf = new List<byte>();
            var chunk = new byte[256];
            while (true)
            {
                int n = port.Read(chunk, 0, chunk.Length);
                if (n <= 0) { Thread.Sleep(10); continue; }
                buf.AddRange(chunk.Take(n));
                while (true)
                {
                    int stx = buf.IndexOf(2);
                    if (stx < 0) { buf.Clear(); break; }
                    buf.RemoveRange(0, stx);
                    if (buf.Count < 2 || buf.Count < buf[1] + 2) break;
                    byte[] frame = buf.Take(buf[1] + 2).ToArray();
                    buf.RemoveRange(0, frame.Length);
                    byte[] reply = Answer(frame);
                    if (reply != null) { port.Write(reply, 0, reply.Length); port.Flush(); }
                }
            }
        }

        static readonly int[] PageBase = { 0, 2, 4, 6, 8, 10, 12, 14, 1, 3, 5, 7, 9, 11, 13, 15 }; // index = page byte >> 4

        /// <summary>The reply has the request's layout: AK 1/2 with the value (16/32 bit), the echo of a write, or AK 7 with an error number.</summary>
        static byte[] Answer(byte[] req)
        {
            int words = (req[1] - 2) / 2;
            int pkw = words >= 7 ? words - 4 : words - 2;
            if (pkw < 3 || pkw > 4) return null;
            byte[] rep = new byte[req.Length];
            Array.Copy(req, rep, 3 + 2 * pkw);   // STX LGE ADR and the PKW; the PZD stay 0
            int ak = req[3] >> 4, pnu = ((req[3] & 0x0F) << 8) | req[4], page = req[5], idx = req[6];
            int no = pnu + (page == 0x74 ? 60000 : 2000 * PageBase[page >> 4]);
            uint pwe = (uint)(req[7] << 8 | req[8]);
            if (pkw == 4) pwe = ak == 3 ? pwe << 16 | (uint)(req[9] << 8 | req[10]) : pwe;
            int result;
            int replyAk = ak == 3 ? 2 : 1;
            if (ak == 2 || ak == 3)
                result = drive.Write(0, no, idx, pwe);
            else
            {
                ParamDef d;
                uint value;
                result = drive.Read(0, no, idx, out value);
                if (result == Drive.Ok)
                {
                    drive.Check(no, idx, out d);
                    replyAk = d.Wide ? 2 : 1;
                    uint hi = d.Wide && pkw == 4 ? value >> 16 : value & 0xFFFF, lo = d.Wide && pkw == 4 ? value & 0xFFFF : 0;
                    rep[7] = (byte)(hi >> 8); rep[8] = (byte)hi;
                    if (pkw == 4) { rep[9] = (byte)(lo >> 8); rep[10] = (byte)lo; }
                }
            }
            if (result != Drive.Ok)
            {
                replyAk = 7;
                for (int i = 7; i < 3 + 2 * pkw; i++) rep[i] = 0;
                rep[8] = (byte)(result == Drive.NoParam ? 0 : result == Drive.BadIndex ? 3 : result == Drive.Deactivated ? 101 : 4);
            }
            rep[3] = (byte)(replyAk << 4 | (req[3] & 0x0F));
            for (int i = 0; i < rep.Length - 1; i++) rep[rep.Length - 1] ^= rep[i];
            return rep;
        }

        // ---- TCP side of the S7 client stand-in.
        static void Tcp(TcpClient client)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream()))
            using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true })
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] f = line.Split(' ');
                    int no = int.Parse(f[1]), start = int.Parse(f[2]);
                    if (f[0] == "W")
                    {
                        uint value = 0;
                        for (int i = 0; i < f[3].Length; i += 2) value = value << 8 | Convert.ToByte(f[3].Substring(i, 2), 16);
                        writer.WriteLine(drive.Write(start / 1024, no, start % 1024, value));
                    }
                    else
                    {
                        uint value;
                        int amount = int.Parse(f[3]);
                        int r = drive.Read(start / 1024, no, start % 1024, out value);
                        byte[] be = BitConverter.GetBytes(value).Reverse().ToArray();
                        writer.WriteLine(r + " " + BitConverter.ToString(be, 4 - Math.Min(4, amount)).Replace("-", ""));
                    }
                }
            }
        }
    }
}
