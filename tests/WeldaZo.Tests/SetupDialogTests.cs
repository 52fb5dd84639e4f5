/*
 * Drives the modal dialog opened by Focuser.SetupDialog from a WinForms timer, since SetupDialog
 * does not return until a button closes the form. The tests check that the dialog shows the saved
 * port, that OK stores the typed port and Cancel drops it, and that a later connect uses the
 * stored port.
 */
using System.Linq;
using System.Windows.Forms;
using ASCOM.WeldaZo;
using WeldaZo_Focuser;
using Xunit;

namespace WeldaZo.Tests
{
    public class SetupDialogTests
    {
        /// <summary>
        /// Opens the dialog from Focuser.SetupDialog, types a port and presses a button; gives
        /// the port that the dialog showed when it opened.
        /// </summary>
        private static string ChoosePort(Focuser focuser, string port, string button)
        {
            string shown = null;
            // The timer ticks on the UI thread through the dialog's message loop. Each tick looks
            // for the open dialog and does nothing until it appears.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    SetupDialog2 dialog = Application.OpenForms.OfType<SetupDialog2>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    // Stopping first keeps a later tick from acting on the dialog again. The shown
                    // port is read before it is overwritten.
                    timer.Stop();
                    shown = dialog.Controls["comboBoxPort"].Text;
                    dialog.Controls["comboBoxPort"].Text = port;
                    ((Button)dialog.Controls[button]).PerformClick();
                };
                timer.Start();
                focuser.SetupDialog();
            }
            return shown;
        }

        [Fact]
        public void OkSavesThePortAndCancelKeepsIt()
        {
            using (var device = new Device())
            {
                SharedResources.myFocuser.SavedSerialPortName = "/dev/ttyS7";
                var focuser = new Focuser();
                Assert.Equal("/dev/ttyS7", ChoosePort(focuser, device.Port, "buttonOK"));
                // The dialog shows the device port typed before OK, proving it was saved. Cancel
                // with /dev/ttyS8 leaves it unchanged.
                Assert.Equal(device.Port, ChoosePort(focuser, "/dev/ttyS8", "buttonCancel"));
                Assert.Equal(device.Port, SharedResources.myFocuser.SavedSerialPortName);

                focuser.Connected = true;
                Assert.Equal(device.Port, focuser.Action("GetPortName", ""));
                focuser.Connected = false;
            }
        }
    }
}
