using System.Data;
using System.Linq;
using System.Windows.Forms;
using parameter_modify;
using V20_Parameter_Upload_cn;

namespace V20_Commission
{
    /// <summary>
    /// V20 one-button commissioning over USS: writes the rows of V20_Device_List.xlsm to the drive
    /// in sheet order and confirms each write by the drive's echo. The frames are the V20 upload's
    /// (CmdObject, ADR 00), sent as the V20 parameter window sends them. Runs on the caller's thread
    /// and reports by message box.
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
                part.append = G120XA_para_modify.Encode(row[4].ToString(), part.append.Length, cmd.data_type, false);
                part.mode = part.append.Length == 4 ? "2" : "3";
                string frame = part.to_string();

                // Confirmed by a value reply (AK 1 or 2) that echoes number, index and value.
                string reply = null;
                try
                {
                    reply = G120XA_para_modify.Transfer(comPort, frame);
                }
                catch
                {
                    // No port or no reply: the write is not confirmed.
                }
                int end = 14 + part.append.Length;
                if (reply == null || reply.Length < end || !"12".Contains(reply[6]) || reply.Substring(7, end - 7) != frame.Substring(7, end - 7))
                {
                    MessageBox.Show("参数" + number + "写入失败");
                    return;
                }
            }
            MessageBox.Show("装置参数设置完成");
        }

        /// <summary>
        /// Deployed by InverterEdge.checkforFile.
        /// </summary>
        string path = "C:\\Siemens Drive\\V20_Device_List.xlsm";
    }
}
