/*
 * Port dialog: on load, comboBox_Port is filled with this machine's serial port names and the
 * first is preselected. Confirming copies the combo box's text into the owning InverterEdge's
 * comPort and closes.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace SPSelect
{
    /// <summary>
    /// 串口设置窗体：由 InverterEdge 窗口打开（Owner），确定时把选中的串口号写入它的 comPort。
    /// </summary>
    public partial class SPortSelection : Form
    {
        public SPortSelection()
        {
            InitializeComponent();
        }

        private void SPortSelection_Load(object sender, EventArgs e)
        {
            comboBox_Port.Items.AddRange(SerialPort.GetPortNames());//本机可用的串口
            // With no ports, no index is set, so the text stays empty unless one is typed.
            if (comboBox_Port.Items.Count > 0)
            {
                comboBox_Port.SelectedIndex = 0;
            }
        }

        private void button_Confirm_Click(object sender, EventArgs e)
        {
            ((OneButtonCommissioning.InverterEdge)this.Owner).comPort = comboBox_Port.Text;
            this.Close();
        }
    }
}
