using System;
using System.Diagnostics;
using System.IO;

namespace EllaTix
{
    /// <summary>
    /// The application's event log: entries go to RIEventLog.log beside the program (and to Trace).
    /// </summary>
    public static class RIEventLog
    {
        static readonly object _Lock = new object();

        internal static string LogFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RIEventLog.log"); }
        }

        public static void WriteEntry(string message)
        {
            string entry = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, message, Environment.NewLine);
            Trace.Write(entry);
            lock (_Lock)
            {
                File.AppendAllText(LogFile, entry);
            }
        }
    }
}
