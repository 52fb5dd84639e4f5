/*
 * Exposes a Jalrobex TCF-S focuser to ASCOM clients as an IFocuserV2 COM object that passes nearly
 * all work to a device object and a connection hub shared through SharedResources. Each instance
 * registers with the hub under its own client id built from its ProgID, so several clients can
 * connect and disconnect independently against one device. Property reads first check that this
 * client is connected, then return state held by the shared focuser object. Move sets a target
 * position and polls until the device reports it has arrived. Named custom actions map onto the
 * device's modes and display settings, and two offsets, the trace flag and the last temperature
 * are kept in the ASCOM Profile, read in the constructor and saved by WriteProfile.
 */
using System;
using System.Collections;
using ASCOM;
using ASCOM.Astrometry;
using ASCOM.Astrometry.AstroUtils;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using ASCOM.DeviceInterface;
using ASCOM.Utilities;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using ClientBasedConnectionObject;
using Jalrobex;

using WeldaZo_Focuser;

namespace ASCOM.WeldaZo
{
    //
    // Your driver's ID is ASCOM.WeldaZo.Focuser
    //

    /// <summary>
    /// ASCOM Focuser Driver for WeldaZo.
    /// </summary>
    [Guid("233783a6-89fd-4799-affe-d3a6a67ca195")]
    [ClassInterface(ClassInterfaceType.None)]
    [ServedClassName("Jalrobex TCF-S")]
    [ProgId("ASCOM.WeldaZo.Focuser")]
    public class Focuser : ReferenceCountedObjectBase, IFocuserV2
    {
	    //ASCOM DeviceID (COM ProgID) for this driver:
	    //The DeviceID is used by ASCOM applications to load the driver at runtime.
        internal static string driverID = "ASCOM.WeldaZo.Focuser";
        
        /// <summary>
        /// Driver description that displays in the ASCOM Chooser.
        /// </summary>
        private static string driverDescription = "ASCOM Focuser Driver for WeldaZo.";

        /// <summary>
        /// Profile value name under which the trace on/off flag is stored; ReadProfile falls back
        /// to traceStateDefault when the entry is absent.
        /// </summary>
        internal static string traceStateProfileName = "Trace Level";
        internal static string traceStateDefault = "false";

		/// <summary>
		/// Per-instance hub client id; every connect, disconnect and connection check for this
		/// instance goes through it, so it must be set before Connected is used.
		/// </summary>
		string uniqueDriverID;

		//
		// Constructor - Must be public for COM registration!
		//
		ClientBasedConnectionObject.Hub myHub; // Reference to the DeviceHub.

        /// <summary>
        /// Static, so it is shared by every instance, and each constructor's ReadProfile call
        /// overwrites it with the stored value.
        /// </summary>
        internal static bool traceState;
        /// <summary>
        /// Filled from the profile "Temperature" entry; it stays 0 when that entry cannot be read
        /// or converted.
        /// </summary>
        internal double lastTemp;
        /// <summary>
        /// OffsetA and OffsetB are plain integers that clients set and read through the Store/Get
        /// offset actions; each store also rewrites the whole profile.
        /// </summary>
        internal int OffsetA;
        internal int OffsetB;

        private string s_csDriverID;

        /// <summary>
        /// Names accepted by Action; Action rejects any name not in this list before its switch
        /// runs.
        /// </summary>
        private ArrayList SupportedActionsList;
        private Util utilities;
        private AstroUtils astroUtilities;
        private TraceLogger tl;

