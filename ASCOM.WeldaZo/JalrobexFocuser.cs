using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using ASCOM.Utilities;

namespace Jalrobex
{
    /// <summary>
    /// The Jalrobex TCF-S on its serial port. One instance is shared by every client
    /// (SharedResources.myFocuser), so all device traffic goes through SendCommand under one lock.
    /// The device answers each command line with one line.
    /// </summary>
    public class JalrobexFocuser
    {
        public enum ConnectionStates { Disconnected, SerialMode, TempCompMode, Sleeping_FocuserInside }
        public enum TemperatureUnits { Celsius, Fahrenheit, Kelvin }
        public enum PositionUnits { Steps, Microns }
        public enum DisplayBrightnessValues { Low, Medium, High, On, Off }

        internal const int commandTimeout = 1500;
        private const int moveTimeout = 60000; // As long as Focuser.Move waits for a move to end.
        private const string serialPortProfileName = "Serial Port";

        private readonly object portLock = new object();
        private SerialPort port;
        private ConnectionStates connectionState = ConnectionStates.Disconnected;
        private volatile bool isMoving;
        private int currentPosition;
        private int targetPosition;
        private double currentTemperature;
        private double? temperatureAtSleep; // Noted when the device is sent to sleep.
        private bool tempProbeDisabled;
        private TemperatureUnits displayTempUnits;
        private PositionUnits displayPositionUnits;
        private DisplayBrightnessValues displayBrightness;

        public string DeviceType { get; private set; }
        public string FirmwareVersion { get; private set; }
        public int MaxSteps { get; private set; }
        public double StepSize { get; private set; } // Microns per step

        /// <summary>
        /// The port that connecting opens, kept in the driver's profile.
        /// </summary>
        public string SavedSerialPortName
        {
            get
            {
                using (Profile driverProfile = new Profile())
                {
                    driverProfile.DeviceType = "Focuser";
                    return driverProfile.GetValue(ASCOM.WeldaZo.Focuser.driverID, serialPortProfileName, string.Empty);
                }
            }
            set
            {
                using (Profile driverProfile = new Profile())
                {
                    driverProfile.DeviceType = "Focuser";
                    driverProfile.WriteValue(ASCOM.WeldaZo.Focuser.driverID, serialPortProfileName, value);
                }
            }
        }

        /// <summary>
        /// Get gives the state that the device last acknowledged. Set moves the device there,
        /// connecting it first when it is Disconnected; a state that the device refuses is left
        /// as it was.
        /// </summary>
        public ConnectionStates ConnectionState
        {
            get { return connectionState; }
            set
            {
                lock (portLock)
                {
                    if (value != ConnectionStates.Disconnected && connectionState == ConnectionStates.Disconnected)
                        Connect();

                    if (value == connectionState)
                        return;

                    EventLogger.LogMessage("Changing connection state from " + connectionState.ToString() + " to " + value.ToString(), TraceLevel.Info);
                    switch (value)
                    {
                        case ConnectionStates.Disconnected:
                            try
                            {
                                SendCommand("RELEASE", commandTimeout);
                            }
                            finally
                            {
                                ClosePort();
                            }
                            break;
                        case ConnectionStates.Sleeping_FocuserInside:
                            temperatureAtSleep = CurrentTemperature;
                            if (SendCommand("SLEEP", commandTimeout) == "OK")
                                connectionState = ConnectionStates.Sleeping_FocuserInside;
                            break;
                        default:
                            if (connectionState == ConnectionStates.Sleeping_FocuserInside)
                            {
                                if (SendCommand("WAKE", commandTimeout) != "OK")
                                    break;
                                ReadDevice();
                                connectionState = ConnectionStates.SerialMode;
                            }
                            if (value != connectionState && SendCommand(value == ConnectionStates.TempCompMode ? "TEMPCOMP ON" : "TEMPCOMP OFF", commandTimeout) == "OK")
                                connectionState = value;
                            break;
                    }
                }
            }
        }

        public bool TempProbeDisabled
        {
            get { return tempProbeDisabled; }
            set
            {
                Ask(value ? "PROBE OFF" : "PROBE ON");
                tempProbeDisabled = value;
            }
        }

        public TemperatureUnits DisplayTempUnits
        {
            get { return displayTempUnits; }
            set
            {
                Ask("DISPLAY TEMP " + value.ToString().Substring(0, 1)); // C, F or K
                displayTempUnits = value;
            }
        }

        public PositionUnits DisplayPositionUnits
        {
            get { return displayPositionUnits; }
            set
            {
                Ask("DISPLAY POS " + value.ToString().ToUpperInvariant());
                displayPositionUnits = value;
            }
        }

        public DisplayBrightnessValues DisplayBrightness
        {
            get { return displayBrightness; }
            set
            {
                Ask("DISPLAY BRIGHT " + value.ToString().ToUpperInvariant());
                displayBrightness = value;
            }
        }

        public bool IsMoving
        {
            get { return isMoving; }
        }

