/*
 * Reuses the G120X/G120XA parameter window for V20 drives by overriding its three hooks. The
 * parameter list comes from the V20 workbook in the parent of the working directory. The request
 * and reply are built with the V20 command classes, and the upload uses the V20 uploader.
 * Checking, display and threading stay in the base class.
 */
using System;
using System.Data;
using System.IO;
using V20_Parameter_Upload_cn;

namespace parameter_modify
{
    /// <summary>
    /// 在线修改参数 for V20: the G120X/G120XA window with the V20 parameter list, the V20 frames
    /// (ADR 00) and the V20 upload.
    /// </summary>
    public class V20_para_modify : G120XA_para_modify
    {
        public V20_para_modify(string comPort) : base(comPort)
        {
            this.Text = "V20在线修改参数";
        }

        protected override DataTable ReadParameterList()
        {
            return new V20_Upload_cn().ReadSheet1ofExcel(Path.Combine(Directory.GetParent(Environment.CurrentDirectory).FullName, "V20 parameter list-202005_V3.97Cn.xlsx"));
        }

        protected override string Exchange(DataRow row, int index, string value, out string text)
        {
            // V20 rows give CmdObject four columns, not the five the G120XA rows give.
            CmdObject cmd = new CmdObject(row[0].ToString(), row[1].ToString(), row[2].ToString(), row[3].ToString());
            cmd.gen_cmd(index);
            CmdPartition part = cmd.cmd_parts[0];
            if (value != null)
            {
                // For BI/CI parameters a source such as r722[0] becomes "02D2FC00": 722 is 02D2,
                // then FC, then index 00.
                part.append = Encode(value, part.append.Length, cmd.data_type, cmd.flag == param_flag.BI || cmd.flag == param_flag.CI);
                part.mode = part.append.Length == 4 ? "2" : "3";
            }
            part.resp = Transfer(comPort, part.to_string());
            text = "";
            cmd.resolve_resp(part, ref text);
            return part.resp;
        }

        protected override void Upload()
        {
            new V20_Upload_cn().Upload_cn(comPort);
        }
    }
}
