using System;
using System.Runtime.InteropServices;

namespace Belvador
{
    /// <summary>A mail subject and an HTML template whose {Content} takes the message.</summary>
    public class EmailTemplate
    {
        public string Subject { get; set; }
        public string Template { get; set; }

        public string MailMerge(string content)
        {
            return (Template ?? "{Content}").Replace("{Content}", content);
        }
    }

    /// <summary>Keeps Windows from sleeping while the desktop program receives data.</summary>
    public static class NativeCalls
    {
        const uint ES_CONTINUOUS = 0x80000000;
        const uint ES_SYSTEM_REQUIRED = 0x00000001;

        [DllImport("kernel32.dll")]
        static extern uint SetThreadExecutionState(uint esFlags);

        public static void PreventSleep()
        {
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
        }

        public static void AllowSleep()
        {
            SetThreadExecutionState(ES_CONTINUOUS);
        }
    }

    /// <summary>Stored dates are UTC; the screens show them in a time zone.</summary>
    public static class TimeZone
    {
        public static DateTime GetLocalTime(DateTime utc, TimeZoneInfo timeZone)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), timeZone);
        }

        public static DateTime GetUTCFromLocal(DateTime local, TimeZoneInfo timeZone)
        {
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), timeZone);
        }
    }
}
