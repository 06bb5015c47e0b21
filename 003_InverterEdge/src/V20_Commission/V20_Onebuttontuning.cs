using System;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using V20_Parameter_Upload_cn;

namespace V20_Commission
{
    /// <summary>
    /// V20 one-button commissioning over USS: writes the rows of V20_Device_List.xlsm to the drive
    /// in sheet order and confirms each write by the drive's echo. The frames are the V20 upload's
    /// (CmdObject, ADR 00). Runs on the caller's thread and reports by message box.
    /// </summary>
    public class V20_Onebuttontuning
    {
        /// <summary>
        /// sheet1, first row headers, then one row per write: 参数号 (p304), 说明, 数据类型 (U16, I16,
        /// U32, I32, FLOAT), 索引, 参数值. A failed write names the parameter and ends the run.
        /// </summary>
        public void Onebuttontuning(string comPort)
        {
            DataTable deviceList = new V20_Upload_cn().ReadSheet1ofExcel(path);

            sp1.PortName = comPort;
            sp1.BaudRate = 9600;
            sp1.Parity = Parity.Even;
            sp1.StopBits = StopBits.One;
            sp1.DataBits = 8;
            sp1.DtrEnable = true;
            sp1.RtsEnable = true;
            sp1.WriteTimeout = 3000;
            sp1.ReadTimeout = 3000;
            try
            {
                sp1.Open();
            }
            catch
            {
                MessageBox.Show("串口打开失败！");
                return;
            }

            foreach (DataRow row in deviceList.Rows)
            {
                string number = row[0].ToString().Trim();
                if (number == "")
                {
                    continue;
                }
                // gen_cmd gives the read frame of the right width (0C: 16 bit, 0E: 32 bit); the
                // value and the write mode (2: 16 bit, 3: 32 bit) are put into it.
                CmdObject cmd = new CmdObject(number, row[1].ToString(), row[2].ToString(), "");
                cmd.gen_cmd(int.Parse(row[3].ToString()));
                CmdPartition part = cmd.cmd_parts[0];
                string value = row[4].ToString();
                if (cmd.data_type == "FLOAT")
                {
                    byte[] bytes = BitConverter.GetBytes(float.Parse(value));
                    Array.Reverse(bytes);
                    part.append = BitConverter.ToString(bytes).Replace("-", "");
                }
                else
                {
                    part.append = (long.Parse(value) & (part.append.Length == 4 ? 0xFFFF : 0xFFFFFFFF)).ToString("X" + part.append.Length);
                }
                part.mode = part.append.Length == 4 ? "2" : "3";
                string frame = part.to_string();

                // Confirmed by a value reply (AK 1 or 2) that echoes number, index and value.
                string reply = Send(frame);
                int end = 14 + part.append.Length;
                if (reply == null || reply.Length < end || !"12".Contains(reply[6]) || reply.Substring(7, end - 7) != frame.Substring(7, end - 7))
                {
                    sp1.Close();
                    MessageBox.Show("参数" + number + "写入失败");
                    return;
                }
            }
            sp1.Close();
            MessageBox.Show("装置参数设置完成");
        }

        /// <summary>
        /// Sends a hex frame and returns the reply as upper-case hex, read by its length byte; null
        /// if none arrives within the read timeout.
        /// </summary>
        private string Send(string frame)
        {
            byte[] data = Enumerable.Range(0, frame.Length / 2).Select(i => Convert.ToByte(frame.Substring(2 * i, 2), 16)).ToArray();
            sp1.DiscardInBuffer();
            sp1.Write(data, 0, data.Length);
            byte[] reply = new byte[2];
            try
            {
                Fill(reply, 0);
                Array.Resize(ref reply, 2 + reply[1]);
                Fill(reply, 2);
            }
            catch (TimeoutException)
            {
                return null;
            }
            return BitConverter.ToString(reply).Replace("-", "");
        }

        private void Fill(byte[] buffer, int from)
        {
            while (from < buffer.Length)
            {
                from += sp1.Read(buffer, from, buffer.Length - from);
            }
        }

        /// <summary>
        /// Deployed by InverterEdge.checkforFile.
        /// </summary>
        string path = "C:\\Siemens Drive\\V20_Device_List.xlsm";

        SerialPort sp1 = new SerialPort();
    }
}
