/*
 * Hosts an empty Windows form: the constructor builds its layout and the load handler does
 * nothing.
 */
using System;
using System.Windows.Forms;

namespace G120XA_Parameter_Upload_en
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }
    }
}
