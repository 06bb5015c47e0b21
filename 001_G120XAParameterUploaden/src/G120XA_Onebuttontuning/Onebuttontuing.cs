/*
 * Sets up a drive over a serial port: values read from a workbook become fixed-layout hex frames,
 * each sent as 20 bytes with an XOR check byte and, for most steps, confirmed by matching the
 * reply against the request. OneButtonTuning runs the sequence and fills the value arrays from the
 * workbook before any frame that uses them is built. Each frame is stored at its own index in the
 * shared result array before sending, because the confirming routine resends by index and keeps
 * the reply at that index in sendback. Status checks poll fixed read frames and judge single hex
 * characters at fixed reply positions. Reads, sleeps and dialogs all block the calling thread.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Data.OleDb;
using System.IO.Ports;
using System.Text.RegularExpressions;

namespace G120XA_Onebuttontuning
{
    /// <summary>
    /// All methods share one SerialPort and the frame, reply and value arrays held in fields, so
    /// calls on one instance run one after another on the caller's thread and a later call sees
    /// whatever an earlier one left in the arrays, except the result slots that the finishing paths
    /// clear.
    /// </summary>
    public class Onebuttontuing
    {
        /// <summary>
        /// Runs the whole session in a fixed order: set up and open the port, read workbook rows
        /// into the value arrays, send a link test, check for a fault, write the common motor
        /// frames with confirmation, ask whether to run identification, write the frames for the
        /// macro chosen by workbook row 8, and let Optimize pick the closing frames. A failed
        /// confirmation closes the port and names the step in a dialog. Portname is used exactly as
        /// passed.
        /// </summary>
        public void OneButtonTuning (string Portname)
        {

            // For IQ-M2 standard parameter setting and automatic motor identification

            sp1.Close();
            // Close comes first because SerialPort does not allow PortName to change while the
            // port is open; on a port that is already closed the call does nothing.
            sp1.PortName = Portname;
            // 9600 baud, 8 data bits, even parity and one stop bit make 11 bits per byte on the
            // wire, so one 20-byte frame takes about 23 ms to send (20 × 11 ÷ 9600 s).
            sp1.BaudRate = 9600;
            sp1.Parity = Parity.Even;
            sp1.StopBits = StopBits.One;
            sp1.DataBits = 8;
            // Both lines are raised when the port opens; Handshake keeps its default, so the port
            // does not use them for flow control.
            sp1.DtrEnable = true;
            sp1.RtsEnable = true;
            // Three seconds for both directions; spRead sets the read timeout again before each
            // reply and turns a timeout into a retry dialog rather than an error.
            sp1.WriteTimeout = 3000;
            sp1.ReadTimeout = 3000;
            // compare is the field that names the result slot under confirmation; it starts at 0
            // for each session and Compare sets it on every call.
            compare = 0;
            try
            {
                sp1.Close();
                // When Open throws, for example because the port does not exist or another program
                // holds it, the catch only shows a message; the workbook is still read, and the
                // IsOpen test after the conversion loop then stops the serial steps.
                sp1.Open();
                isOpened = true;

            }
            catch
            {
                // No exception leaves this method from a failed open; isOpened stays false.
                MessageBox.Show("Failed to open serial port!");
            }

            if (Type.GetType("Mono.Runtime") == null) // Mono does not implement this setter; nothing here handles DataReceived
            sp1.ReceivedBytesThreshold = 12;
            string[] parametername = new string[500];
            string[] parametervaluehex = new string[500];
            float[] parameternumber = new float[500];
            // The whole sheet is read at once; every value below comes from column 1 of a row, and
            // a row index past the sheet's last data row throws IndexOutOfRangeException.
            DataTable parameterset = ReadSheet1ofExcel(path);
            if (parameterset == null) { sp1.Close(); return; } // the reader has shown why
            
            // Count of rows to convert; 18 stays for any row-8 value the three tests below do not
            // catch, that is 206 and above.
            int lengthtosend = 18;

            //According to M1311 P49 update send data bits.
            int Kindmotorset = Convert.ToInt32(parameterset.Rows[8][1].ToString());
            // Row 8 picks the count: 150 or 204 give 14 rows (0–13), 200 or 201 give 17, and 202,
            // 203 or 205 give 16. The same cell is read again later as the macro number, so the
            // rows converted match what that macro's branch reads: rows up to 16 for 200/201, up
            // to 15 for 202/203 and 205, up to 13 otherwise. Convert.ToInt32 above throws on text
            // that is not a plain integer, and nothing here catches it.
            if (Kindmotorset < 200 || Kindmotorset == 204) { lengthtosend = 14; }
            if (Kindmotorset == 200 || Kindmotorset == 201) { lengthtosend = 17; }
            if (Kindmotorset == 202 || Kindmotorset == 203 || Kindmotorset == 205) { lengthtosend = 16; };


            // Each row is stored twice, as raw cell text and as a float in hex. Both arrays have
            // 100 slots and are fields, so slots this call does not reach keep the values of an
            // earlier call.
            for (int i = 0; i < lengthtosend; i++)
            {
                string parametervalueOverlength = parameterset.Rows[i][1].ToString();
                // Strips r, p, R, P and spaces, so a cell reading "p 12" parses as 12. Any other
                // letter or an empty cell makes float.Parse throw. The parse uses the current
                // culture's number format.
                string parametervalueOverlength1 = parametervalueOverlength.Replace("r", "").Replace("p", "").Replace("R", "").Replace("P", "").Replace(" ", "");
                parameternumber[i] = float.Parse(parametervalueOverlength1);

                string strTmp = "";
                // BitConverter gives the float's four bytes in machine order; on a little-endian
                // machine the reverse puts the most significant byte first, so 1.0 becomes 3F 80
                // 00 00 and 12.0 becomes 41 40 00 00.
                byte[] Bytes = BitConverter.GetBytes(parameternumber[i]);
                Array.Reverse(Bytes);
                foreach (byte be in Bytes)
                {
                    // Radix 16 gives lower-case digits without padding; PadLeft and ToUpper turn
                    // the byte 0x0A into "0A", so the finished string always has eight upper-case
                    // characters, "3F800000" for 1.0.
                    strTmp += Convert.ToString(be, 16).PadLeft(2, '0').ToUpper();
                }   // Convert the value of parameters into hexadecimal

                // Slot i of parametervalue is the eight-digit float text that later frames splice
                // in as four value bytes.
                parametervalue[i] = strTmp;
                // The raw text goes in unchanged, letters and spaces included; rows 0, 7 and 8 are
                // later converted as decimal integers, row 7 is also compared with "20", and row
                // 14 is spliced into two frames as text.
                parametervalueint[i] = parametervalueOverlength;
                // Runs on every pass. Before row 7 is stored, slot 7 holds null on a first call,
                // which Convert.ToInt32 turns into 0, or the text left by an earlier call; the
                // pass that stores row 7 and each later pass recompute it from that row, so the
                // value that stays is row 7's.
                int parametervalueint8 = Convert.ToInt32(parametervalueint[7]);
                // X2 gives at least two upper-case digits: 20 gives "14", 5 gives "05". A value of
                // 256 or more gives three digits and lengthens the frame built from it by one
                // character.
                parametervalueint16[7] = parametervalueint8.ToString("X2");

            }


            // Reached even when Open failed; in that case this message is the only serial-related
            // effect and the method ends here, since everything after sits in the else branch.
            if (sp1.IsOpen != true)
            {
                // The workbook values stay in the arrays after this early end, and the port stays
                // closed.
                MessageBox.Show("Please open the serial port!", "Error");
            }
            else
            {

                //C P10 as 1 when check the connection whether works fine.
                bool dataok = false;
                // The link-test frame; only the arrival of its reply is required, its content is
                // not compared.
                string DATA2 = "021202100A0000000000000400000000000000";
                // The ".." pattern cuts the text into two-character pieces and the join puts one
                // space between them, so "021202" becomes "02 12 02". spWrite splits on those
                // spaces, and Compare counts character positions in this spaced form, three
                // characters per byte.
                result[199] = string.Join(" ", Regex.Matches(DATA2, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                // DataOK reads the reply to this send.
                sp1.Write(spWrite(result[199]), 0, 20);

                // DataOK waits one second and reads one reply into sendback[199]; a read timeout
                // inside it raises the retry dialog instead of producing false.
                dataok = DataOK(result, sendback);
                if (dataok == false)
                {
                    // After this close the method falls through the else to its end; no other
                    // frame is sent.
                    sp1.Close();
                    MessageBox.Show("Please check the serial port setting and the cable!");
                }
                else
                {

                    //执行r947,0==1或者F值出现才开始操作。

                    bool nofault = NoFault();
                    // Runs at most once: a reported fault closes the port and ends the method
                    // before any parameter is written. A drive that never answers validly counts
                    // as faulted.
                    while (nofault == true)
                    {
                        nofault = NoFault();
                        sp1.Close();
                        MessageBox.Show("Please reset fault!");
                        return;
                    }

                    // Each confirmed step stores its frame in its own result slot before the
                    // write, because Compare resends the frame found at that index. The common
                    // part uses slots 0 to 10 in order.
                    string DATA0 = "021202200A0000000100000400000000000000";    // P10=1
                    result[0] = string.Join(" ", Regex.Matches(DATA0, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                    // Compare reads the reply to this send, and sends the frame again only when
                    // that reply does not confirm it.
                    sp1.Write(spWrite(result[0]), 0, 20);
                    // true only when one reply passes both of Compare's checks within 100 rounds;
                    // the reply is kept in sendback[0].
                    bool compareOK = Compare(result, sendback, 0);
                    if (compareOK == false)
                    {
                        // Every failure in this nested chain closes the port and shows a message;
                        // all later steps sit in else branches, so the method then runs to its end
                        // without sending more.
                        sp1.Close();
                        MessageBox.Show("Write P10 failure");
                    }
                    else
                    {
                        //for M1311
                        int numr010 = Convert.ToInt32(parametervalueint[0], 10);    // 12=0x0c
                        // Row 0 must be plain decimal text; unlike the float conversion,
                        // Convert.ToInt32 sees the raw cell, so a letter in it throws here. Radix
                        // 16 gives lower-case digits, hence the ToUpper.
                        string numr012 = Convert.ToString(numr010, 16).PadLeft(4, '0').ToUpper();
                        // Frame layout: 7 fixed bytes, four hex digits from row 0, then the fixed
                        // tail. Upper-case hex, as the echo that Compare checks, e.g. 300 becomes "012C".
                        // Values above 0xFFFF or below 0 give more than four digits and shift the
                        // rest of the frame.
                        string DATA1 = "021202212C0000" + numr012 + "000004000000000000000";



                        // Slot 1. The four row-0 digits become bytes 7 and 8, inside the span of
                        // characters 10 to 31 that Compare matches, so the drive's reply must
                        // repeat them exactly.
                        result[1] = string.Join(" ", Regex.Matches(DATA1, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                        // spWrite keeps the first 19 pairs; this text has 39 characters, so the
                        // last character, a 0, is not among the matched pairs.
                        sp1.Write(spWrite(result[1]), 0, 20);

                        // A false result leaves the frame in slot 0 already confirmed on the
                        // drive; nothing here undoes an earlier confirmed write.
                        bool compareOK3 = Compare(result, sendback, 1);
                        if (compareOK3 == false)
                        {
                            sp1.Close();
                            MessageBox.Show("Write P300 failure");

                        }
                        else
                        {

                            // Write param
                            // 311/4x/5x
                            string DATA5 = "02120231300000" + parametervalue[1] + "04000000000000000";
                            // Rows 1 to 6 go out in slots 2 to 7 with one layout: seven fixed
                            // bytes, the row's four float bytes as bytes 7 to 10, then the tail.
                            // Bytes 7 to 10 lie in the span Compare matches, so a reply carrying a
                            // different value fails the check and the frame is resent.
                            result[2] = string.Join(" ", Regex.Matches(DATA5, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                            sp1.Write(spWrite(result[2]), 0, 20);
                            compareOK3 = Compare(result, sendback, 2);
                            if (compareOK3 == false)
                            {
                                sp1.Close();
                                MessageBox.Show("Write P304 failure");

                            }
                            else
                            {

                                // Write param
                                // 311/4x/5x
                                string DATA6 = "02120231310000" + parametervalue[2] + "04000000000000000";
                                // Row 2 in slot 3; a failure here leaves rows 0 and 1 written and
                                // rows 3 onward unwritten.
                                result[3] = string.Join(" ", Regex.Matches(DATA6, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                                sp1.Write(spWrite(result[3]), 0, 20);
                                compareOK3 = Compare(result, sendback, 3);
                                if (compareOK3 == false)
                                {
                                    sp1.Close();
                                    MessageBox.Show("Write P305 failure");

                                }
                                else
                                {

                                    // Write param
                                    // 311/4x/5x
                                    string DATA7 = "02120231330000" + parametervalue[3] + "04000000000000000";
                                    // Row 3 in slot 4, same layout and checks as the two before.
                                    result[4] = string.Join(" ", Regex.Matches(DATA7, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                                    sp1.Write(spWrite(result[4]), 0, 20);
                                    compareOK3 = Compare(result, sendback, 4);
                                    if (compareOK3 == false)
                                    {
                                        sp1.Close();
                                        MessageBox.Show("Write P307 failure");

                                    }
                                    else
                                    {

                                        // Write param
                                        // 311/4x/5x
                                        string DATA8 = "02120231340000" + parametervalue[4] + "04000000000000000";
                                        // Row 4 in slot 5.
                                        result[5] = string.Join(" ", Regex.Matches(DATA8, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                                        sp1.Write(spWrite(result[5]), 0, 20);
                                        compareOK3 = Compare(result, sendback, 5);
                                        if (compareOK3 == false)
                                        {
                                            sp1.Close();
                                            MessageBox.Show("Write P308 failure");
                                        }
                                        else
                                        {



                                            // Row 5 in slot 6; only the fixed bytes before the
                                            // value differ from the neighbouring steps.
                                            string DATA10 = "02120231360000" + parametervalue[5] + "04000000000000000";
                                            result[6] = string.Join(" ", Regex.Matches(DATA10, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                                            sp1.Write(spWrite(result[6]), 0, 20);
                                            compareOK3 = Compare(result, sendback, 6);
                                            if (compareOK3 == false)
                                            {
                                                sp1.Close();
                                                MessageBox.Show("Write P310 failure");
                                            }
                                            else
                                            {



                                                // Row 6 in slot 7, the last row of this layout in
                                                // the common part.
                                                string DATA11 = "02120231370000" + parametervalue[6] + "04000000000000000";
                                                result[7] = string.Join(" ", Regex.Matches(DATA11, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                                                sp1.Write(spWrite(result[7]), 0, 20);
                                                compareOK3 = Compare(result, sendback, 7);
                                                if (compareOK3 == false)
                                                {
                                                    sp1.Close();
                                                    MessageBox.Show("Write P311 failure");
                                                }
                                                else
                                                {

                                                    // Write param
                                                    // 311/4x/5x
                                                    string DATA15 = "021202206000000000000004000000000000000";
                                                    // Slot 8 carries fixed text only, no workbook value.
                                                    result[8] = string.Join(" ", Regex.Matches(DATA15, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                                                    // The one-second sleep sits before the send, not
                                                    // between send and read; Compare still reads the
                                                    // reply after its own 100 ms pause.
                                                    Thread.Sleep(1000);
                                                    sp1.Write(spWrite(result[8]), 0, 20);
                                                    compareOK3 = Compare(result, sendback, 8);
                                                    if (compareOK3 == false)
                                                    {
                                                        sp1.Close();
                                                        MessageBox.Show("Write P96 failure");
                                                    }
                                                    else
                                                    {



                                                        // Row 7's two hex digits become byte 8; with 20 in
                                                        // row 7 the byte reads 14. The text is 39 characters
                                                        // when that value has two digits.
                                                        string DATA13 = "0212022514000000" + parametervalueint16[7] + "000004000000000000000";
                                                        result[9] = string.Join(" ", Regex.Matches(DATA13, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                                                        sp1.Write(spWrite(result[9]), 0, 20);
                                                        compareOK3 = Compare(result, sendback, 9);
                                                        if (compareOK3 == false)
                                                        {
                                                            sp1.Close();
                                                            MessageBox.Show("Write P1300 failure");
                                                        }
                                                        else
                                                        {




                                                            // Slot 10 sends the same frame text as the link
                                                            // test, this time with confirmation; it closes the
                                                            // common part before the dialog.
                                                            string DATA100 = "021202200A0000000000000400000000000000";
                                                            result[10] = string.Join(" ", Regex.Matches(DATA100, "..").Cast<Match>().ToList());    // Match the data every two yes and put them in the variable "result"
                                                            sp1.Write(spWrite(result[10]), 0, 20);
                                                            compareOK3 = Compare(result, sendback, 10);
                                                            if (compareOK3 == false)
                                                            {
                                                                sp1.Close();
                                                                MessageBox.Show("Write P10 failure");
                                                            }
                                                            else
                                                            {



                                                                // OK runs the identification sequence and then
                                                                // continues into the macro section; Cancel asks a
                                                                // second question instead.
                                                                DialogResult dr = MessageBox.Show("Motor data parameters setting is  completed,do you want the motor to be identified automatically? Pay attention to the motor rotation that may occur during automatic identification, please make sure the motor can run!", "Message", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                                                                if (dr == DialogResult.OK)
                                                                {
                                                                    //Par M60838
                                                                    //Set M60838 to 0 befor M1910 ON
                                                                    string DATA87 = "02120230638000000000000400000000000000";
                                                                    // The identification frames use fixed text; apart
                                                                    // from the row-7 test further on, nothing from the
                                                                    // workbook enters them. Slot 101 is reused near the
                                                                    // end, where result[101] and sendback[101] are
                                                                    // overwritten.
                                                                    result[101] = string.Join(" ", Regex.Matches(DATA87, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[101]), 0, 20);
                                                                    // From here on each failure returns at once instead
                                                                    // of relying on else nesting.
                                                                    bool compare100 = Compare(result, sendback, 101);
                                                                    if (compare100 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write optimize parameters failure");
                                                                        return;
                                                                    }

                                                                    //Set Par M60838 to 0 before M1910 ON
                                                                    string DATA888 = "02120220628000000000000400000000000000";
                                                                    // Slot 102 is used only here.
                                                                    result[102] = string.Join(" ", Regex.Matches(DATA888, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[102]), 0, 20);
                                                                    bool compare1000 = Compare(result, sendback, 102);
                                                                    if (compare1000 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write optimize parameters failure");
                                                                        return;
                                                                    }



                                                                    // Slot 11, fixed text.
                                                                    string DATA88 = "02120233480000082EFC000400000000000000";
                                                                    result[11] = string.Join(" ", Regex.Matches(DATA88, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[11]), 0, 20);
                                                                    bool compare101 = Compare(result, sendback, 11);
                                                                    if (compare101 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P840 failure");
                                                                        return;
                                                                    }
                                                                    else
                                                                    {
                                                                        //Set_MD_SERVO_UVECT_ON
                                                                        string DATA9 = "02120227760000000100000400000000000000";
                                                                        // Slot 12; Compare is called with the same spaced
                                                                        // text that was just written, as in every confirmed
                                                                        // step.
                                                                        result[12] = string.Join(" ", Regex.Matches(DATA9, "..").Cast<Match>().ToList());
                                                                        sp1.Write(spWrite(result[12]), 0, 20);
                                                                        bool compare = Compare(result, sendback, 12);
                                                                        if (compare == false)
                                                                        {
                                                                            sp1.Close();
                                                                            MessageBox.Show("Write P1910 failure");
                                                                            return;
                                                                        }

                                                                        //Exit servo mode
                                                                        string DATA2099 = "0212023063800002D2FC000400000000000000";
                                                                        // Slot 13.
                                                                        result[13] = string.Join(" ", Regex.Matches(DATA2099, "..").Cast<Match>().ToList());
                                                                        sp1.Write(spWrite(result[13]), 0, 20);
                                                                        bool compare2099 = Compare(result, sendback, 13);
                                                                        if (compare2099 == false)
                                                                        {
                                                                            sp1.Close();
                                                                            MessageBox.Show("Write P2099 failure");
                                                                            return;
                                                                        }


                                                                        // A second fault check; a true result closes the
                                                                        // port and ends the method, and the frames written
                                                                        // so far stay in effect on the drive.
                                                                        nofault = NoFault();
                                                                        while (nofault == true)
                                                                        {
                                                                            nofault = NoFault();
                                                                            sp1.Close();
                                                                            MessageBox.Show("Please reset the fault!");
                                                                            return;
                                                                        }

                                                                        // Same frame text as slot 102 but with different
                                                                        // value bytes; once it is confirmed the else branch
                                                                        // waits one second before status polling starts.
                                                                        string DATA2098 = "02120220628000000100000400000000000000";
                                                                        result[14] = string.Join(" ", Regex.Matches(DATA2098, "..").Cast<Match>().ToList());
                                                                        sp1.Write(spWrite(result[14]), 0, 20);
                                                                        bool compare2098 = Compare(result, sendback, 14);
                                                                        if (compare2098 == false)
                                                                        {
                                                                            sp1.Close();
                                                                            MessageBox.Show("Write P2098 failure");
                                                                            return;
                                                                        }
                                                                        else { Thread.Sleep(1000); };

                                                                        // Polling DeviceStatus
                                                                        bool r2 = false;
                                                                        // Deviceready returns true while the status
                                                                        // character it reads is one of F, 6, E, 7 or 3; each
                                                                        // call may send up to 100 read frames before it
                                                                        // returns.
                                                                        r2 = Deviceready();
                                                                        // This loop has no limit, so it can wait
                                                                        // for as long as the status stays in its set. The 20
                                                                        // s sleep follows regardless. Together with the 1 s
                                                                        // pause after the write above, this path blocks the
                                                                        // calling thread for at least 21 s. The row-7 "20"
                                                                        // branch adds another 15 s.
                                                                        while (r2 == true)
                                                                        {
                                                                            r2 = Deviceready();
                                                                        }
                                                                        Thread.Sleep(20000);


                                                                        // After the wait, slots 15 and 16 send the same
                                                                        // texts as slots 101 and 102.
                                                                        string DATA29 = "02120230638000000000000400000000000000";//Exit servo mode
                                                                        result[15] = string.Join(" ", Regex.Matches(DATA29, "..").Cast<Match>().ToList());
                                                                        sp1.Write(spWrite(result[15]), 0, 20);
                                                                        bool compare29 = Compare(result, sendback, 15);
                                                                        if (compare29 == false)
                                                                        {
                                                                            sp1.Close();
                                                                            MessageBox.Show("Write P2099 failure");
                                                                            return;
                                                                        }


                                                                        // Slot 16, confirmed like the others; a failure
                                                                        // returns with the port closed.
                                                                        string DATA28 = "02120220628000000000000400000000000000";//IDLE
                                                                        result[16] = string.Join(" ", Regex.Matches(DATA28, "..").Cast<Match>().ToList());
                                                                        sp1.Write(spWrite(result[16]), 0, 20);
                                                                        bool compare28 = Compare(result, sendback, 16);
                                                                        if (compare28 == false)
                                                                        {
                                                                            sp1.Close();
                                                                            MessageBox.Show("Write P2098 failure");
                                                                            return;
                                                                        }

                                                                        //Motor cable Length < 5m,only for M1311_5
                                                                        if (parametervalueint[7] == "20")
                                                                        {
                                                                            // Runs only when row 7's raw text is exactly "20"; "
                                                                            // 20" passes the earlier integer conversion, because
                                                                            // that conversion allows surrounding spaces, but
                                                                            // fails this string test. Same frame text as slot
                                                                            // 13.
                                                                            string DATA309 = "0212023063800002D2FC000400000000000000";//Exit servo mode
                                                                            result[17] = string.Join(" ", Regex.Matches(DATA309, "..").Cast<Match>().ToList());
                                                                            sp1.Write(spWrite(result[17]), 0, 20);
                                                                            bool compare309 = Compare(result, sendback, 17);
                                                                            if (compare309 == false)
                                                                            {
                                                                                sp1.Close();
                                                                                MessageBox.Show("Write P2099 failure");
                                                                                return;
                                                                            }

                                                                            // Slot 18, fixed text.
                                                                            string DATA310 = "02120227A80000000100000400000000000000";////Set M60800 to 1
                                                                            result[18] = string.Join(" ", Regex.Matches(DATA310, "..").Cast<Match>().ToList());
                                                                            sp1.Write(spWrite(result[18]), 0, 20);
                                                                            bool compare320 = Compare(result, sendback, 18);
                                                                            if (compare320 == false)
                                                                            {
                                                                                sp1.Close();
                                                                                MessageBox.Show("Write P1960 failure");
                                                                                return;
                                                                            }


                                                                            // Third fault check, with the same early end on a
                                                                            // true result.
                                                                            nofault = NoFault();
                                                                            while (nofault == true)
                                                                            {
                                                                                nofault = NoFault();
                                                                                sp1.Close();
                                                                                MessageBox.Show("Please reset the fault!");
                                                                                return;
                                                                            }


                                                                            // Same frame text as slot 14, repeated in slot 19
                                                                            // for this branch.
                                                                            string DATA31 = "02120220628000000100000400000000000000";
                                                                            result[19] = string.Join(" ", Regex.Matches(DATA31, "..").Cast<Match>().ToList());
                                                                            sp1.Write(spWrite(result[19]), 0, 20);
                                                                            bool compare31 = Compare(result, sendback, 19);
                                                                            if (compare31 == false)
                                                                            {
                                                                                sp1.Close();
                                                                                MessageBox.Show("Write P2098 failure");
                                                                                return;
                                                                            }
                                                                            // This wait, the polling and the ten-second sleep
                                                                            // after it all happen before the branch's closing
                                                                            // frames.
                                                                            Thread.Sleep(5000);



                                                                            // Polling DeviceStatus
                                                                            r2 = Deviceready();
                                                                            while (r2 == true)
                                                                            {
                                                                                r2 = Deviceready();
                                                                            }
                                                                            Thread.Sleep(10000);



                                                                            // The branch ends with the same two frames as slots
                                                                            // 15 and 16, now in slots 20 and 21.
                                                                            string DATA32 = "02120230638000000000000400000000000000";//Exit servo mode
                                                                            result[20] = string.Join(" ", Regex.Matches(DATA32, "..").Cast<Match>().ToList());
                                                                            sp1.Write(spWrite(result[20]), 0, 20);
                                                                            bool compare32 = Compare(result, sendback, 20);
                                                                            if (compare32 == false)
                                                                            {
                                                                                sp1.Close();
                                                                                MessageBox.Show("Write P2099 failure");
                                                                                return;
                                                                            }


                                                                            // Slot 21; after it the code leaves the
                                                                            // identification block and goes on to the macro
                                                                            // section.
                                                                            string DATA33 = "02120220628000000000000400000000000000";//IDLE
                                                                            result[21] = string.Join(" ", Regex.Matches(DATA33, "..").Cast<Match>().ToList());
                                                                            sp1.Write(spWrite(result[21]), 0, 20);
                                                                            bool compare33 = Compare(result, sendback, 21);
                                                                            if (compare33 == false)
                                                                            {
                                                                                sp1.Close();
                                                                                MessageBox.Show("Write P2098 failure");
                                                                                return;
                                                                            }
                                                                        }
                                                                    }// finish the optimzation only P60838

                                                                }

                                                                else
                                                                {   //只下载完通用的参数设置，不进行电机的自动优化
                                                                    // Cancel on this second question writes one frame
                                                                    // without confirmation and ends; OK goes on to the
                                                                    // macro section without identification.
                                                                    DialogResult dr1 = MessageBox.Show("Automatic motor identification has been cancelled. Motor parameters have been set. Are macro parameters set?", "Message", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                                                                    if (dr1 == DialogResult.Cancel)
                                                                    {
                                                                        //Write P971=1  Stop the macro

                                                                        string DATA901 = "02120223CB0000000100000400000000000000";
                                                                        // Slot 48 is used only here; no reply to this write
                                                                        // is read.
                                                                        result[48] = string.Join(" ", Regex.Matches(DATA901, "..").Cast<Match>().ToList());
                                                                        sp1.Write(spWrite(result[48]), 0, 20);

                                                                        Thread.Sleep(2000);

                                                                        // Clears all 200 frame slots so a later call starts
                                                                        // with empty slots; sendback keeps its replies.
                                                                        for (int s = 0; s <= 199; s++)
                                                                        {
                                                                            result[s] = null;
                                                                        }
                                                                        // The port is closed before the final message, so
                                                                        // nothing is read after this write.
                                                                        sp1.Close();

                                                                        MessageBox.Show("Macro parameter setting failed,motor parameters setting are completed.");

                                                                        return;

                                                                    }
                                                                }

                                                                // macro parameter setting
                                                                int MacriNumber = Convert.ToInt32(parametervalueint[8], 10);
                                                                // Row 8 again, now as the macro number. Below 200
                                                                // takes the standard branch, 200 to 205 their sensor
                                                                // branches, and 206 or above skip every branch and
                                                                // go straight to Optimize. Each test is separate, so
                                                                // at most one branch runs.
                                                                if (MacriNumber < 200)
                                                                {
                                                                    // Slots 22 to 29 belong to the standard branch.
                                                                    string DATA041 = "021202200A0000000100000400000000000000";
                                                                    result[22] = string.Join(" ", Regex.Matches(DATA041, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[22]), 0, 20);
                                                                    bool compare205 = Compare(result, sendback, 22);
                                                                    if (compare205 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P10 failure");
                                                                        return;
                                                                    }


                                                                    //write Macro ID in P15
                                                                    string H1 = Convert.ToString(MacriNumber, 16).PadLeft(4, '0');
                                                                    // The macro number as four upper-case hex digits
                                                                    // fills bytes 9 and 10: 150 gives "0096", so the
                                                                    // bytes read 00 96. Both lie in the span Compare
                                                                    // matches.
                                                                    string Data44 = "021202300F00000000" + H1.ToUpper() + "04000000000000000";
                                                                    result[23] = string.Join(" ", Regex.Matches(Data44, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[23]), 0, 20);

                                                                    // The 5 s pause sits between the send and
                                                                    // Compare, which then reads the reply.
                                                                    Thread.Sleep(5000);
                                                                    bool compare11 = Compare(result, sendback, 23);
                                                                    if (compare11 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P15 failure");
                                                                        return;
                                                                    }


                                                                    // Slot 24, fixed text.
                                                                    string DATA04 = "021202200A0000000000000400000000000000";//Motor   P10=0
                                                                    result[24] = string.Join(" ", Regex.Matches(DATA04, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[24]), 0, 20);
                                                                    bool compare04 = Compare(result, sendback, 24);
                                                                    if (compare04 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1990 failure");
                                                                        return;
                                                                    }

                                                                    // Rows 9 to 13 follow in slots 25 to 29, each as
                                                                    // four float bytes at bytes 7 to 10; the sensor
                                                                    // branches write the same five rows with the same
                                                                    // frame texts.
                                                                    string Data5 = "02120234380000" + parametervalue[9] + "04000000000000000";  //Motor_Nominal_Voltage
                                                                    result[25] = string.Join(" ", Regex.Matches(Data5, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[25]), 0, 20);
                                                                    bool compare5 = Compare(result, sendback, 25);
                                                                    if (compare5 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1080 failure");
                                                                        return;
                                                                    }

                                                                    // Row 10, slot 26.
                                                                    string Data6 = "021202343A0000" + parametervalue[10] + "04000000000000000";  //Motor_Rated_Current
                                                                    result[26] = string.Join(" ", Regex.Matches(Data6, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[26]), 0, 20);
                                                                    bool compare6 = Compare(result, sendback, 26);
                                                                    if (compare6 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1082 failure");
                                                                        return;
                                                                    }

                                                                    // Row 11, slot 27.
                                                                    string Data7 = "02120234600000" + parametervalue[11] + "04000000000000000";  //Motor_Rated_Power
                                                                    result[27] = string.Join(" ", Regex.Matches(Data7, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[27]), 0, 20);
                                                                    bool compare7 = Compare(result, sendback, 27);
                                                                    if (compare7 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1120 failure");
                                                                        return;
                                                                    }

                                                                    // Row 12, slot 28.
                                                                    string Data8 = "02120234610000" + parametervalue[12] + "04000000000000000"; //Motor_Rated_Speed
                                                                    result[28] = string.Join(" ", Regex.Matches(Data8, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[28]), 0, 20);
                                                                    bool compare8 = Compare(result, sendback, 28);
                                                                    if (compare8 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1121 failure");
                                                                        return;
                                                                    }

                                                                    // Row 13, slot 29; this text is one character
                                                                    // shorter than the four before, so all its
                                                                    // characters are matched into 19 pairs.
                                                                    string Data9 = "02120232800000" + parametervalue[13] + "0400000000000000";  //Motor_Rated_Frequency
                                                                    result[29] = string.Join(" ", Regex.Matches(Data9, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[29]), 0, 20);
                                                                    bool compare9 = Compare(result, sendback, 29);
                                                                    if (compare9 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P640 failure");
                                                                        return;
                                                                    }

                                                                }


                                                                // if PTC ,start SensorModule Parametrization.  start_SM

                                                                if (MacriNumber == 200 || MacriNumber == 201)
                                                                {
                                                                    // Entered for 200 and 201; the standard branch has
                                                                    // been skipped because the number is at least 200.
                                                                    // Slots 31 to 47 belong here.
                                                                    string DATA045 = "021202200A0000000100000400000000000000";//SM model p10=1
                                                                    result[31] = string.Join(" ", Regex.Matches(DATA045, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[31]), 0, 20);
                                                                    bool compare45 = Compare(result, sendback, 31);
                                                                    if (compare45 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P10 failure");
                                                                        return;
                                                                    }

                                                                    // Slot 32, with the sleep placed before the send as
                                                                    // in slot 8.
                                                                    string DATA46 = "021202206000000001000004000000000000000";//Set M60800 to 1
                                                                    result[32] = string.Join(" ", Regex.Matches(DATA46, "..").Cast<Match>().ToList());
                                                                    // One second before the write; Compare then adds its
                                                                    // own 100 ms before reading.
                                                                    Thread.Sleep(1000);
                                                                    sp1.Write(spWrite(result[32]), 0, 20);
                                                                    bool compare46 = Compare(result, sendback, 32);
                                                                    if (compare46 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P96 failure");
                                                                        return;
                                                                    }

                                                                    // Exactly one of the next two blocks runs, each with
                                                                    // its own fixed text and slot.
                                                                    if (MacriNumber == 200)
                                                                    {
                                                                        // Fixed value bytes, not built from MacriNumber as
                                                                        // in the standard branch. The 3 s pause below again
                                                                        // falls between the send and Compare's read.
                                                                        string DATA45123 = "021202300F00000000002904000000000000000";//Set P15 to 200
                                                                        result[33] = string.Join(" ", Regex.Matches(DATA45123, "..").Cast<Match>().ToList());
                                                                        sp1.Write(spWrite(result[33]), 0, 20);
                                                                        Thread.Sleep(3000);
                                                                        bool compare451 = Compare(result, sendback, 33);
                                                                        if (compare451 == false)
                                                                        {
                                                                            sp1.Close();
                                                                            MessageBox.Show("Write P15_200 failure");
                                                                            return;
                                                                        }
                                                                    }

                                                                    if (MacriNumber == 201)
                                                                    {
                                                                        // Slot 34, used only when the number is 201; the 3 s
                                                                        // pause again falls between send and read.
                                                                        string DATA45124 = "021202300F00000000002E04000000000000000";//Set 15 to 201
                                                                        result[34] = string.Join(" ", Regex.Matches(DATA45124, "..").Cast<Match>().ToList());
                                                                        sp1.Write(spWrite(result[34]), 0, 20);
                                                                        Thread.Sleep(3000);
                                                                        bool compare45124 = Compare(result, sendback, 34);
                                                                        if (compare45124 == false)
                                                                        {
                                                                            sp1.Close();
                                                                            MessageBox.Show("Write P15_201 failure");
                                                                            return;
                                                                        }
                                                                    }

                                                                    // Slot 35, fixed text.
                                                                    string DATA047 = "021202200A0000000100000400000000000000"; //Set P10 to 1
                                                                    result[35] = string.Join(" ", Regex.Matches(DATA047, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[35]), 0, 20);
                                                                    bool compare47 = Compare(result, sendback, 35);
                                                                    if (compare47 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P10 failure");
                                                                        return;
                                                                    }


                                                                    // Only row 9 goes out before the fixed frames in
                                                                    // slots 37 to 43; rows 10 to 13 follow them in slots
                                                                    // 44 to 47.
                                                                    string Data54 = "02120234380000" + parametervalue[9] + "04000000000000000";  //Motor_Nominal_Voltage
                                                                    result[36] = string.Join(" ", Regex.Matches(Data54, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[36]), 0, 20);
                                                                    bool compare54 = Compare(result, sendback, 36);
                                                                    if (compare54 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1080_200 failure");
                                                                        return;
                                                                    }

                                                                    // Slots 37 to 39 carry fixed text only.
                                                                    string Data062 = "02120232DA00000034FC000400000000000000";  //R_stator_lim
                                                                    result[37] = string.Join(" ", Regex.Matches(Data062, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[37]), 0, 20);
                                                                    bool compare061 = Compare(result, sendback, 37);
                                                                    if (compare061 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P730_200 failure");
                                                                        return;
                                                                    }

                                                                    string Data0623 = "02120232DC00000034FC030400000000000000";  //R_rotor_lim
                                                                    result[38] = string.Join(" ", Regex.Matches(Data0623, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[38]), 0, 20);
                                                                    bool compare0623 = Compare(result, sendback, 38);
                                                                    if (compare0623 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P732_200 failure");
                                                                        return;
                                                                    }


                                                                    // Fixed text; no workbook value.
                                                                    string Data06 = "02120224BA0000000600000400000000000000";  //motor_pole_sum=6
                                                                    result[39] = string.Join(" ", Regex.Matches(Data06, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[39]), 0, 20);
                                                                    bool compare065 = Compare(result, sendback, 39);
                                                                    if (compare065 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1210_200 failure");
                                                                        return;
                                                                    }

                                                                    // Row 14's raw text is spliced in, not its float
                                                                    // form. A one-character value such as 3 completes
                                                                    // byte 8 as 03, while a two-character value would
                                                                    // shift every later byte by one digit.
                                                                    string Data07 = "02120224BB0000000" + parametervalueint[14] + "00000400000000000000";  //Up_Encoder_Type
                                                                    result[40] = string.Join(" ", Regex.Matches(Data07, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[40]), 0, 20);
                                                                    bool compare7065 = Compare(result, sendback, 40);
                                                                    if (compare7065 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1211_200 failure");
                                                                        return;
                                                                    }

                                                                    // Row 15 as four float bytes at bytes 7 to 10.
                                                                    string Data08 = "02120234BC0000" + parametervalue[15] + "0400000000000000";  //Encoder_Mark_Number
                                                                    result[41] = string.Join(" ", Regex.Matches(Data08, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[41]), 0, 20);
                                                                    bool compare08 = Compare(result, sendback, 41);
                                                                    if (compare08 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1212_200 failure");
                                                                        return;
                                                                    }

                                                                    // Row 16, read only in this branch; the 17 rows
                                                                    // converted for 200 and 201 include it.
                                                                    string Data09 = "02120234BD0000" + parametervalue[16] + "0400000000000000";  //Encoder_Pulse_Number
                                                                    result[42] = string.Join(" ", Regex.Matches(Data09, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[42]), 0, 20);
                                                                    bool compare09 = Compare(result, sendback, 42);
                                                                    if (compare09 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1213_200 failure");
                                                                        return;
                                                                    }

                                                                    // Slot 43, fixed text.
                                                                    string Data010 = "02120224B00000000400000400000000000000";  //Incremental Encoder with individual track
                                                                    result[43] = string.Join(" ", Regex.Matches(Data010, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[43]), 0, 20);
                                                                    bool compare0010 = Compare(result, sendback, 43);
                                                                    if (compare0010 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1200_200 failure");
                                                                        return;
                                                                    }

                                                                    // Rows 10 to 13 in slots 44 to 47, with the same
                                                                    // frame texts as the standard branch.
                                                                    string Data61 = "021202343A0000" + parametervalue[10] + "04000000000000000";  //Motor Rated Current
                                                                    result[44] = string.Join(" ", Regex.Matches(Data61, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[44]), 0, 20);
                                                                    bool compare61 = Compare(result, sendback, 44);
                                                                    if (compare61 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1082_200 failure");
                                                                        return;
                                                                    }

                                                                    string Data62 = "02120234600000" + parametervalue[11] + "04000000000000000";  //Motor Rated Power
                                                                    result[45] = string.Join(" ", Regex.Matches(Data62, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[45]), 0, 20);
                                                                    bool compare62 = Compare(result, sendback, 45);
                                                                    if (compare62 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1120_200 failure");
                                                                        return;
                                                                    }

                                                                    string Data63 = "02120234610000" + parametervalue[12] + "04000000000000000"; //Motor Rated Speed
                                                                    result[46] = string.Join(" ", Regex.Matches(Data63, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[46]), 0, 20);
                                                                    bool compare63 = Compare(result, sendback, 46);
                                                                    if (compare63 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1121_200 failure");
                                                                        return;
                                                                    }

                                                                    // Row 13, slot 47, the last step of this branch.
                                                                    string Data64 = "02120232800000" + parametervalue[13] + "0400000000000000";  //Motor Rated Frequency
                                                                    result[47] = string.Join(" ", Regex.Matches(Data64, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[47]), 0, 20);
                                                                    bool compare64 = Compare(result, sendback, 47);
                                                                    if (compare64 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P640_200 failure");
                                                                        return;
                                                                    }


                                                                }


                                                                // if KTY ,start SensorModule Parametrization.  start_SM KTY

                                                                if (MacriNumber == 202 || MacriNumber == 203)
                                                                {
                                                                    // Entered for 202 and 203; slots 49 to 68 belong
                                                                    // here. Eleven fixed frames come before rows 9 to
                                                                    // 13, and rows 14 and 15 close the branch.
                                                                    string DATA145 = "021202200A0000000100000400000000000000";//SM model p10=1
                                                                    result[49] = string.Join(" ", Regex.Matches(DATA145, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[49]), 0, 20);
                                                                    bool compare145 = Compare(result, sendback, 49);
                                                                    if (compare145 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P10_202 failure");
                                                                        return;
                                                                    }


                                                                    // One of the two blocks runs, slot 50 for 202 and
                                                                    // slot 51 for 203.
                                                                    if (MacriNumber == 202)
                                                                    {
                                                                        string DATA145123 = "021202300F00000000003304000000000000000";//Set P15 to 0x33
                                                                        result[50] = string.Join(" ", Regex.Matches(DATA145123, "..").Cast<Match>().ToList());
                                                                        sp1.Write(spWrite(result[50]), 0, 20);
                                                                        Thread.Sleep(3000);
                                                                        bool compare1451 = Compare(result, sendback, 50);
                                                                        if (compare1451 == false)
                                                                        {
                                                                            sp1.Close();
                                                                            MessageBox.Show("Write P15_202 failure");
                                                                            return;
                                                                        }
                                                                    }

                                                                    if (MacriNumber == 203)
                                                                    {
                                                                        string DATA145124 = "021202300F00000000003604000000000000000";//Set 15 to 203,for 180kw SM.
                                                                        result[51] = string.Join(" ", Regex.Matches(DATA145124, "..").Cast<Match>().ToList());
                                                                        sp1.Write(spWrite(result[51]), 0, 20);
                                                                        Thread.Sleep(3000);
                                                                        bool compare145124 = Compare(result, sendback, 51);
                                                                        if (compare145124 == false)
                                                                        {
                                                                            sp1.Close();
                                                                            MessageBox.Show("Write P15_203 failure");
                                                                            return;
                                                                        }
                                                                    }

                                                                    // Slot 52, fixed text.
                                                                    string DATA147 = "021202200A0000000000000400000000000000"; //Set P10 to 0
                                                                    result[52] = string.Join(" ", Regex.Matches(DATA147, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[52]), 0, 20);
                                                                    bool compare147 = Compare(result, sendback, 52);
                                                                    if (compare147 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P10_202 failure");
                                                                        return;
                                                                    }

                                                                    // Slots 53 to 61 carry fixed text only; none depends
                                                                    // on the workbook.
                                                                    string Data154 = "02120233480000082AFC000400000000000000";  //N_ctrl_adapt_mode
                                                                    result[53] = string.Join(" ", Regex.Matches(Data154, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[53]), 0, 20);
                                                                    bool compare54 = Compare(result, sendback, 53);
                                                                    if (compare54 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P840_202 failure");
                                                                        return;
                                                                    }

                                                                    string Data062 = "021202334C0000082AFC010400000000000000";  //N_set_source_sel
                                                                    result[54] = string.Join(" ", Regex.Matches(Data062, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[54]), 0, 20);
                                                                    bool compare061 = Compare(result, sendback, 54);
                                                                    if (compare061 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P844_202 failure");
                                                                        return;
                                                                    }

                                                                    string Data0633 = "02120233500000082AFC020400000000000000";  //N_set_ n_set
                                                                    result[55] = string.Join(" ", Regex.Matches(Data0633, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[55]), 0, 20);
                                                                    bool compare0633 = Compare(result, sendback, 55);
                                                                    if (compare0633 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P848_202 failure");
                                                                        return;
                                                                    }


                                                                    // Slot 56, fixed text.
                                                                    string Data065 = "02120230678000082AFC070400000000000000";  //n_adapt_bal_cplSPEED
                                                                    result[56] = string.Join(" ", Regex.Matches(Data065, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[56]), 0, 20);
                                                                    bool compare065 = Compare(result, sendback, 56);
                                                                    if (compare065 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P2103_202 failure");
                                                                        return;
                                                                    }

                                                                    string Data07 = "0212023068800002D2FC050400000000000000";  //n_adapt_bal_cpl_duration
                                                                    result[57] = string.Join(" ", Regex.Matches(Data07, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[57]), 0, 20);
                                                                    bool compare08 = Compare(result, sendback, 57);
                                                                    if (compare08 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P2104_202 failure");
                                                                        return;
                                                                    }

                                                                    string Data09 = "021202341F0000082AFC080400000000000000";  //n_adapt_bal_cpl_CHANGEof_d
                                                                    result[58] = string.Join(" ", Regex.Matches(Data09, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[58]), 0, 20);
                                                                    bool compare09 = Compare(result, sendback, 58);
                                                                    if (compare09 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1055_202 failure");
                                                                        return;
                                                                    }

                                                                    string Data610 = "02120234200000082AFC090400000000000000";  //n_adapt_bal_cpl_CHANGEof_q
                                                                    result[59] = string.Join(" ", Regex.Matches(Data610, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[59]), 0, 20);
                                                                    bool compare0010 = Compare(result, sendback, 59);
                                                                    if (compare0010 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1056_202 failure");
                                                                        return;
                                                                    }

                                                                    string Data65 = "021202303380000034FC000400000000000000";  //n_ctrl_config
                                                                    result[60] = string.Join(" ", Regex.Matches(Data65, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[60]), 0, 20);
                                                                    bool compare65 = Compare(result, sendback, 60);
                                                                    if (compare65 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P2051_202 failure");
                                                                        return;
                                                                    }

                                                                    // Slot 61, fixed text; its failure message repeats
                                                                    // the one used for slot 60.
                                                                    string Data610622 = "02120230338001003FFC010400000000000000";  //T_max_factor
                                                                    result[61] = string.Join(" ", Regex.Matches(Data610622, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[61]), 0, 20);
                                                                    bool compare1062 = Compare(result, sendback, 61);
                                                                    if (compare1062 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P2051_202 failure");
                                                                        return;
                                                                    }

                                                                    // Rows 9 to 13 in slots 62 to 66.
                                                                    string Data066 = "02120234380000" + parametervalue[9] + "04000000000000000";  //Motor_Nominal_Voltage
                                                                    result[62] = string.Join(" ", Regex.Matches(Data066, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[62]), 0, 20);
                                                                    bool compare066 = Compare(result, sendback, 62);
                                                                    if (compare066 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1080_202 failure");
                                                                        return;
                                                                    }

                                                                    string Data067 = "021202343A0000" + parametervalue[10] + "04000000000000000";  //Motor_Rated_Current
                                                                    result[63] = string.Join(" ", Regex.Matches(Data067, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[63]), 0, 20);
                                                                    bool compare067 = Compare(result, sendback, 63);
                                                                    if (compare067 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1082_202 failure");
                                                                        return;
                                                                    }

                                                                    string Data068 = "02120234600000" + parametervalue[11] + "04000000000000000";  //Motor_Rated_Power
                                                                    result[64] = string.Join(" ", Regex.Matches(Data068, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[64]), 0, 20);
                                                                    bool compare068 = Compare(result, sendback, 64);
                                                                    if (compare068 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1120_202 failure");
                                                                        return;
                                                                    }

                                                                    string Data069 = "02120234610000" + parametervalue[12] + "04000000000000000";  //Motor_Rated_Speed
                                                                    result[65] = string.Join(" ", Regex.Matches(Data069, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[65]), 0, 20);
                                                                    bool compare069 = Compare(result, sendback, 65);
                                                                    if (compare069 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1121_202 failure");
                                                                        return;
                                                                    }

                                                                    // Row 13, slot 66.
                                                                    string Data0610 = "02120232800000" + parametervalue[13] + "0400000000000000";  //Motor_Rated_Frequency
                                                                    result[66] = string.Join(" ", Regex.Matches(Data0610, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[66]), 0, 20);
                                                                    bool compare0610 = Compare(result, sendback, 66);
                                                                    if (compare0610 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P640_202 failure");
                                                                        return;
                                                                    }

                                                                    // Row 14 raw again, with the same byte-8 splice as
                                                                    // the 200/201 branch; a one-character value keeps
                                                                    // the frame at 19 full pairs.
                                                                    string Data061123 = "02120220148000000" + parametervalueint[14] + "00000400000000000000";  //Encoder_Type
                                                                    result[67] = string.Join(" ", Regex.Matches(Data061123, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[67]), 0, 20);
                                                                    bool compare0611 = Compare(result, sendback, 67);
                                                                    if (compare0611 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P2020_202 failure");
                                                                        return;
                                                                    }

                                                                    // Row 15 as four float bytes at bytes 7 to 10, slot
                                                                    // 68.
                                                                    string Data06123 = "02120230288000" + parametervalue[15] + "0400000000000000";  //Encoder_Pulse_Number
                                                                    result[68] = string.Join(" ", Regex.Matches(Data06123, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[68]), 0, 20);
                                                                    bool compare06123 = Compare(result, sendback, 68);
                                                                    if (compare06123 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P2040_202 failure");
                                                                        return;
                                                                    }



                                                                }

                                                                // if PTC ,start SensorModule Parametrization.  start_SM PTC  THERMO-click type A

                                                                if (MacriNumber == 204)
                                                                {
                                                                    // Entered only for 204; fixed frames in slots 70 to
                                                                    // 75, then rows 9 to 13 in slots 76 to 80. No row
                                                                    // beyond 13 is read, matching the 14 rows converted
                                                                    // for 204.
                                                                    string DATA045 = "021202200A0000000100000400000000000000"; //Set P10 to 1
                                                                    result[70] = string.Join(" ", Regex.Matches(DATA045, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[70]), 0, 20);
                                                                    bool compare45 = Compare(result, sendback, 70);
                                                                    if (compare45 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P10_204 failure");
                                                                        return;
                                                                    }

                                                                    // Same frame text as slot 33 in the 200 branch, with
                                                                    // its own 3 s wait before Compare reads the reply.
                                                                    string DATA45123 = "021202300F00000000002904000000000000000";//Set P15 to 0x29
                                                                    result[71] = string.Join(" ", Regex.Matches(DATA45123, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[71]), 0, 20);
                                                                    Thread.Sleep(3000);
                                                                    bool compare451 = Compare(result, sendback, 71);
                                                                    if (compare451 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P15_204 failure");
                                                                        return;
                                                                    }

                                                                    string DATA147 = "021202200A0000000000000400000000000000";//Set P10 to 0
                                                                    result[72] = string.Join(" ", Regex.Matches(DATA147, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[72]), 0, 20);
                                                                    bool compare147 = Compare(result, sendback, 72);
                                                                    if (compare147 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P10_204 failure");
                                                                        return;
                                                                    }

                                                                    // Slots 73 to 75 carry fixed text only.
                                                                    string Data154 = "021202334800000401FC000400000000000000";  //P840
                                                                    result[73] = string.Join(" ", Regex.Matches(Data154, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[73]), 0, 20);
                                                                    bool compare154 = Compare(result, sendback, 73);
                                                                    if (compare154 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P840_204 failure");
                                                                        return;
                                                                    }

                                                                    string Data0625 = "021202334C0000000100000400000000000000";  //P844
                                                                    result[74] = string.Join(" ", Regex.Matches(Data0625, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[74]), 0, 20);
                                                                    bool compare0625 = Compare(result, sendback, 74);
                                                                    if (compare0625 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P844_204 failure");
                                                                        return;
                                                                    }


                                                                    // Slot 75, fixed text.
                                                                    string Data065 = "0212023459000002D2FC010400000000000000";  //P1113
                                                                    result[75] = string.Join(" ", Regex.Matches(Data065, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[75]), 0, 20);
                                                                    bool compare065 = Compare(result, sendback, 75);
                                                                    if (compare065 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1113_204 failure");
                                                                        return;
                                                                    }



                                                                    // Rows 9 to 13 in slots 76 to 80.
                                                                    string DATA066 = "02120234380000" + parametervalue[9] + "04000000000000000";  //Motor_Nominal_Voltage
                                                                    result[76] = string.Join(" ", Regex.Matches(DATA066, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[76]), 0, 20);
                                                                    bool compare066 = Compare(result, sendback, 76);
                                                                    if (compare066 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1080_204 failure");
                                                                        return;
                                                                    }

                                                                    string Data067 = "021202343A0000" + parametervalue[10] + "04000000000000000";  //Motor_Rated_Current
                                                                    result[77] = string.Join(" ", Regex.Matches(Data067, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[77]), 0, 20);
                                                                    bool compare067 = Compare(result, sendback, 77);
                                                                    if (compare067 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1082_204 failure");
                                                                        return;
                                                                    }

                                                                    string Data068 = "02120234600000" + parametervalue[11] + "04000000000000000";  //Motor_Rated_Power
                                                                    result[78] = string.Join(" ", Regex.Matches(Data068, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[78]), 0, 20);
                                                                    bool compare068 = Compare(result, sendback, 78);
                                                                    if (compare068 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1120_204 failure");
                                                                        return;
                                                                    }

                                                                    string Data069 = "02120234610000" + parametervalue[12] + "04000000000000000";  //Motor_Rated_Speed
                                                                    result[79] = string.Join(" ", Regex.Matches(Data069, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[79]), 0, 20);
                                                                    bool compare069 = Compare(result, sendback, 79);
                                                                    if (compare069 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1121_204 failure");
                                                                        return;
                                                                    }

                                                                    string Data0610 = "02120232800000" + parametervalue[13] + "0400000000000000";  //Motor_Rated_Frequency
                                                                    result[80] = string.Join(" ", Regex.Matches(Data0610, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[80]), 0, 20);
                                                                    bool compare0610 = Compare(result, sendback, 80);
                                                                    if (compare0610 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P640_204 failure");
                                                                        return;
                                                                    }


                                                                }


                                                                //Optimize if KTY ,start SensorModule Parametrization.  start_SM KTY

                                                                if (MacriNumber == 205)
                                                                {
                                                                    // Entered only for 205; slots 82 to 96. Rows 14 and
                                                                    // 15 go out as float bytes here, unlike the 202/203
                                                                    // branch, where row 14 is spliced as raw text.
                                                                    string DATA145 = "021202200A0000000100000400000000000000";//SM model p10=1
                                                                    result[82] = string.Join(" ", Regex.Matches(DATA145, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[82]), 0, 20);
                                                                    bool compare145 = Compare(result, sendback, 82);
                                                                    if (compare145 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P10_205 failure");
                                                                        return;
                                                                    }



                                                                    // Same frame text as slot 71 in the 204 branch.
                                                                    string DATA145123 = "021202300F00000000002904000000000000000";//Set P15 to 0x29
                                                                    result[83] = string.Join(" ", Regex.Matches(DATA145123, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[83]), 0, 20);
                                                                    Thread.Sleep(3000);
                                                                    bool compare1451 = Compare(result, sendback, 83);
                                                                    if (compare1451 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P15_205 failure");
                                                                        return;
                                                                    }

                                                                    string DATA147 = "021202200A0000000000000400000000000000"; //Set P10 to 0
                                                                    result[84] = string.Join(" ", Regex.Matches(DATA147, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[84]), 0, 20);
                                                                    bool compare147 = Compare(result, sendback, 84);
                                                                    if (compare147 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P10_205 failure");
                                                                        return;
                                                                    }

                                                                    // Slots 85 to 89 carry fixed text only.
                                                                    string Data154 = "0212023348000002D2FC000400000000000000";  // N-ctrl adapt mode
                                                                    result[85] = string.Join(" ", Regex.Matches(Data154, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[85]), 0, 20);
                                                                    bool compare154 = Compare(result, sendback, 85);
                                                                    if (compare154 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P840_205 failure");
                                                                        return;
                                                                    }

                                                                    string Data0625 = "021202334C0000000100000400000000000000";  // N_set_sel_src
                                                                    result[86] = string.Join(" ", Regex.Matches(Data0625, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[86]), 0, 20);
                                                                    bool compare0625 = Compare(result, sendback, 86);
                                                                    if (compare0625 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P844_205 failure");
                                                                        return;
                                                                    }

                                                                    string Data065 = "021202340B000002D2FC010400000000000000";  // T_set_source_skipC31.
                                                                    result[87] = string.Join(" ", Regex.Matches(Data065, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[87]), 0, 20);
                                                                    bool compare065 = Compare(result, sendback, 87);
                                                                    if (compare065 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1035_205 failure");
                                                                        return;
                                                                    }

                                                                    string Data0621 = "021202340C000002D2FC020400000000000000";  // T_set
                                                                    result[88] = string.Join(" ", Regex.Matches(Data0621, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[88]), 0, 20);
                                                                    bool compare0621 = Compare(result, sendback, 88);
                                                                    if (compare0621 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1036_205 failure");
                                                                        return;
                                                                    }

                                                                    // Slot 89, fixed text.
                                                                    string Data062 = "021202342E0000041AFC000400000000000000";  // M_set_adapt_mode
                                                                    result[89] = string.Join(" ", Regex.Matches(Data062, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[89]), 0, 20);
                                                                    bool compare6231 = Compare(result, sendback, 89);
                                                                    if (compare6231 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1070_205 failure");
                                                                        return;
                                                                    }


                                                                    // Rows 9 to 13 in slots 90 to 94.
                                                                    string Data66 = "02120234380000" + parametervalue[9] + "04000000000000000";  //Motor_Nominal_Voltage
                                                                    result[90] = string.Join(" ", Regex.Matches(Data66, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[90]), 0, 20);
                                                                    bool compare66 = Compare(result, sendback, 90);
                                                                    if (compare66 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1080_205 failure");
                                                                        return;
                                                                    }

                                                                    string Data67 = "021202343A0000" + parametervalue[10] + "04000000000000000";  //Motor_Rated_Current
                                                                    result[91] = string.Join(" ", Regex.Matches(Data67, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[91]), 0, 20);
                                                                    bool compare67 = Compare(result, sendback, 91);
                                                                    if (compare67 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1082_205 failure");
                                                                        return;
                                                                    }

                                                                    string Data68 = "02120234600000" + parametervalue[11] + "04000000000000000";  //Motor_Rated_Power
                                                                    result[92] = string.Join(" ", Regex.Matches(Data68, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[92]), 0, 20);
                                                                    bool compare68 = Compare(result, sendback, 92);
                                                                    if (compare68 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1120_205 failure");
                                                                        return;
                                                                    }

                                                                    string Data69 = "02120234610000" + parametervalue[12] + "04000000000000000";  //Motor_Rated_Speed
                                                                    result[93] = string.Join(" ", Regex.Matches(Data69, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[93]), 0, 20);
                                                                    bool compare69 = Compare(result, sendback, 93);
                                                                    if (compare69 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1121_205 failure");
                                                                        return;
                                                                    }

                                                                    string Data610 = "02120232800000" + parametervalue[13] + "0400000000000000";  //Motor_Rated_Frequency
                                                                    result[94] = string.Join(" ", Regex.Matches(Data610, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[94]), 0, 20);
                                                                    bool compare610 = Compare(result, sendback, 94);
                                                                    if (compare610 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P640_205 failure");
                                                                        return;
                                                                    }


                                                                    // Row 14 as four float bytes at bytes 7 to 10; the
                                                                    // 16 rows converted for 205 include it.
                                                                    string Data066 = "021202340D0000" + parametervalue[14] + "0400000000000000";  //Encoder_Pulse_Number
                                                                    result[95] = string.Join(" ", Regex.Matches(Data066, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[95]), 0, 20);
                                                                    bool compare066 = Compare(result, sendback, 95);
                                                                    if (compare066 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1037_205 failure");
                                                                        return;
                                                                    }

                                                                    // Row 15, slot 96, the branch's last step.
                                                                    string Data067 = "021202340E0000" + parametervalue[15] + "0400000000000000";  //Kp_n_ctrl
                                                                    result[96] = string.Join(" ", Regex.Matches(Data067, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[96]), 0, 20);
                                                                    bool compare067 = Compare(result, sendback, 96);
                                                                    if (compare067 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        MessageBox.Show("Write P1038_205 failure");
                                                                        return;
                                                                    }



                                                                }


                                                                // Reached after any macro branch, when row 8 matches
                                                                // none of them, and also when identification was
                                                                // declined. Optimize reads the workbook again and
                                                                // polls until one valid reply arrives.
                                                                bool isOptimize = Optimize();
                                                                if (isOptimize == true)
                                                                {

                                                                    //Automatic motor identification success
                                                                    Thread.Sleep(1000);
                                                                    // Success path: two frames written back to back
                                                                    // without Compare, so no reply is read for either.
                                                                    string DATA97 = "02120223CB0000000100000400000000000000";  // Write P971=1
                                                                    result[97] = string.Join(" ", Regex.Matches(DATA97, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[97]), 0, 20);
                                                                   

                                                                    //write 971=0
                                                                    string DATA09 = "02120223CB0000000000000400000000000000";//stop macro
                                                                    // Reuses slot 101, replacing the identification
                                                                    // frame stored there.
                                                                    result[101] = string.Join(" ", Regex.Matches(DATA09, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[101]), 0, 20);
                                                                    Thread.Sleep(2000);

                                                                    // All frame slots are cleared before the port
                                                                    // closes, as on the cancel path.
                                                                    for (int s = 0; s <= 199; s++)
                                                                    {
                                                                        result[s] = null;
                                                                    }
                                                                    // sendback keeps its replies after this close.
                                                                    sp1.Close();
                                                                    MessageBox.Show("Parameter have been set ");

                                                                }

                                                                else
                                                                {
                                                                    // Failure path: two confirmed writes in slots 98 and
                                                                    // 99, then the same unconfirmed pair as the success
                                                                    // path, in slots 81 and 100, with a sleep before and
                                                                    // after.
                                                                    Thread.Sleep(1000);
                                                                    string DATA88 = "02120227760000000000000400000000000000";//Set P1910 to 0
                                                                    result[98] = string.Join(" ", Regex.Matches(DATA88, "..").Cast<Match>().ToList());
                                                                    sp1.Write(spWrite(result[98]), 0, 20);
                                                                    // A false result closes the port and shows a
                                                                    // message; the else chain then ends without clearing
                                                                    // the slots.
                                                                    bool compare87 = Compare(result, sendback, 98);
                                                                    if (compare87 == false)
                                                                    {
                                                                        sp1.Close();
                                                                        // After this message the method returns without the
                                                                        // closing pair of frames.
                                                                        MessageBox.Show("Write P1910_205 failure");
                                                                    }


                                                                    else
                                                                    {
                                                                        // Slot 99; same pattern, one second before the send.
                                                                        Thread.Sleep(1000);
                                                                        string DATA89 = "02120227A80000000000000400000000000000";//Set P1960 to 0
                                                                        result[99] = string.Join(" ", Regex.Matches(DATA89, "..").Cast<Match>().ToList());
                                                                        sp1.Write(spWrite(result[99]), 0, 20);
                                                                        bool compare88 = Compare(result, sendback, 99);
                                                                        if (compare88 == false)
                                                                        {
                                                                            sp1.Close();
                                                                            MessageBox.Show("Write P1960_205 failure");
                                                                        }

                                                                        else
                                                                        {

                                                                            Thread.Sleep(1000);
                                                                            // Same frame text as slot 97, written without
                                                                            // confirmation.
                                                                            string DATA90 = "02120223CB0000000100000400000000000000";
                                                                            result[81] = string.Join(" ", Regex.Matches(DATA90, "..").Cast<Match>().ToList());
                                                                            sp1.Write(spWrite(result[81]), 0, 20);
                                                                            Thread.Sleep(2000);
                                                                            string DATA091 = "02120223CB0000000000000400000000000000";
                                                                            result[100] = string.Join(" ", Regex.Matches(DATA091, "..").Cast<Match>().ToList());
                                                                            sp1.Write(spWrite(result[100]), 0, 20);
                                                                            Thread.Sleep(2000);

                                                                            // Clears the slots only on this fully written path.
                                                                            for (int s = 0; s <= 199; s++)
                                                                            {
                                                                                result[s] = null;
                                                                            }
                                                                            sp1.Close();
                                                                            MessageBox.Show("Automatic identification unsuccessful,all parameters have been set");

                                                                        }
                                                                    }
                                                                }

                                                            }

                                                        }

                                                    }

                                                }

                                            }

                                        }

                                    }

                                }

                            }

                        }

                    }

                }

            }

        }


        // To read data from excel
        public DataTable ReadSheet1ofExcel(string filePath)
        {
            // The connection string names the ACE OLE DB provider, which must be installed. With
            // no HDR setting the provider takes the first sheet row as column names, so Rows[0] is
            // the sheet's second row.
            DataSet ds = null;
            OleDbConnection conn = null;
            try
            {
                string strConn = null;
                // filePath goes into the connection string as passed.
                strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=Excel 12.0";


                // Opening the connection opens the workbook file; a missing file or provider
                // throws here and lands in the catch.
                conn = new OleDbConnection(strConn);
                conn.Open();

                // [sheet1$] names the worksheet called sheet1, not the first sheet by position; a
                // workbook without a sheet of that name makes Fill throw, and the reason is shown.
                string strExcel = "select * from [sheet1$]";
                //select 结果放入OleDbDataAdapter中 
                OleDbDataAdapter myCommand = null;
                myCommand = new OleDbDataAdapter(strExcel, conn);
                ds = new DataSet();
                // Fill names the table "sheet1", the key the return looks up.
                myCommand.Fill(ds, "sheet1");
            }
            catch (Exception ex)
            {
                // Failures to open or read only show a dialog; the caller learns of them through a
                // null result.
                MessageBox.Show("Data binding execl failed! Reason:" + ex.Message, "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                // Closing in finally releases the workbook file whether or not Fill succeeded.
                if (conn != null) conn.Close();
            }
            // After a failure, shown above, the result is null.
            return ds == null ? null : ds.Tables["sheet1"];
        }

        /// <summary>
        /// XORs every byte of data, the last one included. spWrite calls it while the last byte is
        /// still 0, so the result covers bytes 0 to 18. For 02 12 02 10 0A followed by zeros and
        /// one 04, the running value goes 02, 10, 12, 02, 08 and ends at 0C. Empty input gives 0;
        /// null throws when Length is read.
        /// </summary>
        public byte GetBCCXorCode(byte[] data)
        {
            byte BCC = 0;
            // The XOR runs over the whole array, so padding zeros do not change the result.
            int Len = data.Length;

            // XOR is order-free, so the same bytes in any order give the same check byte.
            for (int i = 0; i < Len; i++)
            {
                BCC = (byte)(BCC ^ data[i]);
            }
            return BCC;
        }


        /// <summary>
        /// Turns spaced hex text into a 20-byte frame: the first 19 space-separated tokens are
        /// parsed as hex into bytes 0 to 18, and byte 19 is their XOR. Every frame in this class
        /// goes through here before sp1.Write.
        /// </summary>
        private byte[] spWrite(string strArray)//将命令转换成共20为的格式
        {

            // "0X" prefixes are removed and both the ideographic and the ASCII comma become
            // spaces, so "0X02,0X12" ends as "02 12".
            string strArray1 = strArray.Replace("0X", "").Replace('，', ' ').Replace(',', ' ').Trim();
            // Splits on single spaces; "0X02, 0X12" leaves two spaces in a row and thus an empty
            // token between "02" and "12".
            string[] hnu = strArray1.Split(' ');
            byte[] lfm = new byte[20];
            int n = 0;

            // Looks at exactly 19 tokens: fewer than 19 throws IndexOutOfRangeException, and
            // tokens past the 19th are ignored.
            for (int i = 0; i < 19; i++)
            {
                int a = 0;
                // An empty token is skipped but still counts toward the 19, so each empty token
                // costs one byte at the end.
                if (hnu[i] == "")
                {
                    continue;
                }
                else
                {
                    // A non-hex token throws FormatException here, outside the try. A two-digit
                    // token is at most FF, so the overflow below needs a longer token such as
                    // "1FF".
                    a = Convert.ToInt32(hnu[i], 16);
                    try
                    {
                        // Convert.ToByte throws OverflowException for values above 255; the catch
                        // shows a message and returns null.
                        lfm[n] = Convert.ToByte(a);
                    }
                    catch (Exception)
                    {

                        MessageBox.Show("Bytes out of bounds,enter byte by byte！", "Error");
                        return null;
                    }
                    // n counts only filled bytes, so skipped tokens leave zeros at the end of the
                    // frame rather than gaps between bytes.
                    n++;
                }
            }
            byte BCC = 0;
            BCC = GetBCCXorCode(lfm);
            // The check byte goes in the last of the 20 positions.
            lfm[lfm.Length - 1] = BCC;

            return lfm;

        }


        /// <summary>
        /// Confirms one write. It reads the reply to the frame held in result[CompareNumber], which
        /// the caller has sent, into sendback at the same index and checks it against the request;
        /// each further round sends the frame again and reads its reply. Returns false
        /// after 100 attempts without a match.
        /// </summary>
        private bool Compare(string[] receviedata, string[] senddata, int CompareNumber)
        {

            // "123" is the set of accepted characters at position 9, the high nibble of byte 3 in
            // the spaced text.
            string b = "123";
            bool finish = false;
            bool isrecocerrect1 = false;
            bool isrecocerrect2 = false;

            // The slot is kept in the compare field and read from there in the loop.
            compare = CompareNumber;
            int num = 0;
            while (finish == false)
            {

                // Rounds run only while the slot holds a frame; every call in OneButtonTuning
                // fills the slot just before calling.
                if (result[compare] != null)
                {
                    isrecocerrect1 = false;
                    isrecocerrect2 = false;
                    if (num > 0) // the caller has made the first send
                    sp1.Write(spWrite(result[compare]), 0, 20);

                    Thread.Sleep(100);  //Bug track ,must be 100ms   C°

                    // spRead's text starts with "02" and the length byte in decimal, then the
                    // payload; with a payload of 18 bytes it reads "02 18 ..." and pair k is
                    // payload byte k−2, so the positions below line up with the request's spaced
                    // text.
                    sendback[compare] = spRead(rectemp);

                    // A reply shorter than 32 characters, fewer than 11 pairs, makes the Substring
                    // calls throw; nothing here catches it.
                    if (b.Contains(sendback[compare].Substring(9, 1)))
                    {
                        isrecocerrect1 = true;
                    }

                    // Characters 10 to 31 are the low nibble of byte 3 and bytes 4 to 10. For a
                    // request whose byte 3 is 20, a reply with byte 3 at 10 and bytes 4 to 10
                    // unchanged passes, because the high nibble only has to be 1 to 3.
                    string S0001 = sendback[compare].Substring(10, 22);
                    string S001 = result[compare].Substring(10, 22);

                    if (S0001.Equals(S001))
                    {
                        isrecocerrect2 = true;
                    }

                    // Both checks must be met by the same reply. Each round after the first sends
                    // the frame again; every round waits 100 ms and then blocks in spRead until a
                    // reply arrives. After 100 rounds the method gives up and returns false.
                    finish = isrecocerrect1 & isrecocerrect2;

                    num++;
                    // num counts rounds that got a reply; a read that waits in spRead's retry
                    // dialog does not add a round.
                    if (num >= 100)
                    {
                        break;
                    }
                }
            }

            // false only after 100 rounds; true as soon as one reply passes both checks.
            return finish;
        }

        //Check whether the inverter status is ready.
        private bool Deviceready()
        {
            // Polls a fixed read frame and reports through character 25, the low nibble of reply
            // byte 8; true means that character is in the not-ready set.
            bool isnotOK = false;
            int count = 0;
            bool isrecival1 = false;
            bool isrecival2 = false;
            string a = "123";
            bool finish = false;

            byte[] rectemp1 = new byte[18];

            // Keeps the latest reply so that its status character can be read after the loop.
            string OP_M60771 = null;
            // Repeats until one reply passes both checks, for at most 100 polls.
            while (finish == false && count < 100)
            {
                isrecival1 = false;
                isrecival2 = false;
                // The frame text is rebuilt on each poll; only its characters 10 to 13 are matched
                // in the reply.
                string WritePar = "02120213830000000000000400000000000000";

                //Value Write

                string r1131 = string.Join(" ", Regex.Matches(WritePar, "..").Cast<Match>().ToList());
                // Each poll sends a new frame, unlike Compare, which resends a stored one.
                sp1.Write(spWrite(r1131), 0, 20);

                Thread.Sleep(100);

                // spRead blocks until a reply arrives; a timeout there shows its own retry dialog.
                string res = spRead(rectemp1);
                OP_M60771 = res;
                string M60771 = res.Substring(9, 1);

                if (a.Contains(M60771))
                {
                    isrecival1 = true;
                }


                // Characters 10 to 13 are the low nibble of byte 3 and all of byte 4: for this
                // request, replies with bytes 3 and 4 reading 13 83 or 23 83 pass, 43 83 does not.
                string NS_M60771 = res.Substring(10, 4);
                if (res.Substring(10, 4).Equals(r1131.Substring(10, 4)))

                {
                    isrecival2 = true;
                }


                // Both checks must hold for the same reply.
                finish = isrecival1 & isrecival2;

                count++;

            }

            if (finish)
            {
                // "F6E73" is the set counted as not ready: a 6 gives true and the caller polls
                // again, a 0 gives false and the caller moves on.
                string RREADY = "F6E73";

                string StatuID = OP_M60771.Substring(25, 1);


                isnotOK = RREADY.Contains(StatuID);


            }

            // After 100 polls the message is shown and the status result is still returned: false
            // when no poll brought a valid reply, so callers stop polling.
            if (count >= 100)
            {
                MessageBox.Show("Please check the status of the device");
                return isnotOK;
            }

            // Reached when a valid reply arrived before the hundredth poll.
            return isnotOK;

        }


        //Check whether the inverter is fault.
        private bool NoFault()
        {
            // Returns true when the drive's status character shows a fault or cannot be read,
            // false otherwise, despite the method's name. Polls a fixed read frame until a reply has 1–3 as the
            // high nibble of byte 3 and echoes the request's characters 10–13.
            bool isnotOK = false;
            // num caps the polls at 100.
            int num = 0;
            bool isrecival1 = false;
            bool isrecival2 = false;
            // "89ABCDE" is the set counted as a fault at character 25: a 9 gives true, a 0 or an F
            // gives false.
            string b = "89ABCDE";
            string a = "123";
            bool finish = false;

            // Local buffer passed to spRead; the field of the same name is not used here.
            byte[] rectemp = new byte[20];

            string r1131;

            string M60771 = null;
            while (finish == false)
            {
                isrecival1 = false;
                isrecival2 = false;
                // For this request a reply with bytes 3 and 4 reading 10 8B, 20 8B or 30 8B passes
                // both checks.
                string DATA = "021202108B8000000000000400000000000000";
                r1131 = string.Join(" ", Regex.Matches(DATA, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(r1131), 0, 20);
                Thread.Sleep(100);
                string res1 = spRead(rectemp);

                M60771 = res1;
                // Position 9 is the high nibble of byte 3.
                string M60771_2794 = res1.Substring(9, 1);

                if (a.Contains(M60771_2794))
                {
                    isrecival1 = true;
                }


                // Compares the low nibble of byte 3 and byte 4 with the request.
                if (r1131.Substring(10, 4).Equals(res1.Substring(10, 4)))
                {
                    isrecival2 = true; //1D8E
                }

                // Both checks must hold for the same reply before the status character is read.
                finish = isrecival1 & isrecival2;


                num++;

                // The poll count reaches 100 only without a reply that passes.
                if (num >= 100)
                {
                    MessageBox.Show("Please check the status of the device");
                    return true;

                }

            }
            // Character 25 is the low nibble of byte 8. Any of 8 to E makes the method return
            // true, and every caller treats true as an active fault. When 100 polls bring no valid
            // reply, the method returns true after its message, so callers stop as on a fault.
            string res = M60771.Substring(25, 1);

            // Only the last valid reply counts; earlier replies that failed the checks are
            // ignored.
            if (b.Contains(res))
            {
                isnotOK = true;
            }
            return isnotOK;

        }




        //Motor Optimization
        private bool Optimize()
        {
            // isnotOK stays false and is returned by every early exit, so a missing workbook or
            // 100 invalid replies both count as unsuccessful identification.
            bool isok = false;
            bool isnotOK = false;
            int num = 0;
            bool isrecival1 = false;
            bool isrecival2 = false;

            bool isthirt = false;
            bool isfourth = false;


            // "45CD" is accepted at character 31 in most cases, "CD" when row 7 reads exactly
            // "20"; the choice is made after the loop.
            string A = "45CD";
            // The narrower set applies to the same row-7 case that runs the extra frames in
            // OneButtonTuning.
            string ASM = "CD";
            string a = "123";
            bool finish = false;




            byte[] rectemp1 = new byte[20];
            string res1 = null;

            //check the motor cable length
            DataTable motorinformation = ReadSheet1ofExcel(path);
            if (motorinformation == null) return isnotOK; // the reader has shown why
            // Row 7 again as raw text, compared with "20" exactly as in OneButtonTuning; a value
            // with spaces around it takes the wider set.
            string Insulated_Sheath = motorinformation.Rows[7][1].ToString();
            string M60771 = null;

            while (finish == false)
            {
                isrecival1 = false;
                isrecival2 = false;
                string DATA = "02120217858000000000000400000000000000"; //Read M60772 to identify wether automatic motor idenfication is successful.
                string r1131 = string.Join(" ", Regex.Matches(DATA, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(r1131), 0, 20);
                Thread.Sleep(100);
                res1 = spRead(rectemp1);
                // Position 9, the high nibble of byte 3; for this request replies with bytes 3 and
                // 4 reading 17 85, 27 85 or 37 85 pass.
                string Motor_optimized = res1.Substring(9, 1);

                if (a.Contains(Motor_optimized))
                {
                    isrecival1 = true;
                }


                // Low nibble of byte 3 and all of byte 4 compared with the request.
                if (res1.Substring(10, 4).Equals(r1131.Substring(10, 4)))
                {
                    isrecival2 = true; //1D8E
                }

                finish = isrecival1 & isrecival2;

                num++;

                if (num >= 100)
                {
                    // Gives up after 100 polls without a valid reply, with the message and false,
                    // which the caller takes as unsuccessful identification.
                    MessageBox.Show("Automatic identification failure");
                    return isnotOK;

                }

            }



            // Character 31 is the low nibble of reply byte 10. A byte ending in C succeeds in both
            // cases; one ending in 4 succeeds only when row 7 is not "20"; one ending in 0 fails
            // in both.
            M60771 = res1.Substring(31, 1);
            if (Insulated_Sheath == "20")
            {
                isthirt = ASM.Contains(M60771);
                finish = isthirt;
            }
            else
            {
                isfourth = A.Contains(M60771);
                finish = isfourth;
            }

            // finish now holds the set test, not the loop's end condition.
            isok = finish;

            return isok;

        }

        /// <summary>
        /// Succeeds only when one reply passes three checks: character 9 in 1 to 3, the low nibble
        /// of byte 3 and byte 4 repeating the request, and byte 8 reading exactly 1F.
        /// </summary>
        private bool P10ready() //Used to check whether the state of the serial port and inverter can communicate normally
        {
            bool isok1 = false;
            int count = 0;
            bool isrecival1 = false;
            bool isrecival2 = false;
            string a = "123";
            bool finish = false;
            byte[] rectemp2 = new byte[20];
            string M60771 = null;
            bool issecond = false;
            // Contains on a two-character piece is true only for "1F" itself, so 1F passes and 1E
            // or F1 do not.
            string E2 = "1F";

            while (finish == false)
            {
                isrecival1 = false;
                isrecival2 = false;
                issecond = false;
                string WritePar = "02120210020000000000000400000000000000"; //P10 is 0,read-only

                //Value Write

                string r1131 = string.Join(" ", Regex.Matches(WritePar, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(r1131), 0, 20);

                Thread.Sleep(100);

                string res = spRead(rectemp2);
                // For this request replies with bytes 3 and 4 reading 10 02, 20 02 or 30 02 pass
                // the first two checks.
                M60771 = res.Substring(9, 1);

                if (a.Contains(M60771))
                {
                    isrecival1 = true;
                }

                string NS_M60771 = res.Substring(10, 4);
                if (res.Substring(10, 4).Equals(r1131.Substring(10, 4)))
                {
                    isrecival2 = true; //1D8E
                }

                // Characters 24 and 25 are both digits of byte 8.
                if (E2.Contains(res.Substring(24, 2)))
                {
                    issecond = true;
                    // 完全OK
                }


                // All three checks must hold for one reply; otherwise another frame is sent.
                finish = isrecival1 & isrecival2 & issecond;

                count++;

                if (count >= 100)
                {
                    // After 100 polls the method ends with false; true comes only from a loop that
                    // ended on a reply passing all three checks.
                    MessageBox.Show("Please check the status of the device,r002");
                    return isok1;
                }


            }
            if (finish)
            {
                isok1 = true;
            }

            return isok1;


        }


        /// <summary>
        /// Only checks that a reply string came back; its content is not compared with the test
        /// frame.
        /// </summary>
        private bool DataOK(string[] recevie, string[] send)
        {

            bool isok = false;

            // The caller has sent the test frame in result[199]; its reply is read after a 1 s wait.
            Thread.Sleep(1000);
            // Uses the rectemp field as the buffer argument and stores the reply in slot 199, the
            // slot of the test frame.
            sendback[199] = spRead(rectemp);

            // A null here would mean no reply text was built.
            if (sendback[199] == null)
            {
                isok = false;
            }
            else
            {
                isok = true;
            }

            return isok;

        }



        /// <summary>
        /// Reads one reply: two header bytes, then as many payload bytes as the second header byte
        /// gives, and returns them as spaced upper-case hex text. Reads go through sp1; the first
        /// header byte is read but not checked.
        /// </summary>
        public string spRead(byte[] receive)
        {
            if (Type.GetType("Mono.Runtime") == null) // Mono does not implement this setter; nothing here handles DataReceived
            sp1.ReceivedBytesThreshold = 20;
            // Set again on each call so the three-second limit applies whatever was set before.
            sp1.ReadTimeout = 3000; //不然会产生非法访问异常。

            string recmessage = null; // 存储数值的
            string recmessage1 = null;
            string spreturnmessage = null;
            

            // Header buffer; only its second byte, the length, is used.
            byte[] receive1 = new byte[2];
           
            while (true)
            {

                int got = 0;
                while (got < 2)
                {
                    try
                    {
                        // Reads the two header bytes, which may come in pieces. A read timeout of
                        // 3 s lands in the catch: OK retries the read and Cancel ends the whole
                        // process.
                        got += sp1.Read(receive1, got, 2 - got);
                    }
                    catch
                    {

                        DialogResult dr = MessageBox.Show("Please check the serial port setting and the cable!", "Message", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                        if (dr == DialogResult.OK)
                        {
                        }
                        else
                        {
                            System.Environment.Exit(0);
                        }


                    }
                }



                // Round-trips the length byte through two hex digits, so sp_length equals
                // receive1[1], from 0 to 255.
                int sp_length = Convert.ToInt32((receive1[1].ToString("X2")), 16);
                

                // A zero length reads a fresh two-byte header; the outer loop ends only after a
                // non-empty payload.
                if (sp_length != 0)
                {
                    // Sized from the header, so a reply of 2 + sp_length bytes is read in full
                    // before returning.
                    byte[] receive2 = new byte[sp_length];

                    got = 0;
                    while (got < sp_length)
                    {
                         try
                         {
                            // The payload may come in pieces too; OK after a timeout reads the rest.
                            got += sp1.Read(receive2, got, sp_length - got);
                         }
                         catch
                        {
                            DialogResult result = MessageBox.Show("Please check the serial port setting and the cable!", "Message", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                            if (result == DialogResult.OK)
                            {
                            }
                            else
                            {
                                System.Environment.Exit(0);
                            }

                         }
                    }
                    

                    // Payload bytes become upper-case hex pairs, 0x0A giving "0A".
                    for (int k = 0; k < sp_length; k++)
                    {
                        recmessage += receive2[k].ToString("X2");
                    }

                    // The returned text always starts with "02", and the length byte is added in
                    // decimal, not hex: 18 gives "18", 0x0A gives "10". Callers read fixed
                    // positions, which line up only when this piece has two digits, that is for
                    // lengths 10 to 99.
                    recmessage1 = "02" + receive1[1].ToString() + recmessage.ToString();

                    // Split into spaced pairs the same way as the request frames, so positions can
                    // be compared one for one.
                    spreturnmessage = string.Join(" ", Regex.Matches(recmessage1, "..").Cast<Match>().ToList());
                    break;
                }

            }


            // Never null once the loop has ended, since the loop breaks only after the text is
            // built.
            return spreturnmessage;


        }

        /// <summary>
        /// The per-row arrays have 100 slots, while OneButtonTuning fills at most 18 of them per
        /// call.
        /// </summary>
        private string[] parameternamenumber = new string[100];
        private string[] parameternamebit = new string[100];
        /// <summary>
        /// Eight-digit big-endian float text per workbook row, spliced into frames as four value
        /// bytes.
        /// </summary>
        private string[] parametervalue = new string[100];
        /// <summary>
        /// Raw cell text per workbook row, letters and spaces included.
        /// </summary>
        private string[] parametervalueint = new string[100];
        private string[] parametervaluenumber = new string[100];
        private string[] parametervaluebit = new string[100];
        /// <summary>
        /// Only slot 7 is used: row 7 as two or more upper-case hex digits.
        /// </summary>
        private string[] parametervalueint16 = new string[100];
        /// <summary>
        /// Outgoing frame text, one fixed index per step, so Compare can resend a frame by its
        /// index; 200 slots, with 199 for the link test.
        /// </summary>
        private string[] result = new string[200];
        /// <summary>
        /// Reply text at the same index as its frame; the finishing paths do not clear it.
        /// </summary>
        private string[] sendback = new string[200];

        /// <summary>
        /// Buffer handed to spRead by Compare and DataOK.
        /// </summary>
        private byte[] rectemp = new byte[20];


        private bool isOpened = false;

        /// <summary>
        /// Slot under confirmation, set by Compare on each call.
        /// </summary>
        int compare = 0;


        /// <summary>
        /// Fixed workbook path read by OneButtonTuning and Optimize; when it cannot be read, each
        /// shows the reader's message and ends.
        /// </summary>
        string path = "C:\\Siemens Drive\\G120XA_Device_List.xlsm";


        /// <summary>
        /// One port for the instance; OneButtonTuning sets it up and opens it, and the other
        /// methods write to and read from it as they find it.
        /// </summary>
        SerialPort sp1 = new SerialPort();

    }

}
