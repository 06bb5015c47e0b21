/*
 * Runs inverter commissioning from a Windows Forms main window, with the long work on a
 * BackgroundWorker so the window stays responsive. Menu handlers store the chosen series in
 * SeriesSelection and call OBTStart; backgroundWorker_Openness_DoWork then either runs one of this
 * class's own flows or creates commissioning objects from other assemblies, and RunWorkerCompleted
 * resets the status text and reports any exception. The G120 flow does everything here. It reads a
 * configuration workbook with NPOI and creates or opens a project through the TIA Portal Openness
 * API. It builds the device offline, then downloads it and runs fault checks and identification
 * online. It writes single values over S7 with Sharp7, can clone the device onto consecutive IP
 * addresses, and finally exports and saves. The fields project, projects and subnet hold shared
 * state across those calls, so CreateTiaPortalProject must run before a project is created or
 * opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Siemens.Engineering; // The Openness API
using Siemens.Engineering.Library.MasterCopies;  // Namespace for MasterCopy
using Siemens.Engineering.MC.Drives;
using Siemens.Engineering.MC.Drives.DFI;
using Siemens.Engineering.MC.Drives.Enums;
using Siemens.Engineering.Cax; //Import and Export Device
using Siemens.Engineering.Connection;
using Siemens.Engineering.HW;
using Siemens.Engineering.HW.Features;
using Siemens.Engineering.Download;
using Siemens.Engineering.Download.Configurations;
using Siemens.Engineering.Upload; //Upload the device
using Siemens.Engineering.Upload.Configurations;
using Siemens.Engineering.Online;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using Sharp7;
using System.IO.Ports;
using Application = System.Windows.Forms.Application;
using G120XAPN_Commission;
using NPOI.SS.UserModel;

using Drive_S210;

using System.Threading;
using System.Reflection;
using SPSelect;
using parameter_modify;
using InverterSelections;

namespace OneButtonCommissioning
{
    public partial class InverterEdge : Form
    {

        /// <summary>
        /// Holds the parameter form that ShowForm last showed. ShowForm hides it before showing
        /// another one, and returns at once when asked to show this same form again. Because the
        /// field is static, every instance of this window shares it.
        /// </summary>
        public static Form currentForm = null;//当前打开的窗体
        /// <summary>
        /// Built in Form1_Load with the comPort value of that moment. It is rebuilt by
        /// g120XG120XAToolStripMenuItem_Click once IsDisposed is true.
        /// CommSeleToolStripMenuItem_Click disposes it on purpose, so the next opening picks up the
        /// current comPort.
        /// </summary>
        public static parameter_modify.G120XA_para_modify Form_WriteOnlineG120XA;
        /// <summary>
        /// Same life cycle as Form_WriteOnlineG120XA: built in Form1_Load, disposed on a port
        /// change, and rebuilt by v20ToolStripMenuItem1_Click when found disposed.
        /// </summary>
        public static parameter_modify.V20_para_modify Form_WriteOnlineV20;  //开始声明用户窗体，Set按钮打开串口选择窗体



        /// <summary>
        /// Project the G120 flow works on. MyNewProject or OpenMyProject sets it, and
        /// CreateNewDevice, CopyOfDevice, the copy loop, ExportDevice, ImportDevice and the save
        /// step read it. If creating or opening fails, it keeps its earlier value, which is null on
        /// the first run.
        /// </summary>
        Siemens.Engineering.Project project = null;
        /// <summary>
        /// Projects collection of the TIA Portal instance started by CreateTiaPortalProject.
        /// OpenMyProject and MyNewProject call into it, so it must be set before either runs.
        /// </summary>
        ProjectComposition projects = null;
        string projectPath;//project path is for opening a project, is not the root path to create a new project.
        /// <summary>
        /// Holds the copied devices for the G120 flow. Index 0 is left empty. Copies go to indices
        /// 1 to deviceNumber - 1, matching the indices that strIPAddress uses for their addresses.
        /// </summary>
        Device[] deviceDrive = new Device[500];
        /// <summary>
        /// strIPAddress[0] is the original device's address and strIPAddress[i] the address for
        /// copy i, both filled by CreateIPAddressArray. With 200 slots, deviceNumber may be at most
        /// 200.
        /// </summary>
        string[] strIPAddress = new string[200];
        string[] strDeviceName = new string[200];
        /// <summary>
        /// Subnet of the original device. It is created by CreateDriveDeviceNetworkAtrribute for a
        /// new project, or read back by GetDriveDeviceSubnet for an opened one.
        /// SetDriveDeviceNetworkAtrribute later receives it, so every copy joins that same subnet
        /// instead of making its own.
        /// </summary>
        Subnet subnet;
        /// <summary>
        /// WritetoExcel starts each new workbook from this path. It saves the result under this
        /// same path with a time suffix appended, so the template itself is never overwritten.
        /// </summary>
        String pathParameterValueRecording = @"C:\Siemens Drive\Template.xlsx";//离线写出文件的excel一定要使用模板文件进行创建，否则无法写入数据


        private string rootPath = @"C:\Siemens Drive";
        /// <summary>
        /// Sample buffer shared by ReadOfflineDriveObjectParameter, ReadOnlineDriveObjectParameter
        /// and WritetoExcel. The first index is the sample number. Column 0 holds the sample's time
        /// stamp, and columns 1 to n hold the values of the n parameter names read from the sheet.
        /// </summary>
        string[,] strparametervalue = new string[10000, 200];//离线参数值可能会比较大，这里先声明最大的空间,行
        /// <summary>
        /// Number of parameter names found by the last read. The readers set it only when they meet
        /// a blank header cell, so it keeps its earlier value when all 500 header cells are filled.
        /// WritetoExcel receives it as the last column to write.
        /// </summary>
        int intColumnofParameterValue = 0; //写入参数的最大列
        /// <summary>
        /// Both readers take this many samples into strparametervalue, and WritetoExcel writes this
        /// many rows back out.
        /// </summary>
        int intRowofParameterValue = 50; //暂时定下要读取或写入的数据行数
        /// <summary>
        /// "0" means no serial port has been chosen. The G120XA and V20 commissioning handlers and
        /// both serial parameter-form handlers refuse to proceed while it holds that value.
        /// Form1_Load builds the two parameter forms with it.
        /// </summary>
        public string comPort = "0";
        /// <summary>
        /// null means no IP address has been set. Both PN handlers refuse to proceed while it is
        /// null. Otherwise DoWork passes it to the PN commissioning class, and the PN parameter
        /// form is built with it.
        /// </summary>
        public string G120XG120XA_PN_IP = null;
        /// <summary>
        /// Settings of one drive collected from the configuration sheet, plus the Device built from
        /// them. The G120 flow fills a single instance and passes it to
        /// SetDrvieObjectMotorConfiguration and SetDrvieObjectEncoderConfiguration, which read
        /// their inputs from these fields.
        /// </summary>
        public class SINAMICS_G120
        {
            public string deviceName; //设备名称定义为传动名称，自动化侧一个传动为一个通道的字符串
            public string deviceType;
            public int deviceNumber;
            public string subNet;
            public string IPAddress;
            public string CUType;
            public string CUMLFB;
            public string PMMLFB;
            public string FWVersion;
            public int standardTelegram;
            public string extendedTelegram; //6+ 830-9 | 970+ 352-9 | 999+ 75-9  80-9 | 998+ 950-9  999-9
            public int controlMode;
            public float motorVoltage;
            public float motorCurrent;
            public float motorPower;
            public float motorPF;
            public float motorFrequency;
            public float motorSpeed;
            public float motorTorque;
            public float motorEfficiency;
            public float motorInertia;
            public float motorQuality;
            public string encoderInterface;
            public string encoderType;
            public string encoderVoltage;
            public string encoderPulses;
            public string encoderPolar;
            public string encoderZeroMark;
            public string encoderFineRes;
            public string encoderSpeedInvert;
            public string encoderSsiCodingType;
            public string encoderSsiSingleResolution;
            public string encoderSsiMultiResolution;
            /// <summary>
            /// Parallel arrays: parameterName[i] is written with parameterValue[i]. The first empty
            /// name marks the end of the list for both the reader and
            /// WriteOfflineDriveObjectParameter.
            /// </summary>
            public string[] parameterName;
            public string[] parameterValue;
            public Device deviceDrive;
            /// <summary>
            /// length sets the size of both arrays. G120_OntButtonCommissioning passes 200, which
            /// matches the 200-entry loops that fill and write them.
            /// </summary>
            public SINAMICS_G120(int length)
            {
                parameterName = new string[length];
                parameterValue = new string[length];
            }
        }

        bool newProjectOk = true;
        public InverterSeries SeriesSelection;
        /// <summary>
        /// Series chosen from the menu. Each handler stores its value in SeriesSelection before
        /// OBTStart, and backgroundWorker_Openness_DoWork switches on it to pick the flow.
        /// </summary>
        public enum InverterSeries
        {
            G120,
            G120XA,
            V20,
            S120,
            S210,
            G130,
            G120X_G120XA_PN
        }

        public InverterEdge()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Opens the InverterSelection window modelessly. Because this form is its Owner, the
        /// window stays above this form and is closed with it.
        /// </summary>
        public void button1_Click(object sender, EventArgs e)
        {
            InverterSelection selectForm =new InverterSelection();
            selectForm.Owner = this;
            selectForm.Show();
        }
 /// <summary>
 /// Runs on the worker thread. Asks whether to create a new project or open one; when opening, it
 /// lets the user pick a file. Both answers go to S210DAL.BeginCreatS210. Only a true result
 /// produces the completion message here.
 /// </summary>
 public void S210_OnButtonCommissioning ()
        {
            bool boolCreateNewProject = true;
            string S210_ProjectPath = null;
            DialogResult MsgBoxResult = MessageBox.Show("如创建一个新项目请点击 确定, 如打开已有的项目请点击 取消 ", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            if (MsgBoxResult == DialogResult.OK)
            {
                boolCreateNewProject = true;
            }
            if (MsgBoxResult ==DialogResult.Cancel)
            {

                boolCreateNewProject = false;
                // OpenFileDialog needs a single-threaded apartment, and a BackgroundWorker thread
                // is a thread-pool thread, so the dialog is run on the UI thread through Invoke.
                // Invoke blocks until the delegate returns. A cancelled dialog yields an empty
                // string, not null.
                Invoke(new MethodInvoker(() =>
                {
                    S210_ProjectPath = S210_OpenMyProject_Path();
                }));
                
            }


            S210DAL s210 = new S210DAL();
            bool ProjectAndLibrarypath = s210.BeginCreatS210(boolCreateNewProject, S210_ProjectPath);
            if (ProjectAndLibrarypath)
            {
                MessageBox.Show("S210创建完成");
            }
         }


/// <summary>
/// Same create-or-open question as the S210 flow. The flag and the path go to S120OneButtonTuning,
/// which does all further work. The path is null when creating and an empty string when the file
/// dialog was cancelled.
/// </summary>
public void S120_OnButtonCommissioning()
        {
            bool boolCreateNewProject = true;
            string ProjectPath=null;
            DialogResult MsgBoxResult = MessageBox.Show("如创建一个新项目请点击 确定, 如打开已有的项目请点击 取消 ", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            if (MsgBoxResult == DialogResult.OK)
            {
                boolCreateNewProject = true;
            }
            if (MsgBoxResult == DialogResult.Cancel)
            {

                boolCreateNewProject = false;
                Invoke(new MethodInvoker(() =>
                {
                    ProjectPath = S120_OpenMyProject_Path();
                }));


            }
            global::InverterEdge.S120_Commissioning s120 = new global::InverterEdge.S120_Commissioning ();
            s120.S120OneButtonTuning(boolCreateNewProject, ProjectPath);


        }

        /// <summary>
        /// G130 counterpart of the S120 flow: the flag and the optional path go to
        /// G130OneButtonTuning. The dialog again runs on the UI thread through Invoke.
        /// </summary>
        public void G130_OnButtonCommissioning()
        {
            bool boolCreateNewProject = true;

            string ProjectPath = null;
            DialogResult MsgBoxResult = MessageBox.Show("如创建一个新项目请点击 确定, 如打开已有的项目请点击 取消 ", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            if (MsgBoxResult == DialogResult.OK)
            {
                boolCreateNewProject = true;
            }
            if (MsgBoxResult == DialogResult.Cancel)
            {

                boolCreateNewProject = false;
                Invoke(new MethodInvoker(() =>
                {
                    ProjectPath = G130_OpenMyProject_Path();
                }));


            }
            global::InverterEdge.G130_Commissioning g130 = new global::InverterEdge.G130_Commissioning();
            g130.G130OneButtonTuning(boolCreateNewProject, ProjectPath);

        }
        /// <summary>
        /// Full G120 flow on the worker thread. Steps in order: make sure the templates exist,
        /// create or open a project, and read the configuration sheet. A new project then gets
        /// device, network, telegrams, parameters, motor and encoder built offline; an opened one
        /// only has the network data of its first device read back. Then come an optional download
        /// with online checks and identification, optional copying, export and save.
        /// </summary>
        public void G120_OntButtonCommissioning()
        {
            DialogResult MsgBoxResult;
            bool boolCreateNewProject = true;

            // 200 matches the parameter loop below and the loop in
            // WriteOfflineDriveObjectParameter, which both stop at index 199 at the latest.
            SINAMICS_G120 g120 = new SINAMICS_G120(200);

            // The template workbooks are taken from the parent of the current working directory
            // and copied into rootPath when they are missing there.
            DirectoryInfo DirInfo = Directory.GetParent(System.Environment.CurrentDirectory);
            checkforFile(rootPath, DirInfo.FullName);


            MsgBoxResult = MessageBox.Show("如创建一个新项目请点击 确定, 如打开已有的项目请点击 取消 ", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            if (MsgBoxResult == DialogResult.OK)
            {
                // MyNewProject always creates this folder name under C:\Siemens Drive. An existing
                // folder of that name is therefore first renamed to a time-stamped sibling by
                // ProjectBackup.
                if (Directory.Exists(@"C:/Siemens Drive/01_G120_OneButton_Config_Commissioning"))
                {
                    ProjectBackup();
                }
                // Starts a TIA Portal instance and sets projects, which MyNewProject needs on the
                // next call.
                CreateTiaPortalProject();
                MyNewProject("C:\\Siemens Drive");
                boolCreateNewProject = true;

            }
            if (MsgBoxResult == DialogResult.Cancel)
            {
                // Opening also needs the projects field, so the TIA Portal instance is started
                // before the dialog is shown.
                CreateTiaPortalProject();
                bool temp01 = false;
                Invoke(new MethodInvoker(() =>
                {
                    temp01 = OpenMyProject();
                }));
                if (temp01)
                {
                    // An opened project must hold at least one device. Only the first device in
                    // project.Devices is checked and used.
                    if (project.Devices.Count == 0)
                    {
                        MessageBox.Show("该项目中没有任何设备，请重新开始一键调试，并选择新建项目", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }
                    // Accepted type identifiers for the first device. Any other type ends the flow
                    // with a message. On a match, the device's existing configuration is kept and
                    // only its network data is read further down.
                    string[] strCUType = { "System:Device.G120S-2", "System:Device.G120-2", "System:Device.G120C-2", "System:Device.G120D-2", "System:Device.G120P-2", "System:Device.G110M-2" };
                    if (strCUType.Contains(project.Devices[0].TypeIdentifier))
                    {
                        g120.deviceDrive = project.Devices[0]; //以前创建了设备，而不是新建项目
                        boolCreateNewProject = false;
                    }
                    else
                    {
                        MessageBox.Show("暂不支持除了G120系列变频器以外的产品", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("没有打开任何项目，调试结束。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
            }

            // Configuration sheet at rootPath. Single values sit in column index 2 of fixed rows.
            // Parameter names are in column 1 and values in column 2 from row 20 on. Encoder
            // fields are in column 5, rows 0 to 8.
            string pathdevicelist = rootPath + "\\G120_Device_List.xlsx";

            // Motor and encoder catalog, read from the parent of the working directory rather than
            // from rootPath. If there is no parent, the null-conditional gives an empty string,
            // and the path starts with the backslash.
            string pathsimogear = System.IO.Directory.GetParent(System.Environment.CurrentDirectory)?.ToString() + @"\G120_Device_List_SIMOGEAR_final-20220726-v02.1.xlsx";

            // Sheet 0 is read with its header row used as column names, so Rows[0] is the first
            // row under the header. ReadAnySheetofExcelFile returns null for a missing file or an
            // extension other than .xls or .xlsx; the check below catches that case.
            System.Data.DataTable dt = ReadAnySheetofExcelFile(pathdevicelist, 0);
            System.Data.DataTable dtsimogear = null;

            if (dt == null || dt.Rows.Count== 0)
            {
                MessageBox.Show("配置表为空，请将软件安装路径下的驱动配置表G120_Device_List.xlsx复制到C:\\Siemens Drive文件夹，按照实际设备填写配置表，并重新开始一键调试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            if (boolCreateNewProject)//创建一个新项目，则只需创建一个设备
            {

                String strDeviceNumber = null;

                // Column 2 by row: 0 name, 2 device count, 3 subnet name, 4 IP address, 5 control
                // unit order number, 6 firmware, 7 power module order number, 8 standard telegram,
                // 9 extended telegram, 10 motor order number, 11 to 16 motor ratings, 19 control
                // mode.
                g120.deviceName = dt.Rows[0][2].ToString(); //设备名称定义为传动名称，自动化侧一个传动为一个通道的字符串
                strDeviceNumber = dt.Rows[2][2].ToString();
                // deviceNumber counts the original device plus its copies. Convert.ToInt32 throws
                // on text that is not a whole number, which ends the worker run, and
                // RunWorkerCompleted shows the error.
                g120.deviceNumber = Convert.ToInt32(strDeviceNumber);
                g120.subNet = dt.Rows[3][2].ToString();
                g120.IPAddress = dt.Rows[4][2].ToString();
                g120.FWVersion = dt.Rows[6][2].ToString();
                g120.CUMLFB = dt.Rows[5][2].ToString();
                // Order number string for CreateWithItem: control unit order number and firmware
                // joined by '/', so "A" and "B" give "A/B". The power module string gets "/-" in
                // place of a firmware value.
                string mtcutmp = g120.CUMLFB + "/" + g120.FWVersion;
                g120.PMMLFB = dt.Rows[7][2].ToString() + "/-";
                String standardTelegram = dt.Rows[8][2].ToString();
                g120.standardTelegram = Convert.ToInt32(standardTelegram);
                g120.extendedTelegram = dt.Rows[9][2].ToString().Trim();
                string StrSendLength = null;
                string Strrecievelength = null;
                Int16 intSendLength;
                Int16 intRecievelength;
                // The extended telegram is read as single characters: position 0 is the send
                // length and position 2 the receive length, so "2+4" gives send 2 and receive 4.
                // An empty cell or a text of two characters or fewer leaves both strings null, and
                // Convert.ToInt16(null) turns them into 0.
                if (g120.extendedTelegram != "" && g120.extendedTelegram.Length > 2)
                {
                    try
                    {
                        StrSendLength = g120.extendedTelegram.Substring(0, 1);
                        Strrecievelength = g120.extendedTelegram.Substring(2, 1);

                    }
                    catch (Exception ex)
                    {

                        MessageBox.Show("扩展报文插入失败，原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }

                }
                // A non-digit character at either position makes Convert.ToInt16 throw here,
                // outside the try above. The run then ends, and RunWorkerCompleted shows the
                // error.
                intSendLength = Convert.ToInt16(StrSendLength);
                intRecievelength = Convert.ToInt16(Strrecievelength);
                var simogearordernumber = dt.Rows[10][2].ToString();
                // An empty motor order number means the ratings come from the sheet itself;
                // otherwise they come from the catalog. On this sheet path motorInertia and
                // motorQuality stay 0, which later skips the online writes of p341 and p344.
                if (simogearordernumber == null || simogearordernumber.Length == 0)
                {
                    strDeviceNumber = dt.Rows[11][2].ToString();
                    // Sheet rows used: 11 voltage, 15 current, 13 power, 14 power factor, 12
                    // frequency, 16 speed. Each cell must parse as a float, or the run throws.
                    g120.motorVoltage = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = dt.Rows[15][2].ToString();
                    g120.motorCurrent = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = dt.Rows[13][2].ToString();
                    g120.motorPower = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = dt.Rows[14][2].ToString();
                    g120.motorPF = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = dt.Rows[12][2].ToString();
                    g120.motorFrequency = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = dt.Rows[16][2].ToString();
                    g120.motorSpeed = Convert.ToSingle(strDeviceNumber);
                }

                else
                {   
                    var MotorVoltage = dt.Rows[11][2].ToString();
                    var MotorFrequency=dt.Rows[12][2].ToString();
                    // The catalog lookup is keyed on order number, frequency and voltage together.
                    // Both ratings must therefore be filled in the sheet even though the catalog
                    // supplies every other motor value.
                    if (!(MotorVoltage != null && MotorFrequency != null && MotorVoltage.Length != 0 && MotorFrequency.Length != 0))
                    {
                        MessageBox.Show("请在G120配置表格中正确配置SIMOGEAR电机的额定电压和额定频率参数，并重新开始一键调试", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }

                    dtsimogear = ReadAnySheetofExcelFile(pathsimogear, 0);
                    // DataTable.Select filter on the catalog's own column names. The order number
                    // is quoted as text, while frequency and voltage are inserted unquoted and
                    // compared as numbers. For example, order number Y, 50 and 400 select rows
                    // whose 订货号 is 'Y', 额定频率（Hz） is 50 and 额定电压（V） is 400.
                    var filter = "订货号 = '" + simogearordernumber + "'and 额定频率（Hz）= " + MotorFrequency+"and 额定电压（V）= " + MotorVoltage;       //设置查询条件
                    DataRow[] Simogearrowdata = dtsimogear.Select(filter);           //调用Select方法，筛选结果为DataRow[]数组
                    if (Simogearrowdata == null || Simogearrowdata.Length == 0)
                    {
                        MessageBox.Show("未查询到SIMOGEAR电机数据，请填写正确的SIMOGEAR电机订货号，然后重新开始一件调试", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }

                    // Catalog column indices: 10 voltage, 11 current, 4 power, 6 power factor, 3
                    // frequency, 5 speed, 8 efficiency, 7 torque, 12 inertia, 13 mass. When
                    // several rows match, only the first one is used.
                    strDeviceNumber = Simogearrowdata[0][10].ToString();
                    g120.motorVoltage = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = Simogearrowdata[0][11].ToString();
                    g120.motorCurrent = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = Simogearrowdata[0][4].ToString();
                    g120.motorPower = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = Simogearrowdata[0][6].ToString();
                    g120.motorPF = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = Simogearrowdata[0][3].ToString();
                    g120.motorFrequency = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = Simogearrowdata[0][5].ToString();
                    g120.motorSpeed = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = Simogearrowdata[0][8].ToString();
                    g120.motorEfficiency = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = Simogearrowdata[0][7].ToString();
                    g120.motorTorque = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = Simogearrowdata[0][12].ToString();
                    g120.motorInertia = Convert.ToSingle(strDeviceNumber);
                    strDeviceNumber = Simogearrowdata[0][13].ToString();
                    g120.motorQuality = Convert.ToSingle(strDeviceNumber);
                }

                // Encoder source: an empty code in column 5, row 0 means the encoder fields are
                // read from column 5, rows 1 to 8. Codes Q79, Q82 and Q83 are looked up in catalog
                // sheet 1 with a combined type string and the DriveCliQ interface. Any other code
                // is looked up in the same sheet with a plain type.
                var encoderNo = dt.Rows[0][5].ToString();
                if (encoderNo == null || encoderNo.Length == 0)
                {
                    g120.encoderInterface = dt.Rows[1][5].ToString();
                    g120.encoderType = dt.Rows[2][5].ToString();
                    g120.encoderVoltage = dt.Rows[3][5].ToString();
                    g120.encoderPulses = dt.Rows[4][5].ToString();
                    g120.encoderPolar = dt.Rows[5][5].ToString();
                    g120.encoderZeroMark = dt.Rows[6][5].ToString();
                    g120.encoderFineRes = dt.Rows[7][5].ToString();
                    g120.encoderSpeedInvert = dt.Rows[8][5].ToString();
                    

                }
                else if (encoderNo == "Q79" || encoderNo == "Q82" || encoderNo == "Q83")
                {
                    dtsimogear = ReadAnySheetofExcelFile(pathsimogear, 1);
                    var filter = "选件代码 = '" + encoderNo + "'" ;       //设置查询条件
                    DataRow[] Encoderrowdata = dtsimogear.Select(filter);           //调用Select方法，筛选结果为DataRow[]数组
                    if (Encoderrowdata == null || Encoderrowdata.Length == 0)
                    {
                        MessageBox.Show("未查询到SIMOGEAR编码器数据，请填写正确的编码器代码，然后重新开始一件调试", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }

                    // The combined type, column 5 plus "+" plus column 12, must equal one of the
                    // strings SetDrvieObjectEncoderConfiguration accepts, such as "SSI+HTL" or
                    // "SSI+TTL"; otherwise that method rejects it. Fine resolution, speed
                    // inversion and zero mark are fixed in this branch.
                    g120.encoderType = Encoderrowdata[0][5].ToString()+"+"+Encoderrowdata[0][12];
                    g120.encoderVoltage = Encoderrowdata[0][6].ToString();
                    g120.encoderPulses = Encoderrowdata[0][13].ToString();
                    g120.encoderPolar = Encoderrowdata[0][8].ToString();
                    g120.encoderFineRes = "2";
                    g120.encoderSpeedInvert = "否";
                    g120.encoderZeroMark = "否";
                    g120.encoderInterface = "DriveCliQ";
                    g120.encoderSsiCodingType= Encoderrowdata[0][7].ToString();
                    g120.encoderSsiSingleResolution = Encoderrowdata[0][9].ToString();
                    g120.encoderSsiMultiResolution = Encoderrowdata[0][10].ToString();
                }
                else 
                {
                    // For all other codes the type comes from column 5, and the interface follows
                    // from it: DSub for TTL, Terminal for HTL or anything else. In this branch
                    // column 7 means pulses and column 9 the zero mark, unlike the Q79, Q82 and
                    // Q83 branch.
                    dtsimogear = ReadAnySheetofExcelFile(pathsimogear, 1);
                    var filter = "选件代码 = '" + encoderNo + "'";       //设置查询条件
                    DataRow[] Encoderrowdata = dtsimogear.Select(filter);           //调用Select方法，筛选结果为DataRow[]数组
                    if (Encoderrowdata == null || Encoderrowdata.Length == 0)
                    {
                        MessageBox.Show("未查询到SIMOGEAR编码器数据，请填写正确的编码器代码，然后重新开始一件调试", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }

                    g120.encoderType = Encoderrowdata[0][5].ToString();
                    g120.encoderVoltage = Encoderrowdata[0][6].ToString();
                    g120.encoderPulses = Encoderrowdata[0][7].ToString();
                    g120.encoderPolar = Encoderrowdata[0][8].ToString();
                    g120.encoderZeroMark = Encoderrowdata[0][9].ToString();
                    g120.encoderFineRes = "2";
                    g120.encoderSpeedInvert = "否";
                    if (g120.encoderType == "HTL" )
                    {
                        g120.encoderInterface = "Terminal";
                    }
                    else if (g120.encoderType == "TTL")
                    {
                        g120.encoderInterface = "DSub";
                    }
                    else
                    {
                        g120.encoderInterface = "Terminal";
                    }
                    

                }

                // The control mode is written to p1300[0] by WriteOfflineDriveObjectParameter and
                // later read back online by RotateIdentificationDriveObject. Convert.ToInt16
                // accepts only integer text.
                String strControlMode = dt.Rows[19][2].ToString();
                g120.controlMode = Convert.ToInt16(strControlMode);

                // Reads up to 200 name/value pairs starting at row 20. The first empty name ends
                // the list and stays in the array as the end marker that
                // WriteOfflineDriveObjectParameter stops on. The table needs a row at every index
                // read up to that marker.
                for (int i = 0; i < 200; i++)
                {
                    g120.parameterName[i] = dt.Rows[i + 20][1].ToString();

                    if (g120.parameterName[i] == "") //如果参数为空， 则参数设置完成
                    {
                        break;
                    }
                    String strtmp = dt.Rows[i + 20][2].ToString();
                    g120.parameterValue[i] = strtmp;
                }

                // CUType is not assigned anywhere in this flow, so null is passed; CreateNewDevice
                // does not read that argument. A null result means the control unit was not
                // created, and the message has already been shown.
                g120.deviceDrive = CreateNewDevice(mtcutmp, g120.PMMLFB, g120.deviceName, g120.CUType);
                if (g120.deviceDrive == null) return; // CreateNewDevice has shown why

                // Creates the subnet named in the sheet and keeps it in the subnet field. The
                // copies made later connect to this same subnet.
                subnet = CreateDriveDeviceNetworkAtrribute(g120.deviceDrive, g120.IPAddress, g120.subNet);



                // Telegrams are set in this order: the sheet's standard main telegram, then the
                // additional telegram with the lengths parsed above, then main telegram 999.
                // CreateMainTelegram does nothing when the requested number is already set.
                CreateMainTelegram(g120.deviceDrive, g120.standardTelegram);

                CreateAdditionalTelegram(g120.deviceDrive, intSendLength, intRecievelength);

 

                CreateMainTelegram(g120.deviceDrive, 999); 

                

                // Parameters are written before the motor and encoder are projected. The control
                // mode is also written here, as p1300[0], ahead of the listed parameters.
                WriteOfflineDriveObjectParameter(g120.deviceDrive, g120.parameterName, g120.parameterValue, g120.controlMode);

                // Returns the result of projecting the motor data. False stops the flow before the
                // encoder setup and before any download.
                bool boolFunctionResult = SetDrvieObjectMotorConfiguration(g120); 
                if (!boolFunctionResult)
                {
                    MessageBox.Show("电机配置错误，请修改配置参数并重新开始一键调试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }

                // The encoder is configured when the sheet gave an interface or when a catalog
                // code was entered; both empty means no encoder and no call.
                if ((g120.encoderInterface.Length != 0) || (encoderNo.Length != 0))
                {
                    boolFunctionResult = SetDrvieObjectEncoderConfiguration(g120);
                    if (!boolFunctionResult)
                   {
                        MessageBox.Show("编码器配置错误，请修改配置参数并重新开始一键调试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);                  
                        return;                    
                   }
                }
            }
            else
            {
                // For an opened project only the copy count comes from the sheet. IP address,
                // subnet object and subnet name are read from the existing device, for the
                // download and the copies below.
                String strDeviceNumber = null;
                strDeviceNumber = dt.Rows[2][2].ToString();
                g120.deviceNumber = Convert.ToInt32(strDeviceNumber);

                g120.IPAddress = GetDriveDeviceIPAddress(g120.deviceDrive);
                subnet = GetDriveDeviceSubnet(g120.deviceDrive);
                g120.subNet = strGetDriveDeviceSubnet(g120.deviceDrive);

            }

            // From here on, the steps run for both new and opened projects. Cancelling this prompt
            // skips the online part and goes straight to the copy question.
            MsgBoxResult = MessageBox.Show("请确认是否下载设备", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            if (MsgBoxResult == DialogResult.OK)
            {
                // Returns false after showing the reason. In that case no online step runs and the
                // flow continues with the copy question.
                bool isComplete = DownloadDriveDevice(g120.deviceDrive, g120.IPAddress, g120.subNet);
                if (isComplete)
                {
                    OnlineDriveDevice(g120.deviceDrive);
                    // CheckFaults returns false only when a fault remains after its reset attempt.
                    // In that case the S7 writes and both identifications are skipped, but the
                    // device is still taken offline below.
                    if (CheckFaults(g120.deviceDrive))
                    {
                        //调试结束时将p10设置为3 表示驱动装置处于试运行/停用状态
                        WriteInverterParameterInt(g120.IPAddress, 0, "10", 0, 3);
                        //判断惯量和质量等数据不是空值后再写入
                        if (g120.motorInertia!=0)
                        {
                            // Inertia and mass are nonzero only after a catalog lookup. They are
                            // written straight to the drive over S7 as floats. A failed write
                            // shows which value to enter by hand and does not stop the flow.
                            var parameterresult = WriteInverterParameterFloat(g120.IPAddress, 0, "341", 0, g120.motorInertia);
                            if (!parameterresult) { MessageBox.Show("电机转动惯量参数修改失败，请将参数p341手动修改为" + g120.motorInertia.ToString() + "kgm²", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); }
                        }
                        if (g120.motorQuality != 0)
                        { 
                            var parameterresult = WriteInverterParameterFloat(g120.IPAddress, 0, "344", 0, g120.motorQuality);
                            if (!parameterresult) { MessageBox.Show("电机质量参数修改失败，请将参数p344手动修改为" + g120.motorQuality.ToString() + "kg", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); }
                        }
                        //调试完成后将p10设置为0 表示调试完成
                        WriteInverterParameterInt(g120.IPAddress, 0, "10", 0, 0);

                        // Static identification is optional. RotateIdentificationDriveObject runs
                        // next whether or not static identification was chosen.
                        MsgBoxResult = MessageBox.Show("请确认是否需要进行电机静态辨识", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        if (MsgBoxResult == DialogResult.OK)
                        {
                            StillIdentificationDriveObject(g120.deviceDrive);
                        }

                        
                        // RotateIdentificationDriveObject asks its own two questions, and does
                        // nothing for control modes below 20.
                        RotateIdentificationDriveObject(g120.deviceDrive);
                        //若设备未在线，调用 copy ram to rom 会导致统计信息中的传动 copy ram to rom 增加，在线出错
                        OnlineDriveObjectCopyRamToRom(g120.deviceDrive);//更改参数未执行 Copy RAM to ROM， 原因不明
                        // The message box blocks the worker until the user confirms. The upload
                        // the user does in TIA Portal therefore happens before the device is taken
                        // offline.
                        MessageBox.Show("G120 的配置和辨识已经基本完成，请上传项目。上传完成后再单击 确定 按钮", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                    // Runs whenever the download succeeded, including the case where CheckFaults
                    // returned false.
                    OfflineDriveDevice(g120.deviceDrive);
                }
            }
            // The number of copies comes from deviceNumber. With a count of 1 neither loop body
            // runs and no copy is made.
            MsgBoxResult = MessageBox.Show("请确定是否需要拷贝设备", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            if (MsgBoxResult == DialogResult.OK)
            {
                // deviceNumber counts the original, so deviceNumber - 1 copies are made. The
                // copies are the devices added to the project from here on. Example: deviceNumber 3
                // makes two copies whose last octet is the original plus 1 and plus 2.
                int firstCopy = project.Devices.Count;
                CopyOfDevice(g120.deviceDrive, g120.deviceNumber-1);
                CreateIPAddressArray(g120.deviceNumber, g120.IPAddress);
                for (int intDeviceNo = 1; intDeviceNo < g120.deviceNumber; intDeviceNo++)
                {
                    deviceDrive[intDeviceNo] = project.Devices[firstCopy + intDeviceNo - 1];
                    // Each copy gets its address from CreateIPAddressArray and joins the subnet
                    // held in the subnet field.
                    SetDriveDeviceNetworkAtrribute(deviceDrive[intDeviceNo], strIPAddress[intDeviceNo], subnet);
                }
                for (int intDeviceNo = 1; intDeviceNo < g120.deviceNumber; intDeviceNo++)
                {  
                    // The name shown for each copy is that of the first item under its first item.
                    // Cancelling one prompt stops asking for the remaining copies.
                    string strtmp = deviceDrive[intDeviceNo].Items[0].Items[0].Name;
                    MsgBoxResult = MessageBox.Show("请确认是否要下载设备" + strtmp , "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    if (MsgBoxResult == DialogResult.OK)
                    {
                        DownloadDriveDevice(deviceDrive[intDeviceNo], strIPAddress[intDeviceNo], g120.subNet);
                    }
                    else break;
                }
            }
            // Export and save run whatever the earlier answers were. The AML export covers the
            // original device only, not the copies.
            FileInfo fi_exportfilepath = new FileInfo(rootPath + "\\DeviceFile_G120.aml");
            FileInfo fi_logfilepath = new FileInfo(rootPath + "\\DeviceFile_G120_Log.log");
            ExportDevice(g120.deviceDrive, fi_exportfilepath, fi_logfilepath);
            SaveProject(project);


            MessageBox.Show("SINAMICS G120 自动组态与调试结束", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
        /// <summary>
        /// Each call starts a new TIA Portal process with its user interface and keeps only its
        /// Projects collection. The G120 flow calls it once per run, whether creating or opening.
        /// </summary>
        public void CreateTiaPortalProject()
        {
            TiaPortal myTiaPortal = new TiaPortal(TiaPortalMode.WithUserInterface);

            projects = myTiaPortal.Projects;
        }
        /// <summary>
        /// Returns true only when a file was chosen and projects.Open succeeded. The chosen path is
        /// kept in projectPath. A cancelled dialog gives an empty FileName and therefore false,
        /// without any message.
        /// </summary>
        public bool OpenMyProject()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The last filter entry allows any file; projects.Open then decides whether the file
            // can be opened, and its exception text is shown on failure.
            openFileDialog.Filter = "所支持的文件(*.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13; *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13)|*.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13; *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13" + "|TIA Portal 项目(*.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13)|*.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13" + "|已压缩的项目(*.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13)|*.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13" + "|所有文件(*.*)|*.*"; ;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.ShowDialog();
            projectPath = openFileDialog.FileName.ToString();
            if (!(String.IsNullOrEmpty(projectPath)))
            {
                try
                {
                    project = projects.Open(new System.IO.FileInfo(projectPath));
                    return true;
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("项目无法打开的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return false;
                }
            }
            else return false;
        }
        /// <summary>
        /// Creates the project folder 01_G120_OneButton_Config_Commissioning under dirInfo. On
        /// failure the reason is shown, project keeps its earlier value, and the caller carries on.
        /// </summary>
        public void MyNewProject(string dirInfo)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(dirInfo);
            try
            {
                project = projects.Create(directoryInfo, "01_G120_OneButton_Config_Commissioning");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("项目无法创建的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        /// <summary>
        /// Only returns the chosen path, or an empty string when cancelled; the caller's
        /// commissioning class does the opening. The S120 and G130 filters list ap18 and zap18,
        /// which the S210 and G120 filters do not.
        /// </summary>
        public string S120_OpenMyProject_Path()
        {
            string temp=null;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "所支持的文件(*.ap18; *.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13; *.zap18; *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13)|*.ap18; *.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13;*.zap18;  *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13" + "|TIA Portal 项目(*.ap18; *.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13)|*.ap18; *.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13" + "|已压缩的项目(*.zap18; *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13)|*.zap18; *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13" + "|所有文件(*.*)|*.*"; ;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.ShowDialog();
            temp = openFileDialog.FileName.ToString();
            return temp;
        }

        public string G130_OpenMyProject_Path()
        {
            string temp = null;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "所支持的文件(*.ap18; *.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13; *.zap18; *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13)|*.ap18; *.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13;*.zap18;  *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13" + "|TIA Portal 项目(*.ap18; *.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13)|*.ap18; *.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13" + "|已压缩的项目(*.zap18; *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13)|*.zap18; *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13" + "|所有文件(*.*)|*.*"; ;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.ShowDialog();
            temp = openFileDialog.FileName.ToString();
            return temp;
        }
        public string S210_OpenMyProject_Path()
        {
            string temp = null;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "所支持的文件(*.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13; *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13)|*.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13; *.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13" + "|TIA Portal 项目(*.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13)|*.ap17; *.ap16; *.ap15_1; *.ap15; *.ap14; *.ap13" + "|已压缩的项目(*.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13)|*.zap17; *.zap16; *.zap15_1; *.zap15; *.zap14; *.zap13" + "|所有文件(*.*)|*.*"; ;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.ShowDialog();
            temp = openFileDialog.FileName.ToString();
            return temp;
        }



        /// <summary>
        /// Collects every attribute name the object reports and fetches all values in one
        /// GetAttributes call, so index i of both lists refers to the same attribute. Shows one
        /// message box per attribute.
        /// </summary>
        public void GetDeviceAttributes(Device device)
        {
            IList<string> attributeNames = new List<string>();

            IList<EngineeringAttributeInfo> infos = ((IEngineeringObject)device).GetAttributeInfos();

            foreach (EngineeringAttributeInfo info in infos)
            {
                string name = info.Name;
                attributeNames.Add(name);
            }

            // Get the attributes from the engineering system.
            IList<object> attributes = ((IEngineeringObject)device).GetAttributes(attributeNames);

            // Output attribute results.
            for (int index = 0; index < infos.Count; index++)
            { 
                
              MessageBox.Show(attributeNames[index] + ":" + attributes[index]);
            }
        }

        /// <summary>
        /// Loads a workbook with NPOI, choosing by extension: HSSF for .xls, XSSF for .xlsx. A
        /// missing file or any other extension gives null. Row 0 of the chosen sheet becomes the
        /// column names, and each later row becomes one DataRow with empty cells stored as "". Any
        /// exception returns the table built so far, which is null before the header is reached.
        /// </summary>
        public static System.Data.DataTable ReadAnySheetofExcelFile(string filePath, int sheetIndex)
        {
            IWorkbook wk = null;
            ISheet isheet;
            System.Data.DataTable dt = null;
            System.IO.FileStream fileStream = null;
            try
            {
                System.IO.FileInfo fileinfo = new System.IO.FileInfo(filePath);
                if (fileinfo.Exists)
                {
                    fileStream = fileinfo.OpenRead();
                    switch (fileinfo.Extension)
                    {
                        case ".xls":
                            wk = new NPOI.HSSF.UserModel.HSSFWorkbook(fileStream);

                            break;
                        case ".xlsx":
                            wk = new NPOI.XSSF.UserModel.XSSFWorkbook(fileStream);
                            break;
                        default:
                            break;
                    }
                    // The stream is closed as soon as the workbook is loaded into memory, before
                    // the sheet is walked.
                    fileStream.Close();
                }

                if (wk != null)
                {
                    isheet = wk.GetSheetAt(sheetIndex);
                    dt = new System.Data.DataTable();
                    IRow headerRow = isheet.GetRow(0);
                    // LastCellNum is one past the last cell index, so it works as the exclusive
                    // upper bound of both column loops.
                    int CellCount = headerRow.LastCellNum;
                    for (int columnIndex = headerRow.FirstCellNum; columnIndex < CellCount; columnIndex++)
                    {

                        // Header cells must hold text. A numeric or missing header cell throws
                        // here, and the catch returns the table as it stands.
                        DataColumn column = new DataColumn(headerRow.GetCell(columnIndex).StringCellValue);

                        dt.Columns.Add(column);
                    }
                    // GetRow returns null for a row that does not exist in the sheet, such as a
                    // blank row in the middle. Such a row throws on FirstCellNum, so reading stops
                    // there and only the earlier rows are returned.
                    for (int rowIndex = isheet.FirstRowNum + 1; rowIndex <= isheet.LastRowNum; rowIndex++)
                    {
                        IRow row = isheet.GetRow(rowIndex);
                        System.Data.DataRow dr = dt.NewRow();
                        // Cells are placed by sheet column index. A row whose first cell lies in a
                        // later column leaves the earlier DataRow columns unset rather than "".
                        for (int columnIndex = row.FirstCellNum; columnIndex < CellCount; columnIndex++)
                        {
                            ICell currentCell = row.GetCell(columnIndex);
                            if (currentCell == null)
                                dr[columnIndex] = "";
                            else {

                                // Every value is stored as text, so callers convert with Convert
                                // or TryParse and compare strings such as "是" or "HTL".
                                dr[columnIndex] = row.GetCell(columnIndex).ToString();

                            }
                        }
                        dt.Rows.Add(dr);
                    }

                }
                return dt;

            }
            catch (Exception)
            {


                return dt;
            }
            finally
            {
                // A workbook that cannot be read throws before fileStream.Close above; it is closed here.
                fileStream?.Close();
                if (dt != null)
                    dt.Dispose();
                wk = null;
                isheet = null;

            }
        }
        /// <summary>
        /// Reads the sheet named sheet1 through the ACE OLE DB provider into a DataSet table of the
        /// same name. The connection is opened and closed within the call. A failure is shown in a
        /// message.
        /// </summary>
        public System.Data.DataTable ReadSheet1ofExcel(String filePath)
        {
            DataSet ds = null;
            try
            {
                String strconn = null;
                strconn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=Excel 12.0";
                System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(strconn);
                conn.Open();

                String tablename = "select * from [sheet1$]";
                System.Data.OleDb.OleDbDataAdapter da = null;
                da = new System.Data.OleDb.OleDbDataAdapter(tablename, conn);
                ds = new DataSet();
                da.Fill(ds, "sheet1");
                conn.Close();
            }
            catch (Exception ex)
            {

                MessageBox.Show("数据绑定 Excel 失败！失败原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            System.Data.DataTable dt = ds.Tables["sheet1"];
            return dt;
        }
        /// <summary>
        /// Same as ReadSheet1ofExcel for the sheet named sheet2. ReadOfflineDriveObjectParameter
        /// and ReadOnlineDriveObjectParameter take their parameter names from this sheet.
        /// </summary>
        public System.Data.DataTable ReadSheet2ofExcel(String filePath)
        {
            DataSet ds = null;
            try
            {
                String strconn = null;
                strconn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=Excel 12.0";
                System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(strconn);
                conn.Open();

                String tablename = "select * from [sheet2$]";
                System.Data.OleDb.OleDbDataAdapter da = null;
                da = new System.Data.OleDb.OleDbDataAdapter(tablename, conn);
                ds = new DataSet();
                da.Fill(ds, "sheet2");
                conn.Close();
            }
            catch (Exception ex)
            {

                MessageBox.Show("数据绑定 Excel 失败！失败原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            System.Data.DataTable dt = ds.Tables["sheet2"];
            return dt;
        }
        /// <summary>
        /// Creates the control unit from "OrderNumber:" plus CUordernumber. It then plugs the power
        /// module, at position 3 with an empty name, into each top-level item whose classification
        /// is HM. A G120C-2 device is returned right after creation with no module plugged. Null
        /// comes back only when the control unit could not be created; a failed module plug still
        /// returns the device.
        /// </summary>
        public Device CreateNewDevice(string CUordernumber, string PMordernumber, string deviceName, string cuType)
        {
            Device device = null;
            try
            {
                device = project.Devices.CreateWithItem("OrderNumber:" + CUordernumber, deviceName, null);
            }
            catch (Exception ex)
            {


                MessageBox.Show("无法创建设备控制单元的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return device;
            }
            string strbuildintype = "System:Device.G120C-2";
            if (device.TypeIdentifier == strbuildintype) { return device; }
            DeviceItem pmitem = null;
            DeviceItemClassifications PM240P = DeviceItemClassifications.HM;


            DeviceItemComposition devicecomposition = device.DeviceItems;


            foreach (DeviceItem device_item in devicecomposition)
            {


                DeviceItemClassifications classfication = device_item.Classification;

                if (classfication == PM240P)
                {
                    try
                    {
                        pmitem = device_item.PlugNew("OrderNumber:" + PMordernumber, "", 3);
                    }
                    catch (Exception ex)
                    {


                        MessageBox.Show("无法创建功率单元的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return device;
                    }
                }
            }
            return device;
        }
        /// <summary>
        /// Returns the first drive object of the device's first item's first item. On failure it
        /// shows the reason and returns null. Callers such as CreateMainTelegram and
        /// WriteOfflineDriveObjectParameter use the result without checking it.
        /// </summary>
        public DriveObject CreateOfflineDriveObject(Device device)
        {
            DriveObject driveobject = null;
            try
            {
                driveobject = device.Items[0].Items[0].GetService<DriveObjectContainer>().DriveObjects[0];
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法创建离线传动对象的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return driveobject;
            }
            return driveobject;

        }
        /// <summary>
        /// Online counterpart of CreateOfflineDriveObject: the same item path, read through
        /// OnlineDriveObjectContainer, and null after a message on failure.
        /// </summary>
        public OnlineDriveObject CreateOnlineDriveObject(Device device)
        {
            OnlineDriveObject onlinedriveobject = null;
            try
            {
                onlinedriveobject = device.Items[0].Items[0].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法创建在线传动对象的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return onlinedriveobject;
            }
            return onlinedriveobject;
        }
        /// <summary>
        /// Three outcomes. If the number is already set, nothing is done. If CanChangeTelegram
        /// allows the change, the number is written. Otherwise only a message is shown. The caller
        /// is not told which outcome occurred.
        /// </summary>
        public void CreateMainTelegram(Device device, int intmaintelegramvalue)
        {
            DriveObject driveobject = CreateOfflineDriveObject(device);
            TelegramComposition telegramcomposition = driveobject.Telegrams;
            Telegram telegram = telegramcomposition.Find(TelegramType.MainTelegram);

            if (telegram.TelegramNumber == intmaintelegramvalue) { }
            else if (telegram.CanChangeTelegram(intmaintelegramvalue))
            {
                try
                {
                    telegram.TelegramNumber = intmaintelegramvalue;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("无法插入主报文的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
            }
            else
            {
                MessageBox.Show("无法修改报文", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        /// <summary>
        /// Inserts the additional telegram only when CanInsertAdditionalTelegram allows these
        /// lengths. When it does not, nothing happens and no message is shown.
        /// </summary>
        public void CreateAdditionalTelegram(Device device, int sendlength, int recievelength)
        {
            DriveObject driveobject = CreateOfflineDriveObject(device);
            TelegramComposition telegramcomposition = driveobject.Telegrams;
            Telegram telegram = telegramcomposition.Find(TelegramType.MainTelegram);

            if (driveobject.Telegrams.CanInsertAdditionalTelegram(sendlength, recievelength))
            {
                try
                {
                    driveobject.Telegrams.InsertAdditionalTelegram(sendlength, recievelength);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("无法插入扩展报文的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                         
                    return;
                }

            }
        }
        /// <summary>
        /// Offline parameter write. p96 is set to 0 and p1300[0] to the control mode first, then
        /// each listed parameter until the first empty name. A value of the form name.bit is tried
        /// as a bit source: if the part before the dot names a parameter, the target gets that
        /// parameter's bit. Otherwise the value is parsed as a number.
        /// </summary>
        public void WriteOfflineDriveObjectParameter(Device device, string[] strParameterName, string[] strParameterValue, int intcontrolmodeparametervalue)
        {
            DriveObject driveobject = CreateOfflineDriveObject(device);
            DriveParameter driveparameter = driveobject.Parameters.Find("p96");
            driveparameter = driveobject.Parameters.Find("p96");
            driveparameter.Value = 0;
            driveparameter = driveobject.Parameters.Find("p1300[0]");
            driveparameter.Value = intcontrolmodeparametervalue;
            for (int i = 0; i < 200; i++)
            {
                if (strParameterName[i] == "")//如果参数名称为空， 则已经写入所有参数，可以退出了
                {

                    return;
                }

                try
                {
                    driveparameter = driveobject.Parameters.Find(strParameterName[i]);
                    // A missing target parameter is reported and skipped, and the loop continues
                    // with the next entry.
                    if (driveparameter == null)
                    {
                        MessageBox.Show("参数" + strParameterName[i] + "不存在或无法访问！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }

                    if (driveparameter != null)
                    {
                        // Example: "r898.2" splits into r898 and 2, and Bits[2] of r898 becomes
                        // the value. When no parameter exists under the part before the dot, the
                        // value is treated as a number instead.
                        string[] projectbit = strParameterValue[i].Split('.');
                        DriveParameter bittoproject = driveobject.Parameters.Find(projectbit[0]);
                        if (bittoproject != null)
                        {
                            int projectbit1 = Convert.ToInt16(projectbit[1]);
                            driveparameter.Value = bittoproject.Bits[projectbit1];
                        }
                        else
                        {
                            float iswholenumber = Convert.ToSingle(strParameterValue[i]);

                            float valueequalbynum = 0.0f;
                            // Only a value equal to 0 is written as an int. Every other number,
                            // whole or not, is written as a float, so "0" gives int 0 and "3"
                            // gives 3.0f.
                            if (valueequalbynum == iswholenumber)
                            {
                                driveparameter.Value = (int)iswholenumber;
                            }
                            else
                            {
                                driveparameter.Value = iswholenumber;
                            }

                        }


                    }
                }
                catch (Exception ex)
                {
                    // A failing entry, such as text that is not a number or a bit reference
                    // without an index, is reported. The remaining entries are then not written.
                    MessageBox.Show("无法写入参数的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }

            }

        }
        /// <summary>
        /// Downloads over the PN/IE mode using the first PC interface, the configuration subnet
        /// with the given name and the target with the given IP, with the Software option only. Any
        /// failure, including a lookup that finds nothing, shows the reason and returns false.
        /// </summary>
        public bool DownloadDriveDevice(Device device, string IPAddress, string Subnet)
        {
            try
            {
                DeviceItem stationDeviceItem = device.Items[0].Items[0];
                DownloadProvider downloadProvider = stationDeviceItem.GetService<DownloadProvider>();

                // PreDownload ticks the start-drive check so the download can go ahead without
                // user interaction; PostDownload only logs the message.
                DownloadConfigurationDelegate pre = PreDownload;
                DownloadConfigurationDelegate post = PostDownload;

                ConnectionConfiguration connectionconfig = downloadProvider.Configuration;

                ConfigurationMode mode1 = connectionconfig.Modes.Find("PN/IE");
                ConfigurationPcInterface pc1 = mode1.PcInterfaces[0];
                ConfigurationSubnet subnet1 = pc1.Subnets.Find(Subnet);
                IConfiguration address = subnet1.Addresses.Find(IPAddress);

                downloadProvider.Download(address, pre, post, DownloadOptions.Software);

            }
            catch (Exception ex)
            {
                MessageBox.Show("无法下载传动设备的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return false;
            }
            return true;



        }
        /// <summary>
        /// Errors are shown but not returned, so the G120 flow calls CheckFaults next in any case.
        /// </summary>
        public void OnlineDriveDevice(Device device)
        {
            try
            {
                DeviceItem stationDeviceItem = device.Items[0].Items[0];
                OnlineProvider onlineprovider = stationDeviceItem.GetService<OnlineProvider>();
                onlineprovider.GoOnline();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法在线传动设备的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        /// <summary>
        /// Online check and reset sequence. It writes p10 = 1, waits 1 s, writes 3 to p3900 and
        /// polls until the drive changes it. It then sets p10 back to 0 and polls until it reads 0.
        /// A nonzero r2131 triggers one reset attempt. The result is true when r2131 is 0, or false
        /// after a message.
        /// </summary>
        public bool CheckFaults(Device device)
        {
            DeviceItem stationDeviceItem = device.Items[0].Items[0];
            OnlineDriveObject onlinedriveobject = stationDeviceItem.GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveParameter driveparameter = onlinedriveobject.Parameters.Find("p10");
            driveparameter.Value = 1;
            Thread.Sleep(1000);
            //也可以通过实时监视驱动的报警信号来判断
            DriveParameter driveparajwyb = onlinedriveobject.Parameters.Find("p3900");
            driveparajwyb.Value = 3;
            // These polling loops have no delay and no timeout. The worker thread stays in them
            // until the drive changes the value.
            while (Convert.ToInt16(driveparajwyb.Value) == 3)
            {

                driveparajwyb = onlinedriveobject.Parameters.Find("p3900"); //实时读取的时候需要写入read参数，否则取到的是缓存值而不是实时值。
            }
            driveparameter = onlinedriveobject.Parameters.Find("p10");
            if(Convert.ToInt16(driveparameter.Value) > 0) driveparameter.Value = 0;
            while (Convert.ToInt16(driveparameter.Value) > 0)
            {

                driveparameter = onlinedriveobject.Parameters.Find("p10"); //实时读取的时候需要写入read参数，否则取到的是缓存值而不是实时值。
            }
            DriveParameter r2131 = onlinedriveobject.Parameters.Find("r2131");
            if (Convert.ToUInt16(r2131.Value) > 0)
            {
                //调用参数设置固化函数，因为通过程序修改参数此时依然会报告故障。1004
                DriveParameter driveparameter1 = onlinedriveobject.Parameters.Find("p2104[0]");
                //设置为0然后组态为1，复位，然后设置原来值然后再次运行正常。
                object p2104tmpraw = driveparameter1.Value;
                // The waits are 0.5 s after writing 0, 1 s after writing 1, and 3 s after
                // restoring the original p2104[0] value. r2131 is read again only after that.
                driveparameter1.Value = 0;
                Thread.Sleep(500);
                driveparameter1.Value = 1;
                Thread.Sleep(1000);
                driveparameter1.Value = p2104tmpraw;
                Thread.Sleep(3000);

                r2131 = onlinedriveobject.Parameters.Find("r2131");
                if (Convert.ToUInt16(r2131.Value) > 0)
                {
                    MessageBox.Show("无法复位当前故障！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return false;
                }
                else return true;

            }
            else return true;
        }
        /// <summary>
        /// Online write in fixed order: p10 = 1, p96 = 0, p1300[0] = control mode, then p10 = 0.
        /// Failures show a message and are not returned.
        /// </summary>
        public void WriteOnlineDriveObjectParameter(Device device, int controlmodeparametervalue)
        {

            DeviceItem stationDeviceItem = device.Items[0].Items[0];
            OnlineDriveObject onlinedriveobject = stationDeviceItem.GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveParameterComposition driveparametercomposition = onlinedriveobject.Parameters;


            try
            {   
                DriveParameter driveparameter = driveparametercomposition.Find("p10");
                driveparameter.Value = 1;               
                driveparameter = driveparametercomposition.Find("p96");
                driveparameter.Value = 0;
                driveparameter = driveparametercomposition.Find("p1300[0]");
                driveparameter.Value = controlmodeparametervalue;
                driveparameter = driveparametercomposition.Find("p10");
                driveparameter.Value = 0;

                if (driveparameter == null)
                {

                    MessageBox.Show("Can not find the parameter");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法在线写入参数的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        /// <summary>
        /// Static identification. Backs up index 0 of p840, p844, p848, p849, p852 and p854 and
        /// sets p1910 = 1. Wires p840[0] to bit 2 of r898 and sets the other three to 1, then sets
        /// p849[0] = 1. Polls p1910 until it leaves 1, restores the backups with ParaRestore and
        /// finally sets p971 = 1.
        /// </summary>
        public void StillIdentificationDriveObject(Device device)
        {
            
            DeviceItem stationDeviceItem = device.Items[0].Items[0];
            OnlineDriveObject onlinedriveobject = stationDeviceItem.GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveParameterComposition driveparametercomposition = onlinedriveobject.Parameters;


            try
            {
                DriveParameter tmp = null;
                //备份参数p840.0, p844.0, p848.0, p849.0, p852.0, p854.0
                tmp = driveparametercomposition.Find("p840[0]");
                object p840Raw = tmp.Value;
                tmp = driveparametercomposition.Find("p844[0]");
                object p844Raw = tmp.Value;
                tmp = driveparametercomposition.Find("p848[0]");
                object p848Raw = tmp.Value;
                tmp = driveparametercomposition.Find("p849[0]");
                object p849Raw = tmp.Value;
                tmp = driveparametercomposition.Find("p852[0]");
                object p852Raw = tmp.Value;
                tmp = driveparametercomposition.Find("p854[0]");
                object p854Raw  = tmp.Value;





                // r898 supplies the bit for p840[0]. When r898 is not found the wiring steps are
                // skipped, but the loop below still waits on p1910.
                DriveParameter driveparameter10 = driveparametercomposition.Find("r898");

                //首先将p840.0，840.1点动脉冲和正反转引脚取消，避免正在点动的时候运行对应指令产生报警。
                DriveParameter driveparameter = driveparametercomposition.Find("p849[0]");
                // p849[0] is cleared first and set to 1 last, after the other inputs have been
                // wired.
                driveparameter.Value = 0;
                driveparameter = driveparametercomposition.Find("p10");
                driveparameter.Value = 0;
                driveparameter = driveparametercomposition.Find("p1910");
                driveparameter.Value = 1;
                driveparameter = driveparametercomposition.Find("p840[0]");

                

                if (driveparameter10 == null)
                {

                    MessageBox.Show("Can not find the parameter", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
                if (driveparameter10 != null)
                {
                    driveparameter.Value = driveparameter10.Bits[2];
                    driveparameter = driveparametercomposition.Find("p844[0]");
                    driveparameter.Value = 1;
                    driveparameter = driveparametercomposition.Find("p848[0]");
                    driveparameter.Value = 1;
                    driveparameter = driveparametercomposition.Find("p852[0]");
                    driveparameter.Value = 1;
                    driveparameter = driveparametercomposition.Find("p854[0]");
                    driveparameter.Value = 1;
                    driveparameter = driveparametercomposition.Find("p849[0]");
                    driveparameter.Value = 1;

                }


                driveparameter = driveparametercomposition.Find("p1910");

                int valuep1910 = 0;
                valuep1910 =Convert.ToInt16(driveparameter.Value.ToString());
                // Busy wait with no delay or timeout, like the loops in CheckFaults.
                while (valuep1910 == 1)
                {
                    driveparameter = driveparametercomposition.Find("p1910");
                    valuep1910 = Convert.ToInt16(driveparameter.Value.ToString());
                }

                // The restore runs only after p1910 has left 1. An exception before this point
                // leaves the wiring in place and only shows the message.
                ParaRestore(p840Raw, p844Raw, p848Raw, p849Raw, p852Raw, p854Raw, device);

                driveparameter = driveparametercomposition.Find("p971");
                driveparameter.Value = 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法完成静态辨识的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        /// <summary>
        /// Writes the six backups back to index 0 of p840, p844, p848, p849, p852 and p854, in that
        /// order. A backup that is a DriveParameter is a bit connection: its Name, for example
        /// r898.2, is split into r898 and 2, and that bit is written. Any other backup is converted
        /// to float and written as an int when it is 0, otherwise as a float.
        /// </summary>
        public void ParaRestore(object p840, object p844, object p848, object p849, object p852, object p854,Device device)
        {
            int i = 0;
            DeviceItem stationDeviceItem = device.Items[0].Items[0];
            OnlineDriveObject onlinedriveobject = stationDeviceItem.GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            object p840Raw = null; //使用object类型需要注意电机辨识后有对应参数是小数，需要在判断参数电机辨识之后的值是整数还是小数才能回写
            DriveParameter driveparameter = null;
            for (i = 0; i < 6; i++)
            {
                switch (i)
                {
                    case 0:
                        p840Raw = p840;
                        driveparameter = onlinedriveobject.Parameters.Find("p840[0]");
                        break;
                    case 1:
                        p840Raw = p844;
                        driveparameter = onlinedriveobject.Parameters.Find("p844[0]");
                        break;
                    case 2:
                        p840Raw = p848;
                        driveparameter = onlinedriveobject.Parameters.Find("p848[0]");
                        break;
                    case 3:
                        p840Raw = p849;
                        driveparameter = onlinedriveobject.Parameters.Find("p849[0]");
                        break;
                    case 4:
                        p840Raw = p852;
                        driveparameter = onlinedriveobject.Parameters.Find("p852[0]");
                        break;
                    case 5:
                        p840Raw = p854;
                        driveparameter = onlinedriveobject.Parameters.Find("p854[0]");
                        break;
                    default:
                        break;
                }
                if (p840Raw is DriveParameter)//如果类型为DriveParameter, 则为二进制参数
                {
                   
                    DriveParameter p840driveparameter = p840Raw as DriveParameter;
                    string[] combiscommandbit = p840driveparameter.Name.Split('.');

                    DriveParameter driveparameterToBeCombined = onlinedriveobject.Parameters.Find(combiscommandbit[0]);
                    if (driveparameterToBeCombined != null)
                    {
                        int projectbit1 = Convert.ToInt16(combiscommandbit[1]);
                        driveparameter.Value = driveparameterToBeCombined.Bits[projectbit1];
                    }
                }
                else  //不是二进制参数， 需要判断是整数还是浮点数
                {

                    float iswholenumber = Convert.ToSingle(p840Raw);
                    float valueequalbynum = 0.0f;
                    if (valueequalbynum == iswholenumber)
                    {
                        driveparameter.Value = (int)iswholenumber;
                    }
                    else
                    {
                        driveparameter.Value = iswholenumber;
                    }

                }

            }

        }
        /// <summary>
        /// Rotating identification. It runs only when p1300[0] is 20 or more and the user confirms
        /// twice. Modes 20 and 22 write p1960 = 1, and modes 21 and 23 write p1960 = 2. Each then
        /// polls p1960 until it changes, restores the six inputs, sets p971 = 1 and polls until
        /// p971 leaves 1. Any other mode of 20 or more only backs up the inputs and sets p10 = 0.
        /// </summary>
        public void RotateIdentificationDriveObject(Device device)
        {

            DeviceItem stationDeviceItem = device.Items[0].Items[0];
            OnlineDriveObject onlinedriveobject = stationDeviceItem.GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveParameter driveparameteria = onlinedriveobject.Parameters.Find("p1300[0]"); //对控制方式不同的驱动进行区分
            int p1300 = 0;
            // The value is read as text and converted, so a non-integer value throws before either
            // question is asked.
            p1300 = Convert.ToInt16(driveparameteria.Value.ToString());
            if (p1300 < 20)
            { }  //V/f 控制方式下不进行旋转辨识
            else
            {
                DialogResult MsgBoxResult;
                MsgBoxResult = MessageBox.Show("请先确认传动设备是否可以正常启动, 并确认是否可以开始旋转测量", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (MsgBoxResult == DialogResult.Cancel) return;


                MsgBoxResult = MessageBox.Show("危险！电机即将开始转动，请确认设备和人员安全，否则请单击 取消 按钮", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (MsgBoxResult == DialogResult.Cancel) return;
                DriveParameterComposition driveparametercomposition = onlinedriveobject.Parameters;
                DriveParameter driveparameterr898 = driveparametercomposition.Find("r898");
                DriveParameter driveparametertmp = null;
                //备份用于旋转辨识的参数
                driveparametertmp = driveparametercomposition.Find("p840[0]");
                object p840Raw = driveparametertmp.Value;
                driveparametertmp = driveparametercomposition.Find("p844[0]");
                object p844Raw = driveparametertmp.Value;
                driveparametertmp = driveparametercomposition.Find("p848[0]");
                object p848Raw = driveparametertmp.Value;
                driveparametertmp = driveparametercomposition.Find("p849[0]");
                object p849Raw = driveparametertmp.Value;
                driveparametertmp = driveparametercomposition.Find("p852[0]");
                object p852Raw = driveparametertmp.Value;
                driveparametertmp = driveparametercomposition.Find("p854[0]");
                object p854Raw = driveparametertmp.Value;
                DriveParameter driveparameter = driveparametercomposition.Find("p1300[0]"); //点动之前先解除电机辨识指令，避免转动的时候驱动辨识模型出问题。

                int controlMode = 0;

                controlMode = Convert.ToInt16(driveparameter.Value.ToString());
                driveparameter = driveparametercomposition.Find("p10");
                driveparameter.Value = 0;
                switch (controlMode)
                {
                    case 20://p1960 =1 速度闭环优化，20, 21 速度闭环 22， 23 扭矩控制
                    case 22:
                        driveparameter = driveparametercomposition.Find("p849[0]");
                        driveparameter.Value = 0;
                        driveparameter = driveparametercomposition.Find("p840[0]");
                        // Same wiring as in StillIdentificationDriveObject: p849[0] off, p840[0]
                        // from bit 2 of r898, the other three at 1, and p849[0] on again after
                        // p1960 has been set.
                        driveparameter.Value = driveparameterr898.Bits[2];
                        driveparameter = driveparametercomposition.Find("p844[0]");
                        driveparameter.Value = 1;
                        driveparameter = driveparametercomposition.Find("p848[0]");
                        driveparameter.Value = 1;
                        driveparameter = driveparametercomposition.Find("p852[0]");
                        driveparameter.Value = 1;
                        driveparameter = driveparametercomposition.Find("p854[0]");
                        driveparameter.Value = 1;
                        //控制模式不同不同辨识参数也有所不同，速度控制可以尝试优化
                        driveparameter = driveparametercomposition.Find("p1960");
                        driveparameter.Value = 1;
                        driveparameter = driveparametercomposition.Find("p849[0]");
                        driveparameter.Value = 1;
                        //一直读取二进制参数值，直到不再设置为1.
                        driveparameter = driveparametercomposition.Find("p1960");



                        int value1960 = 0;
                        value1960 = Convert.ToInt16(driveparameter.Value.ToString());
                        while (value1960 == 1)
                        {

                            driveparameter = driveparametercomposition.Find("p1960");
                            value1960 = Convert.ToInt16(driveparameter.Value.ToString());
                        }
                        driveparameterr898 = driveparametercomposition.Find("r2090");

                        // The inputs are restored before p971 is written, so the original wiring
                        // is back in place during that step.
                        ParaRestore(p840Raw, p844Raw, p848Raw, p849Raw, p852Raw, p854Raw, device);
                        driveparameter = driveparametercomposition.Find("p971");
                        driveparameter.Value = 1;


                        //15230 以上固件版本参数值为1时阶段性执行完步骤此参数自动归零
                        driveparameter = driveparametercomposition.Find("p971");
                        int valuep971 = 0;
                        valuep971 = Convert.ToInt16(driveparameter.Value.ToString());
                        while (valuep971 == 1)
                        {

                            driveparameter = driveparametercomposition.Find("p971");

                            valuep971 = Convert.ToInt16(driveparameter.Value.ToString());
                        }


                        break;
                    case 21:
                    case 23://21, 23 速度闭环控制，p1960 = 2

                        driveparameter = driveparametercomposition.Find("p849[0]");
                        driveparameter.Value = 0;
                        driveparameter = driveparametercomposition.Find("p840[0]");
                        driveparameter.Value = driveparameterr898.Bits[2];
                        driveparameter = driveparametercomposition.Find("p844[0]");
                        driveparameter.Value = 1;
                        driveparameter = driveparametercomposition.Find("p848[0]");
                        driveparameter.Value = 1;
                        driveparameter = driveparametercomposition.Find("p852[0]");
                        driveparameter.Value = 1;
                        driveparameter = driveparametercomposition.Find("p854[0]");
                        driveparameter.Value = 1;
                        //控制模式不同不同辨识参数也有所不同，速度控制可以尝试优化
                        driveparameter = driveparametercomposition.Find("p1960");
                        driveparameter.Value = 2;
                        driveparameter = driveparametercomposition.Find("p849[0]");
                        driveparameter.Value = 1;
                        //一直读取p1960直到p1960不再为2
                        driveparameter = driveparametercomposition.Find("p1960");

                        int controlmode = 0;
                        controlmode = Convert.ToInt16(driveparameter.Value.ToString());
                        // Waits for p1960 to leave 2, with no delay or timeout.
                        while (controlmode == 2)
                        {
                            driveparameter = driveparametercomposition.Find("p1960");
                            controlmode = Convert.ToInt16(driveparameter.Value.ToString());
                        }
                        ParaRestore(p840Raw, p844Raw, p848Raw, p849Raw, p852Raw, p854Raw, device);
                        driveparameter = driveparametercomposition.Find("p971");
                        driveparameter.Value = 1;
                        driveparameter = driveparametercomposition.Find("p971");
                        int p971value = 0;
                        p971value = Convert.ToInt16(driveparameter.Value.ToString());
                        while (p971value == 1)
                        {

                            driveparameter = driveparametercomposition.Find("p971");

                            p971value = Convert.ToInt16(driveparameter.Value.ToString());
                        }

                        break;

                    default:
                        break;

                }

            }
        }
        /// <summary>
        /// Picks the network interface item by device type: the second subitem of item 1 on
        /// G120C-2, the first subitem on other types. Sets the first node's Address, then creates a
        /// new subnet with the given name and connects the node to it. Returns that subnet, or null
        /// after a message if any step fails.
        /// </summary>
        public Siemens.Engineering.HW.Subnet CreateDriveDeviceNetworkAtrribute(Device device, string IPAddress, string Subnet)
        {
            NetworkInterface networkInterface;
            DeviceItem targetInterfaceItem;

            string builtincommtypedentifier = "System:Device.G120C-2";
            if (device.TypeIdentifier == builtincommtypedentifier)
            { targetInterfaceItem = device.DeviceItems[1].DeviceItems[1]; }
            else
            {
                targetInterfaceItem = device.DeviceItems[1].DeviceItems[0];
            }
            Subnet subnet = null;
            try
            {

                networkInterface = targetInterfaceItem.GetService<NetworkInterface>();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获得网络接口的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return subnet;
            }
            try
            {
                networkInterface.Nodes.First().SetAttribute("Address", IPAddress);
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法创建 IP 地址的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return subnet;
            }
            try
            {
                subnet = networkInterface.Nodes.First().CreateAndConnectToSubnet(Subnet);
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法创建子网路的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return subnet;
            }
            return subnet;
        }


        /// <summary>
        /// Reads parameter names from row 0 of sheet2, columns 1 onward, until a blank cell. Then
        /// takes intRowofParameterValue samples of those parameters from the offline drive object
        /// into strparametervalue. Column 0 of each sample holds the local time text followed by a
        /// space and the millisecond count, for example "... 250".
        /// </summary>
        public void ReadOfflineDriveObjectParameter(Device device, String pathparametervaluerecording)
        {
            DriveObject driveobject = CreateOfflineDriveObject(device);//device可能为 null
            System.Data.DataTable dt = ReadSheet2ofExcel(pathparametervaluerecording);
            string[] strParameterName = new string[500];

            int intColumnCount = 0;


            // If none of the 500 header cells is blank, intColumnCount stays 0 and only time
            // stamps are stored. A sheet that runs out of columns before a blank cell throws here,
            // outside the try.
            for (int intColumn = 0; intColumn < 500; intColumn++)
            {
                strParameterName[intColumn] = dt.Rows[0][intColumn + 1].ToString();

                if (strParameterName[intColumn] == "") //如果单元格为空则退出循环，否则一直会读到Excel的尽头（第500）列
                {

                    intColumnCount = intColumn;
                    intColumnofParameterValue = intColumnCount;
                    break;
                }
            }
            DriveParameterComposition driveparametercomposition = driveobject.Parameters;
            DriveParameter driveparameter = driveparametercomposition.Find("r899");//表示状态字
            try
            {
                DateTime Date1;
                for (int intRow = 0; intRow < intRowofParameterValue; intRow++)
                {
                    Date1 = DateTime.Now;
                    strparametervalue[intRow, 0] = Date1.ToLocalTime().ToString() + " " + Date1.Millisecond.ToString();
                    for (int i = 1; i <= intColumnCount; i++)
                    {
                        driveparameter = driveparametercomposition.Find(strParameterName[i - 1]);
                        if (driveparameter != null)
                        {
                            // A name that is not found leaves its cell at the value from an
                            // earlier call, or null.
                            strparametervalue[intRow, i] = driveparameter.Value.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法读入离线参数的原因：" + ex.Message, "提示信息", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        /// <summary>
        /// Online counterpart of ReadOfflineDriveObjectParameter: same sheet layout and sampling,
        /// read from the online drive object.
        /// </summary>
        public void ReadOnlineDriveObjectParameter(Device device, String pathparametervaluerecording)
        {
            OnlineDriveObject onlinedriveobject = CreateOnlineDriveObject(device);//device可能为 null
            System.Data.DataTable dt = ReadSheet2ofExcel(pathparametervaluerecording);
            string[] strParameterName = new string[500];

            int intColumnCount = 0;


            for (int intColumn = 0; intColumn < 500; intColumn++)
            {
                strParameterName[intColumn] = dt.Rows[0][intColumn + 1].ToString();

                if (strParameterName[intColumn] == "") //如果单元格为空则退出循环，否则一直会读到Excel的尽头（第500）列
                {

                    intColumnCount = intColumn;
                    intColumnofParameterValue = intColumnCount;
                    break;
                }
            }
            DriveParameterComposition driveparametercomposition = onlinedriveobject.Parameters;
            DriveParameter driveparameter = driveparametercomposition.Find("r899");//表示状态字
            try
            {

                DateTime Date1;
                for (int intRow = 0; intRow < intRowofParameterValue; intRow++)
                {
                    Date1 = DateTime.Now;
                    strparametervalue[intRow, 0] = Date1.ToLocalTime().ToString() + " " + Date1.Millisecond.ToString();
                    for (int i = 1; i <= intColumnCount; i++)
                    {
                        driveparameter = driveparametercomposition.Find(strParameterName[i - 1]);
                        if (driveparameter != null)
                        {
                            strparametervalue[intRow, i] = driveparameter.Value.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法在线读入参数的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Opens Excel hidden and starts a new workbook from the template. Writes strparametervalue
        /// from Excel row 2 and column 1, leaving row 1 untouched. Saves under the template path
        /// with "yyyy_MM_dd_HHmmss.xlsx" appended after the full template name. The argument is
        /// inclusive, so n gives the time column plus n value columns.
        /// </summary>
        public void WritetoExcel(int intcolumnofparametervalue)
        {
            Microsoft.Office.Interop.Excel.Application excelapp = new Microsoft.Office.Interop.Excel.Application();
            excelapp.Visible = false;
            excelapp.UserControl = true;  //表示窗口不显示但是却行动着

            Workbooks workbooks = excelapp.Workbooks;
            Workbook workbook = workbooks.Add(pathParameterValueRecording);
            Sheets sheets = workbook.Sheets;

            Worksheet worksheet = sheets[1];
            if (worksheet == null) { }
            else
            {
                for (int intRow = 0; intRow < intRowofParameterValue; intRow++)
                {
                    for (int intColumn = 0; intColumn <= intcolumnofparametervalue; intColumn++)
                    {
                        worksheet.Cells[intRow + 2, intColumn + 1] = strparametervalue[intRow, intColumn];
                    }
                }

                String pathparametervaluerecordingsave = pathParameterValueRecording + DateTime.Now.ToString("yyyy_MM_dd_HHmmss") + ".xlsx";
                workbook.SaveAs(pathparametervaluerecordingsave, Type.Missing, //文件名
                                                Type.Missing, Type.Missing, Type.Missing,
                                                Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                workbook.Close(Type.Missing, Type.Missing, Type.Missing);
                excelapp.Quit();
            }
        }
        /// <summary>
        /// Takes the device offline; an error is only shown.
        /// </summary>
        public void OfflineDriveDevice(Device device)
        {
            try
            {
                DeviceItem stationDeviceItem = device.Items[0].Items[0];
                OnlineProvider onlineprovider = stationDeviceItem.GetService<OnlineProvider>();
                onlineprovider.GoOffline();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法离线传动设备的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        /// <summary>
        /// Makes a master copy of the device in the project library, then creates intCopyDeviceNo
        /// devices from it. The first failing creation ends the loop. The caller finds the new
        /// devices at the end of project.Devices.
        /// </summary>
        public void CopyOfDevice(Device device, int intCopyDeviceNo)
        {
            MasterCopy mastercopy = null;
            try
            {

                IMasterCopySource devicesource = device;
                mastercopy = project.ProjectLibrary.MasterCopyFolder.MasterCopies.Create(devicesource);
                if (mastercopy == null)
                {

                    MessageBox.Show("mastercopy 为空", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("创建 mastercopy 无法成功的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                MessageBox.Show("hello" + intCopyDeviceNo);
                return;
            }
            Device[] devicedrive = new Device[intCopyDeviceNo];




            for (int intdevice = 0; intdevice < intCopyDeviceNo; intdevice++)
            {
                try
                {
                    devicedrive[intdevice] = project.Devices.CreateFrom(mastercopy);

                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("拷贝设备无法成功的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    break;
                }

            }
        }
        public void CreateIPAddressArray(int DeviceNo, string IPAddress)
        {
            strIPAddress[0] = IPAddress;
            for (int i = 1; i < DeviceNo; i++)
            {
                int charreplace = 0;
                int intIPAddressLength = strIPAddress[0].Length;
                string subIPAddress = "";
                string IPAddressheader = "";

                for (int j = 0; j < intIPAddressLength; j++)
                {
                    // Counts dots from the left. At the third dot, everything after it is the last
                    // octet and everything up to and including it is kept as the prefix.
                    if (strIPAddress[0].Substring(j, 1) == ".")
                    {
                        charreplace++;

                    }
                    if (charreplace == 3)
                    {
                        subIPAddress = strIPAddress[0].Substring(j + 1, intIPAddressLength - j - 1);
                        IPAddressheader = strIPAddress[0].Substring(0, j + 1);
                        break;
                    }
                }
                charreplace = Convert.ToInt16(subIPAddress);
                charreplace = charreplace + i;
                strIPAddress[i] = IPAddressheader + Convert.ToString(charreplace);

            }
        }
        /// <summary>
        /// Counterpart of CreateDriveDeviceNetworkAtrribute for the copies. It uses the same
        /// interface item choice and sets the address, but connects to an existing subnet instead
        /// of creating a new one.
        /// </summary>
        public void SetDriveDeviceNetworkAtrribute(Device device, String IPAddress, Subnet Subnet01)
        {
            NetworkInterface networkInterface;
            DeviceItem targetInterfaceItem;
            string builtincommtypedentifier = "System:Device.G120C-2";
            if (device.TypeIdentifier == builtincommtypedentifier)
            { targetInterfaceItem = device.DeviceItems[1].DeviceItems[1]; }
            else
            {
                targetInterfaceItem = device.DeviceItems[1].DeviceItems[0];
            }
            try
            {

                networkInterface = targetInterfaceItem.GetService<NetworkInterface>();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获得网络接口的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            try
            {
                networkInterface.Nodes.First().SetAttribute("Address", IPAddress);
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法设置 IP 地址的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            try
            {
                networkInterface.Nodes.First().ConnectToSubnet(Subnet01);
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法连接子网路的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        /// <summary>
        /// Reads the Address attribute of the first node on the same interface item. Returns null
        /// after a message when the interface or the attribute cannot be read.
        /// </summary>
        public string GetDriveDeviceIPAddress(Device device)
        {
            NetworkInterface networkInterface;
            DeviceItem targetInterfaceItem;
            string builtincommtypedentifier = "System:Device.G120C-2";
            if (device.TypeIdentifier == builtincommtypedentifier)
            { targetInterfaceItem = device.DeviceItems[1].DeviceItems[1]; }
            else
            {
                targetInterfaceItem = device.DeviceItems[1].DeviceItems[0];
            }
            string strIPAddress;
            object objIPAddress;

            try
            {
                networkInterface = targetInterfaceItem.GetService<NetworkInterface>();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获得网络接口的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }
            try
            {
                objIPAddress = networkInterface.Nodes.First().GetAttribute("Address"); //只用于有一个节点的设备， 这个写法比较正确简便，如果产线设备有多个节点可以使用networkInterface.Nodes.Where(x => x.Address == IPAddress).First();

                strIPAddress = objIPAddress.ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法设置 IP 地址的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }
            return strIPAddress;
        }
        /// <summary>
        /// Returns the subnet the first node is connected to. A node with no subnet throws on
        /// .Name, and the method returns null after a message.
        /// </summary>
        public Subnet GetDriveDeviceSubnet(Device device)
        {
            NetworkInterface networkInterface;
            DeviceItem targetInterfaceItem;
            string builtincommtypedentifier = "System:Device.G120C-2";
            if (device.TypeIdentifier == builtincommtypedentifier)
            { targetInterfaceItem = device.DeviceItems[1].DeviceItems[1]; }
            else
            {
                targetInterfaceItem = device.DeviceItems[1].DeviceItems[0];
            }
            string strSubnetName;
            Subnet subnet;
            try
            {
                networkInterface = targetInterfaceItem.GetService<NetworkInterface>();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获得网络接口的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }
            try
            {
                strSubnetName = networkInterface.Nodes.First().ConnectedSubnet.Name;
                subnet = networkInterface.Nodes.First().ConnectedSubnet;
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获取网络名称的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }
            return subnet;
        }
        /// <summary>
        /// Same lookup as GetDriveDeviceSubnet, returning the subnet's name. DownloadDriveDevice
        /// uses that name to find the configuration subnet.
        /// </summary>
        public string strGetDriveDeviceSubnet(Device device)
        {
            NetworkInterface networkInterface;
            DeviceItem targetInterfaceItem;
            string builtincommtypedentifier = "System:Device.G120C-2";
            if (device.TypeIdentifier == builtincommtypedentifier)
            { targetInterfaceItem = device.DeviceItems[1].DeviceItems[1]; }
            else
            {
                targetInterfaceItem = device.DeviceItems[1].DeviceItems[0];
            }
            string strSubnetName;
            try
            {

                networkInterface = targetInterfaceItem.GetService<NetworkInterface>();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获得网络接口的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }
            try
            {
                strSubnetName = networkInterface.Nodes.First().ConnectedSubnet.Name;

            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获取网络名称的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }
            return strSubnetName;
        }

        /// <summary>
        /// Exports one device as an AML file through the project's CaxProvider and writes a log
        /// file. Each null check and each error shows a message and returns nothing.
        /// </summary>
        public void ExportDevice(Device device, System.IO.FileInfo exportfilepath, System.IO.FileInfo logfilepath)
        {

            CaxProvider devicecaxprovider = project.GetService<CaxProvider>();
            if (devicecaxprovider == null) { MessageBox.Show("无法创建导入/导出对象", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); return; }
            if (exportfilepath == null) { MessageBox.Show("无法创建导出文件"); return; }
            if (logfilepath == null) { MessageBox.Show("无法创建导出文件的 log 文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); return; }
            try
            {
                devicecaxprovider.Export(device, exportfilepath, logfilepath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法导出传动设备的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        /// <summary>
        /// Import counterpart of ExportDevice with CaxImportOptions.None, using the same checks and
        /// messages.
        /// </summary>
        public void ImportDevice(System.IO.FileInfo importfilepath, System.IO.FileInfo logfilepath)
        {
            CaxProvider devicecaxprovider = project.GetService<CaxProvider>();
            if (devicecaxprovider == null) { MessageBox.Show("无法创建导入/导出对象", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); return; }
            if (importfilepath == null) { MessageBox.Show("无法创建导入文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); return; }
            if (logfilepath == null) { MessageBox.Show("无法创建导入文件的 log 文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); return; }
            try
            {
                devicecaxprovider.Import(importfilepath, logfilepath, CaxImportOptions.None);
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法导入传动设备的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        /// <summary>
        /// Saves the given project; a failure is shown and not passed on.
        /// </summary>
        public void SaveProject(Project project)
        {
            try
            {
                project.Save();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("项目无法保存的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        /// <summary>
        /// Closes the current project; a failure is shown and not passed on.
        /// </summary>
        public void CloseMyProject()
        {
            try
            {
                project.Close();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("无法关闭项目的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }





        /// <summary>
        /// Returns true when ifName equals one of the four listed names. Flag is set on the first
        /// match and never reset, and JudgeFlag ORs it in, so the result equals a plain membership
        /// test.
        /// </summary>
        static bool JudgeInterface(string ifName)
        {
            bool Flag = false;
            bool JudgeFlag = false;
            List<String> interfaceName = new List<string>();

            interfaceName.Add("PROFINET ½Ó¿Ú_1");
            interfaceName.Add("PROFINET ½Ó¿Ú");
            interfaceName.Add("PROFINET interface_1");
            interfaceName.Add("PROFINET interface");


            foreach (var item in interfaceName)
            {
                if (ifName == item)
                {
                    Flag = true;
                }
                JudgeFlag |= Flag;


            }
            return JudgeFlag;
        }
        /// <summary>
        /// Writes a 16-bit value to the drive with Sharp7, connecting to rack 0, slot 0. The DB
        /// number is the parameter number and the start is driveobjectno * 1024 + paraindex, so p10
        /// index 0 on object 0 is DB 10, offset 0, 2 bytes. Returns true only when the item result
        /// is 0; a failed connection returns false after a message.
        /// </summary>
        public bool WriteInverterParameterInt(string deviceIpAddress, int driveobjectno, String parameternumber, int paraindex, short parametervalue)
        {
            int result;
            bool writesuccess = false;
            S7Client client = new S7Client();

            result = client.ConnectTo(deviceIpAddress, 0, 0);
            if (result != 0)
            {
                MessageBox.Show("没有连接到设备");
                return false;
            }

            S7MultiVar Writer = new S7MultiVar(client);


            byte[] Buffer_Nr = new byte[2];

            // SetIntAt packs the short into the 2-byte buffer in S7 byte order. The buffer size
            // and the amount passed to Add must agree.
            S7.SetIntAt(Buffer_Nr, 0, parametervalue);
            int parameternumberint = Convert.ToInt32(parameternumber);
            Writer.Add(S7Consts.S7AreaDB, 2, parameternumberint, driveobjectno * 1024 + paraindex, 2, ref Buffer_Nr);
            result = Writer.Write();
            string parametererrorresult = client.ErrorText(Writer.Results[0]);
            if (Writer.Results[0] == 0) { writesuccess = true; } else { writesuccess = false; }
            result = client.Disconnect();
            if (result != 0) { MessageBox.Show("无法断开设备"); }
            return writesuccess;
        }
        /// <summary>
        /// Same addressing as WriteInverterParameterInt, but with a 4-byte REAL. For example, p341
        /// index 0 on object 0 goes to DB 341 at offset 0.
        /// </summary>
        public bool WriteInverterParameterFloat(string deviceIpAddress, int driveobjectno, String parameternumber, int paraindex, float parametervalue)
            {
            int result;
            bool writesuccess = false;
            S7Client client = new S7Client();

            result = client.ConnectTo(deviceIpAddress, 0, 0);
            if (result != 0)
            {
                MessageBox.Show("没有连接到设备");
                return false;
            }

            S7MultiVar Writer = new S7MultiVar(client);

            
            byte[] Buffer_Nr = new byte[4];

            S7.SetRealAt(Buffer_Nr, 0, parametervalue);
            int parameternumberint = Convert.ToInt32(parameternumber);
            Writer.Add( S7Consts.S7AreaDB, 2, parameternumberint, driveobjectno * 1024 + paraindex, 4, ref Buffer_Nr);
            result = Writer.Write();
            string parametererrorresult = client.ErrorText(Writer.Results[0]);
            if (Writer.Results[0] == 0) { writesuccess = true; } else { writesuccess = false; }
            result = client.Disconnect();
            if (result != 0) { MessageBox.Show("无法断开设备"); }
            return writesuccess;
        }
        /// <summary>
        /// Called by the download for each configuration before it starts. Logs the message and
        /// ticks the start-drive check when that is the configuration offered; any other
        /// configuration is left as it is.
        /// </summary>
        public static void PreDownload(DownloadConfiguration configuration)
        {
            Console.WriteLine(configuration.Message);

            StartDriveDownloadCheckConfiguration startDriveDownloadCheckConfiguration = configuration as StartDriveDownloadCheckConfiguration;

            if (startDriveDownloadCheckConfiguration != null)
            {
                startDriveDownloadCheckConfiguration.Checked = true;
            }
        }
        public static void PostDownload(DownloadConfiguration configuration)
        {
            Console.WriteLine(configuration.Message);
        }
        /// <summary>
        /// Projects the nameplate data onto motor 0 as type AF_Motor. Required entries 304, 305,
        /// 307, 308, 310 and 311 get voltage, current, power, power factor, frequency and speed,
        /// entry 335 gets 0, and optional entry 340 gets 1. Every other entry keeps its default.
        /// Torque, efficiency, inertia and mass are not used here.
        /// </summary>
        public bool SetDrvieObjectMotorConfiguration(SINAMICS_G120 g120)
        {
            DriveObject driveObject = CreateOfflineDriveObject(g120.deviceDrive);
            HardwareProjection configModel = driveObject.GetService<DriveFunctionInterface>().HardwareProjection;
            configModel.SetMotorType(MotorType.AF_Motor, 0);
            MotorConfiguration pConfig = configModel.GetCurrentMotorConfiguration(0);
            pConfig.RequiredConfigurationEntries.ToList().ForEach(ce=>
            {
                switch (ce.Number)
                {
                    case 304:
                        ce.Value = g120.motorVoltage;
                        break;
                    case 305:
                        ce.Value = g120.motorCurrent;
                        break;
                    case 307:
                        ce.Value = g120.motorPower;
                        break;
                    case 308:
                        ce.Value = g120.motorPF;
                        break;
                    case 310:
                        ce.Value = g120.motorFrequency;
                        break;
                    case 311:
                        ce.Value = g120.motorSpeed;
                        break;
                    case 335:
                        ce.Value = 0;
                        break;
                    case 306:
                        break;
                    case 309:
                        break;
                    default:
                        break;
                }
            });
            pConfig.OptionalConfigurationEntries.ToList().ForEach(ce =>
            {
                switch (ce.Number)
                {
                    case 340:
                        ce.Value = 1;
                        break;
                    default:
                        break;
                }
            });
            bool isSuccess = configModel.ProjectMotorConfiguration(pConfig, 0);
            return isSuccess;
        }
        /// <summary>
        /// Projects encoder 1. Every text field is checked first, and each bad field shows its own
        /// message; false is returned only after all checks. The strings HTL and TTL are set up as
        /// incremental, the SSI and EnDat types as absolute once their coding and resolution fields
        /// pass. The parsed values are then written by entry name and projected.
        /// </summary>
        public bool SetDrvieObjectEncoderConfiguration(SINAMICS_G120 g120_0)
        {
            bool isSuccess = true;
            bool isParsed;

            DriveObject driveObject = CreateOfflineDriveObject(g120_0.deviceDrive);
            HardwareProjection configModel = driveObject.GetService<DriveFunctionInterface>().HardwareProjection;

            // Placeholders only. When any check below fails, the method returns before these
            // values are used.
            EncoderInterface eif = EncoderInterface.Terminal;
            EncoderType eType = EncoderType.InterfaceModule_1V_HTL;


            uint voltage_24V = 0;
            uint voltage_5V = 0;
            uint pulses_0 = 0;
            uint polar_0 = 0;
            uint zm_0 = 0;
            uint fineres_0 = 2;
            uint speedinvert_0 = 0;
            uint htlTTL_0 = 0;
            uint encoderSsiCodingType_0 = 0;
            uint encoderSsiSingleResolution_0 = 0;
            uint encoderSsiMultiResolution_0 = 0;



            if (g120_0.encoderInterface == "Terminal")
            {
                eif = EncoderInterface.Terminal;
            }
            else if (g120_0.encoderInterface == "DSub")
            {
                eif = EncoderInterface.DSub;
            }
            else if (g120_0.encoderInterface == "DriveCliQ")
            {
                eif = EncoderInterface.DRIVECliQ;
            }
            else
            {
                isSuccess = false;
                MessageBox.Show("编码器接口参数错误！", "提示");
            }


            // Accepted type strings and the level bit each one sets: HTL 0, TTL 1, SSI+HTL 0,
            // SSI+TTL 1, EnDat 2.1+SIN/COS 1. For example, "SSI+TTL" gives EncoderType.Ssi and a 1
            // for p405.1.
            if (g120_0.encoderType == "HTL")
            {
                eType = EncoderType.InterfaceModule_1V_HTL;
                htlTTL_0 = 0;//电压水平HTL
            }
            else if (g120_0.encoderType == "TTL")
            {
                eType = EncoderType.InterfaceModule_1Vpp_TTL;
                htlTTL_0 = 1;//电压水平TTL
            }
            else if (g120_0.encoderType == "SSI+HTL")
            {
                eType = EncoderType.Ssi;
                htlTTL_0 = 0;//电压水平HTL
            }
            else if (g120_0.encoderType == "SSI+TTL")
            {
                eType = EncoderType.Ssi;
                htlTTL_0 = 1;//电压水平TTL
            }
            else if (g120_0.encoderType == "EnDat 2.1+SIN/COS")
            {
                eType = EncoderType.EnDat;
                htlTTL_0 = 1;//电压水平TTL
            }
            else
            {
                isSuccess = false;
                MessageBox.Show("编码器类型参数错误！", "提示");
            }


            // 24V and 5V each set exactly one of the two supply bits, p404.21 and p404.20. Any
            // other text is an error.
            if (g120_0.encoderVoltage == "24V")
            {
                voltage_24V = 1;
                voltage_5V = 0;
            }
            else if (g120_0.encoderVoltage == "5V")
            {
                voltage_24V = 0;
                voltage_5V = 1;
            }
            else
            {
                isSuccess = false;
                MessageBox.Show("编码器供电电压参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            // TryParse accepts only a non-negative whole number. The result goes to both p408 and
            // p425.
            isParsed = UInt32.TryParse(g120_0.encoderPulses, out pulses_0);
            if (!isParsed)
            {
                isSuccess = false;
                MessageBox.Show("编码器每转脉冲数参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            if (g120_0.encoderPolar == "单极性")
            {
                polar_0 = 0;
            }
            else if (g120_0.encoderPolar == "双极性")
            {
                polar_0 = 1;
            }
            else
            {
                isSuccess = false;
                MessageBox.Show("编码器极性参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            if (g120_0.encoderZeroMark == "是")
            {
                zm_0 = 1;
            }
            else if (g120_0.encoderZeroMark == "否")
            {
                zm_0 = 0;
            }
            else
            {
                isSuccess = false;
                MessageBox.Show("编码器零脉冲参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }


            // Fine resolution is parsed from text and written to p418. Both catalog branches of
            // the G120 flow fix it to "2".
            isParsed = UInt32.TryParse(g120_0.encoderFineRes, out fineres_0);
            if (!isParsed)
            {
                isSuccess = false;
                MessageBox.Show("编码器细分精度参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }



            if (g120_0.encoderSpeedInvert == "是")
            {
                speedinvert_0 = 1;
            }
            else if (g120_0.encoderSpeedInvert == "否")
            {
                speedinvert_0 = 0;
            }
            else
            {
                isSuccess = false;
                MessageBox.Show("编码器转速实际值取反参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }



            if (!isSuccess) return false;

            // Only the exact strings HTL and TTL are incremental. Every other accepted type takes
            // the absolute branch and must pass its extra checks.
            if (g120_0.encoderType == "HTL" || g120_0.encoderType == "TTL")
            {
                try
                {

                    isSuccess = configModel.SetEncoder(eif, eType, AbsoluteIncrementalFlag.Incremental, RotaryLinearFlag.Rotary, 1);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("无法设置编码器的属性：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return false;
                }
            }
            else
            {
                // Gray code gives 0 and binary gives 1 for p429.0. The single-turn and multi-turn
                // resolutions must be whole numbers and go to p423 and p421.
                if (g120_0.encoderSsiCodingType == "格雷码")
                {
                    encoderSsiCodingType_0 = 0;
                }
                else if (g120_0.encoderSsiCodingType == "二进制")
                {
                    encoderSsiCodingType_0 = 1;
                }
                else
                {
                    isSuccess = false;
                    MessageBox.Show("绝对值编码方式参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }

                isParsed = UInt32.TryParse(g120_0.encoderSsiSingleResolution, out encoderSsiSingleResolution_0);
                if (!isParsed)
                {
                    isSuccess = false;
                    MessageBox.Show("编码器单圈分辨率参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }

                isParsed = UInt32.TryParse(g120_0.encoderSsiMultiResolution, out encoderSsiMultiResolution_0);
                if (!isParsed)
                {
                    isSuccess = false;
                    MessageBox.Show("编码器多圈分辨率参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
                if (!isSuccess) return false;

                try
                {

                    isSuccess = configModel.SetEncoder(eif, eType, AbsoluteIncrementalFlag.Absolute, RotaryLinearFlag.Rotary, 1);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("无法设置编码器的属性：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return false;
                }
            }

            // The configuration is fetched after SetEncoder, so its required entries belong to the
            // chosen type. Entries this switch does not name keep their values.
            EncoderConfiguration pEncoderConfig = configModel.GetCurrentEncoderConfiguration(1);
            int count = pEncoderConfig.RequiredConfigurationEntries.ToList().Count;
            int j = 0;

                     
            pEncoderConfig.RequiredConfigurationEntries.ToList().ForEach(ce =>
            {
                switch (ce.Name)
                {
                    case "p408":
                        ce.Value = pulses_0;
                        break;
                    case "p405.0":
                        ce.Value = polar_0;
                        break;
                    case "p405.1":
                        ce.Value = htlTTL_0;
                        break;
                    case "p405.2":
                        ce.Value = 0;
                        break;
                    case "p404.20": 
                        ce.Value = voltage_5V;
                        break;
                    case "p404.21":                   
                        ce.Value = voltage_24V;
                        break;
                    case "p404.22":                    
                        ce.Value = 0;
                        break;
                    case "p404.12":                   
                        ce.Value = zm_0;
                        break;
                    case "p404.13":                
                        ce.Value = 0;
                        break;
                    case "p404.14":                  
                        ce.Value = 0;
                        break;
                    case "p425":                  
                        ce.Value = pulses_0;
                        break;
                    case "p432":                    
                        ce.Value = 1;
                        break;
                    case "p433":                  
                        ce.Value = 1;
                        break;
                    case "p418":                  
                        ce.Value = fineres_0;
                        break;
                    case "p419":                 
                        ce.Value = 9;
                        break;
                    case "p410.0":                  
                        ce.Value = speedinvert_0;
                        break;
                    case "p410.1":                
                        ce.Value = 0;
                        break;
                    case "p429.0":                 
                        ce.Value = encoderSsiCodingType_0;
                        break;
                    case "p404.2":
                        ce.Value = 1;

                        break;
                    case "p423":                  
                        ce.Value = encoderSsiSingleResolution_0;
                        break;
                    case "p421":                  
                        ce.Value = encoderSsiMultiResolution_0;
                        break;


                    default:
                        break;
                }
            });





            // The projection result is the method's result. SetEncoder's own return value is
            // overwritten without being checked.
            isSuccess = configModel.ProjectEncoderConfiguration(pEncoderConfig, 1);

            return isSuccess;

        }


        /// <summary>
        /// Looks up encoderNo in sheet 1 of the catalog at the fixed C:\Siemens Drive path only to
        /// confirm that the code exists. The values written come from g120_0. The encoder is always
        /// set up as Terminal with the HTL module type, incremental and rotary. Polarity here must
        /// be Unipolar or Bipolar, not the Chinese words the other encoder method expects.
        /// </summary>
        public bool SimogearSetDrvieObjectEncoderConfiguration(SINAMICS_G120 g120_0,string encoderNo)
        {
            bool samesuccess = true;
            bool isParsed;
            uint pulses_0;
            uint polar_0;
            uint voltage_5V;
            uint voltage_24V;
            uint zm_0;
            uint fineres_0;
            uint speedinvert_0;
            string pathsimogear = @"C:\Siemens Drive\G120_Device_List_SIMOGEAR_final-20220726-v02.1.xlsx";
            System.Data.DataTable dtsimogear = null;
            dtsimogear = ReadAnySheetofExcelFile(pathsimogear, 1);
            var filter = "选件代码 = '" + encoderNo + "'";       //设置查询条件
            DataRow[] Encoderrowdata = dtsimogear?.Select(filter);           //调用Select方法，筛选结果为DataRow[]数组
            if (Encoderrowdata == null || Encoderrowdata.Length == 0)
            {
                MessageBox.Show("未查询到SIMOGEAR编码数据", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                samesuccess = false; return samesuccess;
            }

            DriveObject driveObject = CreateOfflineDriveObject(g120_0.deviceDrive);
            HardwareProjection configModel = driveObject.GetService<DriveFunctionInterface>().HardwareProjection;

            EncoderInterface eif = EncoderInterface.Terminal;
            EncoderType eType = EncoderType.InterfaceModule_1V_HTL;

            voltage_24V = 0;
            voltage_5V = 0;
            pulses_0 = 0;
            polar_0 = 0;
            zm_0 = 0;

            speedinvert_0 = 0;



            if (g120_0.encoderVoltage == "24V")
            {
                voltage_24V = 1;
                voltage_5V = 0;
            }
            else if (g120_0.encoderVoltage == "5V")
            {
                voltage_24V = 0;
                voltage_5V = 1;
            }
            else
            {
                samesuccess = false;
                MessageBox.Show("编码器供电电压参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }


            isParsed = UInt32.TryParse(g120_0.encoderPulses, out pulses_0);
            if (!isParsed)
            {
                samesuccess = false;
                MessageBox.Show("编码器每转脉冲数参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            if (g120_0.encoderPolar == "Unipolar")
            {
                polar_0 = 0;
            }
            else if (g120_0.encoderPolar == "Bipolar")
            {
                polar_0 = 1;
            }
            else
            {
                samesuccess = false;
                MessageBox.Show("编码器极性参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            if (g120_0.encoderZeroMark == "是")
            {
                zm_0 = 1;
            }
            else if (g120_0.encoderZeroMark == "否")
            {
                zm_0 = 0;
            }
            else
            {
                samesuccess = false;
                MessageBox.Show("编码器零脉冲参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }


            isParsed = UInt32.TryParse(g120_0.encoderFineRes, out fineres_0);
            if (!isParsed)
            {
                samesuccess = false;
                MessageBox.Show("编码器细分精度参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            if (g120_0.encoderSpeedInvert == "是")
            {
                speedinvert_0 = 1;
            }
            else if (g120_0.encoderSpeedInvert == "否")
            {
                speedinvert_0 = 0;
            }
            else
            {
                samesuccess = false;
                MessageBox.Show("编码器转速实际值取反参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }



            if (!samesuccess) return false;



            try
            {

                samesuccess = configModel.SetEncoder(eif, eType, AbsoluteIncrementalFlag.Incremental, RotaryLinearFlag.Rotary, 1);
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法设置编码器的属性：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return false;
            }

            EncoderConfiguration pEncoderConfig = configModel.GetCurrentEncoderConfiguration(1);


            pEncoderConfig.RequiredConfigurationEntries.ToList().ForEach(ce =>
            {
                switch (ce.Name)
                {
                    case "p408":
                        ce.Value = pulses_0;
                        break;
                    case "p405.0":
                        ce.Value = polar_0;
                        break;
                    case "p405.2":
                        ce.Value = 0;
                        break;
                    case "p404.20":
                        ce.Value = voltage_5V;
                        break;
                    case "p404.21":
                        ce.Value = voltage_24V;
                        break;
                    case "p404.22":
                        ce.Value = 0;
                        break;
                    case "p404.12":
                        ce.Value = zm_0;
                        break;
                    case "p404.13":
                        ce.Value = 0;
                        break;
                    case "p404.14":
                        ce.Value = 0;
                        break;
                    case "p425":
                        ce.Value = pulses_0;
                        break;
                    case "p432":
                        ce.Value = 1;
                        break;
                    case "p433":
                        ce.Value = 1;
                        break;
                    case "p418":
                        ce.Value = fineres_0;
                        break;
                    case "p419":
                        ce.Value = 9;
                        break;
                    case "p410.0":
                        ce.Value = speedinvert_0;
                        break;
                    case "p410.1":
                        ce.Value = 0;
                        break;


                    default:
                        break;
                }
            });

            samesuccess = configModel.ProjectEncoderConfiguration(pEncoderConfig, 1);



            return samesuccess;

        }



        public void SetDriveObjectFunctions(Device device)
        {
            DriveObject driveObject = CreateOfflineDriveObject(device);
            DriveObjectFunctions functions = driveObject.GetService<DriveFunctionInterface>().DriveObjectFunctions;
        }
        /// <summary>
        /// Copies RAM to ROM for every drive object through the device's online drive object. A
        /// failure is only shown.
        /// </summary>
        public void OnlineDriveObjectCopyRamToRom(Siemens.Engineering.HW.Device device)
        {
            OnlineDriveObject driveObject = CreateOnlineDriveObject(device);
            DriveDomainFunctions functions = driveObject.GetService<OnlineDriveFunctionInterface>().DriveDomainFunctions;
            try
            {
                functions.PerformRAMtoROMCopyAllDriveObject();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法执行 CopyRamtoRom 的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        /// <summary>
        /// Makes sure rtPath holds the template workbooks. When the folder is missing, it is
        /// created and all eight files are copied from tpDir. Otherwise each missing file is copied
        /// on its own. With overwrite false, an edited copy is never replaced, and a missing source
        /// file throws.
        /// </summary>
        public void checkforFile(string rtPath, string tpDir)
        {
            if (!(Directory.Exists(rtPath)))
            //如果C盘不存在“C:Siemens Drive“文件夹，
            {
                Directory.CreateDirectory(rtPath);
                string fileoriginalname = "G120_Device_List.xlsx";
                string sourcepath = tpDir;
                String destpath = rootPath;
                string sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                string destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                File.Copy(sourceFile1, destFile1, false);//复制配置表到对应文件夹


                fileoriginalname = "G120XA_Device_List.xlsm";
                sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                File.Copy(sourceFile1, destFile1, false);


                fileoriginalname = "V20_Device_List.xlsm";
                sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                File.Copy(sourceFile1, destFile1, false);

                fileoriginalname = "G120XA parameter backup.xlsx";
                sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                File.Copy(sourceFile1, destFile1, false);


                fileoriginalname = "V20 parameter backup.xlsx";
                sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                File.Copy(sourceFile1, destFile1, false);

                fileoriginalname = "S120_Device_List.xlsx";
                sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                File.Copy(sourceFile1, destFile1, false);
                fileoriginalname = "G130_Device_List.xlsx";
                sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                File.Copy(sourceFile1, destFile1, false);
                fileoriginalname = "S210_Device_List.xlsx";
                sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                File.Copy(sourceFile1, destFile1, false);
            }
            else
            {
                // This branch checks fixed C:\Siemens Drive paths but copies into rtPath. Both
                // callers pass rootPath, which is that same folder.
                if (!File.Exists(@"C:\Siemens Drive\G120_Device_List.xlsx"))
                {
                    string fileoriginalname = "G120_Device_List.xlsx";
                    string sourcepath = tpDir;
                    String destpath = rtPath;
                    string sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                    string destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                    File.Copy(sourceFile1, destFile1, false);//复制配置表到对应文件夹

                }




                if (!File.Exists(@"C:\Siemens Drive\G120XA_Device_List.xlsm"))
                {
                    string fileoriginalname = "G120XA_Device_List.xlsm";
                    string sourcepath = tpDir;
                    String destpath = rtPath;
                    string sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                    string destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                    File.Copy(sourceFile1, destFile1, false);

                }
                if (!File.Exists(@"C:\Siemens Drive\V20_Device_List.xlsm"))
                {
                    string fileoriginalname = "V20_Device_List.xlsm";
                    string sourcepath = tpDir;
                    String destpath = rtPath;
                    string sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                    string destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                    File.Copy(sourceFile1, destFile1, false);

                }
                if (!File.Exists(@"C:\Siemens Drive\S120_Device_List.xlsx"))
                {
                    string fileoriginalname = "S120_Device_List.xlsx";
                    string sourcepath = tpDir;
                    String destpath = rtPath;
                    string sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                    string destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                    File.Copy(sourceFile1, destFile1, false);
                }
                if (!File.Exists(@"C:\Siemens Drive\G130_Device_List.xlsx"))
                {
                    string fileoriginalname = "G130_Device_List.xlsx";
                    string sourcepath = tpDir;
                    String destpath = rtPath;
                    string sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                    string destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                    File.Copy(sourceFile1, destFile1, false);
                }
                if (!File.Exists(@"C:\Siemens Drive\S210_Device_List.xlsx"))
                {
                    string fileoriginalname = "S210_Device_List.xlsx";
                    string sourcepath = tpDir;
                    String destpath = rtPath;
                    string sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                    string destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                    File.Copy(sourceFile1, destFile1, false);
                }
                if (!File.Exists(@"C:\Siemens Drive\G120XA parameter backup.xlsx"))
                {
                    string fileoriginalname = "G120XA parameter backup.xlsx";
                    string sourcepath = tpDir;
                    String destpath = rtPath;
                    string sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                    string destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                    File.Copy(sourceFile1, destFile1, false);
                }

                if (!File.Exists(@"C:\Siemens Drive\V20 parameter backup.xlsx"))
                {
                    string fileoriginalname = "V20 parameter backup.xlsx";
                    string sourcepath = tpDir;
                    String destpath = rtPath;
                    string sourceFile1 = System.IO.Path.Combine(sourcepath, fileoriginalname);
                    string destFile1 = System.IO.Path.Combine(destpath, fileoriginalname);

                    File.Copy(sourceFile1, destFile1, false);
                }
            }
        }
        /// <summary>
        /// Uploads the station over PN/IE through the first PC interface, the subnet with the given
        /// name and the address with the given IP. There is no try/catch here, so failures reach
        /// the caller as exceptions.
        /// </summary>
        public void UpLoadDriveDevice(Device device, string IPAddress, string Subnet)
        {


            DeviceItem stationDeviceItem = device.Items[0].Items[0];
            StationUploadProvider stationusheupload = stationDeviceItem.GetService<StationUploadProvider>();

            UploadConfigurationDelegate pre = PreUpload;


            Siemens.Engineering.Connection.ConnectionConfiguration connectionconfig = null;
            connectionconfig = stationusheupload.Configuration;
            Siemens.Engineering.Connection.ConfigurationMode mode1 = connectionconfig.Modes.Find("PN/IE");

            Siemens.Engineering.Connection.ConfigurationPcInterface pc1 = mode1.PcInterfaces[0];

            Siemens.Engineering.Connection.ConfigurationSubnet subnet1 = pc1.Subnets.Find(Subnet);

            Siemens.Engineering.Connection.ConfigurationAddress address = subnet1.Addresses.Find(IPAddress);
            stationusheupload.StationUpload(address, pre);


        }
        /// <summary>
        /// Upload callback; it only logs the configuration message.
        /// </summary>
        public static void PreUpload(Siemens.Engineering.Upload.Configurations.UploadConfiguration configuration)
        {
            Console.WriteLine(configuration.Message);
        }
        /// <summary>
        /// Shows the name of every top-level device item that offers no StationUploadProvider.
        /// Items that offer one are passed over silently.
        /// </summary>
        public static void DetermineOnlineStateOfAllProjectDevices(Siemens.Engineering.Project project)
        {
            StationUploadProvider isOnlineExecutor = null;
            foreach (Device d in project.Devices)
            {
                foreach (DeviceItem di in d.DeviceItems)
                {
                    isOnlineExecutor = di.GetService<StationUploadProvider>();
                    if (isOnlineExecutor == null)
                    {
                        System.Windows.Forms.MessageBox.Show(di.Name);
                    }


                }
            }
        }
        /// <summary>
        /// Renames the project folder to a sibling named after the current time: year, then
        /// zero-padded month and day, "_", then zero-padded hour, minute and second. For example,
        /// 9:05:07 ends the name with "_090507". Directory.Move throws when that name already
        /// exists, as with two backups within one second.
        /// </summary>
        public void ProjectBackup()
        {
            DateTime dtCurrentTime = new DateTime();
            dtCurrentTime = DateTime.Now;
            int intyear = dtCurrentTime.Year;
            int intmonth = dtCurrentTime.Month;
            int intday = dtCurrentTime.Day;
            int inthour = dtCurrentTime.Hour;
            int intmin = dtCurrentTime.Minute;
            int intsec = dtCurrentTime.Second;
            string datestr = intyear.ToString();
            string monthstr; if (intmonth < 10) monthstr = "0" + intmonth.ToString(); else monthstr = intmonth.ToString();
            string dayStr; if (intday < 10) dayStr = "0" + intday.ToString(); else dayStr = intday.ToString();
            string hourstr; if (inthour < 10) hourstr = "0" + inthour.ToString(); else hourstr = inthour.ToString();
            string minstr; if (intmin < 10) minstr = "0" + intmin.ToString(); else minstr = intmin.ToString();
            string secstr; if (intsec < 10) secstr = "0" + intsec.ToString(); else secstr = intsec.ToString();
            string oldTime = datestr + monthstr + dayStr + "_" + hourstr + minstr + secstr;
            string modestr = "C:/Siemens Drive/" + oldTime;
            string orgstr = @"C:/Siemens Drive/01_G120_OneButton_Config_Commissioning";
            System.IO.Directory.Move(orgstr, modestr);
            string resultstr = "原项目: " + orgstr + " 已经备份至: " + modestr;
            System.Windows.Forms.MessageBox.Show(resultstr, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

        }



        /// <summary>
        /// Copies any missing templates at start-up. Builds both parameter forms while comPort is
        /// still "0"; the menu handlers rebuild them with the current port once they have been
        /// disposed.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            DirectoryInfo DirInfo = Directory.GetParent(System.Environment.CurrentDirectory);
            checkforFile(rootPath, DirInfo.FullName);

            Form_WriteOnlineG120XA = new parameter_modify.G120XA_para_modify(comPort);
            Form_WriteOnlineV20 = new parameter_modify.V20_para_modify(comPort);


        }

        /// <summary>
        /// Series that run in this class only set SeriesSelection and start the worker; the G120
        /// flow needs neither a serial port nor a preset IP address.
        /// </summary>
        private void g120ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeriesSelection = InverterSeries.G120;
            OBTStart();
        }

        /// <summary>
        /// Serial-port series refuse to start until a port has been chosen. SeriesSelection is set
        /// even when the start is refused.
        /// </summary>
        private void g120XAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeriesSelection = InverterSeries.G120XA;
            if (comPort == "0")
            {
                System.Windows.Forms.MessageBox.Show("请先选择连接变频器使用的串口号！");
            }
            else
                OBTStart();

        }

        //声明另一个窗体
        public void OpenSPSelection()
        {
            // The port selection window is owned by this form and shown modelessly. comPort is not
            // changed here.
            SPortSelection SelectionForm = new SPortSelection();

            SelectionForm.Owner = this;
            SelectionForm.Show();

        }

        public void OpenIPSelection()
        {
            // The IP settings window is owned by this form and shown modelessly. G120XG120XA_PN_IP
            // is not changed here.
            IPSelection.Form1 SelectionForm = new IPSelection.Form1();

            SelectionForm.Owner = this;
            SelectionForm.Show();

        }

        /// <summary>
        /// A click while a run is in progress is dropped. SeriesSelection has already been
        /// overwritten by then, but the running DoWork read it when it started.
        /// </summary>
        public void OBTStart()
        {
            if (!backgroundWorker_Openness.IsBusy) backgroundWorker_Openness.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread and dispatches by SeriesSelection. G120, S120, G130 and S210
        /// use methods of this class, while G120XA, the PN variant and V20 create their own objects
        /// with comPort or the PN address. An exception ends the run and reaches RunWorkerCompleted
        /// as e.Error.
        /// </summary>
        private void backgroundWorker_Openness_DoWork(object sender, DoWorkEventArgs e)
        {
            switch (SeriesSelection)
            {
                case InverterSeries.G120:
                    toolStripStatusLabel1.Text = "当前状态：G120变频器一键调试正在进行";
                    G120_OntButtonCommissioning();
                    break;
                case InverterSeries.G120XA:
                    toolStripStatusLabel1.Text = "当前状态：G120XA变频器一键调试正在进行";
                    G120XA_Onebuttontuning.Onebuttontuing g120xaonebtn = new G120XA_Onebuttontuning.Onebuttontuing();
                    g120xaonebtn.OneButtonTuning(comPort);
                    break;
                case InverterSeries.G120X_G120XA_PN:
                    toolStripStatusLabel1.Text = "当前状态：G120X/G120XA_PN变频器一键调试正在进行";

                    G120XAPN_Onebuttontuning.Onebuttontuing g120xxpnonebtn = new G120XAPN_Onebuttontuning.Onebuttontuing();
                    g120xxpnonebtn.OneButtonTuning(G120XG120XA_PN_IP);

                    break;
                case InverterSeries.V20:
                    toolStripStatusLabel1.Text = "当前状态：V20变频器一键调试正在进行";
                    V20_Commission.V20_Onebuttontuning V20Commissioning = new V20_Commission.V20_Onebuttontuning();
                    V20Commissioning.Onebuttontuning(comPort);
                    break;
                case InverterSeries.S120:
                    toolStripStatusLabel1.Text = "当前状态：S120变频器一键调试正在进行";
                    S120_OnButtonCommissioning();
                    break;
                case InverterSeries.G130:
                    toolStripStatusLabel1.Text = "当前状态：G130/G150变频器一键调试正在进行";
                    G130_OnButtonCommissioning();
                    break;
                case InverterSeries.S210:
                    toolStripStatusLabel1.Text = "当前状态：S210变频器一键调试正在进行";
                    S210_OnButtonCommissioning();
                    break;

                default:
                    break;
            }

        }
        /// <summary>
        /// The status text is reset whether the run finished, returned early or threw. A run that
        /// threw also reports its error.
        /// </summary>
        private void backgroundWorker_Openness_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            toolStripStatusLabel1.Text = "当前状态：空闲";
            if (e.Error != null)
                MessageBox.Show("一键调试出错，原因：" + e.Error.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }

        private void v20ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // V20 follows the same rule as G120XA: the run starts only once a serial port has been
            // chosen.
            SeriesSelection = InverterSeries.V20;
            if (comPort == "0" )
            {
                System.Windows.Forms.MessageBox.Show("请先选择连接变频器使用的串口号！");
            }
            else
                OBTStart();
        }

        /// <summary>
        /// Opens the G120XA parameter form, first rebuilding it with the current comPort when it
        /// has been disposed. That happens after a port change, and also after the user closes it,
        /// since closing a form shown with Show disposes it.
        /// </summary>
        private void g120XG120XAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (comPort == "0")
            {
                System.Windows.Forms.MessageBox.Show("请先选择连接变频器使用的串口号！");
            }
            else
            {
                if (Form_WriteOnlineG120XA.IsDisposed)
                {
                    Form_WriteOnlineG120XA = new parameter_modify.G120XA_para_modify(comPort);
                    Form_WriteOnlineG120XA.StartPosition = FormStartPosition.CenterScreen;
                    Form_WriteOnlineG120XA.FormBorderStyle = FormBorderStyle.FixedDialog;
                }
                ShowForm(Form_WriteOnlineG120XA);
            }
        }

        /// <summary>
        /// V20 counterpart of the G120XA parameter handler, with the same rebuild-on-dispose rule.
        /// </summary>
        private void v20ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (comPort == "0")
            {
                System.Windows.Forms.MessageBox.Show("请先选择连接变频器使用的串口号！");
            }
            else
            {
                if (Form_WriteOnlineV20.IsDisposed)
                {
                    Form_WriteOnlineV20 = new parameter_modify.V20_para_modify(comPort);
                    Form_WriteOnlineV20.StartPosition = FormStartPosition.CenterScreen;
                    Form_WriteOnlineV20.FormBorderStyle = FormBorderStyle.FixedDialog;
                }
                ShowForm(Form_WriteOnlineV20);
            }
        }

        /// <summary>
        /// Keeps one parameter form visible at a time. It hides the previous one, shows frm owned
        /// by this window, refreshes this window and focuses the first control of frm. Asking for
        /// the form already current does nothing, even when that form is not visible.
        /// </summary>
        public void ShowForm(Form frm)
        {
            lock (this)
            {
                try
                {
                    if (currentForm != null)
                    {
                        if (currentForm == frm)
                        {
                            return;
                        }
                        currentForm.Hide();
                    }
                    currentForm = frm;

                    frm.TopLevel = true;
                    frm.Owner = this;

                    frm.Show();
                    
                    //刷新主窗口，防止第一次出现切换不过去。
                    this.Refresh();

                    // Only the first control in frm.Controls receives focus; the break ends the
                    // loop after one pass.
                    foreach (Control item in frm.Controls)
                    {
                        item.Focus();
                        break;
                    }


                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

            }

        }

        /// <summary>
        /// Disposing both forms makes the next menu click rebuild them with whatever comPort holds
        /// at that time.
        /// </summary>
        private void CommSeleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenSPSelection();
            if (!Form_WriteOnlineV20.IsDisposed) Form_WriteOnlineV20.Dispose();
            if (!Form_WriteOnlineG120XA.IsDisposed) Form_WriteOnlineG120XA.Dispose();
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void s120ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeriesSelection = InverterSeries.S120;
            OBTStart();
        }

        private void s210ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeriesSelection = InverterSeries.S210;
            OBTStart();
        }

        private void g130ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeriesSelection = InverterSeries.G130;
            OBTStart();
        }

        /// <summary>
        /// Same as g120XG120XAPNToolStripMenuItem_Click_1 but without the IP address check.
        /// </summary>
        private void g120XG120XAPNToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeriesSelection = InverterSeries.G120X_G120XA_PN;
            OBTStart();
        }

        private void iP地址设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenIPSelection();

        }

        /// <summary>
        /// The PN commissioning run needs an IP address from the IP settings window before it
        /// starts. SeriesSelection is set even when the start is refused.
        /// </summary>
        private void g120XG120XAPNToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            SeriesSelection = InverterSeries.G120X_G120XA_PN;
            if (G120XG120XA_PN_IP == null)
            {
                System.Windows.Forms.MessageBox.Show("请先设置连接变频器使用的IP地址！");
            }
            else
                OBTStart();

        }

        /// <summary>
        /// Builds a new PN parameter form with the current address on every click. ShowForm then
        /// hides the form shown before it.
        /// </summary>
        private void g120XG120XAPNToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (G120XG120XA_PN_IP == null)
            {
                System.Windows.Forms.MessageBox.Show("请先设置连接变频器使用的IP地址！");
            }
            else
            {
                G120XAPN_parameter_modify.G120XA_para_modify Form_WriteOnlineG120XAPN = new G120XAPN_parameter_modify.G120XA_para_modify(G120XG120XA_PN_IP);
                Form_WriteOnlineG120XAPN.StartPosition = FormStartPosition.CenterScreen;
                Form_WriteOnlineG120XAPN.FormBorderStyle = FormBorderStyle.FixedDialog;
                ShowForm(Form_WriteOnlineG120XAPN);
            }
        }
    }
}
