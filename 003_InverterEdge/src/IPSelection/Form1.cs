/*
 * Dialog that returns an address to its owner: confirming writes the trimmed textBox_IP text into
 * the owning InverterEdge's G120XG120XA_PN_IP, then closes.
 */
using System;
using System.Windows.Forms;

namespace IPSelection
{
    /// <summary>
    /// IP地址设置窗体：由 InverterEdge 窗口打开（Owner），确定时把输入的地址写入它的 G120XG120XA_PN_IP。
    /// </summary>
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void button_Confirm_Click(object sender, EventArgs e)
        {
            ((OneButtonCommissioning.InverterEdge)this.Owner).G120XG120XA_PN_IP = textBox_IP.Text.Trim();
            this.Close();
        }
    }
}