		public Focuser()
		{
			// Marshal.GenerateProgIdForType returns the ProgId attribute value,
			// "ASCOM.WeldaZo.Focuser", which the hub uses as the base for a per-instance id.
			s_csDriverID = Marshal.GenerateProgIdForType(this.GetType());
			uniqueDriverID = Hub.GetUniqueDriverId(s_csDriverID); 

			// The hub is taken from SharedResources, so every instance works through the same
			// connection tracking.
			myHub = SharedResources.myHub; // For initial schedule
			
			// ReadProfile has to run before the logger is created, because the next lines enable
			// tracing from the traceState value it loads.
			ReadProfile(); // Read device configuration from the ASCOM Profile store.
			tl = new ASCOM.Utilities.TraceLogger("", "WeldaZo");
			tl.Enabled = traceState;
			tl.LogMessage("Focuser", "Starting initialisation");

			tl.LogMessage("Focuser", "Completed initialisation");

            // Any name added here also needs a matching case in Action's switch.
            SupportedActionsList = new ArrayList();
            SupportedActionsList.Add("GetPortName");
            SupportedActionsList.Add("TempProbeStatus");
            SupportedActionsList.Add("GetDeviceType");
            SupportedActionsList.Add("GetConnectionState");
            SupportedActionsList.Add("SetConnectionState");
            SupportedActionsList.Add("CheckIfDeviceIsSleeping");
            SupportedActionsList.Add("AdjustForTempChangeWhileSleeping");
            SupportedActionsList.Add("GetDisplayTempUnits");
            SupportedActionsList.Add("SetDisplayTempUnits");
            SupportedActionsList.Add("GetDisplayPositionUnits");
            SupportedActionsList.Add("SetDisplayPositionUnits");
            SupportedActionsList.Add("GetDisplayBrightnessValues");
            SupportedActionsList.Add("SetDisplayBrightnessValues");
            SupportedActionsList.Add("GetFirmwareVersion");
            SupportedActionsList.Add("EnableTempProbe");
            SupportedActionsList.Add("DisableTempProbe");
            SupportedActionsList.Add("ForceAllDisconnect");
            SupportedActionsList.Add("SendCommand");
            SupportedActionsList.Add("StoreOffsetA");
            SupportedActionsList.Add("StoreOffsetB");
            SupportedActionsList.Add("GetOffsetA");
            SupportedActionsList.Add("GetOffsetB");
        }

        //Destructor
        ~Focuser()
        {
            // Runs on finalization, so the timing is set by the garbage collector; it releases
            // this instance's hub registration even if the client never set Connected to false.
            EventLogger.LogMessage("Deconstructing Focuser Driver", TraceLevel.Info);

			myHub.DisconnectClient(this.uniqueDriverID);
        }

        //
        // PUBLIC COM INTERFACE IFocuserV2 IMPLEMENTATION
        //

        #region Common properties and methods.
       
        /// <summary>
        /// Displays the Setup Dialog form.
        /// THIS IS THE ONLY PLACE WHERE SHOWING USER INTERFACE IS ALLOWED!
        /// </summary>
        public void SetupDialog()
        {
            // The dialog is built on the shared focuser object rather than on this instance, so
            // its settings apply to every connected client; the using block disposes the form
            // after it closes.
            using (SetupDialog2 F = new SetupDialog2(SharedResources.myFocuser))
            {
                F.ShowDialog();
                //This will open the setup dialog whether it is started by server or client
            }

        }

        public ArrayList SupportedActions
        {
            get
            {
                tl.LogMessage("SupportedActions Get", "Returning empty arraylist");
                return SupportedActionsList;
            }
        }

