using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using G120XA_Parameter_Upload_en;
using G120XAPN_Commission;
using Sharp7;

namespace G120XAPN_parameter_modify
{
    /// <summary>
    /// 在线修改参数 for G120X/G120XA over PROFINET: the serial window's fields and parameter list,
    /// with each read or write going over S7 at ip instead of a USS frame. The data type from the
    /// list gives the byte count (2 for I16/U16/U8, else 4, as the upload sends) and the value
    /// format; a read has no value to judge it from. The connection is made only for each access.
    /// No upload class exists for PROFINET, so the upload button is hidden.
    /// </summary>
    public class G120XA_para_modify : parameter_modify.G120XA_para_modify
    {
        private string ip;

        public G120XA_para_modify(string ip) : base(null)
        {
            this.ip = ip;
            this.Text = "G120X/G120XA_PN在线修改参数";
            button_Upload.Visible = false;
        }

        /// <summary>
        /// Reads (value null) or writes the parameter in the fields. The value is a number,
        /// "...Hex", or for a BICO input "r722[0]" / "r722.0", as a read shows it.
        /// </summary>
        protected override void Access(string value)
        {
            int number;
            int index;
            // Start = drive object * 1024 + index, so the index stays below 1024.
            if (!int.TryParse(textBox_Para.Text.Trim().TrimStart('p', 'P', 'r', 'R'), out number) || !int.TryParse(textBox_Index.Text.Trim(), out index) || index < 0 || index > 1023)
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
            DataRow row = parameterList.Rows.Cast<DataRow>().FirstOrDefault(r => r[0].ToString().Trim().Length > 1 && r[0].ToString().Trim().Substring(1) == number.ToString());
            if (row == null)
            {
                MessageBox.Show("参数列表中没有参数" + number + "！");
                return;
            }
            string type = row[2].ToString().Trim().ToUpper();
            string flag = Util.get_flag_from_conf(row[1].ToString());
            bool bico = flag == param_flag.BI || flag == param_flag.CI;
            // A BICO source (number, 0xFC00 + index) takes 4 bytes whatever the list says.
            byte[] buffer = new byte[!bico && (type == "I16" || type == "U16" || type == "U8") ? 2 : 4];
            if (value != null)
            {
                try
                {
                    Encode(value, buffer, type, bico);
                }
                catch (Exception)
                {
                    MessageBox.Show("请输入正确的参数值！");
                    return;
                }
            }
            S7Parameter drive = new S7Parameter();
            if (!drive.Connect(ip))
            {
                MessageBox.Show("没有连接到设备：" + drive.ErrorText());
                return;
            }
            bool ok = drive.Transfer(value != null, number, index, buffer);
            drive.Disconnect();
            if (!ok)
            {
                MessageBox.Show("参数访问出错：" + drive.ErrorText());
            }
            else if (value == null)
            {
                textBox_Value.Text = Decode(buffer, type, flag, bico);
            }
            else
            {
                MessageBox.Show("参数写入成功！");
            }
        }

        private static void Encode(string value, byte[] buffer, string type, bool bico)
        {
            Match source = Regex.Match(value, @"^[rR](\d+)[\[.](\d+)\]?$");
            if (bico && source.Success)
            {
                S7.SetDIntAt(buffer, 0, (int.Parse(source.Groups[1].Value) << 16) | 0xFC00 | int.Parse(source.Groups[2].Value));
            }
            else if (type == "FLOAT")
            {
                S7.SetRealAt(buffer, 0, float.Parse(value));
            }
            else
            {
                long number = value.EndsWith("Hex") ? Convert.ToInt64(value.Substring(0, value.Length - 3), 16) : long.Parse(value);
                // A BICO input set to a fixed 0 or 1 has the value in its upper word.
                if (bico)
                {
                    number <<= 16;
                }
                if (buffer.Length == 2)
                {
                    S7.SetIntAt(buffer, 0, (short)number);
                }
                else
                {
                    S7.SetDIntAt(buffer, 0, (int)number);
                }
            }
        }

        private static string Decode(byte[] buffer, string type, string flag, bool bico)
        {
            if (bico)
            {
                int source = (ushort)S7.GetIntAt(buffer, 0);
                return source < 2 ? source.ToString() : "r" + source + "[" + buffer[3] + "]";
            }
            if (type == "FLOAT")
            {
                return S7.GetRealAt(buffer, 0).ToString();
            }
            if (flag == param_flag.BO || flag == param_flag.COBO)
            {
                return BitConverter.ToString(buffer).Replace("-", "") + "Hex";
            }
            if (buffer.Length == 2)
            {
                return type == "I16" ? S7.GetIntAt(buffer, 0).ToString() : ((ushort)S7.GetIntAt(buffer, 0)).ToString();
            }
            return type == "I32" ? S7.GetDIntAt(buffer, 0).ToString() : ((uint)S7.GetDIntAt(buffer, 0)).ToString();
        }
    }
}
