/*
 * Runs a one-button commissioning sequence against a drive on a serial port. It reads fourteen
 * values from the first sheet of a fixed Excel workbook, turns them into hex, and writes a fixed
 * series of parameter frames; each frame is a 20-byte message whose last byte is the XOR of the
 * other 19. Frames are built as hex text, split into spaced byte pairs, packed by spWrite and
 * sent, and spRead turns each reply back into spaced hex, so every check indexes characters of
 * that text. After most writes, Compare uses the shared compare cursor over the result table and
 * resends until the reply echoes the written bytes. NoFault, Deviceready, P10ready and Optimize
 * each poll a fixed read frame up to 100 times and test one digit of the reply. Most failed steps
 * show a message box and end the run, and cancelling the dialog after a read timeout ends the
 * whole process.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data;
using System.Text.RegularExpressions;

namespace G120XA_Onebuttontuning
{
    /// <summary>
    /// Holds one serial port plus the frame and reply tables that a run shares. OneButtonTuning
    /// must run first, because it configures and opens sp1 and resets the cursor that Compare
    /// depends on.
    /// </summary>
    public class Onebuttontuing
    {
        //参数索引存放表
        private string[] parameternamenumber = new string[100];
        private string[] parameternamebit = new string[100];

        /// <summary>
        /// Big-endian IEEE single-precision hex of each sheet value, as eight upper-case digits;
        /// for example 50 becomes 42480000. Slots 1 to 6 and 8 to 12 are pasted straight into write
        /// frames.
        /// </summary>
        private string[] parametervalue = new string[100];//P的值 16进制 连续发送
        /// <summary>
        /// Holds each row's cell text exactly as read, letters included. Slots 0 and 7 are parsed
        /// as decimal integers for the P300 and P15 frames, and slot 13 is compared with "20" to
        /// decide on the second measurement.
        /// </summary>
        private string[] parametervalueint = new string[100];//P的纯数字 非16进制
        private string[] parametervaluenumber = new string[100];
        private string[] parametervaluebit = new string[100]; //idx

        /// <summary>
        /// Only slot 13 is ever filled. It holds the row-13 cell as an integer in at least two
        /// upper-case hex digits, so 20 becomes 14.
        /// </summary>
        private string[] parametervalueint16 = new string[100]; //专门存放16进制数据
        //发送 接收区
        private string[] result = new string[100];
        /// <summary>
        /// Replies as spaced hex, each kept in the slot of the frame it answers, so sendback[i]
        /// pairs with result[i].
        /// </summary>
        private string[] sendback = new string[100];
        private byte[] rectemp = new byte[20];
        private bool isOpened = false;
        /// <summary>
        /// Cursor into result used by Compare. It points at the frame being confirmed, steps over
        /// null slots, and advances by one after each confirmed echo. Echo-checked frames must
        /// therefore be stored in rising slot order within a run.
        /// </summary>
        private int compare = 0;

        SerialPort sp1 = new SerialPort();



        /// <summary>
        /// Runs the whole sequence top to bottom on the calling thread, blocking in Sleep calls and
        /// message boxes. An early return leaves the device at whatever step it had reached, and
        /// sp1 stays open after the method returns.
        /// </summary>
        public void OneButtonTuning(string Portname)
        {
            //串口配置初始化
            sp1.PortName = Portname;
            // Uses 9600 baud, 8 data bits, even parity and one stop bit. The device must use the
            // same framing, or no valid reply arrives and spRead's reads time out.
            sp1.BaudRate = 9600;
            sp1.Parity = Parity.Even;
            sp1.StopBits = StopBits.One;
            sp1.DataBits = 8;
            sp1.DtrEnable = true;
            sp1.RtsEnable = true;
            sp1.WriteTimeout = 3000;//发送数据超时时限
            sp1.ReadTimeout = 3000;//接收数据超时时限
            // Must be reset here because Compare relies on the cursor starting at slot 0 for each
            // run, and on empty slots that this run has not filled.
            compare = 0;
            Array.Clear(result, 0, result.Length);
            // If opening fails, only a message is shown. The run still reads the sheet and then
            // stops at the IsOpen check further down.
            try
            {
                sp1.Close();
                sp1.Open();
                isOpened = true;
            }
            catch
            {
                MessageBox.Show("串口打开失败！");
            }

            //开始调试初始化
            sp1.ReceivedBytesThreshold = 12;
            string[] paranumber = new string[500];
            string[] parabit = new string[500];
            // Holds the parsed sheet values; only slots 0 to 13 are used.
            float[] demonumberfloat = new float[500];


            //初始化参数号 P+索引号
            string excelFile = "C:\\Siemens Drive\\G120XA_Device_List.xlsx";
            // Row i, column 2, feeds slot i of the value tables below, so the sheet must hold at
            // least 14 data rows or the row lookups throw.
            DataTable dt = ReadSheet1ofExcel(excelFile);//读取型号表中的参数
            if (dt == null) return; // the reader has shown why

            //初始化14个参数值
            for (int i = 0; i < 14; i++)
            {
                string Pvaluedemo = dt.Rows[i][2].ToString();
                // The letters r, p, R and P and all spaces are stripped before parsing, so a cell
                // reading "P 50" parses as 50. Any other non-numeric text makes float.Parse throw.
                string PvaluedemoTemp = Pvaluedemo.Replace("r", "").Replace("p", "").Replace("R", "").Replace("P", "").Replace(" ", "");
                demonumberfloat[i] = float.Parse(PvaluedemoTemp);

                string Pvaluedemohex = "";
                // BitConverter returns the host's byte order. On a little-endian host the reverse
                // puts the most significant byte first, so 50.0 yields 42 48 00 00.
                byte[] valuefloat = BitConverter.GetBytes(demonumberfloat[i]);
                Array.Reverse(valuefloat);
                foreach (Byte floatbyte in valuefloat)
                {
                    // Convert.ToString with base 16 gives lower-case digits with no leading zero.
                    // Padding and ToUpper turn 8 into 08, matching the X2 text that spRead
                    // produces for the echo that Compare checks.
                    Pvaluedemohex += Convert.ToString(floatbyte, 16).PadLeft(2, '0').ToUpper();
                }

                parametervalue[i] = Pvaluedemohex;
                parametervalueint[i] = Pvaluedemo;

                // This is recomputed on every pass from the same cell, so it always ends with row
                // 13's value. Convert.ToInt32 needs a plain decimal here, unlike the float parse
                // above. Values above 255 give more than two hex digits and lengthen the P1300
                // frame.
                string Pvaluedemo16bit = dt.Rows[13][2].ToString();
                int Pvaluedemo16bitint = Convert.ToInt32(Pvaluedemo16bit);
                parametervalueint16[13] = Pvaluedemo16bitint.ToString("X2");
            }




            // Reached even when opening failed above, since that failure only showed a message. By
            // this point the sheet has already been read.
            if (!sp1.IsOpen)
            {
                MessageBox.Show("请先打开串口！", "Error");
                return;
            }

            //第一步：数据OK？--------------------------------------------------开始正式读取数据

            bool resultDataok = false;
            // This is a read frame rather than an echo-checked write, so it sits in slot 98,
            // beyond the slots the Compare cursor reaches in a run.
            result[98] = "021202100A0000000000000400000000000000";
            // Splitting into pairs gives the "02 12 02 ..." text that spWrite parses and Compare
            // slices. With an odd digit count, the last lone digit is dropped because the
            // two-character match cannot take it.
            result[98] = String.Join(" ", Regex.Matches((result[98]), "..").Cast<Match>().ToList());//转换为空格模式
            // spWrite packs 19 bytes and puts their XOR in byte 19, so exactly 20 bytes are
            // written.
            sp1.Write(spWrite(result[98]), 0, 20);
            // DataOK reads the reply to this send. It only proves that some 20-byte reply arrived;
            // its content is not checked.
            resultDataok = DataOK(result, sendback);
            if (!resultDataok)
            {
                MessageBox.Show("请检查数据线缆以及串口设置");
                return;
            }
            //第一步：数据OK？终点完毕

            //第二步：故障检查 确保无故障
            bool fau1;
            // NoFault returns true when a fault is present. The loop body returns on its first
            // pass, so any fault here ends the run after asking the user to reset it.
            fau1 = NoFault();
            while (fau1)
            {
                fau1 = NoFault();
                MessageBox.Show("请复位故障");
                return;
            }
            //第二步：故障检查 确保无故障 终点完毕

            //第三步：开始进入设置流程
            //先写P10=1
            result[0] = "021202200A0000000100000400000000000000";
            result[0] = String.Join(" ", Regex.Matches((result[0]), "..").Cast<Match>().ToList());//转换为空格模式
            sp1.Write(spWrite(result[0]), 0, 20);
            bool compareResult;
            // Compare reads the reply to the write on the line above and confirms the echo; it
            // sends result[compare] again only when that reply does not confirm it.
            compareResult = Compare(result, sendback); //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P10写入失败");
                return;
            }

            //再写P300
            Int32 P300 = Convert.ToInt32(parametervalueint[0], 10);
            // The integer is sent as four upper-case hex digits, as the echo that Compare checks,
            // for example 12 gives "000C". Values above
            // 0xFFFF would lengthen the frame and shift every later byte.
            string P300hex = Convert.ToString(P300, 16).PadLeft(4, '0').ToUpper();
            // 14 + 4 + 21 digits make 39; the pair split drops the last digit, leaving 19 bytes
            // before the checksum.
            result[1] = "021202212C0000" + P300hex + "000004000000000000000";
            result[1] = String.Join(" ", Regex.Matches((result[1]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[1]), 0, 20);
            compareResult = Compare(result, sendback);
            if (!compareResult)
            {
                MessageBox.Show("参数P300写入失败");
                return;
            }  //逐个比较 是否一致

            //写304参数
            result[2] = "02120231300000" + parametervalue[1] + "04000000000000000";
            result[2] = String.Join(" ", Regex.Matches((result[2]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[2]), 0, 20);
           
            compareResult = Compare(result, sendback); //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P304写入失败");
                return;
            }
            
            result[3] = "02120231310000" + parametervalue[2] + "04000000000000000";
            result[3] = String.Join(" ", Regex.Matches((result[3]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[3]), 0, 20);
            compareResult = Compare(result, sendback); //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P305写入失败");
                return;
            }
           
            result[4] = "02120231330000" + parametervalue[3] + "04000000000000000";
            result[4] = String.Join(" ", Regex.Matches((result[4]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[4]), 0, 20);
            compareResult = Compare(result, sendback);  //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P307写入失败");
                return;
            }
          
            result[5] = "02120231340000" + parametervalue[4] + "04000000000000000";
            result[5] = String.Join(" ", Regex.Matches((result[5]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[5]), 0, 20);
            compareResult = Compare(result, sendback);  //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P308写入失败");
                return;
            }
           
            result[6] = "02120231360000" + parametervalue[5] + "04000000000000000";
            result[6] = String.Join(" ", Regex.Matches((result[6]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[6]), 0, 20);
            compareResult = Compare(result, sendback);  //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P310写入失败");
                return;
            }
           
            result[7] = "02120231370000" + parametervalue[6] + "04000000000000000";
            result[7] = String.Join(" ", Regex.Matches((result[7]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[7]), 0, 20);
            compareResult = Compare(result, sendback);  //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P311写入失败");
                return;
            }

            //写入参数96
            result[8] = "021202206000000000000004000000000000000";
            result[8] = String.Join(" ", Regex.Matches((result[8]), "..").Cast<Match>().ToList());//转换为空格模式 
            Thread.Sleep(1000);
            sp1.Write(spWrite(result[8]), 0, 20);
            compareResult = Compare(result, sendback);  //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P96写入失败");
                return;
            }
            //写入参数
            result[9] = "0212022514000000" + parametervalueint16[13] + "000004000000000000000";
            result[9] = String.Join(" ", Regex.Matches((result[9]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[9]), 0, 20);
            compareResult = Compare(result, sendback);  //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P1300写入失败");
                return;
            }
            // Slot 99 is sent without Compare, so no echo is checked for it. The run relies
            // instead on P10ready, which sends its own frame until byte 8 of a reply reads 1F.
            result[99] = "021202276C8000000100000400000000000000";
            result[99] = String.Join(" ", Regex.Matches((result[99]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[99]), 0, 20);
            
            bool resultp10ready;
            resultp10ready = false;
            // P10ready gives up after 100 tries with its message, and the run ends there.
            resultp10ready = P10ready();
            if (!resultp10ready)
            {
                return;
            }

            Thread.Sleep(1000);
            // After slot 9 was confirmed the cursor stands at 10. Slot 10 is never filled and was
            // cleared at the start, so Compare skips it and confirms slot 11.
            result[11] = "02120234380000" + parametervalue[8] + "04000000000000000";
            result[11] = String.Join(" ", Regex.Matches((result[11]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[11]), 0, 20);
            compareResult = Compare(result, sendback);  //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P1080写入失败");
                return;
            }

            result[12] = "021202343A0000" + parametervalue[9] + "04000000000000000";
            result[12] = String.Join(" ", Regex.Matches((result[12]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[12]), 0, 20);
            compareResult = Compare(result, sendback);  //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P1082写入失败");
                return;
            }

            result[13] = "02120234600000" + parametervalue[10] + "04000000000000000";
            result[13] = String.Join(" ", Regex.Matches((result[13]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[13]), 0, 20);
            compareResult = Compare(result, sendback);  //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P1120写入失败");
                return;
            }

            result[14] = "02120234610000" + parametervalue[11] + "04000000000000000";
            result[14] = String.Join(" ", Regex.Matches((result[14]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[14]), 0, 20);
            compareResult = Compare(result, sendback);  //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P1121写入失败");
                return;
            }

            // 14 + 8 + 16 digits make exactly 38, or 19 pairs, so no digit is dropped here.
            result[15] = "02120232800000" + parametervalue[12] + "0400000000000000";
            result[15] = String.Join(" ", Regex.Matches((result[15]), "..").Cast<Match>().ToList());//转换为空格模式 
            sp1.Write(spWrite(result[15]), 0, 20);
            compareResult = Compare(result, sendback);  //逐个比较 是否一致
            if (!compareResult)
            {
                MessageBox.Show("参数P640写入失败");
                return;
            }

            // fau1 is read again before each later check, so a fault that came meanwhile stops the
            // run.
            fau1 = NoFault();
            while (fau1)
            {
                fau1 = NoFault();
                MessageBox.Show("请复位故障");
                return;
            }

            //询问是否进行优化
            DialogResult dr = MessageBox.Show("电机参数设置完成，是否要进行优化，注意优化中电机会旋转，请确保电机可以运行", "提示", System.Windows.Forms.MessageBoxButtons.OKCancel,
 System.Windows.Forms.MessageBoxIcon.Question);

            // OK runs the motor identification branch. Cancel takes the branch that only finishes
            // the parameter settings.
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                //------------------进行电机优化-------------------------
                //写入840
                result[16] = "02120233480000082EFC000400000000000000";
                result[16] = String.Join(" ", Regex.Matches((result[16]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[16]), 0, 20);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参数P840写入失败");
                    return;
                }

                //写入1910=1
                result[17] = "02120227760000000100000400000000000000";
                result[17] = String.Join(" ", Regex.Matches((result[17]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[17]), 0, 20);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参数P1910写入失败");
                    return;
                }

                result[18] = "0212023063800002D2FC000400000000000000";
                result[18] = String.Join(" ", Regex.Matches((result[18]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[18]), 0, 20);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参数P2099写入失败");
                    return;
                }

                fau1 = NoFault();
                while (fau1)
                {
                    fau1 = NoFault();
                    MessageBox.Show("请复位故障");
                    return;
                }

                //写入2098=1
                result[19] = "02120220628000000100000400000000000000";
                result[19] = String.Join(" ", Regex.Matches((result[19]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[19]), 0, 20);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参数P2098写入失败");
                    return;
                }

                Thread.Sleep(1000);
                bool retier;
                retier = false;
                // The loop polls while Deviceready returns true, that is while the low digit of
                // byte 8 is F, 6, E, 7 or 3. It leaves once a matching reply shows another digit,
                // or once one call uses up its 100 tries without a match.
                retier = Deviceready();
                while (retier)
                {
                    retier = Deviceready();
                }
                // A fixed 20-second wait follows, blocking this thread.
                Thread.Sleep(20000);


                //写入2099
                result[20] = "021202306380000000000000400000000000000";
                result[20] = String.Join(" ", Regex.Matches((result[20]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[20]), 0, 20);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参数r2099stop1OK写入失败");
                    return;
                }

                //写入2098=0
                result[21] = "02120220628000000000000400000000000000";
                result[21] = String.Join(" ", Regex.Matches((result[21]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[21]), 0, 20);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参数P2098stop1写入失败");
                    return;
                }

                //写入电机测量
                if (parametervalueint[13] == "20") //型号表中第14项为20时，再进行下一次测量，否则不执行
                {
                    // Runs only when row 13's cell text is exactly "20". Otherwise slots 22 to 26
                    // stay null and the cursor steps over them on its way to slot 27.
                    result[22] = "0212023063800002D2FC000400000000000000";
                    result[22] = String.Join(" ", Regex.Matches((result[22]), "..").Cast<Match>().ToList());//转换为空格模式 
                    sp1.Write(spWrite(result[22]), 0, 20);
                    compareResult = Compare(result, sendback);
                    if (!compareResult)
                    {
                        MessageBox.Show("参数P2099test写入失败");
                        return;
                    }

                    //P1960=1

                    result[23] = "02120227A80000000100000400000000000000";
                    result[23] = String.Join(" ", Regex.Matches((result[23]), "..").Cast<Match>().ToList());//转换为空格模式 
                    sp1.Write(spWrite(result[23]), 0, 20);
                    compareResult = Compare(result, sendback);
                    if (!compareResult)
                    {
                        MessageBox.Show("参数P1960写入失败");
                        return;
                    }
                    fau1 = NoFault();
                    while (fau1)
                    {
                        fau1 = NoFault();
                        MessageBox.Show("请复位故障");
                        return;
                    }

                    //写入2098=1
                    result[24] = "02120220628000000100000400000000000000";
                    result[24] = String.Join(" ", Regex.Matches((result[24]), "..").Cast<Match>().ToList());//转换为空格模式 
                    sp1.Write(spWrite(result[24]), 0, 20);
                    compareResult = Compare(result, sendback);
                    if (!compareResult)
                    {
                        MessageBox.Show("参数P20982stop写入失败");
                        return;
                    }
                    // Same wait pattern as the first measurement, with a 10-second pause
                    // afterwards instead of 20.
                    Thread.Sleep(1000);
                    retier = Deviceready();
                    while (retier)
                    {
                        retier = Deviceready();
                    }
                    Thread.Sleep(10000);

                    //写入2099
                    result[25] = "021202306380000000000000400000000000000";
                    result[25] = String.Join(" ", Regex.Matches((result[25]), "..").Cast<Match>().ToList());//转换为空格模式 
                    sp1.Write(spWrite(result[25]), 0, 20);
                    compareResult = Compare(result, sendback);
                    if (!compareResult)
                    {
                        MessageBox.Show("参数r2099stop2OK写入失败");
                        return;
                    }

                    //写入2098=0
                    result[26] = "02120220628000000000000400000000000000";
                    result[26] = String.Join(" ", Regex.Matches((result[26]), "..").Cast<Match>().ToList());//转换为空格模式 
                    sp1.Write(spWrite(result[26]), 0, 20);
                    compareResult = Compare(result, sendback);
                    if (!compareResult)
                    {
                        MessageBox.Show("参数P2098stop2写入失败");
                        return;
                    }

                }

                //恢复10=1
                result[27] = "021202200A0000000100000400000000000000";
                result[27] = String.Join(" ", Regex.Matches((result[27]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[27]), 0, 20);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参数P10commissing1OK写入失败");
                    return;
                }

                //写入15
                Int32 P15value = Convert.ToInt32(parametervalueint[7], 10);
                // Row 7 is parsed as a decimal integer and written as four upper-case hex digits,
                // so 4 gives 0004. The frame is 18 + 4 + 17 = 39 digits.
                string P15 = Convert.ToString(P15value, 16).PadLeft(4, '0');
                result[28] = "021202300F00000000" + P15.ToUpper() + "04000000000000000";
                result[28] = String.Join(" ", Regex.Matches((result[28]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[28]), 0, 20);
                // This 3-second wait comes between the write and Compare's first read of the
                // reply.
                Thread.Sleep(3000);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参数P15OK写入失败");
                    return;
                }

                //P10=0
                result[29] = "021202200A0000000000000400000000000000";
                result[29] = String.Join(" ", Regex.Matches((result[29]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[29]), 0, 20);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参数P10ready2OK写入失败");
                    return;
                }

                bool resultoptimize;
                // Optimize reads the sheet again and checks byte 10 of a status reply. Its result
                // picks between the completed and the incomplete-optimization endings.
                resultoptimize = Optimize();

                if (resultoptimize)
                {

                    // Slot 30 is written without Compare. No later Compare runs on this path, so
                    // where the cursor ends up does not matter.
                    result[30] = "02120223CB0000000100000400000000000000";
                    result[30] = String.Join(" ", Regex.Matches((result[30]), "..").Cast<Match>().ToList());//转换为空格模式 
                    sp1.Write(spWrite(result[30]), 0, 20);
                    Thread.Sleep(2000);

                    MessageBox.Show("装置参数设置完成");
                    return;

                }
                else
                {
                    // Slot 30 was not filled on this path, so the cursor standing at 30 skips it
                    // and confirms slot 31.
                    result[31] = "02120227A80000000000000400000000000000";
                    result[31] = String.Join(" ", Regex.Matches((result[31]), "..").Cast<Match>().ToList());//转换为空格模式 
                    sp1.Write(spWrite(result[31]), 0, 20);
                    compareResult = Compare(result, sendback);
                    if (!compareResult)
                    {
                        MessageBox.Show("参数P1960_1写入失败");
                        return;
                    }


                    result[32] = "02120227760000000000000400000000000000";
                    result[32] = String.Join(" ", Regex.Matches((result[32]), "..").Cast<Match>().ToList());//转换为空格模式 
                    sp1.Write(spWrite(result[32]), 0, 20);
                    compareResult = Compare(result, sendback);
                    if (!compareResult)
                    {
                        MessageBox.Show("参数P1910_1写入失败");
                        return;
                    }

                    // Same frame as slot 30, again sent without an echo check before the closing
                    // message.
                    result[33] = "02120223CB0000000100000400000000000000";
                    result[33] = String.Join(" ", Regex.Matches((result[33]), "..").Cast<Match>().ToList());//转换为空格模式 
                    sp1.Write(spWrite(result[33]), 0, 20);
                    Thread.Sleep(2000);
                    MessageBox.Show("装置参数设置完成，但是优化未完成");
                    return;


                }



            }
            else
            {

                // The cursor stands at 16 here. Slots 16 to 33 are null on this path, so Compare
                // skips them and confirms slot 34.
                result[34] = "021202200A0000000100000400000000000000";
                result[34] = String.Join(" ", Regex.Matches((result[34]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[34]), 0, 20);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参P10commissing4OK写入失败");
                    return;
                }

                //写入15
                Int32 P15value = Convert.ToInt32(parametervalueint[7], 10);
                string P15 = Convert.ToString(P15value, 16).PadLeft(4, '0');
                result[35] = "021202300F00000000" + P15.ToUpper() + "04000000000000000";
                result[35] = String.Join(" ", Regex.Matches((result[35]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[35]), 0, 20);
                // The wait here is 4 seconds, one more than in the identification branch, before
                // Compare reads the P15 reply.
                Thread.Sleep(4000);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参P15OK写入失败");
                    return;
                }

                //P10=0
                result[36] = "021202200A0000000000000400000000000000";
                result[36] = String.Join(" ", Regex.Matches((result[36]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[36]), 0, 20);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参P10ready3OK写入失败");
                    return;
                }
                result[37] = "02120227760000000000000400000000000000";
                result[37] = String.Join(" ", Regex.Matches((result[37]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[37]), 0, 20);
                compareResult = Compare(result, sendback);
                if (!compareResult)
                {
                    MessageBox.Show("参数P1910_2写入失败");
                    return;
                }
                // Same closing frame as slots 30 and 33, sent without an echo check.
                result[38] = "02120223CB0000000100000400000000000000";
                result[38] = String.Join(" ", Regex.Matches((result[38]), "..").Cast<Match>().ToList());//转换为空格模式 
                sp1.Write(spWrite(result[38]), 0, 20);
                Thread.Sleep(2000);

                MessageBox.Show("参数设置完成，自动识别取消");
                return;

            }
        }


       
        //读取excel的方法
        public DataTable ReadSheet1ofExcel(string filePath)
        {
            // Loads all of sheet1 through the ACE OLE DB provider into a DataSet table named
            // sheet1. The connection is closed in finally whether Fill succeeded or not.
            DataSet ds = null;
            OleDbConnection conn = null;
            try
            {
                string strCon = null;
                strCon = string.Format("Provider=Microsoft.ACE.OLEDB.12.0;" + "Data Source={0};" + "Extended Properties=Excel 12.0", filePath);

                conn = new OleDbConnection(strCon);
                conn.Open();
                string strCom = "select * from [sheet1$]";

                OleDbDataAdapter myCommand = null;

                myCommand = new OleDbDataAdapter(strCom, conn);
                ds = new DataSet();
                myCommand.Fill(ds, "sheet1");
            }
            catch (Exception err)
            {
                // Any failure, such as a missing file or provider, only shows its message here.
                // The null result then makes both callers return.
                MessageBox.Show("数据绑定 Excel 失败！失败原因：" + err.Message, "提示信息",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            }
            finally
            {
                if (conn != null) conn.Close();
            }
            // After a failure, shown above, the result is null.
            return ds == null ? null : ds.Tables["sheet1"];
        }

        //发送数据
        public byte GetBCCXorCode(byte[] data)
        {
            // XORs every byte it is given, so zero bytes change nothing. spWrite passes the full
            // 20-byte array while byte 19 is still zero, which gives the XOR of bytes 0 to 18; for
            // 02 and 12 the code is 10.
            byte BCCXorCode = 0;
            for (int i = 0, count = data.Length; i < count; i++)
            {
                BCCXorCode ^= data[i];

            }

            return BCCXorCode;

        }
        /// <summary>
        /// Turns spaced hex text into one 20-byte frame: the first 19 tokens fill bytes 0 to 18,
        /// and byte 19 gets their XOR. An empty token is skipped without filling a byte, leaving
        /// zeros at the end. A token above FF shows a message and returns null.
        /// </summary>
        private byte[] spWrite(string strArray)
        {
            //把输入框里的指令以空格为分隔符分开成字符存在StrArray里面
            strArray = strArray.Replace("0X", "").Replace('，', ' ').Replace(',', ' ').Trim();
            string[] StrArray = strArray.Split(' ');
            //先声明二进制数组长度
            byte[] data = new byte[20];

            int j = 0;
            byte check;
            //对数组里的字符串STRARRAY转换成二进制存在byte[]数组里，

            for (int i = 0; i < (19); i++)
            {

                int data1 = 0; ;

                //如果为空，返回
                if (StrArray[i] == "")
                {
                    continue;
                }

                //对数组里面的数据转换10进制，再转换成2进制
                data1 = Convert.ToInt32(StrArray[i], 16);

                //二进制 数组 存数据


                try
                {
                    data[j] = Convert.ToByte(data1);
                }

                catch (Exception)
                {
                    MessageBox.Show("字节越界，请逐个字节输入！", "Error");
                    return null;
                }
                j++;
            }

            check = GetBCCXorCode(data);


            data[data.Length - 1] = check;


            return data;

        }
        //写完发送数据后立刻比对接收的数据

        //逐个比较 --新方法

        private bool Compare(string[] receviedata, string[] senddata)
        {

            //不停主循环，知道解析数据正确
            string RW = "123";
            // Each pass reads one reply into sendback[compare] and accepts it when byte 3's high
            // digit is 1, 2 or 3 and the text from byte 3's low digit through byte 10 equals the
            // same text of result[compare]. A failed pass resends that frame and tries again.
            bool compareresult = false;
            bool compareidx = false;
            bool compareuIDupdate = false;

            int looptime = 0;

            while (!compareresult)
            {
                if (result[compare] != null)
                {
                    compareidx = false;
                    compareuIDupdate = false;
                    if (looptime > 0) // the caller has made the first send
                    sp1.Write(spWrite(result[compare]), 0, 20);
                    Thread.Sleep(100);
                    // The 100 ms pause lets the reply start arriving. spRead then blocks until all
                    // 20 bytes are in.
                    sendback[compare] = spRead(rectemp);
                    //比较接收的数据的读写位 对不对
                    if (RW.Contains(sendback[compare].Substring(9, 1)))
                    {
                        compareidx = true;
                    }
                    //比较跟原始UID匹配不
                    string resultLine = sendback[compare].Substring(10, 22);
                    string senddataLine = result[compare].Substring(10, 22);
                    if (resultLine.Equals(senddataLine))
                    {
                        compareuIDupdate = true;
                    }
                    //检查两个都对


                    compareresult = compareidx & compareuIDupdate;
                    looptime++;


                    // After 100 reads without a match it returns false and leaves the cursor where
                    // it was.
                    if (looptime >= 100)
                    {
                        return compareresult;
                    }
                    // Advancing only on success keeps the next call aimed at the next slot that
                    // was filled.
                    if (compareresult == true)
                        compare = compare + 1;
                }
                else
                {
                    // A null slot holds nothing from this run, so the cursor moves on without
                    // reading or sending.
                    compare = compare + 1;
                    continue;
                }


            }//while

            return compareresult;
        }

        //ready
        private bool Deviceready()
        {
            // Sends a fixed read frame up to 100 times until a reply has byte 3's high digit in 1
            // to 3 and matches the sent frame in byte 3's low digit and byte 4. It then returns
            // true if byte 8's low digit is F, 6, E, 7 or 3.
            bool ready = false;
            int readytime = 0;
            bool compareidx1 = false;
            bool compareuIDupdate1 = false;
            string RW = "123";
            bool compareresult2 = false;
            byte[] readydata = new byte[18];
            string sendbackready = null;
            // Gives up after 100 tries; the check after the loop then shows its message.
            while (!compareresult2 && readytime < 100)
            {
                compareidx1 = false;
                compareuIDupdate1 = false;
                string sendready = "02120213830000000000000400000000000000";
                string senddataready = String.Join(" ", Regex.Matches((sendready), "..").Cast<Match>().ToList());//转换为空格模式
                sp1.Write(spWrite(senddataready), 0, 20);
                Thread.Sleep(100);
                sendbackready = spRead(readydata);
             
                //比较接收的数据的读写位 对不对
                if (RW.Contains(sendbackready.Substring(9, 1)))
                {
                    compareidx1 = true;
                }
                //比较跟原始UID匹配不

                if (sendbackready.Substring(10, 4).Equals(senddataready.Substring(10, 4)))
                {
                    compareuIDupdate1 = true;
                }
               
                compareresult2 = compareidx1 & compareuIDupdate1;
                readytime++;

            }//while
            if (compareresult2)
            {

                string sendllsbackword = "F6E73";
                // Character 25 is the low digit of byte 8 in the spaced reply.
                string originalWord = sendbackready.Substring(25, 1);

                ready = sendllsbackword.Contains(originalWord);

            }
            // This is also reached when the 100th try matched, so the message can appear alongside
            // a true result.
            if (readytime >= 100)
            {
                MessageBox.Show("请检查装置状态");
                return ready;
            }
            return ready;

        }
        /// <summary>
        /// Returns true when a fault is present or cannot be read, despite the name. The fault state
        /// is the low digit of reply byte 8; 8..E count as a fault.
        /// </summary>
        private bool NoFault()
        {
            //不停主循环，知道解析数据正确
            bool Fault = false;
            // Polls a fixed read frame with the same byte 3 and byte 4 checks as Deviceready, then
            // tests byte 8's low digit against the fault set.
            bool compareresult = false;
            bool compareidx = false;
            bool compareuIDupdate = false;
            int looptime = 0;
            byte[] readdata = new byte[20];
            string sendback = null;
            string strFault = "89ABCDE";
            string dd = "123";
            string NewLPC = null;
            while (!compareresult)
            {
                compareidx = false;
                compareuIDupdate = false;
                string sendNewLPC = "021202108B8000000000000400000000000000";
                string senddataWaitLC = String.Join(" ", Regex.Matches((sendNewLPC), "..").Cast<Match>().ToList());//转换为空格模式
                sp1.Write(spWrite(senddataWaitLC), 0, 20);
                Thread.Sleep(100);
                sendback = spRead(readdata);
                //比较接收的数据的读写位 对不对
                if (dd.Contains(sendback.Substring(9, 1)))
                {
                    compareidx = true;
                }
                //比较跟原始UID匹配不

                if (senddataWaitLC.Substring(10, 4).Equals(sendback.Substring(10, 4)))
                {
                    compareuIDupdate = true;
                }
                //检查两个都对


                compareresult = compareidx & compareuIDupdate;
                looptime++;
                // After 100 failed reads it reports a fault (true), so the caller stops.
                if (looptime >= 100)
                {
                    MessageBox.Show("请检查装置状态");
                    return true;
                }



            }//while
            // Character 25 is the low digit of byte 8, taken from the last matching reply.
            NewLPC = sendback.Substring(25, 1);
            if (strFault.Contains(NewLPC))
            {
                Fault = true;
            }
            return Fault;

        }
        /// <summary>
        /// Reads row 13 from the sheet again and polls a fixed read frame until a reply passes the
        /// byte 3 and byte 4 checks. It returns true when byte 10's low digit is C or D for a row
        /// value of "20", or 4, 5, C or D otherwise.
        /// </summary>
        private bool Optimize()
        {
            bool optimize = false;
            bool compareresult = false;
            bool compareidx = false;
            bool compareuIDupdate = false;
            bool compareuIDupdate2 = false;
            bool compareuIDupdate3 = false;
            int looptime = 0;
            byte[] readdata = new byte[20];
            string sendback = null;
            string strOptimize1 = "45CD";
            string strOptimize2 = "CD";
            string dd = "123";
            DataTable dt = ReadSheet1ofExcel("C:\\Siemens Drive\\G120XA_Device_List.xlsx");//读取型号表中的参数
            // It returns false when the sheet cannot be read, which sends the caller down the
            // incomplete-optimization path.
            if (dt == null) return optimize; // the reader has shown why
            string TemperaturOriginal = dt.Rows[13][2].ToString();
            string NewLPC = null;
            while (!compareresult)
            {
                compareidx = false;
                compareuIDupdate = false;
                string sendNewLPC = "02120217858000000000000400000000000000";
                string senddataWaitLC = String.Join(" ", Regex.Matches((sendNewLPC), "..").Cast<Match>().ToList());//转换为空格模式
                sp1.Write(spWrite(senddataWaitLC), 0, 20);
                Thread.Sleep(100);
                sendback = spRead(readdata);
                //比较接收的数据的读写位 对不对
                if (dd.Contains(sendback.Substring(9, 1)))
                {
                    compareidx = true;
                }
                //比较跟原始UID匹配不

                if (senddataWaitLC.Substring(10, 4).Equals(sendback.Substring(10, 4)))
                {
                    compareuIDupdate = true;
                }
                //检查两个都对


                compareresult = compareidx & compareuIDupdate;
                looptime++;
                // After 100 unmatched replies it shows its message and returns false.
                if (looptime >= 100)
                {
                    MessageBox.Show("装置优化失败");
                    return optimize;
                }



            }//while
            // Character 31 is the low digit of byte 10.
            NewLPC = sendback.Substring(31, 1);
            if (TemperaturOriginal == "20")
            {
                if (strOptimize2.Contains(NewLPC))
                {
                    compareuIDupdate2 = true;
                }
                compareresult = compareuIDupdate2;
            }
            else
            {
                if (strOptimize1.Contains(NewLPC))
                {
                    compareuIDupdate3 = true;
                }
                compareresult = compareuIDupdate3;
            }

            optimize = compareresult;
            return optimize;

        }

        /// <summary>
        /// Polls a fixed read frame until a single reply passes the byte 3 and byte 4 checks and
        /// also has byte 8 equal to 1F. It returns true on that reply, or false with a message
        /// after 100 tries.
        /// </summary>
        private bool P10ready()
        {
            bool P10ready = false;
            int p10readytime = 0;
            bool compareidx11 = false;
            bool compareuIDupdate11 = false;
            string RW = "123";
            bool compareresult22 = false;
            byte[] readydata = new byte[20];
            string sendbackready = null;
            // The flags are reset on each try, so one reply must meet all three checks.
            bool p10readytimeOK = false;
            string p10readytimeOKcode = "1F";
            while (!compareresult22)
            {
                compareidx11 = false;
                compareuIDupdate11 = false;
                p10readytimeOK = false;
                string sendready10 = "02120210020000000000000400000000000000";
                string senddataready10 = String.Join(" ", Regex.Matches((sendready10), "..").Cast<Match>().ToList());//转换为空格模式
                sp1.Write(spWrite(senddataready10), 0, 20);
                Thread.Sleep(100);
                sendbackready = spRead(readydata);
              
                //比较接收的数据的读写位 对不对
                if (RW.Contains(sendbackready.Substring(9, 1)))
                {
                    compareidx11 = true;
                }
                //比较跟原始UID匹配不

                string  j10 = sendbackready.Substring(10, 4);
                if (sendbackready.Substring(10, 4).Equals(senddataready10.Substring(10, 4)))
                {
                    compareuIDupdate11 = true;
                }
                // Characters 24 and 25 are both digits of byte 8. The only two-character substring
                // of "1F" is "1F" itself, so this test holds only for exactly that byte.
                if (p10readytimeOKcode.Contains(sendbackready.Substring(24, 2)))
                {
                    p10readytimeOK = true;
                }
                compareresult22 = compareidx11 & compareuIDupdate11 & p10readytimeOK;
                p10readytime++;


                // Returns false after 100 tries, and the caller ends the run.
                if (p10readytime >= 100)
                {
                    MessageBox.Show("请检查装置状态,观察参数r002");
                    return P10ready;
                }
            }//while
            // The loop exits without returning only when a reply met all three checks, so this is
            // true on every path that reaches it.
            if (compareresult22)
            {
                P10ready = true;
            }
            return P10ready;
        }

        private bool DataOK(string[] recevie, string[] send)
        {
            bool dataOK = false;

            // The caller has sent result[98]; the one-second wait lets the full reply arrive before
            // the read.
            Thread.Sleep(1000);

            // The reply is stored in sendback[98], beside its frame in result[98].
            sendback[98] = spRead(rectemp);

            if (sendback[98] == null)
            {

                dataOK = false;
            }
            else
            {
                dataOK = true;

            }

            return dataOK;
        }


        /// <summary>
        /// Reads one 20-byte reply and returns it as uppercase spaced hex, for example bytes 02 12
        /// become "02 12 ...". It returns only when all 20 bytes have come, or ends the process when
        /// the user cancels after a timeout.
        /// </summary>
        public string spRead(byte[] receive)
        {
            // The 3-second timeout applies to each Read call, so every wait for missing bytes can
            // take that long before the dialog appears.
            sp1.ReceivedBytesThreshold = 20;
            sp1.ReadTimeout = 3000;

            string str = null;
            string strTemp = null;
            string RealString = null;


            //下面是读取内容，并将每个字节转换为16进制再转换为字符串

            byte[] temp = new byte[20];

            // Counts the bytes received so far. Each Read fills temp from this offset, so partial
            // reads add up in order.
            int got = 0;
            while (got < 20)
            {
                try
                {
                    // Read may return fewer than 20 bytes; the loop reads on until all have come,
                    // and OK after a timeout reads the rest.
                    got += sp1.Read(temp, got, 20 - got);

                }
                catch
                {

                    //确认是？执行？否执行？
                    DialogResult dr = MessageBox.Show("检查数据线连接以及串口配置", "提示", System.Windows.Forms.MessageBoxButtons.OKCancel,
        System.Windows.Forms.MessageBoxIcon.Question);

                    // OK simply lets the loop try another read at the same offset.
                    if (dr == System.Windows.Forms.DialogResult.OK)
                    {
                    }

                    else
                    {
                        // Cancel ends the process with exit code 0, so the caller never gets a
                        // value back.
                        System.Environment.Exit(0);

                    }

                }
            }
           

            // Each byte becomes two upper-case digits, so 20 bytes give 40 digits and a
            // 59-character string once spaced.
            for (int i = 0; i < 20; i++)
            {
                strTemp += temp[i].ToString("X2");
            }


            str = strTemp.ToString();

            //增加空格模式
            RealString = String.Join(" ", Regex.Matches((str), "..").Cast<Match>().ToList());//转换为空格模式 

            return RealString;
        }
    }
}
