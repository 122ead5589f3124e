/*
 * Bundles one Notification with a reading and a device name and type, all mutable through plain
 * property setters.
 */
using Belvador;

namespace ZalleDex
{
    public class emaildata
    {
        private Notification notification;
        private string reading;
        private string deviceName;
        private string deviceType;

        public Notification Noti { get => notification; set => notification = value; }
        public string Reading { get => reading; set => reading = value; }
        public string DeviceName { get => deviceName; set => deviceName = value; }
        public string DeviceType { get => deviceType; set => deviceType = value; }

        /// <summary>
        /// Assigns through the properties, which write straight to the backing fields; no argument
        /// is checked, so null values are stored as given.
        /// </summary>
        public emaildata(Notification noti, string reading, string deviceName, string deviceType)
        {
            Noti = noti;
            Reading = reading;
            DeviceName = deviceName;
            DeviceType = deviceType;
        }
    }
}
