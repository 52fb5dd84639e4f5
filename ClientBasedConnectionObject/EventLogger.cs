using System;
using System.Diagnostics;
using System.IO;

namespace Jalrobex
{
	/// <summary>
	/// The driver's event log: each message is appended, with its time and level, to
	/// Jalrobex.log in the temporary folder. Shared by the hub and every client.
	/// </summary>
	public static class EventLogger
	{
		private static readonly object fileLock = new object();
		private static readonly string logFile = Path.Combine(Path.GetTempPath(), "Jalrobex.log");

		public static void LogMessage(string message, TraceLevel level)
		{
			lock (fileLock)
			{
				File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level.ToString() + ": " + message + Environment.NewLine);
			}
		}

		public static void LogMessage(Exception ex)
		{
			LogMessage(ex.GetType().FullName + ": " + ex.Message + Environment.NewLine + ex.StackTrace, TraceLevel.Error);
		}
	}
}