        /// <summary>
        /// Checks the name against SupportedActionsList and then dispatches on it, returning an
        /// empty string unless the action produces a value. Only GetPortName, TempProbeStatus,
        /// GetDeviceType, EnableTempProbe and DisableTempProbe require this client to be connected;
        /// the other actions act on the shared device at any time.
        /// </summary>
        public string Action(string actionName, string actionParameters)
        {
            if(!SupportedActionsList.Contains(actionName))
                throw new System.ApplicationException("The requested action (" + actionName + ") is not supported by this driver.");
            String _RetStr = "";
            switch (actionName)
            {
                case "GetPortName":
                    if (!this.Connected)
                        throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                    _RetStr = SharedResources.myFocuser.SavedSerialPortName;
                    break;
                case "TempProbeStatus":
                    if (!this.Connected)
                        throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                    _RetStr = SharedResources.myFocuser.TempProbeDisabled.ToString();
                    break;
                case "GetDeviceType":
                    if (!this.Connected)
                        throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                    _RetStr = SharedResources.myFocuser.DeviceType.ToString();
                    break;
                case "GetConnectionState":
                    _RetStr = SharedResources.myFocuser.ConnectionState.ToString();
                    break;
                // An unrecognised parameter leaves the state as it was; in every case the state
                // read back after the switch is returned, so the caller sees what the device
                // actually ended in.
                case "SetConnectionState": // string: SerialMode, TempCompMode, Sleep, Disconnected
                    switch (actionParameters)
                    {
                        case "Disconnected":
                            SharedResources.myFocuser.ConnectionState = JalrobexFocuser.ConnectionStates.Disconnected;
                            break;
                        case "SerialMode":
                            SharedResources.myFocuser.ConnectionState = JalrobexFocuser.ConnectionStates.SerialMode;
                            break;
                        case "Sleep":
                            SharedResources.myFocuser.ConnectionState = JalrobexFocuser.ConnectionStates.Sleeping_FocuserInside;
                            break;
                        case "TempCompMode":
                            SharedResources.myFocuser.ConnectionState = JalrobexFocuser.ConnectionStates.TempCompMode;
                            break;
                    }
                    _RetStr = SharedResources.myFocuser.ConnectionState.ToString();
                    break;
                case "CheckIfDeviceIsSleeping":
                    SharedResources.myFocuser.CheckIfDeviceIsSleeping();
                    break;
                case "AdjustForTempChangeWhileSleeping":
                    SharedResources.myFocuser.AdjustForTempChangeWhileSleeping();
                    break;
                case "GetDisplayTempUnits":
                    _RetStr = SharedResources.myFocuser.DisplayTempUnits.ToString();
                    break;
                case "SetDisplayTempUnits": //Celsius, Fahrenheit, Kelvin
                    // As with the other Set actions, a parameter that matches no case is ignored
                    // without error and returns an empty string.
                    switch (actionParameters)
                    {
                        case "Celsius":
                            SharedResources.myFocuser.DisplayTempUnits = JalrobexFocuser.TemperatureUnits.Celsius;
                            break;
                        case "Fahrenheit":
                            SharedResources.myFocuser.DisplayTempUnits = JalrobexFocuser.TemperatureUnits.Fahrenheit;
                            break;
                        case "Kelvin":
                            SharedResources.myFocuser.DisplayTempUnits = JalrobexFocuser.TemperatureUnits.Kelvin;
                            break;
                    }
                    break;
                case "GetDisplayPositionUnits":
                    _RetStr = SharedResources.myFocuser.DisplayPositionUnits.ToString();
                    break;
                case "SetDisplayPositionUnits": //Steps, Microns
                    switch (actionParameters)
                    {
                        case "Steps":
                            SharedResources.myFocuser.DisplayPositionUnits = JalrobexFocuser.PositionUnits.Steps;
                            break;
                        case "Microns":
                            SharedResources.myFocuser.DisplayPositionUnits = JalrobexFocuser.PositionUnits.Microns;
                            break;
                    }
                    break;
                case "GetDisplayBrightnessValues":
                    _RetStr = SharedResources.myFocuser.DisplayBrightness.ToString();
                    break;
                case "SetDisplayBrightnessValues": // LOW, MEDIUM, HIGH, ON, OFF
                    switch (actionParameters)
                    {
                        case "LOW":
                            SharedResources.myFocuser.DisplayBrightness = JalrobexFocuser.DisplayBrightnessValues.Low;
                            break;
                        case "MEDIUM":
                            SharedResources.myFocuser.DisplayBrightness = JalrobexFocuser.DisplayBrightnessValues.Medium;
                            break;
                        case "HIGH":
                            SharedResources.myFocuser.DisplayBrightness = JalrobexFocuser.DisplayBrightnessValues.High;
                            break;
                        case "ON":
                            SharedResources.myFocuser.DisplayBrightness = JalrobexFocuser.DisplayBrightnessValues.On;
                            break;
                        case "OFF":
                            SharedResources.myFocuser.DisplayBrightness = JalrobexFocuser.DisplayBrightnessValues.Off;
                            break;
                    }
                    break;
                case "GetFirmwareVersion":
                    _RetStr = SharedResources.myFocuser.FirmwareVersion.ToString();
                    break;
                case "EnableTempProbe":
                    if (!this.Connected)
                        throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                    SharedResources.myFocuser.TempProbeDisabled = false;
                    break;
                case "DisableTempProbe":
                    if (!this.Connected)
                        throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                    SharedResources.myFocuser.TempProbeDisabled = true;
                    break;
                case "ForceAllDisconnect":
                    // Drops the hub connection for every client, not just this one.
                    SharedResources.myHub.ForceHubDisconnect();
                    break;
                case "SendCommand":
                    {
                       
                        // The parameter string goes to the device unchanged with the shared
                        // default timeout, and nothing is returned to the caller.
                        SharedResources.myFocuser.SendCommand(actionParameters, JalrobexFocuser.commandTimeout);
                        break;
                    }
                case "StoreOffsetA":
                    // Convert.ToInt32 throws on non-numeric text before WriteProfile runs, so a
                    // bad value changes neither the field nor the stored profile.
                    OffsetA = Convert.ToInt32(actionParameters);
					// WriteProfile also reads the current temperature from the shared device, so
					// storing an offset saves all four profile values together.
					WriteProfile(); // Persist device configuration values to the ASCOM Profile store.
                    break;
                case "StoreOffsetB":
                    OffsetB = Convert.ToInt32(actionParameters);
					WriteProfile(); // Persist device configuration values to the ASCOM Profile store.
                    break;
                case "GetOffsetA":
                    _RetStr = OffsetA.ToString();
                    break;
                case "GetOffsetB":
                    _RetStr = OffsetB.ToString();
                    break;
                default:
                    throw new System.ApplicationException("A supported action was requested but the driver cannot implement it. Requested Action = " + actionName + " Please contact technical support.");
            }
            return _RetStr;
        }

