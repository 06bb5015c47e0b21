/*
 * Reads every parameter in an Excel list from a drive over a serial link and writes the values
 * into a backup workbook. Upload_cn switches the drive and the port to 38400 baud, checks that the
 * drive answers, and loads the list through ReadSheet1ofExcel. Each row becomes a CmdObject: its
 * gen_cmd frames go out through uss_Sendata, and resolve_resp decodes the replies read by
 * ussReceive, one array index after another until a reply ends the walk. Every request and reply
 * is kept as a CmdPartition, and these are later written as sheet rows through Excel interop
 * before the drive goes back to 9600 baud. All frames are hex strings closed by the XOR check byte
 * from GetBCCXorCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.IO;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using System.Windows.Forms;

using Excel = Microsoft.Office.Interop.Excel;
using System.Data;
using System.Threading;

namespace G120XA_Parameter_Upload_en
{
    /// <summary>
    /// Holds the single serial port and the list of read parameters; Upload_cn clears the list when
    /// it starts and fills it again.
    /// </summary>
    public class G120XA_Upload_en
    {
        /// <summary>
        /// Sheet columns are copied here by row index, so a list row past index 1499 falls outside
        /// these arrays.
        /// </summary>
        private string[] parameterNumber = new string[1500]; //参数编号
        private string[] parameterDescription = new string[1500];//参数描述
        private string[] parameterDataType = new string[1500];//数据类型
        private string[] parameterModifyCondition = new string[1500];//修改状态
        private string[] converter_type_str = new string[1500];//变频器类型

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
        byte[] rectemp = new byte[20];

        /// <summary>
        /// Holds one CmdObject per list row, filled by the read loop and walked again to write the
        /// workbook.
        /// </summary>
        private List<CmdObject> para = new List<CmdObject>();

        

        /// <summary>
        /// Shared by every send and receive method: Upload_cn sets its options, while
        /// SendRawCommand and the final close change whether it is open.
        /// </summary>
        SerialPort sp1 = new SerialPort();
        /// <summary>
        /// Passed as the optional arguments of Workbook.Close.
        /// </summary>
        object oMissing = System.Reflection.Missing.Value;
        // 上传
        public void Upload_cn(string port_name)
        {

            // The list is looked up in the parent of the current working directory, which need not
            // be the executable's folder.
            DirectoryInfo di_cd = Directory.GetParent(System.Environment.CurrentDirectory);

            //修改参数表名称时需要修改此字符串名称
            string filename = "G120XA parameter list-202008_V1.03En.xlsx";

            // path must be set here, before ReadSheet1ofExcel is called below.
            path = Path.Combine(di_cd.FullName, filename);


            // Cleared so that a second run does not write the rows of an earlier one.
            para.Clear();
            
            // The port starts at 9600 baud, 8 data bits, even parity and one stop bit, with 3000
            // ms read and write timeouts.
            sp1.PortName = port_name;   //定义端口号
            sp1.BaudRate = 9600;//波特率
            sp1.Parity = Parity.Even;//偶校验
            sp1.StopBits = StopBits.One;//一位停止位
            sp1.DataBits = 8;//8位数据位
            sp1.DtrEnable = true;
            sp1.RtsEnable = true;
            sp1.WriteTimeout = 3000;    //延时3000ms
            sp1.ReadTimeout = 3000;     

            // The rate-change frame goes out twice while the port is still at 9600. Only after
            // that is the port reopened at 38400, so the drive is told first and the port follows.
            BaudRate(38400);
            BaudRate(38400);
            try
            {
                sp1.Close();
                sp1.BaudRate = 38400;
                sp1.Open();
            }
            catch 
            {
                MessageBox.Show("Open serial port failed！");
            } 


            // A failed open was already reported above; this test stops the upload in that case.
            if (false == sp1.IsOpen)
            {
                MessageBox.Show("please open the serial port", "Error");
            }
            else
            {
                // A fixed probe frame; GetBCCXorCode appends its check byte before it is sent.
                string sendData = "021002100A000000000400000000000000";
                sendData = GetBCCXorCode(sendData);
                string recData = "";
                // As everywhere in this file, the frame is sent and the first reply is read and
                // dropped. After a pause the frame is sent again, and only the second reply is
                // kept.
                uss_Sendata(sendData);
                ussReceive();
                Thread.Sleep(50);
                uss_Sendata(sendData);
                recData = ussReceive();
                // Character 6 of the reply hex is the high digit of its fourth byte, the same mode
                // digit resolve_resp reads. A null reply, or any mode other than 1, 2 or 3, counts
                // as no contact.
                if ((null != recData) && ("123".Contains(recData.Substring(6, 1))))
                {
                    MessageBox.Show("Communication Successful，starting uploading.It takes about 16 minutes, please waiting");
                }
                else
                {
                    MessageBox.Show("Communication Failed，Please check the communication cable and serial port settings");
                    // A drive that took the 38400 above goes back to 9600.
                    BaudRate(9600);
                    sp1.Close();
                    return;
                }

                DataTable dt = ReadSheet1ofExcel(path);
                // Null when the list cannot be read; ReadSheet1ofExcel has shown why.
                if (dt == null)
                {
                    BaudRate(9600);
                    sp1.Close();
                    return;
                }


                // The backup workbook must already exist at this fixed path, because
                // Workbooks.Open opens it and does not create it.
                string savePath = "C:\\Siemens Drive\\G120XA parameter backup.xlsx";//保存路径
                Excel.Application execl_book_app = new Excel.Application();
                execl_book_app.DisplayAlerts = false;
                execl_book_app.Visible = false;
                execl_book_app.ScreenUpdating = true;
                Excel.Workbook excel_book_workbooks = execl_book_app.Workbooks.Open(savePath, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing);
                Excel.Worksheet execl_book_worksheet = excel_book_workbooks.Worksheets[1];


                
                // Reads every table row except the last. Columns 0 to 4 hold number, description,
                // data type, change state and converter type, and the CmdObject constructor parses
                // the number.
                for (int i = 0; i < dt.Rows.Count - 1; i++)
                {
                    parameterNumber[i] = dt.Rows[i][0].ToString();
                    parameterDescription[i] = dt.Rows[i][1].ToString();
                    parameterDataType[i] = dt.Rows[i][2].ToString();
                    parameterModifyCondition[i] = dt.Rows[i][3].ToString();
                    converter_type_str[i] = dt.Rows[i][4].ToString();
                    CmdObject read_cmd = new CmdObject(parameterNumber[i], parameterDescription[i], parameterDataType[i], parameterModifyCondition[i], converter_type_str[i]);
                    
                    // j is the array index. The walk goes on only while resolve_resp returns 0,
                    // and every other status handled below sets j to 255 to end it. Each pass adds
                    // two parts through gen_cmd, and only the second, at an odd position, receives
                    // the reply.
                    for (int j = 0; j < 255; j++)
                    {
                        //数据写入一次（波特率为38400）
                        uss_Sendata(read_cmd.gen_cmd(j));
                        ussReceive();
                        Thread.Sleep(20);
                        uss_Sendata(read_cmd.gen_cmd(j));
                        string resp_part = ussReceive();
                        // The reply is stored on the last part, which is the one made by the
                        // second gen_cmd call.
                        read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].resp = resp_part;
                        string restr = "";
                        int ret = read_cmd.resolve_resp(read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1], ref restr);
                        read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].ret = ret;
                        //参数是数组参数，多个帧的情况下，发送一条命令后，需要等待再发送，不然会出现数组参数报错
                        if (ret == 4)
                        {
                            // Runs once. It rebuilds the same request from the stored last part,
                            // adds the check byte and repeats the send pair with a 200 ms pause,
                            // without adding a new part.
                            for (int index = 1; index < 2; index++)
                            {
                                // Joins the same fields as CmdPartition.to_string, before the
                                // check byte is added.
                                string cmdPart2 = read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].header + read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].len + read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].addr + read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].mode + read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].param_id_str + read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].index + read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].step_str + read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].append + read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].tail;
                                cmdPart2 = GetBCCXorCode(cmdPart2);

                                uss_Sendata(cmdPart2);
                                ussReceive();
                                Thread.Sleep(200);
                                uss_Sendata(cmdPart2);
                                read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].resp = ussReceive();
                                ret = read_cmd.resolve_resp(read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1], ref restr);
                                read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].ret = ret;
                            }
                            // If the reply still answers another request after the retry, the
                            // error text goes on the part so that the row pass writes it.
                            if (ret == 4)
                            { 
                                read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].resp_append = restr;
                                read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].param_value = "error001：parameters upload failed";
                                read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].para_numberWithStep = read_cmd.para_number + "[" + j.ToString() + "]";
                                // Setting j to 255 fails the loop test, so no further index of
                                // this parameter is requested.
                                j = 255;
                            }
                        }
                        // Status 3 stores restr as the value but labels part 1, the reply to index
                        // 0, with the bare parameter number, and then ends the walk.
                        if (ret == 3)
                        {
                            //结果解析
                            read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].resp_append = restr;
                            read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].param_value = restr;
                            read_cmd.cmd_parts[1].para_numberWithStep = read_cmd.para_number;
                            j = 255;
                        }
                        else if (ret == 2)
                        {
                            j = 255;
                        }
                        else if (ret == 1)
                        {
                            //invalid param id
                            //note this parameter cannot be uploaded
                            j = 255;
                        }
                        else if (ret == -1)
                        {
                            read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].resp_append = restr;
                            read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].param_value = "error002：parameters upload failed"; //通讯串任何带应答帧
                            read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].para_numberWithStep = read_cmd.para_number + "[" + j.ToString() + "]";
                            j = 255;
                        }
                        else if (ret == 0)
                        {
                            read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].resp_append = restr;
                            read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].param_value = restr;
                            read_cmd.cmd_parts[read_cmd.cmd_parts.Count - 1].para_numberWithStep = read_cmd.para_number + "[" + j.ToString() + "]";
                        }
                    }
                    // The object is kept even when its first step failed; the row count below
                    // decides what gets written.
                    para.Add(read_cmd); //将参数添加到列表
                }


                // Counts the data rows written so far; sheet row 1 holds the headers, so data
                // starts at excel_line + 2.
                uint excel_line = 0;
                
                execl_book_worksheet.Cells[1, 1] = "ParametersNumber";
                execl_book_worksheet.Cells[1, 2] = "Explanation";
                execl_book_worksheet.Cells[1, 3] = "DataType";
                execl_book_worksheet.Cells[1, 4] = "ModifiableState";
                execl_book_worksheet.Cells[1, 5] = "ParametersValue";

                for (int i = 0; i < para.Count; i++)
                {
                    // Two parts per step, and the final step that ended the walk is dropped
                    // unless it failed (status -1, or 4 after the retry), so its error gets a row.
                    // Example: indices 0 to 2 read, index 3 rejected, 8 parts, 8 / 2 - 1 = 3 rows.
                    int rows = (para[i].cmd_parts.Count) / 2 - 1;
                    if (para[i].cmd_parts[para[i].cmd_parts.Count - 1].ret == -1 || para[i].cmd_parts[para[i].cmd_parts.Count - 1].ret == 4)
                    {
                        rows++;
                    }
                    for (int j = 0; j < rows; j++)
                    {
                        // Row parts sit at odd positions 1, 3, 5, one per step. Example: with
                        // excel_line 4 and j 0, the row goes to sheet row 6.
                        execl_book_worksheet.Cells[excel_line + j + 2, 1] = para[i].cmd_parts[2 * j + 1].para_numberWithStep;
                        execl_book_worksheet.Cells[excel_line + j + 2, 2] = para[i].desc;
                        execl_book_worksheet.Cells[excel_line + j + 2, 3] = para[i].data_type;
                        execl_book_worksheet.Cells[excel_line + j + 2, 4] = para[i].chg_state;
                        execl_book_worksheet.Cells[excel_line + j + 2, 5] = para[i].cmd_parts[2 * j + 1].param_value;
                    }
                    excel_line = excel_line + Convert.ToUInt32(rows);
                }
                // Saves in place, then releases Excel: it closes the workbook, quits the
                // application, releases the COM reference and collects that object's generation.
                excel_book_workbooks.Save();
                execl_book_worksheet = null;
                if (execl_book_app != null)
                {
                    execl_book_app.UserControl = false;
                    if (excel_book_workbooks != null)
                    {
                        try
                        {
                            // Close errors are swallowed so that Quit and the COM release below
                            // still run.
                            excel_book_workbooks.Close(oMissing, oMissing, oMissing);
                            excel_book_workbooks = null;
                        }
                        catch
                        {
                        }
                    }
                }
                execl_book_app.Quit();
                if (System.Runtime.InteropServices.Marshal.IsComObject(execl_book_app))
                System.Runtime.InteropServices.Marshal.ReleaseComObject(execl_book_app);
                var generation = 0;
                generation = System.GC.GetGeneration(execl_book_app);
                execl_book_app = null;
                System.GC.Collect(generation);
                oMissing = null;
                // Both change frames go out at 38400, the rate the port still uses, and the port
                // is closed after them.
                BaudRate(9600);
                System.Threading.Thread.Sleep(200);
                BaudRate(9600);
                sp1.Close();

                MessageBox.Show("upload complete");
            }
        }
        
        //修改通讯波特率
        public void BaudRate(int temp_baudrate)
        {
            // Maps a rate to the drive's code, from 9600 as 6 up to 115200 as 12; any other rate
            // falls back to 6. The code is written as four hex digits, for example 38400 gives 8
            // and "0008", inside a fixed frame that SendRawCommand sends twice. The port's own
            // rate is not changed here.
            int bps = 6;
            if (temp_baudrate == 9600)
            {
                bps = 6;
            }
            else if (temp_baudrate == 19200)
            {
                bps = 7;
            }
            else if (temp_baudrate == 38400)
            {
                bps = 8;
            }
            else if (temp_baudrate == 57600)
            {
                bps = 9;
            }
            else if (temp_baudrate == 76800)
            {
                bps = 10;
            }
            else if (temp_baudrate == 93750)
            {
                bps = 11;
            }
            else if (temp_baudrate == 115200)
            {
                bps = 12;
            }
            string p2010baudrate = "021002200A8000" + bps.ToString("X2").PadLeft(4, '0') + "0400000000000000";
            SendRawCommand(p2010baudrate);
            SendRawCommand(p2010baudrate);
        }
        /// <summary>
        /// Opens the port if it is closed, sends the fixed probe frame, waits 500 ms and sends the
        /// given frame. Both get their check bytes here, so the argument must come without one. No
        /// reply is read.
        /// </summary>
        public void SendRawCommand(string p2010_test)
        {
            // On the first call from Upload_cn the port is still closed and opens at 9600; later
            // calls find it open at 38400.
            if (!sp1.IsOpen)
            {
                sp1.Open();
            }
            
            //发送的数据
            string testData = "021002100A000000000400000000000000";
            testData = GetBCCXorCode(testData);
            uss_Sendata(testData);
            System.Threading.Thread.Sleep(500);
            string testData7 = GetBCCXorCode(p2010_test);
            uss_Sendata(testData7);
            // Closing and reopening keeps the port's settings, including its rate, so the port is
            // left open.
            sp1.Close();
            sp1.Open();
        }

        /// <summary>
        /// 读取第一个Sheet数据到DataTable
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public DataTable ReadSheet1ofExcel(string filePath)
        {
            // Reads the sheet named sheet1, whatever its position in the workbook, through the ACE
            // OLE DB provider. On any failure it shows a message, and the table returned is null.
            DataSet ds = null;
            OleDbConnection OleConn = null;
            try
            {
                string strConn = null;
                // The file path goes straight into the connection string.
                strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";" + "Extended Properties=Excel 12.0";

                OleConn = new OleDbConnection(strConn);
                OleConn.Open();
                String sql = "select * from [sheet1$]";

                OleDbDataAdapter OleDaExcel = null;
                OleDaExcel = new OleDbDataAdapter(sql, OleConn);
                ds = new DataSet();
                OleDaExcel.Fill(ds, "sheet1");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Failed to get Excel data！failed reason：" + ex.Message, "message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                // Closed in every case; the DataSet that was filled stays usable after the
                // connection closes.
                if (OleConn != null)
                {
                    OleConn.Close();
                }
            }
           

            // Null when the sheet could not be read, after the message above.
            return ds == null ? null : ds.Tables["sheet1"];

        }

        /// <summary>
        /// 写入Excel数据
        /// </summary>
        /// <param name="result">数据结果</param>
        /// <param name="n">行数</param>
        /// <param name="m">列数</param>
        private void WriteExcel(string[] result, int n, int m)
        {
            // Writes result[0] to result[n - 1] down column m of the first sheet, from row 1, in a
            // fixed workbook. It then saves and releases Excel the same way Upload_cn does; n must
            // not exceed the length of result.
            string savePath = "C:\\Users\\operator\\Desktop\\handover_20200812\\test.xlsx";//保存路径
            Excel.Application execl_book_app = new Excel.Application();
            execl_book_app.DisplayAlerts = false;
            execl_book_app.Visible = false;//Excel文件是否可视
            execl_book_app.ScreenUpdating = true;
            Excel.Workbook excel_book_workbooks = execl_book_app.Workbooks.Open(savePath, Type.Missing, Type.Missing,
                
                Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing);
            Excel.Worksheet execl_book_worksheet = excel_book_workbooks.Worksheets[1];

            for (int i = 0; i < n; i++)
            {
                // Cells takes 1-based row and column numbers.
                execl_book_worksheet.Cells[i + 1, m] = result[i];
            }
            excel_book_workbooks.Save();
            execl_book_worksheet = null;
            if (execl_book_app != null)
            {
                execl_book_app.UserControl = false;
                if (excel_book_workbooks != null)
                {
                    try
                    {
                        excel_book_workbooks.Close(oMissing, oMissing, oMissing);
                        excel_book_workbooks = null;
                    }
                    catch
                    {
                    }
                }
            }
            execl_book_app.Quit();
            if (System.Runtime.InteropServices.Marshal.IsComObject(execl_book_app))
            System.Runtime.InteropServices.Marshal.ReleaseComObject(execl_book_app);
            var generation = 0;
            generation = System.GC.GetGeneration(execl_book_app);
            execl_book_app = null;
            System.GC.Collect(generation);
            oMissing = null;
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="senddata"></param>
        public void uss_Sendata(string senddata)
        {
            //2.处理高低位进行拼接即发送的字符串senddata，并转换为字节数组char[]--->byte[]
            string hexstr = string.Join(" ", Regex.Matches(senddata, "..").Cast<Match>().ToList()); ;
            hexstr.Replace("0X", "").Replace('，', ' ').Replace(',', ' ').Trim();
            //16进制字符串转字节型数组(sendBytes)
            string[] hexstr_list = hexstr.Split(' ');//字符串的每两位字符保存为数组元素
            // Turns the hex string into bytes two characters at a time, for example "021A" into
            // 0x02 and 0x1A, and writes them. An odd last character is dropped.
            byte[] sendBytes = new byte[senddata.Length / 2];
            int new_index = 0;
            for (int i = 0; i < senddata.Length / 2; i++)
            {
                //对字符串数组中的每一个元素进行字符串转int转char[]转byte
                int int_element = 0;
                if (hexstr_list[i] == "")
                {
                    continue;
                }
                else
                {
                    //由字符串通过数字来分割，获取的元素数组
                    int_element = Convert.ToInt32(hexstr_list[i], 16);
                }
                try
                {
                    sendBytes[new_index] = Convert.ToByte(int_element);//先int再byte
                }
                catch (Exception m)
                {
                    System.Windows.Forms.MessageBox.Show("Error_x");
                    return;
                }
                new_index = new_index + 1;
            }

            //3.对串口进行写操作，发送数据
            try
            {
                // A write error, including a timeout after 3000 ms, only shows a message, and the
                // caller still goes on to read.
                sp1.Write(sendBytes, 0, senddata.Length / 2);
            }
            catch
            {
                MessageBox.Show("fail to send data, Please check the communication cable and serial port settings");
            }

        }

        /// <summary>
        /// Waits 50 ms, then takes whatever bytes are already buffered and returns them as
        /// uppercase hex, two digits per byte; it does not wait for a whole frame. It returns null
        /// on a read error or when fewer than two bytes arrived, which resolve_resp turns into -1
        /// and the probe in Upload_cn into failure.
        /// </summary>
        public string ussReceive()
        {
            Thread.Sleep(50);//延时50ms，可根据底层单片机使用不同波特率的情况
            if (Type.GetType("Mono.Runtime") == null) // Mono does not implement this setter; nothing here handles DataReceived
            sp1.ReceivedBytesThreshold = Math.Max(1, sp1.BytesToRead);
            sp1.ReadTimeout = 3000;
            string result="";
            string recstr = "";
            int rec_len =0;
            // Sized to the count at this moment, so bytes that arrive later are left for the next
            // call.
            byte[] recData = new byte[sp1.BytesToRead];//定义变量接收串口数据
            try
            {
                sp1.Read(recData, 0, recData.Length);
            }
            catch
            {
                return null;
            }
            if (recData.Length < 2)
            {
                return null;
            }
            rec_len = Convert.ToInt32((recData[1]).ToString("X2"),16);
            recstr += recData[0].ToString("X2");
            recstr += recData[1].ToString("X2");
            for (int i = 2; i < recData.Length; i++)
            {

                recstr += recData[i].ToString("X2");
            }
            result = recstr.ToString();
            return result;
        }
        /// <summary>
        /// Appends an XOR check byte. The second byte is read as a length L, and bytes 0 to L are
        /// XORed and appended as two hex digits. In gen_cmd frames L counts every byte after the
        /// length byte, check byte included: a U16 request has 17 bytes, 15 of them after the
        /// length byte, so L is 10 hex, 16. A string shorter than 2(L + 1) characters makes
        /// Substring throw.
        /// </summary>
        public string GetBCCXorCode(string noBCCdata)
        {
            byte XorCode = 0;
            string receive = noBCCdata;
            int len = Convert.ToInt32(receive.Substring(2, 2), 16);

            byte[] array = new byte[len + 1];

            string bccCode;
            //将字符串转换为整数数组
            for (int i = 0; i < len + 1; i++)
            {
                array[i] = Convert.ToByte(receive.Substring(i * 2, 2), 16);
            }
            //生成BCC
            for (int j = 0; j < len + 1; j++)
            {

                XorCode ^= array[j];
            }
            bccCode = XorCode.ToString("X2");
            receive = receive + bccCode;
            return receive;
        }
        private string path;
    }
    /// <summary>
    /// Tags that can appear in a parameter description; the order of Flags is the order in which
    /// Util.get_flag_from_conf tests them.
    /// </summary>
    public class param_flag
    {
        // 变频器配置文件中変量配置含有CO/BO等标志位，用来表达一些特殊含义
        public static readonly string None = "";
        public static readonly string CO = "CO:";
        public static readonly string BO = "BO:";
        public static readonly string CI = "CI:";
        public static readonly string COBO = "CO/BO:";
        public static readonly string BI = "BI:";

        public static readonly List<string> Flags = new List<string>() { CO, BO, CI, COBO, BI};
    }
    public class Util
    { 
        /// <summary>
        /// Returns the first tag, in Flags order, found anywhere in desc, or the empty None. Since
        /// "CO/BO:" contains "BO:" and BO is tested first, a description with CO/BO: yields BO:.
        /// </summary>
        public static string get_flag_from_conf(string desc)
        {
            // 变频器配置文件中変量配置含有CO/BO等标志位
            // 通过遍历参数描述内容，判断参数含有的标志位有哪些 
            foreach (var flag in param_flag.Flags)
            {
                if (desc.Contains(flag))
                {
                    return flag;
                }
            }
            return param_flag.None;
        }
        /// <summary>
        /// Same check-byte rule as G120XA_Upload_en.GetBCCXorCode; CmdPartition.to_string uses this
        /// copy.
        /// </summary>
        public static string GetBCCXorCode(string noBCCdata)
        {
            byte XorCode = 0;
            string receive = noBCCdata;
            int len = Convert.ToInt32(receive.Substring(2, 2), 16);
            // 数据所占字符个数转换为字节数组所占字节数
            byte[] array = new byte[len + 1];

            string bccCode;
            //将字符串转换为整数数组
            for (int i = 0; i < len + 1; i++)
            {
                array[i] = Convert.ToByte(receive.Substring(i * 2, 2), 16);
            }
            //生成BCC
            for (int j = 0; j < len + 1; j++)
            {

                XorCode ^= array[j];
            }
            bccCode = XorCode.ToString("X2");
            receive = receive + bccCode;
            return receive;
        }

    }
    /// <summary>
    /// One request frame split into its fields, plus its reply and result once sent. gen_cmd fills
    /// the request fields, and Upload_cn fills resp, ret, param_value, resp_append and
    /// para_numberWithStep.
    /// </summary>
    public class CmdPartition
    {
        public string header;         //默认为02
        public string len;            //数据字段的长度
        public string addr;           //默认为02
        public string mode;           //默认为1
        public string param_id_str;   //参数ID
        public string index;          //默认为00
        public string step_str;       //参数序列
        public string append;         //附属数据
        public string tail;           //以0400000000000000结尾
        public string resp;           //响应帧
        public string resp_append;    //仅剔除响应帧头部和尾部 附属部分为原始字符串
        public int ret;               //this part result,<0: send fail/0: send success/1: invalid param  id/2: invalid param index/3: success/other: undefined
        public string param_value;    //response decode result,including error info
        public string para_numberWithStep;  //参数编号 用于EXCEL表格相应转换

        /// <summary>
        /// Joins the fields in frame order and appends the check byte, giving the string that
        /// uss_Sendata sends.
        /// </summary>
        public string to_string()
        {
            //curr command part to hex_string
            string cmd = String.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", header, len, addr, mode, param_id_str, index, step_str, append, tail);
            cmd = Util.GetBCCXorCode(cmd);
            return cmd;
        }
    }
    /// <summary>
    /// One row of the parameter list. The constructor parses the row, each gen_cmd call adds one
    /// request part, and resolve_resp decodes a reply using the row's tag and data type.
    /// </summary>
    public class CmdObject
    {
        public string para_number;//参数编号
        public string param_type;//参数编号类型 类型 r/p
        public int param_no_id;//参数ID号
        public string desc;//参数描述
        public string flag;//标志位
        public string data_type;//数据类型
        public string chg_state;//更改读取状态
        public flag_chg_state chg_state_flag;//状态转换
        public List<string> param_values;
        public List<string> para_numberWithSteps;
        public converter_type con_type;
        public List<string> converter_list;//变频器类型
        public List<CmdPartition> cmd_parts = new List<CmdPartition>();//变频器每条命令分为多个部分，例如返回值为帧部分，附属部分

        /// <summary>
        /// param_no must be one letter followed by a decimal number: p2010 gives type p and id
        /// 2010, and anything else makes Int32.Parse throw.
        /// </summary>
        public CmdObject(string param_no, string desc, string dtype, string state, string converter)
        {
            para_number = param_no;
            param_type = param_no.Substring(0, 1);
            param_no_id = Int32.Parse(param_no.Substring(1));
            this.desc = desc;
            this.flag = Util.get_flag_from_conf(desc);
            // Upper-cased so that gen_cmd and resolve_resp can compare it with I16, U32, FLOAT and
            // the other type names.
            data_type = dtype.ToUpper(); // 将数据类型转换为大写
            chg_state = state;//更改读取状态
            // Each comma-separated state is parsed case-insensitively into flag_chg_state and
            // merged with bitwise OR. A name that does not parse gives None, 0, and changes
            // nothing.
            string[] state_parts = state.Split(',');//C1/C2/C3/T
            foreach (var s in state_parts)
            {
                flag_chg_state flag_state = flag_chg_state.None;
                Enum.TryParse(s, true, out flag_state);
                if (chg_state_flag == flag_chg_state.None)
                {
                    chg_state_flag = flag_state;
                }
                else
                {
                    chg_state_flag = chg_state_flag | flag_state;
                }
            }
            converter_list = converter.Split(',').ToList();//将CONVERTER类型拆分为list

        }

        // 针对不同数据类型，需要发送同的报文
        public string gen_cmd(int step)
        {
            // 16-bit and 8-bit types get length 10 hex and a two-byte value field, and all other
            // types get length 12 and four bytes. The same field length later sets how much of the
            // reply resolve_resp reads as the value.
            string cmd_header = "02";
            string cmd_len = "12";
            string append = "00000000";
            if (data_type == "I16" || data_type == "U16" || data_type == "U8")
            {
                cmd_len = "10";
                append = "0000";
            }
            else
            {
                cmd_len = "12";
                append = "00000000";
            }
            string cmd_addr = "02";
            string cmd_mode = "1";
            int id = 0;
            string id_str = "";
            string cmd_index = "00";
            // Numbers are split into bands 2000 wide: id is the offset inside the band, and the
            // band picks the index byte. Example: 2010 gives id 10 and index 80, and 6020 gives id
            // 20 and index 90. Numbers from 32000 to 59999, or 62000 and above, throw.
            if (param_no_id < 2000)
            {
                id = param_no_id;
                cmd_index = "00";
            }
            else if (2000 <= param_no_id && param_no_id < 4000)
            {
                id = param_no_id - 2000;
                cmd_index = "80";
            }
            else if (4000 <= param_no_id && param_no_id < 6000)
            {
                id = param_no_id - 4000;
                cmd_index = "10";
            }
            else if (6000 <= param_no_id && param_no_id < 8000)
            {
                id = param_no_id - 6000;
                cmd_index = "90";
            }
            else if (8000 <= param_no_id && param_no_id < 10000)
            {
                id = param_no_id - 8000;
                cmd_index = "20";
            }
            else if (10000 <= param_no_id && param_no_id < 12000)
            {
                id = param_no_id - 10000;
                cmd_index = "A0";
            }
            else if (12000 <= param_no_id && param_no_id < 14000)
            {
                id = param_no_id - 12000;
                cmd_index = "30";
            }
            else if (14000 <= param_no_id && param_no_id < 16000)
            {
                id = param_no_id - 14000;
                cmd_index = "B0";
            }
            else if (16000 <= param_no_id && param_no_id < 18000)
            {
                id = param_no_id - 16000;
                cmd_index = "40";
            }
            else if (18000 <= param_no_id && param_no_id < 20000)
            {
                id = param_no_id - 18000;
                cmd_index = "C0";
            }
            else if (20000 <= param_no_id && param_no_id < 22000)
            {
                id = param_no_id - 20000;
                cmd_index = "50";
            }
            else if (22000 <= param_no_id && param_no_id < 24000)
            {
                id = param_no_id - 22000;
                cmd_index = "D0";
            }
            else if (24000 <= param_no_id && param_no_id < 26000)
            {
                id = param_no_id - 24000;
                cmd_index = "60";
            }
            else if (26000 <= param_no_id && param_no_id < 28000)
            {
                id = param_no_id - 26000;
                cmd_index = "E0";
            }
            else if (28000 <= param_no_id && param_no_id < 30000)
            {
                id = param_no_id - 28000;
                cmd_index = "70";
            }
            else if (30000 <= param_no_id && param_no_id < 32000)
            {
                id = param_no_id - 30000;
                cmd_index = "F0";
            }
            else if (60000 <= param_no_id && param_no_id < 62000)
            {
                id = param_no_id - 60000;
                cmd_index = "74";
            }
            else
            {
                throw new Exception("unknown param no");
            }
            // id is at most 1999, 7CF in hex, so three digits are enough; 10 becomes "00A", and
            // with the mode digit "1" it fills two bytes. step stays below 255 in Upload_cn, so it
            // fits in two digits.
            id_str = id.ToString("X2").PadLeft(3, '0');
            string cmd_step_str = step.ToString("X2").PadLeft(2, '0');
            string tail = "0400000000000000";

            // Example for p2010, index 3, U16: 02 10 02 1 00A 80 03 0000 0400000000000000, 17
            // bytes, then the check byte.
            CmdPartition part = new CmdPartition();

            part.header = cmd_header;
            part.len = cmd_len;
            part.addr = cmd_addr;
            part.mode = cmd_mode;
            part.param_id_str = id_str;
            part.index = cmd_index;
            part.step_str = cmd_step_str;
            part.append = append;
            part.tail = tail;

            // Added before the frame is sent; Upload_cn reaches it as the last entry of cmd_parts.
            this.cmd_parts.Add(part);
            return part.to_string();
        }

        /// <summary>
        /// Reads the hex as big-endian bytes and reverses them for BitConverter on a little-endian
        /// machine; for example 3F800000 gives 1. At least four bytes are needed.
        /// </summary>
        public string floatToString(string inputValue1)
        {
            string outputValue = "";
            MatchCollection mc = Regex.Matches(inputValue1, "[0-9A-Fa-f]{2}");
            byte[] bt = new byte[mc.Count];
            for (int i = 0; i < bt.Length; i++) bt[i] = byte.Parse(mc[i].Value, System.Globalization.NumberStyles.AllowHexSpecifier);
            outputValue = BitConverter.ToSingle(bt.Reverse().ToArray(), 0).ToString();
            return outputValue;
        }

        /// <summary>
        /// Reads an eight-digit field. 0000 and 0001 are returned unchanged; otherwise the first
        /// four digits give the parameter and digits 6 and 7 give the index, both shown in decimal,
        /// so 00150002 gives r21[2].
        /// </summary>
        public string bicoToString(string inputValue2)
        {
            string outputValue = "error";
            string value1 = inputValue2.Substring(0, 4);
            string value2 = inputValue2.Substring(4, 2);
            string value3 = inputValue2.Substring(6, 2);
            if (value1 == "0000")
            {
                // 常全0
                outputValue = "0000";
            }

            else if (value1 == "0001")
            {
                // 常全1
                outputValue = "0001";
            }
            else
            {
                //0101表示r0001[1]
                outputValue = "r" + Convert.ToInt32(value1, 16).ToString() + "[" + Convert.ToInt32(value3, 16).ToString() + "]";

            }
            return outputValue;
        }


        /// <summary>
        /// 解析响应帧
        /// </summary>
        /// <param name="part"></param>
        /// <param name="ret"></param>
        /// <returns>this part result,<0: send fail or other error code/0: success/1: invalid param  id/2: invalid param index
        /// /3: success/4:reply to another request/5: command not supported/other: undefined</returns>
        public int resolve_resp(CmdPartition part, ref string ret)
        {
            // A valid reply needs 14 header digits plus a value field as long as the request's,
            // else the result is -1. The fields are cut at fixed offsets, and id, index and step
            // must match the request exactly for the reply to count as its answer. ret is only
            // written when a value is decoded.
            if (part.resp == null || part.resp.Length < 14 + part.append.Length)
            {
                return -1; // send failed
            }

            string resp_header = part.resp.Substring(0, 2);
            string resp_len = part.resp.Substring(2, 2);
            string resp_addr = part.resp.Substring(4, 2);
            string mode_error = part.resp.Substring(6, 1);
            string id_str = part.resp.Substring(7, 3);
            string index = part.resp.Substring(10, 2);
            string step_str = part.resp.Substring(12, 2);
            string des;
            int status = 0;
            if (mode_error == "7")  //为'7'表传输出错（错误代码）
            {

                if (id_str + index + step_str == part.param_id_str + part.index + part.step_str)
                {
                    // The error code is the second byte of the value field. Any other code with a
                    // matching echo is a failed read, status -1.
                    des = part.resp.Substring(16, 2);
                    if (des == "00")
                    {
                        des = "no parameter number";
                        status = 1;
                    }
                    else if (des == "03")
                    {
                        status = 2; // invalid param index
                    }
                    else if (des == "04")
                    {
                        status = 3; // inverter busy
                    }
                    else
                    {
                        status = -1;
                    }
                }
                else  //如果int类型用parameterNumber和index比较，开头   00023628是错误帧，INT参数以25开头，因此进入
                {
                    status = 4;

                }
            }
            else if (id_str + index + step_str != part.param_id_str + part.index + part.step_str)
            {
                // A value reply must echo the request as well; else it answers another one.
                status = 4;
            }
            else //参数格式解析,参数认定为正确
            {
                // The value field is 4 or 8 digits, as in the request. It is converted by tag
                // first and by data type second.
                des = part.resp.Substring(14, part.append.Length);
                if (flag == param_flag.BI ||flag == param_flag.CI)  //CI/BI
                {
                    // A CI or BI value is always shown as a source reference through bicoToString,
                    // whatever its data type.
                    ret = this.bicoToString(des);

                }
                else if (data_type == "U32")
                {
                    if (flag == param_flag.BO  || flag == param_flag.COBO)  //包含/r21[0].00
                    {
                        // BO and CO/BO values keep their raw hex, with a Hex suffix.
                        ret = des + "Hex";
                    }
                    else
                    {
                        // Example: 000003E8 gives 1000.
                        ret = Convert.ToUInt32(des, 16).ToString();//按照2进制转换为整型，然后继续转换为string型
                    }
                }
                else if (data_type == "U16")
                {   // 2089等参数响应异常，和通讯帧不一致 类似2060
                    if ((flag == param_flag.BO || flag == param_flag.COBO) || param_no_id == 2089)
                    {
                        ret = des + "Hex";
                    }

                    else
                    {
                        ret = Convert.ToUInt16(des, 16).ToString();
                    }
                }
                else if (data_type == "U8")
                {
                    if (flag == param_flag.BO || flag == param_flag.COBO )
                    {
                        ret = des + "Hex";
                    }
                    else
                    {
                        ret = Convert.ToUInt16(des, 16).ToString();
                    }
                }
                else if (data_type == "I16")
                {   // 2050 响应异常 直接返回
                    if (param_no_id == 2050 )
                    {
                        ret = des + "Hex";
                    }
                    else
                    {
                        // Convert.ToInt16 reads base-16 input as two's complement, so FFFF gives
                        // -1.
                        ret = Convert.ToInt16(des, 16).ToString();
                    }
                }
                else if (data_type == "I32")
                {
                    if (param_no_id == 2060)
                    {
                        ret = des + "Hex";
                    }
                    else
                    {
                        // As with 16 bits, FFFFFFFF gives -1.
                        ret = Convert.ToInt32(des, 16).ToString();
                    }
                }
                else if (data_type == "FLOAT")
                {
                    ret = this.floatToString(des);
                }
                else
                {
                    // A type not listed above still returns status 0, so this text is what gets
                    // written as the value.
                    ret =  "error:data processing error";
                }
            }
            // A reply whose mode is not 7 and that echoes the request returns 0, with the decoded
            // value in ret.
            return status;
        }
    }

    /// <summary>
    /// Names for drive variants; CmdObject.con_type has this type.
    /// </summary>
    public enum converter_type
    {
        ALL = 0,
        G120X_USS = 1,
        G120X_DP = 2,
        G120X_PN = 3,
        G120XA_USS = 4
    }
    /// <summary>
    /// Change-state names that the CmdObject constructor parses case-insensitively and ORs
    /// together. The values are plain counts, not single bits.
    /// </summary>
    public enum flag_chg_state
    {
        None = 0,
        Unit = 1,
        Count = 2,
        Time = 3,
        CountOne = 4,
        CountTwo = 5,
        CountThree = 6,
        CountFive = 7,
        CountFifteen = 8,
        CountThirty = 9
    }
}
