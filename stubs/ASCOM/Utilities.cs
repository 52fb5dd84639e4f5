// Stand-in for the ASCOM Platform's utilities: the profile store, the trace logger and Util.
using System;
using System.IO;
using Microsoft.Win32;

namespace ASCOM.Utilities
{
    /// <summary>
    /// Keeps each driver's values in the current user's registry, under
    /// Software\ASCOM\&lt;DeviceType&gt; Drivers\&lt;driver id&gt;, so they survive restarts.
    /// </summary>
    public class Profile : IDisposable
    {
        public string DeviceType { get; set; }

        private RegistryKey OpenKey(string DriverID, string SubKey)
        {
            string path = @"Software\ASCOM\" + DeviceType + @" Drivers\" + DriverID;
            if (!string.IsNullOrEmpty(SubKey))
                path += @"\" + SubKey;
            return Registry.CurrentUser.CreateSubKey(path);
        }

        /// <summary>
        /// A value that is missing gives an empty string.
        /// </summary>
        public string GetValue(string DriverID, string Name, string SubKey)
        {
            return GetValue(DriverID, Name, SubKey, "");
        }

        public string GetValue(string DriverID, string Name, string SubKey, string DefaultValue)
        {
            using (RegistryKey key = OpenKey(DriverID, SubKey))
            {
                return (string)key.GetValue(Name, DefaultValue);
            }
        }

        public void WriteValue(string DriverID, string Name, string Value)
        {
            using (RegistryKey key = OpenKey(DriverID, ""))
            {
                key.SetValue(Name, Value);
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Appends each message, with its time and identifier, to a log file while Enabled.
    /// </summary>
    public class TraceLogger : IDisposable
    {
        private static readonly object fileLock = new object();
        private readonly string logFileName;

        public TraceLogger(string LogFileName, string LogFileType)
        {
            logFileName = LogFileName;
            if (string.IsNullOrEmpty(logFileName))
                logFileName = Path.Combine(Path.GetTempPath(), "ASCOM." + LogFileType + ".txt");
        }

        public bool Enabled { get; set; }

        public void LogMessage(string Identifier, string Message)
        {
            if (!Enabled)
                return;
            lock (fileLock)
                File.AppendAllText(logFileName, DateTime.Now.ToString("HH:mm:ss.fff") + " " + Identifier + " " + Message + Environment.NewLine);
        }

        public void Dispose()
        {
        }
    }

    public class Util : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace ASCOM.Astrometry.AstroUtils
{
    public class AstroUtils : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
