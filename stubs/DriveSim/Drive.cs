// Stand-in for a drive: the parameter table and the drive's own behaviour (motor identification, fault
// acknowledgement). Program.cs puts USS and TCP access in front of it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DriveSim
{
    class ParamDef
    {
        public char Letter;
        public string Type;
        public int Count;   // 0 = not an array
        public uint[] Init;
        public bool Wide { get { return Type == "U32" || Type == "I32" || Type == "FLOAT"; } }
    }

    class Drive
    {
        public const int Ok = 0, NoParam = 1, BadIndex = 2, NotArray = 3, Deactivated = 4;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly SortedDictionary<int, ParamDef> defs = new SortedDictionary<int, ParamDef>();
        readonly Dictionary<Tuple<int, int, int>, uint> values = new Dictionary<Tuple<int, int, int>, uint>();
        readonly Dictionary<int, Tuple<int, DateTime>> running = new Dictionary<int, Tuple<int, DateTime>>(); // do -> (p1910/p1960, end)
        readonly string dumpFile;
        readonly TimeSpan idTime;

        public Drive(string paramFile, string dumpFile, int idMs)
        {
            this.dumpFile = dumpFile;
            idTime = TimeSpan.FromMilliseconds(idMs);
            foreach (string raw in File.ReadAllLines(paramFile))
            {
                string[] f = raw.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length < 4) continue;
                int dobj, no, idx;
                char letter = ParseName(f[0], out dobj, out no, out idx);
                ParamDef d;
                if (dobj == 0 || !defs.TryGetValue(no, out d)) // a later definition replaces an earlier one
                    defs[no] = d = new ParamDef { Letter = letter, Type = f[1].ToUpperInvariant(), Count = int.Parse(f[2]) };
                uint[] init = f.Skip(3).Select(v => Parse(d, v)).ToArray();
                if (dobj == 0 && d.Init == null) d.Init = init;
                else for (int i = 0; i < Math.Max(1, d.Count); i++) values[Key(dobj, no, i)] = init[Math.Min(i, init.Length - 1)];
            }
            Dump();
        }

        static Tuple<int, int, int> Key(int dobj, int no, int idx) { return Tuple.Create(dobj, no, idx); }

        /// <summary>"[do:]p1082[idx]" -> letter, drive object, number, index.</summary>
        public static char ParseName(string s, out int dobj, out int no, out int idx)
        {
            int colon = s.IndexOf(':');
            dobj = colon < 0 ? 0 : int.Parse(s.Substring(0, colon));
            s = s.Substring(colon + 1);
            int br = s.IndexOf('[');
            idx = br < 0 ? 0 : int.Parse(s.Substring(br + 1).TrimEnd(']'));
            no = int.Parse(br < 0 ? s.Substring(1) : s.Substring(1, br - 1));
            return char.ToLowerInvariant(s[0]);
        }

        static uint Parse(ParamDef d, string v)
        {
            if (d.Type == "FLOAT") return BitConverter.ToUInt32(BitConverter.GetBytes(float.Parse(v, Inv)), 0);
            long n = v.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt64(v.Substring(2), 16) : long.Parse(v, Inv);
            return Mask(d, (uint)n);
        }

        static uint Mask(ParamDef d, uint v) { return d.Wide ? v : v & 0xFFFF; }

        static string Format(ParamDef d, uint v)
        {
            switch (d.Type)
            {
                case "FLOAT": return BitConverter.ToSingle(BitConverter.GetBytes(v), 0).ToString("R", Inv);
                case "I16": return ((short)v).ToString(Inv);
                case "I32": return ((int)v).ToString(Inv);
                default: return v.ToString(Inv);
            }
        }

        /// <summary>Checks number and index as the drive does; the result is Ok or the reason.</summary>
        public int Check(int no, int idx, out ParamDef d)
        {
            if (!defs.TryGetValue(no, out d)) return NoParam;
            if (d.Type == "OFF") return Deactivated;
            if (d.Count == 0) return idx == 0 ? Ok : NotArray;
            return idx < d.Count ? Ok : BadIndex;
        }

        uint Stored(int dobj, int no, int idx)
        {
            uint v;
            if (values.TryGetValue(Key(dobj, no, idx), out v)) return v;
            ParamDef d = defs[no];
            return d.Init[Math.Min(idx, d.Init.Length - 1)];
        }

        /// <summary>Reads a value (32 bits; 16-bit types sign- or zero-extended). r2 and r899 show a running identification.</summary>
        public int Read(int dobj, int no, int idx, out uint value)
        {
            lock (this)
            {
                Tick();
                ParamDef d;
                value = 0;
                int r = Check(no, idx, out d);
                if (r != Ok) return r;
                value = Stored(dobj, no, idx);
                if (running.ContainsKey(dobj) && no == 2) value = 14;
                if (running.ContainsKey(dobj) && no == 899) value |= 7;
                if (d.Type == "I16") value = (uint)(short)value;
                return Ok;
            }
        }

        /// <summary>Stores a value and runs the drive's reaction to it.</summary>
        public int Write(int dobj, int no, int idx, uint value)
        {
            lock (this)
            {
                Tick();
                ParamDef d;
                int r = Check(no, idx, out d);
                if (r != Ok) return r;
                values[Key(dobj, no, idx)] = Mask(d, value);
                // Acknowledge: a set signal on p2103/p2104 clears the fault (bit 3 of r2139) and the fault code r2131.
                if ((no == 2103 || no == 2104) && value != 0)
                    foreach (int f in new[] { 2139, 2131 })
                        if (defs.ContainsKey(f)) values[Key(dobj, f, 0)] = f == 2139 ? Stored(dobj, 2139, 0) & ~8u : 0;
                Tick();
                Dump();
                return Ok;
            }
        }

        uint Value0(int dobj, int no) { return defs.ContainsKey(no) ? Stored(dobj, no, 0) : 0; }

        /// <summary>
        /// Motor identification: it starts when p1910 (standstill) or p1960 (rotating) is set, the enable
        /// (bit 0 of p2098) is on and no fault is active (bit 3 of r2139), and ends after the identification
        /// time: the selection returns to 0 and r3925 gets bits 0 and 2 (p1910) or bit 3 (p1960).
        /// </summary>
        void Tick()
        {
            bool changed = false;
            foreach (var run in running.Where(e => DateTime.Now >= e.Value.Item2).ToList())
            {
                int dobj = run.Key, sel = run.Value.Item1;
                running.Remove(dobj);
                values[Key(dobj, sel, 0)] = 0;
                if (defs.ContainsKey(3925)) values[Key(dobj, 3925, 0)] = Stored(dobj, 3925, 0) | (sel == 1910 ? 5u : 8u);
                changed = true;
            }
            foreach (int dobj in values.Keys.Select(k => k.Item1).Concat(new[] { 0 }).Distinct().ToList())
            {
                int sel = Value0(dobj, 1910) != 0 ? 1910 : Value0(dobj, 1960) != 0 ? 1960 : 0;
                if (sel == 0 || running.ContainsKey(dobj) || (Value0(dobj, 2098) & 1) == 0 || (Value0(dobj, 2139) & 8) != 0) continue;
                running[dobj] = Tuple.Create(sel, DateTime.Now + idTime);
                Console.WriteLine("do {0}: identification p{1} started", dobj, sel);
            }
            if (changed) Dump();
        }

        public void Poll() { lock (this) Tick(); }

        /// <summary>stdin: "set [do:]p1082[idx] value" or "get [do:]p1082[idx]".</summary>
        public string Command(string line)
        {
            string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (f.Length < 2) return "?";
            int dobj, no, idx;
            ParseName(f[1], out dobj, out no, out idx);
            ParamDef d;
            lock (this)
            {
                int r = Check(no, idx, out d);
                if (r != Ok) return "error " + r;
                if (f[0] == "set" && f.Length > 2) return "ok " + Write(dobj, no, idx, Parse(d, f[2]));
                uint v;
                Read(dobj, no, idx, out v);
                return Format(d, v);
            }
        }

        /// <summary>Writes every value, one "do:p1082[0] 1500" a line, to the dump file.</summary>
        void Dump()
        {
            if (dumpFile == null) return;
            var lines = new List<string>();
            foreach (int dobj in values.Keys.Select(k => k.Item1).Concat(new[] { 0 }).Distinct().OrderBy(x => x))
                foreach (var e in defs)
                    for (int i = 0; i < Math.Max(1, e.Value.Count); i++)
                        lines.Add(string.Format("{0}:{1}{2}[{3}] {4}", dobj, e.Value.Letter, e.Key, i, Format(e.Value, Stored(dobj, e.Key, i))));
            File.WriteAllLines(dumpFile + ".tmp", lines);
            if (File.Exists(dumpFile)) File.Replace(dumpFile + ".tmp", dumpFile, null); // whole file at once for readers
            else File.Move(dumpFile + ".tmp", dumpFile);
        }
    }
}