        public void CommandBlind(string command, bool raw)
        {
            CommandString(command, raw);
            throw new ASCOM.MethodNotImplementedException("CommandBlind");
        }

        public bool CommandBool(string command, bool raw)
        {
            CommandString(command, raw);
            throw new ASCOM.MethodNotImplementedException("CommandBool");
        }

        public string CommandString(string command, bool raw)
        {
            throw new ASCOM.MethodNotImplementedException("CommandString");
        }

        /// <summary>
        /// Disposes the trace logger and sets it to null, so members that log (SupportedActions,
        /// Description, Move and others) must not be called after Dispose.
        /// </summary>
        public void Dispose()
        {
            // Clean up the trace logger and util objects
            tl.Enabled = false;
            tl.Dispose();
            tl = null;
            if (utilities != null)
                utilities.Dispose();
            utilities = null;
            if (astroUtilities != null)
                astroUtilities.Dispose();
            astroUtilities = null;
        }

        public bool Connected
        {
            get
            {
                // Reflects only this instance's registration in the hub; another client connected
                // to the same device does not make this return true.
                return this.myHub.IsClientConnected(uniqueDriverID);
            }
            set
            {
                // Each branch returns early when the hub already has this client in the requested
                // state, so repeated sets of the same value do nothing. Otherwise the shared
                // device connection is updated first and the client is registered or removed
                // afterwards.
                if (value == true)
                {
                    if (this.myHub.IsClientConnected(uniqueDriverID))
                        return;

                    SharedResources.Connected = value;
                    this.myHub.ConnectClient(uniqueDriverID);
                }
                else
                {
                    if (!this.myHub.IsClientConnected(uniqueDriverID))
                        return;
                    SharedResources.Connected = value;
                    this.myHub.DisconnectClient(uniqueDriverID);
                }
            }
        }

        public string Description
        {
            get
            {
                driverDescription = "Local Server Driver for Jalrobex TCF-S";
                tl.LogMessage("Description Get", driverDescription);
                return driverDescription;
            }
        }

        public string DriverInfo
        {
            get
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                string driverInfo = "Version: " + String.Format(CultureInfo.InvariantCulture, "{0}.{1}", version.Major, version.Minor);
                tl.LogMessage("DriverInfo Get", driverInfo);
                return driverInfo;
            }
        }

