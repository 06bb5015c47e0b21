using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.HW.Features;
using G = InverterEdge.G130_Commissioning;

namespace Drive_S210
{
    /// <summary>
    /// S210 one-button configuration. It uses the project helpers of the G130 flow.
    /// </summary>
    class S210DAL
    {
        private static string rootPath = "C:\\Siemens Drive";
        private static string projectName = "01_S210_OneButton_Config_Commissioning";

        /// <summary>
        /// createNew true creates the project in its own folder under C:\Siemens Drive, after
        /// renaming an existing folder of that name as a backup. createNew false opens projectPath.
        /// Then the S210 of S210_Device_List.xlsx (first sheet) is created with its IP address,
        /// subnet, main telegram and offline parameters, and count - 1 copies of it get the next IP
        /// addresses. Returns true once the project is saved; a failed step shows its reason and
        /// returns false.
        /// DataTable rows (column B): R0 device name, R1 count, R2 subnet, R3 IP address,
        /// R4 order number, R5 firmware, R6 telegram. From R7 on, parameter name in column A and
        /// value in column B, up to the first blank name.
        /// </summary>
        public bool BeginCreatS210(bool createNew, string projectPath)
        {
            DataTable dt = G.ReadAnySheetofExcelFile(rootPath + "\\S210_Device_List.xlsx", 0);
            if (dt == null || dt.Rows.Count < 7)
            {
                Show("配置表为空，请将软件安装路径下的驱动配置表S210_Device_List.xlsx复制到C:\\Siemens Drive文件夹，按照实际设备填写配置表，并重新开始一键调试。");
                return false;
            }

            Project project;
            if (createNew)          // 创建新项目，原项目备份重命名
            {
                string oldFilePath = rootPath + "\\" + projectName;
                if (Directory.Exists(oldFilePath))
                {
                    DateTime t = DateTime.Now;
                    string newFilePath = rootPath + "\\" + t.Year + "_" + t.Month + "_" + t.Day + "_" + t.Hour + "_" + t.Minute + "_" + t.Second;
                    Directory.Move(oldFilePath, newFilePath);
                    Show("原项目: " + oldFilePath + " 已经备份至: " + newFilePath);
                }
                try
                {
                    project = new TiaPortal(TiaPortalMode.WithUserInterface).Projects.Create(new DirectoryInfo(rootPath), projectName);
                }
                catch (Exception ex)
                {
                    Show("项目无法创建的原因：" + ex.Message);
                    return false;
                }
                G.MyProject = project;      // CopyOfDevice 使用该项目
            }
            else                    // 打开项目
            {
                G.CreateTiaPortalProject();
                if (!G.OpenMyProject(projectPath))
                {
                    Show("没有打开任何项目，调试结束。");
                    return false;
                }
                project = G.MyProject;
            }

            Device device;
            int count, telegram;
            string ip = Cell(dt, 3);
            try
            {
                count = Convert.ToInt32(Cell(dt, 1));
                telegram = Convert.ToInt32(Cell(dt, 6));
                string typeId = "OrderNumber:" + Cell(dt, 4).Replace(" ", "") + "/" + Cell(dt, 5).Replace(" ", "") + "/S210";
                device = project.Devices.CreateWithItem(typeId, Cell(dt, 0), null);
            }
            catch (Exception ex)
            {
                Show("无法创建S210设备的原因：" + ex.Message);
                return false;
            }

            // 项目中已有同名子网时连接到该子网，否则创建子网
            Subnet subnet = null;
            foreach (Device d in project.Devices)
                foreach (DeviceItem item in d.DeviceItems[1].DeviceItems)
                {
                    NetworkInterface ni = item.GetService<NetworkInterface>();
                    if (d != device && ni != null && ni.Nodes.First().ConnectedSubnet != null && ni.Nodes.First().ConnectedSubnet.Name == Cell(dt, 2))
                        subnet = ni.Nodes.First().ConnectedSubnet;
                }
            if (subnet == null)
                subnet = G.CreateDriveDeviceNetworkAtrribute(device, ip, Cell(dt, 2));
            else
                G.SetDriveDeviceNetworkAtrribute(device, ip, subnet);
            if (subnet == null || G.GetDriveDeviceIPAddress(device) != ip)
                return false;
            G.CreateMainTelegram(device, telegram, 0, 0, 0, 0);

            // 离线参数，以空名称结束
            List<string> names = new List<string>(), values = new List<string>();
            for (int r = 7; r < dt.Rows.Count && dt.Rows[r][0].ToString().Trim().Length > 1; r++)
            {
                names.Add(dt.Rows[r][0].ToString().Trim());
                values.Add(dt.Rows[r][1].ToString().Trim());
            }
            names.Add("");
            values.Add("");
            G.WriteOfflineDriveObjectParameter(device, names.ToArray(), values.ToArray(), 0, 0);

            // 拷贝设备：第 i 个拷贝使用第 i+1 个 IP 地址
            if (count > 1)
            {
                int first = project.Devices.Count;
                G.CopyOfDevice(device, count - 1);
                if (project.Devices.Count != first + count - 1)
                    return false;
                G.CreateIPAddressArray(count, ip);
                for (int i = 0; i < count - 1; i++)
                    G.SetDriveDeviceNetworkAtrribute(project.Devices[first + i], G.strIPAddress[i + 1], subnet);
            }

            try
            {
                project.Save();
            }
            catch (Exception ex)
            {
                Show("项目无法保存的原因：" + ex.Message);
                return false;
            }
            return true;
        }

        private static string Cell(DataTable dt, int row)
        {
            return dt.Rows[row][1].ToString().Trim();
        }

        private static void Show(string text)
        {
            MessageBox.Show(text, "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
    }
}
