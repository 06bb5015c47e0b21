using Sharp7;

namespace G120XAPN_Commission
{
    /// <summary>
    /// Parameter access to a G120X/G120XA over S7, addressed as InverterEdge's
    /// WriteInverterParameterInt/Float address a drive: DB = parameter number, Start = drive
    /// object * 1024 + index, byte access, so the buffer length is the byte count (2 for a 16-bit
    /// value, 4 for a 32-bit, BICO or float value), big-endian. One connection serves many calls.
    /// </summary>
    public class S7Parameter
    {
        /// <summary>
        /// The drive object the window's helpers pass for a G120 over PN.
        /// </summary>
        public const int DriveObject = 0;
        public readonly S7Client Client = new S7Client();
        /// <summary>
        /// The code of the last call, 0 after a success; ErrorText tells it.
        /// </summary>
        public int Error;

        public bool Connect(string ip)
        {
            Error = Client.ConnectTo(ip, 0, 0);
            return Error == 0;
        }

        public void Disconnect()
        {
            Client.Disconnect();
        }

        public string ErrorText()
        {
            return Client.ErrorText(Error);
        }

        /// <summary>
        /// Writes buffer to parameter number[index], or with write false reads it into buffer.
        /// </summary>
        public bool Transfer(bool write, int number, int index, byte[] buffer)
        {
            S7MultiVar item = new S7MultiVar(Client);
            item.Add(S7Consts.S7AreaDB, S7Consts.S7WLByte, number, DriveObject * 1024 + index, buffer.Length, ref buffer);
            Error = write ? item.Write() : item.Read();
            if (Error == 0)
            {
                Error = item.Results[0];
            }
            return Error == 0;
        }

        public static byte[] Word(int value)
        {
            byte[] buffer = new byte[2];
            S7.SetIntAt(buffer, 0, (short)value);
            return buffer;
        }

        /// <summary>
        /// A 32-bit value; a BICO source goes as source number * 65536 + 0xFC00 + index, as the
        /// serial tuning sends it.
        /// </summary>
        public static byte[] DWord(int value)
        {
            byte[] buffer = new byte[4];
            S7.SetDIntAt(buffer, 0, value);
            return buffer;
        }

        public static byte[] Real(float value)
        {
            byte[] buffer = new byte[4];
            S7.SetRealAt(buffer, 0, value);
            return buffer;
        }
    }
}