        public string DriverVersion
        {
            get
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                string driverVersion = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", version.Major, version.Minor);
                tl.LogMessage("DriverVersion Get", driverVersion);
                return driverVersion;
            }
        }

        public short InterfaceVersion
        {
            // set by the driver wizard
            get
            {
                tl.LogMessage("InterfaceVersion Get", "2");
                return 2;
            }
        }

        public string Name
        {
            get
            {
                string name = "Jalrobex TCF-S";
                tl.LogMessage("Name Get", name);
                return name;
            }
        }

        #endregion

        #region IFocuser Implementation
        
		public bool Absolute
        {
            get
            {
                tl.LogMessage("Absolute Get", true.ToString());
                return true; // This is an absolute focuser
            }
        }

        public void Halt()
        {
            tl.LogMessage("Halt", "Not implemented");
            throw new ASCOM.MethodNotImplementedException("Halt");
        }

        public bool IsMoving
        {
            get
            {
                if (!this.Connected)
                    throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                tl.LogMessage("IsMoving Get", false.ToString());
                return SharedResources.myFocuser.IsMoving;
            }
        }

        public bool Link
        {
            get
            {
                tl.LogMessage("Link Get", this.Connected.ToString());
                // Link is a thin alias; reads and writes behave exactly like Connected, including
                // the per-client checks.
                return this.Connected; // Direct function to the connected method, the Link method is just here for backwards compatibility
            }
            set
            {
                tl.LogMessage("Link Set", value.ToString());
                this.Connected = value; // Direct function to the connected method, the Link method is just here for backwards compatibility
            }
        }
		
        public int MaxIncrement
        {
            get
            {
				if (!Connected)
                        throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                // MaxIncrement and MaxStep both return MaxSteps, so clients may request a single
                // move across the whole travel range.
                return SharedResources.myFocuser.MaxSteps; // Maximum change in one move
            }
        }

        public int MaxStep
        {
            get
            {
				if (!Connected)
                        throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
				return SharedResources.myFocuser.MaxSteps; // Maximum extent of the focuser
            }
        }

        /// <summary>
        /// Blocks the caller until the move finishes or a timeout expires. Moves are refused while
        /// the device is in temperature compensation mode, since the device is then positioning
        /// itself.
        /// </summary>
        public void Move(int Position)
        {
            tl.LogMessage("Move", Position.ToString());
            
            if (!this.Connected)
                throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
            
            try
            {
                EventLogger.LogMessage("Attempting to move to " + Position.ToString() + " while in " + SharedResources.myFocuser.ConnectionState.ToString(), TraceLevel.Info);

                if (SharedResources.myFocuser.ConnectionState == JalrobexFocuser.ConnectionStates.TempCompMode)
                    throw new ASCOM.InvalidOperationException("Attempted to move while in TempComp Mode");

                EventLogger.LogMessage("MOVING TO " + Position.ToString(), TraceLevel.Verbose);
                // Logs only; the new target is written whether or not the previous move is still
                // running.
                if (IsMoving)
                    EventLogger.LogMessage("*Waiting for previous move to finish", TraceLevel.Verbose);

                // Setting TargetPosition on the shared device object starts the move; the loop
                // below only waits.
                SharedResources.myFocuser.TargetPosition = Position;

                EventLogger.LogMessage("Waiting for CurrentPosition == TargetPosition", TraceLevel.Verbose);

                // Polls every 100 ms and stops after 600 polls, roughly 60 seconds; when that
                // limit is hit, Move returns normally even if the position was not reached.
                int _Sloop = 0;
                while (SharedResources.myFocuser.CurrentPosition != SharedResources.myFocuser.TargetPosition)
                {
                    Thread.Sleep(100);
                    _Sloop++;
                    if (_Sloop > 600)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogMessage(ex);
                throw ex;
            }
        }

        public int Position
        {
            get
            {
                if (!this.Connected)
                    throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                if (this.Connected)
                {
                    try
                    {
                        // AutoRefresh updates the device state before the position is read, so the
                        // value returned is fresh rather than cached.
                        SharedResources.myFocuser.AutoRefresh();
                    }
                    catch (Exception ex)
                    {
                        // Only the exception with this exact message is treated as lost
                        // communication; it disconnects every hub client and resets the shared
                        // connections before being rethrown, while other exceptions are rethrown
                        // with no cleanup.
                        if (ex.Message == "Communication with the device has been lost. The device state will now be set to Disconnected.")
                        {
                            myHub.ForceHubDisconnect();
                            SharedResources.ResetConnections();
                        }
                        throw ex;
                    }
                }
                return SharedResources.myFocuser.CurrentPosition; // Return the focuser position

            }
        }
        
        public double StepSize
        {
            get
            {
				if (!Connected)
                        throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
				return SharedResources.myFocuser.StepSize;
            }
        }

        public bool TempComp
        {
            get
            {
				if (!Connected)
					throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                
                // Temperature compensation is on exactly when the shared device is in
                // TempCompMode; any other state, Sleep included, reports false.
                if (SharedResources.myFocuser.ConnectionState == JalrobexFocuser.ConnectionStates.TempCompMode)
                return true;
				
                return false;
            }
            set
            {   
				try
				{
					if (!Connected)
						throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");

					// Turning compensation on is refused when the probe is disabled. The state is
					// read back after being set, and a device that did not switch causes a
					// DriverException.
					if (value == true)
					{
                        EventLogger.LogMessage("Attempting to turn Temp Comp ON", TraceLevel.Info);

						if (SharedResources.myFocuser.TempProbeDisabled)
							throw new ASCOM.NotImplementedException("The temperature probe is disabled");

						SharedResources.myFocuser.ConnectionState = JalrobexFocuser.ConnectionStates.TempCompMode;

						if (SharedResources.myFocuser.ConnectionState != JalrobexFocuser.ConnectionStates.TempCompMode)
						{
							throw new ASCOM.DriverException("Device failed to enter TempComp Mode");
						}
					}
					else
					{
                        EventLogger.LogMessage("Attempting to turn Temp Comp OFF", TraceLevel.Info);

						// Turning compensation off always returns the device to SerialMode,
						// whatever state it was in before.
						SharedResources.myFocuser.ConnectionState = JalrobexFocuser.ConnectionStates.SerialMode;
					}
				}
				catch(Exception ex)
				{
                    EventLogger.LogMessage(ex);
					throw new ASCOM.DriverException("Failed to set temp comp mode = " + value.ToString() + "\n Exception throw was: " + ex.ToString());
				}
            }
        }

        public bool TempCompAvailable
        {
            get
            {
				if (!this.Connected)
                    throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                
                // Availability follows the probe switch, which the EnableTempProbe and
                // DisableTempProbe actions set.
                return !SharedResources.myFocuser.TempProbeDisabled;
            }
        }

        public double Temperature
        {
			get
            {
                try
                {
                    if (!Connected)
                        throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                    return SharedResources.myFocuser.CurrentTemperature;

                }
                catch (Exception ex)
                {
                    // The connection is checked again so a disconnect is reported as
                    // NotConnectedException; all other read failures are logged and wrapped in a
                    // DriverException.
                    if (!Connected)
                        throw new ASCOM.NotConnectedException("Operation cannot be completed. Device is not connected.");
                    EventLogger.LogMessage(ex);
                    throw new ASCOM.DriverException("Error Getting Temperature", ex);
                }

            }
        }

		/// <summary>
		/// Each value is read in its own try block, so one bad entry does not block the others. On
		/// failure a default is written to the profile, but the field keeps the value it had, which
		/// for lastTemp is 0 and not the stored "-274".
		/// </summary>
		internal void ReadProfile()
		{
			using (Profile driverProfile = new Profile())
			{
				driverProfile.DeviceType = "Focuser";
				// When the stored flag cannot be read, the catch writes back the current static
				// value, so the next read succeeds.
				try{ traceState = Convert.ToBoolean(driverProfile.GetValue(Focuser.driverID, Focuser.traceStateProfileName, string.Empty, Focuser.traceStateDefault)); } 
				catch {	driverProfile.WriteValue(Focuser.driverID, Focuser.traceStateProfileName, traceState.ToString()); }
                try { lastTemp = Convert.ToDouble(driverProfile.GetValue(Focuser.driverID, "Temperature", string.Empty)); }
                catch { driverProfile.WriteValue(Focuser.driverID, "Temperature", "-274"); }
                try { OffsetA = Convert.ToInt32(driverProfile.GetValue(Focuser.driverID, "OffsetA", string.Empty)); }
                catch { driverProfile.WriteValue(Focuser.driverID, "OffsetA", "0000"); }
                try { OffsetB = Convert.ToInt32(driverProfile.GetValue(Focuser.driverID, "OffsetB", string.Empty)); }
                catch { driverProfile.WriteValue(Focuser.driverID, "OffsetB", "0000"); }
            }
		}
		
		/// <summary>
        /// Write the device configuration to the  ASCOM  Profile store
        /// </summary>
		internal void WriteProfile()
		{
			// Writes all four values every time; the temperature comes from the shared device, so
			// SharedResources.myFocuser must exist when this runs.
			using (Profile driverProfile = new Profile())
			{
				driverProfile.DeviceType = "Focuser";
				driverProfile.WriteValue(Focuser.driverID, traceStateProfileName, traceState.ToString());
                driverProfile.WriteValue(Focuser.driverID, "Temperature", SharedResources.myFocuser.CurrentTemperature.ToString());
                driverProfile.WriteValue(Focuser.driverID, "OffsetA", OffsetA.ToString());
                driverProfile.WriteValue(Focuser.driverID, "OffsetB", OffsetB.ToString());
            }
		}
        #endregion

    }
}
