/*
 * Configures and commissions a drive device in one run through the engineering API.
 * G130OneButtonTuning either builds a new project from fixed rows and columns of the device list
 * workbook or opens an existing project. For each device it then downloads, goes online, resets
 * faults, offers still and rotating identification, copies RAM to ROM and goes offline. Finally it
 * copies and addresses extra devices, exports AML files and saves. The helpers share the static
 * MyProject and projects fields, so CreateTiaPortalProject must run before OpenMyProject or
 * MyNewProject, and this state outlives a run. Online writes outside the API go through Sharp7 S7
 * data-block writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.Download;
using Siemens.Engineering.Online;
using Siemens.Engineering.Library;
using Siemens.Engineering.Library.MasterCopies;
using Siemens.Engineering.Download.Configurations;
using Siemens.Engineering.MC;
using Siemens.Engineering.Upload;
using Siemens.Engineering.Cax;
using Siemens.Engineering.MC.Drives;
using Siemens.Engineering.MC.Drives.DFI;
using Siemens.Engineering.HW.Features;
using Siemens.Engineering.Connection;
using HW = Siemens.Engineering.HW;



namespace InverterEdge
{
    class G130_Commissioning
    {
        /// <summary>
        /// The project every helper works on. OpenMyProject, MyNewProject or ConnectTIA set it, and
        /// a failed MyNewProject sets it to null, which makes G130OneButtonTuning return. Being
        /// static, it keeps the last project between runs.
        /// </summary>
        internal static Project MyProject = null;
        /// <summary>
        /// Projects composition of the TiaPortal started in CreateTiaPortalProject. OpenMyProject
        /// and MyNewProject call into it, so it must be set first; if it is still null, their own
        /// catch reports the exception and the project stays unset.
        /// </summary>
        private static ProjectComposition projects = null;
        /// <summary>
        /// Set only by ConnectTIA when it attaches to a running process. CreateTiaPortalProject
        /// keeps its new instance in a local instead, so this field says nothing about that
        /// session.
        /// </summary>
        private static TiaPortal MyTiaPortal;
        /// <summary>
        /// The single running process ConnectTIA attached to; it stays set after a later failed
        /// attempt.
        /// </summary>
        private static TiaPortalProcess _tiaProcess;
        private static string projectPath;
        /// <summary>
        /// Result of the last ConnectTIA call; every exit path of that method writes it before
        /// returning it.
        /// </summary>
        private static bool Connect_TIA_Enabled = false;
        /// <summary>
        /// Result of the most recent DownloadDriveDevice call in G130OneButtonTuning, for the
        /// source device or for a copy.
        /// </summary>
        private static bool Download_OK = false;
        /// <summary>
        /// Subnet object of the configured device. CreateDriveDeviceNetworkAtrribute creates it,
        /// GetDriveDeviceSubnet later replaces it with the connected subnet read back from the
        /// device, and SetDriveDeviceNetworkAtrribute hands it to each copy so all copies join that
        /// same object.
        /// </summary>
        private static Subnet subnet;

        /// <summary>
        /// Holds the copies made in one copy step, indexed from 0; a later copy step overwrites the
        /// start of the array. The 500 slots bound how many copies one device can get.
        /// </summary>
        private static Device[] deviceDrive = new Device[500];
        /// <summary>
        /// Per-device values from the sheet: [l, 0] is the device name and [l, 1] the device count
        /// text. G130OneButtonTuning fills row 0, and its copy loop stops at the first blank count.
        /// </summary>
        private static string[,] deviceInfo = new string[20, 20];
        /// <summary>
        /// Addresses for a device and its copies, built by CreateIPAddressArray. Slot 0 is the
        /// source address and slot i is the source with i added to the last part. The 200 slots cap
        /// the device count.
        /// </summary>
        internal static string[] strIPAddress = new string[200];
        private static string[] strDeviceName = new string[200];

        /// <summary>
        /// Working folder for the device list workbook, the new project folder and the exported AML
        /// and log files. The backup step in G130OneButtonTuning names the same folder with forward
        /// slashes.
        /// </summary>
        private static string rootPath = "C:\\Siemens Drive";






        /// <summary>
        /// dr_ok true builds a new project under rootPath from the workbook. dr_ok false opens
        /// OpenProjectpath and uses the device there. Both paths then download and commission every
        /// project device, copy devices (new project only), export AML files and save. Returns
        /// early, without saving, on any blank key cell or failed step that shows a message.
        /// </summary>
        public void G130OneButtonTuning(bool dr_ok, string OpenProjectpath)
        {
            // The workbook must sit at this fixed path. Every later table access uses fixed row
            // and column indices into this file, so changing its layout means changing those
            // indices here.
            string cuPMdataPath = rootPath + "\\G130_Device_List.xlsx";
            DataTable CUnPMdataTable = ReadAnySheetofExcelFile(cuPMdataPath, 1);

            DialogResult MessageBox_ret;
            // Chooses the branches below: true after creating a project, and false after opening
            // one whose first device passes the type check. The name does not limit what the flag
            // is used for.
            bool bl_Infeedexist = true;

            // The 200 slots of the parameter arrays match the 200-row limit of the parameter loops
            // below and of WriteOfflineDriveObjectParameter, which index up to 199.
            SINAMICS_Drive g130_0 = new SINAMICS_Drive(200);
            DirectoryInfo parentDir = System.IO.Directory.GetParent(System.Environment.CurrentDirectory);
            // Creates rootPath when missing and copies the workbook template from the parent of
            // the current directory when the workbook is absent; an existing workbook is never
            // overwritten.
            checkforFile(rootPath, parentDir.FullName);

            if (dr_ok == true)          // 创建新项目
            {
                // An existing project folder with the fixed name is moved aside, so MyNewProject
                // can create that name again. The move renames the whole folder in place under the
                // same root.
                if (System.IO.Directory.Exists(@"C:/Siemens Drive/01_G130_OneButton_Config_Commissioning")) //如果存在文件夹，则备份重命名目录
                {
                    DateTime thisTime;
                    thisTime = DateTime.Now;
                    // The parts are not zero-padded: a time of 9 h 5 min 3 s ends the name in
                    // _9_5_3. Year, month and day come first, in that order.
                    string strnewDirName = thisTime.Year.ToString() + "_" + thisTime.Month.ToString() + "_" + thisTime.Day.ToString() + "_" + thisTime.Hour.ToString() + "_" + thisTime.Minute.ToString() + "_" + thisTime.Second.ToString();
                    string newFilePath = @"C:/Siemens Drive/" + strnewDirName;
                    string oldFilePath = @"C:/Siemens Drive/01_G130_OneButton_Config_Commissioning";
                    System.IO.Directory.Move(oldFilePath, newFilePath);
                    string strMsg = "原项目: " + oldFilePath + " 已经备份至: " + newFilePath;
                    MessageBox.Show(strMsg, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }

                // Starts a new TiaPortal with its user interface and keeps its Projects, which
                // MyNewProject needs next. Each call starts a further instance.
                CreateTiaPortalProject();
                MyNewProject(rootPath);           // 创建新项目
                // MyNewProject shows its own message and sets MyProject to null on failure, so
                // this return is silent.
                if (MyProject == null)
                    return;
                bl_Infeedexist = true;
            }


            if (dr_ok == false)           //打开项目，将Drive组态到项目
            {

                CreateTiaPortalProject();

                // OpenMyProject returns false for an empty path or a failed open, and reports the
                // reason itself in the second case.
                if (OpenMyProject(OpenProjectpath))
                {
                    bl_Infeedexist = true;
                    if (MyProject.Devices.Count == 0)
                    {
                        MessageBox.Show("该项目中没有任何设备，请重新开始一键调试，并选择新建项目", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }

                    // Only Devices[0] is type-checked and used as the drive. A project whose first
                    // device has neither of the two type identifiers ends the run, even if later
                    // devices would match.
                    string[] CheckG130G150 = new string[] { "System:Device.G130", "System:Device.G150" };
                    string strDeviceType = MyProject.Devices[0].TypeIdentifier;
                    if (CheckG130G150.Contains(MyProject.Devices[0].TypeIdentifier))
                    {
                        g130_0.MyDrive = MyProject.Devices[0];
                        // Marks the open-project path: the hardware building below is skipped, and
                        // at the end every device in the project is exported.
                        bl_Infeedexist = false;
                    }
                    else
                    {
                        MessageBox.Show("G130/G150一键调试暂不支持除了G130、G150系列变频器以外的产品", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("没有打开任何项目，调试结束。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
            }

            // New-project configuration. The sheet is read from index 0, the first sheet, because
            // NPOI counts sheets from 0. Table row Rows[k] is sheet row k + 2, since the first
            // sheet row became the column names. Column 1 describes the control unit and TM31
            // modules, and column 3 describes the motor module.
            if (bl_Infeedexist == true)          //创建新项目部分
            {
                CUnPMdataTable = ReadAnySheetofExcelFile(cuPMdataPath, 0);
                g130_0.infeedexist = true;
                g130_0.motormoduleNo = 0;
                g130_0.tm31No = 0;
                // deviceType 1 makes CreateOfflineDriveObject use device.Items[driveobjectNo]
                // directly, so driveobjectNo is the drive object index from here on.
                g130_0.deviceType = 1;

                // An empty table means the sheet has only its header row, so nothing can be
                // configured.
                if (CUnPMdataTable.Rows.Count == 0)
                {
                    MessageBox.Show("配置表为空，请将软件安装路径下的驱动配置表G130_Device_List.xlsx复制到C:\\Siemens Drive文件夹，按照实际设备填写配置表，并重新开始一键调试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }

                string strDeviceNumber = null;
                // Column 1 layout: row 0 device name, 1 CU type, 2 device count, 3 subnet name, 4
                // address, 5 drive object name, 6 order number, 7 firmware, 8 telegram number, 9
                // send/receive lengths, 10 TM31 order number and 11 TM31 count.
                g130_0.deviceName = CUnPMdataTable.Rows[0][1].ToString();
                deviceInfo[0, 0] = g130_0.deviceName;
                strDeviceNumber = CUnPMdataTable.Rows[2][1].ToString();
                deviceInfo[0, 1] = strDeviceNumber;

                // Stops without a message when the name or count cell is blank. Cells that NPOI
                // left as DBNull read as empty strings through ToString, so they count as blank
                // here.
                if (deviceInfo[0, 0] == "" || deviceInfo[0, 1] == "")
                    return;



                // Convert.ToInt32 throws FormatException on text that is not a whole number.
                // Nothing here catches it, so the exception leaves G130OneButtonTuning.
                g130_0.deviceNumber = Convert.ToInt32(strDeviceNumber);
                g130_0.CUType = CUnPMdataTable.Rows[1][1].ToString();
                g130_0.subNet = CUnPMdataTable.Rows[3][1].ToString();
                g130_0.IPAddress = CUnPMdataTable.Rows[4][1].ToString();
                g130_0.DriveObjectName = CUnPMdataTable.Rows[5][1].ToString();
                g130_0.FWVersion = CUnPMdataTable.Rows[7][1].ToString();
                // Spaces are removed from the firmware text, as from the order number below, so
                // the catalogue key is built from compact parts.
                g130_0.FWVersion = g130_0.FWVersion.Replace(" ", "");
                g130_0.DriveOjectMLFB = CUnPMdataTable.Rows[6][1].ToString();
                g130_0.DriveOjectMLFB = g130_0.DriveOjectMLFB.Replace(" ", "");
                // The catalogue key joins order number, firmware and CU type with '/'. For
                // example, cells "AB 12", "V 5" and "CU1" give "AB12/V5/CU1", because the CU type
                // keeps its spaces.
                string strDriveObjectMLFB = g130_0.DriveOjectMLFB + "/" + g130_0.FWVersion + "/" + g130_0.CUType;
                g130_0.standardTelegram = Convert.ToInt32(CUnPMdataTable.Rows[8][1].ToString());
                g130_0.TelegramLength = CUnPMdataTable.Rows[9][1].ToString();

                // Splits the send/receive cell at the first '/'. "10/12" gives IndexOf 2, so send
                // is "10", and receive is the substring from 3 with length 5 − 2 − 1 = 2, so "12".
                // A cell without '/' makes Substring throw, and a value above 32767 makes ToInt16
                // throw.
                int intSendTelegram = System.Convert.ToInt16(g130_0.TelegramLength.Substring(0, g130_0.TelegramLength.IndexOf("/")));
                int intReceiveTelegram = System.Convert.ToInt16(g130_0.TelegramLength.Substring(g130_0.TelegramLength.IndexOf("/") + 1, g130_0.TelegramLength.Length - g130_0.TelegramLength.IndexOf("/") - 1));

                // Any order number of at most one character counts as blank and ends the run
                // without a message; the space and empty-string tests are covered by the length
                // test.
                if ((g130_0.DriveOjectMLFB == " ") || (g130_0.DriveOjectMLFB == "") || (g130_0.DriveOjectMLFB.Length <= 1))
                    return;

                //序号1-1 处理功率模块
                g130_0.MyDrive = MyProject.Devices.CreateWithItem("OrderNumber:" + strDriveObjectMLFB, g130_0.deviceName, null);
                // Items[0] is the control unit drive object that driveobjectNo 0 addresses below.
                // Renaming it gives that drive object the sheet's row-5 name.
                g130_0.MyDrive.Items[0].Name = g130_0.DriveObjectName;
                // Sets the address on the interface's first node and creates the named subnet. It
                // returns null after a message on any failure, and the run continues either way.
                subnet = CreateDriveDeviceNetworkAtrribute(g130_0.MyDrive, g130_0.IPAddress, g130_0.subNet);

                //序号1-2 处理控制模块
                g130_0.driveobjectNo = 0;
                // driveobjectNo 0 with deviceType 1 targets device.Items[0], so this sets the
                // control unit's main telegram from row 8 and the row-9 lengths.
                CreateMainTelegram(g130_0.MyDrive, g130_0.standardTelegram, intSendTelegram, intReceiveTelegram, g130_0.deviceType, g130_0.driveobjectNo);

                // When the sheet asks for 999, the control unit gets 999 applied a second time.
                if (g130_0.standardTelegram == 999)
                {
                    CreateMainTelegram(g130_0.MyDrive, 999, intSendTelegram, intReceiveTelegram, g130_0.deviceType, g130_0.driveobjectNo);                // 插入西门子报文减少报错
                }

                //序号1-3 处理电机模块
                for (int n = 1; n <= 1; n++)
                {
                    // The surrounding loop runs once with n = 1, and n only appears in messages.
                    // Column 3 layout: row 0 name, 1 order number, 2 control type, 3 motor order
                    // number, 4 encoder code, 5 telegram, 6 lengths, and rows 18 to 24 custom
                    // motor data.
                    g130_0.DriveOjectMLFB = CUnPMdataTable.Rows[1][3].ToString();
                    g130_0.DriveOjectMLFB = g130_0.DriveOjectMLFB.Replace(" ", "");

                    // When the first '7' sits at index 4, index 4 becomes '3', so "ABCD7EF"
                    // becomes "ABCD3EF". A '7' earlier in the string keeps IndexOf from reaching
                    // index 4, and then the text stays as typed.
                    if (g130_0.DriveOjectMLFB.IndexOf("7") == 4)            //特殊处理客户填写3的变换为7的情况
                    {
                        g130_0.DriveOjectMLFB = g130_0.DriveOjectMLFB.Substring(0, 4) + "3" + g130_0.DriveOjectMLFB.Substring(5, g130_0.DriveOjectMLFB.Length - 5);

                    }
                    // Breaking here leaves motormoduleNo at 0. No motor module parameters are then
                    // written later, and the first TM31 object becomes Items[1].
                    if ((g130_0.DriveOjectMLFB == " ") || (g130_0.DriveOjectMLFB == "") || (g130_0.DriveOjectMLFB.Length <= 1))
                        break;

                    try
                    {
                        // Six exact order numbers are swapped for catalogue keys; anything else is
                        // plugged as typed.
                        g130_0.DriveOjectMLFB = PowerMoudleMLFBTransfer(g130_0.DriveOjectMLFB);
                        g130_0.MyDrive.PlugNew("OrderNumber:" + g130_0.DriveOjectMLFB, "MotorModule_0", 0xFFFF);
                        // The wiring uses fixed positions. The port under
                        // DeviceItems[2].DeviceItems[0].DeviceItems[0].DeviceItems[0] is joined to
                        // the port under DeviceItems[1].DeviceItems[2].DeviceItems[0]. TM31 number
                        // m later takes the next port, DeviceItems[1].DeviceItems[2].DeviceItems[1
                        // + m].
                        DeviceItem MotorModuleItem = g130_0.MyDrive.DeviceItems[1];
                        DeviceItem PowerModuleItem = g130_0.MyDrive.DeviceItems[2].DeviceItems[0].DeviceItems[0];
                        DeviceItem TM31Item = MotorModuleItem.DeviceItems[2];
                        var MotorModuleNetworkPort = PowerModuleItem.DeviceItems[0].GetService<NetworkPort>();
                        var TM31NetworkPort = TM31Item.DeviceItems[0].GetService<NetworkPort>();
                        TM31NetworkPort.ConnectToPort(MotorModuleNetworkPort);
                    }
                    catch (System.Exception eITEx)
                    {
                        // A failure here only shows the reason, and the run continues with the
                        // motor module steps below.
                        MessageBox.Show("无法创建G130/G150变频器的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }

                    //序号1-4
                    g130_0.motormoduleNo++;
                    // motormoduleNo was raised just above even when plugging failed, because the
                    // increment sits outside the try.
                    g130_0.DriveObjectName = CUnPMdataTable.Rows[0][3].ToString();
                    g130_0.driveobjectType = CUnPMdataTable.Rows[2][3].ToString();
                    g130_0.motorMLFB = CUnPMdataTable.Rows[3][3].ToString();
                    string strEncoderMLFB = CUnPMdataTable.Rows[4][3].ToString();
                    // Unknown or blank encoder codes give null, and a null code skips the encoder
                    // plug further down.
                    g130_0.encoderMLFB = EncoderMLFBTransfer(strEncoderMLFB);     //编码器订货号转化
                    // The motor module telegram and lengths parse like the control unit's, with
                    // the same exceptions on bad or slash-less cells.
                    g130_0.standardTelegram = Convert.ToInt32(CUnPMdataTable.Rows[5][3].ToString());
                    g130_0.TelegramLength = CUnPMdataTable.Rows[6][3].ToString();
                    intSendTelegram = System.Convert.ToInt16(g130_0.TelegramLength.Substring(0, g130_0.TelegramLength.IndexOf("/")));
                    intReceiveTelegram = System.Convert.ToInt16(g130_0.TelegramLength.Substring(g130_0.TelegramLength.IndexOf("/") + 1, g130_0.TelegramLength.Length - g130_0.TelegramLength.IndexOf("/") - 1));


                    // driveobjectNo becomes 1, so the motor module is addressed as Items[1] for
                    // its name, type, telegram and motor.
                    g130_0.driveobjectNo++;
                    g130_0.MyDrive.Items[g130_0.driveobjectNo].Name = g130_0.DriveObjectName;
                    int intDriveObjectCounter = g130_0.MyDrive.Items[g130_0.driveobjectNo].Items.Count;


                    //核查驱动实际类型和控制类型，要求一致
                    if (g130_0.driveobjectType == "Vector")
                    {
                        // Only the exact text "Vector" triggers the change, compared
                        // case-sensitively. The result is whatever ChangeDriveObjectType returned,
                        // and false ends the run after a message.
                        g130_0.Ischangedriveobjecttype = ChangeDriveObjectTypetoVector(g130_0.MyDrive, g130_0.deviceType, g130_0.driveobjectNo);
                        if (g130_0.Ischangedriveobjecttype == false)
                        {
                            MessageBox.Show("逆变器控制类型输入错误，请修改控制类型并重新开始开始一键调试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            return;
                        }
                    }

                    intDriveObjectCounter = g130_0.MyDrive.Items[g130_0.driveobjectNo].Items.Count;     //CU为一，编码器模块会增加一个
                    // Sets the main telegram of Items[1] from the column-3 telegram cell, as for
                    // the control unit.
                    CreateMainTelegram(g130_0.MyDrive, g130_0.standardTelegram, intSendTelegram, intReceiveTelegram, g130_0.deviceType, g130_0.driveobjectNo);           // 插入用户报文

                    if (g130_0.standardTelegram == 999)
                    {
                        CreateMainTelegram(g130_0.MyDrive, 999, intSendTelegram, intReceiveTelegram, g130_0.deviceType, g130_0.driveobjectNo);                // 插入西门子报文减少报错
                    }
                    intDriveObjectCounter = g130_0.MyDrive.Items[g130_0.driveobjectNo].Items.Count;


                    string strMotorMLFB = CUnPMdataTable.Rows[18][3].ToString();

                    // Any row-3 value other than an empty string or a single space takes the
                    // catalogue motor path. Otherwise the custom motor code in row 18 is tried.
                    if (g130_0.motorMLFB != "" && (g130_0.motorMLFB != " " || g130_0.motorMLFB.Length > 1))
                    {
                        try  //西门子标准电机
                        {
                            g130_0.MyDrive.Items[g130_0.driveobjectNo].PlugNew("OrderNumber:" + g130_0.motorMLFB, "Motor_01", 0xFFFF);
                        }
                        catch (System.Exception eIEx)
                        {
                            MessageBox.Show("无法创建逆变单元" + Convert.ToString(n) + "电机的原因：" + eIEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                        }
                    }
                    else if (CUnPMdataTable.Rows[18][3].ToString() != "") //非西门子标准电机
                    {
                        // Row 18 holds a code "1", "2", "5" or "8". Any other code leaves
                        // motorMLFB null, and string concatenation then passes only the
                        // "OrderNumber:" prefix to PlugNew.
                        g130_0.motorMLFB = UserDefinedMotorMLFB(CUnPMdataTable.Rows[18][3].ToString());        //工程组态用的自建电机订货号
                        // Rows 19 to 24 are voltage, current, power, power factor, frequency and
                        // speed. They parse with the current culture and sit outside the try, so a
                        // non-numeric cell throws out of the whole method.
                        g130_0.motorVoltage = Convert.ToSingle(CUnPMdataTable.Rows[19][3].ToString());
                        g130_0.motorCurrent = Convert.ToSingle(CUnPMdataTable.Rows[20][3].ToString());
                        g130_0.motorPower = Convert.ToSingle(CUnPMdataTable.Rows[21][3].ToString());
                        g130_0.motorPF = Convert.ToSingle(CUnPMdataTable.Rows[22][3].ToString());
                        g130_0.motorFrequency = Convert.ToSingle(CUnPMdataTable.Rows[23][3].ToString());
                        g130_0.motorSpeed = Convert.ToSingle(CUnPMdataTable.Rows[24][3].ToString());

                        try
                        {
                            // The custom motor is plugged under DeviceItems[2] and configured
                            // there, while catalogue motors are plugged under
                            // Items[driveobjectNo].
                            DeviceItem mtModuleItem = g130_0.MyDrive.DeviceItems[2];
                            mtModuleItem.PlugNew("OrderNumber:" + g130_0.motorMLFB, "Motor_01", 0xFFFF); //非西门子标准电机
                            // False means the motor configuration had no entries, threw or was
                            // rejected by ProjectMotorConfiguration; the run stops after a
                            // message.
                            if (!S120ProjectMotorConfigurationTestWithName_ServoInductionMotor(mtModuleItem, g130_0))
                            {
                                MessageBox.Show("自定义电机配置错误，请修改配置参数并重新开始一键调试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                return;
                            }

                        }
                        catch (System.Exception eIEx)
                        {
                            MessageBox.Show("无法创建逆变单元" + Convert.ToString(n) + "电机的原因：" + eIEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                    }

                    intDriveObjectCounter = g130_0.MyDrive.Items[g130_0.driveobjectNo].Items.Count;


                    // A null code from EncoderMLFBTransfer skips the plug. Every mapped key is
                    // long, so any non-null code is tried.
                    if (g130_0.encoderMLFB != null && (g130_0.encoderMLFB != " " || g130_0.encoderMLFB.Length > 1))
                    {
                        try
                        {
                            g130_0.MyDrive.Items[g130_0.driveobjectNo].PlugNew("OrderNumber:" + g130_0.encoderMLFB, "Encoder_01", 0xFFFF);          //修改在伺服轴下面插入编码器模块               
                        }
                        catch (System.Exception eIEx)
                        {
                            MessageBox.Show("无法创建逆变单元" + Convert.ToString(n) + "编码器的原因：" + eIEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                    }


                }

                //插入TM31模块
                g130_0.DriveOjectMLFB = CUnPMdataTable.Rows[10][1].ToString();
                // Row 10 gives one order number used for every TM31 module and row 11 their count.
                // The count must be a whole number, or ToInt32 throws.
                g130_0.tm31No = Convert.ToInt32(CUnPMdataTable.Rows[11][1].ToString());

                // A count of 0 or less skips the loop.
                for (int m = 0; m < g130_0.tm31No; m++)
                {
                    g130_0.DriveOjectMLFB = g130_0.DriveOjectMLFB.Replace(" ", "");
                    // A blank order number ends the loop before any TM31 is plugged, whatever the
                    // count says.
                    if ((g130_0.DriveOjectMLFB == " ") || (g130_0.DriveOjectMLFB == "") || (g130_0.DriveOjectMLFB.Length <= 1))
                        break;

                    try
                    {
                        // Names come from column 1 at table rows 18, 33, 48 and so on
                        // (15·(m+1)+3). Each name heads a 15-row block whose parameters start one
                        // row lower.
                        g130_0.DriveObjectName = CUnPMdataTable.Rows[15 * (m + 1) + 3][1].ToString();
                        // Raised before PlugNew, so Items[driveobjectNo] is the new module. With
                        // one motor module, TM31 m lands at Items[2 + m].
                        g130_0.driveobjectNo = g130_0.driveobjectNo + 1;
                        // Plug names are "TM31_0" plus m + 1, so the first is "TM31_01" and the
                        // tenth "TM31_010".
                        g130_0.MyDrive.PlugNew("OrderNumber:" + g130_0.DriveOjectMLFB, "TM31_0" + Convert.ToString(m + 1), 0xFFFF);
                        g130_0.MyDrive.Items[g130_0.driveobjectNo].Name = g130_0.DriveObjectName;
                        DeviceItem CUTDriveItem01 = g130_0.MyDrive.DeviceItems[1];
                        // TM31 number m is assumed to sit at DeviceItems[2 + motormoduleNo + m],
                        // after the control unit and the motor module entries.
                        DeviceItem MMTDriveItem02 = g130_0.MyDrive.DeviceItems[2 + g130_0.motormoduleNo + m].DeviceItems[0].DeviceItems[0];
                        DeviceItem CUTDriveItem01TechDI = CUTDriveItem01.DeviceItems[2];        //6SL3344 TM31端子模块以太网侧
                        // Port index 1 + m follows index 0, which the motor module wiring above
                        // already used.
                        DeviceItem MMTDriveItem02TechDI = CUTDriveItem01TechDI.DeviceItems[1 + m];      //TM31连接的电机模块以太网侧

                        NetworkPort networkPort02 = MMTDriveItem02.DeviceItems[0].GetService<NetworkPort>();
                        NetworkPort networkPort02TechDI = MMTDriveItem02TechDI.GetService<NetworkPort>();

                        networkPort02TechDI.ConnectToPort(networkPort02);
                    }
                    catch (System.Exception eIEx)
                    {
                        // A failed module only shows a message. driveobjectNo was already raised,
                        // so the next module's index still counts this slot.
                        MessageBox.Show("无法创建TM31端子模块" + Convert.ToString(m + 1) + "的原因：" + eIEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                }


                // motormoduleNo is 0 or 1 here, so this runs at most once.
                for (int n = 1; n <= g130_0.motormoduleNo; n++)
                {
                    // Motor module parameters always go to Items[1]; the TM31 drive objects follow
                    // the motor modules.
                    g130_0.driveobjectNo = 1;
                    // Entries 0 and 1 are fixed: p10 = "0" is written first and p340[0] = "1"
                    // second, before the sheet's own parameters from index 2.
                    g130_0.parameterName[0] = "p10";
                    g130_0.parameterValue[0] = "0";
                    g130_0.parameterName[1] = "p340[0]";
                    g130_0.parameterValue[1] = "1";

                    // Motor module parameters sit in column 2 for names and column 3 for values. m
                    // = 2 maps to table row 25, since the row is m + 23.
                    for (int m = 2; m < 200; m++)
                    {
                        g130_0.parameterName[m] = CUnPMdataTable.Rows[m + 23][2].ToString();
                        g130_0.parameterName[m] = g130_0.parameterName[m].Trim();

                        // The empty name is stored before the break, so it ends
                        // WriteOfflineDriveObjectParameter's loop even where the array still holds
                        // a longer list from an earlier pass. Reading past the table's last row
                        // throws, so the sheet needs a blank name within its rows.
                        if ((g130_0.parameterName[m] == "" || g130_0.parameterName[m] == " ") || (g130_0.parameterName[m].Length <= 1))
                            break;

                        g130_0.parameterValue[m] = CUnPMdataTable.Rows[m + 23][3].ToString();
                        g130_0.parameterValue[m] = g130_0.parameterValue[m].Trim();
                    }

                    // deviceType 1 and driveobjectNo 1 send these writes to Items[1].
                    WriteOfflineDriveObjectParameter(g130_0.MyDrive, g130_0.parameterName, g130_0.parameterValue, g130_0.deviceType, g130_0.driveobjectNo);
                }


                //写入TM31模块参数

                // The count starts after the motor modules, so TM31 number n maps to
                // Items[motormoduleNo + n], as the TM31 modules were plugged.
                g130_0.driveobjectNo = g130_0.motormoduleNo;
                // With one motor module, TM31 number 1 gets Items[2], the same index it was
                // plugged at.
                for (int n = 1; n <= g130_0.tm31No; n++)
                {
                    g130_0.driveobjectNo = g130_0.driveobjectNo + 1;

                    for (int m = 0; m < 200; m++)
                    {
                        // TM31 n reads names from column 0 and values from column 1, starting at
                        // table row 15·n + 4. That is rows 19 onward for the first module and rows
                        // 34 onward for the second, just under their name rows 18 and 33.
                        g130_0.parameterName[m] = CUnPMdataTable.Rows[15 * n + 4 + m][0].ToString();
                        g130_0.parameterName[m] = g130_0.parameterName[m].Trim();

                        if ((g130_0.parameterName[m] == "" || g130_0.parameterName[m] == " ") || (g130_0.parameterName[m].Length <= 1))
                            break;

                        g130_0.parameterValue[m] = CUnPMdataTable.Rows[15 * n + 4 + m][1].ToString();
                        g130_0.parameterValue[m] = g130_0.parameterValue[m].Trim();
                    }
                    WriteOfflineDriveObjectParameter(g130_0.MyDrive, g130_0.parameterName, g130_0.parameterValue, g130_0.deviceType, g130_0.driveobjectNo);
                }
            }
            else                                         //打开项目部分
            {
                string strIPSel = null;
                // In the open-project path deviceNumber becomes 0, because Convert.ToInt32 of a
                // null string is 0. Address and subnet are read back from the existing device's
                // first network node.
                g130_0.deviceNumber = Convert.ToInt32(strIPSel);
                g130_0.IPAddress = GetDriveDeviceIPAddress(g130_0.MyDrive);
                subnet = GetDriveDeviceSubnet(g130_0.MyDrive);
                g130_0.subNet = strGetDriveDeviceSubnet(g130_0.MyDrive);
            }



            // Visits every device in the project, including all devices of an opened project. An
            // information box and an OK/Cancel question appear for each device.
            foreach (Device device01 in MyProject.Devices)
            {
                g130_0.MyDrive = device01;
                MessageBox.Show("请注意：对于G150柜机，柜门急停功能失效，如有需要，请在下载前手动配置");
                MessageBox_ret = MessageBox.Show("下载前请确认项目中的拓扑与实际拓扑是否一致，是否现在下载设备" + g130_0.MyDrive.Items[0].Items[0].Name, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                // Cancel skips only this device, and the loop moves to the next one.
                if (MessageBox_ret == DialogResult.OK)
                {
                    g130_0.IPAddress = GetDriveDeviceIPAddress(g130_0.MyDrive);
                    subnet = GetDriveDeviceSubnet(g130_0.MyDrive);
                    g130_0.subNet = strGetDriveDeviceSubnet(g130_0.MyDrive);
                    MessageBox.Show("在下载" + g130_0.MyDrive.Items[0].Items[0].Name + "前，请先给需要下载的 G130/G150 设备分配 IP 地址，并与配置文件一致。再根据实际的 Drive-CLiQ 拓扑结构调整配置的拓扑");


                    // The download finds its target by subnet name and address. False leaves the
                    // device loop, so later devices are not downloaded, though copying and export
                    // below still run.
                    Download_OK = DownloadDriveDevice(g130_0.MyDrive, g130_0.IPAddress, g130_0.subNet);
                    if (Download_OK == false)
                    {
                        MessageBox.Show("变频器参数下载失败，请检查后重试");
                        break;
                    }

                    // A failed go-online only shows a message, and the loop continues with the
                    // online reads.
                    OnlineDriveDevice(g130_0.MyDrive);

                    int itemid = 0;
                    int itemNumber = 0;

                    // itemNumber counts DeviceItems, and the loop below indexes Items from 1 to
                    // itemNumber − 2. With 5 device items it visits Items[1], Items[2] and
                    // Items[3].
                    foreach (DeviceItem devItem in g130_0.MyDrive.DeviceItems)  //统计具体的传动对象的个数
                    {
                        itemNumber++;
                    }

                    for (int i = 1 + itemid; i < itemNumber - 1; i++)
                    {
                        // OnlineDriveObjects[0] of each visited item is read without a guard, so a
                        // missing one throws out of the method.
                        OnlineDriveObject onlineDriveObject = device01.Items[i].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
                        DriveParameter onlineDriveObjectParameter = onlineDriveObject.Parameters.Find("r107");

                        // Only drive objects whose r107 reads 11 or 12 get the reset and
                        // identification steps. Every visited object still gets the RAM to ROM
                        // copy below.
                        if (onlineDriveObjectParameter.Value.ToString() == "11" || (onlineDriveObjectParameter.Value.ToString() == "12"))
                        {
                            // The S7 helpers take i + 1 where the engineering API uses Items[i],
                            // so object i = 2 is written as number 3. p2103 gets 0x10000, and
                            // after one second 0.
                            WriteInverterParameterBICO(g130_0.IPAddress, i + 1, "2103", 0, 0x10000);  //S200 自动尝试复位，这里尝试下
                            System.Threading.Thread.Sleep(1000);
                            WriteInverterParameterBICO(g130_0.IPAddress, i + 1, "2103", 0, 0);
                            // True means r2131 still reads above zero after
                            // CheckDriveObjectFault's own p2104[0] pulse, which takes about 4.5 s.
                            bool bl_driveready_fault = CheckDriveObjectFault(g130_0.MyDrive, i);                        //检查变量速驱动是否故障

                            if (bl_driveready_fault == true)
                            {
                                MessageBox.Show("由于当前" + g130_0.MyDrive.Items[i].Name + "的故障无法复位,程序将退出调试过程，请仔细检查故障原因并处理");
                                // break leaves only the drive-object loop; the device still goes
                                // offline, and the completion message follows.
                                break;
                            }

                            // The question appears twice, and only the answer to the second box is
                            // kept.
                            MessageBox_ret = MessageBox.Show("请确认是否对电机模块" + device01.Items[i].Name + "进行电机静态辨识。如电机为西门子标准电机，建议取消静态辨识", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            MessageBox_ret = MessageBox.Show("请确认是否对电机模块" + device01.Items[i].Name + "进行电机静态辨识。如电机为西门子标准电机，建议取消静态辨识", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            if (MessageBox_ret == DialogResult.OK)
                            {
                                // False from the still identification ends the drive-object loop,
                                // as a fault that cannot be reset does.
                                bool StillIdentificationDriveObject_ret = StillIdentificationDriveObject(g130_0.MyDrive, i);
                                if (StillIdentificationDriveObject_ret == false)
                                    break;
                            }

                            bl_driveready_fault = CheckDriveObjectFault(g130_0.MyDrive, i);                        //检查变量速驱动是否故障

                            if (bl_driveready_fault == true)
                            {
                                MessageBox.Show("由于当前" + g130_0.MyDrive.Items[i].Name + "的故障无法复位,程序将退出调试过程，请仔细检查故障原因并处理");
                                break;
                            }


                            MessageBox_ret = MessageBox.Show("请确认是否对电机模块" + device01.Items[i].Name + "进行电机动态辨识。", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            MessageBox_ret = MessageBox.Show("请确认是否对电机模块" + device01.Items[i].Name + "进行电机动态辨识。", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);     // 在工程组态阶段给用户一个选择机会，是否执行动态辨识，有时候主机和电机在两地，本程序无法操作设备启动
                            if (MessageBox_ret == DialogResult.OK)
                            {
                                // driveobjectType holds the sheet's control type in the
                                // new-project path but stays null after opening a project.
                                // RotateIdentificationDriveObject then takes its non-"Vector"
                                // branch.
                                bool RotateIdentificationDriveObject_ret = RotateIdentificationDriveObject(g130_0.MyDrive, i, g130_0.driveobjectType, g130_0.IPAddress);
                                if (RotateIdentificationDriveObject_ret == false)
                                    break;
                            }
                        }

                        // PerformRAMtoROMCopyAllDriveObject covers all drive objects, so this
                        // repeats the full copy for each visited i.
                        OnlineDriveObjectCopyRamToRom(g130_0.MyDrive, i);       //拷贝RAM到ROM 一定要在off模式下，否则会被轴控制字1的bit.2拷贝使能信号信号拉高
                    }


                    OfflineDriveDevice(g130_0.MyDrive);
                    MessageBox.Show(g130_0.MyDrive.Items[0].Items[0].Name + "的配置和调试已经基本完成，请上传项目。上传完成后再单击 确定 按钮", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }

            // Only a new project copies devices. The device count is taken before copying, so
            // copies added inside the loop are not visited by it.
            if (bl_Infeedexist == true)      // 新建项目需要拷贝多个驱动器；
            {
                int deviceNumberSel = 0;
                foreach (Device device00 in MyProject.Devices)
                {
                    deviceNumberSel++;
                }

                int deviceMaxid = deviceNumberSel;

                for (int l = 0; l < deviceNumberSel; l++)
                {
                    // deviceInfo[0, 1] is the device count cell from table row 2, column 1.
                    deviceInfo[l, 1] = deviceInfo[l, 1].Trim();

                    if (deviceInfo[l, 1] == "" || deviceInfo[l, 1] == " " || deviceInfo[l, 1] == null)
                        break;

                    g130_0.MyDrive = MyProject.Devices[l];

                    // A count of "1" means no copies, and the device is still exported below.
                    if (deviceInfo[l, 1] != "1")
                    {
                        // A count n makes n − 1 copies, so "3" gives two copies. ToInt16 throws on
                        // text that is not a small whole number.
                        g130_0.deviceNumber = Convert.ToInt16(deviceInfo[l, 1]);
                        MessageBox_ret = MessageBox.Show("请确定是否需要拷贝设备" + g130_0.MyDrive.Items[0].Items[0].Name, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        if (MessageBox_ret == DialogResult.OK)
                        {
                            // 复制设备
                            CopyOfDevice(g130_0.MyDrive, g130_0.deviceNumber - 1);



                            //  设置网络属性及IP地址
                            g130_0.IPAddress = GetDriveDeviceIPAddress(g130_0.MyDrive);
                            // The subnet object read back here is what each copy joins, and the
                            // address is the base for the copy addresses.
                            subnet = GetDriveDeviceSubnet(g130_0.MyDrive);
                            g130_0.subNet = strGetDriveDeviceSubnet(g130_0.MyDrive);
                            // With count 3 and source address a.b.c.10, strIPAddress becomes
                            // [a.b.c.10, a.b.c.11, a.b.c.12].
                            CreateIPAddressArray(g130_0.deviceNumber, g130_0.IPAddress);
                            // The copies are appended after the deviceMaxid devices that already
                            // exist, so Devices[i + deviceMaxid] is copy i. Copy i gets
                            // strIPAddress[i + 1] and joins the source device's subnet object.
                            for (int i = 0; i < g130_0.deviceNumber - 1; i++)
                            {
                                // With one existing device (deviceMaxid 1), copies 0 and 1 are
                                // Devices[1] and Devices[2], and they get strIPAddress[1] and [2].
                                deviceDrive[i] = MyProject.Devices[i + deviceMaxid];
                                SetDriveDeviceNetworkAtrribute(deviceDrive[i], strIPAddress[i + 1], subnet);
                            }
                            // Later loop passes would then look for their own copies after these.
                            deviceMaxid = deviceMaxid + g130_0.deviceNumber - 1;

                            // Download Device

                            for (int i = 0; i < g130_0.deviceNumber - 1; i++)
                            {
                                string strDeviceName = deviceDrive[i].Items[0].Items[0].Name;
                                // Cancel stops downloading the remaining copies. A failed download
                                // only shows the address and moves on to the next copy.
                                MessageBox_ret = MessageBox.Show("请确认是否要下载设备" + strDeviceName, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                if (MessageBox_ret == DialogResult.OK)
                                {

                                    Download_OK = DownloadDriveDevice(deviceDrive[i], strIPAddress[i + 1], g130_0.subNet);
                                    if (Download_OK == false)
                                    {
                                        MessageBox.Show("IP地址为" + strIPAddress[i + 1] + "的变频器参数下载失败");
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Export goes to rootPath as DeviceFile_<name>.aml with a matching .log, named
                    // from Items[0].Items[0]. Only the source device is exported here, not its
                    // copies.
                    FileInfo exportfile01 = new FileInfo(rootPath + "\\DeviceFile_" + g130_0.MyDrive.Items[0].Items[0].Name + ".aml");
                    FileInfo logfile01 = new FileInfo(rootPath + "\\DeviceFile_" + g130_0.MyDrive.Items[0].Items[0].Name + ".log");
                    ExportDevice(g130_0.MyDrive, exportfile01, logfile01);
                }


            }
            else          // 打开项目需要 逐一调用主机
            {
                int deviceNumberSel = 0;
                foreach (Device device00 in MyProject.Devices)
                {
                    deviceNumberSel++;
                }

                // Every device of the opened project is exported with the same file naming.
                for (int l = 0; l < deviceNumberSel; l++)
                {
                    g130_0.MyDrive = MyProject.Devices[l];
                    FileInfo exportfile01 = new FileInfo(rootPath + "\\DeviceFile_" + g130_0.MyDrive.Items[0].Items[0].Name + ".aml");
                    FileInfo logfile01 = new FileInfo(rootPath + "\\DeviceFile_" + g130_0.MyDrive.Items[0].Items[0].Name + ".log");
                    ExportDevice(g130_0.MyDrive, exportfile01, logfile01);
                }
            }


            // Saves once, at the end. Every earlier return leaves the project unsaved.
            SaveProject(MyProject);
            MessageBox.Show("SINAMICS G130/G150 自动组态与调试结束", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);


        }


        /// <summary>
        /// Starts a TiaPortal with its user interface and keeps only its Projects composition in
        /// the static field. The instance itself lives in a local, not in MyTiaPortal.
        /// </summary>
        public static void CreateTiaPortalProject()
        {
            TiaPortal MyTiaPortal = new TiaPortal(Siemens.Engineering.TiaPortalMode.WithUserInterface);
            projects = MyTiaPortal.Projects;
        }

        /// <summary>
        /// Opens the project file at projectPath into MyProject. An empty or null path returns
        /// false silently, and any open failure shows the reason and returns false with MyProject
        /// unchanged.
        /// </summary>
        public static bool OpenMyProject(string projectPath)
        {
            if (!String.IsNullOrEmpty(projectPath))
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(projectPath);
                    MyProject = projects.Open(fileInfo);
                    return true;
                }
                catch (System.Exception eITEx)
                {
                    MessageBox.Show("项目无法打开的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return false;

                }
            }
            return false;
        }

        /// <summary>
        /// Creates the project under dirInfo with a fixed name. On failure a message is shown,
        /// MyProject is null, and the caller ends the run.
        /// </summary>
        public static void MyNewProject(string dirInfo)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(dirInfo);

            try
            {
                // The folder gets the fixed name that G130OneButtonTuning moves aside first when
                // it already exists.
                MyProject = projects.Create(directoryInfo, "01_G130_OneButton_Config_Commissioning");
            }
            catch (System.Exception eITEx)
            {
                MyProject = null;
                MessageBox.Show("项目无法创建的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

            }
        }



        /// <summary>
        /// Connect to TIA Portal instances.
        /// </summary>
        public static bool ConnectTIA()
        {

            Connect_TIA_Enabled = false;

            var processes = TiaPortal.GetProcesses();

            // Attaches only when exactly one TiaPortal process runs and that process has an open
            // project, then takes Projects[0]. No process, several processes or no project each
            // show a message and return false.
            switch (processes.Count)
            {
                case 1:
                    _tiaProcess = processes[0];

                    // Attach keeps the attached session in MyTiaPortal for later use.
                    MyTiaPortal = _tiaProcess.Attach();
                    if (MyTiaPortal.Projects.Count > 0)
                    {
                        MyProject = MyTiaPortal.Projects[0];
                        Connect_TIA_Enabled = true;
                        break;
                    }

                    MessageBox.Show("没有发现 TIA Portal 项目");
                    Connect_TIA_Enabled = false;
                    return Connect_TIA_Enabled;
                case 0:

                    MessageBox.Show("没有发现正在运行的 TIA Portal 项目");
                    Connect_TIA_Enabled = false;
                    return Connect_TIA_Enabled;
                default:

                    MessageBox.Show("有超过一个的正在运行的 TIA Portal 项目");
                    Connect_TIA_Enabled = false;
                    return Connect_TIA_Enabled;
            }

            return Connect_TIA_Enabled;
        }



        /// <summary>
        /// Show all attributes of a device.
        /// </summary>
        public static void GetDeviceAttributes(HW.Device device)
        {
            // All attribute names are collected first, and their values are fetched in one
            // GetAttributes call. values[ii] pairs with myStrings[ii] by position, with one
            // message box per attribute.
            IList<string> myStrings = new List<string>();
            IList<EngineeringAttributeInfo> attributeInfos = device.GetAttributeInfos();
            foreach (EngineeringAttributeInfo attrInfo in attributeInfos)
            {
                string name = attrInfo.Name;
                myStrings.Add(name);
            }

            IList<object> values = device.GetAttributes(myStrings);
            for (int ii = 0; ii < attributeInfos.Count; ++ii)
            {
                MessageBox.Show(myStrings[ii] + ":" + values[ii]);
            }
        }



        /// <summary>
        /// Change drive object type of equipment
        /// </summary>
        public static bool ChangeDriveObjectTypetoVector(HW.Device device, int devicetype, int noofdriveobject)
        {
            // Uses the offline drive object chosen by devicetype and noofdriveobject. The vector
            // type is found by its display name in English or Chinese interface text, and the
            // result is whatever ChangeDriveObjectType returns.
            DriveObject driveObject = CreateOfflineDriveObject(device, devicetype, noofdriveobject);
            DriveObjectFunctions driveObjectFunctions = driveObject.GetService<DriveFunctionInterface>().DriveObjectFunctions;
            DriveObjectTypeHandler hdlDriveObjectType = driveObjectFunctions.DriveObjectTypeHandler;
            var possibletypes = hdlDriveObjectType.PossibleDriveObjectTypes;
            DriveObjectType driveobjecttypeservo = null;
            DriveObjectType driveobjecttypevector = null;

            // Names are matched exactly; interface text in another language matches none of the
            // four cases and leaves both types null.
            possibletypes.ToList().ForEach(delegate (DriveObjectType posstype)
            {
                var s = posstype.Name;

                switch (posstype.Name)
                {
                    case "High dynamic (servo)":
                        driveobjecttypeservo = posstype;
                        break;
                    case "高动态（伺服）":
                        driveobjecttypeservo = posstype;
                        break;
                    case "通用（矢量）":
                        driveobjecttypevector = posstype;
                        break;
                    case "Universal (vector)":
                        driveobjecttypevector = posstype;
                        break;
                    default:
                        break;
                }
            });

            bool objecttypeconverted = hdlDriveObjectType.ChangeDriveObjectType(driveobjecttypevector);
            return objecttypeconverted;
        }



        /// <summary>
        /// Check parameter in motor module for the static identification and rotation optimization
        /// </summary>
        public static bool CheckParameterforMotorModule(HW.Device device)
        {

            // Reads r107 of Items[1], and 10, 20 or 30 makes the result true. In either case each
            // of Items[2] to Items[itemNumber − 2] whose r107 is 11 or 12 gets p864 set: from bit
            // 0 of Items[1]'s r863 when true, else to 0.
            DriveObject driveObject = null;
            DriveParameterComposition allParameters;
            DriveParameter driveparametertobejudged;
            bool bl_powerModulePresent = false;

            // itemNumber counts DeviceItems and bounds the Items loops below, as in
            // G130OneButtonTuning.
            int itemNumber = 0;
            foreach (DeviceItem devItem in device.DeviceItems)  //统计具体的传动对象的个数
            {
                itemNumber++;
            }

            driveObject = device.Items[1].GetService<DriveObjectContainer>().DriveObjects[0];
            allParameters = driveObject.Parameters;
            driveparametertobejudged = allParameters.Find("r107");   //电机模块的整个组态方式值
            //判断通过电机模块通讯的功率模块是否存在
            if (driveparametertobejudged != null)
            {
                if ((driveparametertobejudged.Value.ToString() == "10") || (driveparametertobejudged.Value.ToString() == "20") || (driveparametertobejudged.Value.ToString() == "30"))
                {
                    bl_powerModulePresent = true;
                }
                else
                {
                    bl_powerModulePresent = false;
                }
            }

            if (bl_powerModulePresent == true)      //通过电机模块通讯
            {
                driveObject = device.Items[1].GetService<DriveObjectContainer>().DriveObjects[0];
                allParameters = driveObject.Parameters;
                DriveParameter onlineDriveObjectParameter = allParameters.Find("r863");  //电机模块通讯的功率模块使能状态



                for (int i = 2; i < itemNumber - 1; i++)       //将通过电机模块通讯的功率模块的旋转同步文件改写为电机抱闸位，防止刀片无法出电和无法实现静态测量的情况
                {
                    driveObject = device.Items[i].GetService<DriveObjectContainer>().DriveObjects[0];
                    allParameters = driveObject.Parameters;
                    driveparametertobejudged = allParameters.Find("r107");   //电机模块的整个组态方式值

                    // Drive objects without r107 are skipped.
                    if (driveparametertobejudged == null)
                        continue;

                    if ((driveparametertobejudged.Value.ToString() == "11") || (driveparametertobejudged.Value.ToString() == "12"))
                    {
                        driveparametertobejudged = allParameters.Find("p864");

                        if (driveparametertobejudged == null)
                        {
                            MessageBox.Show("无法找到 G130/G150 参数对象");
                        }
                        else
                        {
                            driveparametertobejudged.Value = onlineDriveObjectParameter.Bits[0];                // 赋值电机模块映射旋转同步功能
                        }
                    }
                }
            }
            else              //通过电机模块通讯
            {
                for (int i = 2; i < itemNumber - 1; i++)       //将通过电机模块通讯的功率模块的旋转同步文件改写为电机抱闸位，防止刀片无法出电和无法实现静态测量的情况
                {
                    driveObject = device.Items[i].GetService<DriveObjectContainer>().DriveObjects[0];
                    allParameters = driveObject.Parameters;
                    driveparametertobejudged = allParameters.Find("r107");   //电机模块的整个组态方式值

                    if (driveparametertobejudged == null)
                        continue;


                    if ((driveparametertobejudged.Value.ToString() == "11") || (driveparametertobejudged.Value.ToString() == "12"))
                    {
                        driveparametertobejudged = allParameters.Find("p864");

                        if (driveparametertobejudged == null)
                        {
                            MessageBox.Show("无法找到 G130/G150 参数对象");
                        }
                        else
                        {
                            driveparametertobejudged.Value = 0;                                                     //将通过电机模块通讯的功率模块的旋转同步文件改写为电机抱闸位，防止刀片无法出电和无法实现静态测量的情况
                        }
                    }
                }
            }
            return bl_powerModulePresent;
        }





        // <summary>
        // Figure out databacase excel
        // </summary>
        public static void UpdateDeviceListWithSizerFile(string rootpath)
        {
            // Reads the third sheet, index 2, of the parts list in rootpath. Table rows 2 and 3
            // are sheet rows 4 and 5, and the values come from column B for order numbers and
            // column E for the CU count. They are written to fixed cells of a device list
            // workbook.
            string sizerfilePath = rootpath + "\\Project1_Parts list.xlsx";
            string sheetnameforpmandcu = "Control cabinet";
            string strCUMLFB = null;
            string strPMMLFB = null;
            string strCUNumber = null;
            DataTable CUnPMdataTable = ReadAnySheetofExcelFile(sizerfilePath, 2);

            strCUMLFB = CUnPMdataTable.Rows[2][1].ToString();
            strCUNumber = CUnPMdataTable.Rows[2][4].ToString();
            strPMMLFB = CUnPMdataTable.Rows[3][1].ToString();

            string cuPMdataPath = rootpath + "\\G120_Device_List.xlsx";
            WriteAnySheetofExcel(cuPMdataPath, 1, strCUMLFB, strPMMLFB, strCUNumber);

        }


        /// <summary>
        /// Excel interop indices are one-based, unlike the NPOI reader. sheetIndex 1 is the first
        /// sheet, and Cells[4, 8] is row 4, column H. Excel quits also when a step throws, with
        /// alerts off, so a workbook still open is closed unsaved.
        /// </summary>
        public static void WriteAnySheetofExcel(string filePath, int sheetIndex, string CUMLFB, string PMMLFB, string CUNumber)
        {

            //创建应用程序变量
            Microsoft.Office.Interop.Excel.Application excelapp = new Microsoft.Office.Interop.Excel.Application();

            try
            {
                //打开一个工作簿，将其追加到当前工作簿。
                Microsoft.Office.Interop.Excel.Workbook workBook = excelapp.Workbooks.Open(filePath);
                // PMMLFB lands in J4 and CUNumber in E4 on the same sheet.
                Microsoft.Office.Interop.Excel.Worksheet sheet = (Microsoft.Office.Interop.Excel.Worksheet)workBook.Sheets[sheetIndex];
                sheet.Cells[4, 8] = CUMLFB;
                sheet.Cells[4, 10] = PMMLFB;
                sheet.Cells[4, 5] = CUNumber;

                //获取或设置一个值，该值指示此工作簿在关闭后是否应进行保存
                workBook.Save();
                sheet = null;
                //关闭此工作簿，可选择是否将其保存。
                workBook.Close();
                workBook = null;
            }
            finally
            {
                //退出应用程序
                excelapp.DisplayAlerts = false;
                excelapp.Quit();
                excelapp = null;
            }

        }

        /// <summary>
        /// The first row of the sheet becomes the column names, and every later row becomes a
        /// DataTable row of strings. Missing cells become "", and an empty row a row of blanks. The
        /// column count is fixed by the header row. A missing file or an extension other than .xls
        /// or .xlsx returns null, and any exception returns the table as far as it was filled.
        /// </summary>
        public static DataTable ReadAnySheetofExcelFile(string filePath, int sheetIndex)
        {
            NPOI.SS.UserModel.IWorkbook workbook = null;
            NPOI.SS.UserModel.ISheet sheet;
            DataTable dt = null;
            FileStream fileStream = null;
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                // An absent file leaves workbook null, so the method returns null without reading
                // anything.
                if (fileInfo.Exists)
                {
                    fileStream = fileInfo.OpenRead();
                    //XSSFWorkbook:是操作Excel2007后的版本，扩展名是.xlsx；
                    //HSSFWorkbook:是操作Excel2007的版本，扩展名是.xls。
                    switch (fileInfo.Extension)
                    {
                        case ".xls":
                            workbook = new NPOI.HSSF.UserModel.HSSFWorkbook(fileStream);
                            break;
                        case ".xlsx":
                            workbook = new NPOI.XSSF.UserModel.XSSFWorkbook(fileStream);
                            break;
                        default:
                            break;
                    }
                    fileStream.Close();
                }

                if (workbook != null)
                {
                    sheet = workbook.GetSheetAt(sheetIndex);
                    dt = new DataTable();
                    NPOI.SS.UserModel.IRow headerRow = sheet.GetRow(0);
                    // LastCellNum is one past the last header cell, so it works as an exclusive
                    // bound: headers in A to D give 4 columns.
                    int cellCount = headerRow.LastCellNum;

                    for (int j = headerRow.FirstCellNum; j < cellCount; j++)
                    {
                        // Header cells must be text. A numeric or missing header cell, or a
                        // repeated header name, throws, and the catch returns the table with the
                        // columns added so far.
                        DataColumn dc = new DataColumn(headerRow.GetCell(j).StringCellValue);
                        dt.Columns.Add(dc);
                    }

                    // Data starts on the row after the header, and LastRowNum is inclusive.
                    for (int i = (sheet.FirstRowNum + 1); i <= sheet.LastRowNum; i++)
                    {
                        NPOI.SS.UserModel.IRow itemRow = sheet.GetRow(i);

                        DataRow dr = dt.NewRow();
                        if (itemRow == null)
                        {
                            dt.Rows.Add(dr);
                            continue;
                        }
                        // Cells before the row's first cell stay DBNull, which reads as "" through
                        // ToString, as the callers expect.
                        for (int j = itemRow.FirstCellNum; j < cellCount; j++)
                        {
                            NPOI.SS.UserModel.ICell cell = itemRow.GetCell(j);
                            if (cell == null)
                            {
                                dr[j] = "";
                            }
                            else
                            {
                                dr[j] = itemRow.GetCell(j).ToString();
                            }
                        }
                        dt.Rows.Add(dr);
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                return dt;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                if (dt != null)
                {
                    dt.Dispose();
                }
                workbook = null;
                sheet = null;
            }
        }





        /// <summary>
        /// Create device with new firmware version
        /// </summary>
        public static Device CreateNewDevice(int devicetype, string CUordernumber, string PMordernumber, string deviceName)
        {
            // Creates a device from CUordernumber + "/G130". For the G120C-2 type identifier with
            // devicetype 0 it returns at once. For devicetype 0 otherwise it plugs PMordernumber
            // at position 3 of each top-level item classified HM. Failures show a message and
            // return the device as made so far, or null if creation failed.
            Device newDevice = null;

            try
            {
                newDevice = MyProject.Devices.CreateWithItem("OrderNumber:" + CUordernumber + "/G130", deviceName, null);
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("无法创建设备控制单元的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return newDevice;
            }

            string typeidentifier = "System:Device.G120C-2";
            if (newDevice.TypeIdentifier == typeidentifier && (devicetype == 0))
            {
                //G120C内部已经包括了功率单元，这里是要返回设备对象，后面插入TM31模块
                return newDevice;
            }
            else
            {
                if (devicetype == 0)       //非G120C 需要插入功率单元部件
                {
                    DeviceItem offlinePowerModuleDeviceitem = null;

                    DeviceItemClassifications powerModuleclassification = DeviceItemClassifications.HM;

                    DeviceItemComposition deviceItems_01 = newDevice.DeviceItems;

                    foreach (DeviceItem deviceItems in deviceItems_01)
                    {
                        DeviceItemClassifications deviceitemclassification = deviceItems.Classification;
                        if (deviceitemclassification == powerModuleclassification)
                        {
                            try
                            {
                                // Every item with the HM classification gets a plug attempt, and
                                // the first failure returns.
                                offlinePowerModuleDeviceitem = deviceItems.PlugNew("OrderNumber:" + PMordernumber, "", 3);
                            }
                            catch (System.Exception eITEx)
                            {
                                MessageBox.Show("无法创建功率单元的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                return newDevice;
                            }
                        }
                    }
                }
                return newDevice;
            }
        }



        /// <summary>
        /// Create offline drive object
        /// </summary>
        public static DriveObject CreateOfflineDriveObject(HW.Device device, int devicetype, int noofdriveobject)
        {
            // devicetype 0 takes Items[0].Items[0], 1 takes Items[noofdriveobject], and any other
            // value returns null. A failed lookup shows a message and returns null.
            DriveObject driveObject = null;
            switch (devicetype)
            {
                case 0:
                    try
                    {
                        driveObject = device.Items[0].Items[0].GetService<DriveObjectContainer>().DriveObjects[0];
                    }
                    catch (System.Exception eITEx)
                    {
                        MessageBox.Show("无法创建离线 G120 传动对象的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return driveObject;
                    }
                    return driveObject;
                case 1:
                    try
                    {
                        driveObject = device.Items[noofdriveobject].GetService<DriveObjectContainer>().DriveObjects[0];
                    }
                    catch (System.Exception eITEx)
                    {
                        MessageBox.Show("无法创建离线 G130/G150 传动对象的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return driveObject;
                    }
                    return driveObject;
                default:
                    return driveObject;
            }

        }


        /// <summary>
        /// Create main telegram of equipment
        /// </summary>
        public static void CreateMainTelegram(HW.Device device, int intmaintelegramvalue, int sendtelegramlength, int receivetelegramlength, int devicetype, int noofdriveobject)
        {
            // Finds the main telegram of the chosen drive object. When CanChangeTelegram accepts
            // the number, the number is set, and only for 999 the output and input sizes follow
            // the lengths. Otherwise the number is kept, and both sizes change whenever non-zero,
            // outside any try.
            DriveObject driveObject = CreateOfflineDriveObject(device, devicetype, noofdriveobject);
            // 关注主报文部分
            var telegramComposition = driveObject.Telegrams;
            var maintelegram = telegramComposition.Find(Siemens.Engineering.MC.Drives.Enums.TelegramType.MainTelegram);

            if (maintelegram.CanChangeTelegram(intmaintelegramvalue) == true)
            {
                try
                {
                    maintelegram.TelegramNumber = intmaintelegramvalue;

                    if (intmaintelegramvalue == 999 && sendtelegramlength != 0)
                    {
                        // Output takes the send length and Input the receive length, so "10/12"
                        // from the sheet resizes output to 10 and input to 12.
                        maintelegram.ChangeSize(Siemens.Engineering.HW.AddressIoType.Output, sendtelegramlength, true);
                    }

                    if (intmaintelegramvalue == 999 && receivetelegramlength != 0)
                    {
                        maintelegram.ChangeSize(Siemens.Engineering.HW.AddressIoType.Input, receivetelegramlength, true);
                    }
                }
                catch (System.Exception eITEx)
                {
                    MessageBox.Show("无法插入主报文的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
            }
            else
            {
                if (sendtelegramlength != 0)
                {
                    maintelegram.ChangeSize(Siemens.Engineering.HW.AddressIoType.Output, sendtelegramlength, true);
                }

                if (receivetelegramlength != 0)
                {
                    maintelegram.ChangeSize(Siemens.Engineering.HW.AddressIoType.Input, receivetelegramlength, true);
                }
            }

        }
        /// <summary>
        /// Create additional telegram of equipment
        /// </summary>
        public static void CreateAdditionalTelegram(HW.Device device, int sendlength, int recievelength, int typeofdriveobject, int noofdriveobject)
        {
            // Inserts an additional telegram only when CanInsertAdditionalTelegram allows both
            // lengths, and does nothing otherwise.
            DriveObject driveObject = CreateOfflineDriveObject(device, typeofdriveobject, noofdriveobject);
            var telegramComposition = driveObject.Telegrams;
            var maintelegram = telegramComposition.Find(Siemens.Engineering.MC.Drives.Enums.TelegramType.MainTelegram);

            if (driveObject.Telegrams.CanInsertAdditionalTelegram(sendlength, recievelength))
            {
                driveObject.Telegrams.InsertAdditionalTelegram(sendlength, recievelength);
            }

        }

        /// <summary>
        /// Write parameter in Offline mode (used main parameter and index information) which is user defined
        /// </summary>
        public static void WriteOfflineDriveObjectParameter(HW.Device device, string[] strParameterName, string[] strParameterValue, int devicetype, int noofdriveobject)//修改常规参数
        {
            // Walks the parallel name and value arrays from index 0 until the first name of at
            // most one character. Names are stripped of spaces in place and looked up on the
            // chosen drive object. A missing name shows a message and moves on, while any
            // exception shows a message and abandons the rest of the list.
            DriveObject driveObject = CreateOfflineDriveObject(device, devicetype, noofdriveobject);
            DriveParameter driveparameter = null;

            for (int i = 0; i < 200; i++)
            {
                // Index 199 is the last one checked, so the arrays must hold at least 200 entries
                // or contain a terminator before their end.
                if ((strParameterName[i] == "" || (strParameterName[i] == " ") || strParameterName[i].Length <= 1))
                {
                    return;
                }




                try
                {
                    strParameterName[i] = strParameterName[i].Replace(" ", "");
                    driveparameter = driveObject.Parameters.Find(strParameterName[i]);

                    if (driveparameter == null)
                        MessageBox.Show("参数" + strParameterName[i] + "不存在或无法访问！需要手动在Startdrive 中修改", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                    if (driveparameter != null)
                    {

                        // A ':' marks a source on another drive object. "Name:r100.3" wires this
                        // parameter to bit 3 of r100 on the item called Name, and "Name:r100" to
                        // that parameter itself.
                        if (strParameterValue[i].IndexOf(":") >= 0)      //这是系统变量内容
                        {
                            string strDeviceName = strParameterValue[i].Substring(0, strParameterValue[i].IndexOf(":"));
                            strDeviceName = strDeviceName.Trim();

                            DeviceItem deviceItemID = null;

                            // Every item is checked, so the last one with a matching name wins.
                            foreach (DeviceItem deviceitem in device.Items)
                            {

                                if (deviceitem.Name == strDeviceName)
                                {
                                    deviceItemID = deviceitem;
                                }
                            }

                            if (deviceItemID != null)
                            {
                                DriveObject driveObject1 = null;
                                try
                                {
                                    driveObject1 = deviceItemID.GetService<DriveObjectContainer>().DriveObjects[0];
                                }
                                catch (System.Exception eITEx)
                                {
                                    MessageBox.Show("在写入参数时无法创建传动对象的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                    return;
                                }

                                string strDeviceParameter = strParameterValue[i].Substring(strParameterValue[i].IndexOf(":") + 1, strParameterValue[i].Length - strParameterValue[i].IndexOf(":") - 1);

                                // The text before the first '.' names the source parameter and the
                                // text after it is the bit, parsed with ToInt16.
                                if (strDeviceParameter.IndexOf(".") >= 0)   //例如查看下驱动的68.2端子位值 p59=Device2(G120)/DriveObject1/68.2
                                {
                                    string[] strDeviceParameterA = strDeviceParameter.Split('.');
                                    string strDeviceParameterB = strDeviceParameterA[0].Trim();

                                    DriveParameter driveParameterB = driveObject1.Parameters.Find(strDeviceParameterB);

                                    if (driveParameterB != null)
                                    {
                                        int strDeviceParameterBNo = System.Convert.ToInt16(strDeviceParameterA[1]);
                                        driveparameter.Value = driveParameterB.Bits[strDeviceParameterBNo];
                                    }
                                    else
                                    {
                                        MessageBox.Show("在写入参数时没有找到对应的参数");
                                    }


                                }
                                else                         // 例如查看下驱动的840端子位值 p59=Device2(G120)/DriveObject1/840
                                {
                                    strDeviceParameter = strDeviceParameter.Replace(" ", "");

                                    DriveParameter driveParameterB = driveObject1.Parameters.Find(strDeviceParameter);

                                    if (driveParameterB != null)
                                    {

                                        driveparameter.Value = driveParameterB;
                                    }

                                }


                            }
                            else
                            {
                                MessageBox.Show("在写入参数时没有找到参数值对应的传动对象");
                            }
                        }
                        else
                        {
                            // Without ':', the text before the first '.' is tried as a parameter
                            // on the same object: "r100.2" wires bit 2 of r100 and "r100" the
                            // parameter itself. If no parameter has that name, the text is treated
                            // as a number.
                            string[] strParameterValueSplit = strParameterValue[i].Split('.');
                            DriveParameter driveParameterC = driveObject.Parameters.Find(strParameterValueSplit[0]);

                            if (driveParameterC != null)
                            {
                                if (strParameterValue[i].IndexOf(".") >= 1)
                                {
                                    int ibit = System.Convert.ToInt16(strParameterValueSplit[1]);
                                    driveparameter.Value = driveParameterC.Bits[ibit];
                                }
                                else
                                {
                                    driveparameter.Value = driveParameterC;
                                }
                            }
                            else                              // 如果不是int或SGL格式
                            {
                                // Numbers parse with the current culture. "0.85" is written as the
                                // float 0.85, "50" becomes the int 50 via the float, and text that
                                // is neither throws into the catch, ending the list.
                                float ifloat = System.Convert.ToSingle(strParameterValue[i]);

                                if (strParameterValue[i].IndexOf(".") >= 0)
                                {
                                    driveparameter.Value = ifloat;           //写入SGL 格式的Ｏｆｆｌｉｎｅ参数
                                }
                                else
                                {
                                    driveparameter.Value = (int)ifloat;      //写入int格式的Ｏｆｆｌｉｎｅ参数
                                }

                            }



                        }

                    }


                }
                catch (System.Exception eITEx)
                {
                    MessageBox.Show("无法写入参数的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }

            }

        }



        /// <summary>
        /// Begin to download drive device to PG device
        /// </summary>
        public static bool DownloadDriveDevice(Siemens.Engineering.HW.Device device, string IPAddress, string Subnet)
        {
            // Downloads through the control unit item Items[0].Items[0]. The PN/IE mode, the first
            // PC interface, the subnet found by name and the address found by text pick the
            // target. Any exception on the way shows the reason and returns false, and otherwise
            // the result is true.
            bool Downloadcompleted = false;
            MessageBox.Show("下载前，请确保变频器在远程模式");

            try
            {
                HW.DeviceItem deviceitem = device.Items[0].Items[0];

                DownloadProvider downloadprovider = deviceitem.GetService<DownloadProvider>();

                // PreDownload ticks the start-drive check so the download can go ahead without a
                // manual choice; PostDownload only logs.
                DownloadConfigurationDelegate deviceconfigurationPre = PreDownload;
                DownloadConfigurationDelegate deviceconfigurationPost = PostDownload;
                Siemens.Engineering.Connection.ConnectionConfiguration configuration = downloadprovider.Configuration;
                Siemens.Engineering.Connection.ConfigurationMode networkMode = configuration.Modes.Find("PN/IE");
                Siemens.Engineering.Connection.ConfigurationSubnet subnet01 = networkMode.PcInterfaces[0].Subnets.Find(Subnet);
                Siemens.Engineering.Connection.IConfiguration devicecube = subnet01.Addresses.Find(IPAddress);

                downloadprovider.Download(devicecube, deviceconfigurationPre, deviceconfigurationPost, Siemens.Engineering.Download.DownloadOptions.Software);

            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("无法下载传动设备的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return Downloadcompleted = false;
            }

            return Downloadcompleted = true;
        }


        /// <summary>
        /// Begin to online drive device to PG device
        /// </summary>
        public static void OnlineDriveDevice(HW.Device device)
        {
            // Goes online through the control unit item's OnlineProvider. A failure shows a
            // message, and the caller gets no result.
            try
            {
                HW.DeviceItem deviceItem = device.Items[0].Items[0];
                OnlineProvider onlineProvider = deviceItem.GetService<OnlineProvider>();
                onlineProvider.GoOnline();
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("无法在线传动设备的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
        }


        /// <summary>
        /// Judge drive object has fault or not before stillidentification and rotate identification
        /// </summary>
        public static bool CheckDriveObjectFault(HW.Device device, int driveobjectno)
        {
            // r2131 above zero counts as a fault. p2104[0] is then set to 0, to 1 after 0.5 s and
            // back to its old value after 1 s, and r2131 is read again after 3 s; true means the
            // fault stayed. Without a fault at the start the method returns false at once.
            OnlineDriveObject mmOnlineDriveObject = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveParameter onlineDriveObjectParameter = mmOnlineDriveObject.Parameters.Find("r2131");
            if (Convert.ToUInt16(onlineDriveObjectParameter.Value) > 0)
            {
                DriveParameter writeDriveObjectParameter = mmOnlineDriveObject.Parameters.Find("p2104[0]");
                object writeoriginalvalue = writeDriveObjectParameter.Value;
                writeDriveObjectParameter.Value = 0;                                            //  驱动使能
                System.Threading.Thread.Sleep(500);
                writeDriveObjectParameter.Value = 1;
                System.Threading.Thread.Sleep(1000);
                writeDriveObjectParameter.Value = writeoriginalvalue;
                System.Threading.Thread.Sleep(3000);
                onlineDriveObjectParameter = mmOnlineDriveObject.Parameters.Find("r2131");
                if (Convert.ToUInt16(onlineDriveObjectParameter.Value) > 0)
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
        /// Begin to do stillidentifcation for motor module before rotate identification
        /// </summary>
        public static bool StillIdentificationDriveObject(HW.Device device, int driveobjectno)
        {



            // Starts the motor module through MotormoduleDriveObjectStart and waits while r2 reads
            // 14, polling each second. It then asks twice for confirmation and reads r2131 after 2
            // s. A value above zero restores the saved enable sources and returns false; otherwise
            // it restores them and returns true.
            OnlineDriveObject onlineDriveObject = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            object[] objP840_drive99 = new object[5];
            object[] ipara = new object[7];
            DriveParameterComposition mmAllDriveObjectParameters = onlineDriveObject.Parameters;

            int motormoduleinternalstep = 0;


            //先前会已经处理过该故障，因此只需要控制复位＋（电机静态辨识＋辨识结束复位）＋（电机动态辨识+辨识结束复位）即可。



            try
            {
                //moving the enable signal to terminal 99 and bicoconnect the enable of sequence conterol parameter
                ipara = MotormoduleDriveObjectStart(device, driveobjectno);
                //驱动使能切换到端子99后，开始静态辨识
                DriveParameter onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2");
                motormoduleinternalstep = System.Convert.ToInt16(onlineDriveObjectParameter.Value.ToString());

                // If r2 is not 14 at the first read, the method does not wait and goes straight to
                // the confirmations. The loop has no time limit.
                while (motormoduleinternalstep == 14)         //进入静态辨识状态
                {
                    System.Threading.Thread.Sleep(1000);
                    onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2");
                    motormoduleinternalstep = System.Convert.ToInt16(onlineDriveObjectParameter.Value.ToString());
                }

                MessageBox.Show("请务必在确认静态辨识已经结束后，再点击确认");
                MessageBox.Show("请务必在确认静态辨识已经结束后，再点击确认");                                       //只是为了振铃提示
                System.Threading.Thread.Sleep(2000);
                //检查是否存在其他故障
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2131");
                if (Convert.ToInt16(onlineDriveObjectParameter.Value.ToString()) > 0)       //如果驱动故障则结束调试过程
                {
                    MessageBox.Show("由于当前" + device.Items[driveobjectno].Name + "没有通过辨识,程序将退出调试过程，请仔细检查故障原因并处理");
                    MotorModuleDriveObjectParameterRestrore(device, driveobjectno, ipara);
                    return false;
                }

                MotorModuleDriveObjectParameterRestrore(device, driveobjectno, ipara);      //修正主机饮用驱动使能后面几个BICO继电器，因为静态辨识会修改相关的参数

            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("无法完成" + device.Items[driveobjectno].Name + "静态辨识的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                MotorModuleDriveObjectParameterRestrore(device, driveobjectno, ipara);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Begin to do identifcation process for infeed device
        /// </summary>
        public static bool IdentificationActiveInfeedDriveObject(HW.Device device)
        {
            // Works on Items[1]. It sets p3410 to 5, starts through InfeedDriveObjectStart, waits
            // for two confirmations and 2 s, then checks r2131. Every path inside the try restores
            // the five saved values and puts p3410 back to 0, while the first p3410 write and the
            // start run before the try.
            OnlineDriveObject onlineDriveObject = device.Items[1].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveParameterComposition mmAllDriveObjectParameters = onlineDriveObject.Parameters;
            DriveParameter onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p3410");
            onlineDriveObjectParameter.Value = 5;                     // 5 standby without closing the main switch of the device；   1 standby with main contactor closed                                       
            object[] objP840_drive99 = new object[5];
            objP840_drive99 = InfeedDriveObjectStart(device);
            try
            {

                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p3410");
                int ihMeas = 0;
                ihMeas = System.Convert.ToInt16(onlineDriveObjectParameter.Value.ToString());


                MessageBox.Show("请务必确保在" + device.Items[1].Name + "完成辨识后，再点击确认");
                MessageBox.Show("请务必确保在" + device.Items[1].Name + "完成辨识后，再点击确认");                                       //只是为了振铃提示
                System.Threading.Thread.Sleep(2000);

                //检查是否存在其他故障
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2131");

                if (Convert.ToInt16(onlineDriveObjectParameter.Value.ToString()) > 0)       //如果驱动故障则结束调试过程
                {
                    MessageBox.Show("由于当前" + device.Items[1].Name + "没有通过辨识,程序将退出调试过程，请仔细检查故障原因并处理");
                    InfeedDriveObjectParameterRestore(device, objP840_drive99);
                    onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p3410");
                    onlineDriveObjectParameter.Value = 0;
                    return false;
                }
                InfeedDriveObjectParameterRestore(device, objP840_drive99);
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p3410");
                onlineDriveObjectParameter.Value = 0;
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("无法完成" + device.Items[1].Name + "辨识的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                InfeedDriveObjectParameterRestore(device, objP840_drive99);
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p3410");
                onlineDriveObjectParameter.Value = 0;
                return false;
            }
            return true;
        }


        /// <summary>
        /// Start the infeed drive object and return the original enable parameters
        /// </summary>
        public static object[] InfeedDriveObjectStart(HW.Device device)
        {
            // Saves p840, p844, p845, p852 and p854 (index 0) into slots 0 to 4, wires p840[0] to
            // r2094 and clears bit 0 of p2098[0]. It then sets the four others to 1 and the bit to
            // 1. InfeedDriveObjectParameterRestore expects exactly this slot order.
            OnlineDriveObject onlineDriveObject = device.Items[1].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            object[] objP840 = new object[5];
            DriveParameterComposition mmAllDriveObjectParameters = onlineDriveObject.Parameters;
            DriveParameter onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p2098[0]");
            DriveParameter oneValueparameter = onlineDriveObjectParameter.Bits[0];

            try
            {
                DriveParameter onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p840[0]");
                object p840originalvalue = onlineDriveObjectParameterOriginalvalue.Value;
                objP840[0] = p840originalvalue;
                onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p844[0]");
                object p844originalvalue = onlineDriveObjectParameterOriginalvalue.Value;
                objP840[1] = p844originalvalue;
                onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p845[0]");
                object p845originalvalue = onlineDriveObjectParameterOriginalvalue.Value;
                objP840[2] = p845originalvalue;
                onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p852[0]");
                object p852originalvalue = onlineDriveObjectParameterOriginalvalue.Value;
                objP840[3] = p852originalvalue;
                onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p854[0]");
                object p854originalvalue = onlineDriveObjectParameterOriginalvalue.Value;
                objP840[4] = p854originalvalue;
                DriveParameter onlineDriveObjectParameterValue = mmAllDriveObjectParameters.Find("r2094");
                DriveParameter driveObjectParameter01 = mmAllDriveObjectParameters.Find("p840[0]");
                driveObjectParameter01.Value = onlineDriveObjectParameterValue;
                oneValueparameter.Value = 0;

                if (onlineDriveObjectParameter == null)
                {
                    MessageBox.Show("在" + device.Items[1].Name + "启动时无法找到相应参数", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }

                if (onlineDriveObjectParameter != null)
                {
                    driveObjectParameter01 = mmAllDriveObjectParameters.Find("p844[0]");
                    driveObjectParameter01.Value = 1;
                    driveObjectParameter01 = mmAllDriveObjectParameters.Find("p845[0]");
                    driveObjectParameter01.Value = 1;
                    driveObjectParameter01 = mmAllDriveObjectParameters.Find("p852[0]");
                    driveObjectParameter01.Value = 1;
                    driveObjectParameter01 = mmAllDriveObjectParameters.Find("p854[0]");
                    driveObjectParameter01.Value = 1;
                    oneValueparameter.Value = 1;
                }
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("程序启动" + device.Items[1].Name + "时报错的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                // On any error bit 0 of p2098[0] is set back to 0, and the returned array holds
                // whatever was saved before the error.
                oneValueparameter.Value = 0;
            }

            return objP840;
        }


        /// <summary>
        /// Start the motor module drive object and return the original enable parameters
        /// </summary>
        public static object[] MotormoduleDriveObjectStart(HW.Device device, int driveobject)
        {
            // Works like the infeed start but with seven slots: p840, p844, p845, p848, p849, p852
            // and p854 (index 0) go to slots 0 to 6, and p848 and p849 are also set to 1.
            // MotorModuleDriveObjectParameterRestrore reads the slots in this order.
            OnlineDriveObject onlineDriveObject = device.Items[driveobject].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            object[] objPara = new object[7];
            DriveParameterComposition mmAllDriveObjectParameters = onlineDriveObject.Parameters;
            DriveParameter onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p2098[0]");
            DriveParameter oneValueparameter = onlineDriveObjectParameter.Bits[0];

            try
            {
                DriveParameter onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p840[0]");
                object porigvalue = onlineDriveObjectParameterOriginalvalue.Value;
                objPara[0] = porigvalue;
                onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p844[0]");
                object pseriousorigvalue1 = onlineDriveObjectParameterOriginalvalue.Value;
                objPara[1] = pseriousorigvalue1;
                onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p845[0]");
                object pseriousorigvalue2 = onlineDriveObjectParameterOriginalvalue.Value;
                objPara[2] = pseriousorigvalue2;
                onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p848[0]");
                object pseriousorigvalue3 = onlineDriveObjectParameterOriginalvalue.Value;
                objPara[3] = pseriousorigvalue3;
                onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p849[0]");
                object pseriousorigvalue4 = onlineDriveObjectParameterOriginalvalue.Value;
                objPara[4] = pseriousorigvalue4;
                onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p852[0]");
                object pseriousorigvalue5 = onlineDriveObjectParameterOriginalvalue.Value;
                objPara[5] = pseriousorigvalue5;
                onlineDriveObjectParameterOriginalvalue = mmAllDriveObjectParameters.Find("p854[0]");
                object pseriousorigvalue6 = onlineDriveObjectParameterOriginalvalue.Value;
                objPara[6] = pseriousorigvalue6;
                DriveParameter onlineDriveObjectParameterValue = mmAllDriveObjectParameters.Find("r2094");
                DriveParameter driveObjectParameter01 = mmAllDriveObjectParameters.Find("p840[0]");
                driveObjectParameter01.Value = onlineDriveObjectParameterValue;
                // Bit 0 of p2098[0] goes to 0 before the inputs are set and to 1 after them, so it
                // rises only once all of them are in place.
                oneValueparameter.Value = 0;


                if (onlineDriveObjectParameter == null)
                {
                    MessageBox.Show("程序在启动" + device.Items[driveobject].Name + "时无法改写相应的参数", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }

                if (onlineDriveObjectParameter != null)
                {
                    driveObjectParameter01 = mmAllDriveObjectParameters.Find("p844[0]");
                    driveObjectParameter01.Value = 1;
                    driveObjectParameter01 = mmAllDriveObjectParameters.Find("p845[0]");
                    driveObjectParameter01.Value = 1;
                    driveObjectParameter01 = mmAllDriveObjectParameters.Find("p852[0]");
                    driveObjectParameter01.Value = 1;
                    driveObjectParameter01 = mmAllDriveObjectParameters.Find("p854[0]");
                    driveObjectParameter01.Value = 1;
                    driveObjectParameter01 = mmAllDriveObjectParameters.Find("p849[0]");
                    driveObjectParameter01.Value = 1;
                    driveObjectParameter01 = mmAllDriveObjectParameters.Find("p848[0]");
                    driveObjectParameter01.Value = 1;
                    oneValueparameter.Value = 1;
                }
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("程序在启动" + device.Items[driveobject].Name + "时报错的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                oneValueparameter.Value = 0;
            }
            return objPara;
        }


        /// <summary>
        /// Restore the original enable parameters of the infeed drive object
        /// </summary>
        public static void InfeedDriveObjectParameterRestore(HW.Device device, object[] parameterArray)
        {
            // Clears bit 0 of p2098[0] first, then writes slots 0 to 4 back to p840, p844, p845,
            // p852 and p854. Any exception shows a message and leaves the remaining values
            // unwritten.
            OnlineDriveObject onlineDriveObject = device.Items[1].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveParameterComposition mmAllDriveObjectParameters = onlineDriveObject.Parameters;
            try
            {
                DriveParameter onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2");
                DriveParameter onlineDriveObjectParameter01 = mmAllDriveObjectParameters.Find("p2098[0]");
                DriveParameter oneValueparameter = onlineDriveObjectParameter01.Bits[0];
                oneValueparameter.Value = 0;
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p840[0]");
                onlineDriveObjectParameter.Value = parameterArray[0];
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p844[0]");
                onlineDriveObjectParameter.Value = parameterArray[1];
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p845[0]");
                onlineDriveObjectParameter.Value = parameterArray[2];
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p852[0]");
                onlineDriveObjectParameter.Value = parameterArray[3];
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p854[0]");
                onlineDriveObjectParameter.Value = parameterArray[4];
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("在恢复" + device.Items[1].Name + "参数时报错的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        /// <summary>
        /// Restore the original enable parameters of the motor module drive object
        /// </summary>
        public static void MotorModuleDriveObjectParameterRestrore(HW.Device device, int driveobjectno, object[] parameterArray)
        {
            // Writes slots 0 to 6 back to p840, p844, p845, p848, p849, p852 and p854 in that
            // order. Unlike the infeed restore, it leaves bit 0 of p2098[0] as the start set it.
            // An exception stops the remaining writes after a message.
            OnlineDriveObject onlineDriveObject = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];   // 相应的脉冲Online对象
            DriveParameterComposition mmAllDriveObjectParameters = onlineDriveObject.Parameters;
            try
            {
                DriveParameter onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2");
                int ihMeas = 0;
                ihMeas = System.Convert.ToInt16(onlineDriveObjectParameter.Value.ToString());


                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p840[0]");
                onlineDriveObjectParameter.Value = parameterArray[0];
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p844[0]");
                onlineDriveObjectParameter.Value = parameterArray[1];
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p845[0]");
                onlineDriveObjectParameter.Value = parameterArray[2];
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p848[0]");
                onlineDriveObjectParameter.Value = parameterArray[3];
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p849[0]");
                onlineDriveObjectParameter.Value = parameterArray[4];
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p852[0]");
                onlineDriveObjectParameter.Value = parameterArray[5];
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("p854[0]");
                onlineDriveObjectParameter.Value = parameterArray[6];
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("程序在恢复" + device.Items[driveobjectno].Name + "参数时报错的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }


        /// <summary>
        /// Begin to do rotate process for motor module
        /// </summary>
        public bool RotateIdentificationDriveObject(HW.Device device, int driveobjectno, string driveobjecttype, string deviceIP)
        {
            // Reads p1300[0], and below 20 it reports and returns true without moving the motor.
            // After two OK/Cancel checks it writes p1960 over S7, starts the motor module, waits
            // on r2 and r47, checks r2131 and restores. For "Vector" it repeats this with a second
            // p1960 step. Cancel at any check returns true; a remaining fault or an exception
            // returns false.
            OnlineDriveObject onlineDriveObject = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];   // 相应的脉冲Online对象

            object[] objP840 = new object[5];
            object[] ipara = new object[7];
            DriveParameterComposition mmAllDriveObjectParameters = onlineDriveObject.Parameters;
            DriveParameter onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2");
            DriveParameter onlineDriveObjectPara47 = mmAllDriveObjectParameters.Find("r2");
            int motormoduleinternalstep = 0;
            int P1960Judge = 0;



            //先前会已经处理过该故障，因此只需要控制复位＋（电机静态辨识＋辨识结束复位）＋（电机动态辨识+辨识结束复位）即可。

            try
            {
                DriveParameter iP1960 = onlineDriveObject.Parameters.Find("p1300[0]");      // 电机的控制方式；

                int IP1960int = 0;

                IP1960int = System.Convert.ToInt16(iP1960.Value.ToString());

                if (IP1960int < 20)
                {
                    MessageBox.Show("由于当前控制方式为V/F控制，不支持动态优化");
                    return true;           //返回完成部分
                }

                DialogResult MessageBox_ret;

                MessageBox_ret = MessageBox.Show("请先确认传动设备是否可以正常启动, 并确认是否可以开始旋转测量", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                if (MessageBox_ret == DialogResult.Cancel)
                {
                    return true;
                }



                MessageBox_ret = MessageBox.Show("危险！电机即将开始转动，请确认设备和人员安全，否则请单击 取消 按钮", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                if (MessageBox_ret == DialogResult.Cancel)
                {
                    return true;
                }



                // For "Vector", p1300 = 20 writes p1960 = 1 and 21 writes 2, while any other value
                // of 20 or more writes nothing. Any other type writes 1.
                if (driveobjecttype == "Vector")
                {
                    if (IP1960int == 20)
                    {
                        // driveobjectno + 1 is the S7 drive object number, one above the Items
                        // index used here.
                        bool WriteInverterParameterInt_ret = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, 1);       // 旋转测量即将开始_速度控制
                    }


                    if (IP1960int == 21)
                    {
                        bool WriteInverterParameterInt_ret = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, 2);       // 旋转测量即将开始_带编码器
                    }
                }
                else
                {
                    bool WriteInverterParameterInt_ret = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, 1);       // 旋转测量即将开始_伺服控制
                }


                //驱动使能切换到端子99后，开始静态辨识
                ipara = MotormoduleDriveObjectStart(device, driveobjectno);


                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2");
                motormoduleinternalstep = System.Convert.ToInt16(onlineDriveObjectParameter.Value.ToString());
                onlineDriveObjectPara47 = mmAllDriveObjectParameters.Find("r47");
                P1960Judge = System.Convert.ToInt16(onlineDriveObjectPara47.Value.ToString());

                // Waits while r2 reads 0 or 14 and r47 is non-zero, polling each second with no
                // time limit. r2 = 14 with r47 = 3 keeps waiting, and r47 = 0 ends the wait at
                // once.
                while ((motormoduleinternalstep == 0 || motormoduleinternalstep == 14) && P1960Judge != 0)         //静态测量时是14 ，但需要等它转成0 . 旋转辨识状态时已经是20，不用再处理
                {
                    System.Threading.Thread.Sleep(1000);
                    onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2");
                    motormoduleinternalstep = System.Convert.ToInt16(onlineDriveObjectParameter.Value.ToString());
                    onlineDriveObjectPara47 = mmAllDriveObjectParameters.Find("r47");
                    P1960Judge = System.Convert.ToInt16(onlineDriveObjectPara47.Value.ToString());
                }


                MessageBox.Show("请务必在确认旋转测量已经结束后，再点击确认");
                MessageBox.Show("请务必在确认旋转测量已经结束后，再点击确认");                                       //只是为了振铃提示
                System.Threading.Thread.Sleep(2000);
                onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2131");
                if (Convert.ToInt16(onlineDriveObjectParameter.Value.ToString()) > 0)       //如果驱动故障则结束调试过程
                {
                    MessageBox.Show("由于当前" + device.Items[driveobjectno].Name + "没有通过辨识,程序将退出调试过程，请仔细检查故障原因并处理");
                    //驱动使能解除
                    MotorModuleDriveObjectParameterRestrore(device, driveobjectno, ipara);
                    return false;
                }

                //驱动使能解除
                MotorModuleDriveObjectParameterRestrore(device, driveobjectno, ipara);
                if (driveobjecttype == "Vector")
                {





                    MessageBox_ret = MessageBox.Show("请先确认传动设备是否可以正常启动, 并确认是否可以开始速度调节器的优化", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                    if (MessageBox_ret == DialogResult.Cancel)
                    {
                        return true;
                    }


                    MessageBox_ret = MessageBox.Show("危险！电机即将开始转动，请确认设备和人员安全，否则请单击 取消 按钮", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                    if (MessageBox_ret == DialogResult.Cancel)
                    {
                        return true;
                    }


                    // The second step writes p1960 = 3 for p1300 = 20 and 4 for 21.
                    if (IP1960int == 20)
                    {
                        bool WriteInverterParameterInt_ret = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, 3);       //速度调节器分析_速度控制器
                    }


                    if (IP1960int == 21)
                    {
                        bool WriteInverterParameterInt_ret = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "1960", 0, 4);       // 优化波形_带编码器
                    }


                    ipara = MotormoduleDriveObjectStart(device, driveobjectno);

                    onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2");
                    motormoduleinternalstep = System.Convert.ToInt16(onlineDriveObjectParameter.Value.ToString());
                    onlineDriveObjectPara47 = mmAllDriveObjectParameters.Find("r47");
                    P1960Judge = System.Convert.ToInt16(onlineDriveObjectPara47.Value.ToString());

                    while ((motormoduleinternalstep == 0 || motormoduleinternalstep == 14) && P1960Judge != 0)         //静态测量时是14 ，但需要等它转成0 . 旋转辨识状态时已经是20，不用再处理
                    {
                        System.Threading.Thread.Sleep(1000);
                        onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2");
                        motormoduleinternalstep = System.Convert.ToInt16(onlineDriveObjectParameter.Value.ToString());
                        onlineDriveObjectPara47 = mmAllDriveObjectParameters.Find("r47");
                        P1960Judge = System.Convert.ToInt16(onlineDriveObjectPara47.Value.ToString());
                    }


                    MessageBox.Show("请务必在确认速度调节器优化已经结束后，再点击确认");
                    MessageBox.Show("请务必在确认速度调节器优化已经结束后，再点击确认");                                       //只是为了振铃提示

                    System.Threading.Thread.Sleep(2000);
                    onlineDriveObjectParameter = mmAllDriveObjectParameters.Find("r2131");
                    if (Convert.ToInt16(onlineDriveObjectParameter.Value.ToString()) > 0)       //如果驱动故障则结束调试过程
                    {
                        MessageBox.Show("由于当前" + device.Items[driveobjectno].Name + "没有通过辨识,程序将退出调试过程，请仔细检查故障原因并处理");
                        //驱动使能解除
                        MotorModuleDriveObjectParameterRestrore(device, driveobjectno, ipara);
                        return false;
                    }

                    //驱动使能解除
                    MotorModuleDriveObjectParameterRestrore(device, driveobjectno, ipara);
                }

            }
            catch (System.Exception eITEx)
            {

                MessageBox.Show("无法完成" + device.Items[driveobjectno].Name + "动态辨识的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                MotorModuleDriveObjectParameterRestrore(device, driveobjectno, ipara);
                return false;
            }

            return true;    // 增加完成后的返回值
        }


        /// <summary>
        /// Begin to set drive network attribute
        /// </summary>
        public static Subnet CreateDriveDeviceNetworkAtrribute(HW.Device device, string IPAddress, string Subnet)
        {
            // The network item is DeviceItems[1].DeviceItems[1] for the "System:Device.G120C-2"
            // type identifier and DeviceItems[1].DeviceItems[0] otherwise.
            // SetDriveDeviceNetworkAtrribute and the three getters pick the same item and must
            // stay in step. The address goes on the first node, then a subnet of the given name is
            // created and joined; each failing step returns null after a message.
            NetworkInterface iInterface;
            DeviceItem item;

            string typeidentifier = "System:Device.G120C-2";
            if (device.TypeIdentifier == typeidentifier)
            {
                item = device.DeviceItems[1].DeviceItems[1];
            }
            else
            {
                item = device.DeviceItems[1].DeviceItems[0];
            }

            Subnet iSubnet = null;
            try
            {
                iInterface = item.GetService<NetworkInterface>();
            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法获得网络接口的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return iSubnet;
            }

            try
            {
                // Nodes.First() throws when there is no node, and this catch reports that too.
                iInterface.Nodes.First().SetAttribute("Address", IPAddress);
            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法创建 IP 地址的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return iSubnet;
            }

            try
            {
                iSubnet = iInterface.Nodes.First().CreateAndConnectToSubnet(Subnet);
            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法创建子网路的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return iSubnet;
            }

            return iSubnet;
        }


        /// <summary>
        /// Begin to offline drive device to PG device
        /// </summary>
        public static void OfflineDriveDevice(HW.Device device)
        {
            try
            {
                HW.DeviceItem deviceItem = device.Items[0].Items[0];
                OnlineProvider onlineProvider = deviceItem.GetService<OnlineProvider>();
                onlineProvider.GoOffline();
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("无法离线传动设备的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
        }



        /// <summary>
        /// Copy device
        /// </summary>

        public static void CopyOfDevice(HW.Device device, int intCopyDeviceNo)
        {
            // Makes a master copy of device in the project library, then creates intCopyDeviceNo
            // devices from it; this method does not remove the master copy afterwards. A failed
            // master copy returns before copying, and a failed copy stops the rest. A count of 0
            // makes the master copy but no devices.
            MasterCopy masterCopy = null;
            HW.Device[] devices1;
            try
            {
                IMasterCopySource ss = device;
                masterCopy = MyProject.ProjectLibrary.MasterCopyFolder.MasterCopies.Create(ss);
                if (masterCopy == null)
                {
                    MessageBox.Show("mastercopy 为空", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
            catch (System.Exception eITEx)
            {

                MessageBox.Show("创建 mastercopy 无法成功的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                MessageBox.Show("hello" + intCopyDeviceNo.ToString());
                return;
            }

            // devices1 is local, so callers find the copies through MyProject.Devices instead.
            devices1 = new HW.Device[intCopyDeviceNo];
            for (int i = 0; i < intCopyDeviceNo; i++)
            {
                try
                {
                    devices1[i] = MyProject.Devices.CreateFrom(masterCopy);
                }
                catch (System.Exception eITEx)
                {
                    MessageBox.Show("拷贝设备无法成功的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
            }
        }

        /// <summary>
        /// Fills strIPAddress[0] to [DeviceNo − 1]: slot 0 is IPAddress, and slot i adds i to the
        /// number after the third '.'. For example, a.b.c.250 with i = 10 gives a.b.c.260, with no
        /// wrap. An address with fewer than three dots leaves the number text empty, so ToInt16
        /// throws, and DeviceNo above 200 runs past the array.
        /// </summary>
        public static void CreateIPAddressArray(int DeviceNo, string IPAddress)
        {
            strIPAddress[0] = IPAddress;

            for (int i = 1; i < DeviceNo; i++)
            {
                int iIP0 = 0;
                int iIP = strIPAddress[0].Length;
                string strIPSel0 = "";
                string strIP = "";

                // Finds the third '.' and splits there, so "a.b.c.10" gives the prefix "a.b.c."
                // and the number "10".
                for (int j = 0; j < iIP; j++)
                {
                    if (strIPAddress[0].Substring(j, 1) == ".")
                    {
                        iIP0 += 1;
                    }

                    if (iIP0 == 3)
                    {
                        strIPSel0 = strIPAddress[0].Substring(j + 1, iIP - j - 1);
                        strIP = strIPAddress[0].Substring(0, j + 1);
                        break;
                    }
                }

                iIP0 = Convert.ToInt16(strIPSel0);
                iIP0 += i;

                strIPAddress[i] = strIP + System.Convert.ToString(iIP0);
            }

        }




        /// <summary>
        /// Begin to set drive network attribute
        /// </summary>
        public static void SetDriveDeviceNetworkAtrribute(HW.Device device, string IPAddress, Subnet Subnet01)
        {
            // Sets the address of the first node and joins the given existing subnet object, so
            // copies share one subnet. Each failure shows a message and ends the method, leaving
            // earlier steps applied.
            NetworkInterface iInterface;
            DeviceItem item;

            string typeidentifier = "System:Device.G120C-2";
            if (device.TypeIdentifier == typeidentifier)
            {
                item = device.DeviceItems[1].DeviceItems[1];
            }
            else
            {
                item = device.DeviceItems[1].DeviceItems[0];
            }

            try
            {
                iInterface = item.GetService<NetworkInterface>();
            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法获得网络接口的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            try
            {
                iInterface.Nodes.First().SetAttribute("Address", IPAddress);
            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法设置 IP 地址的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            try
            {
                iInterface.Nodes.First().ConnectToSubnet(Subnet01);
            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法连接子网路的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }


        /// <summary>
        /// Get Drive Device IPAddress
        /// </summary>
        public static string GetDriveDeviceIPAddress(HW.Device device)
        {
            // Returns the first node's Address attribute as text, or null after a message when the
            // interface or the attribute cannot be read.
            NetworkInterface iInterface;
            DeviceItem item;

            string typeidentifier = "System:Device.G120C-2";
            if (device.TypeIdentifier == typeidentifier)
            {
                item = device.DeviceItems[1].DeviceItems[1];
            }
            else
            {
                item = device.DeviceItems[1].DeviceItems[0];
            }


            try
            {
                iInterface = item.GetService<NetworkInterface>();
            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法获得网络接口的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }

            string strdeviectip;
            try
            {
                object ipaddress = iInterface.Nodes.First().GetAttribute("Address");
                strdeviectip = ipaddress.ToString();
            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法设置 IP 地址的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }

            return strdeviectip;
        }


        /// <summary>
        /// Get Drive Device Subnet
        /// </summary>
        public static Subnet GetDriveDeviceSubnet(HW.Device device)
        {
            // Returns the subnet object that the first node is connected to, or null after a
            // message when reading it fails.
            NetworkInterface iInterface;
            DeviceItem item;

            string typeidentifier = "System:Device.G120C-2";
            if (device.TypeIdentifier == typeidentifier)
            {
                item = device.DeviceItems[1].DeviceItems[1];
            }
            else
            {
                item = device.DeviceItems[1].DeviceItems[0];
            }
            try
            {
                iInterface = item.GetService<NetworkInterface>();
            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法获得网络接口的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }

            string netsubnet;
            Subnet subnetref;
            try
            {
                netsubnet = iInterface.Nodes.First().ConnectedSubnet.Name;
                subnetref = iInterface.Nodes.First().ConnectedSubnet;


            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法获取网络名称的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }


            return subnetref;
        }

        /// <summary>
        /// STRING Get Drive Device Subnet
        /// </summary>
        public static string strGetDriveDeviceSubnet(HW.Device device)
        {
            // Same lookup as GetDriveDeviceSubnet but returns the subnet's name, which
            // DownloadDriveDevice needs to find the subnet in the connection configuration.
            NetworkInterface iInterface;
            DeviceItem item;

            string typeidentifier = "System:Device.G120C-2";
            if (device.TypeIdentifier == typeidentifier)
            {
                item = device.DeviceItems[1].DeviceItems[1];
            }
            else
            {
                item = device.DeviceItems[1].DeviceItems[0];

            }


            try
            {
                iInterface = item.GetService<NetworkInterface>();
            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法获得网络接口的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }

            string netsubnet;

            try
            {
                netsubnet = iInterface.Nodes.First().ConnectedSubnet.Name;
            }
            catch (System.Exception panelEx)
            {
                MessageBox.Show("无法获取网络名称的原因：" + panelEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }

            return netsubnet;
        }




        /// <summary>
        /// Export the device to local 
        /// </summary>
        public static void ExportDevice(HW.Device device, FileInfo exportfilepath, FileInfo logfilepath)
        {
            // Exports the device through the project's CaxProvider to the AML file, with a log. A
            // null provider or path returns after a message, and an export error only shows its
            // reason.
            CaxProvider cax = MyProject.GetService<CaxProvider>();
            if (cax == null)
            {
                MessageBox.Show("无法创建导入/导出对象", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            if (exportfilepath == null)
            {
                MessageBox.Show("无法创建导出文件");
                return;
            }

            if (logfilepath == null)
            {
                MessageBox.Show("无法创建导出文件的 log 文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            try
            {
                cax.Export(device, exportfilepath, logfilepath);
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("无法导出传动设备的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Import the device to local 
        /// </summary>
        public static void ImportDevice(FileInfo importfilepath, FileInfo logfilepath)
        {
            // Imports an AML file with CaxImportOptions.MoveToParkingLot, after the same null
            // checks as ExportDevice; errors only show a message.
            CaxProvider cax = MyProject.GetService<CaxProvider>();
            if (cax == null)
            {
                MessageBox.Show("无法创建导入/导出对象", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            if (importfilepath == null)
            {
                MessageBox.Show("无法创建导入文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            if (logfilepath == null)
            {
                MessageBox.Show("无法创建导入文件的 log 文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            try
            {
                cax.Import(importfilepath, logfilepath, CaxImportOptions.MoveToParkingLot);

            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("无法导入传动设备的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
        }

        /// <summary>
        /// Save project
        /// </summary>
        public static void SaveProject(Project project)
        {
            // A save failure shows the reason, and the caller gets no result.
            try
            {
                project.Save();      //项目必须保存，否则无法新建
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("项目无法保存的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        /// <summary>
        /// Close project
        /// </summary>
        public static void CloseMyProject()
        {
            // Closes MyProject; errors only show a message, and MyProject keeps its reference.
            try
            {
                MyProject.Close();
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("无法关闭项目的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Runs the same folder and workbook check as the start of G130OneButtonTuning.
        /// </summary>
        private static void Form1_Load(object sender, EventArgs e)
        {
            DirectoryInfo parentDir = System.IO.Directory.GetParent(System.Environment.CurrentDirectory);    //检查工具文档保存路径，并创建
            checkforFile(rootPath, parentDir.FullName);
        }


        /// <summary>
        /// check network interface as String object
        /// </summary>
        private static bool JudgeInterface(string ifName)
        {
            // Returns true when ifName equals one of the four interface names exactly.
            // existInterface stays true once set, so the result equals a Contains check on list1.
            bool existInterface = false;
            bool existInterface1 = false;

            List<String> list1 = new List<String>();
            list1.Add("PROFINET 接口_1");
            list1.Add("PROFINET 接口");
            list1.Add("PROFINET interface_1");
            list1.Add("PROFINET interface");

            foreach (string str1 in list1)
            {
                if (ifName == str1)
                {
                    existInterface = true;
                }

                existInterface1 = existInterface1 || existInterface;
            }

            return existInterface1;
        }



        /// <summary>
        /// Prehandler
        /// </summary>
        public static void PreDownload(Siemens.Engineering.Download.Configurations.DownloadConfiguration configuration)
        {
            // Logs each configuration message. A start-drive check configuration is ticked, and
            // other configurations are left as the API offers them.
            Console.WriteLine(configuration.Message);

            //自动勾选上下载驱动的所有对象
            var startConfiguration = configuration as Siemens.Engineering.Download.Configurations.StartDriveDownloadCheckConfiguration;
            if (startConfiguration != null)
            {
                startConfiguration.Checked = true;
            }
        }
        /// <summary>
        /// Posthandler
        /// </summary>
        public static void PostDownload(Siemens.Engineering.Download.Configurations.DownloadConfiguration configuration)
        {
            Console.WriteLine(configuration.Message);
        }



        /// <summary>
        /// Set drive object drv motor configuation
        /// </summary>
        public static bool SetDrvieObjectMotorConfiguration(HW.Device device, int devicetype, int noofdriveobject)
        {
            // Shows the name of Items[2], then fills the required entries of motor configuration 0
            // with fixed numbers chosen by entry number and optional entry 340 with 1. Entries 306
            // and 309 are matched but left unchanged, and the local result is never set to true.
            DriveObject driveObject = CreateOfflineDriveObject(device, devicetype, noofdriveobject);
            MessageBox.Show(device.Items[2].Name);
            var hwProjection = driveObject.GetService<Siemens.Engineering.MC.Drives.DFI.DriveFunctionInterface>().HardwareProjection;
            var currentMotorConfiguration = hwProjection.GetCurrentMotorConfiguration(0);

            currentMotorConfiguration.RequiredConfigurationEntries.ToList().ForEach(delegate (Siemens.Engineering.MC.Drives.DFI.ConfigurationEntry CE)
            {
                switch (CE.Number)
                {
                    case 304:
                        CE.Value = 380;       //"uint U_mot；额定电压
                        break;
                    case 305:
                        CE.Value = 200;       //额定电流
                        break;
                    case 306:
                        break;
                    case 307:
                        CE.Value = 100;       //"uint P_mot 额定功率
                        break;
                    case 308:
                        CE.Value = 0.85;       //"uint cosfi 额定功率因数
                        break;
                    case 309:
                        break;
                    case 310:
                        CE.Value = 50;       //额定频率
                        break;
                    case 311:
                        CE.Value = 1350;       //额定转速
                        break;
                    case 335:
                        CE.Value = 0;       // 电机散热类型，自然冷却
                        break;

                    default:
                        break;
                }
            });

            currentMotorConfiguration.OptionalConfigurationEntries.ToList().ForEach(delegate (Siemens.Engineering.MC.Drives.DFI.ConfigurationEntry CE)
            {
                switch (CE.Number)
                {
                    case 340:
                        CE.Value = 1;       // 开环矢量控制
                        break;

                    default:
                        break;
                }
            });


            bool Projectmotorconfigurationsussess = false;

            return Projectmotorconfigurationsussess;
        }


        /// <summary>
        /// Set drive object encoder configuation
        /// </summary>
        public static bool SetDrvieObjectEncoderConfiguration(SINAMICS_Drive g120_0, int typeofdriveobject, int noofdriveobject)
        {
            // Checks the encoder text fields first, showing one message per bad field, and returns
            // false only after all have been checked. It then sets encoder 1 on EncoderInterface1
            // as incremental rotary HTL/TTL, fills configuration 1 by entry name and returns
            // ProjectEncoderConfiguration's result.
            uint j = default;
            bool bl_Test = true;
            DriveObject driveObject = CreateOfflineDriveObject(g120_0.MyDrive, typeofdriveobject, noofdriveobject);
            var hwProjection = driveObject.GetService<Siemens.Engineering.MC.Drives.DFI.DriveFunctionInterface>().HardwareProjection;

            //Step(2)
            //Set the encoder interface, type and actual value sensor
            var encoderIF = Siemens.Engineering.MC.Drives.Enums.EncoderInterface.EncoderInterface1;
            var encoderType = Siemens.Engineering.MC.Drives.Enums.EncoderType.HTLTTL;
            var absoluteIncrementalFlag = Siemens.Engineering.MC.Drives.Enums.AbsoluteIncrementalFlag.Incremental;
            var rotaryLinearFlag = Siemens.Engineering.MC.Drives.Enums.RotaryLinearFlag.Rotary;

            uint voltage_24V = 0;
            uint voltage_5V = 0;
            uint pulses_0 = 0;
            uint polar_0 = 0;
            uint zm_0 = 0;
            uint speedinvert_0 = 0;

            // Exact texts are required: "24V" or "5V" for voltage, "Unipolar" or "Bipolar" for
            // polarity, and "是" (yes) or "否" (no) for zero mark and speed inversion. Anything
            // else, including a difference in case, fails.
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
                bl_Test = false;
                MessageBox.Show("编码器供电电压参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            // Pulses and fine resolution must parse as unsigned integers: "2048" passes, while
            // "-1" or "2048.0" fails.
            var pls = uint.TryParse(g120_0.encoderPulses, out pulses_0);

            if (pls == false)
            {
                bl_Test = false;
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
                bl_Test = false;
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
                bl_Test = false;
                MessageBox.Show("编码器零脉冲参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }


            var t = uint.TryParse(g120_0.encoderFineRes, out j);
            if (t == false)
            {
                bl_Test = false;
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
                bl_Test = false;
                MessageBox.Show("编码器转速实际值取反参数错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            if (bl_Test == false)
            {
                return false;
            }

            try
            {
                bl_Test = hwProjection.SetEncoder(encoderIF, encoderType, absoluteIncrementalFlag, rotaryLinearFlag, 1);
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("无法设置编码器的属性：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return false;
            }



            //Step(3)
            // GetCurrentEncoderConfiguration & Configure encoder

            var encoderConfiguration = hwProjection.GetCurrentEncoderConfiguration(1);

            // Pulses go to both p408 and p425, the fine resolution to p418, and p419 is fixed at
            // 9. The voltage choice sets one of p404.20 and p404.21 to 1 and the other to 0.
            // Entries not listed keep their values.
            encoderConfiguration.RequiredConfigurationEntries.ToList().ForEach(delegate (Siemens.Engineering.MC.Drives.DFI.ConfigurationEntry CE)
            {
                switch (CE.Name)
                {
                    case "p408":
                        CE.Value = pulses_0;          //"uint16 == 2048 u/s  NMR10
                        break;

                    case "p405.0":
                        CE.Value = polar_0;           //NMR10
                        break;
                    case "p405.2":
                        CE.Value = 0;                    //NMR10
                        break;
                    case "p404.20":
                        CE.Value = voltage_5V;           //NMR10
                        break;
                    case "p404.21":
                        CE.Value = voltage_24V;          //NMR10
                        break;
                    case "p404.22":
                        CE.Value = 0;
                        break;
                    case "p404.12":
                        CE.Value = zm_0;                        //NMR10
                        break;
                    case "p404.13":
                        CE.Value = 0; //EnDat2.1
                        break;
                    case "p404.14":
                        CE.Value = 0;         //EnDat 2.1/SSI
                        break;

                    case "p425":
                        CE.Value = pulses_0;         //uint MotPulses
                        break;
                    case "p432":
                        CE.Value = 1;             //uint A number EncEvalPulses
                        break;
                    case "p433":
                        CE.Value = 1;             //`uint B number MotEvalPulses
                        break;
                    case "p418":
                        CE.Value = j;          //uint FineResolut
                        break;
                    case "p419":
                        CE.Value = 9;         //uint FineResolutTot
                        break;

                    case "p410.0":
                        CE.Value = speedinvert_0;         //speed invert
                        break;
                    case "p410.1":
                        CE.Value = 0;         //position invert
                        break;

                    default:
                        break;
                }
            });

            bl_Test = hwProjection.ProjectEncoderConfiguration(encoderConfiguration, 1);




            return bl_Test;
        }


        /// <summary>
        /// Begin to copy drive object ram to rom
        /// </summary>
        public static void OnlineDriveObjectCopyRamToRom(HW.Device device, int driveobjectno)
        {
            // Any visited drive object starts the copy for all drive objects of the device, and a
            // failure only shows a message.
            OnlineDriveObject mmOnlineDriveObject = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            DriveDomainFunctions mmDomainFunctions = mmOnlineDriveObject.GetService<OnlineDriveFunctionInterface>().DriveDomainFunctions;
            try
            {
                mmDomainFunctions.PerformRAMtoROMCopyAllDriveObject();      // 修改为对所有驱动对象操作的函数，电源有时候是ItemINDEX=1
            }
            catch (System.Exception eITEx)
            {
                MessageBox.Show("无法执行 CopyRamtoRom 的原因：" + eITEx.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }



        /// <summary>
        /// Check the folder document for saving tool and its corresponding project
        /// </summary>
        public static void checkforFile(string rtPath, string tpDir)
        {
            // When rtPath is missing, it is created and the workbook is copied there from tpDir.
            // When it exists, the copy runs only if the workbook is missing at its fixed path.
            // File.Copy never overwrites here, and a missing template throws out of the method.
            if (!System.IO.Directory.Exists(rtPath))
            {
                System.IO.Directory.CreateDirectory(rtPath);       //自动创建G130_Device_List.xlsx

                #region

                string fileName = "G130_Device_List.xlsx";
                string sourcePath = tpDir;
                string targetPath = rootPath;
                string sourceFile = System.IO.Path.Combine(sourcePath, fileName);
                string destFile = System.IO.Path.Combine(targetPath, fileName);

                System.IO.File.Copy(sourceFile, destFile, false);
                #endregion
            }
            else
            {
                if (!System.IO.File.Exists(@"C:\Siemens Drive\G130_Device_List.xlsx"))    //自动创建G130_Device_List.xlsx
                {
                    #region

                    string fileName = "G130_Device_List.xlsx";
                    string sourcePath = tpDir;
                    string targetPath = rtPath;
                    string sourceFile = System.IO.Path.Combine(sourcePath, fileName);
                    string destFile = System.IO.Path.Combine(targetPath, fileName);

                    System.IO.File.Copy(sourceFile, destFile, false);
                    #endregion
                }
            }
        }




        /// <summary>
        /// Begin to upload drive device from the device
        /// </summary>
        public static void UpLoadDriveDevice(HW.Device device, string IPAddress, string Subnet)
        {

            // Uploads the station through the control unit item, using the same PN/IE mode, first
            // PC interface, subnet name and address lookup as DownloadDriveDevice. Nothing here
            // catches exceptions, so they reach the caller.
            HW.DeviceItem deviceitem = device.Items[0].Items[0];

            StationUploadProvider uploadprovider = deviceitem.GetService<StationUploadProvider>();

            UploadConfigurationDelegate uploadprecheckdelegate = PreUpload;

            Siemens.Engineering.Connection.ConnectionConfiguration connectprovider = null;

            connectprovider = uploadprovider.Configuration;
            Siemens.Engineering.Connection.ConfigurationMode networkMode = connectprovider.Modes.Find("PN/IE");
            Siemens.Engineering.Connection.ConfigurationPcInterface subnetMode01 = networkMode.PcInterfaces[0];
            Siemens.Engineering.Connection.ConfigurationSubnet subnet01 = subnetMode01.Subnets.Find(Subnet);
            Siemens.Engineering.Connection.ConfigurationAddress devicecube = subnet01.Addresses.Find(IPAddress);

            uploadprovider.StationUpload(devicecube, uploadprecheckdelegate);

        }


        /// <summary>
        /// Prehandler
        /// </summary>
        public static void PreUpload(Siemens.Engineering.Upload.Configurations.UploadConfiguration configuration)
        {
            Console.WriteLine(configuration.Message);
        }


        /// <summary>
        /// Begin to determine the device's connection property
        /// </summary>
        public static void DetermineOnlineStateOfAllProjectDevices(Project project)
        {
            // Shows the name of each top-level item that has no StationUploadProvider, and passes
            // over items that have one without a message.
            StationUploadProvider provider = null;
            foreach (Device device in project.Devices)
            {
                foreach (DeviceItem item in device.DeviceItems)
                {
                    provider = item.GetService<Siemens.Engineering.Upload.StationUploadProvider>();
                    if (provider == null)
                    {
                        MessageBox.Show(item.Name);      // 通过测试，能找到某个设备是否是驱动设备
                        continue;
                    }
                }
            }

        }




        /// <summary>
        /// Check the AC drive encoder MLFB and transfor it into a general MLFB style
        /// </summary>
        public static string EncoderMLFBTransfer(string x)
        {
            // Maps an encoder code to a placeholder order number ending in a type name and the
            // code: "3001" gives "...//HTL_TTL.3001". Codes 99991 to 99996 each pick one type with
            // suffix 9999, so "99996" gives "...//SIN_COS.9999". The HTL_TTL entries keep spaces
            // around their dashes, and unknown or empty codes give null.
            string encoderMLFB = null;
            switch (x)
            {
                case "3001":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.3001";
                    return encoderMLFB;
                case "3002":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.3002";
                    return encoderMLFB;
                case "3003":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.3003";
                    return encoderMLFB;
                case "3005":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.3005";
                    return encoderMLFB;
                case "3006":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.3006";
                    return encoderMLFB;
                case "3007":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.3007";
                    return encoderMLFB;
                case "3008":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.3008";
                    return encoderMLFB;
                case "3009":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.3009";
                    return encoderMLFB;
                case "3011":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.3011";
                    return encoderMLFB;
                case "3020":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.3020";
                    return encoderMLFB;
                case "3109":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.3109";
                    return encoderMLFB;
                case "9999":
                    encoderMLFB = "XExxxxx - xxxxx - xxxx//HTL_TTL.9999";
                    return encoderMLFB;
                case "2001":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2001";
                    return encoderMLFB;
                case "2002":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2002";
                    return encoderMLFB;
                case "2003":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2003";
                    return encoderMLFB;
                case "2004":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2004";
                    return encoderMLFB;
                case "2005":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2005";
                    return encoderMLFB;
                case "2006":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2006";
                    return encoderMLFB;
                case "2007":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2007";
                    return encoderMLFB;
                case "2008":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2008";
                    return encoderMLFB;
                case "2010":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2010";
                    return encoderMLFB;
                case "2110":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2110";
                    return encoderMLFB;
                case "2111":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2111";
                    return encoderMLFB;
                case "2112":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.2112";
                    return encoderMLFB;
                case "99996":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS.9999";
                    return encoderMLFB;
                case "3081":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SSI.3081";
                    return encoderMLFB;
                case "3082":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SSI.3082";
                    return encoderMLFB;
                case "99995":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SSI.9999";
                    return encoderMLFB;
                case "2081":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS_+_SSI.2081";
                    return encoderMLFB;
                case "2082":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS_+_SSI.2082";
                    return encoderMLFB;
                case "2083":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS_+_SSI.2083";
                    return encoderMLFB;
                case "2084":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS_+_SSI.2084";
                    return encoderMLFB;
                case "99994":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//SIN_COS_+_SSI.9999";
                    return encoderMLFB;
                case "3088":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//HTL_TTL+SSI.3088";
                    return encoderMLFB;
                case "3090":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//HTL_TTL+SSI.3090";
                    return encoderMLFB;
                case "99993":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//HTL_TTL+SSI.9999";
                    return encoderMLFB;
                case "2051":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//EnDat_2.1.2051";
                    return encoderMLFB;
                case "2052":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//EnDat_2.1.2052";
                    return encoderMLFB;
                case "2053":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//EnDat_2.1.2053";
                    return encoderMLFB;
                case "2054":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//EnDat_2.1.2054";
                    return encoderMLFB;
                case "2055":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//EnDat_2.1.2055";
                    return encoderMLFB;
                case "2151":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//EnDat_2.1.2151";
                    return encoderMLFB;
                case "99992":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//EnDat_2.1.9999";
                    return encoderMLFB;
                case "1001":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//Resolver.1001";
                    return encoderMLFB;
                case "1002":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//Resolver.1002";
                    return encoderMLFB;
                case "1003":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//Resolver.1003";
                    return encoderMLFB;
                case "1004":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//Resolver.1004";
                    return encoderMLFB;
                case "99991":
                    encoderMLFB = "XExxxxx-xxxxx-xxxx//Resolver.9999";
                    return encoderMLFB;

                default:
                    break;
            }
            return encoderMLFB;
        }



        /// <summary>
        /// Check the output components and transfor it into a general MLFB style
        /// </summary>
        public static string OutputComponents(string xx)
        {
            // Maps four fixed option labels to "0" through "3" in the order listed; any other text
            // returns null.
            string mlfbStr01 = null;
            switch (xx)
            {
                case "无":
                    mlfbStr01 = "0";
                    return mlfbStr01;
                case "输出电抗器":
                    mlfbStr01 = "1";
                    return mlfbStr01;
                case "dv/dt滤波器":
                    mlfbStr01 = "2";
                    return mlfbStr01;
                case "西门子正弦滤波器":
                    mlfbStr01 = "3";
                    return mlfbStr01;

                default:
                    break;
            }
            return mlfbStr01;
        }


        /// <summary>
        /// Set object device motor configuration for motor motor module
        /// </summary>
        private bool S120ProjectMotorConfigurationTestWithName_ServoInductionMotor(HW.DeviceItem mmDeviceItem, SINAMICS_Drive g130_0)
        {

            // Takes drive object 0 of mmDeviceItem and projects motor configuration 0. Required
            // entries p304, p305, p307, p310 and p311 come from the rating fields, p350 to p360
            // get 0.1 each, and optional p308 and p340 get the power factor and 1. Empty entry
            // lists, a rejected projection or any exception give false, and exceptions are only
            // written to the console.
            var mmDriveObject = mmDeviceItem.GetService<DriveObjectContainer>().DriveObjects[0];
            var hwfn = mmDriveObject.GetService<Siemens.Engineering.MC.Drives.DFI.DriveFunctionInterface>();
            var hwProjection = hwfn.HardwareProjection;
            bool bReturn = false;

            try
            {

                var currentMotorConfiguration = hwProjection.GetCurrentMotorConfiguration(0);

                if (currentMotorConfiguration.RequiredConfigurationEntries.Count == 0 || currentMotorConfiguration.OptionalConfigurationEntries.Count == 0)
                {
                    return false;
                }


                currentMotorConfiguration.RequiredConfigurationEntries.ToList().ForEach(delegate (Siemens.Engineering.MC.Drives.DFI.ConfigurationEntry CE)
                {
                    switch (CE.Name)
                    {
                        case "p305":
                            CE.Value = g130_0.motorCurrent;
                            break;    // unit A  电机额定电流

                        case "p307":
                            CE.Value = g130_0.motorPower;
                            break;    //Unit  //电机额定功率

                        case "p311":
                            CE.Value = g130_0.motorSpeed;
                            break;    //Unit 1/min   电机额定转速

                        case "p304":
                            CE.Value = g130_0.motorVoltage;
                            break;    // 电机额定电压

                        case "p310":
                            CE.Value = g130_0.motorFrequency;
                            break;    // 电机额定频率

                        case "p350":
                            CE.Value = 0.1;
                            break;    // 定子电阻

                        case "p354":
                            CE.Value = 0.1;
                            break;    // 转子电阻

                        case "p356":
                            CE.Value = 0.1;
                            break;    // 定子泄露电抗

                        case "p358":
                            CE.Value = 0.1;
                            break;    // 转子泄露电抗

                        case "p360":
                            CE.Value = 0.1;
                            break;    // 主电抗

                        default:
                            break;
                    }

                });


                currentMotorConfiguration.OptionalConfigurationEntries.ToList().ForEach(delegate (Siemens.Engineering.MC.Drives.DFI.ConfigurationEntry CE)
                {
                    switch (CE.Name)
                    {
                        case "p308":
                            CE.Value = g130_0.motorPF;
                            break;    // 额定功率因数

                        case "p340":
                            CE.Value = 1;
                            break;    // 矢量控制

                        default:
                            break;
                    }
                });


                bReturn = hwProjection.ProjectMotorConfiguration(currentMotorConfiguration, 0);
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}\n{1}", ex.Message, ex.StackTrace);
            }

            return bReturn;
        }





        /// <summary>
        /// Transfor power module mlfb
        /// </summary>
        public static string PowerMoudleMLFBTransfer(string DriveOjectMLFB)
        {
            // Six exact, case-sensitive order numbers become catalogue keys with 'x' placeholders
            // and a '//' suffix. Every other input is returned unchanged, which is why the caller
            // strips spaces first.
            if (DriveOjectMLFB == "6SL3310-1GE32-1AA3")
            {
                DriveOjectMLFB = "6SL3310-1xE32-1Axx//15001";
            }
            if (DriveOjectMLFB == "6SL3310-1GE32-6AA3")
            {
                DriveOjectMLFB = "6SL3310-1xE32-6Axx//15002";
            }
            if (DriveOjectMLFB == "6SL3310-1GE33-1AA3")
            {
                DriveOjectMLFB = "6SL3310-1xE33-1Axx//15003";
            }
            if (DriveOjectMLFB == "6SL3310-1GE33-8AA3")
            {
                DriveOjectMLFB = "6SL3310-1xE33-8Axx//15004";
            }
            if (DriveOjectMLFB == "6SL3310-1GE35-0AA3")
            {
                DriveOjectMLFB = "6SL3310-1xE35-0Axx//15005";
            }
            if (DriveOjectMLFB == "6SL3310-1GE37-5AA3")
            {
                DriveOjectMLFB = "6SL3310-1xE37-5Axx//15007";
            }

            return DriveOjectMLFB;
        }

        /// <summary>
        /// Check the UserDefinedMLFB and transfor it into a general MLFB style
        /// </summary>
        public static string UserDefinedMotorMLFB(string x)
        {
            // Codes "1", "2", "5" and "8" map to the four custom motor data keys; anything else
            // gives null.
            string mlfbStr01 = null;
            switch (x)
            {
                case "1":
                    mlfbStr01 = "XMxxxxx-xxxxx-xxxx//Motor data input-Induction motors";
                    return mlfbStr01;
                case "2":
                    mlfbStr01 = "XMxxxxx-xxxxx-xxxx//Motor data input-Synchronous motors";
                    return mlfbStr01;
                case "5":
                    mlfbStr01 = "XMxxxxx-xxxxx-xxxx//Motor data input-Separately excited synchronous motors";
                    return mlfbStr01;
                case "8":
                    mlfbStr01 = "XMxxxxx-xxxxx-xxxx//Motor data input-Reluctance motors";
                    return mlfbStr01;

                default:
                    break;
            }
            return mlfbStr01;
        }





        /// <summary>
        /// Write parameter which is float in Online mode (used main parameter and index information) 
        /// </summary>
        public bool WriteInverterParameterFloat(string deviceIpAddress, int driveobjectno, string parameternumber, int paraindex, float parametervalue)
        {
            // Connects over S7 to rack 0, slot 0 and writes the float as four bytes in S7 byte
            // order. The data block number is the parameter number and the offset is
            // driveobjectno·1024 + paraindex, so "304" for object 2, index 0 writes DB 304 at byte
            // 2048. True only when the single write result is 0; a failed connect shows a message
            // and returns false.
            int iRead;


            bool writesuccess = false;

            var S7Master = new Sharp7.S7Client();
            iRead = S7Master.ConnectTo(deviceIpAddress, 0, 0);

            if (iRead != 0)
            {
                MessageBox.Show("没有连接到设备");
                return false;
            }



            Sharp7.S7MultiVar s7MultiVar = new Sharp7.S7MultiVar(S7Master);


            var bufferParameterValue = new byte[4];
            // And now we fill the buffer
            Sharp7.S7.SetRealAt(bufferParameterValue, 0, parametervalue);


            // parameternumber must be digits only: "304" works, while "p304" throws
            // FormatException, which is not caught here.
            int savedparameter = System.Convert.ToInt32(parameternumber);


            // We add the variable to be written.
            s7MultiVar.Add(Sharp7.S7Consts.S7AreaDB, Sharp7.S7Consts.S7WLByte, savedparameter, driveobjectno * 1024 + paraindex, 4, ref bufferParameterValue);

            // We launch the writing
            iRead = s7MultiVar.Write();

            string ErrorTest = S7Master.ErrorText(s7MultiVar.Results[0]);//写入出错原因

            if (s7MultiVar.Results[0] == 0)
            {
                writesuccess = true;
            }
            else
            {
                writesuccess = false;
            }


            iRead = S7Master.Disconnect();
            if (iRead != 0)
            {
                MessageBox.Show("无法断开设备");
            }
            return writesuccess;
        }


        /// <summary>
        /// Write parameter which is short in Online mode (used main parameter and index information) 
        /// </summary>
        public bool WriteInverterParameterInt(string deviceIpAddress, int driveobjectno, string parameternumber, int paraindex, Int16 parametervalue)
        {
            // Same scheme as the float writer with a two-byte Int16. A failed disconnect only
            // shows a message and does not change the result.
            int iRead;


            bool writesuccess = false;

            var S7Master = new Sharp7.S7Client();
            iRead = S7Master.ConnectTo(deviceIpAddress, 0, 0);

            if (iRead != 0)
            {
                MessageBox.Show("没有连接到设备");
                return false;
            }



            Sharp7.S7MultiVar s7MultiVar = new Sharp7.S7MultiVar(S7Master);


            var bufferParameterValue = new byte[2];
            // And now we fill the buffer
            Sharp7.S7.SetIntAt(bufferParameterValue, 0, parametervalue);


            int savedparameter = System.Convert.ToInt32(parameternumber);


            // We add the variable to be written.
            s7MultiVar.Add(Sharp7.S7Consts.S7AreaDB, Sharp7.S7Consts.S7WLByte, savedparameter, driveobjectno * 1024 + paraindex, 2, ref bufferParameterValue);

            // We launch the writing
            iRead = s7MultiVar.Write();

            string ErrorTest = S7Master.ErrorText(s7MultiVar.Results[0]);//写入出错原因

            if (s7MultiVar.Results[0] == 0)
            {
                writesuccess = true;
            }
            else
            {
                writesuccess = false;
            }


            iRead = S7Master.Disconnect();
            if (iRead != 0)
            {
                MessageBox.Show("无法断开设备");
            }
            return writesuccess;
        }


        /// <summary>
        /// Write parameter which is uint in Online mode (used main parameter and index information) 
        /// </summary>
        public bool WriteInverterParameterBICO(string deviceIpAddress, int driveobjectno, string parameternumber, int paraindex, uint parametervalue)
        {
            // Same scheme with a four-byte unsigned value: object 3, "2103", index 0 and 0x10000
            // writes DB 2103 at offset 3072.
            int iRead;


            bool writesuccess = false;

            var S7Master = new Sharp7.S7Client();
            iRead = S7Master.ConnectTo(deviceIpAddress, 0, 0);

            if (iRead != 0)
            {
                MessageBox.Show("没有连接到设备");
                return false;
            }



            Sharp7.S7MultiVar s7MultiVar = new Sharp7.S7MultiVar(S7Master);


            var bufferParameterValue = new byte[4];
            // And now we fill the buffer
            Sharp7.S7.SetDWordAt(bufferParameterValue, 0, parametervalue);


            int savedparameter = System.Convert.ToInt32(parameternumber);


            // We add the variable to be written.
            s7MultiVar.Add(Sharp7.S7Consts.S7AreaDB, Sharp7.S7Consts.S7WLByte, savedparameter, driveobjectno * 1024 + paraindex, 4, ref bufferParameterValue);

            // We launch the writing
            iRead = s7MultiVar.Write();

            string ErrorTest = S7Master.ErrorText(s7MultiVar.Results[0]);//写入出错原因

            if (s7MultiVar.Results[0] == 0)
            {
                writesuccess = true;
            }
            else
            {
                writesuccess = false;
            }


            iRead = S7Master.Disconnect();
            if (iRead != 0)
            {
                MessageBox.Show("无法断开设备");
            }
            return writesuccess;
        }



        /// <summary>
        /// convert user defined data to online drive object
        /// </summary>
        public bool OnlineUserDefinedMotorData(string deviceIP, HW.Device device, int driveobjectno, float P304, float P305, float P307, float P308, float P310, float P311)
        {
            // Writes the motor data over S7 in a fixed order: p864, p10 = 1, the six rated values,
            // p340 = 1, then after 2 s p10 = 0. Only that last write decides the result, and
            // earlier failures are not checked.
            OnlineDriveObject mmOnlineDriveObject = device.Items[driveobjectno].GetService<OnlineDriveObjectContainer>().OnlineDriveObjects[0];
            int driveeanblesignal = 0;
            bool ifinvalue = false;


            WriteInverterParameterBICO(deviceIP, driveobjectno + 1, "864", 0, 0x10000);                            //数据交换切换到状态字1的bit16

            WriteInverterParameterInt(deviceIP, driveobjectno + 1, "10", 0, 1);                                   //调试状态 标识为"快速调试和电机数据输入 (p10 = 1)

            WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "304", 0, P304);                               //修改电机的额定参数--额定电压 

            WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "305", 0, P305);                               //修改电机的额定参数--额定电流

            WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "307", 0, P307);                               //修改电机的额定参数--额定功率

            WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "308", 0, P308);                               //修改电机的额定参数--额定功率因数

            WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "310", 0, P310);                               //修改电机的额定参数--额定频率

            WriteInverterParameterFloat(deviceIP, driveobjectno + 1, "311", 0, P311);                              //修改电机的额定参数--额定速度

            WriteInverterParameterInt(deviceIP, driveobjectno + 1, "340", 0, 1);                                 //确认电机铭牌数据无误 识别值为 1

            System.Threading.Thread.Sleep(2000);
            ifinvalue = WriteInverterParameterInt(deviceIP, driveobjectno + 1, "10", 0, 0);

            return ifinvalue;
        }



        #region class variabls
        /// <summary>
        ///  Defines class "SINAMICS_Drive"
        /// </summary>
        /// 
        public class SINAMICS_Drive
        {
            public string deviceName;                               //变量速驱动配置名称
            public int deviceType;                                  //变量速驱动配置类型
            public string driveobjectType;                          //RFG伺服轴类型，有伺服和矢量，测试需要用
            public bool Ischangedriveobjecttype;                    //RFG伺服轴类型，有伺服和矢量,测试需要用，初始值为True
            public bool infeedexist;                                //输入模块是否存在，不存在为false
            /// <summary>
            /// In G130OneButtonTuning this holds the Items index currently addressed, not a count:
            /// 0 is the control unit, 1 the motor module, and TM31 modules follow.
            /// </summary>
            public int driveobjectNo;                               //传动对象个数
            /// <summary>
            /// G130OneButtonTuning raises this to 1 once a motor module order number is read, even
            /// if plugging fails. TM31 device item and drive object indices are offset by it.
            /// </summary>
            public int motormoduleNo;                              //电机模块个数，例如不存在的电机模块标识为"-1"；
            /// <summary>
            /// Number of TM31 modules to plug, read from the sheet. The same order number is used
            /// for each.
            /// </summary>
            public int tm31No;                                      //TM2模块个数，例如不存在的TM2模块标识为"0"；
            /// <summary>
            /// Device count from the sheet, where n means n − 1 copies. The open-project path sets
            /// it to 0.
            /// </summary>
            public int deviceNumber;
            public string subNet;
            public string IPAddress;
            public string DriveObjectName;

            public string CUType;                                   //产品类型
            public string DriveOjectMLFB;                           //产品订货号
            public string PMMLFB;                                   //功率模块订货号
            public string FWVersion;                                //固件版本

            public int standardTelegram;                            //标准报文
            /// <summary>
            /// Text of the form "send/receive", split at the first '/'.
            /// </summary>
            public string TelegramLength;                           //收发报文参数(xxx/yyy)

            public string motorMLFB;                                //电机订货号
            public string encoderMLFB;                              //编码器型号

            public int controlMode;                                 //控制模式，0为矢量，1为伺服
            public string Output_p230;

            public float motorVoltage;                              //电机额定电压
            public float motorCurrent;                              //电机额定电流
            public float motorPower;                                //电机额定功率
            public float motorPF;                                   //电机额定功率因数
            public float motorFrequency;                            //电机额定频率
            public float motorSpeed;                                // 电机额定转速





            public string encoderInterface;                       // 编码器接口=EncoderInterface1 
            public string encoderType;                             // 编码器类型 value="29"
            public string encoderVoltage;                         // 编码器供电电压 p403=1,优选24V供电，值对应3结果(24V 供电)
            public string encoderPulses;                          // 编码器每转脉冲数 p408=1024,优选值为 500~1000
            public string encoderPolar;                            // 编码器极性 p406=0
            public string encoderZeroMark;                        // 编码器是否有零脉冲    p404.12=0;lomo=0，No；
            public string encoderFineRes;                         // 编码器细分精度 p418=1
            public string encoderSpeedInvert;                     // 编码器转速实际值是否取反 p410.0=0




            /// <summary>
            /// Parallel arrays: name i pairs with value i, and the first name of at most one
            /// character ends the list.
            /// </summary>
            public string[] parameterName;          //写入传动模块的参数名称
            public string[] parameterValue;         //写入传动模块的参数数值

            // Define variables to access the devices and items
            public HW.Device MyDrive;
            public HW.DeviceItem MyDeviceItem;
            /// <summary>
            /// length sizes both parameter arrays. G130OneButtonTuning passes 200, and its loops
            /// and WriteOfflineDriveObjectParameter index up to 199.
            /// </summary>
            public SINAMICS_Drive(int length)
            {
                parameterName = new string[length];
                parameterValue = new string[length];
            }
        }



        private static int intColumnofParameterValue = 0;
        private static int intRowofParameterValue = 50;

        /// <summary>
        /// Define the maximum count of parameter name ,index, and value
        /// </summary>
        private static string[,] strparametervalue = new string[10000, 200];  //参数数值的最大限值

        private static int motormoduleno = 0;





    }
    #endregion
}