        /// <summary>
        /// Setting it moves the device there and returns when the move has ended.
        /// </summary>
        public int TargetPosition
        {
            get { return targetPosition; }
            set
            {
                targetPosition = value;
                isMoving = true;
                try
                {
                    currentPosition = Convert.ToInt32(Ask("GOTO " + value.ToString(), moveTimeout));
                }
                finally
                {
                    isMoving = false;
                }
            }
        }

        /// <summary>
        /// The last position read from the device.
        /// </summary>
        public int CurrentPosition
        {
            get { return currentPosition; }
        }

        /// <summary>
        /// Degrees C: read from the device while it is awake, else the last reading.
        /// </summary>
        public double CurrentTemperature
        {
            get
            {
                if (connectionState == ConnectionStates.SerialMode || connectionState == ConnectionStates.TempCompMode)
                    currentTemperature = Convert.ToDouble(Ask("TEMP"), CultureInfo.InvariantCulture);
                return currentTemperature;
            }
        }

        /// <summary>
        /// Reads position and temperature while the device is awake. A device that no longer
        /// answers is set to Disconnected.
        /// </summary>
        public void AutoRefresh()
        {
            if (connectionState != ConnectionStates.SerialMode && connectionState != ConnectionStates.TempCompMode)
                return;
            try
            {
                ReadPositionAndTemperature();
            }
            catch (Exception ex) when (ex is TimeoutException || ex is IOException)
            {
                EventLogger.LogMessage(ex);
                ClosePort();
                throw new ASCOM.DriverException("Communication with the device has been lost. The device state will now be set to Disconnected.", ex);
            }
        }

        public void CheckIfDeviceIsSleeping()
        {
            if (SendCommand("POS", commandTimeout) == "SLEEPING")
                connectionState = ConnectionStates.Sleeping_FocuserInside;
        }

        /// <summary>
        /// Moves by the temperature change since the device was sent to sleep, times the
        /// device's coefficient (steps per degree C).
        /// </summary>
        public void AdjustForTempChangeWhileSleeping()
        {
            if (temperatureAtSleep == null)
                return;
            double coefficient = Convert.ToDouble(Ask("COEF"), CultureInfo.InvariantCulture);
            double change = CurrentTemperature - temperatureAtSleep.Value;
            temperatureAtSleep = null;
            EventLogger.LogMessage("Adjusting for a change of " + change.ToString() + " degrees while sleeping", TraceLevel.Info);
            TargetPosition = currentPosition + (int)Math.Round(change * coefficient);
        }

        /// <summary>
        /// Sends one line and returns the device's answer; no answer within timeout ms throws.
        /// </summary>
        public string SendCommand(string command, int timeout)
        {
            lock (portLock)
            {
                if (port == null)
                    throw new ASCOM.NotConnectedException("The device is not connected, so \"" + command + "\" was not sent.");
                port.DiscardInBuffer();
                port.ReadTimeout = timeout;
                port.WriteLine(command);
                string answer = port.ReadLine().Trim();
                EventLogger.LogMessage(command + " -> " + answer, TraceLevel.Verbose);
                return answer;
            }
        }

        /// <summary>
        /// SendCommand for a command that the device must carry out: a refusal throws.
        /// </summary>
        private string Ask(string command, int timeout = commandTimeout)
        {
            string answer = SendCommand(command, timeout);
            if (answer == "ERR" || answer == "SLEEPING")
                throw new ASCOM.DriverException("The device answered " + answer + " to " + command);
            return answer;
        }

        private void Connect()
        {
            string portName = SavedSerialPortName;
            EventLogger.LogMessage("Connecting to the device on " + portName, TraceLevel.Info);
            port = new SerialPort(portName, 19200) { NewLine = "\n", WriteTimeout = commandTimeout };
            try
            {
                port.Open();
                if (SendCommand("CONNECT", commandTimeout) == "SLEEPING")
                {
                    connectionState = ConnectionStates.Sleeping_FocuserInside;
                    return;
                }
                ReadDevice();
                connectionState = ConnectionStates.SerialMode;
            }
            catch
            {
                ClosePort();
                throw;
            }
        }

        /// <summary>
        /// What the device tells of itself, its position and its temperature.
        /// </summary>
        private void ReadDevice()
        {
            string[] info = Ask("INFO").Split(' '); // model, firmware, max steps, microns per step
            DeviceType = info[0];
            FirmwareVersion = info[1];
            MaxSteps = Convert.ToInt32(info[2]);
            StepSize = Convert.ToDouble(info[3], CultureInfo.InvariantCulture);
            ReadPositionAndTemperature();
        }

        private void ReadPositionAndTemperature()
        {
            currentPosition = Convert.ToInt32(Ask("POS"));
            currentTemperature = Convert.ToDouble(Ask("TEMP"), CultureInfo.InvariantCulture);
        }

        private void ClosePort()
        {
            lock (portLock)
            {
                connectionState = ConnectionStates.Disconnected;
                if (port != null)
                    port.Dispose();
                port = null;
            }
        }
    }
}
