/*
 * Builds and commissions SINAMICS S120 drive systems in TIA Portal from an Excel device list.
 * S120OneButtonTuning creates or opens a project, plugs control unit, infeed, motor modules,
 * motors, encoders and TM31 modules with their telegrams and offline parameters, then downloads
 * each device and guides the operator through fault reset and identification. Portal, project and
 * network state live in static fields, so CreateTiaPortalProject must run before a project is
 * created or opened, and a project must exist before any device method runs. Offline edits go
 * through Openness drive objects. Online steps use online drive objects or Sharp7 S7 calls, which
 * open one connection per call.
 */
using System;
using System.Collections.Generic;
using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.HW.Features;
using Siemens.Engineering.Connection;
using Siemens.Engineering.MC.Drives;
using Siemens.Engineering.MC.Drives.DFI;
using Siemens.Engineering.MC.Drives.Enums;
using Siemens.Engineering.Download;
using Siemens.Engineering.Download.Configurations;
using Siemens.Engineering.Online;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop;
using Siemens.Engineering.Library;
using System.Data;
using System.Data.OleDb;
using Siemens.Engineering.Upload;
using System.Resources;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Linq;
using Siemens.Engineering.Library.MasterCopies;
using Siemens.Engineering.Cax;
using System.Runtime.CompilerServices;
using Excel = Microsoft.Office.Interop.Excel;
using Sharp7;

namespace InverterEdge
{
    /// <summary>
    /// The entry point, the identification routines and the S7 helpers are instance methods and
    /// need an object; the rest are static and share the static fields below, so two runs in one
    /// process see each other's project, subnet and address tables.
    /// </summary>
    class S120_Commissioning
    {
        /// <summary>
        /// Project that every device, export and save call works on. MyNewProject, OpenMyProject or
        /// ConnectTIA set it; after a failed create it is null and the entry point returns.
        /// </summary>
        static private Project MyProject = null;

        /// <summary>
        /// Project collection of the portal started by CreateTiaPortalProject; OpenMyProject and
        /// MyNewProject use it, so it must be set first.
        /// </summary>
        static private ProjectComposition projects = null;

        /// <summary>
        /// Set only when ConnectTIA attaches to an already running portal process; the create and
        /// open paths leave it unset.
        /// </summary>
        static private TiaPortal MyTiaPortal;

        static TiaPortalProcess _tiaProcess = null;

        /// <summary>
        /// Result of the last ConnectTIA call; each call resets it to false first.
        /// </summary>
        static private Boolean Connect_TIA_Enabled = false;

        /// <summary>
        /// Scratch array for the copies of one source device: entry k holds the k-th copy, taken by
        /// position from MyProject.Devices, for network setup and download. Its 500 slots bound the
        /// copies of one source.
        /// </summary>
        static private Device[] deviceDrive = new Device[500];

        /// <summary>
        /// Row n-1 stores sheet n: column 0 holds the device name and column 1 the requested device
        /// count as text. The copy stage reads column 1 by device position, so each device built
        /// from a sheet needs its row filled.
        /// </summary>
        static private String[,] deviceInfo = new string[20,20];

        /// <summary>
        /// Filled by CreateIPAddressArray: entry 0 is the source device address and entry k the
        /// address for copy k, so 200 slots limit the device count per source.
        /// </summary>
        static private string[] strIPAddress = new string[200];

        static private string[] strDeviceName = new string[200];

        static private string pathParameterValueRecording = "C:\\Siemens Drive\\Template.xlsx";

        /// <summary>
        /// Working folder for the device list, the new project folder, its timestamped backups and
        /// the exported AML and log files.
        /// </summary>
        static private string rootPath = "C:\\Siemens Drive";

        static private string[,] strparametervalue = new string[10000, 200];

        static private int intColumnofParameterValue = 0;

        static private int intRowofParameterValue = 50;

        static int motormoduleno = 0;

        static private string projectPath;

        /// <summary>
        /// Last subnet created or read from a device. SetDriveDeviceNetworkAtrribute connects each
        /// copy to this object, so the copy stage reads it from the source device just before.
        /// </summary>
        static private Subnet subnet;

        /// <summary>
        /// Mutable record for the drive system being built. One instance is reused for the whole
        /// run: fields are overwritten per sheet and per drive object, so after the build loops
        /// they hold the values of the last object written, and the download stage reads
        /// driveobjectType from there.
        /// </summary>
        public class SINAMICS_Drive
        {
            /// <summary>
            /// From the sheet's first data row in column 1; also stored in deviceInfo and given to
            /// the new device as its name.
            /// </summary>
            public string deviceName;

            /// <summary>
            /// Selects the branch in CreateOfflineDriveObject and CreateNewDevice: 1 addresses
            /// Items[n] of an S120, 0 the nested item of a G120. The entry point always sets 1.
            /// </summary>
            public int deviceType;

            /// <summary>
            /// Only the exact text "Vector" changes the drive object type and enables the
            /// speed-controller stage in RotateIdentificationDriveObject; any other text leaves the
            /// type unchanged.
            /// </summary>
            public string driveobjectType; // "Servo" or "Vector"

            /// <summary>
            /// Result of the last ChangeDriveObjectTypetoVector call; false makes the entry point
            /// stop.
            /// </summary>
            public bool Ischangedriveobjecttype;

            /// <summary>
            /// False when the infeed order-number cell is blank. It decides whether motor drive
            /// objects start at item 1 or item 2, and whether parameters are written to item 1.
            /// </summary>
            public bool infeedexist;
            /// <summary>
            /// Running index into MyDrive.Items for the object being configured: 0 is the control
            /// unit item, then the infeed if present, then one index per motor drive object, then
            /// one per TM31. The parameter stage recomputes the same sequence, so plug order and
            /// parameter order must stay aligned.
            /// </summary>
            public int driveobjectNo;

            /// <summary>
            /// Counts motor drive objects, not modules: a module whose order number yields 2 adds
            /// two. The parameter stage loops this many times.
            /// </summary>
            public int motormoduleNo;

            /// <summary>
            /// TM31 count read from the sheet; the same order number is plugged this many times.
            /// </summary>
            public int tm31No;

            /// <summary>
            /// Requested number of identical devices, source included; the copy stage makes
            /// deviceNumber - 1 copies. For an opened project it comes from a null string, which
            /// Convert.ToInt32 turns into 0.
            /// </summary>
            public int deviceNumber;

            /// <summary>
            /// Subnet name from the sheet on the create path, later replaced by the name read back
            /// from the device interface.
            /// </summary>
            public string subNet;

            /// <summary>
            /// DownloadDriveDevice and the S7 helpers find the target by this address, so it is
            /// read back from the project before each download.
            /// </summary>
            public string IPAddress;

            /// <summary>
            /// Name written onto the item just plugged; it is overwritten for the infeed, each
            /// motor drive object and each TM31.
            /// </summary>
            public string DriveObjectName;

            public string CUType;

            /// <summary>
            /// Order number of the module being plugged, with spaces removed; a value of one
            /// character or less ends the matching section.
            /// </summary>
            public string DriveOjectMLFB;

            /// <summary>
            /// Passed to CreateNewDevice, which reads it only on the deviceType 0 path; the entry
            /// point never assigns it.
            /// </summary>
            public string PMMLFB;

            /// <summary>
            /// Appended after a slash to the control unit order number, spaces removed, to select
            /// the firmware in the catalog string.
            /// </summary>
            public string FWVersion;

            /// <summary>
            /// The value 999 makes CreateMainTelegram also size the telegram from TelegramLength.
            /// </summary>
            public int standardTelegram;//p972

            /// <summary>
            /// Text "send/receive" split at the first slash; for example "4/6" gives send length 4
            /// and receive length 6. A value without a slash makes Substring throw.
            /// </summary>
            public string TelegramLength;

            /// <summary>
            /// Catalog order number of the motor. Empty text or a single space means no catalog
            /// motor, and the user-defined motor code in row 18 is tried instead.
            /// </summary>
            public string motorMLFB;

            /// <summary>
            /// Catalog string from EncoderMLFBTransfer; null for an unknown code, which skips the
            /// encoder plug.
            /// </summary>
            public string encoderMLFB;

            public int controlMode;//p1300

            public double motorVoltage;//P304

            public double motorCurrent;//p305

            public double motorPower;//p307

            public double motorPF;//p308

            public double motorFrequency;//p310

            public double motorSpeed;//p311

            public string encoderInterface;//p405.8-p405.15

            public string encoderType;//p404.12-p404.15

            public string encoderVoltage;//Voltage_5V:p404.20;Voltage_24V:p404.21

            public string encoderPulses;//p408

            public string encoderPolar;//p405.0-p405.7

            public string encoderZeroMark;//p404.12-p404.15

            public string encoderFineRes;//p418

            public string encoderSpeedInvert;//p410.0

            /// <summary>
            /// Parallel name/value lists for WriteOfflineDriveObjectParameter, reused for every
            /// object without clearing. When a fill loop stops at a blank row, that blank name
            /// stays in the array and marks the end for the writer.
            /// </summary>
            public string[] parameterName;

            public string[] parameterValue;

            /// <summary>
            /// Device being configured, downloaded or copied; reassigned in each stage loop.
            /// </summary>
            public Device MyDrive;

            public DeviceItem MyDeviceItem;

            /// <summary>
            /// Sizes both lists; the entry point uses 200, the same bound as its row loops and as
            /// WriteOfflineDriveObjectParameter.
            /// </summary>
            public SINAMICS_Drive(int length)
            {
                parameterName = new string[length];
                parameterValue = new string[length];
            }
        }

