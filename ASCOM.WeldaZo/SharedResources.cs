using ClientBasedConnectionObject;
using Jalrobex;

namespace ASCOM.WeldaZo
{
    /// <summary>
    /// What all clients share: the hub and the one device, which is connected while at least one
    /// client is.
    /// </summary>
    public static class SharedResources
    {
        private static readonly object connectionLock = new object();
        private static int connections;

        public static readonly JalrobexFocuser myFocuser = new JalrobexFocuser();

        public static Hub myHub
        {
            get { return Hub.Instance; }
        }

        /// <summary>
        /// Counts the connected clients. The first connects the device, and only a client whose
        /// connection worked is counted; the last one out disconnects it.
        /// </summary>
        public static bool Connected
        {
            set
            {
                lock (connectionLock)
                {
                    if (value)
                    {
                        if (myFocuser.ConnectionState == JalrobexFocuser.ConnectionStates.Disconnected)
                            myFocuser.ConnectionState = JalrobexFocuser.ConnectionStates.SerialMode;
                        connections++;
                    }
                    else if (--connections <= 0)
                    {
                        connections = 0;
                        myFocuser.ConnectionState = JalrobexFocuser.ConnectionStates.Disconnected;
                    }
                }
            }
        }

        /// <summary>
        /// The hub has dropped every client, so none is counted any more.
        /// </summary>
        public static void ResetConnections()
        {
            lock (connectionLock)
            {
                connections = 0;
            }
        }
    }
}
