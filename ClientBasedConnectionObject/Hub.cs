using Jalrobex;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace ClientBasedConnectionObject
{
	// This is the class that represents the client-based connection type.
	//
	// Genrally speaking, there's a good bit of static mojo that
	// has to happen to make all this work. Just keep in mind (while
	// trying to decipher the code) that you made this complex connection
	// type for a reason.
	//
	public class Hub
	{
		private const char newline = '\n';

		/// <summary>
		/// Maps each client ID to its connection state; an entry set to false is a known but
		/// disconnected client. Shared by all Hub instances, with no locking.
		/// </summary>
		private static Dictionary<string, bool> clientConnections;

		// Allow easy access to the instance of the driver.
		private static Hub instance;

		/// <summary>
		/// Private constructor, because this class should be a singleton.
		/// </summary>
		/// <param name="driverId"></param>
		// Constructor is caller b the instance method.
		private Hub(string driverId)
		{
			Jalrobex.EventLogger.LogMessage("Constructing NON-STATIC Hub class instance " + driverId, TraceLevel.Info);
			// Replaces the whole map, so building another instance would drop every client
			// recorded so far.
			Hub.clientConnections = new Dictionary<string, bool>();
		}

		static Hub()
		{
			// Execute our static constructor stuff here.
			Hub.clientConnections = new Dictionary<string, bool>();
			Jalrobex.EventLogger.LogMessage("Constructing STATIC Hub class.", TraceLevel.Info);

			// The instance is created here, so the null check in Instance only runs if the field
			// is cleared.
			Hub.instance = new Hub("Hub");
		}

		/// <summary>
		/// Allow ease-of-access to the singleton instance.
		/// </summary>
		public static Hub Instance
		{
			get
			{
				if (Hub.instance == null)
				{
					Hub.instance = new Hub("Hub");
				}

				return Hub.instance;
			}
		}

		public static bool aClientIsStillConnected
		{
			get
			{
				// Counts only entries whose value is true; IDs that are registered but
				// disconnected do not count.
				if (Hub.clientConnections.Count(c => c.Value) > 0)
				{
					return true;
				}

				return false;
			}
		}

		private static void EndAsyncEvent(IAsyncResult iar)
		{
			var ar = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
			var invokedMethod = (EventHandler)ar.AsyncDelegate;

			try
			{
				// EndInvoke rethrows any exception from the handler; it is caught here so it is
				// not lost on a pool thread.
				invokedMethod.EndInvoke(iar);
			}
			catch
			{
				Console.WriteLine("An event listener went kaboom!");
			}
		}

		private void TriggerAnEvent(EventHandler EH)
		{
			if (EH == null)
			{
				return;
			}

			var handlers = EH.GetInvocationList();
			if (handlers != null)
			{
				for (int i = 0; i < handlers.Count(); i++)
				{
					var toInvoke = (EventHandler)handlers[i];
					// Each handler runs asynchronously on its own, so one that throws does not
					// stop the rest from being called.
					toInvoke.BeginInvoke(this, EventArgs.Empty,
										EndAsyncEvent, new object[] { });
				}
			}
		}

		/// <summary>
		/// Force the Hub to disconnect (so that it can be destroyed).
		/// </summary>
		public void ForceHubDisconnect()
		{
			Jalrobex.EventLogger.LogMessage("Forcing All Clients and Hub to disconnect", TraceLevel.Info);

			// Removes the IDs too, so GetUniqueDriverId can hand out names that were used before.
			Hub.clientConnections.Clear();
		}

		/// <summary>
		/// This method takes an initial driver name and iterates it until there
		/// are no collosions with any id already stored in the engine.
		/// It then stores your driver and returns a usable and unique id.
		/// </summary>
		/// <param name="baseDriverId"></param>
		/// <returns></returns>
		public static string GetUniqueDriverId(string baseDriverId)
		{
			int iterNumber = 0;
			string uniqueDriverId = baseDriverId;
			// For base "Hub", if "Hub" and "Hub0" are taken, the result is "Hub1". Numbers restart
			// at 0 on every call.
			while (clientConnections.ContainsKey(uniqueDriverId))
			{
				uniqueDriverId = baseDriverId + iterNumber.ToString();
				iterNumber++;
			}

			Jalrobex.EventLogger.LogMessage("Acquired unique Driver id (" + uniqueDriverId + ") for driver with base ID " + baseDriverId, TraceLevel.Info);

			// Reserves the ID as disconnected right away, so the next call cannot return it again.
			Hub.clientConnections.Add(uniqueDriverId, false);
			return uniqueDriverId;
		}

		public void ConnectClient(string uniqueID)
		{
			Jalrobex.EventLogger.LogMessage("Request received to connect client: " + uniqueID, TraceLevel.Info);
			
			// If the key doesn't exist yet, add it.
			if (!Hub.clientConnections.ContainsKey(uniqueID))
			{
				Hub.clientConnections.Add(uniqueID, true);
			}
			else // Otherwise update its value.
			{
				Hub.clientConnections[uniqueID] = true;
			}
		}

		public void DisconnectClient(string uniqueID)
		{
			Jalrobex.EventLogger.LogMessage("Disconnecting Client: " + uniqueID, TraceLevel.Info);
			if (Hub.clientConnections.ContainsKey(uniqueID))
			{
				Hub.clientConnections[uniqueID] = false;
			}
			else
			{
				Jalrobex.EventLogger.LogMessage("Attempted to disconnect client (" + uniqueID + ") but item was not found in connection list.", TraceLevel.Warning);
			}
		}
		/// <summary>
		/// An unknown ID is reported as not connected rather than raising an error.
		/// </summary>
		public bool IsClientConnected(string uniqueID)
		{
			if (!Hub.clientConnections.ContainsKey(uniqueID))
			{
				return false;
			}
	
			return clientConnections[uniqueID];
		}
	}
}
