// Stand-in for the S7 client library (namespace Sharp7), with only the members the code calls. It does
// not speak S7: it connects over TCP to the drive stand-in (stubs/DriveSim) and reads and writes drive
// parameters with one text line per item ("W <db> <start> <hex>", "R <db> <start> <amount>").
// The port is 102 as for S7, unless the environment variable S7_PORT names another.
using System;
using System.IO;
using System.Net.Sockets;

namespace Sharp7
{
    public static class S7Consts
    {
        public const int S7AreaDB = 0x84;
        public const int S7WLByte = 0x02;
    }

    /// <summary>Big-endian access to S7 buffers.</summary>
    public static class S7
    {
        public static void SetIntAt(byte[] buffer, int pos, short value) { SetBytes(buffer, pos, (uint)(ushort)value, 2); }
        public static void SetDWordAt(byte[] buffer, int pos, uint value) { SetBytes(buffer, pos, value, 4); }
        public static void SetRealAt(byte[] buffer, int pos, float value) { SetBytes(buffer, pos, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0), 4); }
        public static void SetDIntAt(byte[] buffer, int pos, int value) { SetBytes(buffer, pos, (uint)value, 4); }
        public static short GetIntAt(byte[] buffer, int pos) { return (short)(buffer[pos] << 8 | buffer[pos + 1]); }
        public static int GetDIntAt(byte[] buffer, int pos) { return buffer[pos] << 24 | buffer[pos + 1] << 16 | buffer[pos + 2] << 8 | buffer[pos + 3]; }
        public static float GetRealAt(byte[] buffer, int pos) { return BitConverter.ToSingle(BitConverter.GetBytes((uint)GetDIntAt(buffer, pos)), 0); }

        static void SetBytes(byte[] buffer, int pos, uint value, int size)
        {
            for (int i = size - 1; i >= 0; i--, value >>= 8) buffer[pos + i] = (byte)value;
        }
    }

    public class S7Client
    {
        public const int errTCPConnectionFailed = 0x0001;
        public const int errTCPDataTransfer = 0x0003;
        public const int errItemNoParameter = 0x0101;
        public const int errItemBadIndex = 0x0102;
        public const int errItemNotArray = 0x0103;

        TcpClient tcp;
        StreamReader reader;
        StreamWriter writer;

        /// <summary>
        /// Rack and slot are ignored here, unlike Sharp7, which uses them to address the CPU when
        /// it sets up the S7 connection; this stub only opens a TCP link and sends no S7 connection
        /// request.
        /// </summary>
        public int ConnectTo(string address, int rack, int slot)
        {
            string port = Environment.GetEnvironmentVariable("S7_PORT");
            try
            {
                tcp = new TcpClient();
                if (!tcp.ConnectAsync(address, string.IsNullOrEmpty(port) ? 102 : int.Parse(port)).Wait(3000)) throw new IOException();
                reader = new StreamReader(tcp.GetStream());
                writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
                return 0;
            }
            catch (Exception)
            {
                Disconnect();
                return errTCPConnectionFailed;
            }
        }

        public int Disconnect()
        {
            if (tcp != null) tcp.Close();
            tcp = null;
            return 0;
        }

        /// <summary>Sends one request line and returns the reply line, or null when the link fails.</summary>
        internal string Exchange(string request)
        {
            if (tcp == null) return null;
            try
            {
                writer.WriteLine(request);
                return reader.ReadLine();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string ErrorText(int error)
        {
            switch (error)
            {
                case 0: return "OK";
                case errTCPConnectionFailed: return "TCP : Connection failed";
                case errTCPDataTransfer: return "TCP : Data transfer failed";
                case errItemNoParameter: return "Item : Parameter does not exist";
                case errItemBadIndex: return "Item : Index beyond the end";
                case errItemNotArray: return "Item : Parameter is not an array";
                default: return "Unknown error (0x" + error.ToString("X4") + ")";
            }
        }
    }

    public class S7MultiVar
    {
        readonly S7Client client;
        readonly System.Collections.Generic.List<Item> items = new System.Collections.Generic.List<Item>();
        public int[] Results = new int[0];

        class Item { public int Db, Start, Amount; public byte[] Buffer; }

        public S7MultiVar(S7Client client) { this.client = client; }

        /// <summary>Only byte buffers in the DB area are served (the drive parameters).</summary>
        public bool Add<T>(int area, int wordLen, int dbNumber, int start, int amount, ref T[] buffer)
        {
            byte[] bytes = buffer as byte[];
            if (area != S7Consts.S7AreaDB || wordLen != S7Consts.S7WLByte || bytes == null || amount > bytes.Length) return false;
            items.Add(new Item { Db = dbNumber, Start = start, Amount = amount, Buffer = bytes });
            Results = new int[items.Count];
            return true;
        }

        public int Write() { return Run(true); }

        public int Read() { return Run(false); }

        /// <summary>
        /// Each item goes out as its own request line and waits for its own reply, unlike Sharp7,
        /// which packs all items into one S7 request. When the link fails, this stub stops at the
        /// failing item, and the later Results entries keep their earlier values.
        /// </summary>
        int Run(bool write)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Item it = items[i];
                string request = write
                    ? "W " + it.Db + " " + it.Start + " " + BitConverter.ToString(it.Buffer, 0, it.Amount).Replace("-", "")
                    : "R " + it.Db + " " + it.Start + " " + it.Amount;
                string reply = client.Exchange(request);
                if (reply == null) { Results[i] = S7Client.errTCPDataTransfer; return Results[i]; }
                string[] f = reply.Split(' ');
                int code = int.Parse(f[0]);
                Results[i] = code == 0 ? 0 : 0x0100 + code;
                if (code == 0 && !write)
                    for (int k = 0; k < it.Amount; k++) it.Buffer[k] = Convert.ToByte(f[1].Substring(2 * k, 2), 16);
            }
            return 0;
        }
    }
}
