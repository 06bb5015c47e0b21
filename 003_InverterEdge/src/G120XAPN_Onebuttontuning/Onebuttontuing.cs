/*
 * Commissions a G120X/G120XA over S7. The device-list workbook is read with the serial version's
 * reader, the macro in row 8 sets how many rows are kept, and their raw text and parsed numbers
 * fill the text and value fields that the helpers read later. One S7Parameter connection, opened
 * after parsing, carries the writes in order: motor data, an optional identification, the macro's
 * parameters, then a save through p971. Steps are chained with && through W, which disconnects and
 * shows its message on failure, so the first failed write ends the chain.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using G120XAPN_Commission;
using Sharp7;

namespace G120XAPN_Onebuttontuning
{
    /// <summary>
    /// One-button tuning of a G120X/G120XA over PROFINET. The device list, the steps, the values and
    /// the messages are those of the serial G120XA_Onebuttontuning.Onebuttontuing; each parameter
    /// goes over S7 to the drive at the given IP address instead of a USS frame, and a write counts
    /// as confirmed when S7 reports no error. A failed write disconnects and ends the run.
    /// </summary>
    public class Onebuttontuing
    {
        public void OneButtonTuning(string ip)
        {
            // The serial version's reader of the same workbook.
            DataTable parameterset = new G120XA_Onebuttontuning.Onebuttontuing().ReadSheet1ofExcel(path);
            if (parameterset == null) return; // the reader has shown why
            // Row 8 (the macro) decides how many rows are read, as in the serial version.
            int macro = Convert.ToInt32(parameterset.Rows[8][1].ToString());
            // Default for macros at or above 200 that none of the cases below name; for those, no
            // macro branch runs later and ok stays true.
            int lengthtosend = 18;
            // Worked example: macro 201 gives 17 rows (0-16), enough for value[14..16] used by
            // P1211-P1213; macro 204 gives 14 rows (0-13), which still covers rows 9-13 read by
            // Rated.
            if (macro < 200 || macro == 204) { lengthtosend = 14; }
            if (macro == 200 || macro == 201) { lengthtosend = 17; }
            if (macro == 202 || macro == 203 || macro == 205) { lengthtosend = 16; }
            // Reallocated on each run, so Optimize and the identification step always see the rows
            // of the current workbook.
            text = new string[lengthtosend];
            value = new float[lengthtosend];
            for (int i = 0; i < lengthtosend; i++)
            {
                text[i] = parameterset.Rows[i][1].ToString();
                // Every kept row must parse as a number once r, p, R, P and spaces are removed,
                // e.g. "P 50.0" gives 50.0; otherwise float.Parse throws, which this method does
                // not catch, before any connection is made.
                value[i] = float.Parse(text[i].Replace("r", "").Replace("p", "").Replace("R", "").Replace("P", "").Replace(" ", ""));
            }

            // The only Connect of the run; every later write and poll reuses this connection.
            if (!drive.Connect(ip))
            {
                MessageBox.Show("Please check the IP address setting and the cable!");
                return;
            }
            // NoFault returns true when r2139 shows a fault nibble, so a faulted drive stops the
            // run before any write.
            if (NoFault())
            {
                drive.Disconnect();
                MessageBox.Show("Please reset fault!");
                return;
            }
            // Motor data: row 0 P300, rows 1-6 P304..P311, row 7 P1300.
            if (!(W(10, S7Parameter.Word(1), "Write P10 failure")
                && W(300, S7Parameter.Word(Convert.ToInt32(text[0], 10)), "Write P300 failure")
                && W(304, S7Parameter.Real(value[1]), "Write P304 failure")
                && W(305, S7Parameter.Real(value[2]), "Write P305 failure")
                && W(307, S7Parameter.Real(value[3]), "Write P307 failure")
                && W(308, S7Parameter.Real(value[4]), "Write P308 failure")
                && W(310, S7Parameter.Real(value[5]), "Write P310 failure")
                && W(311, S7Parameter.Real(value[6]), "Write P311 failure")
                && Wait(1000)
                && W(96, S7Parameter.Word(0), "Write P96 failure")
                && W(1300, S7Parameter.Word(Convert.ToInt32(text[7])), "Write P1300 failure")
                && W(10, S7Parameter.Word(0), "Write P10 failure")))
            {
                // W has already disconnected and shown the failing parameter, so only returning is
                // left; the short-circuit also skips the remaining writes and sleeps.
                return;
            }

            DialogResult dr = MessageBox.Show("Motor data parameters setting is  completed,do you want the motor to be identified automatically? Pay attention to the motor rotation that may occur during automatic identification, please make sure the motor can run!", "Message", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            // Cancel is not final: the next dialog's OK still goes on to the macro step without
            // identification.
            if (dr == DialogResult.OK)
            {
                // Identification: p1910 on, p2098 starts it with p2099 = r722.0, r899 tells when
                // it is done; row 7 "20" runs a second measurement with p1960.
                if (!(W(2099, S7Parameter.DWord(0), "Write optimize parameters failure")
                    && W(2098, S7Parameter.Word(0), "Write optimize parameters failure")
                    && W(840, S7Parameter.DWord(0x082EFC00), "Write P840 failure")
                    && W(1910, S7Parameter.Word(1), "Write P1910 failure")
                    && W(2099, S7Parameter.DWord(0x02D2FC00), "Write P2099 failure")
                    && W(2098, S7Parameter.Word(1), "Write P2098 failure")
                    && Wait(1000) && Deviceready() && Wait(20000)
                    && W(2099, S7Parameter.DWord(0), "Write P2099 failure")
                    && W(2098, S7Parameter.Word(0), "Write P2098 failure")))
                {
                    // Because Deviceready always returns true, this is reached only through a
                    // failed write.
                    return;
                }
                // The comparison is on the raw cell text, so only exactly "20" runs the second
                // measurement.
                if (text[7] == "20"
                    && !(W(2099, S7Parameter.DWord(0x02D2FC00), "Write P2099 failure")
                    && W(1960, S7Parameter.Word(1), "Write P1960 failure")
                    && W(2098, S7Parameter.Word(1), "Write P2098 failure")
                    && Wait(5000) && Deviceready() && Wait(10000)
                    && W(2099, S7Parameter.DWord(0), "Write P2099 failure")
                    && W(2098, S7Parameter.Word(0), "Write P2098 failure")))
                {
                    // The second measurement failed on a write; W has disconnected.
                    return;
                }
            }
            else if (MessageBox.Show("Automatic motor identification has been cancelled. Motor parameters have been set. Are macro parameters set?", "Message", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
            {
                // p971 = 1 saves; not confirmed, as in the serial version.
                drive.Transfer(true, 971, 0, S7Parameter.Word(1));
                // The pause gives the save time before the connection is closed.
                Thread.Sleep(2000);
                drive.Disconnect();
                MessageBox.Show("Macro parameter setting failed,motor parameters setting are completed.");
                return;
            }

            // Macro (P15) and its parameters; rows 9-13 are p1080, p1082, p1120, p1121, p640.
            bool ok = true;
            // Below 200 the macro number itself is written to P15; the other cases write a code
            // chosen from the macro instead.
            if (macro < 200)
            {
                ok = W(10, S7Parameter.Word(1), "Write P10 failure")
                    && W(15, S7Parameter.DWord(macro), "Write P15 failure") && Wait(5000)
                    && W(10, S7Parameter.Word(0), "Write P10 failure")
                    && Rated(0, "");
            }
            // p1080 comes from value[9] here, so Rated starts at 1 and writes p1082, p1120, p1121,
            // p640 from rows 10-13.
            if (macro == 200 || macro == 201)
            {
                ok = W(10, S7Parameter.Word(1), "Write P10 failure")
                    && Wait(1000) && W(96, S7Parameter.Word(1), "Write P96 failure")
                    && W(15, S7Parameter.DWord(macro == 200 ? 0x29 : 0x2E), "Write P15_" + macro + " failure") && Wait(3000)
                    && W(10, S7Parameter.Word(1), "Write P10 failure")
                    && W(1080, S7Parameter.Real(value[9]), "Write P1080_200 failure")
                    && W(730, S7Parameter.DWord(0x0034FC00), "Write P730_200 failure")
                    && W(732, S7Parameter.DWord(0x0034FC03), "Write P732_200 failure")
                    && W(1210, S7Parameter.Word(6), "Write P1210_200 failure")
                    && W(1211, S7Parameter.Word((int)value[14]), "Write P1211_200 failure")
                    && W(1212, S7Parameter.Real(value[15]), "Write P1212_200 failure")
                    && W(1213, S7Parameter.Real(value[16]), "Write P1213_200 failure")
                    && W(1200, S7Parameter.Word(4), "Write P1200_200 failure")
                    && Rated(1, "_200");
            }
            // P2051 is written twice, at index 0 and at index 1, through W's optional index.
            if (macro == 202 || macro == 203)
            {
                ok = W(10, S7Parameter.Word(1), "Write P10_202 failure")
                    && W(15, S7Parameter.DWord(macro == 202 ? 0x33 : 0x36), "Write P15_" + macro + " failure") && Wait(3000)
                    && W(10, S7Parameter.Word(0), "Write P10_202 failure")
                    && W(840, S7Parameter.DWord(0x082AFC00), "Write P840_202 failure")
                    && W(844, S7Parameter.DWord(0x082AFC01), "Write P844_202 failure")
                    && W(848, S7Parameter.DWord(0x082AFC02), "Write P848_202 failure")
                    && W(2103, S7Parameter.DWord(0x082AFC07), "Write P2103_202 failure")
                    && W(2104, S7Parameter.DWord(0x02D2FC05), "Write P2104_202 failure")
                    && W(1055, S7Parameter.DWord(0x082AFC08), "Write P1055_202 failure")
                    && W(1056, S7Parameter.DWord(0x082AFC09), "Write P1056_202 failure")
                    && W(2051, S7Parameter.DWord(0x0034FC00), "Write P2051_202 failure")
                    && W(2051, S7Parameter.DWord(0x003FFC01), "Write P2051_202 failure", 1)
                    && Rated(0, "_202")
                    && W(2020, S7Parameter.Word((int)value[14]), "Write P2020_202 failure")
                    && W(2040, S7Parameter.Real(value[15]), "Write P2040_202 failure");
            }
            if (macro == 204)
            {
                ok = W(10, S7Parameter.Word(1), "Write P10_204 failure")
                    && W(15, S7Parameter.DWord(0x29), "Write P15_204 failure") && Wait(3000)
                    && W(10, S7Parameter.Word(0), "Write P10_204 failure")
                    && W(840, S7Parameter.DWord(0x0401FC00), "Write P840_204 failure")
                    && W(844, S7Parameter.DWord(0x00010000), "Write P844_204 failure")
                    && W(1113, S7Parameter.DWord(0x02D2FC01), "Write P1113_204 failure")
                    && Rated(0, "_204");
            }
            if (macro == 205)
            {
                ok = W(10, S7Parameter.Word(1), "Write P10_205 failure")
                    && W(15, S7Parameter.DWord(0x29), "Write P15_205 failure") && Wait(3000)
                    && W(10, S7Parameter.Word(0), "Write P10_205 failure")
                    && W(840, S7Parameter.DWord(0x02D2FC00), "Write P840_205 failure")
                    && W(844, S7Parameter.DWord(0x00010000), "Write P844_205 failure")
                    && W(1035, S7Parameter.DWord(0x02D2FC01), "Write P1035_205 failure")
                    && W(1036, S7Parameter.DWord(0x02D2FC02), "Write P1036_205 failure")
                    && W(1070, S7Parameter.DWord(0x041AFC00), "Write P1070_205 failure")
                    && Rated(0, "_205")
                    && W(1037, S7Parameter.Real(value[14]), "Write P1037_205 failure")
                    && W(1038, S7Parameter.Real(value[15]), "Write P1038_205 failure");
            }
            // ok is false only when a write in the chosen branch failed, and W has then
            // disconnected.
            if (!ok)
            {
                return;
            }

            // r3925 judges the identification; p971 = 1 then 0 saves, not confirmed.
            if (Optimize())
            {
                // Both paths store with p971 = 1 then 0; this one sends the two without a pause
                // between them.
                Thread.Sleep(1000);
                drive.Transfer(true, 971, 0, S7Parameter.Word(1));
                drive.Transfer(true, 971, 0, S7Parameter.Word(0));
                Thread.Sleep(2000);
                drive.Disconnect();
                MessageBox.Show("Parameter have been set ");
            }
            else if (Wait(1000) && W(1910, S7Parameter.Word(0), "Write P1910 failure")
                && Wait(1000) && W(1960, S7Parameter.Word(0), "Write P1960 failure"))
            {
                // Reached only when both resets succeed; if one fails, W has disconnected and
                // nothing is stored.
                Thread.Sleep(1000);
                drive.Transfer(true, 971, 0, S7Parameter.Word(1));
                Thread.Sleep(2000);
                drive.Transfer(true, 971, 0, S7Parameter.Word(0));
                Thread.Sleep(2000);
                drive.Disconnect();
                MessageBox.Show("Automatic identification unsuccessful,all parameters have been set");
            }
        }

        /// <summary>
        /// Writes value to number[index]; on an error disconnects and shows failure.
        /// </summary>
        private bool W(int number, byte[] value, string failure, int index = 0)
        {
            // Success means S7 reported no error for the request and for the item, as
            // S7Parameter.Transfer checks both.
            if (drive.Transfer(true, number, index, value))
            {
                return true;
            }
            // Disconnecting here lets every caller just return on false without closing the
            // connection itself.
            drive.Disconnect();
            MessageBox.Show(failure);
            return false;
        }

        /// <summary>
        /// Returns true so that a pause can sit between writes in an &amp;&amp; chain.
        /// </summary>
        private static bool Wait(int milliseconds)
        {
            Thread.Sleep(milliseconds);
            return true;
        }

        /// <summary>
        /// Rows 9-13 (p1080, p1082, p1120, p1121, p640) from the first-th on.
        /// </summary>
        private bool Rated(int first, string suffix)
        {
            // Index i maps to row 9 + i, e.g. i = 2 writes p1120 from value[11] with message
            // "Write P1120_202 failure".
            for (int i = first; i < RatedNumbers.Length; i++)
            {
                // The first failed write stops the loop, so later rated values are not sent.
                if (!W(RatedNumbers[i], S7Parameter.Real(value[9 + i]), "Write P" + RatedNumbers[i] + suffix + " failure"))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads a 2- or 4-byte status value, trying up to 100 times 100 ms apart.
        /// </summary>
        private bool Poll(int number, int bytes, out int status)
        {
            // bytes must match the parameter's width: 2 is read as a signed 16-bit value, anything
            // else as 32-bit.
            byte[] buffer = new byte[bytes];
            status = 0;
            for (int n = 0; n < 100; n++)
            {
                // The sleep comes before each read, so even the first read waits 100 ms; 100
                // failures take at least 10 s.
                Thread.Sleep(100);
                if (drive.Transfer(false, number, 0, buffer))
                {
                    // Only the low nibble is judged by the callers, so sign extension of a 16-bit
                    // read does not change the result.
                    status = bytes == 2 ? S7.GetIntAt(buffer, 0) : S7.GetDIntAt(buffer, 0);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when r2139's low nibble shows a fault (8-E).
        /// </summary>
        private bool NoFault()
        {
            int status;
            if (!Poll(2139, 2, out status))
            {
                // After this message the method returns false, so the run treats the drive as
                // having no fault.
                MessageBox.Show("Please check the status of the device");
                return false;
            }
            // Example: status 0x38 gives low nibble "8", which is in the set, so a fault is
            // reported.
            return "89ABCDE".Contains((status & 0xF).ToString("X"));
        }

        /// <summary>
        /// Polls r899 until its low nibble leaves F, 6, E, 7, 3 (identification running). Always
        /// true, so that it chains with the writes; 100 failed reads end the wait with a message.
        /// </summary>
        private bool Deviceready()
        {
            int status;
            do
            {
                // Each pass can itself take up to 100 polls; the loop goes on as long as reads
                // succeed and the nibble stays in F, 6, E, 7, 3.
                if (!Poll(899, 2, out status))
                {
                    MessageBox.Show("Please check the status of the device");
                    // Returns true even here so the && chain continues to its next wait and write.
                    return true;
                }
            }
            while ("F6E73".Contains((status & 0xF).ToString("X")));
            return true;
        }

        /// <summary>
        /// Identification succeeded when r3925's low nibble is C or D (row 7 "20") or 4, 5, C, D.
        /// </summary>
        private bool Optimize()
        {
            int status;
            // r3925 is read as a 32-bit value, unlike r2139 and r899.
            if (!Poll(3925, 4, out status))
            {
                MessageBox.Show("Automatic identification failure");
                return false;
            }
            // Example: a low nibble of 5 counts as success only when row 7 is not "20".
            return (text[7] == "20" ? "CD" : "45CD").Contains((status & 0xF).ToString("X"));
        }

        /// <summary>
        /// Order matches device-list rows 9-13, which Rated relies on.
        /// </summary>
        private static readonly int[] RatedNumbers = { 1080, 1082, 1120, 1121, 640 };
        /// <summary>
        /// One connection per instance, shared by W, Poll and the save writes.
        /// </summary>
        private readonly S7Parameter drive = new S7Parameter();
        /// <summary>
        /// The raw cell text and the parsed number of each device-list row read.
        /// </summary>
        private string[] text;
        /// <summary>
        /// Parsed numbers of the same rows; a whole-number parameter is cast from here, e.g.
        /// (int)value[14] for P1211.
        /// </summary>
        private float[] value;
        /// <summary>
        /// Fixed location; the reader gets this path and shows its own message when nothing is
        /// read.
        /// </summary>
        string path = "C:\\Siemens Drive\\G120XA_Device_List.xlsm";
    }
}
