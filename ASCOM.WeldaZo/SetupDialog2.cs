using System;
using System.IO.Ports;
using System.Windows.Forms;
using Jalrobex;

namespace WeldaZo_Focuser
{
    /// <summary>
    /// Chooses the serial port of the shared device. OK saves the port typed or picked in the
    /// list; Cancel saves nothing.
    /// </summary>
    public partial class SetupDialog2 : Form
    {
        private readonly JalrobexFocuser focuser;

        public SetupDialog2(JalrobexFocuser focuser)
        {
            InitializeComponent();
            this.focuser = focuser;
            comboBoxPort.Items.AddRange(SerialPort.GetPortNames());
            comboBoxPort.Text = focuser.SavedSerialPortName;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            focuser.SavedSerialPortName = comboBoxPort.Text;
        }
    }
}
