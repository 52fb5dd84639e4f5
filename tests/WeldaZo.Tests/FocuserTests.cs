/*
 * Exercises the ASCOM Focuser driver through several clients that all share one focuser object in
 * SharedResources. Each test builds a fresh Device in the field initializer and disposes it
 * afterwards. Clients connect either by setting Connected or through device.Connect. The State
 * property reads the shared connection state, so tests can check that it changes only when the
 * first client joins or the last one leaves. Most checks go through Action, whose named commands
 * cover ports, display settings, offsets, sleep and compensation, while SendCommand passes raw
 * text to the device to set its temperature or probe.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ASCOM;
using ASCOM.WeldaZo;
using Jalrobex;
using Xunit;

namespace WeldaZo.Tests
{
    /// <summary>
    /// Focuser clients against the device stand-in, which starts at position 3500 and 20 C,
    /// with 7000 steps of 2 microns and 10 steps per degree C.
    /// </summary>
    public class FocuserTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new test class instance for every test, so each test gets its own
        /// Device, and Dispose below releases it when that test ends.
        /// </summary>
        private readonly Device device = new Device();

        public void Dispose()
        {
            device.Dispose();
        }

        /// <summary>
        /// Reads the state of the focuser shared by all clients, not of any one Focuser instance.
        /// </summary>
        private static JalrobexFocuser.ConnectionStates State
        {
            get { return SharedResources.myFocuser.ConnectionState; }
        }

        [Fact]
        public void TwoClientsShareTheDevice()
        {
            var first = new Focuser();
            var second = new Focuser();
            first.Connected = true;
            // The first client to connect moves the shared device to SerialMode, and the second
            // client simply joins it.
            Assert.Equal(JalrobexFocuser.ConnectionStates.SerialMode, State);
            second.Connected = true;

            // Disconnecting one client leaves the device open for the other, which still reads the
            // starting position of 3500.
            first.Connected = false;
            Assert.False(first.Connected);
            Assert.True(second.Connected);
            Assert.Equal(3500, second.Position);

            // The shared state returns to Disconnected only when the last client leaves.
            second.Connected = false;
            Assert.Equal(JalrobexFocuser.ConnectionStates.Disconnected, State);
        }

        [Fact]
        public void AClientWhoseDeviceCannotBeConnectedIsNotCounted()
        {
            // Points the saved port at a name with no device behind it, so connecting fails.
            SharedResources.myFocuser.SavedSerialPortName = device.Port + ".missing";
            var focuser = new Focuser();
            Assert.ThrowsAny<Exception>(() => focuser.Connected = true);
            Assert.False(focuser.Connected);
            Assert.Equal(JalrobexFocuser.ConnectionStates.Disconnected, State);

            // The failed connect was not counted. After the port is restored, one connect and one
            // disconnect bring the state back to Disconnected, whereas a leftover count would keep
            // it connected.
            SharedResources.myFocuser.SavedSerialPortName = device.Port;
            focuser.Connected = true;
            focuser.Connected = false;
            Assert.Equal(JalrobexFocuser.ConnectionStates.Disconnected, State);
        }

        [Fact]
        public async Task MovesAndReadsThePosition()
        {
            Focuser focuser = device.Connect();
            Focuser other = device.Connect();
            Assert.Equal(7000, focuser.MaxStep);
            Assert.Equal(7000, focuser.MaxIncrement);
            Assert.Equal(2.0, focuser.StepSize);

            bool sawMoving = false;
            // Move runs on a worker thread so the other client can poll IsMoving every 10 ms while
            // the move runs. The |= keeps any true reading.
            Task move = Task.Run(() => focuser.Move(1500));
            while (!move.IsCompleted)
            {
                sawMoving |= other.IsMoving;
                Thread.Sleep(10);
            }
            // Awaiting rethrows any exception raised by Move on the worker thread.
            await move;
            Assert.True(sawMoving);
            Assert.False(other.IsMoving);
            Assert.Equal(1500, other.Position);
        }

        [Fact]
        public void RefusesMovesOutsideTheRangeWhileCompensatingOrNotConnected()
        {
            Focuser focuser = device.Connect();
            // MaxStep + 1 is 7001, one past the range, so the move is refused and the position
            // stays at 3500.
            Assert.Throws<DriverException>(() => focuser.Move(focuser.MaxStep + 1));
            Assert.Equal(3500, focuser.Position);

            // While compensation is on, manual moves are refused with InvalidOperationException
            // rather than DriverException.
            focuser.TempComp = true;
            Assert.Throws<ASCOM.InvalidOperationException>(() => focuser.Move(1000));

            // A client that never connected refuses moves with NotConnectedException.
            Assert.Throws<NotConnectedException>(() => new Focuser().Move(1000));
        }

        [Fact]
        public void ReadsTemperatureAndCompensates()
        {
            Focuser focuser = device.Connect();
            focuser.Action("SendCommand", "SETTEMP 12.5");
            Assert.Equal(12.5, focuser.Temperature);

            focuser.TempComp = true;
            Assert.True(focuser.TempComp);
            // Going from 12.5 C to 10.5 C is a change of -2 C. At 10 steps per degree that is -20
            // steps, so 3500 becomes 3480.
            focuser.Action("SendCommand", "SETTEMP 10.5");
            Assert.Equal(3480, focuser.Position);
            // Turning compensation off returns the shared state to SerialMode.
            focuser.TempComp = false;
            Assert.False(focuser.TempComp);
            Assert.Equal(JalrobexFocuser.ConnectionStates.SerialMode, State);
        }

        [Fact]
        public void TempCompNeedsTheProbe()
        {
            Focuser focuser = device.Connect();
            // After DisableTempProbe the status answer is "True", while a fresh connection answers
            // "False". TempCompAvailable then goes false, and turning compensation on throws.
            focuser.Action("DisableTempProbe", "");
            Assert.Equal("True", focuser.Action("TempProbeStatus", ""));
            Assert.False(focuser.TempCompAvailable);
            Assert.Throws<DriverException>(() => focuser.TempComp = true);

            focuser.Action("EnableTempProbe", "");
            Assert.True(focuser.TempCompAvailable);

            // A device that refuses compensation stays in serial mode.
            focuser.Action("SendCommand", "PROBE OFF");
            // The refusal by the device surfaces as a DriverException, and TempComp stays false.
            var refused = Assert.Throws<DriverException>(() => focuser.TempComp = true);
            Assert.Contains("Device failed to enter TempComp Mode", refused.Message);
            Assert.False(focuser.TempComp);
        }

        [Fact]
        public void AnswersTheActions()
        {
            Focuser focuser = device.Connect();
            Focuser other = device.Connect();
            Assert.Equal(device.Port, focuser.Action("GetPortName", ""));
            Assert.Equal("False", focuser.Action("TempProbeStatus", ""));
            Assert.Equal("TCF-S", focuser.Action("GetDeviceType", ""));
            Assert.Equal("3.1", focuser.Action("GetFirmwareVersion", ""));
            Assert.Equal("SerialMode", focuser.Action("GetConnectionState", ""));
            // SetConnectionState answers with the resulting state. The lowercase "serialmode"
            // leaves the device in TempCompMode.
            Assert.Equal("TempCompMode", focuser.Action("SetConnectionState", "TempCompMode"));
            Assert.Equal("TempCompMode", focuser.Action("SetConnectionState", "serialmode"));

            // The answer keeps the capitalized Kelvin, and "LOW" likewise reads back as "Low".
            focuser.Action("SetDisplayTempUnits", "Kelvin");
            focuser.Action("SetDisplayTempUnits", "kelvin");
            Assert.Equal("Kelvin", focuser.Action("GetDisplayTempUnits", ""));
            focuser.Action("SetDisplayPositionUnits", "Microns");
            Assert.Equal("Microns", focuser.Action("GetDisplayPositionUnits", ""));
            focuser.Action("SetDisplayBrightnessValues", "LOW");
            Assert.Equal("Low", focuser.Action("GetDisplayBrightnessValues", ""));

            focuser.Action("StoreOffsetA", "120");
            focuser.Action("StoreOffsetB", "-40");
            // Offsets stored through one client are read by a new, unconnected one, while
            // GetPortName on that same client throws NotConnectedException.
            var later = new Focuser();
            Assert.Equal("120", later.Action("GetOffsetA", ""));
            Assert.Equal("-40", later.Action("GetOffsetB", ""));

            // Action names are matched case-sensitively, so the lowercase name throws
            // ApplicationException.
            Assert.Throws<ApplicationException>(() => focuser.Action("getportname", ""));
            Assert.Throws<NotConnectedException>(() => later.Action("GetPortName", ""));

            // ForceAllDisconnect drops every client at once, not just the caller.
            focuser.Action("ForceAllDisconnect", "");
            Assert.False(focuser.Connected);
            Assert.False(other.Connected);
        }

        [Fact]
        public void SleepsWakesAndAdjustsForTheTemperatureChange()
        {
            Focuser focuser = device.Connect();
            // Sleep answers Sleeping_FocuserInside. The temperature then drops from the starting
            // 20 C to 17 C before the device wakes.
            Assert.Equal("Sleeping_FocuserInside", focuser.Action("SetConnectionState", "Sleep"));
            focuser.Action("SendCommand", "SETTEMP 17");
            Assert.Equal("SerialMode", focuser.Action("SetConnectionState", "SerialMode"));

            // The -3 C change at 10 steps per degree moves 3500 to 3470. The second call finds
            // nothing left to adjust and leaves 3470.
            focuser.Action("AdjustForTempChangeWhileSleeping", "");
            Assert.Equal(3470, focuser.Position);
            focuser.Action("AdjustForTempChangeWhileSleeping", "");
            Assert.Equal(3470, focuser.Position);

            // A raw SLEEP sends the device to sleep without the driver asking.
            // CheckIfDeviceIsSleeping then brings the driver's state in line.
            focuser.Action("SendCommand", "SLEEP");
            focuser.Action("CheckIfDeviceIsSleeping", "");
            Assert.Equal("Sleeping_FocuserInside", focuser.Action("GetConnectionState", ""));
        }

        [Fact]
        public void LostCommunicationDropsEveryClient()
        {
            Focuser focuser = device.Connect();
            Focuser other = device.Connect();
            // Stopping the device cuts communication. The next read fails and disconnects all
            // clients, not only the one that read.
            device.Stop();

            var lost = Assert.Throws<DriverException>(() => focuser.Position);
            Assert.Equal("Communication with the device has been lost. The device state will now be set to Disconnected.", lost.Message);
            Assert.False(focuser.Connected);
            Assert.False(other.Connected);
            Assert.Equal(JalrobexFocuser.ConnectionStates.Disconnected, State);
        }
    }
}
