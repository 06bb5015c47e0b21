/*
 * Reads every parameter of a device over a serial link and writes the values into an Excel backup
 * workbook. Upload_en opens sp1 at 9600 baud and checks that the device answers two probe frames.
 * It then moves device and port to 38400 through BaudRate and SendTestFrame, and reads the
 * parameter list with ReadSheet1ofExcel. Each list row becomes a CmdObject whose gen_cmd frames,
 * closed by an XOR check byte, go out through uss_Sendata; ussReceive returns the hex reply, and
 * resolve_resp turns it into a code and a value string kept in cmd_parts. The collected para list
 * is written to the workbook, the link goes back to 9600 and a value saved from the first probe is
 * written back.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.IO.Ports;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Data.OleDb;
using System.Threading;
using Excel = Microsoft.Office.Interop.Excel;
using System.Linq;
using V20_Parameter_Upload_cn;

namespace V20_Parameter_Upload_en
{
    /// <summary>
    /// Every member talks through the one SerialPort sp1, and Upload_en is the only method that
    /// sets its line settings, so the other serial methods rely on a port it has configured.
    /// </summary>
    public class V20_Upload_en
    {
        /// <summary>
        /// Columns 0 to 3 of each list row, stored at the row's index; the row index is used
        /// directly, so capacity is 1500 rows.
        /// </summary>
        private string[] parameterNumber = new string[1500];
        private string[] parameterDescription = new string[1500];
        private string[] parameterDataType = new string[1500];
        private string[] parameterModifyCondition = new string[1500];

        private string[] converter_type_str = new string[1500];
        private string[] parameterNumber_1 = new string[1500];
        private Int32[] parameterNumber_2 = new Int32[1500];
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

        /// <summary>
        /// One CmdObject per list row read during the current upload; cleared at the start of
        /// Upload_en and read back when the sheet is written.
        /// </summary>
        List<CmdObject> para = new List<CmdObject>();

        /// <summary>
        /// Full path of the parameter list, set by Upload_en to a fixed file name in the parent of
        /// the working directory.
        /// </summary>
        string path;

        /// <summary>
        /// Shared by every send and receive; BaudRate, SendTestFrame and the speed-change steps
        /// close and reopen it.
        /// </summary>
        SerialPort sp1 = new SerialPort();

        /// <summary>
        /// Passed for the optional arguments of Workbook.Close; each run of Upload_en or WriteExcel
        /// sets it to null at its end.
        /// </summary>
        object oMissing = System.Reflection.Missing.Value;



        //generate the path of Excel which is "V20 Parameter List(en)"

        public void Upload_en(string port_name)//生成EXCEL路径
        {
            // Directory.GetParent of the working directory gives its parent, so the list file must
            // sit one level above the folder the program runs from.
            DirectoryInfo nextDirectoryInfo = Directory.GetParent(Environment.CurrentDirectory);

            string temp_port_name = "V20 parameter list-202005_V3.97En.xlsx";
            path = Path.Combine(nextDirectoryInfo.FullName, temp_port_name);



                // Only para is reset; the per-row arrays keep entries from an earlier run until
                // they are overwritten.
                para.Clear();

            //串口参数初始化
            sp1.PortName = port_name;
            sp1.BaudRate = 9600;  //这里因为V20缺省为9600
            sp1.Parity = Parity.Even;
            sp1.StopBits = StopBits.One;
            sp1.DataBits = 8;
            // Even parity, 8 data bits and one stop bit; the 3 s timeouts bound each Write and
            // Read on the port.
            sp1.DtrEnable = true;
            sp1.RtsEnable = true;
            sp1.WriteTimeout = 3000;
            sp1.ReadTimeout = 3000;

            try
            {
                // On failure the method shows the error and returns before any frame is sent, so
                // nothing on the device changes.
                sp1.Open();
            }
            catch
            {
                MessageBox.Show("error44：Open serial port failed！");
                return;
            }
            //脉冲频率及参数通道状态
            string data0000 = "020C00100A0000000004000000";            //0通道  p2031
            // The two probe frames share gen_cmd's layout: header 02, length 0C, address 00, one
            // mode character, three-character id 00A, index 00, step 00, value 0000, tail. They
            // differ only in the mode character, 1 here and 2 below, and GetBCCXorCode appends the
            // check byte.
            data0000 = GetBCCXorCode(data0000);
            string return0000 = "";
            // Each frame goes out twice: the first reply is read and dropped, and after 200 ms
            // only the reply to the repeat is kept; null means fewer than two bytes arrived.
            uss_Sendata(data0000);
            ussReceive();
            Thread.Sleep(200);
            uss_Sendata(data0000);
            return0000 = ussReceive();

            //脉冲频率及参数通道状态
            string data0001 = "020C00200A0000000004000000";            //1通道  p2011
            data0001 = GetBCCXorCode(data0001);
            string return0001 = "";
            uss_Sendata(data0001);
            ussReceive();
            Thread.Sleep(200);
            uss_Sendata(data0001);
            return0001 = ussReceive();

            #region  更改通信速率
            // If either first read got no reply, the upload stops before it writes anything.
            if ((return0001 != null) && (return0000 != null))//失败校验
            {   //如果是1模式则转换速率 [2:9600,3:19200,4:38400,5:57600,6:76800,7:93750,8:115200]
                // Character 6 of a reply is its mode character in the layout resolve_resp parses.
                // 1, 2 or 3 counts as an accepted answer; anything else, such as the 7 that
                // resolve_resp treats as an error reply, leads to the P10 message below.
                if ("123".Contains(return0001.Substring(6, 1)))
                {
                    //通信速率转换执行函数，
                    BaudRate(38400);
                    // BaudRate has already sent the 38400 setting at 9600. The port follows only
                    // now, by setting BaudRate and reopening, so the next frames go out at the new
                    // speed.
                    try                              //重置串口参数并打开串口
                    {
                        sp1.BaudRate = 38400;
                        sp1.Close();
                        sp1.Open();
                    }
                    catch
                    {
                        MessageBox.Show("Open serial port failed！");
                    }
                    if (sp1.IsOpen == false)
                    {
                        MessageBox.Show("please open the serial port！", "Error");
                        return;
                    }
                    if (!sp1.IsOpen)
                    {
                         sp1.Open();
                    }
                    //通信方式转换
                    string data0prpr1 = "020C00200A0000" + return0000.Substring(14, 4) + "04000000";          //p2010
                    data0prpr1 = GetBCCXorCode(data0prpr1);
                    string return0prpr0 = "";
                    uss_Sendata(data0prpr1);
                    ussReceive();
                    Thread.Sleep(200);
                    uss_Sendata(data0prpr1);
                    return0prpr0 = ussReceive();
                    if ((return0prpr0 != null))
                    {
                        if ("123".Contains(return0prpr0.Substring(6, 1)))
                        {
                            MessageBox.Show("Communication Successful. Pleases close all EXCEL forms. Starting uploading. It will take about 7 minutes, please waiting");
                        }
                        else
                        {
                            MessageBox.Show("Communication Failed，Please check the communication cable and serial port settings");
                            // The 9600 setting is sent at the port's current 38400 before the port
                            // is closed.
                            BaudRate(9600);
                            sp1.Close();
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Communication Failed，Please check the communication cable and serial port settings");
                        BaudRate(9600);
                        sp1.Close();
                        return;
                    }

                }
                else
                {
                    // Reached when the second probe is answered with a mode character other than 1
                    // to 3; the port is closed without any speed change.
                    MessageBox.Show("please set parameter P10 = 0, and then try again");
                    sp1.Close();
                    return;
                }
            }
            else
            {
                MessageBox.Show("Communication Failed，Please check the communication cable and serial port settings");
                sp1.Close();
                return;
            }

            #endregion

            #region 读取excel中的参数
            // The list is read only after the speed switch, so a failure here must send the 9600
            // setting back.
            System.Data.DataTable parameterSheet = ReadSheet1ofExcel(path);//调用数据读取函数读取EXCEL
            // Null when the list cannot be read; ReadSheet1ofExcel has shown why.
            if (parameterSheet == null)
            {
                // BaudRate sends at 38400 because sp1.BaudRate is left unchanged; the port is then
                // closed.
                BaudRate(9600);
                sp1.Close();
                return;
            }
            #endregion


            #region 上传数据

            string path_2;  

            // The backup workbook must already exist at this fixed path; its first worksheet is
            // overwritten from row 1.
            path_2 = "C:\\Siemens Drive\\V20 parameter backup.xlsx";

            Microsoft.Office.Interop.Excel.Application app = new Microsoft.Office.Interop.Excel.Application();  //定义应用程序集

            // With alerts off and the window hidden, Excel runs without prompts while the loop
            // below talks to the device.
            app.DisplayAlerts = false;//不显示Excel警告提醒
            app.Visible = false;     //不显示Excel窗口
            app.ScreenUpdating = true;


            Microsoft.Office.Interop.Excel.Workbook workbook;
            workbook = app.Workbooks.Open(path_2, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                Worksheet sheet1;
                sheet1 = workbook.Worksheets[1];//获取工作簿中第一个Sheet【Sheet1】



            // The last DataTable row is never read, because the bound is Rows.Count - 1; with 10
            // rows, indexes 0 to 8 are processed.
            for (int i = 0; (i < (parameterSheet.Rows.Count - 1)); i++)//读取读取parameterSheet参数
            {
                // Columns 0 to 3 are taken, in that order, as number, description, data type and
                // modify condition, each through ToString.
                parameterNumber[i] = parameterSheet.Rows[i][0].ToString();                          //1000列
                parameterDescription[i] = parameterSheet.Rows[i][1].ToString();
                parameterDataType[i] = parameterSheet.Rows[i][2].ToString();
                parameterModifyCondition[i] = parameterSheet.Rows[i][3].ToString();

                if ((parameterNumber[i] == null))
                {
                    i = parameterSheet.Rows.Count - 1;
                }
                else
                {


                    // The number must be one letter followed by decimal digits, since the
                    // constructor parses everything after the first character with Int32.Parse; a
                    // malformed or empty cell throws out of Upload_en.
                    CmdObject cmd_obj = new CmdObject(parameterNumber[i], parameterDescription[i], parameterDataType[i], parameterModifyCondition[i]);  //添加到parameter中

                    // Steps address the elements of one parameter in turn. Any outcome but code 0
                    // ends the loop by setting step to 255; an array that answers all 255 steps
                    // ends there.
                    for (int step = 0; step < 255; step++)
                    {
                        // Each gen_cmd call appends a new CmdPartition, so the send pair adds two
                        // parts per step. The reply is stored only on the second part, which is
                        // why replies sit at odd indexes.
                        uss_Sendata(cmd_obj.gen_cmd(step));   //产生了报文
                        ussReceive();
                        Thread.Sleep(20);
                        uss_Sendata(cmd_obj.gen_cmd(step));   //产生了报文
                        string resp = ussReceive();
                        cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].resp = resp;
                        string ret_str = "";
                        // Return codes: 0 value decoded, -1 reply too short or another error code, 1
                        // to 3 error replies by their code, 4 reply addresses a different
                        // parameter, index or step.
                        int ret = cmd_obj.resolve_resp(cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1], ref ret_str);

                        cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].ret = ret;
                        




                        // Code 4 gets one more attempt, built from the last part's fields, with a
                        // 200 ms pause in place of 20 ms. The concatenation is the same text
                        // CmdPartition.to_string builds before its check byte.
                        if (ret == 4)
                        {
                            // Runs exactly once, with p_i equal to 1.
                            for (int p_i = 1; p_i < 2; p_i++)
                            {
                                //build new message
                                string data = cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].header + cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].len + cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].addr + cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].mode + cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].param_id_str + cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].index + cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].step_str + cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].append + cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].tail;
                                data = GetBCCXorCode(data);
                                uss_Sendata(data);
                                ussReceive();
                                Thread.Sleep(200);
                                uss_Sendata(data);
                                cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].resp = ussReceive();

                                ret = cmd_obj.resolve_resp(cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1], ref ret_str);
                                cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].ret = ret;
                            }

                            // Still mismatched after the retry: the part is marked error001 with
                            // its step label, and the array ends.
                            if (ret == 4)
                            {
                                cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].resp_append = ret_str;
                                cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].param_value = "error001：parameters upload failed";
                                cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].para_numberWithStep = cmd_obj.para_number + "[" + step.ToString() + "]";
                                step = 255;
                            }
                        }



                        // Code 3 is the 04 error reply for the requested element. ret_str is still
                        // empty here, so the last part's value is blank, and cmd_parts[1] is
                        // relabelled with the bare number. A single-value parameter whose step 0
                        // succeeds and step 1 returns 04 is written as one row labelled P700
                        // rather than P700[0]. If code 3 comes at step 0, rows becomes 0 and no
                        // row is written.
                        if (ret == 3)  //每个参数阵列最后只显示一次参数，跳出循环
                        {
                            cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].resp_append = ret_str;
                            cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].param_value = ret_str;

                            cmd_obj.cmd_parts[1].para_numberWithStep = cmd_obj.para_number;

                            step = 255;
                        }
                        else if (ret == 2)
                        {
                            step = 255;
                        }
                        else if (ret == 1)
                        {
                            step = 255;
                        }
                        else if (ret == -1)
                        {
                            cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].resp_append = ret_str;
                            cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].param_value = "error002：parameters upload failed";
                            cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].para_numberWithStep = cmd_obj.para_number + "[" + step.ToString() + "]";
                            step = 255;
                        }
                        else if (ret == 0)
                        {
                            cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].resp_append = ret_str;
                            cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].param_value = ret_str;
                            cmd_obj.cmd_parts[cmd_obj.cmd_parts.Count - 1].para_numberWithStep = cmd_obj.para_number + "[" + step.ToString() + "]";
                        }

                    }

                    // Added once its step loop has ended, whatever the outcome.
                    para.Add(cmd_obj);

                }
            }



            // Counts the data rows written so far; row 1 holds the headers, so row j of a
            // parameter goes to sheet row index + j + 2.
            UInt32 index = 0;
            sheet1.Cells[1, 1] = "ParametersNumber";
            sheet1.Cells[1, 2] = "Explanation";
            sheet1.Cells[1, 3] = "DataType";
            sheet1.Cells[1, 4] = "ModifiableState";
            sheet1.Cells[1, 5] = "ParametersValue";

            for (int i_1 = 0; i_1 < para.Count; i_1++)
            {



                // Writes one row per step except the last, unless that one failed (code -1, or 4
                // after the retry) and holds the error, reading only the odd parts that carry
                // replies. Example: steps 0, 1 and 2 with step 2 ending the array give 6 parts and
                // 2 rows, taken from parts 1 and 3.
                int rows = ((int)para[i_1].cmd_parts.Count) / 2 - 1;
                // Failures with codes -1 and 4 keep their text in the last part, so that part gets
                // a row too.
                if (para[i_1].cmd_parts[para[i_1].cmd_parts.Count - 1].ret == -1 || para[i_1].cmd_parts[para[i_1].cmd_parts.Count - 1].ret == 4)
                {
                    rows++;
                }
                for (int j = 0; j < rows; j++)
                {
                    // Part 2j+1 carries the reply of step j; description, type and modify state
                    // repeat on every row of the parameter.
                    sheet1.Cells[index + j + 2, 1] = para[i_1].cmd_parts[2 * j + 1].para_numberWithStep;
                    sheet1.Cells[index + j + 2, 2] = para[i_1].desc;
                    sheet1.Cells[index + j + 2, 3] = para[i_1].data_type;
                    sheet1.Cells[index + j + 2, 4] = para[i_1].chg_state;

                    sheet1.Cells[index + j + 2, 5] = para[i_1].cmd_parts[2 * j + 1].param_value;
                }

                index += Convert.ToUInt32(rows);

            }


            // Saves over the backup workbook at path_2.
            workbook.Save();  //保存工作簿 

            sheet1 = null;  //不用对象，为其赋空集

            // Close, Quit and ReleaseComObject follow Save so that the hidden Excel instance ends;
            // errors from Close are ignored.
            if (app != null)                                       //不用EXCEL时应确保此时这些worksheet已经释放所以要赋空集
            {
                app.UserControl = false;
                if (workbook != null)
                {
                    try
                    {
                        workbook.Close(oMissing, oMissing, oMissing);
                        workbook = null;
                    }
                    catch
                    {
                    }
                }
            }
            app.Quit();//退出Excel,否则会有两个Excel程序残留在系统里,要手动用任务管理化强制关闭
            if (System.Runtime.InteropServices.Marshal.IsComObject(app))
            System.Runtime.InteropServices.Marshal.ReleaseComObject(app);



            //清空，调用清理内存,不清空会报错
            int generation = 0;
            // GC.Collect runs for the generation that app was in before the reference is cleared.
            generation = GC.GetGeneration(app);
            app = null;
            GC.Collect(generation);
            // Clears the shared oMissing for any later call on this instance.
            oMissing = null;

            #endregion

            #region 恢复p2010和p10
            // The restore runs at 38400. This is the same mode-2 frame with value 0000 as the
            // second probe, and only a reply with mode 1 to 3 lets the speed go back.
            string data0prorpr = "020C00200A0000000004000000";            //p2010
            data0prorpr = GetBCCXorCode(data0prorpr);
            string return0prrr = "";
            uss_Sendata(data0prorpr);
            ussReceive();
            Thread.Sleep(200);
            uss_Sendata(data0prorpr);
            return0prrr = ussReceive();
            if ((return0prrr != null))
            {
                if ("123".Contains(return0prrr.Substring(6, 1)))
                {
                    // The 9600 setting goes out at 38400, then the port reopens at 9600 for the
                    // last frame.
                    BaudRate(9600);
                    try                              //重置串口参数并打开串口
                    {
                        sp1.BaudRate = 9600;
                        sp1.Close();
                        sp1.Open();
                    }
                    catch
                    {
                        MessageBox.Show("It's failed to restore p2010, please restore manually");
                    }
                    if (!sp1.IsOpen)
                    {
                        sp1.Open();
                    }
                    // Writes back the value field saved from the first probe's reply, in the same
                    // frame sent after the switch to 38400.
                    string data0prpr1 = "020C00200A0000" + return0000.Substring(14, 4) + "04000000";          //p2010
                    data0prpr1 = GetBCCXorCode(data0prpr1);
                    string return0prpr0 = "";
                    uss_Sendata(data0prpr1);
                    ussReceive();
                    Thread.Sleep(200);
                    uss_Sendata(data0prpr1);
                    return0prpr0 = ussReceive();
                    if ((return0prpr0 != null))
                    {
                        if ("123".Contains(return0prpr0.Substring(6, 1)))
                        {
                            // Each outcome closes the port before its message box, and the message
                            // names the step that failed.
                            Thread.Sleep(200);
                            sp1.Close();
                            MessageBox.Show("upload complete");


                        }
                        else
                        {
                            Thread.Sleep(200);
                            sp1.Close();
                            MessageBox.Show("upload complete，It's failed to restore p10, please restore manually");

                        }
                    }
                    else
                    {
                        Thread.Sleep(200);
                        sp1.Close();
                        MessageBox.Show("upload complete，It's failed to restore p10, please restore manually");

                    }
                }
                else
                {
                    Thread.Sleep(200);
                    sp1.Close();
                    MessageBox.Show("upload complete，It's failed to restore p2010, please restore manually");
                }
            }
            else
            {
                Thread.Sleep(200);
                sp1.Close();
                MessageBox.Show("upload complete，It's failed to restore p2010, please restore manually");
            }
            #endregion

        }

        #region 通信速率转换函数
        /// <summary>
        /// 通信速率切换
        /// </summary>
        /// <param name="temp_baudrate">[2:9600,3:19200,4:38400,5:57600,6:76800,7:93750,8:115200]</param>
        public void BaudRate(int temp_baudrate)
        {
            // Maps a baud rate to a setting number, from 6 for 9600 up to 12 for 115200; any other
            // rate falls back to 6, the same as 9600. Example: 38400 gives 8, formatted as 08 and
            // padded to 0008.
            int temp_baudrate_SetPoint = 6;
            switch (temp_baudrate)
            {

                case 9600:
                    temp_baudrate_SetPoint = 6; break;
                case 19200:
                    temp_baudrate_SetPoint = 7; break;
                case 38400:
                    temp_baudrate_SetPoint = 8; break;
                case 57600:
                    temp_baudrate_SetPoint = 9; break;
                case 76800:
                    temp_baudrate_SetPoint = 10; break;
                case 93750:
                    temp_baudrate_SetPoint = 11; break;
                case 115200:
                    temp_baudrate_SetPoint = 12; break;

            }
            // The frame has mode 2, id 00A, index 80, step 00 and the padded setting as value; in
            // gen_cmd's numbering, index 80 with id 00A addresses number 2010. It goes out twice
            // through SendTestFrame, and no reply is read.
            string data00010 = "020C00200A8000" + temp_baudrate_SetPoint.ToString("X2").PadLeft(4, '0') + "04000000";
            SendTestFrame(data00010);
            SendTestFrame(data00010);
        }



        /// <summary>
        /// Opens sp1 if needed, sends the mode-1 probe, waits 500 ms, then sends the given frame
        /// with its check byte and reopens the port. Replies to either frame are not read here, and
        /// the reopen uses whatever BaudRate sp1 holds at that moment.
        /// </summary>
        public void SendTestFrame(string p2010_test)
        {
            if (!sp1.IsOpen)
            {
                sp1.Open();
            }
            string data0 = "020C00100A0000000004000000";  //0通道  p2031
            data0 = GetBCCXorCode(data0);
            uss_Sendata(data0);
            Thread.Sleep(500);
            string data00 = GetBCCXorCode(p2010_test);                 //p2010
            uss_Sendata(data00);
            sp1.Close();
            sp1.Open();
        }

        #endregion
          
        #region 上载EXCEL函数
        /// <summary>
        /// Reads the worksheet named sheet1 through the ACE OLE DB provider into a DataTable whose
        /// columns follow sheet order; the provider must be installed.
        /// </summary>
        public System.Data.DataTable ReadSheet1ofExcel(string filePath)
        {
            DataSet ds = null;
            OleDbConnection conn = null;

            //读取Excel
            try
            {

                string strConn;//连接EXCEL的字符串
                strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";" + "Extended Properties=Excel 12.0";
                //此连接可以操作.xls与.xlsx文件
                conn = new OleDbConnection(strConn);
                conn.Open();//打开EXCEL连接
                string strExcel = "";//定义EXCEL执行字符串
                OleDbDataAdapter myCommand = null;//定义
                // [sheet1$] addresses the whole worksheet named sheet1; a workbook without a sheet
                // of that name fails in Fill and leads to the message below.
                strExcel = "select * from [sheet1$]";//这句话的意思是将sheet1中的所有数据生成一个DataSet

                myCommand = new OleDbDataAdapter(strExcel, conn);

                ds = new DataSet();



                myCommand.Fill(ds, "sheet1");



            }
            catch (Exception ex)
            {
                // The error is shown here and the method goes on to return, so the caller sees
                // only the result.
                MessageBox.Show("Failed to get Excel data！failed reason：" + ex.Message, "message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                // The connection is closed whether Fill succeeded or threw.
                if (conn != null)
                {
                    conn.Close();//关闭EXCEL
                }
            }
            // When reading fails, null is returned after the message.
            return ds == null ? null : ds.Tables["sheet1"];
        }
        #endregion

        #region WriteExcel

        //define the WriteExcell to write the very question sets into the excell 
        private void WriteExcel(string[] result, int n, int m)//写入EXCEL
        {
            // Writes result[0] to result[n-1] into column m, rows 1 to n, of the first sheet of a
            // workbook at a fixed path. It then saves and shuts Excel down the same way Upload_en
            // does. Example: n = 3, m = 2 fills B1 to B3; the file must exist and n must not
            // exceed result's length.
            string path_1;

            path_1 = "C:\\Users\\user\\Desktop\\handover_20200812\\test.xlsx";

            Microsoft.Office.Interop.Excel.Application app = new Microsoft.Office.Interop.Excel.Application();  //定义应用程序集           
            app.DisplayAlerts = false;//不显示Excel警告提醒
            app.Visible = false;     //不显示Excel窗口
            app.ScreenUpdating = true;

            //Create the Outer cells
            Microsoft.Office.Interop.Excel.Workbook workbook;
            workbook = app.Workbooks.Open(path_1, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);





            Worksheet sheet1;
            sheet1 = workbook.Worksheets[1];//获取工作簿中第一个Sheet【Sheet1】



            // Excel cells are 1-based, hence num + 1.
            for (int num = 0; num < n; num++)
                sheet1.Cells[num + 1, m] = result[num];



            workbook.Save();  //保存工作簿 

            sheet1 = null;  //不用对象，为其赋空集

            if (app != null)                                       //不用EXCEL时应确保此时这些worksheet已经释放所以要赋空集
            {
                app.UserControl = false;
                if (workbook != null)
                {
                    try
                    {
                        workbook.Close(oMissing, oMissing, oMissing);
                        workbook = null;
                    }
                    catch
                    {

                    }
                }
            }
            app.Quit();//退出Excel,否则会有两个Excel程序残留在系统里,要手动用任务管理化强制关闭
            if (System.Runtime.InteropServices.Marshal.IsComObject(app))
            System.Runtime.InteropServices.Marshal.ReleaseComObject(app);

            //清空，调用清理内存,不清空会报错
            int generation = 0;
            generation = GC.GetGeneration(app);
            app = null;
            GC.Collect(generation);
            oMissing = null;

        }


        #endregion

        #region 串口函数

        #region 串口写函数
        /// <summary>
        /// Turns a hex string into bytes and writes them to sp1. Regex ".." cuts the text into
        /// two-character pieces, so an odd trailing character is dropped, and each piece becomes
        /// one byte. Example: "020C" sends 0x02 and 0x0C. A piece that is not hex makes
        /// Convert.ToInt32 throw out of the method.
        /// </summary>
        public void uss_Sendata(string senddata)
        {
            string senddata1 = string.Join(" ", Regex.Matches(senddata, "..").Cast<Match>().ToList()); //连接每个Match对象，每两个组成一个字符串

            senddata1.Replace("0X", "").Replace('，', ' ').Replace(',', ' ').Trim();//分割字符串数组，空格分割
            string[] newstrSpilt = senddata1.Split(new char[] { ' ' });
            // The buffer and the write count are both half the input length, so a frame of n hex
            // characters sends n/2 bytes.
            byte[] hexdata = new byte[senddata.Length / 2];
            int vi = 0;
            for (int j = 0; j < (senddata.Length / 2); j++)
            {

                int num = 0;
                // Empty pieces are skipped without advancing vi.
                if (newstrSpilt[j] == "")
                {

                }
                else
                {
                    //将字符串转化为int型数组
                    num = Convert.ToInt32(newstrSpilt[j], 16);//本行
                    // Two hex digits are at most 255, so this byte conversion succeeds for any hex
                    // pair.
                    try
                    {
                        //将int型数组中的数据转化到byte数组中
                        hexdata[vi] = Convert.ToByte(num);
                    }
                    catch (System.Exception)
                    {

                        MessageBox.Show("Error_x");
                        return;
                    }

                    vi++;
                }
            }
            try
            {
                 // A failed write shows a message and returns normally; the caller then reads as
                 // usual and gets no reply or one that belongs to something else.
                 sp1.Write(hexdata, 0, senddata.Length / 2);
            }
            catch
            {  
                MessageBox.Show("fail to send data, Please check the communication cable and serial port settings");

            } 
        }
        #endregion

        #region 串口读函数
        /// <summary>
        /// Returns all bytes that arrive within 50 ms as an uppercase hex string, or null if the
        /// read throws or fewer than two bytes arrive. A reply that is still arriving is cut
        /// short, which resolve_resp sees as a short frame.
        /// </summary>
        public string ussReceive()       //返回处理显示用字符串,没有将处理后的数据写到Excel中
        {
            //** 从串口接收报文 **
            Thread.Sleep(50);

            if (Type.GetType("Mono.Runtime") == null) // Mono does not implement this setter; nothing here handles DataReceived
            sp1.ReceivedBytesThreshold = Math.Max(1, sp1.BytesToRead);
            sp1.ReadTimeout = 3000;
            string Data = "";
            string strData = "";
            Int32 Length = 0;
            // The buffer is sized to the bytes already waiting after the 50 ms pause, so only
            // those are read; with none, the length check below returns null.
            byte[] buf = new byte[sp1.BytesToRead];
            try
            {
                sp1.Read(buf, 0, buf.Length);
            }
            catch { return null; }

            // Indexing bytes 0 and 1 requires at least two bytes to have arrived; fewer is no reply.
            if (buf.Length < 2)
            {
                return null;
            }
            Length = Convert.ToInt32(buf[1].ToString("X2"), 16);
            // Each byte becomes two uppercase hex digits, so character 2k of the result starts
            // byte k; resolve_resp's offsets count in these characters.
            strData += buf[0].ToString("X2");
            strData += buf[1].ToString("X2");
            for (int i = 2; i < buf.Length; i++)
            {
                strData += buf[i].ToString("X2");
            }
            Data = strData.ToString();
            return Data;
        }
        #endregion

        #endregion

        #region Util
        /// <summary>
        /// XOR校验码
        /// </summary>
        /// <param name="noBCCdata">需要被校验的源数据转为字符型,中间的数据为两位，并且两位之间没有空格,此代码位于发送之前</param>    
        /// <returns>返回结果必须为字符型，其中命令删除上一行的空格部分</returns>
        public string GetBCCXorCode(string noBCCdata)//xor校验，取消单数变双数写"0" + k.ToString("X2")
        {
            // The second byte of the frame is read as its length len, and bytes 0 to len, that is
            // len + 1 bytes, are XORed into the check byte. Frames from gen_cmd carry length 0C
            // with 13 bytes or 0E with 15 bytes before the check, so the whole frame is covered.
            // The text must hold at least 2*(len+1) hex characters, or Substring throws.
            byte BCC = 0x00;

            //** 按位异或计算BCC校验码，并将其保存到一新的字符串的末尾返回 **
            string BCCNew;
            string BCCArray = noBCCdata;
            int len = Convert.ToInt32(BCCArray.Substring(2, 2), 16);
            byte[] stringByte;
            string stringByteBCC;
            stringByte = new byte[len + 1];
            stringByteBCC = "";

            for (int j = 0; j < len + 1; j++)
            {
                stringByte[j] = Convert.ToByte(BCCArray.Substring(j * 2, 2), 16);
            }
            for (int k = 0; k < len + 1; k++)
            {
                BCC ^= stringByte[k];
            }
            // Formatted as two uppercase hex digits and appended to the input unchanged.
            stringByteBCC = BCC.ToString("X2");
            BCCNew = BCCArray + stringByteBCC;
            return BCCNew;
        }
        #endregion
    }

    /// <summary>
    /// Connector and binector prefixes looked for in a parameter description; None is returned when
    /// no prefix occurs.
    /// </summary>
    public class param_flag
    {
        public static readonly string None = "";
        public static readonly string ConnectorOutput = "CO:";
        public static readonly string BinectorOutput = "BO:";
        public static readonly string ConnectorInput = "CI:";
        public static readonly string COBO = "CO/BO:";
        public static readonly string BinectorInput = "BI:";

        /// <summary>
        /// Order matters, because get_flag_from_conf returns the first entry found. Any description
        /// containing CO/BO: also contains BO:, which is checked earlier, so that search never
        /// yields COBO; resolve_resp formats BinectorOutput and COBO alike.
        /// </summary>
        public static readonly List<string> Flags = new List<string> { ConnectorOutput, BinectorOutput, ConnectorInput, COBO, BinectorInput };
    }

    public class Util
    {
        /// <summary>
        /// Returns the first Flags entry found anywhere in desc, matched case-sensitively, else
        /// param_flag.None. Example: a description containing CI: and no earlier prefix yields
        /// ConnectorInput.
        /// </summary>
        public static string get_flag_from_conf(string desc)
        {
            foreach (string item in param_flag.Flags)
            {
                if (desc.Contains(item))
                {
                    return item;
                }
            }
            return param_flag.None;
        }


        /// <summary>
        /// XOR校验码
        /// </summary>
        /// <param name="noBCCdata">需要被校验的源数据转为字符型,中间的数据为两位，并且两位之间没有空格,此代码位于发送之前</param>    
        /// <returns>返回结果必须为字符型，其中命令删除上一行的空格部分</returns>
        public static string GetBCCXorCode(string noBCCdata)//xor校验，取消单数变双数写"0" + k.ToString("X2")
        {
            // Static twin of the instance GetBCCXorCode with the same steps.
            // CmdPartition.to_string uses this one, so frames from gen_cmd get their check byte
            // the same way as the probe frames.
            byte BCC = 0x00;

            //** 按位异或计算BCC校验码，并将其保存到一新的字符串的末尾返回 **
            string BCCNew;
            string BCCArray = noBCCdata;
            int len = Convert.ToInt32(BCCArray.Substring(2, 2), 16);
            byte[] stringByte;
            string stringByteBCC;
            stringByte = new byte[len + 1];
            stringByteBCC = "";

            for (int j = 0; j < len + 1; j++)
            {
                stringByte[j] = Convert.ToByte(BCCArray.Substring(j * 2, 2), 16);
            }
            for (int k = 0; k < len + 1; k++)
            {
                BCC ^= stringByte[k];
            }
            stringByteBCC = BCC.ToString("X2");
            BCCNew = BCCArray + stringByteBCC;
            return BCCNew;
        }
    }

    /// <summary>
    /// One request frame split into its fields, plus what came back for it: the raw reply, the
    /// resolve_resp code, and the value and label that Upload_en writes to the sheet.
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

        /// <summary>
        /// resp is the uppercase hex text from ussReceive, or null when no reply arrived.
        /// </summary>
        public string resp;
        public string resp_append;
        public int ret;

        public string param_value;

        public string para_numberWithStep;

        /// <summary>
        /// Joins the fields in frame order and appends the check byte. Example: 02, 0C, 00, 1, 2BC,
        /// 00, 00, 0000 and 04000000 give 26 characters, 13 bytes, before the check.
        /// </summary>
        public string to_string()
        {
            string msg = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", header, len, addr, mode, param_id_str, index, step_str, append, tail);
            msg = Util.GetBCCXorCode(msg);
            return msg;
        }
    }

    /// <summary>
    /// One parameter from the list with its description flag and data type. gen_cmd adds a
    /// CmdPartition per call, and resolve_resp decodes replies using flag, data_type and
    /// param_no_id.
    /// </summary>
    public class CmdObject
    {
        public string para_number;
        public string param_type;
        public int param_no_id;
        public string desc;
        public string flag;
        public string data_type;
        public string chg_state;
        public flag_chg_state chg_state_flag;
        public List<CmdPartition> cmd_parts = new List<CmdPartition>();
        public List<string> param_values;
        public List<string> para_numberWithSteps;

        public converter_type con_type;
        public List<string> converter_list;
        public CmdObject(string param_no, string desc, string dtype, string state)
        {
            // param_type is the first character and param_no_id the decimal number after it, so
            // P700 gives P and 700; data_type is upper-cased so later comparisons ignore case.
            this.para_number = param_no;
            this.param_type = param_no.Substring(0, 1);
            this.param_no_id = Int32.Parse(param_no.Substring(1));
            this.desc = desc;
            this.flag = Util.get_flag_from_conf(desc);
            this.data_type = dtype.ToUpper();
            this.chg_state = state;

            // The modify condition is split at commas and each token parsed case-insensitively
            // into flag_chg_state. While chg_state_flag still equals None the token's value is
            // assigned, after that it is OR'd in; a token that fails to parse contributes the
            // enum's default value.
            string[] states = state.Split(',');
            foreach (var item in states)
            {
                flag_chg_state tmp;
                flag_chg_state.TryParse(item, true, out tmp);
                if (chg_state_flag == flag_chg_state.None)
                {
                    chg_state_flag = tmp;
                }
                else
                {
                    chg_state_flag = chg_state_flag | tmp;
                }
            }




        }


        /// <summary>
        /// Builds the read frame for one element and records it in cmd_parts. The 16-bit types I16,
        /// U16 and U8 use length 0C and a 4-character value field, other types 0E and 8 characters.
        /// The number is split into 2000-wide blocks: the offset within the block becomes the id
        /// and the block selects the index byte. Example: 2010 lies in 2000 to 3999, giving id 10,
        /// written 00A, and index 80.
        /// </summary>
        public string gen_cmd(int step)
        {
            string header = "02";
            string len = "0E";
            string append = "00000000";
            if (data_type == "I16" || data_type == "U16" || data_type == "U8")
            {
                len = "0C";
                append = "0000";
            }
            string addr = "00";
            string mode = "1";
            int id = param_no_id;
            string param_id_str = "";
            string index = "00";


            // Numbers from 32000 to 59999 and from 62000 up reach the throw below; 60000 to 61999
            // use index 74.
            if (param_no_id < 2000)
            {
                id = param_no_id;
                index = "00";
            }
            else if (2000 <= param_no_id && param_no_id < 4000)
            {
                id = param_no_id - 2000;
                index = "80";
            }
            else if (4000 <= param_no_id && param_no_id < 6000)
            {
                id = param_no_id - 4000;
                index = "10";
            }
            else if (6000 <= param_no_id && param_no_id < 8000)
            {
                id = param_no_id - 6000;
                index = "90";
            }
            else if (8000 <= param_no_id && param_no_id < 10000)
            {
                id = param_no_id - 8000;
                index = "20";
            }
            else if (10000 <= param_no_id && param_no_id < 12000)
            {
                id = param_no_id - 10000;
                index = "A0";
            }
            else if (12000 <= param_no_id && param_no_id < 14000)
            {
                id = param_no_id - 12000;
                index = "30";
            }
            else if (14000 <= param_no_id && param_no_id < 16000)
            {
                id = param_no_id - 14000;
                index = "B0";
            }
            else if (16000 <= param_no_id && param_no_id < 18000)
            {
                id = param_no_id - 16000;
                index = "40";
            }
            else if (18000 <= param_no_id && param_no_id < 20000)
            {
                id = param_no_id - 18000;
                index = "C0";
            }
            else if (20000 <= param_no_id && param_no_id < 22000)
            {
                id = param_no_id - 20000;
                index = "50";
            }
            else if (22000 <= param_no_id && param_no_id < 24000)
            {
                id = param_no_id - 22000;
                index = "D0";
            }
            else if (24000 <= param_no_id && param_no_id < 26000)
            {
                id = param_no_id - 24000;
                index = "60";
            }
            else if (26000 <= param_no_id && param_no_id < 28000)
            {
                id = param_no_id - 26000;
                index = "E0";
            }
            else if (28000 <= param_no_id && param_no_id < 30000)
            {
                id = param_no_id - 28000;
                index = "70";
            }
            else if (30000 <= param_no_id && param_no_id < 32000)
            {
                id = param_no_id - 30000;
                index = "F0";
            }
            else if (60000 <= param_no_id && param_no_id < 62000)
            {
                id = param_no_id - 60000;
                index = "74";
            }
            else
            {
                throw new Exception("unknown param no");
            }

            // X2 gives at least two hex digits and PadLeft makes three; offsets up to 1999 are at
            // most 7CF, so the id field always has three characters. Example: 700 becomes 2BC.
            param_id_str = id.ToString("X2").PadLeft(3, '0');
            // Steps 0 to 254 from Upload_en always give two characters.
            string step_str = step.ToString("X2").PadLeft(2, '0');

            string tail = "04000000";

            CmdPartition cmd_part = new CmdPartition();

            cmd_part.header = header;
            cmd_part.len = len;
            cmd_part.addr = addr;
            cmd_part.mode = mode;
            cmd_part.param_id_str = param_id_str;
            cmd_part.index = index;
            cmd_part.step_str = step_str;
            cmd_part.append = append;
            cmd_part.tail = tail;

            // The part is stored before returning, so calling gen_cmd twice for one step leaves
            // two parts.
            cmd_parts.Add(cmd_part);

            return cmd_part.to_string();
        }



        /// <summary>
        /// Reads hex pairs as bytes and reverses them before BitConverter.ToSingle, so the first
        /// pair is the most significant byte on a little-endian host. Example: 3F800000 gives 1.
        /// Fewer than four pairs throws, and the result text uses the current culture.
        /// </summary>
        public string floatToString(string inputValue1)
        {
            string resultString = "";//设立变量用于字符串         
            MatchCollection mc = Regex.Matches(inputValue1, @"[0-9A-Fa-f]{2}");//考虑两位一组形成转换数组
            byte[] s = new byte[mc.Count];
            for (int i = 0; i < s.Length; i++)
                s[i] = byte.Parse(mc[i].Value, System.Globalization.NumberStyles.AllowHexSpecifier);//将字符串变为数组
            resultString = (BitConverter.ToSingle(s.Reverse().ToArray(), 0)).ToString();//对数组中的值逐个转换
            return resultString;
        }

        /// <summary>
        /// Formats an 8-character value: characters 0 to 3 are a parameter number and 6 to 7 an
        /// index, both read as hex, while 4 to 5 are not used. 0000 and 0001 in the first four come
        /// back as they are. Example: 003F0002 gives r63[2]. Input shorter than eight characters,
        /// such as a 4-character field from a 16-bit type, makes Substring throw.
        /// </summary>
        public string bicoToString(string inputValue2)   //此代码用于转换BICO参数：r3.2[1]格式
        {
            string resultString = "error";//设立变量用于字符串
            string pooi = inputValue2.Substring(0, 4);
            string poi = inputValue2.Substring(4, 2);
            string poii = inputValue2.Substring(6, 2);
            if (pooi == "0000")
            {
                resultString = "0000";
            }
            else if (pooi == "0001")
            {
                resultString = "0001";
            }
            else
            {
                resultString = "r" + Convert.ToInt32(pooi, 16).ToString() + "[" + Convert.ToInt32(poii, 16).ToString() + "]";
            }
            return resultString;
        }







        /// <summary>
        /// Checks that a reply echoes its request and decodes the value field by flag and data
        /// type. ret is written only on the decoding path, so with any other code the caller keeps
        /// its own initial string.
        /// </summary>
        public int resolve_resp(CmdPartition part, ref string ret)
        {
            // No reply (null) or a short one is -1.
            if (part.resp == null || part.resp.Length < 14 + part.append.Length)
            {
                return -1;
            }

            // Fields sit at the offsets gen_cmd used: the mode is one character at 6, the id three
            // at 7, the index at 10, the step at 12, and the value field starts at 14. The length
            // check above therefore asks for 18 characters for a 16-bit type.
            string header = part.resp.Substring(0, 2);
            string len = part.resp.Substring(2, 2);
            string addr = part.resp.Substring(4, 2);
            string mode = part.resp.Substring(6, 1);
            string param_id_str = part.resp.Substring(7, 3);
            string index = part.resp.Substring(10, 2);
            string step_str = part.resp.Substring(12, 2);

            string data;
            int result = 0;

            //post checking
            if (mode == "7")
            {
                // The id, index and step of the error reply must match the request; only then is
                // the error code read from characters 16 and 17, the second byte of the value
                // field.
                if (param_id_str + index + step_str == part.param_id_str + part.index + part.step_str)
                {
                    data = part.resp.Substring(16, 2);
                    if (data == "00")
                    {
                        data = "no parameter number";
                        result = 1;
                    }
                    else if (data == "03")
                    {
                        result = 2;
                    }
                    else if (data == "04")
                    {
                        result = 3;
                    }
                    else
                    {
                        // Any other error code is a failed read.
                        result = -1;
                    }
                }
                else
                {
                    result = 4;
                }
            }
            else if (param_id_str + index + step_str != part.param_id_str + part.index + part.step_str)
            {
                // A value reply must echo the request as well; else it answers another one.
                result = 4;
            }
            else
            {
                // The value field is taken with the width the request used, 4 or 8 characters.
                data = part.resp.Substring(14, part.append.Length);

                // BI and CI flags take precedence over the data type and go through bicoToString.
                if (flag == param_flag.BinectorInput || flag == param_flag.ConnectorInput)
                {
                    ret = bicoToString(data);
                }
                else if (data_type == "U32")
                {
                    if (flag == param_flag.BinectorOutput || flag == param_flag.COBO)
                    {
                        // Raw hex with a Hex suffix, such as 0000000FHex; other U32 values become
                        // unsigned decimal.
                        ret = data + "Hex";
                    }
                    else
                        ret = Convert.ToUInt32(data, 16).ToString();

                }
                else if (data_type == "U16")
                {
                    // 2089 is compared with the full number, not the block offset sent in the
                    // frame.
                    if (flag == param_flag.BinectorOutput || flag == param_flag.COBO || param_no_id == 2089)
                    {
                        ret = data + "Hex";
                    }
                    else
                        ret = Convert.ToUInt16(data, 16).ToString();
                }
                else if (data_type == "U8")
                {
                    if (flag == param_flag.BinectorOutput || flag == param_flag.COBO)
                    {
                        ret = data + "Hex";
                    }
                    else
                        ret = Convert.ToUInt16(data, 16).ToString();
                }
                else if (data_type == "I16")
                {
                    if (param_no_id == 2050)
                    {
                        ret = data + "Hex";
                    }
                    else
                        ret = Convert.ToInt16(data, 16).ToString();
                }
                else if (data_type == "I32")
                {
                    if (param_no_id == 2060)
                    {
                        ret = data + "Hex";
                    }
                    else
                        ret = Convert.ToInt32(data, 16).ToString();
                }
                else if (data_type == "FLOAT")
                {
                    ret = floatToString(data);
                }
                else
                {
                    // An unlisted type still returns code 0, so Upload_en stores this text as the
                    // parameter's value.
                    ret = "error:data processing error";

                }
            }
            return result;
        }
    }
}
