using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using G120XA_Parameter_Upload_en;

namespace parameter_modify
{
    /// <summary>
    /// 在线修改参数 for G120X/G120XA over USS on comPort: reads or writes one parameter, or uploads all
    /// parameters into the backup workbook. The port is opened only for each exchange, so the
    /// window can be built with comPort "0". Frames, data types and reply decoding come from the
    /// upload classes; V20_para_modify swaps in the V20 ones.
    /// </summary>
    public partial class G120XA_para_modify : Form
    {
        protected string comPort;
        /// <summary>
        /// The upload's parameter list (number, description, data type, modify condition, ...),
        /// read on first use. The data type decides the frame width and the value format.
        /// </summary>
        protected DataTable parameterList;

        public G120XA_para_modify(string comPort)
        {
            InitializeComponent();
            this.comPort = comPort;
        }

        protected virtual DataTable ReadParameterList()
        {
            return new G120XA_Upload_en().ReadSheet1ofExcel(Path.Combine(Directory.GetParent(Environment.CurrentDirectory).FullName, "G120XA parameter list-202008_V1.03En.xlsx"));
        }

        /// <summary>
        /// Sends the read request of the row's parameter at index, or a write of value if value is
        /// not null, and returns the reply; text gets the decoded value.
        /// </summary>
        protected virtual string Exchange(DataRow row, int index, string value, out string text)
        {
            CmdObject cmd = new CmdObject(row[0].ToString(), row[1].ToString(), row[2].ToString(), row[3].ToString(), row[4].ToString());
            cmd.gen_cmd(index);
            CmdPartition part = cmd.cmd_parts[0];
            if (value != null)
            {
                part.append = Encode(value, part.append.Length, cmd.data_type, cmd.flag == param_flag.BI || cmd.flag == param_flag.CI);
                part.mode = part.append.Length == 4 ? "2" : "3";
            }
            part.resp = Transfer(comPort, part.to_string());
            text = "";
            cmd.resolve_resp(part, ref text);
            return part.resp;
        }

        protected virtual void Upload()
        {
            new G120XA_Upload_en().Upload_cn(comPort);
        }

        /// <summary>
        /// The value field in the form the read shows it: a number, "...Hex", or for a BICO input
        /// "r722[0]" (also "r722.0", or 0/1).
        /// </summary>
        internal static string Encode(string value, int width, string dataType, bool bico)
        {
            Match source = Regex.Match(value, @"^[rR](\d+)[\[.](\d+)\]?$");
            if (bico && source.Success)
            {
                return int.Parse(source.Groups[1].Value).ToString("X4") + "FC" + int.Parse(source.Groups[2].Value).ToString("X2");
            }
            if (dataType == "FLOAT")
            {
                byte[] bytes = BitConverter.GetBytes(float.Parse(value));
                Array.Reverse(bytes);
                return BitConverter.ToString(bytes).Replace("-", "");
            }
            long number = value.EndsWith("Hex") ? Convert.ToInt64(value.Substring(0, value.Length - 3), 16) : long.Parse(value);
            if (bico)
            {
                return (number & 0xFFFF).ToString("X4") + "0000";
            }
            return (number & (width == 4 ? 0xFFFF : 0xFFFFFFFF)).ToString("X" + width);
        }

        /// <summary>
        /// One request and its reply (upper-case hex, read by its length byte), at the line settings
        /// the drive is normally at (9600 8E1, as the one-button tuning sends).
        /// </summary>
        internal static string Transfer(string comPort, string frame)
        {
            using (SerialPort sp = new SerialPort(comPort, 9600, Parity.Even, 8, StopBits.One))
            {
                sp.DtrEnable = true;
                sp.RtsEnable = true;
                sp.ReadTimeout = 3000;
                sp.WriteTimeout = 3000;
                sp.Open();
                sp.DiscardInBuffer();
                byte[] data = Enumerable.Range(0, frame.Length / 2).Select(i => Convert.ToByte(frame.Substring(2 * i, 2), 16)).ToArray();
                sp.Write(data, 0, data.Length);
                byte[] reply = new byte[2];
                Fill(sp, reply, 0);
                Array.Resize(ref reply, 2 + reply[1]);
                Fill(sp, reply, 2);
                return BitConverter.ToString(reply).Replace("-", "");
            }
        }

        private static void Fill(SerialPort sp, byte[] buffer, int from)
        {
            while (from < buffer.Length)
            {
                from += sp.Read(buffer, from, buffer.Length - from);
            }
        }

        private void button_Read_Click(object sender, EventArgs e)
        {
            Access(null);
        }

        private void button_Write_Click(object sender, EventArgs e)
        {
            Access(textBox_Value.Text.Trim());
        }

        /// <summary>
        /// Reads (value null) or writes the parameter in the fields; a read shows the value, a
        /// write the drive's echo.
        /// </summary>
        protected virtual void Access(string value)
        {
            int number;
            int index;
            if (!int.TryParse(textBox_Para.Text.Trim().TrimStart('p', 'P', 'r', 'R'), out number) || !int.TryParse(textBox_Index.Text.Trim(), out index) || index < 0 || index > 255)
            {
                MessageBox.Show("请输入正确的参数号和索引！");
                return;
            }
            if (parameterList == null)
            {
                try
                {
                    parameterList = ReadParameterList();
                }
                catch
                {
                    // ReadSheet1ofExcel has shown why.
                    return;
                }
            }
            if (parameterList == null)
            {
                // ReadSheet1ofExcel has shown why it read nothing.
                return;
            }
            DataRow row = parameterList.Rows.Cast<DataRow>().FirstOrDefault(r => r[0].ToString().Trim().Length > 1 && int.TryParse(r[0].ToString().Trim().Substring(1), out int n) && n == number);
            if (row == null)
            {
                MessageBox.Show("参数列表中没有参数" + number + "！");
                return;
            }
            string reply;
            string text;
            if (value == null)
            {
                textBox_Value.Text = "";
            }
            try
            {
                reply = Exchange(row, index, value, out text);
            }
            catch (FormatException)
            {
                MessageBox.Show("请输入正确的参数值！");
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show("通讯失败，请检查数据电缆以及串口设置！" + ex.Message);
                return;
            }
            if (reply.Length >= 18 && reply[6] == '7')
            {
                MessageBox.Show("参数访问出错，错误号：" + Convert.ToInt32(reply.Substring(14, 4), 16));
            }
            else if (text == "")
            {
                MessageBox.Show("变频器应答错误：" + reply);
            }
            else
            {
                textBox_Value.Text = text;
                if (value != null)
                {
                    MessageBox.Show("参数写入成功！");
                }
            }
        }

        /// <summary>
        /// The upload opens the port itself and takes minutes, so it runs on backgroundWorker_Upload;
        /// its own messages tell how it went.
        /// </summary>
        private void button_Upload_Click(object sender, EventArgs e)
        {
            button_Read.Enabled = button_Write.Enabled = button_Upload.Enabled = false;
            backgroundWorker_Upload.RunWorkerAsync();
        }

        private void backgroundWorker_Upload_DoWork(object sender, DoWorkEventArgs e)
        {
            Upload();
        }

        private void backgroundWorker_Upload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            button_Read.Enabled = button_Write.Enabled = button_Upload.Enabled = true;
            if (e.Error != null)
            {
                MessageBox.Show("参数上传出错：" + e.Error.Message);
            }
        }
    }
}