        /// <summary>
        /// Whole commissioning run. dr_ok true backs up any previous project folder and creates a
        /// new project; false opens OpenProjectpath and accepts it only when its first device is an
        /// S120. Building from the sheet happens only for a new project. Afterwards every project
        /// device may be downloaded, taken online, reset and identified, copies are made for new
        /// projects, devices are exported and the project is saved. An early return skips saving
        /// and leaves the portal open.
        /// </summary>
        public void S120OneButtonTuning(bool dr_ok, string OpenProjectpath)
        {
            // Holds the last prompt answer; reused for every confirmation dialog.
            DialogResult dr;
            // Indexed by the Items position of a motor drive object. True marks a motor created
            // from the user-defined motor code, whose nameplate data must be written online before
            // identification.
            Boolean[] motormoduleflag = new Boolean[100];//控制在优化ServoTuning面板下的旋转测量是否不需要再执行
            // For the same Items position, holds the sheet motor column number i, so its nameplate
            // cells are in column 2*i+3, the column the drive object was created from.
            int[] motormoduleflagno = new int[100];

            #region "variables"
            Boolean disconnectflag = false;
            // Device list that checkforFile makes sure exists in the root folder.
            String strFilePath = rootPath + "\\S120_Device_List.xlsx";
            // For an opened project this first read is the table the identification stage takes
            // nameplate data from. It runs before checkforFile, so a missing file yields an empty
            // table here after a message.
            DataTable dtdata = ReadAnySheetofExcel(strFilePath, "sheet" + Convert.ToString(1));
            // Chooses between building from the sheet and using the opened project's devices, and
            // later between the copy-and-export branch and export only.
            Boolean createnewproject = true;

            SINAMICS_Drive mydrive = new SINAMICS_Drive(200);



            #endregion

            #region "Read configuration data from Excel file "C:\Siemens Drive\S120_Device_List.xlsx""

            DirectoryInfo currentpath = Directory.GetParent(System.Environment.CurrentDirectory); //控件台在“程序”路径下，取上一级路径：应用程序文件夹
            // Copies the template only when the root folder or the list file is missing, so an
            // edited list is never overwritten; File.Copy throws if the template is not found.
            checkforFile(rootPath, currentpath.FullName);

            #endregion

            #region "Create TIA Portal project or Open the selected TIA Portal project "
            if (dr_ok == true)// Create a new project
            {
                // projects.Create below uses this fixed folder name, so an existing folder is
                // moved aside first to keep the old project.
                if (Directory.Exists("C:/Siemens Drive/01_S120_OneButton_Config_Commissioning"))
                {
                    DateTime now;
                    now = DateTime.Now;
                    // Backup name built from unpadded local time parts (year, month, day, hour,
                    // minute, second) joined by underscores.
                    string newstrdircectoryname = now.Year.ToString() + "_" + now.Month.ToString() + "_" + now.Day.ToString() + "_" + now.Hour.ToString() + "_" + now.Minute.ToString() + "_" + now.Second.ToString();

                    string olddircectoryname = "C:/Siemens Drive/" + newstrdircectoryname;
                    string oldProjectDIR = "C:/Siemens Drive/01_S120_OneButton_Config_Commissioning";
                    // Directory.Move throws if the target name already exists, for example after a
                    // second run within the same second.
                    Directory.Move(oldProjectDIR, olddircectoryname);
                    string s = "原项目: " + oldProjectDIR + " 已经备份至: " + olddircectoryname;
                    MessageBox.Show(s, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }

                // Starts a new portal with user interface; MyNewProject needs the project
                // collection this sets.
                CreateTiaPortalProject();
                MyNewProject(rootPath);
                // MyNewProject leaves MyProject null after a failed create.
                if (MyProject == null)
                {
                    return;
                }

                createnewproject = true;


            }

            // Open path: a new portal is started and the chosen project file is opened in it.
            if (dr_ok == false) //Open an existing TIA Portal project
            {
                CreateTiaPortalProject();

                Boolean existFlag = false;
                // False for an empty path or a failed open; OpenMyProject shows the failure reason
                // itself.
                existFlag = OpenMyProject(OpenProjectpath);

                if (existFlag == true)
                {
                    createnewproject = true;

                    // An opened project without devices cannot be commissioned, so the run stops.
                    if (MyProject.Devices.Count == 0)
                    {
                        MessageBox.Show("该项目中没有任何设备，请重新开始一键调试，并选择新建项目", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }

                    string[] supportedTypes = new string[] { "System:Device.S120" };
                    // Only the first device is inspected, and its type identifier must match
                    // exactly. When it does, building is skipped and the download stage covers all
                    // devices of the project.
                    if (supportedTypes.Contains(MyProject.Devices[0].TypeIdentifier))
                    {
                        mydrive.MyDrive = MyProject.Devices[0];
                        createnewproject = false;
                    }
                    else
                    {
                        MessageBox.Show("S120一键调试暂不支持除了S120系列变频器以外的产品", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }
                    
                }
                else
                {
                    MessageBox.Show("没有选择正确路径或没有打开任何项目，调试结束。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
            }
            #endregion

            #region "Create SINAMICS S120 CU and PM with Device List"


            // Build path: creates the devices described in the device list.
            if (createnewproject == true)
            {

                // With bound 2 the body runs once, for sheet 1, so deviceInfo row 0 is the only
                // row filled.
                for (int n = 1; n < 2; n++)
                {
                    dtdata = ReadAnySheetofExcel(strFilePath, "sheet" + Convert.ToString(n));

                    // Per-sheet counters are reset; deviceType 1 selects the S120 item layout in
                    // the helpers.
                    mydrive.infeedexist = true;
                    mydrive.motormoduleNo = 0;
                    mydrive.tm31No = 0;
                    mydrive.deviceType = 1;

                    // An empty first sheet means the list was not filled in, so the run stops with
                    // instructions; an empty later sheet ends the loop.
                    if (dtdata.Rows.Count == 0 && n == 1)
                    {
                        MessageBox.Show("配置表为空，请将软件安装路径下的驱动配置表S120_Device_List.xlsx复制到C:\\Siemens Drive文件夹，按照实际设备填写配置表，并重新开始一键调试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;

                    }
                    if (dtdata.Rows.Count == 0)//Finish creating drive device
                    {
                        break;
                    }


                    string strdeivcenumber = null;

                    // Sheet layout in column 1: row 0 device name, row 2 device count, row 3
                    // subnet, row 4 IP, row 5 control unit object name, row 6 order number, row 7
                    // firmware, rows 8 and 9 telegram and lengths, rows 10 and 11 TM31 order
                    // number and count. Rows count from the first data row under the header.
                    mydrive.deviceName = dtdata.Rows[0][1].ToString();
                    deviceInfo[n - 1, 0] = mydrive.deviceName;

                    strdeivcenumber = dtdata.Rows[2][1].ToString();
                    deviceInfo[n - 1, 1] = strdeivcenumber;

                    // A blank name or count ends the sheet before anything is created.
                    if (deviceInfo[n - 1, 0] == "" || deviceInfo[n - 1, 1] == "")
                    {
                        break;
                    }

                    // Convert.ToInt32 throws for non-numeric text, and nothing here catches it.
                    mydrive.deviceNumber = Convert.ToInt32(strdeivcenumber);
                    mydrive.subNet = dtdata.Rows[3][1].ToString();
                    mydrive.IPAddress = dtdata.Rows[4][1].ToString();
                    mydrive.DriveObjectName = dtdata.Rows[5][1].ToString();
                    mydrive.FWVersion = dtdata.Rows[7][1].ToString();
                    mydrive.FWVersion = mydrive.FWVersion.Replace(" ", "");
                    mydrive.DriveOjectMLFB = dtdata.Rows[6][1].ToString();
                    mydrive.DriveOjectMLFB = mydrive.DriveOjectMLFB.Replace(" ", "");
                    // Order number and firmware joined by a slash, for example "X/Y";
                    // CreateNewDevice adds the "OrderNumber:" prefix and the "/S120" suffix.
                    string CUfwversion = mydrive.DriveOjectMLFB + "/" + mydrive.FWVersion;
                    mydrive.standardTelegram = Convert.ToInt32(dtdata.Rows[8][1].ToString());
                    mydrive.TelegramLength = dtdata.Rows[9][1].ToString();

                    // Split at the first slash: "4/6" gives 4 here and 6 on the next line. The
                    // Int16 conversion throws on non-digits.
                    int sendtelegramlength = Convert.ToInt16(mydrive.TelegramLength.Substring(0, mydrive.TelegramLength.IndexOf("/")));
                    int receivetelegramlength = Convert.ToInt16(mydrive.TelegramLength.Substring(mydrive.TelegramLength.IndexOf("/") + 1, mydrive.TelegramLength.Length - mydrive.TelegramLength.IndexOf("/") - 1));

                    // The blank test runs after the telegram fields were parsed, so those cells
                    // must hold valid values even on an otherwise blank sheet.
                    if (mydrive.DriveOjectMLFB == " " || mydrive.DriveOjectMLFB == "" || mydrive.DriveOjectMLFB.Length <= 1)
                    {
                        break;
                    }


                    //Create new device
                    mydrive.MyDrive = CreateNewDevice(mydrive.deviceType, CUfwversion, mydrive.PMMLFB, mydrive.deviceName);

                    // Renames the first item of the new device to the object name from row 5.
                    mydrive.MyDrive.Items[0].Name = mydrive.DriveObjectName;

                    // Sets the IP on the device interface and creates a subnet with the sheet's
                    // name; the result, or null after a message, goes to the static subnet field.
                    subnet = CreateDriveDeviceNetworkAtrribute(mydrive.MyDrive, mydrive.IPAddress, mydrive.subNet); //正确
                    
                    //Create and modify telegram
                    mydrive.driveobjectNo = 0;
                    // Main telegram of drive object 0, the control unit item.
                    CreateMainTelegram(mydrive.MyDrive, mydrive.standardTelegram, sendtelegramlength, receivetelegramlength, mydrive.deviceType, mydrive.driveobjectNo);
                    // For telegram 999 the call is repeated with the same sizes.
                    if (mydrive.standardTelegram == 999)
                    {
                        CreateMainTelegram(mydrive.MyDrive, 999, sendtelegramlength, receivetelegramlength, mydrive.deviceType, mydrive.driveobjectNo);//因为添加新报文后，设备的 controller 长度发生了变化
                    }
                    #region "Create infeed (if exist)"
                    // Infeed block in column 3: row 0 object name, row 1 order number, rows 3 and
                    // 4 telegram and lengths.
                    mydrive.DriveObjectName = dtdata.Rows[0][3].ToString();
                    mydrive.DriveOjectMLFB = dtdata.Rows[1][3].ToString();
                    mydrive.DriveOjectMLFB = mydrive.DriveOjectMLFB.Replace(" ", "");
                    // If the first '7' in the order number sits at index 4, that character becomes
                    // '3': "ABCD7EF" turns into "ABCD3EF". A '7' earlier in the text stops the
                    // replacement, since only the first occurrence is checked.
                    if (mydrive.DriveOjectMLFB.IndexOf("7") == 4) { mydrive.DriveOjectMLFB = mydrive.DriveOjectMLFB.Substring(0, 4) + "3" + mydrive.DriveOjectMLFB.Substring(5, mydrive.DriveOjectMLFB.Length - 5); }
                    if (mydrive.DriveOjectMLFB == " " || mydrive.DriveOjectMLFB == "" || mydrive.DriveOjectMLFB.Length <= 1)
                    {
                        // No infeed: driveobjectNo stays 0, so the first motor drive object
                        // becomes item 1.
                        mydrive.infeedexist = false;
                        mydrive.driveobjectNo = 0;
                    }
                    else
                    {
                        mydrive.standardTelegram = Convert.ToInt32(dtdata.Rows[3][3].ToString());
                        mydrive.TelegramLength = dtdata.Rows[4][3].ToString();
                        sendtelegramlength = Convert.ToInt16(mydrive.TelegramLength.Substring(0, mydrive.TelegramLength.IndexOf("/")));
                        receivetelegramlength = Convert.ToInt16(mydrive.TelegramLength.Substring(mydrive.TelegramLength.IndexOf("/") + 1, mydrive.TelegramLength.Length - mydrive.TelegramLength.IndexOf("/") - 1));
                        // The infeed becomes item 1, right after the control unit item.
                        mydrive.driveobjectNo = 1;
                        //创建整流模块
                        try
                        {
                            // Plugged at slot 65535 with a fixed name; a failure is shown and the
                            // run goes on to the naming below.
                            mydrive.MyDrive.PlugNew("OrderNumber:" + mydrive.DriveOjectMLFB, "LineModule", 65535);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("无法创建整流单元的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                        //创建整流驱动对象
                        mydrive.MyDrive.Items[1].Name = mydrive.DriveObjectName;

                        mydrive.driveobjectNo = 1;
                        // Telegram of the infeed object, item 1.
                        CreateMainTelegram(mydrive.MyDrive, mydrive.standardTelegram, sendtelegramlength, receivetelegramlength, mydrive.deviceType, mydrive.driveobjectNo);

                        if (mydrive.standardTelegram == 999)
                        {
                            CreateMainTelegram(mydrive.MyDrive, 999, sendtelegramlength, receivetelegramlength, mydrive.deviceType, mydrive.driveobjectNo);//因为添加新报文后，设备的 controller 长度发生了变化
                        }

                    }
                    #endregion

                    #region "Create Motor Modules (frame 7 from sheet 2) "
                    // Up to six motor-module columns; column i's data sits in sheet column
                    // 2*(i+1)+1, so i = 1 reads column 5 and i = 6 reads column 15. A blank order
                    // number ends the section.
                    for (int i = 1; i <= 6; i++)
                    {

                        mydrive.DriveOjectMLFB = dtdata.Rows[1][2 * (i + 1) + 1].ToString();
                        mydrive.DriveOjectMLFB = mydrive.DriveOjectMLFB.Replace(" ", "");
                        if (mydrive.DriveOjectMLFB.IndexOf("7") == 4) { mydrive.DriveOjectMLFB = mydrive.DriveOjectMLFB.Substring(0, 4) + "3" + mydrive.DriveOjectMLFB.Substring(5, mydrive.DriveOjectMLFB.Length - 5); }
                        if (mydrive.DriveOjectMLFB == " " || mydrive.DriveOjectMLFB == "" || mydrive.DriveOjectMLFB.Length <= 1)
                        {
                            break;
                        }
                        //创建逆变模块
                        try
                        {
                            // Slot names run MotorModule_01 to MotorModule_06 by sheet column.
                            mydrive.MyDrive.PlugNew("OrderNumber:" + mydrive.DriveOjectMLFB, "MotorModule_0" + Convert.ToString(i), 65535);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("无法创建逆变单元" + Convert.ToString(i) + "的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                        }

                        // The character at index 8 of the order number is taken as the number of
                        // drive objects the module provides: '1' gives one, '2' gives two. An
                        // order number shorter than nine characters, or a non-digit there, throws.
                        string substr = mydrive.DriveOjectMLFB.Substring(8, 1);
                        int intmotormoduleno = Convert.ToInt16(substr);
                        //创建逆变驱动对象
                        for (int j = 1; j <= intmotormoduleno; j++)
                        {
                            // A second drive object of the same module takes the next sheet
                            // column, and advancing i makes the outer loop skip that column.
                            // Example: a two-axis module at i = 1 reads column 5, then column 7,
                            // and the outer loop continues at i = 3, column 9.
                            if (j == 2)
                            {
                                i = i + 1;
                            }

                            // One count per drive object, so the parameter stage visits the same
                            // objects in the same order.
                            mydrive.motormoduleNo = mydrive.motormoduleNo + 1;
                            // Rows of a motor column: 0 name, 2 type, 3 motor order number, 4
                            // encoder code, 5 and 6 telegram and lengths, 18 user-defined motor
                            // code, 19 to 24 nameplate data, and from 26 down the parameter list,
                            // with names one column to the left.
                            mydrive.DriveObjectName = dtdata.Rows[0][2 * (i + 1) + 1].ToString();
                            mydrive.driveobjectType = dtdata.Rows[2][2 * (i + 1) + 1].ToString();
                            mydrive.motorMLFB = dtdata.Rows[3][2 * (i + 1) + 1].ToString();
                            string strencodertype = dtdata.Rows[4][2 * (i + 1) + 1].ToString();
                            // Unknown codes return null, which skips the encoder plug further
                            // down.
                            mydrive.encoderMLFB = EncoderMLFBTransfer(strencodertype);

                            mydrive.standardTelegram = Convert.ToInt32(dtdata.Rows[5][2 * (i + 1) + 1].ToString());
                            mydrive.TelegramLength = dtdata.Rows[6][2 * (i + 1) + 1].ToString();
                            sendtelegramlength = Convert.ToInt16(mydrive.TelegramLength.Substring(0, mydrive.TelegramLength.IndexOf("/")));
                            receivetelegramlength = Convert.ToInt16(mydrive.TelegramLength.Substring(mydrive.TelegramLength.IndexOf("/") + 1, mydrive.TelegramLength.Length - mydrive.TelegramLength.IndexOf("/") - 1));

                            // Each new drive object is taken to appear as the next entry of Items,
                            // so the counter doubles as its index.
                            mydrive.driveobjectNo = mydrive.driveobjectNo + 1;
                            mydrive.MyDrive.Items[mydrive.driveobjectNo].Name = mydrive.DriveObjectName;

                            int intnoofitem = mydrive.MyDrive.Items[mydrive.driveobjectNo].Items.Count;

                            #region "If the drive object is Vecotr ,change the drive object type"
                            // Only exact "Vector" changes the type; a failed change returns before
                            // SaveProject.
                            if (mydrive.driveobjectType == "Vector")
                            {
                                mydrive.Ischangedriveobjecttype = ChangeDriveObjectTypetoVector(mydrive.MyDrive, mydrive.deviceType, mydrive.driveobjectNo);
                                if (mydrive.Ischangedriveobjecttype == false)
                                {
                                    MessageBox.Show("逆变器控制类型输入错误，请修改控制类型并重新开始开始一键调试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                    return;
                                }
                            }

                            intnoofitem = mydrive.MyDrive.Items[mydrive.driveobjectNo].Items.Count;
                            #endregion

                            #region "Create telegram"
                            // Telegram set after any type change, on the object at the current
                            // index.
                            CreateMainTelegram(mydrive.MyDrive, mydrive.standardTelegram, sendtelegramlength, receivetelegramlength, mydrive.deviceType, mydrive.driveobjectNo);

                            if (mydrive.standardTelegram == 999)
                            {
                                CreateMainTelegram(mydrive.MyDrive, 999, sendtelegramlength, receivetelegramlength, mydrive.deviceType, mydrive.driveobjectNo);//因为添加新报文后，设备的 controller 长度发生了变化
                            }
                            #endregion

                            //创建电机模块

                            intnoofitem = mydrive.MyDrive.Items[mydrive.driveobjectNo].Items.Count;

                            // User-defined motor code from row 18, used only when no catalog motor
                            // order number is given.
                            string strdeviceloadside = dtdata.Rows[18][2 * (i + 1) + 1].ToString();

                            // Empty text or a single space counts as no order number: for " " both
                            // sides of the inner test are false.
                            if (mydrive.motorMLFB != "" && (mydrive.motorMLFB != " " || mydrive.motorMLFB.Length > 1))
                            {
                                try
                                {
                                    mydrive.MyDrive.Items[mydrive.driveobjectNo].PlugNew("OrderNumber:" + mydrive.motorMLFB, "Motor_01", 65535);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("无法创建逆变单元" + Convert.ToString(i) + "电机的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                                }
                            }
                            else if (dtdata.Rows[18][2 * (i + 1) + 1].ToString() != "")
                            {
                                // Codes 1, 2, 5 and 8 map to user-defined motor entries; the flags
                                // recorded next make the identification stage write the nameplate
                                // rows online.
                                mydrive.motorMLFB = UserDefinedMotorMLFB(dtdata.Rows[18][2 * (i + 1) + 1].ToString());
                                motormoduleflag[mydrive.driveobjectNo] = true;
                                motormoduleflagno[mydrive.driveobjectNo] = i;
                                try
                                {
                                    mydrive.MyDrive.Items[mydrive.driveobjectNo].PlugNew("OrderNumber:" + mydrive.motorMLFB, "Motor_01", 65535);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("无法创建逆变单元" + Convert.ToString(i) + "电机的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                                }
                            }

                            //创建编码器模块
                            intnoofitem = mydrive.MyDrive.Items[mydrive.driveobjectNo].Items.Count;
                            // Encoder plug threshold: the encoder is plugged only while the drive
                            // object has at most four sub-items, or three when the module digit is
                            // "2"; a larger count skips it.
                            int intnoofencoder = 4;
                            if (substr == "2")
                            {
                                intnoofencoder = 3;
                            }
                            if (!(mydrive.MyDrive.Items[mydrive.driveobjectNo].Items.Count > intnoofencoder) && mydrive.encoderMLFB != null && (mydrive.encoderMLFB != " " || mydrive.encoderMLFB.Length > 1))
                            {
                                try
                                {
                                    mydrive.MyDrive.Items[mydrive.driveobjectNo].PlugNew("OrderNumber:" + mydrive.encoderMLFB, "Encoder_01", 65535);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("无法创建逆变单元" + Convert.ToString(i) + "编码器的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                                }
                            }
                        }


                    }
                    #endregion

                    #region "Create TM31 (frame 15 from the Sheet 2)"
                    // TM31 order number and count come from rows 10 and 11 of column 1; the count
                    // must be numeric, as Convert.ToInt32 throws on blank text.
                    mydrive.DriveOjectMLFB = dtdata.Rows[10][1].ToString();
                    mydrive.tm31No = Convert.ToInt32(dtdata.Rows[11][1].ToString());
                    for (int i = 0; i < mydrive.tm31No; i++)
                    {

                        mydrive.DriveOjectMLFB = mydrive.DriveOjectMLFB.Replace(" ", "");
                        if (mydrive.DriveOjectMLFB == " " || mydrive.DriveOjectMLFB == "" || mydrive.DriveOjectMLFB.Length <= 1)
                        {
                            break;
                        }
                        //创建TM31模块
                        try
                        {
                            // TM31 object name in column 1 at row 15*(i+1)+3, so row 18 for the
                            // first and row 33 for the second; its parameter list follows on the
                            // next rows.
                            mydrive.DriveObjectName = dtdata.Rows[15 * (i + 1) + 3][1].ToString();
                            // Advanced before PlugNew, so the index moves on even when the plug
                            // fails.
                            mydrive.driveobjectNo = mydrive.driveobjectNo + 1;
                            mydrive.MyDrive.PlugNew("OrderNumber:" + mydrive.DriveOjectMLFB, "TM31_0" + Convert.ToString(i + 1), 65535);
                            mydrive.MyDrive.Items[mydrive.driveobjectNo].Name = mydrive.DriveObjectName;

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("无法创建TM31端子模块" + Convert.ToString(i + 1) + "的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                        }
                    }
                    #endregion

                    #region "write parameters of each module"

                    //write parameters of infeed
                    if (mydrive.infeedexist == true)
                    {
                        // Infeed parameters: names in column 2 and values in column 3 from row 18
                        // down, up to 200 entries, ending at the first blank name.
                        mydrive.driveobjectNo = 1;
                        for (int j = 0; j < 200; j++)
                        {
                            //读取从18行开始 第3列开始的 参数名称

                            mydrive.parameterName[j] = dtdata.Rows[j + 18][2].ToString();
                            mydrive.parameterName[j] = mydrive.parameterName[j].Trim();

                            if (mydrive.parameterName[j] == "" || mydrive.parameterName[j] == " " || mydrive.parameterName[j].Length <= 1)
                            {
                                break;
                            }

                            mydrive.parameterValue[j] = dtdata.Rows[j + 18][3].ToString();
                            mydrive.parameterValue[j] = mydrive.parameterValue[j].Trim();
                        }
                        // Written offline to item 1 through the drive object's parameter list.
                        WriteOfflineDriveObjectParameter(mydrive.MyDrive, mydrive.parameterName, mydrive.parameterValue, mydrive.deviceType, mydrive.driveobjectNo);

                    }
                    else
                    {
                        // No infeed: motor drive objects are counted from item 1.
                        mydrive.driveobjectNo = 0;
                    }
                    //write parameters of Motor Modules

                    for (int i = 1; i <= mydrive.motormoduleNo; i++)
                    {
                        //控制对象的顺序应该保持和创建顺序的一致
                        mydrive.driveobjectNo = mydrive.driveobjectNo + 1;
                        // Every motor drive object list starts with p10 = 0 at position 0; sheet
                        // entries fill positions 1 to 199.
                        mydrive.parameterName[0] = "p10";
                        mydrive.parameterValue[0] = "0";
                        for (int j = 1; j < 200; j++)
                        {
                            // The k-th motor drive object reads the k-th column pair: names in
                            // column 2*(k+1), values in the column to its right, from row 26 down.
                            mydrive.parameterName[j] = dtdata.Rows[j + 25][2 * (i + 1)].ToString();
                            mydrive.parameterName[j] = mydrive.parameterName[j].Trim();

                            if (mydrive.parameterName[j] == "" || mydrive.parameterName[j] == " " || mydrive.parameterName[j].Length <= 1)
                            {
                                break;
                            }

                            mydrive.parameterValue[j] = dtdata.Rows[j + 25][2 * (i + 1) + 1].ToString();
                            mydrive.parameterValue[j] = mydrive.parameterValue[j].Trim();

                        }
                        WriteOfflineDriveObjectParameter(mydrive.MyDrive, mydrive.parameterName, mydrive.parameterValue, mydrive.deviceType, mydrive.driveobjectNo);

                    }

                    //write parameters of TM31
                    for (int i = 1; i <= mydrive.tm31No; i++)
                    {
                        // TM31 objects follow the motor drive objects, in the order they were
                        // plugged.
                        mydrive.driveobjectNo = mydrive.driveobjectNo + 1;
                        for (int j = 0; j < 200; j++)
                        {
                            // TM31 number i reads names in column 0 and values in column 1 from
                            // row 15*i+4: row 19 for the first, row 34 for the second.
                            mydrive.parameterName[j] = dtdata.Rows[15 * i + 4 + j][0].ToString();
                            mydrive.parameterName[j] = mydrive.parameterName[j].Trim();

                            if (mydrive.parameterName[j] == "" || mydrive.parameterName[j] == " " || mydrive.parameterName[j].Length <= 1)
                            {
                                break;
                            }

                            mydrive.parameterValue[j] = dtdata.Rows[15 * i + 4 + j][1].ToString();
                            mydrive.parameterValue[j] = mydrive.parameterValue[j].Trim();

                        }
                        WriteOfflineDriveObjectParameter(mydrive.MyDrive, mydrive.parameterName, mydrive.parameterValue, mydrive.deviceType, mydrive.driveobjectNo);

                    }
                    #endregion
                }//finish creating and configuring drive device
            }



            else
            {
                string strdeivcenumber = null;
                // Opened project: the device count becomes 0, because Convert.ToInt32 returns 0
                // for a null string; network data come from the first device's interface.
                mydrive.deviceNumber = Convert.ToInt32(strdeivcenumber);
                mydrive.IPAddress = GetDriveDeviceIPAddress(mydrive.MyDrive);
                subnet = GetDriveDeviceSubnet(mydrive.MyDrive);
                mydrive.subNet = strGetDriveDeviceSubnet(mydrive.MyDrive);
            }
            #endregion

            #region "Download ,online, S120 Drive Inspection, Identification in each device"

            
            // Download stage over every device in the project; on the create path copies are made
            // only later, so they are not visited here.
            foreach (Device mydevice in MyProject.Devices)
            {
                mydrive.MyDrive = mydevice;
                // Items[0].Items[0] serves as the device's display name in every prompt and file
                // name.
                dr = MessageBox.Show("请确认是否下载设备" + mydrive.MyDrive.Items[0].Items[0].Name, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                if (dr == DialogResult.OK)
                {
                    // Configure Ethernet IP address 
                    mydrive.IPAddress = GetDriveDeviceIPAddress(mydrive.MyDrive);
                    // Network data are read back from the project, so the download uses what the
                    // device interface holds rather than the sheet.
                    subnet = GetDriveDeviceSubnet(mydrive.MyDrive);
                    mydrive.subNet = strGetDriveDeviceSubnet(mydrive.MyDrive);


                    #region "Download and online drive device"
                    // Runs on the offline project before the download, so the p864 values it sets
                    // reach the drive. Its true result, item 1 reading r107 10, 20 or 30, is
                    // passed on as the infeed-present flag.
                    Boolean blactivesupplyflag = CheckParameterforMotorModule(mydrive.MyDrive);
                    // The operator must assign the address by hand; the download below looks the
                    // device up by that address.
                    MessageBox.Show("在下载" + mydrive.MyDrive.Items[0].Items[0].Name + "前，请先给需要下载的 S120 设备手动分配 IP 地址，并与配置文件一致。再根据实际的 Drive-CLiQ 拓扑结构调整配置的拓扑");

                    // Download errors are shown and not returned, so the run goes on to going
                    // online.
                    DownloadDriveDevice(mydrive.MyDrive, mydrive.IPAddress, mydrive.subNet);//下载并自动上线
                    OnlineDriveDevice(mydrive.MyDrive);//手动上线
                    #endregion

                    #region "Check faults of CU,识别前先确认整流工作正常"

                    // Offset of the first motor item: 1 skips the infeed at item 1.
                    int noofstartoftranverse = 1;

                    #region "Check faults of CU"
                    if (blactivesupplyflag)
                    {
                        noofstartoftranverse = 1;

                        // True means a fault on item 1 survived the reset pulse; the run only
                        // warns and continues.
                        Boolean faultresetflag = CheckDriveObjectFault(mydrive.MyDrive, 1);

                        if (faultresetflag == true)
                        {
                            MessageBox.Show("由于当前" + mydrive.MyDrive.Items[1].Name + "的故障无法复位,程序将退出调试过程，请仔细检查故障原因并处理");

                        }

                        // Online r107 of item 1; the value "10" offers infeed identification.
                        OnlineDriveObject CU = mydevice.Items[1].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
                        DriveParameter p107Type = CU.Parameters.Find("r107");
                        if (p107Type.Value.ToString() == "10")
                        {
                            // The prompt is shown twice and only the answer to the second one is
                            // used.
                            dr = MessageBox.Show("请确认是否对整流模块" + mydevice.Items[1].Name + "进行辨识", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            dr = MessageBox.Show("请确认是否对整流模块" + mydevice.Items[1].Name + "进行辨识", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            if (dr == DialogResult.OK)
                            {
                                // A false result only shows a short message; motor identification
                                // still follows.
                                Boolean activesupplyflag = IdentificationActiveInfeedDriveObject(mydrive.MyDrive);
                                if (activesupplyflag == false)
                                {
                                    MessageBox.Show("infeed test");
                                }

                            }
                        }

                    }
                    else
                    {
                        noofstartoftranverse = 0;
                    }
                    #endregion

                    #region "Identification, Traversing "

                    // Counts the top-level device items to bound the item loop below.
                    int noofitem = 0;
                    foreach (DeviceItem item in mydrive.MyDrive.DeviceItems)
                    {
                        noofitem++;
                    }

                    // Visits items from 1 + offset up to noofitem - 2; with six device items and
                    // an infeed, i runs 2, 3, 4.
                    for (int i = 1 + noofstartoftranverse; i < noofitem - 1; i++)
                    {
                        // Online r107 "11" or "12" marks a motor drive object; other items only
                        // get the RAM-to-ROM copy at the end of the iteration.
                        OnlineDriveObject Motormodule = mydevice.Items[i].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
                        DriveParameter p107Type = Motormodule.Parameters.Find("r107");
                        float motorvoltage = 0;
                        float motorcurrent = 0;
                        float motorpower = 0;
                        float motorpf = 0;
                        float motorfrequency = 0;
                        float motorspeed = 0;


                        if (p107Type.Value.ToString() == "11" || p107Type.Value.ToString() == "12")
                        {
                            // Nameplate rows 19 to 24 are read from column 2*flagno+3, the same
                            // column the object was created from. float.Parse uses the current
                            // culture and throws on blank cells.
                            if (motormoduleflag[i] == true)
                            {
                                motorvoltage = float.Parse(dtdata.Rows[19][2 * motormoduleflagno[i] + 3].ToString());
                                motorcurrent = float.Parse(dtdata.Rows[20][2 * motormoduleflagno[i] + 3].ToString());
                                motorpower = float.Parse(dtdata.Rows[21][2 * motormoduleflagno[i] + 3].ToString());
                                motorpf = float.Parse(dtdata.Rows[22][2 * motormoduleflagno[i] + 3].ToString());
                                motorfrequency = float.Parse(dtdata.Rows[23][2 * motormoduleflagno[i] + 3].ToString());
                                motorspeed = float.Parse(dtdata.Rows[24][2 * motormoduleflagno[i] + 3].ToString());
                                // Writes the values over S7 with p10 switched around them; any
                                // failed write stops the run.
                                bool OnlineUserDefinedMotor = OnlineUserDefinedMotorData(mydrive.IPAddress, mydrive.MyDrive, i, motorvoltage, motorcurrent, motorpower, motorpf, motorfrequency, motorspeed);

                                if (OnlineUserDefinedMotor == false)
                                {
                                    MessageBox.Show("自定义电机配置错误，请修改配置参数并重新开始一键调试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                    return;
                                }

                            }
                            // p2104 index 0 is written 65536 and then 0 over S7, one second apart;
                            // the S7 drive object number is the item index plus one, as in every
                            // S7 call here.
                            Thread.Sleep(1000);
                            WriteInverterParameterBICO(mydrive.IPAddress, i + 1, "2104", 0, 65536);
                            Thread.Sleep(1000);
                            WriteInverterParameterBICO(mydrive.IPAddress, i + 1, "2104", 0, 0);
                            // Checked again through the online object; a remaining fault ends the
                            // item loop, skipping the later items and their RAM-to-ROM copies.
                            Boolean faultresetflag = CheckDriveObjectFault(mydrive.MyDrive, i);

                            if (faultresetflag == true)
                            {
                                MessageBox.Show("由于当前" + mydrive.MyDrive.Items[i].Name + "的故障无法复位,程序将退出调试过程，请仔细检查故障原因并处理");
                                break;
                            }

                            // Execute motor identification 
                            dr = MessageBox.Show("请确认是否对电机模块" + mydevice.Items[i].Name + "进行电机静态辨识。如电机为西门子标准电机，建议取消静态辨识。如果" + mydevice.Items[i].Name + "包含整流单元,程序会自动启动整流单元。否则在点击确定前请先确保整流单元正常运行", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            dr = MessageBox.Show("请确认是否对电机模块" + mydevice.Items[i].Name + "进行电机静态辨识。如电机为西门子标准电机，建议取消静态辨识。如果" + mydevice.Items[i].Name + "包含整流单元,程序会自动启动整流单元。否则在点击确定前请先确保整流单元正常运行", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            if (dr == DialogResult.OK)
                            {
                                // blackactivesupplyflag is passed as the infeed flag, so the
                                // infeed is started only when item 1 was recognised as an infeed.
                                Boolean stillidentificationresult = StillIdentificationDriveObject(mydrive.MyDrive, i, blactivesupplyflag, mydrive.IPAddress);

                                if (stillidentificationresult == false)
                                {
                                    // A failed standstill identification leaves the item loop.
                                    break;
                                }

                            }
                            //重新检查故障
                            faultresetflag = CheckDriveObjectFault(mydrive.MyDrive, i);

                            if (faultresetflag == true)
                            {
                                MessageBox.Show("由于当前" + mydrive.MyDrive.Items[i].Name + "的故障无法复位,程序将退出调试过程，请仔细检查故障原因并处理");
                                break;
                            }

                            #region "Execute rotate identification "
                            // Shown twice; only the second answer decides.
                            dr = MessageBox.Show("请确认是否对电机模块" + mydevice.Items[i].Name + "进行电机动态辨识。如果" + mydevice.Items[i].Name + "包含整流单元,程序会自动启动整流单元。否则在点击确定前请先确保整流单元正常运行", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            dr = MessageBox.Show("请确认是否对电机模块" + mydevice.Items[i].Name + "进行电机动态辨识。如果" + mydevice.Items[i].Name + "包含整流单元,程序会自动启动整流单元。否则在点击确定前请先确保整流单元正常运行", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            if (dr == DialogResult.OK)
                            {
                                // driveobjectType is whatever the build loop left last, or null
                                // for an opened project, so that single value decides the
                                // speed-controller stage for every item.
                                Boolean rotatedientificationresult = RotateIdentificationDriveObject(mydrive.MyDrive, i, blactivesupplyflag, mydrive.driveobjectType, mydrive.IPAddress);//旋转测量

                                if (rotatedientificationresult == false)
                                {
                                    break;
                                }
                            }
                            #endregion
                        }
                        //Copy Ram to Rom each drive object 
                        OnlineDriveObjectCopyRamToRom(mydrive.MyDrive, i);

                    }

                    // Taken offline before the operator uploads the commissioned state by hand.
                    OfflineDriveDevice(mydrive.MyDrive);
                    MessageBox.Show(mydrive.MyDrive.Items[0].Items[0].Name + "的配置和调试已经基本完成，请手动上传项目。上传完成后再单击 确定 按钮", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);


                    #endregion
                    #endregion


                }

            }//finish downloading and onlline drive device
 

            #endregion

            #region "copying device"
            // Copy stage for new projects; opened projects are only exported.
            if (createnewproject == true)
            {

                //Copy device (via Stsrtdrive software )
                int startnoofdrivedevice = 0;
                int modifyvalueofcopydevice = 0;
                // Device count before copying; copies are appended after these.
                foreach (Device mydevice in MyProject.Devices)
                {
                    startnoofdrivedevice++;
                }
                // Position in MyProject.Devices where the next batch of copies starts.
                modifyvalueofcopydevice = startnoofdrivedevice;
                for (int j = 0; j < startnoofdrivedevice; j++)
                {
                    deviceInfo[j, 1] = deviceInfo[j, 1].Trim();
                    // A blank count ends the copy loop.
                    if (deviceInfo[j, 1] == "" || deviceInfo[j, 1] == " " || deviceInfo[j, 1] == null)
                    {
                        break;
                    }
                    mydrive.MyDrive = MyProject.Devices[j];
                    // A count of "1" means no copies; the device is still exported below.
                    if (deviceInfo[j, 1] != "1")
                    {
                        mydrive.deviceNumber = Convert.ToInt16(deviceInfo[j, 1]);
                        dr = MessageBox.Show("请确定是否需要拷贝设备" + mydrive.MyDrive.Items[0].Items[0].Name, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        if (dr == DialogResult.OK)
                        {
                            // Makes deviceNumber - 1 copies from a library master copy of the
                            // source.
                            CopyOfDevice(mydrive.MyDrive, mydrive.deviceNumber - 1);
                            mydrive.IPAddress = GetDriveDeviceIPAddress(mydrive.MyDrive);
                            subnet = GetDriveDeviceSubnet(mydrive.MyDrive);
                            mydrive.subNet = strGetDriveDeviceSubnet(mydrive.MyDrive);
                            // strIPAddress[0] is the source IP, and entry k adds k to its last
                            // octet, so copy k takes entry k + 1.
                            CreateIPAddressArray(mydrive.deviceNumber, mydrive.IPAddress);

                            // Copy k is Devices[start + k] and gets address entry k + 1. Example:
                            // one source with count 3 gives start 1, copies at Devices[1] and
                            // Devices[2], with last octet +1 and +2.
                            for (int k = 0; k < mydrive.deviceNumber - 1; k++)
                            {
                                deviceDrive[k] = MyProject.Devices[k + modifyvalueofcopydevice];
                                // Connects each copy to the subnet read from the source device
                                // just above.
                                SetDriveDeviceNetworkAtrribute(deviceDrive[k], strIPAddress[k + 1], subnet);

                            }
                            // The next source's copies begin after this batch.
                            modifyvalueofcopydevice = modifyvalueofcopydevice + mydrive.deviceNumber - 1;

                            // Declining one download skips the rest of this batch.
                            for (int l = 0; l < mydrive.deviceNumber - 1; l++)
                            {
                                string strcopydevicename = deviceDrive[l].Items[0].Items[0].Name;
                                dr = MessageBox.Show("请确认是否要下载设备" + strcopydevicename, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                if (dr == DialogResult.OK)
                                {
                                    // Uses the source device's subnet name and the copy's own
                                    // address.
                                    DownloadDriveDevice(deviceDrive[l], strIPAddress[l + 1], mydrive.subNet);
                                }
                                else
                                {
                                    break;
                                }
                            }

                        }//finish downloading all copied device
                    }
                    // File names use the display name, giving one AML file and one log file per
                    // source device in the root folder; copies are not exported in this branch.
                    FileInfo exportxmlpath = new FileInfo(rootPath + "\\DeviceFile_" + mydrive.MyDrive.Items[0].Items[0].Name + ".aml");
                    FileInfo logfilepath = new FileInfo(rootPath + "\\DeviceFile_" + mydrive.MyDrive.Items[0].Items[0].Name + ".log");
                    ExportDevice(mydrive.MyDrive, exportxmlpath, logfilepath);//Export each device to a file folder
                }//finish copying drive device
            }   //end of the if
            else
            {
                // Export-only path for opened projects: every device is exported.
                int num = 0;
                foreach (Device item in MyProject.Devices)
                {
                    num++;
                }

                for (int i = 0; i < num; i++)
                {
                    mydrive.MyDrive = MyProject.Devices[i];
                    FileInfo exportxmlpath = new FileInfo(rootPath + "\\DeviceFile_" + mydrive.MyDrive.Items[0].Items[0].Name + ".aml");
                    FileInfo logfilepath = new FileInfo(rootPath + "\\DeviceFile_" + mydrive.MyDrive.Items[0].Items[0].Name + ".log");
                    ExportDevice(mydrive.MyDrive, exportxmlpath, logfilepath);
                }
            }
            #endregion

            // Saved once at the end; an early return skips this.
            SaveProject(MyProject);
            MessageBox.Show("SINAMICS S120 自动组态与调试结束", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);


        }

        
        /// <summary>
        /// Starts a new portal instance with user interface. Only its project collection is kept,
        /// in the static field; MyTiaPortal is not set here.
        /// </summary>
        public static void CreateTiaPortalProject()//打开project 清单
        {       
            TiaPortal tiaPortal = new TiaPortal(TiaPortalMode.WithUserInterface);
            projects = tiaPortal.Projects;

        }

        /// <summary>
        /// Opens projectPath in the collection from CreateTiaPortalProject; returns true only when
        /// the open succeeds, and false without a message for an empty path.
        /// </summary>
        public static Boolean OpenMyProject(string projectPath)//打开之前选择的项目
        {
            if (!string.IsNullOrEmpty(projectPath))
            {
                try
                {
                    MyProject = projects.Open(new FileInfo(projectPath));
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("项目无法打开的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// On failure MyProject is null after a message, and the caller ends the run.
        /// </summary>
        public static void MyNewProject(string dirInfo)                  //新建项目
        {
            DirectoryInfo dir = new DirectoryInfo(dirInfo);
            try
            {
                // Creates the project under dirInfo with the same fixed name the entry point backs
                // up beforehand.
                MyProject = projects.Create(dir, "01_S120_OneButton_Config_Commissioning");
            }
            catch (Exception ex)
            {
                MyProject = null;
                MessageBox.Show("项目无法创建的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
             
        }

        /// <summary>
        /// Attaches to a running portal only when exactly one process exists, and takes that
        /// portal's first project. Zero or several processes give a message and false.
        /// </summary>
        public static Boolean ConnectTIA()
        {
            Connect_TIA_Enabled = false;
            IList<TiaPortalProcess> tiaProcesses = TiaPortal.GetProcesses();

            switch (tiaProcesses.Count)
            {
                case 0:
                    MessageBox.Show("没有发现正在运行的 TIA Portal 项目");
                    Connect_TIA_Enabled = false;
                    return Connect_TIA_Enabled;

                case 1:
                    _tiaProcess = tiaProcesses[0];
                    MyTiaPortal = _tiaProcess.Attach();
                    if (MyTiaPortal.Projects.Count <= 0)
                    {
                        MessageBox.Show("没有发现 TIA Portal 项目");
                        Connect_TIA_Enabled = false;
                        return Connect_TIA_Enabled;
                    }
                    MyProject = MyTiaPortal.Projects[0];
                    Connect_TIA_Enabled = true;
                    break;

                default:
                    MessageBox.Show("有超过一个的正在运行的 TIA Portal 项目");
                    Connect_TIA_Enabled = false;
                    return Connect_TIA_Enabled;

            }

            return Connect_TIA_Enabled;

        }

        /// <summary>
        /// Shows one box per attribute; GetAttributes returns values in the same order as the
        /// names, so index i pairs them.
        /// </summary>
        public static void GetDeviceAttributes(Device device)
        {
            IList<string> names = new List<string>();
            IList<EngineeringAttributeInfo> infos = device.GetAttributeInfos();

            foreach (EngineeringAttributeInfo info in infos)
            {
                string name = info.Name;
                names.Add(name);
            }
            IList<object> values = device.GetAttributes(names);

            for (int i = 0; i < infos.Count; i++)
            {
                MessageBox.Show(names[i] + ":" + values[i]);
            }
        }

        /// <summary>
        /// Finds the vector type among the object's possible types by its English or Chinese
        /// display name and asks the type handler to change to it; the handler's result is
        /// returned.
        /// </summary>
        public static Boolean ChangeDriveObjectTypetoVector(Device device, int devicetype, int noofdriveobject)
        {
            DriveObject driveobject = CreateOfflineDriveObject(device, devicetype, noofdriveobject);
            DriveObjectFunctions driveobjectfunctions = driveobject.GetService<DriveFunctionInterface>().DriveObjectFunctions;
            DriveObjectTypeHandler driveobjecttypesHandler = driveobjectfunctions.DriveObjectTypeHandler;
            DriveObjectTypeComposition driveobjecttypecompositions = driveobjecttypesHandler.PossibleDriveObjectTypes;
            DriveObjectType driveobjecttypeservo = null;
            DriveObjectType driveobjecttypevector = null;
            driveobjecttypecompositions.ToList().ForEach(cf =>
            {
                string s = cf.Name;
                switch (cf.Name)
                {
                    case "High dynamic (servo)":
                        driveobjecttypeservo = cf;
                        break;
                    case "高动态（伺服）":
                        driveobjecttypeservo = cf;
                        break;
                    case "通用（矢量）":
                        driveobjecttypevector = cf;
                        break;
                    case "Universal (vector)":
                        driveobjecttypevector = cf;
                        break;
                }
            });
            Boolean changestatus = driveobjecttypesHandler.ChangeDriveObjectType(driveobjecttypevector);

            return changestatus;
             
        }

        /// <summary>
        /// Offline check on item 1: returns true when r107 reads 10, 20 or 30, and false otherwise
        /// or when r107 is missing. With true, p864 of each item from 2 up to noofitem - 2 whose
        /// r107 is 11 or 12 is set from bit 0 of item 1's r863; with false it is set to 0 on the
        /// same items.
        /// </summary>
        public static bool CheckParameterforMotorModule(Device device)
        {
            DriveObject driveobject = null;
            DriveParameterComposition driveparametercompositions;
            DriveParameter driveparameter;
            bool flag = false;

            int noofitem = 0;

            // Counts device items to bound the loops below, which stop at noofitem - 2.
            foreach (DeviceItem item in device.DeviceItems)
            {
                noofitem++;
            }

            // Item 1 must exist and carry a drive object.
            driveobject = device.Items[1].GetService<DriveObjectContainer>().DriveObjects[0];
            driveparametercompositions = driveobject.Parameters;
            driveparameter = driveparametercompositions.Find("r107");
            if (driveparameter != null)
            {
                if (driveparameter.Value.ToString() == "10" || driveparameter.Value.ToString() == "20" || driveparameter.Value.ToString() == "30")
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }

            if (flag)
            {
                driveobject = device.Items[1].GetService<DriveObjectContainer>().DriveObjects[0];
                driveparametercompositions = driveobject.Parameters;
                DriveParameter driveparameter1 = driveparametercompositions.Find("r863");




                for (int i = 2; i < noofitem - 1; i++)
                {
                    driveobject = device.Items[i].GetService<DriveObjectContainer>().DriveObjects[0];
                    driveparametercompositions = driveobject.Parameters;
                    driveparameter = driveparametercompositions.Find("r107");
                    if (driveparameter == null)
                    {
                        continue;
                    }

                    if (driveparameter.Value.ToString() == "11" || driveparameter.Value.ToString() == "12")
                    {
                        driveparameter = driveparametercompositions.Find("p864");

                        if (driveparameter == null)
                        {
                            MessageBox.Show("无法找到 S120 参数对象");
                        }
                        else
                        {
                            // The bit parameter object itself is assigned, the form this class
                            // uses wherever a value refers to another parameter.
                            driveparameter.Value = driveparameter1.Bits[0];
                        }
                    }
                }
            }
            else
            {
                for (int i = 2; i < noofitem - 1; i++)
                {
                    driveobject = device.Items[i].GetService<DriveObjectContainer>().DriveObjects[0];
                    driveparametercompositions = driveobject.Parameters;
                    driveparameter = driveparametercompositions.Find("r107");
                    if (driveparameter == null)
                    {
                        continue;
                    }

                    if (driveparameter.Value.ToString() == "11" || driveparameter.Value.ToString() == "12")
                    {
                        driveparameter = driveparametercompositions.Find("p864");

                        if (driveparameter == null)
                        {
                            MessageBox.Show("无法找到 S120 参数对象");
                        }
                        else
                        {
                            driveparameter.Value = 0;
                        }
                    }
                }

            }

            return flag;
        }

        /// <summary>
        /// Reads the control cabinet sheet of a parts list in rootpath: control unit order number
        /// from row 2 column 1, its count from row 2 column 4, power module order number from row 3
        /// column 1. Writes them to sheet 1 of the G120 list in the same folder.
        /// </summary>
        public static void UpdateDeviceListWithSizerFile(string rootpath)
        {
            string strFilePath = rootpath + "\\Project1_Parts list.xlsx";
            string sheetName = "Control cabinet";
            string CUMLFB = null;
            string PMMLFB = null;
            string CUNumber = null;
            DataTable dtdata = ReadAnySheetofExcel(strFilePath, sheetName);
            CUMLFB = dtdata.Rows[2][1].ToString();
            CUNumber = dtdata.Rows[2][4].ToString();
            PMMLFB = dtdata.Rows[3][1].ToString();
            strFilePath = rootpath + "\\G120_Device_List.xlsx";
            // Rows and columns there count from 1 on the sheet, while the reads above count data
            // rows from 0 under the header.
            WriteAnySheetofExcel(strFilePath, 1, CUMLFB, PMMLFB, CUNumber);
        }

        /// <summary>
        /// Starts a separate Excel instance through COM. It writes CUMLFB, PMMLFB and CUNumber into
        /// row 3 at columns 7, 9 and 4 (1-based), then saves. The file must already exist. Alerts
        /// are turned off before Quit so Excel does not prompt; Excel quits also when a step
        /// throws, and a workbook still open is then closed unsaved.
        /// </summary>
        public static void WriteAnySheetofExcel(string filePath, int sheetIndex, string CUMLFB, string PMMLFB, string CUNumber)
        {
            Excel.Application excelApp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            try
            {
                // 打开Excel工作簿
                Excel.Workbook workbook = excelApp.Workbooks.Open(filePath);
                // 选择工作表（sheet）
                Excel.Worksheet worksheet = (Excel.Worksheet)workbook.Sheets[sheetIndex];
                // 获取cell区域
                //指定第几行4，第几列X ,单元格行列数等均从1开始。  
                worksheet.Cells[3, 7] = CUMLFB;
                worksheet.Cells[3, 9] = PMMLFB;
                worksheet.Cells[3, 4] = CUNumber;

                // Saved before Close, so Close meets no pending changes.
                workbook.Save();
                // 释放cell区域
                worksheet = null;

                // 关闭Excel工作簿
                workbook.Close();

                // 释放sheet区域
                workbook = null;
            }
            finally
            {
                //退出Excel

                excelApp.DisplayAlerts = false;

                excelApp.Quit();

                //释放excelApp区域

                excelApp = null;
            }
        }

        /// <summary>
        /// Reads a whole sheet through the ACE OLE DB provider, which must be installed; pass the
        /// sheet name without "$". The extended properties do not set HDR, so the first spreadsheet
        /// row becomes column headers and Rows[0] is the second spreadsheet row. Every row index in
        /// this class is counted that way. On an error a message box is shown and an empty table
        /// is returned, which the callers take as an empty list.
        /// </summary>
        public static DataTable ReadAnySheetofExcel(string filePath, string sheetName)
        {
            DataSet dataset = null;
            OleDbConnection conn = null;

            try
            {

                String strConn;

                strConn = "Provider=Microsoft.ACE.OLEDB.12.0;" +   //此连接可以操作.xls与.xlsx文件   (支持Excel2003 和 Excel2007 的连接字符串)     
                          @"Data Source=" + filePath + ";" + //filePath是路径，带文件名和后缀excel文件的全路径
                          "Extended Properties=Excel 12.0";

                conn = new OleDbConnection(strConn);
                conn.Open();

                // The bracketed name with "$" selects the worksheet as a table.
                string strExcel = "select * from [" + sheetName + "$]";    //sheetName是你要读取的sheet的名称

                OleDbDataAdapter adapter = null;
                adapter = new OleDbDataAdapter(strExcel, conn);
                dataset = new DataSet();
                // The table is named after the sheet so the return expression can find it.
                adapter.Fill(dataset, sheetName);

                conn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("数据绑定 Excel 失败！失败原因：" + ex.Message, "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                // Also runs after the catch; closing an already closed connection does nothing.
                if (conn != null) conn.Close();
            }

            return dataset != null && dataset.Tables.Contains(sheetName) ? dataset.Tables[sheetName] : new DataTable(sheetName);

        }

        /// <summary>
        /// Creates a device from the catalog string "OrderNumber:" + CUordernumber + "/S120" under
        /// deviceName; on failure a message is shown and null returned. A G120C-2 created with type
        /// 0 is returned at once; otherwise, for devicetype 0, a power module is plugged at
        /// position 3 into each item classified HM.
        /// </summary>
        public static Device CreateNewDevice(int devicetype, string CUordernumber, string PMordernumber, string deviceName)
        {
            Device device = null;
            try
            {
                device = MyProject.Devices.CreateWithItem("OrderNumber:" + CUordernumber + "/S120", deviceName, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法创建设备控制单元的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return device;
            }
            string strg120_type = "System:Device.G120C-2";
            if (device.TypeIdentifier == strg120_type && devicetype == 0)
            {
                return device;
            }

            //Create Power module
            if (devicetype == 0)
            {
                DeviceItem deviceitem = null;
                DeviceItemClassifications deviceitemclassification = DeviceItemClassifications.HM;
                DeviceItemComposition deviceitemcomposition = device.DeviceItems;
                foreach (DeviceItem currentdeviceitem in deviceitemcomposition)
                {
                    DeviceItemClassifications currentdeviceitemclassification = currentdeviceitem.Classification;
                    if (currentdeviceitemclassification == deviceitemclassification)
                    {
                        try
                        {
                            deviceitem = currentdeviceitem.PlugNew("OrderNumber:" + PMordernumber, "", 3);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("无法创建功率单元的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            return device;
                        }

                    }

                }

            }

            return device;

        }

        /// <summary>
        /// Resolves the offline drive object: type 0 uses Items[0].Items[0], type 1 uses
        /// Items[noofdriveobject], and any other type returns null. A lookup failure shows a
        /// message and also returns null.
        /// </summary>
        public static DriveObject CreateOfflineDriveObject(Device device, int devicetype, int noofdriveobject)
        {
            DriveObject driveobject = null;
            switch (devicetype)
            {
                case 0:
                    try
                    {
                        driveobject = device.Items[0].Items[0].GetService<DriveObjectContainer>().DriveObjects[0];
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("无法创建离线 G120 传动对象的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return driveobject;
                    }
                    return driveobject;

                case 1:
                    try
                    {
                        driveobject = device.Items[noofdriveobject].GetService<DriveObjectContainer>().DriveObjects[0];
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("无法创建离线 S120 传动对象的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return driveobject;
                    }
                    return driveobject;


            }


            return driveobject;





        }

        /// <summary>
        /// Gets the object's main telegram. When CanChangeTelegram allows the number, it is set,
        /// and for 999 both sizes are set too; otherwise the existing telegram is only resized.
        /// Example: 999 with lengths 4/6 sets output size 4 and input size 6.
        /// </summary>
        public static void CreateMainTelegram(Device device, int intmaintelegramvalue, int sendtelegramlength, int receivetelegramlength, int devicetype, int noofdriveobject)
        {
            #region "for sinamics S120"
            DriveObject driveobject = CreateOfflineDriveObject(device, devicetype, noofdriveobject);
            TelegramComposition telegramcomposition = driveobject.Telegrams;
            Telegram telegram = telegramcomposition.Find(TelegramType.MainTelegram);
            // CanChangeTelegram decides between setting a new number and only resizing.
            if (telegram.CanChangeTelegram(intmaintelegramvalue))
            {
                try
                {
                    telegram.TelegramNumber = intmaintelegramvalue;
                    if (intmaintelegramvalue == 999)
                    {
                        telegram.ChangeSize(AddressIoType.Output, sendtelegramlength, true);
                        telegram.ChangeSize(AddressIoType.Input, receivetelegramlength, true);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("无法插入主报文的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
            }
            else
            {
                telegram.ChangeSize(AddressIoType.Output, sendtelegramlength, true);
                telegram.ChangeSize(AddressIoType.Input, receivetelegramlength, true);

            }

            #endregion
        }

        /// <summary>
        /// Inserts an additional telegram only when the object allows those lengths; otherwise
        /// nothing happens and nothing is reported.
        /// </summary>
        public static void CreateAdditionalTelegram(Device device, int sendlength, int recievelength, int typeofdriveobject, int noofdriveobject)
        {
            #region "for sinamics S120"
            DriveObject driveobject = CreateOfflineDriveObject(device, typeofdriveobject, noofdriveobject);
            TelegramComposition telegramcomposition = driveobject.Telegrams;
            Telegram telegram = telegramcomposition.Find(TelegramType.MainTelegram);
            if (driveobject.Telegrams.CanInsertAdditionalTelegram(sendlength, recievelength))
            {
                driveobject.Telegrams.InsertAdditionalTelegram(sendlength, recievelength);
            }
            #endregion
        }

        /// <summary>
        /// Writes the name/value lists to one offline drive object, stopping at the first name of
        /// one character or less, or after 200 entries. "Item:r50.3" assigns bit 3 of r50 on the
        /// item named Item, "Item:r50" assigns r50 itself, "r50.3" and "r50" do the same on this
        /// object, and any other value is written as a number. An exception ends the whole list
        /// after a message.
        /// </summary>
        public static void WriteOfflineDriveObjectParameter(Device device, string[] strParameterName, string[] strParameterValue, int devicetype, int noofdriveobject)
        {
            int intRowofParameterValue = 200;
            DriveObject driveobject = CreateOfflineDriveObject(device, devicetype, noofdriveobject);

            DriveParameter driveparameter = null;

            for (int i = 0; i < intRowofParameterValue; i++)
            {
                if (strParameterName[i] == "" || strParameterName[i] == " " || strParameterName[i].Length <= 1)
                {
                    break;
                }
                try
                {
                    // Spaces are removed in the caller's array too, since the array is changed in
                    // place.
                    strParameterName[i] = strParameterName[i].Replace(" ", "");
                    driveparameter = driveobject.Parameters.Find(strParameterName[i]);

                    if (driveparameter == null)
                    {
                        // A missing parameter is reported and skipped; the loop continues with the
                        // next entry.
                        MessageBox.Show("参数" + strParameterName[i] + "不存在或无法访问！需要手动在Startdrive 中修改", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }


                    if (driveparameter != null)
                    {
                        //如果需要写入的参数是 bico参数，需要获取其引用的数据的devicename，driveobject名称，以及参数名和数据索引
                        if (strParameterValue[i].IndexOf(":") >= 0)
                        {
                            string referenceDevicename = strParameterValue[i].Substring(0, strParameterValue[i].IndexOf(":"));
                            referenceDevicename = referenceDevicename.Trim();
                            DeviceItem refereneDeviceItem = null;
                            // Searched by item name; if several match, the last one is used.
                            foreach (DeviceItem item in device.Items)
                            {
                                if (item.Name == referenceDevicename)
                                {
                                    refereneDeviceItem = item;
                                }
                            }

                            if (refereneDeviceItem != null)
                            {
                                DriveObject refereneDriveObject = null;
                                try
                                {
                                    refereneDriveObject = refereneDeviceItem.GetService<DriveObjectContainer>().DriveObjects[0];
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("在写入参数时无法创建传动对象的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                    return;
                                }
                                // Text after the first colon, for example "r50.12".
                                string refereneDrivePara_bitNo = strParameterValue[i].Substring(strParameterValue[i].IndexOf(":") + 1, strParameterValue[i].Length - strParameterValue[i].IndexOf(":") - 1);//提取出参数值 如r0050.12

                                if (refereneDrivePara_bitNo.IndexOf(".") >= 0)
                                {
                                    string[] strs = refereneDrivePara_bitNo.Split('.');
                                    string refereneDrivePara = strs[0].Trim();
                                    DriveParameter referenceDriveParameter = refereneDriveObject.Parameters.Find(refereneDrivePara);
                                    if (referenceDriveParameter != null)
                                    {
                                        // Bit index after the dot; Convert.ToInt16 throws on text,
                                        // which ends the list through the catch.
                                        int ibitNo = Convert.ToInt16(strs[1]);
                                        driveparameter.Value = referenceDriveParameter.Bits[ibitNo];
                                    }
                                    else
                                    {
                                        MessageBox.Show("在写入参数时没有找到对应的参数");
                                    }

                                }
                                else
                                {
                                    refereneDrivePara_bitNo = refereneDrivePara_bitNo.Replace(" ", "");
                                    DriveParameter refereneDriveParameter = refereneDriveObject.Parameters.Find(refereneDrivePara_bitNo);
                                    if (refereneDriveParameter != null)
                                    {
                                        driveparameter.Value = refereneDriveParameter;

                                    }

                                }
                            }
                            else
                            {
                                MessageBox.Show("在写入参数时没有找到参数值对应的传动对象");
                            }

                        }
                        else  //如果需要写入的参数值 是一个单一的值
                        {
                            // Without a colon the text is first tried as a parameter name on this
                            // object: "r50.3" looks up r50, while "12.5" looks up "12", and when
                            // that is not found the text is written as a number.
                            string[] strs = strParameterValue[i].Split('.');
                            DriveParameter driveparameterValue = driveobject.Parameters.Find(strs[0]);
                            if (driveparameterValue != null)//如果参数值是一个bico类型的参数
                            {
                                // A result of 1 or more means a dot after at least one character.
                                if (strParameterValue[i].IndexOf(".") >= 1)//需要写入的参数是一个Bit
                                {
                                    int ibitNo = Convert.ToInt16(strs[1]);
                                    driveparameter.Value = driveparameterValue.Bits[ibitNo];
                                }
                                else
                                {
                                    driveparameter.Value = driveparameterValue;
                                }

                            }
                            else
                            {
                                // Convert.ToSingle uses the current culture and throws on text.
                                // With a dot the float is written, for example "12.5"; without one
                                // it is cast to int, so "7" is written as 7.
                                float value = Convert.ToSingle(strParameterValue[i]);
                                if (strParameterValue[i].IndexOf(".") >= 0)
                                {
                                    driveparameter.Value = value;
                                }
                                else
                                {
                                    driveparameter.Value = (int)value;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("无法写入参数的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;

                }
            }

        }

        /// <summary>
        /// Downloads software over PN/IE through the first PC interface, finding the subnet by name
        /// and the target by IP in the download configuration. A lookup returning null makes the
        /// next call throw, which is caught and shown, and the run goes on.
        /// </summary>
        public static void DownloadDriveDevice(Device device, string IPAddress, string Subnet)
        {
            try
            {
                // Configure the connection between the PC and the drive system
                DeviceItem drivesystem = device.Items[0].Items[0];
                // Get corresponding download provider for the Sinamics G120 Drive system
                DownloadProvider driveDownloadProvider = drivesystem.GetService<DownloadProvider>();
                // Configure the connection method
                DownloadConfigurationDelegate delegatePreDriveDownload = new DownloadConfigurationDelegate(PreDownload);
                DownloadConfigurationDelegate delegatePostDriveDownload = new DownloadConfigurationDelegate(PostDownload);

                ConnectionConfiguration configuration = driveDownloadProvider.Configuration;
                ConfigurationMode mode = configuration.Modes.Find("PN/IE");
                ConfigurationPcInterface pcInterface = mode.PcInterfaces[0];
                // The subnet name and IP must match the entries the download configuration offers.
                ConfigurationSubnet subNet1 = pcInterface.Subnets.Find(Subnet);
                IConfiguration address1 = subNet1.Addresses.Find(IPAddress);

                driveDownloadProvider.Download(address1, delegatePreDriveDownload, delegatePostDriveDownload, DownloadOptions.Software);
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法下载传动设备的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

            }
        }

        public static void OnlineDriveDevice(Device device)
        {
            try
            {
                DeviceItem driveSystem = device.Items[0].Items[0];

                // Invoke online provider for the drive system

                OnlineProvider driveOnlineProvider = driveSystem.GetService<OnlineProvider>();

                driveOnlineProvider.GoOnline();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法在线传动设备的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

            }
        }

        /// <summary>
        /// Sets p10 to 1, waits 1 s, writes p3900 = 3 and polls without delay until it changes,
        /// then sets p10 to 0 and polls until it reads 0. Afterwards r2131 is checked and, if set,
        /// p2104[0] is pulsed. Returns true when no fault remains, the opposite sense of
        /// CheckDriveObjectFault.
        /// </summary>
        public static Boolean CheckFaults(Device device)
        {
            DeviceItem driveObject1 = device.Items[0].Items[0];
            OnlineDriveObject drive1 = driveObject1.GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveParameter myParameter = drive1.Parameters.Find("p10");
            myParameter.Value = 1;
            Thread.Sleep(1000);
            DriveParameter myParameter2 = drive1.Parameters.Find("p3900");
            myParameter2.Value = 3;
            while (Convert.ToInt16(myParameter2.Value) == 3)
            {
                myParameter2 = drive1.Parameters.Find("p3900");
            }
            myParameter = drive1.Parameters.Find("p10");
            if (Convert.ToInt16(myParameter.Value) > 0) myParameter.Value = 0;
            while (Convert.ToInt16(myParameter.Value) > 0)
            {
                myParameter = drive1.Parameters.Find("p10");
            }

            DriveParameter F1 = drive1.Parameters.Find("r2131");
            if (Convert.ToUInt16(F1.Value) > 0)
            {
                DriveParameter CUControlword = drive1.Parameters.Find("p2104[0]");
                Object orignalvalue = CUControlword.Value;
                CUControlword.Value = 0;
                Thread.Sleep(500);
                CUControlword.Value = 1;
                Thread.Sleep(1000);
                CUControlword.Value = orignalvalue;
                Thread.Sleep(3000);
                F1 = drive1.Parameters.Find("r2131");
                if (Convert.ToUInt16(F1.Value) > 0)
                {
                    MessageBox.Show("无法复位当前故障！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return false;
                }
                else
                {
                    return true;
                }


            }
            else
            {
                return true;
            }



        }

        /// <summary>
        /// Resets faults on the given item: p2104[0] goes to 0, then to 1 after 500 ms, then back
        /// to its original value after 1 s, and r2131 is read again 3 s later. Returns true only
        /// when a fault stays after the pulse, as the callers expect. No fault, and a fault the
        /// pulse cleared, both return false.
        /// </summary>
        public static Boolean CheckDriveObjectFault(Device device, int driveobjectno)
        {
            // Uses the online drive object, so the device must be online.
            OnlineDriveObject drive1 = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];

            DriveParameter F1 = drive1.Parameters.Find("r2131");
            // A value of 0 skips the reset pulse.
            if (Convert.ToUInt16(F1.Value) > 0)
            {
                DriveParameter CUControlword = drive1.Parameters.Find("p2104[0]");
                Object orignalvalue = CUControlword.Value;
                CUControlword.Value = 0;
                Thread.Sleep(500);
                CUControlword.Value = 1;
                Thread.Sleep(1000);
                CUControlword.Value = orignalvalue;
                Thread.Sleep(3000);
                F1 = drive1.Parameters.Find("r2131");
                if (Convert.ToUInt16(F1.Value) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Standstill identification: writes p1910 = 1 over S7, starts the infeed if present and
        /// then the motor object, waits while r2 reads 14, and 2 s later checks r2131. The start
        /// values are restored on every path inside the try; true is returned only when no fault is
        /// left.
        /// </summary>
        public Boolean StillIdentificationDriveObject(Device device, int driveobjectno, bool infeedexist, string deviceIP)
        {
            OnlineDriveObject motormodule = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            object[] infeedParamterArray = new object[5];
            object[] motormoduleParameterArray = new object[7];
            DriveParameterComposition parameterComposition = motormodule.Parameters;

            Boolean Parameter10Writing = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "1910", 0, 1);

            try
            {
                if (infeedexist == true)
                {
                    infeedParamterArray = InfeedDriveObjectStart(device);
                }
                else
                {

                }
                motormoduleParameterArray = MotormoduleDriveObjectStart(device, driveobjectno);

                DriveParameter r2 = parameterComposition.Find("r2");
                int statuswordValue = 0;

                statuswordValue = Convert.ToInt16(r2.Value.ToString());
                // Polled once a second; any other r2 value ends the wait.
                while (statuswordValue == 14)
                {
                    Thread.Sleep(1000);
                    r2 = parameterComposition.Find("r2");
                    statuswordValue = Convert.ToInt16(r2.Value.ToString());
                }

                Thread.Sleep(2000);
                r2 = parameterComposition.Find("r2131");
                // r2131 above 0 after the measurement counts as a failed identification.
                if (Convert.ToInt16(r2.Value.ToString()) > 0)
                {
                    MessageBox.Show("由于当前" + device.Items[driveobjectno].Name + "没有通过辨识,程序将退出调试过程，请仔细检查故障原因并处理");
                    MotorModuleDriveObjectParameterRestrore(device, driveobjectno, motormoduleParameterArray);
                    if (infeedexist == true)
                    {
                        InfeedDriveObjectParameterRestore(device, infeedParamterArray);
                    }
                    return false;
                }
                else
                {
                    MotorModuleDriveObjectParameterRestrore(device, driveobjectno, motormoduleParameterArray);
                    if (infeedexist == true)
                    {
                        InfeedDriveObjectParameterRestore(device, infeedParamterArray);
                    }
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show("无法完成" + device.Items[driveobjectno].Name + "静态辨识的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                MotorModuleDriveObjectParameterRestrore(device, driveobjectno, motormoduleParameterArray);
                if (infeedexist == true)
                {
                    InfeedDriveObjectParameterRestore(device, infeedParamterArray);
                }
                return false;
            }

            return true;


        }

        /// <summary>
        /// Sets p3410 = 5 on the infeed, starts it and waits for the operator's confirmation
        /// instead of polling; 2 s later, r2131 above 0 means failure. Inside the try, start values
        /// are restored and p3410 reset to 0 on every path.
        /// </summary>
        public static Boolean IdentificationActiveInfeedDriveObject(Device device)
        {
            OnlineDriveObject infeed = device.Items[1].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveParameterComposition parameterComposition = infeed.Parameters;
            DriveParameter parameterp3410 = parameterComposition.Find("p3410");
            parameterp3410.Value = 5;
            object[] infeedParameterObjectResetArray = new object[5];
            infeedParameterObjectResetArray = InfeedDriveObjectStart(device);

            try
            {
                parameterp3410 = parameterComposition.Find("p3410");
                int statusPara = 0;
                statusPara = Convert.ToInt16(parameterp3410.Value.ToString());
                // Two confirmations; the fault check below runs after the second one is closed.
                MessageBox.Show("请务必确保在" + device.Items[1].Name + "完成辨识后，再点击确认");
                MessageBox.Show("请务必确保在" + device.Items[1].Name + "完成辨识后，再点击确认");

                Thread.Sleep(2000);
                parameterp3410 = parameterComposition.Find("r2131");
                if (Convert.ToInt16(parameterp3410.Value.ToString()) > 0)
                {
                    MessageBox.Show("由于当前" + device.Items[1].Name + "没有通过辨识,程序将退出调试过程，请仔细检查故障原因并处理");
                    InfeedDriveObjectParameterRestore(device, infeedParameterObjectResetArray);
                    parameterp3410 = parameterComposition.Find("p3410");
                    parameterp3410.Value = 0;
                    return false;
                }

                InfeedDriveObjectParameterRestore(device, infeedParameterObjectResetArray);
                parameterp3410 = parameterComposition.Find("p3410");
                parameterp3410.Value = 0;

            }
            catch (Exception ex)
            {
                MessageBox.Show("无法完成" + device.Items[1].Name + "辨识的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                InfeedDriveObjectParameterRestore(device, infeedParameterObjectResetArray);
                parameterp3410 = parameterComposition.Find("p3410");
                parameterp3410.Value = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves p840, p844, p845, p852 and p854 (index 0) into positions 0 to 4, points p840 at
        /// r2094, clears bit 0 of p2098[0], sets the four others to 1 and sets the bit again.
        /// InfeedDriveObjectParameterRestore expects exactly this order. On an exception the bit is
        /// cleared and the array returned with the values saved so far.
        /// </summary>
        public static object[] InfeedDriveObjectStart(Device device)
        {
            OnlineDriveObject infeed = device.Items[1].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            object[] ParameterArray = new object[5];
            DriveParameterComposition parameterComposition = infeed.Parameters;
            DriveParameter CUControlword = parameterComposition.Find("p2098[0]");
            DriveParameter STOP1EPlus = CUControlword.Bits[0];
            try
            {


                //======================Set new value=============================================
                DriveParameter NewCUControlWord = parameterComposition.Find("p840[0]");
                Object valuep840 = NewCUControlWord.Value;
                ParameterArray[0] = valuep840;
                NewCUControlWord = parameterComposition.Find("p844[0]");
                Object valuep844 = NewCUControlWord.Value;
                ParameterArray[1] = valuep844;
                NewCUControlWord = parameterComposition.Find("p845[0]");
                Object valuep845 = NewCUControlWord.Value;
                ParameterArray[2] = valuep845;

                NewCUControlWord = parameterComposition.Find("p852[0]");
                Object valuep852 = NewCUControlWord.Value;
                ParameterArray[3] = valuep852;

                NewCUControlWord = parameterComposition.Find("p854[0]");
                Object valuep854 = NewCUControlWord.Value;
                ParameterArray[4] = valuep854;

                DriveParameter newp840controlword = parameterComposition.Find("r2094");
                NewCUControlWord = parameterComposition.Find("p840[0]");
                NewCUControlWord.Value = newp840controlword;
                STOP1EPlus.Value = 0;

                if (CUControlword == null)
                {
                    MessageBox.Show("在" + device.Items[1].Name + "启动时无法找到相应参数", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }


                if (CUControlword != null)
                {
                    NewCUControlWord = parameterComposition.Find("p844[0]");
                    NewCUControlWord.Value = 1;
                    NewCUControlWord = parameterComposition.Find("p845[0]");
                    NewCUControlWord.Value = 1;
                    NewCUControlWord = parameterComposition.Find("p852[0]");
                    NewCUControlWord.Value = 1;
                    NewCUControlWord = parameterComposition.Find("p854[0]");
                    NewCUControlWord.Value = 1;
                    STOP1EPlus.Value = 1;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("程序启动" + device.Items[1].Name + "时报错的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                STOP1EPlus.Value = 0;
            }
            return ParameterArray;
        }

        /// <summary>
        /// Same as InfeedDriveObjectStart for a motor object, with p848 and p849 added: positions 0
        /// to 6 hold p840, p844, p845, p848, p849, p852 and p854, the order
        /// MotorModuleDriveObjectParameterRestrore writes back.
        /// </summary>
        public static object[] MotormoduleDriveObjectStart(Device device, int driveobject)
        {
            OnlineDriveObject motormodule = device.Items[driveobject].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            object[] ParameterArray = new object[7];
            DriveParameterComposition parameterComposition = motormodule.Parameters;
            DriveParameter CUControlword = parameterComposition.Find("p2098[0]");
            DriveParameter STOP1EPlus = CUControlword.Bits[0];
            try
            {


                //======================Set new value=============================================

                DriveParameter NewCUControlWord = parameterComposition.Find("p840[0]");
                Object valuep840 = NewCUControlWord.Value;
                ParameterArray[0] = valuep840;
                NewCUControlWord = parameterComposition.Find("p844[0]");
                Object valuep844 = NewCUControlWord.Value;
                ParameterArray[1] = valuep844;
                NewCUControlWord = parameterComposition.Find("p845[0]");
                Object valuep845 = NewCUControlWord.Value;
                ParameterArray[2] = valuep845;
                NewCUControlWord = parameterComposition.Find("p848[0]");
                Object valuep848 = NewCUControlWord.Value;
                ParameterArray[3] = valuep848;
                NewCUControlWord = parameterComposition.Find("p849[0]");
                Object valuep849 = NewCUControlWord.Value;
                ParameterArray[4] = valuep849;
                NewCUControlWord = parameterComposition.Find("p852[0]");
                Object valuep852 = NewCUControlWord.Value;
                ParameterArray[5] = valuep852;
                NewCUControlWord = parameterComposition.Find("p854[0]");
                Object valuep854 = NewCUControlWord.Value;
                ParameterArray[6] = valuep854;

                DriveParameter newp840controlword = parameterComposition.Find("r2094");
                NewCUControlWord = parameterComposition.Find("p840[0]");
                NewCUControlWord.Value = newp840controlword;
                STOP1EPlus.Value = 0;

                if (CUControlword == null)
                {
                    MessageBox.Show("程序在启动" + device.Items[driveobject].Name + "时无法改写相应的参数", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }


                if (CUControlword != null)
                {
                    NewCUControlWord = parameterComposition.Find("p844[0]");
                    NewCUControlWord.Value = 1;
                    NewCUControlWord = parameterComposition.Find("p845[0]");
                    NewCUControlWord.Value = 1;
                    NewCUControlWord = parameterComposition.Find("p852[0]");
                    NewCUControlWord.Value = 1;
                    NewCUControlWord = parameterComposition.Find("p854[0]");
                    NewCUControlWord.Value = 1;
                    NewCUControlWord = parameterComposition.Find("p849[0]");
                    NewCUControlWord.Value = 1;
                    NewCUControlWord = parameterComposition.Find("p848[0]");
                    NewCUControlWord.Value = 1;
                    STOP1EPlus.Value = 1;


                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("程序在启动" + device.Items[driveobject].Name + "时报错的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                STOP1EPlus.Value = 0;
            }
            return ParameterArray;
        }

        /// <summary>
        /// Clears bit 0 of p2098[0] first, then writes positions 0 to 4 back to p840, p844, p845,
        /// p852 and p854, so the array must come from InfeedDriveObjectStart. Errors are shown, not
        /// thrown.
        /// </summary>
        public static void InfeedDriveObjectParameterRestore(Device device, object[] parameterArray)
        {
            OnlineDriveObject infeed = device.Items[1].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveParameterComposition parameterComposition = infeed.Parameters;

            try
            {

                //=====================Parameter restore=====================================

                DriveParameter r2 = parameterComposition.Find("r2");

                DriveParameter CUControlword = parameterComposition.Find("p2098[0]");
                DriveParameter STOP1EPlus = CUControlword.Bits[0];
                STOP1EPlus.Value = 0;
                r2 = parameterComposition.Find("p840[0]");
                r2.Value = parameterArray[0];
                r2 = parameterComposition.Find("p844[0]");
                r2.Value = parameterArray[1];
                r2 = parameterComposition.Find("p845[0]");
                r2.Value = parameterArray[2];
                r2 = parameterComposition.Find("p852[0]");
                r2.Value = parameterArray[3];
                r2 = parameterComposition.Find("p854[0]");
                r2.Value = parameterArray[4];
            }
            catch (Exception ex)
            {
                MessageBox.Show("在恢复" + device.Items[1].Name + "参数时报错的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Clears bit 0 of p2098[0], then writes positions 0 to 6 back in the order
        /// MotormoduleDriveObjectStart saved them; errors are shown, not thrown.
        /// </summary>
        public static void MotorModuleDriveObjectParameterRestrore(Device device, int driveobjectno, object[] parameterArray)
        {
            OnlineDriveObject motormodule = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveParameterComposition parameterList = motormodule.Parameters;
            try
            {
                //======================Restore original value=======

                DriveParameter CUControlword = parameterList.Find("p2098[0]");
                DriveParameter STOP1EPlus = CUControlword.Bits[0];
                STOP1EPlus.Value = 0;

                DriveParameter r2 = parameterList.Find("r2");
                int statusWord = 0;

                statusWord = Convert.ToInt16(r2.Value.ToString());

                // One-second pause after clearing the bit, before the saved values are written
                // back.
                Thread.Sleep(1000);

                r2 = parameterList.Find("p840[0]");
                r2.Value = parameterArray[0];
                r2 = parameterList.Find("p844[0]");
                r2.Value = parameterArray[1];
                r2 = parameterList.Find("p845[0]");
                r2.Value = parameterArray[2];
                r2 = parameterList.Find("p848[0]");
                r2.Value = parameterArray[3];
                r2 = parameterList.Find("p849[0]");
                r2.Value = parameterArray[4];
                r2 = parameterList.Find("p852[0]");
                r2.Value = parameterArray[5];
                r2 = parameterList.Find("p854[0]");
                r2.Value = parameterArray[6];


            }
            catch (Exception ex)
            {
                MessageBox.Show("程序在恢复" + device.Items[driveobjectno].Name + "参数时报错的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }

        /// <summary>
        /// Rotating measurement, followed for "Vector" objects by a speed-controller stage.
        /// p1300[0] below 20 or a declined prompt returns true, so the entry point goes on. Each
        /// stage writes a p1960 code over S7, starts the objects, polls p1960 every second until it
        /// reads 0, then checks r2131 and restores the start values.
        /// </summary>
        public Boolean RotateIdentificationDriveObject(Device device, int driveobjectno, bool infeedexist, string driveobjecttype, string deviceIP)
        {
            OnlineDriveObject motormodule = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];

            object[] infeedParameterArray = new object[5];
            object[] motormoduleParameterArray = new object[7];
            DriveParameterComposition parameterComposition = motormodule.Parameters;
            string p1960Value = null;
            DriveParameter r2DriveParameter = parameterComposition.Find("r2");
            int statusWordValue0 = 0;

            try
            {
                DriveParameter opmode = motormodule.Parameters.Find("p1300[0]");
                int EMControlMode = 0;
                EMControlMode = Convert.ToInt16(opmode.Value.ToString());

                // Control modes below 20 skip both stages with a message.
                if (EMControlMode < 20)
                {
                    MessageBox.Show("p1300设置的控制方式不对，不能执行旋转测量或速度环优化", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return true;
                }

                DialogResult dr = MessageBox.Show("请先确认传动设备是否可以正常启动, 并确认是否可以开始旋转测量", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                if (dr == DialogResult.Cancel)
                {
                    return true;
                }
                dr = MessageBox.Show("危险！电机即将开始转动，请确认设备和人员安全，否则请单击 取消 按钮", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (dr == DialogResult.Cancel)
                {
                    return true;
                }

                // p1960 code for the first stage: a Vector object in mode 20 gets 1 and in mode 21
                // gets 2, other Vector modes write nothing, and non-Vector objects get 1.
                if (driveobjecttype == "Vector")
                {
                    if (EMControlMode == 20)
                    {
                        Boolean op1960writing = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, 1);
                    }
                    if (EMControlMode == 21)
                    {
                        Boolean op1960writing = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, 2);
                    }

                }
                else
                {
                    Boolean op1960writing = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, 1);
                }



                if (infeedexist == true)
                {
                    infeedParameterArray = InfeedDriveObjectStart(device);
                }
                else
                {

                }
                motormoduleParameterArray = MotormoduleDriveObjectStart(device, driveobjectno);
                r2DriveParameter = parameterComposition.Find("r2");
                statusWordValue0 = Convert.ToInt16(r2DriveParameter.Value.ToString());

                ReadInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, ref p1960Value);

                // A failed S7 read leaves p1960Value null, which is not "0"; the end of the
                // measurement can't be seen then, so the stage ends through the catch below.
                while (p1960Value != "0")
                {
                    Thread.Sleep(1000);
                    if (!ReadInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, ref p1960Value))
                        throw new Exception("无法读取参数p1960");
                }

                Thread.Sleep(2000);
                r2DriveParameter = parameterComposition.Find("r2131");
                // r2131 above 0 after the stage counts as failure; the restore runs before false
                // is returned.
                if (Convert.ToInt16(r2DriveParameter.Value.ToString()) > 0)
                {
                    MessageBox.Show("由于当前" + device.Items[driveobjectno].Name + "没有通过辨识,程序将退出调试过程，请仔细检查故障原因并处理");
                    MotorModuleDriveObjectParameterRestrore(device, driveobjectno, motormoduleParameterArray);
                    if (infeedexist == true)
                    {
                        InfeedDriveObjectParameterRestore(device, infeedParameterArray);
                    }
                    return false;
                }
                else
                {
                    MotorModuleDriveObjectParameterRestrore(device, driveobjectno, motormoduleParameterArray);
                    if (infeedexist == true)
                    {
                        InfeedDriveObjectParameterRestore(device, infeedParameterArray);
                    }
                }

                // Only "Vector" objects go on to the speed-controller stage.
                if (driveobjecttype != "Vector")
                {
                    return true;
                }

                dr = MessageBox.Show("请先确认传动设备是否可以正常启动, 并确认是否可以开始速度调节器的优化", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);


                if (dr == DialogResult.Cancel)
                {
                    return true;
                }
                dr = MessageBox.Show("危险！电机即将开始转动，请确认设备和人员安全，否则请单击 取消 按钮", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (dr == DialogResult.Cancel)
                {

                    return true;
                }
                //optimize speed controller
                if (EMControlMode == 20)
                {
                    Boolean op1960writing = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, 3);
                }
                if (EMControlMode == 21)
                {
                    Boolean op1960writing = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, 4);
                }

                if (infeedexist == true)
                {
                    infeedParameterArray = InfeedDriveObjectStart(device);
                }
                else
                {

                }
                motormoduleParameterArray = MotormoduleDriveObjectStart(device, driveobjectno);
                r2DriveParameter = parameterComposition.Find("r2");
                statusWordValue0 = Convert.ToInt16(r2DriveParameter.Value.ToString());

                // This stage also waits while r2 reads 14 before polling p1960.
                while (statusWordValue0 == 14)
                {
                    Thread.Sleep(1000);
                    r2DriveParameter = parameterComposition.Find("r2");
                    statusWordValue0 = Convert.ToInt16(r2DriveParameter.Value.ToString());
                }

                ReadInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, ref p1960Value);

                while (p1960Value != "0")
                {
                    Thread.Sleep(1000);
                    if (!ReadInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, ref p1960Value))
                        throw new Exception("无法读取参数p1960");
                }
                Thread.Sleep(2000);

                r2DriveParameter = parameterComposition.Find("r2131");
                if (Convert.ToInt16(r2DriveParameter.Value.ToString()) > 0)
                {
                    MessageBox.Show("由于当前" + device.Items[driveobjectno].Name + "没有通过辨识,程序将退出调试过程，请仔细检查故障原因并处理");
                    MotorModuleDriveObjectParameterRestrore(device, driveobjectno, motormoduleParameterArray);
                    if (infeedexist == true)
                    {
                        InfeedDriveObjectParameterRestore(device, infeedParameterArray);
                    }
                    return false;
                }
                else
                {
                    MotorModuleDriveObjectParameterRestrore(device, driveobjectno, motormoduleParameterArray);
                    if (infeedexist == true)
                    {
                        InfeedDriveObjectParameterRestore(device, infeedParameterArray);
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("无法完成" + device.Items[driveobjectno].Name + "动态辨识的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                MotorModuleDriveObjectParameterRestrore(device, driveobjectno, motormoduleParameterArray);
                if (infeedexist == true)
                {
                    InfeedDriveObjectParameterRestore(device, infeedParameterArray);
                }
                return false;
            }
            return true;

        }

        /// <summary>
        /// Sets the IP on the interface's first node, then creates and connects a subnet named
        /// Subnet and returns it; any failing step shows a message and returns null.
        /// </summary>
        public static Subnet CreateDriveDeviceNetworkAtrribute(Device device, string IPAddress, string Subnet)
        {
            NetworkInterface networkinterface;
            DeviceItem driveinterface;
            string strg120_type = "System:Device.G120C-2";
            if (device.TypeIdentifier == strg120_type)
            {
                // The interface is the second sub-item of item 1 on a G120C-2 and the first
                // sub-item on other devices.
                driveinterface = device.DeviceItems[1].DeviceItems[1];
            }
            else
            {
                driveinterface = device.DeviceItems[1].DeviceItems[0];
            }

            Siemens.Engineering.HW.Subnet devicesubnet = null;

            try
            {
                networkinterface = driveinterface.GetService<NetworkInterface>();//网卡属性是network 如果没有networkinterface属性，会报错
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获得网络接口的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return devicesubnet;
            }


            try
            {
                // The address is set before the subnet is created.
                networkinterface.Nodes.First().SetAttribute("Address", IPAddress);//设定IP地址
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法创建 IP 地址的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return devicesubnet;
            }

            try
            {
                devicesubnet = networkinterface.Nodes.First().CreateAndConnectToSubnet(Subnet); //创建子网路

            }
            catch (Exception ex)
            {
                MessageBox.Show("无法创建子网路的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return devicesubnet;
            }

            return devicesubnet;


        }

        /// <summary>
        /// Takes the device's drive system offline; errors are shown, not thrown.
        /// </summary>
        public static void OfflineDriveDevice(Device device)
        {
            try
            {
                DeviceItem driveSystem = device.Items[0].Items[0];

                // Invoke online provider for the drive system

                OnlineProvider driveOnlineProvider = driveSystem.GetService<OnlineProvider>();

                driveOnlineProvider.GoOffline();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法离线传动设备的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

            }

        }

        /// <summary>
        /// Creates a master copy of device in the project library, then adds intCopyDeviceNo
        /// devices from it to the project, stopping at the first failed copy. Each call adds a new
        /// master copy. The new devices are not returned; callers find them by position in
        /// MyProject.Devices.
        /// </summary>
        public static void CopyOfDevice(Device device, int intCopyDeviceNo)
        {
            MasterCopy mastercopy = null;
            try
            {
                IMasterCopySource imastercopySource = (IMasterCopySource)device;
                mastercopy = ((MasterCopyFolder)MyProject.ProjectLibrary.MasterCopyFolder).MasterCopies.Create(imastercopySource);
                if (mastercopy == null)
                {
                    MessageBox.Show("mastercopy 为空", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("创建 mastercopy 无法成功的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                MessageBox.Show("hello" + intCopyDeviceNo.ToString());
                return;

            }
            Device[] NewDeviceArray = new Device[intCopyDeviceNo];

            for (int i = 0; i < intCopyDeviceNo; i++)
            {
                try
                {
                    // Each copy is a new project device appended after the existing ones.
                    NewDeviceArray[i] = MyProject.Devices.CreateFrom(mastercopy);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("拷贝设备无法成功的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    break;
                }

            }
        }

        /// <summary>
        /// Fills strIPAddress: entry 0 is IPAddress, and entry i for 1 &lt;= i &lt; DeviceNo keeps
        /// the text up to the third dot and adds i to the last part. Example: "w.x.y.10" with
        /// DeviceNo 3 gives "w.x.y.11" and "w.x.y.12". The sum is not limited, so a last part of
        /// 255 plus 1 gives 256, and DeviceNo above 200 throws IndexOutOfRangeException.
        /// </summary>
        public static void CreateIPAddressArray(int DeviceNo, string IPAddress)
        {
            strIPAddress[0] = IPAddress;
            for (int i = 1; i < DeviceNo; i++)
            {
                int intLabel = 0;
                int length = strIPAddress[0].Length;
                String strEndNo = "";
                String strStartNo = "";

                for (int j = 0; j < length; j++)
                {
                    // Counts dots; at the third one the prefix and the last part are taken.
                    if (strIPAddress[0].Substring(j, 1) == ".")
                    {
                        intLabel++;
                    }
                    if (intLabel == 3)
                    {
                        strEndNo = strIPAddress[0].Substring(j + 1, length - j - 1);
                        strStartNo = strIPAddress[0].Substring(0, j + 1);

                        break;
                    }

                }
                // Int16 conversion throws for a non-numeric last part, or for an address with
                // fewer than three dots, which leaves the last part empty.
                intLabel = Convert.ToInt16(strEndNo);
                intLabel = intLabel + i;

                strIPAddress[i] = strStartNo + Convert.ToString(intLabel);


            }


        }

        /// <summary>
        /// Same interface choice as CreateDriveDeviceNetworkAtrribute, but connects to an existing
        /// subnet object instead of creating one, so every copy joins the source's subnet.
        /// </summary>
        public static void SetDriveDeviceNetworkAtrribute(Device device, string IPAddress, Subnet Subnet01)
        {
            NetworkInterface networkinterface;
            DeviceItem driveinterface;
            string strg120_type = "System:Device.G120C-2";
            if (device.TypeIdentifier == strg120_type)
            {
                driveinterface = device.DeviceItems[1].DeviceItems[1];
            }
            else
            {
                driveinterface = device.DeviceItems[1].DeviceItems[0];
            }
            try
            {
                networkinterface = driveinterface.GetService<NetworkInterface>();//获得设备网卡
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获得网络接口的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            try
            {
                networkinterface.Nodes.First().SetAttribute("Address", IPAddress);//设定IP地址
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法设置 IP 地址的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            try
            {
                networkinterface.Nodes.First().ConnectToSubnet(Subnet01);//连接子网路

            }
            catch (Exception ex)
            {
                MessageBox.Show("无法连接子网路的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
        }

        /// <summary>
        /// Reads the Address attribute of the interface's first node; null after a message on
        /// failure.
        /// </summary>
        public static string GetDriveDeviceIPAddress(Device device)
        {
            NetworkInterface networkinterface;
            DeviceItem driveinterface;
            string strg120_type = "System:Device.G120C-2";
            if (device.TypeIdentifier == strg120_type)
            {
                driveinterface = device.DeviceItems[1].DeviceItems[1];
            }
            else
            {
                driveinterface = device.DeviceItems[1].DeviceItems[0];
            }
            string strIPAddress;

            try
            {
                networkinterface = driveinterface.GetService<NetworkInterface>();//获得设备网卡
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获得网络接口的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }

            try
            {
                var TempVar = networkinterface.Nodes.First().GetAttribute("Address");
                strIPAddress = TempVar.ToString();//获得IP地址 
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法设置 IP 地址的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }

            return strIPAddress;
        }

        /// <summary>
        /// Returns the subnet the interface's first node is connected to. A node with no subnet
        /// throws on .Name, which is caught, so the result is null.
        /// </summary>
        public static Subnet GetDriveDeviceSubnet(Device device)
        {
            NetworkInterface networkinterface;
            DeviceItem driveinterface;
            string strg120_type = "System:Device.G120C-2";
            if (device.TypeIdentifier == strg120_type)
            {
                driveinterface = device.DeviceItems[1].DeviceItems[1];
            }
            else
            {
                driveinterface = device.DeviceItems[1].DeviceItems[0];
            }
            string networkName;

            Subnet theSubnet;
            try
            {
                networkinterface = driveinterface.GetService<NetworkInterface>();//获得设备网卡
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获得网络接口的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }

            try
            {
                networkName = networkinterface.Nodes.First().ConnectedSubnet.Name;//获得连接的subnetname
                theSubnet = networkinterface.Nodes.First().ConnectedSubnet;//获得连接的subnet

            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获取网络名称的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }

            return theSubnet;


        }

        /// <summary>
        /// Same lookup as GetDriveDeviceSubnet, returning only the subnet name.
        /// </summary>
        public static string strGetDriveDeviceSubnet(Device device)
        {
            NetworkInterface networkinterface;
            DeviceItem driveinterface;
            string strg120_type = "System:Device.G120C-2";
            if (device.TypeIdentifier == strg120_type)
            {
                driveinterface = device.DeviceItems[1].DeviceItems[1];
            }
            else
            {
                driveinterface = device.DeviceItems[1].DeviceItems[0];
            }
            string networkName;

            try
            {
                networkinterface = driveinterface.GetService<NetworkInterface>();//获得设备网卡
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获得网络接口的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }

            try
            {
                networkName = networkinterface.Nodes.First().ConnectedSubnet.Name;//获得连接的subnetname
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法获取网络名称的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }

            return networkName;


        }

        /// <summary>
        /// Exports the device to exportfilepath through the project's CAx service, writing a log
        /// file; errors are shown.
        /// </summary>
        public static void ExportDevice(Device device, FileInfo exportfilepath, FileInfo logfilepath)
        {
            CaxProvider cax = MyProject.GetService<CaxProvider>();
            if (cax == null)
            {
                MessageBox.Show("无法创建导入/导出对象", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            else if (exportfilepath == null)
            {
                MessageBox.Show("无法创建导出文件");
            }
            else if (logfilepath == null)
            {
                MessageBox.Show("无法创建导出文件的 log 文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            else
            {
                try
                {
                    cax.Export(device, exportfilepath, logfilepath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("无法导出传动设备的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }


        }

        /// <summary>
        /// Imports an AML file through the project's CAx service with the MoveToParkingLot option;
        /// errors are shown.
        /// </summary>
        public static void ImportDevice(FileInfo importfilepath, FileInfo logfilepath)
        {
            CaxProvider cax = MyProject.GetService<CaxProvider>();
            if (cax == null)
            {
                MessageBox.Show("无法创建导入/导出对象", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            else if (importfilepath == null)
            {
                MessageBox.Show("无法创建导入文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            else if (logfilepath == null)
            {
                MessageBox.Show("无法创建导入文件的 log 文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            else
            {
                try
                {
                    cax.Import(importfilepath, logfilepath, CaxImportOptions.MoveToParkingLot);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("无法导入传动设备的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }


        }

        /// <summary>
        /// Save errors are shown, not thrown.
        /// </summary>
        public static void SaveProject(Project project)
        {
            try
            {
                project.Save();
            }//保存整个项目
            catch (Exception ex)
            {
                MessageBox.Show("项目无法保存的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        public static void CloseMyProject()
        {
            try
            {
                MyProject.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法关闭项目的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// True when ifName equals one of the four listed names exactly; once a match sets flag,
        /// allflag stays true.
        /// </summary>
        private static bool JudgeInterface(string ifName)
        {
            bool flag = false;
            bool allflag = false;
            List<string> SelectList = new List<string>();
            SelectList.Add("PROFINET ½Ó¿Ú_1");
            SelectList.Add("PROFINET ½Ó¿Ú");
            SelectList.Add("PROFINET interface_1");
            SelectList.Add("PROFINET interface");
            foreach (string item in SelectList)
            {
                if (ifName == item)
                {
                    flag = true;
                }
                allflag |= flag;
            }
            return allflag;
        }

        /// <summary>
        /// Download callback: prints each configuration message and ticks the
        /// StartDriveDownloadCheckConfiguration when it is offered; other configuration kinds are
        /// left as they come.
        /// </summary>
        public static void PreDownload(DownloadConfiguration configuration)
        {

            Console.WriteLine(configuration.Message);

            StartDriveDownloadCheckConfiguration newconfig = configuration as StartDriveDownloadCheckConfiguration;
            if (newconfig != null)
            {
                newconfig.Checked = true;
            }
        }

        public static void PostDownload(DownloadConfiguration configuration)
        {

            Console.WriteLine(configuration.Message);
        }

        /// <summary>
        /// Sets fixed required motor entries (304, 305, 307, 308, 310, 311 and 335) and optional
        /// entry 340 = 1 in the object's current motor configuration; entries 306 and 309 are left
        /// as they are. The return value is false on every path.
        /// </summary>
        public static Boolean SetDrvieObjectMotorConfiguration(Device device, int devicetype, int noofdriveobject)
        {

            DriveObject driveobject = CreateOfflineDriveObject(device, devicetype, noofdriveobject);

            MessageBox.Show(device.Items[2].Name);
            HardwareProjection hw = driveobject.GetService<DriveFunctionInterface>().HardwareProjection;

            MotorConfiguration mc = hw.GetCurrentMotorConfiguration(0);

            mc.RequiredConfigurationEntries.ToList().ForEach(ce =>
            {
                switch (ce.Number)
                {
                    case 304:
                        ce.Value = 380;
                        break;
                    case 305:
                        ce.Value = 200;
                        break;
                    case 307:
                        ce.Value = 100;
                        break;
                    case 308:
                        ce.Value = 0.85;
                        break;
                    case 310:
                        ce.Value = 50;
                        break;
                    case 311:
                        ce.Value = 1350;
                        break;
                    case 335:
                        ce.Value = 0;
                        break;
                    case 306://not needed when motor data identification is set to standstill measurement
                        break;
                    case 309://not needed when motor data identification is set to standstill measurement
                        break;
                }
            });

            mc.OptionalConfigurationEntries.ToList().ForEach(ce =>
            {
                switch (ce.Number)
                {
                    case 340:
                        ce.Value = 1;//selecte motor data identification: 0--none;1--standstill measurement 2--rotating measurement
                        break;
                }
            });
            Boolean motorConfiguration = false;
            return motorConfiguration;

        }

        /// <summary>
        /// Checks the text fields first: voltage "24V" or "5V", numeric pulses, "Unipolar" or
        /// "Bipolar", zero mark and speed inversion as one of two fixed texts, and numeric fine
        /// resolution. Each bad field shows its own message, and any of them returns false before
        /// the encoder is touched. Then an incremental rotary encoder is set on object set 1, its
        /// entries are filled by name and the configuration is projected; that result is returned.
        /// </summary>
        public static Boolean SetDrvieObjectEncoderConfiguration(SINAMICS_Drive g120_0, int typeofdriveobject, int noofdriveobject)
        {
            uint pulses_0 = 0;
            uint polar_0 = 0;
            uint zm_0 = 0;
            uint fineres_0 = 0;
            uint speedinvert_0 = 0;
            Boolean flag0 = true;
            DriveObject driveobject = CreateOfflineDriveObject(g120_0.MyDrive, typeofdriveobject, noofdriveobject);
            HardwareProjection drivemotorhw = driveobject.GetService<DriveFunctionInterface>().HardwareProjection;
            EncoderInterface encoderinterface = EncoderInterface.HTL_TTL_P24_N15_RS422;
            EncoderType encodertype = EncoderType.EncoderEvaluationwithABCTrack;
            uint voltage_24V = 0;
            uint voltage_5V = 0;

            // Example: "24V" sets p404.21 to 1 and p404.20 to 0.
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
                flag0 = false;
                MessageBox.Show("编码器供电电压参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            Boolean parseflag = uint.TryParse(g120_0.encoderPulses, out pulses_0);
            if (!parseflag)
            {
                flag0 = false;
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
                flag0 = false;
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
                flag0 = false;
                MessageBox.Show("编码器零脉冲参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            parseflag = uint.TryParse(g120_0.encoderFineRes, out fineres_0);
            if (!parseflag)
            {
                flag0 = false;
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
                flag0 = false;
                MessageBox.Show("编码器转速实际值取反参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }



            if (!flag0)
            {
                return false; //if CI parameter wrong, skip this function
            }
            else
            {
                try
                {
                    flag0 = drivemotorhw.SetEncoder(encoderinterface, encodertype, AbsoluteIncrementalFlag.Incremental, RotaryLinearFlag.Rotary, 1);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("无法设置编码器的属性：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return false;
                }


                EncoderConfiguration encodercf = drivemotorhw.GetCurrentEncoderConfiguration(1);//一台driveobject 的objectset 只有 0号，0号是motor,1号是encoder.0 ,

                // Entries are matched by name; the pulse count also goes into p425, so "2048" sets
                // both p408 and p425 to 2048.
                encodercf.RequiredConfigurationEntries.ToList().ForEach(ce =>
                {

                    switch (ce.Name)
                    {
                        case "p408":
                            ce.Value = pulses_0;//0-65535
                            break;
                        case "p405.0":
                            ce.Value = polar_0;
                            break;
                        case "p405.2":
                            ce.Value = 0;//normal
                            break;
                        case "p404.20":
                            ce.Value = voltage_5V;
                            break;
                        case "p404.21":
                            ce.Value = voltage_24V;
                            break;
                        case "p404.22":
                            ce.Value = 0;//3.3v can not set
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
                            ce.Value = 1;//1-4095
                            break;
                        case "p433":
                            ce.Value = 1;//1-4095
                            break;
                        case "p418":
                            ce.Value = fineres_0;
                            break;
                        case "p419":
                            ce.Value = 9;//refer to mlfb
                            break;
                        case "p410.0":
                            ce.Value = speedinvert_0;
                            break;
                        case "p410.1":
                            ce.Value = 0;
                            break;

                    }
                });

                flag0 = drivemotorhw.ProjectEncoderConfiguration(encodercf, 1);


                return flag0;

            }



        }

        /// <summary>
        /// Gets the domain functions through the online object at driveobjectno and copies RAM to
        /// ROM for all drive objects of the device, so each call covers the whole device.
        /// </summary>
        public static void OnlineDriveObjectCopyRamToRom(Device device, int driveobjectno)
        {
            OnlineDriveObject motormodule1 = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveDomainFunctions driveDomainFunctions = motormodule1.GetService<OnlineDriveFunctionInterface>().DriveDomainFunctions;
            try
            {
                driveDomainFunctions.PerformRAMtoROMCopyAllDriveObject();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法执行 CopyRamtoRom 的原因：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

            }

        }

        /// <summary>
        /// Ensures the device list exists in the root folder: creates the folder and copies the
        /// template from tpDir when the folder is missing, or copies the file when only the file is
        /// missing. The first branch copies into the static rootPath; callers pass rootPath as
        /// rtPath, so both branches target the same file. An existing list is never overwritten.
        /// </summary>
        public static void checkforFile(string rtPath, string tpDir)
        {
            if (!Directory.Exists(rtPath))
            {
                //文件夹不存在就创建文件夹这个文件夹
                Directory.CreateDirectory(rtPath);
                //目标文件的完整路径
                string S120parafilename = "S120_Device_List.xlsx";
                string destfilepath = tpDir;
                string rootpath = rootPath;
                string sourceFileName = Path.Combine(destfilepath, S120parafilename);
                string destFileName = Path.Combine(rootpath, S120parafilename);
                File.Copy(sourceFileName, destFileName);
            }
            else
            {
                if (!File.Exists("C:\\Siemens Drive" + "\\" + "S120_Device_List.xlsx"))
                {
                    string S120parafilename = "S120_Device_List.xlsx";
                    string destfilepath = tpDir;
                    string rootpath = rtPath;
                    string sourceFileName = Path.Combine(destfilepath, S120parafilename);
                    string destFileName = Path.Combine(rootpath, S120parafilename);
                    File.Copy(sourceFileName, destFileName);

                }
            }
        }

        /// <summary>
        /// Uploads the station through the same PN/IE lookup as DownloadDriveDevice but without a
        /// catch, so a failed lookup or upload throws to the caller.
        /// </summary>
        public static void UpLoadDriveDevice(Device device, string IPAddress, string Subnet)
        {
            // Configure the connection between the PC and the drive system
            DeviceItem drivesystem = device.Items[0].Items[0];

            StationUploadProvider driveUploadProvider = drivesystem.GetService<StationUploadProvider>();

            // Configure the connection method
            UploadConfigurationDelegate delegatePreDriveUpLoad = new UploadConfigurationDelegate(PreUpload);

            ConnectionConfiguration configuration = null;

            configuration = driveUploadProvider.Configuration;
            ConfigurationMode mode = configuration.Modes.Find("PN/IE");
            ConfigurationPcInterface pcInterface = mode.PcInterfaces[0];
            ConfigurationSubnet subNet1 = pcInterface.Subnets.Find(Subnet);
            ConfigurationAddress addres1s = subNet1.Addresses.Find(IPAddress);

            driveUploadProvider.StationUpload(addres1s, delegatePreDriveUpLoad);

        }

        /// <summary>
        /// Upload pre-operation
        /// </summary>
        /// <param name="configuration"></param>
        public static void PreUpload(Siemens.Engineering.Upload.Configurations.UploadConfiguration configuration)
        {

            Console.WriteLine(configuration.Message);
        }

        //Determine online and offline status for all plc devices in project
        public static void DetermineOnlineStateOfAllProjectDevices(Project project)
        {
            // Shows the name of each top-level item of each device that offers no
            // StationUploadProvider; nothing is returned.
            StationUploadProvider stationUploadProvider = null;


            foreach (Device item in project.Devices)
            {
                foreach (DeviceItem deviceItem in item.DeviceItems)
                {

                    stationUploadProvider = deviceItem.GetService<StationUploadProvider>();

                    if (stationUploadProvider == null)
                    {
                        MessageBox.Show(deviceItem.Name);
                    }
                }
            }

        }

        /// <summary>
        /// Same template check as at the start of the entry point.
        /// </summary>
        private static void Form1_Load(object sender, EventArgs e)
        {
            DirectoryInfo currentpath = Directory.GetParent(System.Environment.CurrentDirectory); //控件台在“程序”路径下，取上一级路径：应用程序文件夹
            checkforFile(rootPath, currentpath.FullName);

        }

        /// <summary>
        /// Maps the encoder code from the sheet to a catalog string. Plain 9999 selects the generic
        /// HTL_TTL entry, while 99991 to 99996 select the generic entry of the other families;
        /// unknown codes return null.
        /// </summary>
        public static string EncoderMLFBTransfer(string EncoderMLFB)
        {
            string str = null;

            switch (EncoderMLFB)
            {
                case "3001":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.3001";
                    break;

                case "3002":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.3002";
                    break;

                case "3003":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.3003";
                    break;

                case "3005":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.3005";
                    break;

                case "3006":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.3006";
                    break;

                case "3007":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.3007";
                    break;

                case "3008":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.3008";
                    break;

                case "3009":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.3009";
                    break;

                case "3011":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.3011";
                    break;

                case "3020":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.3020";
                    break;

                case "3109":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.3109";
                    break;

                case "9999":
                    str = @"XExxxxx - xxxxx - xxxx//HTL_TTL.9999";
                    break;

                case "2001":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2001";
                    break;

                case "2002":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2002";
                    break;

                case "2003":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2003";
                    break;

                case "2004":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2004";
                    break;

                case "2005":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2005";
                    break;

                case "2006":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2006";
                    break;

                case "2007":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2007";
                    break;

                case "2008":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2008";
                    break;

                case "2010":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2010";
                    break;

                case "2110":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2110";
                    break;

                case "2111":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2111";
                    break;

                case "2112":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.2112";
                    break;

                case "99996":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS.9999";
                    break;

                case "3081":
                    str = @"XExxxxx-xxxxx-xxxx//SSI.3081";
                    break;

                case "3082":
                    str = @"XExxxxx-xxxxx-xxxx//SSI.3082";
                    break;

                case "99995":
                    str = @"XExxxxx-xxxxx-xxxx//SSI.9999";
                    break;

                case "2081":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS_+_SSI.2081";
                    break;

                case "2082":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS_+_SSI.2082";
                    break;

                case "2083":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS_+_SSI.2083";
                    break;

                case "2084":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS_+_SSI.2084";
                    break;

                case "99994":
                    str = @"XExxxxx-xxxxx-xxxx//SIN_COS_+_SSI.9999";
                    break;

                case "3088":
                    str = @"XExxxxx-xxxxx-xxxx//HTL_TTL+SSI.3088";
                    break;

                case "3090":
                    str = @"XExxxxx-xxxxx-xxxx//HTL_TTL+SSI.3090";
                    break;

                case "99993":
                    str = @"XExxxxx-xxxxx-xxxx//HTL_TTL+SSI.9999";
                    break;

                case "2051":
                    str = @"XExxxxx-xxxxx-xxxx//EnDat_2.1.2051";
                    break;

                case "2052":
                    str = @"XExxxxx-xxxxx-xxxx//EnDat_2.1.2052";
                    break;

                case "2053":
                    str = @"XExxxxx-xxxxx-xxxx//EnDat_2.1.2053";
                    break;

                case "2054":
                    str = @"XExxxxx-xxxxx-xxxx//EnDat_2.1.2054";
                    break;

                case "2055":
                    str = @"XExxxxx-xxxxx-xxxx//EnDat_2.1.2055";
                    break;

                case "2151":
                    str = @"XExxxxx-xxxxx-xxxx//EnDat_2.1.2151";
                    break;

                case "99992":
                    str = @"XExxxxx-xxxxx-xxxx//EnDat_2.1.9999";
                    break;

                case "1001":
                    str = @"XExxxxx-xxxxx-xxxx//Resolver.1001";
                    break;

                case "1002":
                    str = @"XExxxxx-xxxxx-xxxx//Resolver.1002";
                    break;

                case "1003":
                    str = @"XExxxxx-xxxxx-xxxx//Resolver.1003";
                    break;

                case "1004":
                    str = @"XExxxxx-xxxxx-xxxx//Resolver.1004";
                    break;

                case "99991":
                    str = @"XExxxxx-xxxxx-xxxx//Resolver.9999";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Maps the user-defined motor code to a catalog string: 1, 2, 5 and 8 are supported, and
        /// any other code returns null.
        /// </summary>
        public static string UserDefinedMotorMLFB(string MotorType)
        {
            string str = null;

            switch (MotorType)
            {
                case "1":
                    str = @"XMxxxxx-xxxxx-xxxx//Motor data input-Induction motors";
                    break;

                case "2":
                    str = @"XMxxxxx-xxxxx-xxxx//Motor data input-Synchronous motors";
                    break;

                case "5":
                    str = @"XMxxxxx-xxxxx-xxxx//Motor data input-Separately excited synchronous motors";
                    break;

                case "8":
                    str = @"XMxxxxx-xxxxx-xxxx//Motor data input-Reluctance motors";
                    break;

            }
            return str;
        }

        /// <summary>
        /// Writes a float over S7: connects to rack 0, slot 0, and writes 4 bytes to the DB
        /// numbered like the parameter, at offset driveobjectno * 1024 + paraindex. Example: p304
        /// for drive object 3, index 0, goes to DB 304 at offset 3072. Returns true only when the
        /// write result is 0; a failed disconnect is shown but leaves the result unchanged.
        /// </summary>
        public Boolean WriteInverterParameterFloat(string deviceIpAddress, int driveobjectno, string parameternumber, int paraindex, float parametervalue)  //如转折点频率*10000(float)
        {
            int result;
            Boolean FlagResult = false;

            S7Client client = new S7Client();
            result = client.ConnectTo(deviceIpAddress, 0, 0);

            if (result != 0)
            {
                MessageBox.Show("没有连接到设备");
                return false;
            }
            else //connection to device succeed
            {
                S7MultiVar multiVar = new S7MultiVar(client);
                byte[] writeValue = new byte[4];

                // The value is stored in S7 byte order.
                S7.SetRealAt(writeValue, 0, parametervalue);

                int parameterNo = Convert.ToInt32(parameternumber);//parameterno

                multiVar.Add(S7Consts.S7AreaDB, 2, parameterNo, driveobjectno * 1024 + paraindex, 4, ref writeValue);
                result = multiVar.Write();

                String erroMsg = client.ErrorText(multiVar.Results[0]);

                if (multiVar.Results[0] == 0)
                {
                    FlagResult = true;
                }
                else
                {
                    FlagResult = false;
                }

                result = client.Disconnect();
                if (result != 0)
                {
                    MessageBox.Show("无法断开设备");
                }

                return FlagResult;

            }

        }

        /// <summary>
        /// Same addressing with a 2-byte integer; p1910 = 1 on drive object 3 writes 2 bytes to DB
        /// 1910 at offset 3072.
        /// </summary>
        public Boolean WriteInverterParameterInt(string deviceIpAddress, int driveobjectno, string parameternumber, int paraindex, short parametervalue)
        {
            int result;
            Boolean FlagResult = false;

            S7Client client = new S7Client();
            result = client.ConnectTo(deviceIpAddress, 0, 0);

            if (result != 0)
            {
                MessageBox.Show("没有连接到设备");
                return false;
            }
            else //connection to device succeed
            {
                S7MultiVar multiVar = new S7MultiVar(client);
                byte[] writeValue = new byte[2];

                S7.SetIntAt(writeValue, 0, parametervalue);

                int parameterNo = Convert.ToInt32(parameternumber);//parameterno

                multiVar.Add(S7Consts.S7AreaDB, 2, parameterNo, driveobjectno * 1024 + paraindex, 2, ref writeValue);
                result = multiVar.Write();

                String erroMsg = client.ErrorText(multiVar.Results[0]);

                if (multiVar.Results[0] == 0)
                {
                    FlagResult = true;
                }
                else
                {
                    FlagResult = false;
                }

                result = client.Disconnect();
                if (result != 0)
                {
                    MessageBox.Show("无法断开设备");
                }

                return FlagResult;

            }

        }

        /// <summary>
        /// Same addressing with a 4-byte unsigned value; 65536 is 1 shifted left by 16.
        /// </summary>
        public Boolean WriteInverterParameterBICO(string deviceIpAddress, int driveobjectno, string parameternumber, int paraindex, uint parametervalue)
        {
            int result;
            Boolean FlagResult = false;

            S7Client client = new S7Client();
            result = client.ConnectTo(deviceIpAddress, 0, 0);

            if (result != 0)
            {
                MessageBox.Show("没有连接到设备");
                return false;
            }
            else //connection to device succeed
            {
                S7MultiVar multiVar = new S7MultiVar(client);
                byte[] writeValue = new byte[4];

                S7.SetDWordAt(writeValue, 0, parametervalue);

                int parameterNo = Convert.ToInt32(parameternumber);//parameterno

                multiVar.Add(S7Consts.S7AreaDB, 2, parameterNo, driveobjectno * 1024 + paraindex, 4, ref writeValue);
                result = multiVar.Write();

                string erroMsg = client.ErrorText(multiVar.Results[0]);

                if (multiVar.Results[0] == 0)
                {
                    FlagResult = true;
                }
                else
                {
                    FlagResult = false;
                }

                result = client.Disconnect();
                if (result != 0)
                {
                    MessageBox.Show("无法断开设备");
                }

                return FlagResult;

            }

        }

        /// <summary>
        /// Reads 4 bytes at the same address and returns them as a signed 32-bit decimal string in
        /// ReadValue2, which is null whenever the result is false. RotateIdentificationDriveObject
        /// compares that text with "0".
        /// </summary>
        public Boolean ReadInverterParameterInt(string deviceIpAddress, int driveobjectno, string parameternumber, int paraindex, ref string ReadValue2)
        {
            int result;
            bool FlagResult = false;
            ReadValue2 = null;

            byte[] readValue = new byte[4];
            S7Client client = new S7Client();
            result = client.ConnectTo(deviceIpAddress, 0, 0);

            if (result != 0)
            {
                MessageBox.Show("没有连接到设备");
                return false;
            }
            else //connection to device succeed
            {
                S7MultiVar multiVar = new S7MultiVar(client);

                int parameterNo = Convert.ToInt32(parameternumber);//parameterno

                multiVar.Add(S7Consts.S7AreaDB, 2, parameterNo, driveobjectno * 1024 + paraindex, 4, ref readValue);
                result = multiVar.Read();

                string erroMsg = client.ErrorText(multiVar.Results[0]);

                if (multiVar.Results[0] == 0)
                {
                    // Read as a signed 32-bit value in S7 byte order and kept as decimal text.
                    ReadValue2 = S7.GetDIntAt(readValue, 0).ToString();
                    FlagResult = true;
                }
                else
                {
                    FlagResult = false;
                }

                result = client.Disconnect();
                if (result != 0)
                {
                    MessageBox.Show("无法断开设备");
                }

                return FlagResult;

            }

        }

        /// <summary>
        /// Writes user-defined nameplate data over S7 in a fixed order: p864 = 65536, p10 = 1,
        /// p304, p305, p307, p308, p310 and p311 as floats, p340 = 1, a 2 s wait, then p10 = 0.
        /// Each write opens its own connection. The flags are combined with non-short-circuit
        /// &amp;, so one failed write, say p305, makes the result false although the other writes
        /// still happened.
        /// </summary>
        public Boolean OnlineUserDefinedMotorData(string deviceIP, Device device, int driveobjectno, float P304, float P305, float P307, float P308, float P310, float P311)
        {
            OnlineDriveObject motormodule = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            int intp870 = 0;
            bool flagsendall = false;
            bool flag0 = WriteInverterParameterBICO(deviceIP, driveobjectno + 1, "864", 0, 65536);

            bool flag1 = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "10", 0, 1);
            bool flag2 = WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "304", 0, P304);
            bool flag3 = WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "305", 0, P305);
            bool flag4 = WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "307", 0, P307);
            bool flag5 = WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "308", 0, P308);
            bool flag6 = WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "310", 0, P310);
            bool flag7 = WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "311", 0, P311);
            bool flag8 = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "340", 0, 1);
            System.Threading.Thread.Sleep(2000);

            bool flag9 = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "10", 0, 0);

            flagsendall = flag0 & flag1 & flag2 & flag3 & flag4 & flag5 & flag6 & flag7 & flag8 & flag9;

            return flagsendall;


        }



    }


}
