/*
 * Backs up a drive's parameters over a serial link into an Excel workbook. Upload_cn reads the
 * parameter list from the first sheet of an xlsx file and probes the drive with checksummed hex
 * frames. It raises the link speed through BaudRate and test, then asks for one index after
 * another of each listed parameter through CmdObject.gen_cmd and decodes each reply with
 * CmdObject.resolve_resp. The results build up as CmdPartition records inside the para list and
 * are written row by row into an existing workbook through Excel interop, after which the link
 * speed is set back. Every frame is a hex string that gets a BCC XOR byte before uss_Sendata turns
 * it into bytes, and every reply comes back from ussReceive as uppercase hex or null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Office.Interop.Excel;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace V20_Parameter_Upload_cn
{
    /// <summary>
    /// Holds one serial port and the results of one upload; Upload_cn, BaudRate, test, uss_Sendata
    /// and ussReceive all use the same sp1, so calls on one instance must not overlap.
    /// </summary>
    public class V20_Upload_cn
    {
        /// <summary>
        /// Upload_cn fills parameterNumber through parameterModifyCondition, one slot per list row,
        /// so a list longer than 1500 rows makes the indexing throw IndexOutOfRangeException.
        /// </summary>
        private string[] parameterNumber = new string[1500];
        private string[] parameterDescription = new string[1500];
        private string[] parameterDataType = new string[1500];
        private string[] parameterModifyCondition = new string[1500];
        private string[] converter_type_str = new string[1500];
        private string[] parameterNumber_1 = new string[1500];
        private int[] parameterNumber_2 = new int[1500];
        private string[] parameterNumber_4 = new string[1500];
        private string[] parameterNumber_5 = new string[1500];
        private string[] parameterNumberInt16 = new string[1500];
        private string[] parameterReadWrite = new string[1500];
        private string[] parameterValue_1 = new string[1500];
        private string[] parameterValue_2 = new string[1500];
        private string[] parameterValue_3 = new string[1500];
        private string[] result = new string[1500];
        private string[] sendback = new string[1500];
        private byte[] rectemp = new byte[20];
        private string path;           //参数列表文件路径

        /// <summary>
        /// One CmdObject per list row, in list order; read back when the workbook rows are written.
        /// </summary>
        private List<CmdObject> para = new List<CmdObject>();
        /// <summary>
        /// Shared by every send and receive; its speed and open state are changed by Upload_cn,
        /// test and ussReceive.
        /// </summary>
        SerialPort sp1 = new SerialPort();
        /// <summary>
        /// Passed for the optional arguments of Workbook.Close.
        /// </summary>
        object oMissing = System.Reflection.Missing.Value;

        public void Upload_cn(string port_name)
        {
            // The parameter list is looked up in the parent of the process's current directory,
            // not beside the executable.
            System.IO.DirectoryInfo dir = System.IO.Directory.GetParent(System.Environment.CurrentDirectory);

            string fileName = "V20 parameter list-202005_V3.97Cn.xlsx";
            path = System.IO.Path.Combine(dir.FullName, fileName);

            // Clearing keeps the results of an earlier call on the same instance out of the new
            // workbook rows.
            para.Clear();
            // The list is read before the drive is touched. When it can't be read,
            // ReadSheet1ofExcel has shown why and nothing is changed.
            DataTable tableSource;
            try
            {
                tableSource = ReadSheet1ofExcel(path);
            }
            catch
            {
                return;
            }
            // The link is first tried at 9600 baud with even parity; the speed is raised only
            // after both probes below answer.
            sp1.PortName = port_name;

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
                MessageBox.Show("错误44：串口打开失败！");
                return;
            }
            // Every exchange in this class follows the same pattern: send, drain whatever has
            // arrived, wait, send the same frame again and keep only the second reply. A null
            // reply means fewer than two bytes were buffered 50 ms after the second send.
            string USSCmd001;
            USSCmd001 = "020C00100A0000000004000000";
            USSCmd001 = GetBCCXorCode(USSCmd001);  //添加BCC异或校验码
            string USSCmd001_response = null;
            uss_Sendata(USSCmd001);
            ussReceive();
            System.Threading.Thread.Sleep(200);
            uss_Sendata(USSCmd001);
            USSCmd001_response = ussReceive();

            string USSCmd002 = "020C00200A0000000004000000";
            USSCmd002 = GetBCCXorCode(USSCmd002);  //添加BCC异或校验码
            string USSCmd002_response = null;
            uss_Sendata(USSCmd002);
            ussReceive();
            System.Threading.Thread.Sleep(200);
            uss_Sendata(USSCmd002);
            USSCmd002_response = ussReceive();

            //通过碰撞校验当前波特率
            if (USSCmd002_response != null && USSCmd001_response != null)
            {
                // Character 6 of a reply is the digit that resolve_resp reads as the mode; 1, 2 or
                // 3 counts as a valid answer here, anything else ends with the message asking for
                // a setting change. USSCmd001_response is kept because its characters 14 to 17 are
                // sent back later.
                if ("123".Contains(USSCmd002_response.Substring(6, 1)))
                {
                    //设置波特率38400
                    BaudRate(38400);
                    // BaudRate has already sent the speed change at 9600, so the port is reopened
                    // at 38400 to match; if reopening fails, the IsOpen check below ends the
                    // upload.
                    try
                    {
                        sp1.BaudRate = 38400;
                        sp1.Close();
                        sp1.Open();
                    }
                    catch
                    {
                        MessageBox.Show("串口打开失败！");
                    }
                    if (!sp1.IsOpen)
                    {
                        MessageBox.Show("请先打开串口！", "Error");
                        return;
                    }
                    if (!(sp1.IsOpen))
                    {
                        sp1.Open();
                    }
                    // Four hex characters from position 14 of the first probe's reply, where
                    // resolve_resp finds the value field, are spliced into this frame; its reply
                    // must again carry mode digit 1, 2 or 3, or the port is closed and nothing is
                    // uploaded.
                    string USSCmd003 = "020C00200A0000" + USSCmd001_response.Substring(14, 4) + "04000000";
                    USSCmd003 = GetBCCXorCode(USSCmd003);  //添加BCC异或校验码
                    string USSCmd003_response = null;
                    uss_Sendata(USSCmd003);
                    ussReceive();
                    System.Threading.Thread.Sleep(200);
                    uss_Sendata(USSCmd003);
                    USSCmd003_response = ussReceive();
                    if (USSCmd003_response != null)
                    {
                        if ("123".Contains(USSCmd003_response.Substring(6, 1)))
                        {
                            MessageBox.Show("通讯建立成功，开始上传参数，该过程大概需要7分钟，请耐心等待");
                        }
                        else
                        {
                            // Each failure path closes the port before returning, so a later call
                            // can open it again.
                            sp1.Close();
                            MessageBox.Show("通讯建立失败，请检查数据电缆以及串口设置");
                            return;
                        }
                    }
                    else
                    {
                        sp1.Close();
                        MessageBox.Show("通讯建立失败，请检查数据电缆以及串口设置");
                        return;
                    }

                }
                else
                {
                    sp1.Close();
                    MessageBox.Show("请设置参数P10=0后重试");
                    return;
                }

            }
            else
            {
                sp1.Close();
                MessageBox.Show("通讯建立失败，请检查数据电缆以及串口设置");
                return;
            }

            // The backup workbook is opened, not created, so this file must already exist; its
            // first sheet is written over from row 1.
            string saveFileName = @"C:\Siemens Drive\V20 parameter backup.xlsx";

            // Excel runs hidden with alerts off, so the Save below overwrites without asking.
            Microsoft.Office.Interop.Excel.Application app = new Microsoft.Office.Interop.Excel.Application();
            app.DisplayAlerts = false;
            app.Visible = false;
            app.ScreenUpdating = true;
            Workbook wbook = app.Workbooks.Open(saveFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing
                    , Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing
                    , Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            Worksheet sheet = wbook.Worksheets[1];

            // Rows.Count - 1 leaves the last row of the table out. Columns 0 to 3 must hold
            // number, description, data type and change state in that order; a number the
            // CmdObject constructor cannot parse throws FormatException out of Upload_cn.
            for (int i = 0; i < tableSource.Rows.Count - 1; i++)
            {
                parameterNumber[i] = tableSource.Rows[i][0].ToString();
                parameterDescription[i] = tableSource.Rows[i][1].ToString();
                parameterDataType[i] = tableSource.Rows[i][2].ToString();
                parameterModifyCondition[i] = tableSource.Rows[i][3].ToString();

                // 对各种给定的参数进行处理
                CmdObject cmd_para = new CmdObject(parameterNumber[i], parameterDescription[i], parameterDataType[i], parameterModifyCondition[i]);
                // Index a runs from 0 up to 254 until a reply ends it by setting a to 255. gen_cmd
                // appends a new CmdPartition on every call, so each index adds two parts, and only
                // the second, the last in the list, gets the reply; the part for index k is
                // therefore cmd_parts[2k + 1].
                for (int a = 0; a < 255; a++)
                {
                    //生成命令
                    uss_Sendata(cmd_para.gen_cmd(a));   //发送命令
                    ussReceive();
                    System.Threading.Thread.Sleep(20);
                    uss_Sendata(cmd_para.gen_cmd(a));   //发送命令
                    string parseStatus = ussReceive();         //接收报文
                    // parseStatus may be null, which resolve_resp turns into -1.
                    cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].resp = parseStatus;
                    string ret_str = "";
                    // 根据回复的结果进行判断
                    int flag = cmd_para.resolve_resp(cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1], ref ret_str);
                    cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].ret = flag;
                    if (flag == 4)
                    {// 很大可能是电缆接触不好
                        // Flag 4 means an error reply echoed a different id, index or step. The
                        // frame is rebuilt from the last part's fields, which gives the same text
                        // as to_string, and sent once more, since the loop runs only for b = 1.
                        // The new reply overwrites resp on the same part, so no part is added and
                        // the 2k + 1 layout holds.
                        for (int b = 1; b < 2; b++)
                        {
                            //命令重发
                            string USScmdappend004 = cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].header
                                + cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].len
                                + cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].addr
                                + cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].mode
                                + cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].param_id_str
                                + cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].index
                                + cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].step_str
                                + cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].append
                                + cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].tail;
                            USScmdappend004 = GetBCCXorCode(USScmdappend004);  //添加BCC异或校验码
                            uss_Sendata(USScmdappend004);   //发送命令
                            ussReceive();
                            System.Threading.Thread.Sleep(200);
                            uss_Sendata(USScmdappend004);   //发送命令
                            string parseStatus1 = ussReceive();         //接收报文
                            cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].resp = parseStatus1;
                            flag = cmd_para.resolve_resp(cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1], ref ret_str);
                            cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].ret = flag;
                        }

                        // A second mismatch marks the index as an upload error and ends the
                        // parameter; the writer keeps this final part as a row because its ret is
                        // 4.
                        if (flag == 4)
                        {
                            cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].resp_append = ret_str;
                            cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].param_value = "错误001：参数上传出错";
                            cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].para_numberWithStep = cmd_para.para_number + "[" + a.ToString() + "]";
                            a = 255;
                        }
                    }
                    // Flag 3 is error code 04 at index a. ret_str is still empty here, because
                    // resolve_resp writes it only for value replies. Part 1, the reply to index 0,
                    // is relabelled with the bare parameter number. Example: index 0 answers and
                    // index 1 gives 04, so cmd_parts has 4 entries and 4 / 2 - 1 = 1 row is
                    // written, from part 1, labelled without [0].
                    if (flag == 3)
                    {
                        cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].resp_append = ret_str;
                        cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].param_value = ret_str;
                        cmd_para.cmd_parts[1].para_numberWithStep = cmd_para.para_number;
                        a = 255;
                    }
                    else if (flag == 2)
                    {  //错误
                        // Error codes 03 and 00 also end the parameter; the final index is then
                        // dropped from the rows, so a parameter that fails at index 0 gets no row
                        // at all.
                        a = 255;
                    }
                    else if (flag == 1)
                    {  //该变频器没有这个参数
                        a = 255;
                    }
                    else if (flag == -1)
                    {    //返回数据长度不对
                        // Flag -1 covers a null or short reply and unknown error codes; unlike
                        // flags 1, 2 and 3 it is kept as a row, with the error text as its value.
                        cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].resp_append = ret_str;
                        cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].param_value = "错误002：参数上传出错";
                        cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].para_numberWithStep = cmd_para.para_number + "[" + a.ToString() + "]";
                        a = 255;
                    }
                    else
                    {
                        // Flag 0 is a value reply: the decoded text is kept with the label
                        // number[a], for example P1[2] for index 2 of P1, and the loop goes on to
                        // the next index.
                        cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].resp_append = ret_str;
                        cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].param_value = ret_str;
                        cmd_para.cmd_parts[cmd_para.cmd_parts.Count - 1].para_numberWithStep = cmd_para.para_number + "[" + a.ToString() + "]";
                    }
                }
                // The object is added whatever flag ended its loop.
                para.Add(cmd_para);
            }

            // j counts the sheet rows already written, so each parameter's rows follow the
            // previous ones below the header in row 1.
            uint j = 0;
            sheet.Cells[1, 1] = "参数号";
            sheet.Cells[1, 2] = "解释";
            sheet.Cells[1, 3] = "数据类型";
            sheet.Cells[1, 4] = "可更改状态";
            sheet.Cells[1, 5] = "参数值";
            for (int i = 0; i < para.Count; i++)
            {
                // Count / 2 - 1 drops the final index, which is the one that ended the loop.
                // Example: indexes 0 and 1 answer and index 2 ends the loop. That gives 6 parts
                // and 6 / 2 - 1 = 2 rows, taken from parts 1 and 3. A final index that holds an
                // upload error (ret -1 or 4) is kept as a row.
                int ret = para[i].cmd_parts[para[i].cmd_parts.Count - 1].ret;
                int rows = para[i].cmd_parts.Count / 2 - (ret == -1 || ret == 4 ? 0 : 1);
                for (int k = 0; k < rows; k++)
                {
                    // Columns 1 and 5 come from the reply part for index k; columns 2 to 4 are the
                    // same for every index of the parameter.
                    sheet.Cells[j + k + 2, 1] = para[i].cmd_parts[2 * k + 1].para_numberWithStep;
                    sheet.Cells[j + k + 2, 2] = para[i].desc;
                    sheet.Cells[j + k + 2, 3] = para[i].data_type;
                    sheet.Cells[j + k + 2, 4] = para[i].chg_state;
                    sheet.Cells[j + k + 2, 5] = para[i].cmd_parts[2 * k + 1].param_value;
                }
                j = j + Convert.ToUInt32(rows);
            }
            // After saving, the sheet and workbook references are dropped, the workbook is closed,
            // Excel is quit and its COM object released, and then a collection of app's generation
            // runs to free the wrapper.
            wbook.Save();
            sheet = null;
            if (app != null)
            {
                app.UserControl = false;
                if (wbook != null)
                {
                    try
                    {
                        wbook.Close(oMissing, oMissing, oMissing);
                        wbook = null;
                    }
                    catch
                    {

                    }
                }
            }
            app.Quit();
            if (Marshal.IsComObject(app))
            Marshal.ReleaseComObject(app);
            int gen = 0;
            gen = GC.GetGeneration(app);
            app = null;
            GC.Collect(gen);
            oMissing = null;

            // With the upload done, the probe is sent again at the raised speed; a valid mode
            // digit leads to switching back to 9600 through BaudRate, otherwise the user is told
            // to restore by hand.
            USSCmd002 = "020C00200A0000000004000000";
            USSCmd002 = GetBCCXorCode(USSCmd002);  //添加BCC异或校验码
            USSCmd002_response = null;
            uss_Sendata(USSCmd002);
            ussReceive();
            System.Threading.Thread.Sleep(200);
            uss_Sendata(USSCmd002);
            USSCmd002_response = ussReceive();
            if (USSCmd002_response != null)
            {
                if ("123".Contains(USSCmd002_response.Substring(6, 1)))
                {
                    // BaudRate must run while sp1 still matches the drive's current speed, so the
                    // port is switched to 9600 only after it.
                    BaudRate(9600);
                    try
                    {
                        sp1.BaudRate = 9600;
                        sp1.Close();
                        sp1.Open();
                    }
                    catch
                    {
                        MessageBox.Show("波特率参数P2010修改失败！请手动设置P2010=6");
                    }
                    if (!(sp1.IsOpen))
                    {
                        sp1.Open();
                    }
                    // The same frame as before the upload, carrying characters 14 to 17 of the
                    // first probe's reply, is sent at 9600; its reply decides between the two
                    // closing messages.
                    string USSCmd003 = "020C00200A0000" + USSCmd001_response.Substring(14, 4) + "04000000";
                    USSCmd003 = GetBCCXorCode(USSCmd003);  //添加BCC异或校验码
                    string USSCmd003_response = null;
                    uss_Sendata(USSCmd003);
                    ussReceive();
                    System.Threading.Thread.Sleep(200);
                    uss_Sendata(USSCmd003);
                    USSCmd003_response = ussReceive();
                    if (USSCmd003_response != null)
                    {
                        if ("123".Contains(USSCmd003_response.Substring(6, 1)))
                        {
                            System.Threading.Thread.Sleep(200);
                            sp1.Close();
                            MessageBox.Show("上传结束");
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(200);
                            sp1.Close();
                            MessageBox.Show("上传结束，参数P10恢复失败，请手动恢复");
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(200);
                        sp1.Close();
                        MessageBox.Show("上传结束，参数P10恢复失败，请手动恢复");
                    }

                }
                else
                {
                    System.Threading.Thread.Sleep(200);
                    sp1.Close();
                    MessageBox.Show("P2010修改失败，请手动恢复");
                }
            }
            else
            {
                System.Threading.Thread.Sleep(200);
                sp1.Close();
                MessageBox.Show("P2010修改失败，请手动恢复");
            }
        }
        //根据选中的波特率修改P2010
        public void BaudRate(int temp_baudrate)
        {
            // Maps a link speed to a code: 9600 gives 6, 19200 gives 7 and so on up to 115200,
            // which gives 12; any other speed falls back to 6, the same as 9600.
            int temp2;
            temp2 = 6;
            if (temp_baudrate == 9600) { temp2 = 6; }
            else if (temp_baudrate == 19200) { temp2 = 7; }
            else if (temp_baudrate == 38400) { temp2 = 8; }
            else if (temp_baudrate == 57600) { temp2 = 9; }
            else if (temp_baudrate == 76800) { temp2 = 10; }
            else if (temp_baudrate == 93750) { temp2 = 11; }
            else if (temp_baudrate == 115200) { temp2 = 12; }

            // The code goes in as four hex characters, for example 38400 gives 8, then 08, then
            // 0008; the BCC is added inside test and the frame is sent twice.
            string test003 = "020C00200A8000" + (temp2).ToString("X2").PadLeft(4, '0') + "04000000";
            test(test003);
            test(test003);
        }

        /// <summary>
        /// Sends the fixed probe frame, waits 500 ms, then sends the given frame with its BCC
        /// added. No reply is read for either, and the port is closed and reopened at the end, so
        /// it must be called while sp1's speed still matches the drive; callers change sp1.BaudRate
        /// only afterwards.
        /// </summary>
        public void test(string p2010_test)
        {
            if (!(sp1.IsOpen))
            {
                sp1.Open();
            }
            string test002 = "020C00100A0000000004000000";
            test002 = GetBCCXorCode(test002);  //添加BCC异或校验码
            uss_Sendata(test002);
            System.Threading.Thread.Sleep(500);
            //第二次尝试波特率访问，不能去除！
            string test_m2 = GetBCCXorCode(p2010_test);
            uss_Sendata(test_m2);
            sp1.Close();
            sp1.Open();
        }
        /// <summary>
        /// Reads every row of the sheet named sheet1 through the ACE OLE DB provider into a DataSet
        /// table also named sheet1 and returns that table. A failure is reported in a message box
        /// and not rethrown.
        /// </summary>
        public DataTable ReadSheet1ofExcel(string filePath)
        {
            DataSet ds = null;

            try
            {
                string strConn = null;
                //支持xlsx格式
                strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=Excel 12.0";

                OleDbConnection conn = new OleDbConnection(strConn);
                conn.Open();

                //获取excel中，只获取sheet1表中的数据
                string strExcel = "select * from [sheet1$]";
                OleDbDataAdapter adapter = null;
                adapter = new OleDbDataAdapter(strExcel, conn);

                ds = new DataSet();

                //sheet1为DataSet中Table的名称;
                adapter.Fill(ds, "sheet1");

                conn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("数据绑定 Excel 失败！失败原因：" + ex.Message, "提示信息",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return ds.Tables["sheet1"];
        }

        /// <summary>
        /// Writes the first n entries of result into column m, rows 1 to n, of the first sheet of
        /// the same backup workbook, then saves and shuts Excel down the same way Upload_cn does. n
        /// must not exceed result.Length.
        /// </summary>
        private void WriteExcel(string[] result, int n, int m)
        {
            string saveFileName = @"C:\Siemens Drive\V20 parameter backup.xlsx";

            Microsoft.Office.Interop.Excel.Application app = new Microsoft.Office.Interop.Excel.Application();
            app.DisplayAlerts = false;
            app.Visible = false;
            app.ScreenUpdating = true;
            Workbook wbook = app.Workbooks.Open(saveFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing
                    , Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing
                    , Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            Worksheet sheet = wbook.Worksheets[1];
            for (int i = 0; i < n; i++)
            {
                sheet.Cells[i + 1, m] = result[i];
            }
            wbook.Save();
            sheet = null;
            if (app != null)
            {
                app.UserControl = false;
                if (wbook != null)
                {
                    try
                    {
                        wbook.Close(oMissing, oMissing, oMissing);
                        wbook = null;
                    }
                    catch
                    {

                    }
                }
            }
            app.Quit();
            if (Marshal.IsComObject(app))
            Marshal.ReleaseComObject(app);
            int gen = 0;
            gen = GC.GetGeneration(app);
            app = null;
            GC.Collect(gen);
            oMissing = null;
        }

        /// <summary>
        /// Turns a hex string into bytes and writes them to sp1. Characters are taken in pairs, so
        /// an odd last character is dropped: 020C1 sends two bytes, 02 and 0C. A write failure only
        /// shows a message; the caller gets no sign of it and goes on to read.
        /// </summary>
        public void uss_Sendata(string senddata)
        {
            string SendData = senddata;
            // The pairs are joined with spaces and split again, giving one array entry per byte.
            string str = string.Join<Match>(" ", Regex.Matches(SendData, "..").Cast<Match>().ToList());
            #region

            //数据打断成字符串数组
            str.Replace("0X", "").Replace('，', ' ').Replace(',', ' ').Trim();//去掉可能输入的0X字符,中英文逗号,中英文空格
            string[] temp1 = str.Split(' ');
            byte[] temp2 = new byte[(SendData.Length) / 2];

            int i = 0;
            for (int j = 0; j < (SendData.Length) / 2; j++)
            {
                int tempint = 0;
                if (temp1[j] == "")
                {
                    continue;
                }
                else
                {
                    tempint = Convert.ToInt32(temp1[j], 16);
                    try
                    {
                        temp2[i] = Convert.ToByte(tempint);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("字节越界，请逐个字节输入！", "Error");
                        return;
                    }
                    i++;
                }
            }
            try
            {
                sp1.Write(temp2, 0, (SendData.Length) / 2);
            }
            catch
            {

                MessageBox.Show("数据写入失败，请检查电缆和串口设置");
            }
            #endregion
        }

        /// <summary>
        /// Waits 50 ms, then reads everything buffered and returns it as uppercase hex, two
        /// characters per byte, for example bytes 02 0C 00 give 020C00. Returns null when fewer
        /// than two bytes are buffered or the read throws. Bytes that arrive after this call stay
        /// buffered and come back from the next call, which is why every exchange drains once
        /// before its second send.
        /// </summary>
        public string ussReceive()
        {
            Thread.Sleep(50);//等待串口接收完数据
            if (sp1.BytesToRead < 2)
            {
                return null;
            }
            if (Type.GetType("Mono.Runtime") == null) // Mono does not implement this setter; nothing here handles DataReceived
            sp1.ReceivedBytesThreshold = sp1.BytesToRead;//修改串口SerialPort中BytesToRead属性，必须ReceivedBytesThreshold为1才可以用
            sp1.ReadTimeout = 3000; //读超时三秒
            string returndata = "";
            string rece_data = "";
            int rece_len = 0;
            // The buffer is sized from BytesToRead at this moment, so only what has arrived by now
            // is taken.
            byte[] readbuffer = new byte[sp1.BytesToRead];
            try
            {
                sp1.Read(readbuffer, 0, readbuffer.Length);
            }
            catch
            {
                return null;
            }
            //接收的字节数
            rece_len = Convert.ToInt32(readbuffer[1].ToString("X2"), 16);
            rece_data += readbuffer[0].ToString("X2");
            rece_data += readbuffer[1].ToString("X2");
            for (int i = 2; i < readbuffer.Length; i++)
            {
                rece_data += readbuffer[i].ToString("X2");
            }
            returndata = rece_data.ToString();
            return returndata;
        }
        /// <summary>
        /// Appends a BCC to a hex frame: hex characters 2 and 3 give a length L, and bytes 0 to L
        /// are XORed and appended as two uppercase hex digits. Example: 0203AABB has L = 3, and 02
        /// ^ 03 ^ AA ^ BB = 10, so the result is 0203AABB10. The frame must hold at least L + 1
        /// bytes; characters after them are kept but not covered.
        /// </summary>
        public string GetBCCXorCode(string noBCCdata)
        {
            byte tempData = 0;
            string data = noBCCdata;
            int calLen = Convert.ToInt32(data.Substring(2, 2), 16);
            byte[] calData = new byte[calLen + 1];
            string checkData = "";
            // Every frame built in this class has a length byte equal to its byte count minus one,
            // so the BCC covers the whole frame.
            for (int i = 0; i < calLen + 1; i++)
            {
                calData[i] = Convert.ToByte(data.Substring(i * 2, 2), 16);
            }
            for (int i = 0; i < (calLen + 1); i++)
            {
                tempData ^= calData[i];
            }
            checkData = tempData.ToString("X2");
            data = data + checkData;
            return data;
        }



    }


    /// <summary>
    /// Description prefixes that decide how resolve_resp formats a value; None is the empty result
    /// when no prefix is found.
    /// </summary>
    public class param_flag
    {
        public static readonly string None = "";
        public static readonly string CO = "CO:";
        public static readonly string BO = "BO:";
        public static readonly string CI = "CI:";
        public static readonly string COBO = "CO/BO:";
        public static readonly string BI = "BI:";

        /// <summary>
        /// Search order for get_flag_from_conf. The first prefix found anywhere in the description
        /// wins, and because CO/BO: contains BO:, such a description yields BO, which resolve_resp
        /// handles exactly as COBO.
        /// </summary>
        public static readonly List<string> Flags = new List<string>() { CO, BO, CI, COBO, BI };

    };


    public class Util
    {
        /// <summary>
        /// Returns the first prefix from param_flag.Flags that desc contains, or the empty None
        /// flag; an empty description gives None.
        /// </summary>
        public static string get_flag_from_conf(string desc)
        {
            foreach (string e in param_flag.Flags)
            {
                if (desc.Contains(e))
                {
                    return e;
                }
            }
            return param_flag.None;
        }


        //添加BCC异或校验码（异或运算的作用是确保发送和接收数据的完整性。）
        public static string GetBCCXorCode(string noBCCdata)
        {
            // Same computation as V20_Upload_cn.GetBCCXorCode; being static lets
            // CmdPartition.to_string call it without an upload object.
            byte tempData = 0;
            string data = noBCCdata;
            int calLen = Convert.ToInt32(data.Substring(2, 2), 16);
            byte[] calData = new byte[calLen + 1];
            string checkData = "";
            for (int i = 0; i < calLen + 1; i++)
            {
                calData[i] = Convert.ToByte(data.Substring(i * 2, 2), 16);
            }
            for (int i = 0; i < (calLen + 1); i++)
            {
                tempData ^= calData[i];
            }
            checkData = tempData.ToString("X2");
            data = data + checkData;
            return data;
        }
    }


    /// <summary>
    /// One request frame split into its text fields, plus what came back for it: resp is the raw
    /// hex reply, ret the resolve_resp result, and param_value and para_numberWithStep the cell
    /// text that Upload_cn writes. The request fields must join to L + 1 bytes, where L is the len
    /// field, for the BCC to cover the whole frame.
    /// </summary>
    public class CmdPartition
    {
        public string header;
        public string len;
        public string addr;
        public string mode;
        public string param_id_str;
        public string index;
        public string step_str;
        public string append;
        public string tail;
        public string resp;
        public string resp_append;
        public int ret;
        public string param_value;
        public string para_numberWithStep;

        /// <summary>
        /// Joins the request fields in wire order and adds the BCC; the reply fields are not part
        /// of the frame.
        /// </summary>
        public string to_string()
        {
            string str = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", header, len, addr, mode, param_id_str, index, step_str, append, tail);
            str = Util.GetBCCXorCode(str);
            return str;
        }
    };

    //枚举便于生成命令的各个部分
    public enum flag_chg_state
    {
        /// <summary>
        /// Parsed, without regard to case, from the comma-separated change-state column by the
        /// CmdObject constructor.
        /// </summary>
        None,
        U,
        C, T, C1, C2, C3, C5, C15, C30
    };

    //换流器的类型
    public enum converter_type
    {
        ALL,
        G120X_USS,
        G120X_DP,
        G120X_PN,
        G120XA_USS,
    };

    //USS命令对象
    public class CmdObject
    {
        /// <summary>
        /// Raw parameter number from the list, for example P2010; param_type is its first letter
        /// and param_no_id the number after it, which gen_cmd maps to the request id and index.
        /// </summary>
        public string para_number;
        public string param_type;
        public int param_no_id;
        public string desc;
        /// <summary>
        /// One of the param_flag strings, found in the description.
        /// </summary>
        public string flag;
        public string data_type;
        public string chg_state;
        public flag_chg_state chg_state_flag;
        public List<string> param_values;
        public List<string> para_numberWithSteps;
        public converter_type con_type;
        public List<string> converter_list;
        /// <summary>
        /// Grows by one on every gen_cmd call; Upload_cn relies on two parts per index.
        /// </summary>
        public List<CmdPartition> cmd_parts = new List<CmdPartition>();
        //对于参数来说，最重要的就是参数号，因为根据参数号的数字可以对应所在的偏移地址
        //因此只通过字符串的转换即可
        public CmdObject(string param_no, string desc, string dtype, string state)
        {
            this.para_number = param_no;
            this.param_type = param_no.Substring(0, 1);
            // Everything after the first character must parse as an int, so P2010 gives 2010,
            // while text such as P2010.1 throws FormatException.
            this.param_no_id = int.Parse(param_no.Substring(1));
            this.desc = desc;
            this.flag = Util.get_flag_from_conf(desc);
            // Upper-cased so the type checks in gen_cmd and resolve_resp match however the list
            // spells them.
            this.data_type = dtype.ToUpper();
            this.chg_state = state;
            // An entry that does not parse leaves temp as None. The first value stored replaces
            // None, and later ones are ORed into it.
            string[] str_state = state.Split(new char[] { ',' });
            foreach (string s in str_state)
            {
                flag_chg_state temp = flag_chg_state.None;
                Enum.TryParse<flag_chg_state>(s, true, out temp);
                if (this.chg_state_flag == flag_chg_state.None)
                {
                    this.chg_state_flag = temp;
                }
                else
                {
                    this.chg_state_flag |= temp;
                }
            }

        }


        //生成命令
        public string gen_cmd(int step)
        {
            // Builds the request for one index, appends it to cmd_parts and returns it with the
            // BCC. 32-bit and float types use len 0E with 8 append characters, 16-bit and 8-bit
            // types len 0C with 4, which keeps the frame at len + 1 bytes: 15 or 13.
            string header = "02";
            string len = "0E";
            string append = "00000000";
            if (data_type == "I16" || data_type == "U16" || "U8" == data_type)
            {
                len = "0C";
                append = "0000";
            }

            //4.2.1 Request definition
            string addr = "00";
            string mode = "1";
            int data_part0 = this.param_no_id;
            string data_part1 = "";
            string index = "00";
            // Parameter numbers are split into blocks of 2000: the offset within the block becomes
            // the id and the block picks the index text. Example: 2010 falls in 2000 to 3999, so
            // the id is 10 and the index 80. Numbers from 32000 to 59999 and from 62000 upward
            // throw.
            if (param_no_id < 2000)
            {
                data_part0 = param_no_id;
                index = "00";
            }
            else if (2000 <= param_no_id && param_no_id < 4000)
            {
                data_part0 = param_no_id - 2000;
                index = "80";
            }
            else if (4000 <= param_no_id && param_no_id < 6000)
            {
                data_part0 = param_no_id - 4000;
                index = "10";
            }
            else if (6000 <= param_no_id && param_no_id < 8000)
            {
                data_part0 = param_no_id - 6000;
                index = "90";
            }
            else if (8000 <= param_no_id && param_no_id < 10000)
            {
                data_part0 = param_no_id - 8000;
                index = "20";
            }
            else if (10000 <= param_no_id && param_no_id < 12000)
            {
                data_part0 = param_no_id - 10000;
                index = "A0";
            }
            else if (12000 <= param_no_id && param_no_id < 14000)
            {
                data_part0 = param_no_id - 12000;
                index = "30";
            }
            else if (14000 <= param_no_id && param_no_id < 16000)
            {
                data_part0 = param_no_id - 14000;
                index = "B0";
            }
            else if (16000 <= param_no_id && param_no_id < 18000)
            {
                data_part0 = param_no_id - 16000;
                index = "40";
            }
            else if (18000 <= param_no_id && param_no_id < 20000)
            {
                data_part0 = param_no_id - 18000;
                index = "C0";
            }
            else if (20000 <= param_no_id && param_no_id < 22000)
            {
                data_part0 = param_no_id - 20000;
                index = "50";
            }
            else if (22000 <= param_no_id && param_no_id < 24000)
            {
                data_part0 = param_no_id - 22000;
                index = "D0";
            }
            else if (24000 <= param_no_id && param_no_id < 26000)
            {
                data_part0 = param_no_id - 24000;
                index = "60";
            }
            else if (26000 <= param_no_id && param_no_id < 28000)
            {
                data_part0 = param_no_id - 26000;
                index = "E0";
            }
            else if (28000 <= param_no_id && param_no_id < 30000)
            {
                data_part0 = param_no_id - 28000;
                index = "70";
            }
            else if (30000 <= param_no_id && param_no_id < 32000)
            {
                data_part0 = param_no_id - 30000;
                index = "F0";
            }
            else if (60000 <= param_no_id && param_no_id < 62000)
            {
                data_part0 = param_no_id - 60000;
                index = "74";
            }
            else
            {
                // The exception leaves gen_cmd before a part is added and propagates out of
                // Upload_cn's loop.
                throw new Exception("没有这个参数");
            }
            // The id becomes three hex characters: 10 gives 0A and then 00A; offsets from 0 to
            // 1999 fit, the largest being 7CF.
            data_part1 = data_part0.ToString("X2").PadLeft(3, '0');
            // The step is two hex characters within the 0 to 254 that Upload_cn uses; 10 gives 0A.
            string step_str = step.ToString("X2").PadLeft(2, '0');
            string tail = "04000000";
            CmdPartition cmd_part = new CmdPartition();
            cmd_part.header = header;
            cmd_part.len = len;
            cmd_part.addr = addr;
            cmd_part.mode = mode;
            cmd_part.param_id_str = data_part1;
            cmd_part.index = index;
            cmd_part.step_str = step_str;
            cmd_part.append = append;
            cmd_part.tail = tail;
            // Adding here is what gives Upload_cn two parts per index, since it calls gen_cmd
            // twice for each.
            cmd_parts.Add(cmd_part);

            return cmd_part.to_string();

        }

        //浮点数变成字符串
        public string floatToString(string inputValue1)
        {
            // Reads the hex pairs as big-endian bytes, reverses them before BitConverter.ToSingle
            // and formats the float. Example: 3F800000 becomes bytes 00 00 80 3F after reversing
            // and gives the text 1. Fewer than four pairs throw.
            string Value = "";
            MatchCollection mc = Regex.Matches(inputValue1, "[0-9A-Fa-f]{2}");
            byte[] arrBytes = new byte[mc.Count];
            for (int i = 0; i < arrBytes.Length; i++) arrBytes[i] = byte.Parse(mc[i].Value, NumberStyles.AllowHexSpecifier);
            Value = BitConverter.ToSingle(arrBytes.Reverse().ToArray(), 0).ToString();
            return Value;
        }

        //BICO信号转字符串
        public string bicoToString(string inputValue2)
        {
            string Value = "error";
            // Needs at least 8 hex characters; characters 0 to 3 give a number and characters 6
            // and 7 an index.
            string part1 = inputValue2.Substring(0, 4);
            string part2 = inputValue2.Substring(4, 2);
            string part3 = inputValue2.Substring(6, 2);
            if (part1 == "0000")
            {
                Value = "0000";
            }
            else if (part1 == "0001")
            {
                Value = "0001";
            }
            else
            {
                // Example: 03DE0001 gives r990[1]; 0000 and 0001 in the first four characters are
                // returned as they are.
                Value = "r" + Convert.ToInt32(part1, 16).ToString() + "[" + Convert.ToInt32(part3, 16).ToString() + "]";
            }
            return Value;
        }

        /// <summary>
        /// Returns -1 for a missing or short reply or another error code, 1, 2 or 3 for error codes
        /// 00, 03 or 04, 4 for an error reply whose id, index or step does not match, and 0 with the
        /// value in ret otherwise.
        /// </summary>
        public int resolve_resp(CmdPartition part, ref string ret)
        {
            //要解析返回的字符串，因为返回的时候报文是直接出来的，没有继续写的部分了


            if (part.resp == null || part.resp.Length < 14 + part.append.Length)
            {   //如果返回的报文不足长度，没加上append部分，
                // A reply must hold at least the 14 header characters plus the value length, 18 or
                // 22 in all; null or shorter gives -1 and ret is left as the caller set it.
                return -1;
            }

            //解析返回的报文
            string Response_Cha = part.resp.Substring(0, 2);//报文格式1，固定是02
            string Response_Len = part.resp.Substring(2, 2);//报文格式2 数据部分长度
            string Response_Addr = part.resp.Substring(4, 2);//报文格式3  地址
            string Response_Mode = part.resp.Substring(6, 1);//报文格式4    功能码字      
            string Response_Part01 = part.resp.Substring(7, 3); //报文格式5  参数号
            string Response_Part02 = part.resp.Substring(10, 2);//报文格式6  阵列索引
            string Response_Part03 = part.resp.Substring(12, 2);//报文格式7  步数
            // Mode 7 is handled as an error reply. Its echo of id, index and step is compared with
            // the request; the error code then sits at characters 16 and 17, inside the length
            // already checked.
            if (Response_Mode == "7")
            {   //错误的处理
                if (Response_Part01 + Response_Part02 + Response_Part03 == part.param_id_str + part.index + part.step_str)//校验部分  1
                {
                    string USSCmd06 = part.resp.Substring(16, 2);//返回错误的序号提取
                    if (USSCmd06 == "00")
                    {
                        USSCmd06 = "该变频器没有这个参数";
                        return 1;
                    }
                    else if (USSCmd06 == "03")
                    {
                        return 2;
                    }
                    else if (USSCmd06 == "04")
                    {
                        return 3;
                    }
                    // Any other error code gives -1, the same as a short reply.
                    return -1;
                }
                else
                {
                    return 4;
                }

            }
            else
            {   //用于换流器解析返回结果的程序块

                // Any mode other than 7 is read as a value reply, whose value is the append length
                // of characters taken from position 14. BI and CI descriptions take precedence
                // over the data type.
                string Response_append = part.resp.Substring(14, part.append.Length);//报文的后面返回的长度报文
                if (flag == param_flag.BI || flag == param_flag.CI)
                {
                    ret = bicoToString(Response_append);
                }
                else if (data_type == "U32")
                {
                    if (flag == param_flag.BO || flag == param_flag.COBO)
                    {
                        ret = Response_append + "Hex";
                    }
                    else
                    {
                        // BO and COBO values keep their raw hex with the suffix Hex, for example
                        // 0000000AHex; others are read as unsigned, so 0000000A gives 10.
                        ret = Convert.ToUInt32(Response_append, 16).ToString();
                    }
                }
                else if (data_type == "U16")
                {
                    // Number 2089 is also shown as raw hex.
                    if (flag == param_flag.BO || flag == param_flag.COBO || param_no_id == 2089)
                    {
                        ret = Response_append + "Hex";
                    }
                    else
                    {
                        ret = Convert.ToUInt16(Response_append, 16).ToString();
                    }
                }
                else if (data_type == "U8")
                {
                    if (flag == param_flag.BO || flag == param_flag.COBO)
                    {
                        ret = Response_append + "Hex";
                    }
                    else
                    {
                        // U8 is read from the same four hex characters as the 16-bit types.
                        ret = Convert.ToUInt16(Response_append, 16).ToString();
                    }
                }
                else if (data_type == "I16")
                {
                    if (param_no_id == 2050)
                    {
                        ret = Response_append + "Hex";
                    }
                    else
                    {
                        // Signed conversion reads the hex as two's complement: FFFF gives -1 and
                        // 8000 gives -32768.
                        ret = Convert.ToInt16(Response_append, 16).ToString();
                    }
                }
                else if (data_type == "I32")
                {
                    if (param_no_id == 2060)
                    {
                        ret = Response_append + "Hex";
                    }
                    else
                    {
                        // As for I16, FFFFFFFF gives -1.
                        ret = Convert.ToInt32(Response_append, 16).ToString();
                    }

                }
                else if (data_type == "FLOAT")
                {
                    ret = floatToString(Response_append);
                }
                else
                {
                    // An unknown type still returns 0, so Upload_cn stores this text as the value
                    // and moves on to the next index.
                    ret = "错误:数据处理出错";
                }
            }
            return 0;
        }
    }
}
