using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ASCOM.WeldaZo;
using Jalrobex;
using Xunit;

// The driver's state is shared by all its clients, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeldaZo.Tests
{
    /// <summary>
    /// A new device stand-in behind a pseudo-terminal, saved as the driver's port, with no
    /// client connected.
    /// </summary>
    public sealed class Device : IDisposable
    {
        public readonly string Port = Path.Combine(Path.GetTempPath(), "jalrobex-" + Guid.NewGuid().ToString("N"));
        private readonly Process socat;

        public Device()
        {
            // Clients of earlier tests must not disconnect, when collected, a new client that has
            // been given the same ID.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            SharedResources.myHub.ForceHubDisconnect();
            SharedResources.ResetConnections();

            string device = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalrobexDevice.exe");
            socat = Process.Start(new ProcessStartInfo("socat", "PTY,link=" + Port + ",raw,echo=0,ignoreeof EXEC:\"mono " + device + "\"") { UseShellExecute = false });
            for (int i = 0; i < 100 && !File.Exists(Port); i++)
                Thread.Sleep(50);
            SharedResources.myFocuser.SavedSerialPortName = Port;
        }

        public Focuser Connect()
        {
            var focuser = new Focuser();
            focuser.Connected = true;
            return focuser;
        }

        public void Stop()
        {
            if (!socat.HasExited)
                socat.Kill();
            socat.WaitForExit();
        }

        public void Dispose()
        {
            SharedResources.myFocuser.ConnectionState = JalrobexFocuser.ConnectionStates.Disconnected;
            Stop();
        }
    }
}
