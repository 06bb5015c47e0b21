/*
 * Lets the user pick a drive family and hands that choice to the InverterEdge window that opened
 * this dialog. On load the form takes its Owner as that main window and fills the combo box. On
 * confirm, the chosen text is matched against the same strings, the matching series is stored in
 * SeriesSelection, and OBTStart is called. The G120XA/G120X and V20 choices first need a serial
 * port, and the PN choice needs an IP.
 */
using System;
using System.Windows.Forms;

namespace InverterSelections
{
    using OneButtonCommissioning;
    public partial class InverterSelection : Form
    {
        /// <summary>
        /// Replaced in InverterSelection_Load by the Owner cast, so the click handler works on the
        /// opening window, not on this new instance.
        /// </summary>
        InverterEdge MainForm = new InverterEdge();
        public InverterSelection()
        {
            InitializeComponent();
        }

        private void InverterSelection_Load(object sender, EventArgs e)
        {
            MainForm = (InverterEdge)this.Owner;//获取当前是由哪个窗口调出来的
            comboBox_InvSelection.Items.Add("G120/G120C");
            comboBox_InvSelection.Items.Add("G120XA/G120X");
            comboBox_InvSelection.Items.Add("G120XA/G120X_PN");
            comboBox_InvSelection.Items.Add("V20");
            comboBox_InvSelection.Items.Add("S120");
            comboBox_InvSelection.Items.Add("S210");
            comboBox_InvSelection.Items.Add("G130");
            // Preselects the first entry, so confirming without a change runs the G120/G120C
            // branch.
            comboBox_InvSelection.SelectedIndex = 0;
        }

        private void button_Confirm_Click(object sender, EventArgs e)
        {
            // Each branch compares against the exact strings added in Load. Because the combo box
            // keeps its default editable style, typed text that matches no item reaches the final
            // else.
            if (comboBox_InvSelection.Text == "G120/G120C")
            {
                MainForm.SeriesSelection = InverterEdge.InverterSeries.G120;
                MainForm.OBTStart();
                this.Close();
            }
            else if(comboBox_InvSelection.Text == "G120XA/G120X")
            {
                MainForm.SeriesSelection = InverterEdge.InverterSeries.G120XA;
                // A comPort of "0" means no port was chosen. The series is still stored, but
                // OBTStart is skipped and the dialog closes.
                if (MainForm.comPort == "0")
                {
                    MessageBox.Show("请先选择连接变频器使用的串口号！");
                }
                else
                {
                    MainForm.OBTStart();
                }
                this.Close();
            }
            else if (comboBox_InvSelection.Text == "G120XA/G120X_PN")
            {
                MainForm.SeriesSelection = InverterEdge.InverterSeries.G120X_G120XA_PN;
                // A null IP means none has been set. As with the port check, the dialog still
                // closes.
                if(MainForm.G120XG120XA_PN_IP == null)
                {
                    MessageBox.Show("请先设置连接变频器使用的IP地址！");
                }
                else
                {
                    MainForm.OBTStart();
                }
                this.Close();
            }
            else if (comboBox_InvSelection.Text == "V20")
            {
                MainForm.SeriesSelection = InverterEdge.InverterSeries.V20;
                if (MainForm.comPort == "0")
                {
                    MessageBox.Show("请先选择连接变频器使用的串口号！");
                }
                else
                {
                    MainForm.OBTStart();
                }
                this.Close();
            }
            else if (comboBox_InvSelection.Text == "S120")
            {
                MainForm.SeriesSelection = InverterEdge.InverterSeries.S120;
                MainForm.OBTStart();
                this.Close();
            }
            else if (comboBox_InvSelection.Text == "S210")
            {
                MainForm.SeriesSelection = InverterEdge.InverterSeries.S210;
                MainForm.OBTStart();
                this.Close();
            }
            else if (comboBox_InvSelection.Text == "G130")
            {
                MainForm.SeriesSelection = InverterEdge.InverterSeries.G130;
                MainForm.OBTStart();
                this.Close();
            }
            else
            {
                // This is the only branch that leaves the dialog open, so the user can choose
                // again.
                MessageBox.Show("目前仅支持S120系列变频器、S210系列变频器、G120系列变频器、G130系列变频器、G120XA/G120X变频器和V20变频器。");
            }
        }
    }
}
