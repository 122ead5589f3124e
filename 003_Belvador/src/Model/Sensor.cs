/*
 * Keeps a sensor's settings and turns them into the byte commands that write its configuration
 * sectors, and back again. GeneralConfig, ProfileConfig and SensorhoodConfig each build a 22-byte
 * write request through SectorWrite and Put, and ReadConfig decodes the 16 data bytes of a
 * reported sector into the same properties. Save builds the four sectors from the stored row and
 * from this object and compares them with SameBytes, so the dirty flags follow the bytes rather
 * than which property was set. MarkClean clears every flag. The nested SensorAccess classes list a
 * network's sensors and remove a sensor's rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// A wireless sensor of the local network. Its settings travel to the sensor as four 16-byte
    /// configuration sectors (24, 25 general; 28, 29 profile) written through the gateway; Save marks
    /// a sector dirty when its bytes differ from the stored ones, and the gateway server sends the
    /// dirty sectors until the sensor acknowledges them.
    /// </summary>
    [DBClass("Sensor")]
    public class Sensor : BaseDBObject, INotifyPropertyChanged
    {
        #region Variables
        /// <summary>
        /// long.MinValue marks a sensor not yet saved; Save skips the sector comparison while the
        /// id still holds it.
        /// </summary>
        long _SensorID = long.MinValue;
        [DBProp("SensorID", IsPrimaryKey = true)]
        public long SensorID { get { return _SensorID; } set { _SensorID = value; } }

        long _AccountID = 0;
        [DBProp("AccountID")]
        public long AccountID { get { return _AccountID; } set { _AccountID = value; } }

        long _CSNetID = long.MinValue;
        [DBProp("CSNetID")]
        [DBForeignKey("CSNet", "CSNetID")]
        public long CSNetID { get { return _CSNetID; } set { _CSNetID = value; } }

        string _SensorName = string.Empty;
        [DBProp("SensorName", MaxLength = 255, AllowNull = true)]
        public string SensorName { get { return _SensorName; } set { _SensorName = value; } }

        long _BelvadorApplicationID = long.MinValue;
        [DBProp("BelvadorApplicationID")]
        public long BelvadorApplicationID { get { return _BelvadorApplicationID; } set { _BelvadorApplicationID = value; } }

        long _SensorTypeID = long.MinValue;
        [DBProp("SensorTypeID")]
        public long SensorTypeID { get { return _SensorTypeID; } set { _SensorTypeID = value; } }

        long _PowerSourceID = long.MinValue;
        [DBProp("PowerSourceID")]
        public long PowerSourceID { get { return _PowerSourceID; } set { _PowerSourceID = value; } }

        string _FirmwareVersion = "1.0.0.0";
        [DBProp("FirmwareVersion", MaxLength = 50, AllowNull = true)]
        public string FirmwareVersion { get { return _FirmwareVersion; } set { _FirmwareVersion = value; } }

        string _RadioBand = string.Empty;
        [DBProp("RadioBand", MaxLength = 50, AllowNull = true)]
        public string RadioBand { get { return _RadioBand; } set { _RadioBand = value; } }

        /// <summary>
        /// An inactive sensor is skipped by Notification.LoadNonActivity.
        /// </summary>
        bool _IsActive = true;
        [DBProp("IsActive")]
        public bool IsActive { get { return _IsActive; } set { _IsActive = value; } }

        /// <summary>
        /// LoadByCsNetID leaves out rows with this set; RemoveSensor deletes the rows instead.
        /// </summary>
        bool _IsDeleted = false;
        [DBProp("IsDeleted")]
        public bool IsDeleted { get { return _IsDeleted; } set { _IsDeleted = value; } }

        bool _IsSleeping = false;
        [DBProp("IsSleeping")]
        public bool IsSleeping { get { return _IsSleeping; } set { _IsSleeping = value; } }

        /// <summary>
        /// Set by SetDefaults for a new sensor and cleared by SetLastDataMessage.
        /// </summary>
        bool _IsNewToNetwork = false;
        [DBProp("IsNewToNetwork")]
        public bool IsNewToNetwork { get { return _IsNewToNetwork; } set { _IsNewToNetwork = value; } }

        bool _SendNotification = true;
        [DBProp("SendNotification")]
        public bool SendNotification { get { return _SendNotification; } set { _SendNotification = value; } }

        /// <summary>
        /// Starting at DateTime.MinValue makes a sensor that has never reported count as silent in
        /// Notification.LoadNonActivity.
        /// </summary>
        DateTime _LastCommunicationDate = DateTime.MinValue;
        [DBProp("LastCommunicationDate")]
        public DateTime LastCommunicationDate { get { return _LastCommunicationDate; } set { _LastCommunicationDate = value; } }

        // heartbeat (minutes), aware-state heartbeat (minutes), inactivity limit (minutes)
        double _ReportInterval = 120;
        /// <summary>
        /// Sent in whole seconds: GeneralConfig multiplies by 60 and the uint cast drops the
        /// fraction, so 2.51 minutes goes out as 150 seconds and ReadConfig brings back 2.5.
        /// </summary>
        [DBProp("ReportInterval")]
        public double ReportInterval { get { return _ReportInterval; } set { _ReportInterval = value; } }

        double _ActiveStateInterval = 120;
        [DBProp("ActiveStateInterval")]
        public double ActiveStateInterval { get { return _ActiveStateInterval; } set { _ActiveStateInterval = value; } }

        /// <summary>
        /// Written as 16 bits, so only 0 to 65535 round-trip. Notification.LoadNonActivity uses
        /// this value when an inactivity alert gives no usable minutes.
        /// </summary>
        int _MinimumCommunicationFrequency = 245;
        [DBProp("MinimumCommunicationFrequency")]
        public int MinimumCommunicationFrequency { get { return _MinimumCommunicationFrequency; } set { _MinimumCommunicationFrequency = value; } }

        /// <summary>
        /// TransmitOffset through EventDetectionPeriod, BiStable and DataLog each take one byte of
        /// a sector. They are cast without a range check, so only 0 to 255 round-trip and 256 goes
        /// out as 0.
        /// </summary>
        int _TransmitOffset = 0;
        [DBProp("TransmitOffset")]
        public int TransmitOffset { get { return _TransmitOffset; } set { _TransmitOffset = value; } }

        int _MaximumNetworkHops = 0;
        [DBProp("MaximumNetworkHops")]
        public int MaximumNetworkHops { get { return _MaximumNetworkHops; } set { _MaximumNetworkHops = value; } }

        int _Recovery = 2;
        [DBProp("Recovery")]
        public int Recovery { get { return _Recovery; } set { _Recovery = value; } }

        int _MeasurementsPerTransmission = 1;
        [DBProp("MeasurementsPerTransmission")]
        public int MeasurementsPerTransmission { get { return _MeasurementsPerTransmission; } set { _MeasurementsPerTransmission = value; } }

        int _EventDetectionType = 0;
        [DBProp("EventDetectionType")]
        public int EventDetectionType { get { return _EventDetectionType; } set { _EventDetectionType = value; } }

        int _EventDetectionPeriod = 0;
        [DBProp("EventDetectionPeriod")]
        public int EventDetectionPeriod { get { return _EventDetectionPeriod; } set { _EventDetectionPeriod = value; } }

        int _RearmTime = 0;
        [DBProp("RearmTime")]
        public int RearmTime { get { return _RearmTime; } set { _RearmTime = value; } }

        int _BiStable = 0;
        [DBProp("BiStable")]
        public int BiStable { get { return _BiStable; } set { _BiStable = value; } }

        bool _DataLog = false;
        [DBProp("DataLog")]
        public bool DataLog { get { return _DataLog; } set { _DataLog = value; } }

        /// <summary>
        /// Minutes of the day, each sent as 16 bits in sector 25; SetTimeOfDayActive keeps them
        /// within 0 to 1439.
        /// </summary>
        long _ActiveStartMinute = 0;
        [DBProp("ActiveStartMinute")]
        public long ActiveStartMinute { get { return _ActiveStartMinute; } set { _ActiveStartMinute = value; } }

        long _ActiveEndMinute = 0;
        [DBProp("ActiveEndMinute")]
        public long ActiveEndMinute { get { return _ActiveEndMinute; } set { _ActiveEndMinute = value; } }

        /// <summary>
        /// Hysteresis, the thresholds and the four calibrations are written and read as unsigned
        /// 32-bit values, so only 0 to 4294967295 round-trip; -1 comes back from ReadConfig as
        /// 4294967295.
        /// </summary>
        long _Hysteresis = 0;
        [DBProp("Hysteresis")]
        public long Hysteresis { get { return _Hysteresis; } set { _Hysteresis = value; } }

        long _MinimumThreshold = 0;
        [DBProp("MinimumThreshold")]
        public long MinimumThreshold { get { return _MinimumThreshold; } set { _MinimumThreshold = value; } }

        long _MaximumThreshold = 0;
        [DBProp("MaximumThreshold")]
        public long MaximumThreshold { get { return _MaximumThreshold; } set { _MaximumThreshold = value; } }

        long _Calibration1 = 0;
        [DBProp("Calibration1")]
        public long Calibration1 { get { return _Calibration1; } set { _Calibration1 = value; } }

        long _Calibration2 = 0;
        [DBProp("Calibration2")]
        public long Calibration2 { get { return _Calibration2; } set { _Calibration2 = value; } }

        long _Calibration3 = 0;
        [DBProp("Calibration3")]
        public long Calibration3 { get { return _Calibration3; } set { _Calibration3 = value; } }

        long _Calibration4 = 0;
        [DBProp("Calibration4")]
        public long Calibration4 { get { return _Calibration4; } set { _Calibration4 = value; } }

        /// <summary>
        /// One flag per sector, for 24, 25, 28 and 29 in that order. Save sets them and MarkClean
        /// clears them together.
        /// </summary>
        bool _GeneralConfigDirty = false;
        [DBProp("GeneralConfigDirty")]
        public bool GeneralConfigDirty { get { return _GeneralConfigDirty; } set { _GeneralConfigDirty = value; } }

        bool _GeneralConfig2Dirty = false;
        [DBProp("GeneralConfig2Dirty")]
        public bool GeneralConfig2Dirty { get { return _GeneralConfig2Dirty; } set { _GeneralConfig2Dirty = value; } }

        bool _ProfileConfigDirty = false;
        [DBProp("ProfileConfigDirty")]
        public bool ProfileConfigDirty { get { return _ProfileConfigDirty; } set { _ProfileConfigDirty = value; } }

        bool _ProfileConfig2Dirty = false;
        [DBProp("ProfileConfig2Dirty")]
        public bool ProfileConfig2Dirty { get { return _ProfileConfig2Dirty; } set { _ProfileConfig2Dirty = value; } }

        /// <summary>
        /// Not part of IsDirty, but CanUpdate also waits on it; MarkClean clears it.
        /// </summary>
        bool _PendingActionControlCommand = false;
        [DBProp("PendingActionControlCommand")]
        public bool PendingActionControlCommand { get { return _PendingActionControlCommand; } set { _PendingActionControlCommand = value; } }

        bool _ForceToBootloader = false;
        [DBProp("ForceToBootloader")]
        public bool ForceToBootloader { get { return _ForceToBootloader; } set { _ForceToBootloader = value; } }

        /// <summary>
        /// Covers sector 26, which Save never compares and IsDirty does not include; in this class
        /// only MarkClean changes it.
        /// </summary>
        bool _SensorhoodConfigDirty = false;
        [DBProp("SensorhoodConfigDirty")]
        public bool SensorhoodConfigDirty { get { return _SensorhoodConfigDirty; } set { _SensorhoodConfigDirty = value; } }

        long _SensorhoodID = 0;
        [DBProp("SensorhoodID")]
        public long SensorhoodID { get { return _SensorhoodID; } set { _SensorhoodID = value; } }
        #endregion

        #region Derived
        /// <summary>A Wi-Fi sensor (sensor type 4) is its own gateway and is not registered on a radio network.</summary>
        public bool IsWiFiSensor { get { return SensorTypeID == 4; } }

        /// <summary>Any configuration sector waiting to be written to the sensor.</summary>
        public override bool IsDirty { get { return GeneralConfigDirty || GeneralConfig2Dirty || ProfileConfigDirty || ProfileConfig2Dirty; } }

        /// <summary>Settings may be edited while no earlier change waits for the sensor.</summary>
        public bool CanUpdate { get { return !IsDirty && !PendingActionControlCommand; } }

        /// <summary>
        /// Example: ActiveStartMinute 1410 gives 23:30.
        /// </summary>
        public TimeSpan ActiveStartTime { get { return TimeSpan.FromMinutes(ActiveStartMinute); } }
        public TimeSpan ActiveEndTime { get { return TimeSpan.FromMinutes(ActiveEndMinute); } }

        /// <summary>
        /// Each of these runs a load on every read; PowerSource is answered from its hourly cache.
        /// </summary>
        public BelvadorApplication BelvadorApplication { get { return BelvadorApplication.Load(BelvadorApplicationID); } }
        public PowerSource PowerSource { get { return PowerSource.Load(PowerSourceID); } }
        public SensorType SensorType { get { return SensorType.Load(SensorTypeID); } }

        /// <summary>
        /// Loaded on first read and kept afterwards. A null load result is not kept, so the next
        /// read queries again; SetLastDataMessage replaces the value directly.
        /// </summary>
        DataMessage _LastDataMessage = null;
        public DataMessage LastDataMessage
        {
            get
            {
                if (_LastDataMessage == null) _LastDataMessage = DataMessage.LoadLastBySensor(SensorID);
                return _LastDataMessage;
            }
            set { _LastDataMessage = value; }
        }
        #endregion

        #region Property changes
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Events are raised only while this is false; EnablePropertyChangedEvent sets it back to
        /// false for a whole list.
        /// </summary>
        public bool SuppressPropertyChangedEvent { get; set; }

        public void OnPropertyChanged(string propertyName)
        {
            if (!SuppressPropertyChangedEvent && PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public static void EnablePropertyChangedEvent(List<Sensor> list)
        {
            foreach (Sensor s in list) s.SuppressPropertyChangedEvent = false;
        }
        #endregion

        #region Settings
        /// <summary>
        /// The parameterless form treats the sensor as new.
        /// </summary>
        public void SetDefaults() { SetDefaults(true); }

        /// <summary>Default settings for the sensor's application; a new sensor also gets registered and sent every sector.</summary>
        public void SetDefaults(bool isNewSensor)
        {
            MeasurementsPerTransmission = 1;
            TransmitOffset = 0;
            MaximumNetworkHops = 0;
            Recovery = 2;
            RearmTime = 0;
            EventDetectionType = 0;
            EventDetectionPeriod = 0;
            ActiveStartMinute = 0;
            ActiveEndMinute = 0;
            // Hysteresis and thresholds come from BelvadorApplicationBase, and calibration goes
            // back to zero.
            Hysteresis = BelvadorApplicationBase.DefaultHysteresis;
            long min, max;
            DefaultThresholds(out min, out max);
            MinimumThreshold = min;
            MaximumThreshold = max;
            SetDefaultCalibration();
            // For an existing sensor the flags are left alone, but Save still marks any sector
            // whose bytes these defaults changed.
            if (isNewSensor)
            {
                IsNewToNetwork = true;
                GeneralConfigDirty = GeneralConfig2Dirty = ProfileConfigDirty = ProfileConfig2Dirty = true;
            }
        }

        public void DefaultThresholds(out long minimum, out long maximum)
        {
            // Passes this sensor to BelvadorApplicationBase, which fills both limits.
            BelvadorApplicationBase.DefaultThresholds(this, out minimum, out maximum);
        }

        public void SetDefaultCalibration()
        {
            Calibration1 = Calibration2 = Calibration3 = Calibration4 = 0;
        }

        /// <summary>Minutes of the day (UTC) between which the sensor is active; equal times mean all day.</summary>
        public void SetTimeOfDayActive(TimeSpan start, TimeSpan end)
        {
            // The double modulo maps any span into one day. -30 minutes gives (-30 + 1440) % 1440
            // = 1410, and 1500 minutes gives (60 + 1440) % 1440 = 60. The cast drops fractions of
            // a minute.
            ActiveStartMinute = (long)((start.TotalMinutes % 1440 + 1440) % 1440);
            ActiveEndMinute = (long)((end.TotalMinutes % 1440 + 1440) % 1440);
        }

        public void MarkClean()
        {
            // Clears all six pending flags at once, including the control and sensorhood flags
            // that IsDirty leaves out.
            GeneralConfigDirty = GeneralConfig2Dirty = ProfileConfigDirty = ProfileConfig2Dirty = false;
            PendingActionControlCommand = false;
            SensorhoodConfigDirty = false;
        }

        /// <summary>The reading that arrived last: the sensor has joined and communicated.</summary>
        public void SetLastDataMessage(DataMessage msg)
        {
            LastDataMessage = msg;
            // Takes the message date as the last contact and clears the new and sleeping states
            // before saving. Save also runs its sector comparison.
            LastCommunicationDate = msg.MessageDate;
            IsNewToNetwork = false;
            IsSleeping = false;
            Save();
        }
        #endregion

        #region Configuration sectors
        /// <summary>Write request (0x72) of general sector 24 or 25: [cmd, u32 sensor, sector, 16 bytes].</summary>
        public byte[] GeneralConfig(int page)
        {
            // Layout of cmd: byte 0 holds the write command, bytes 1-4 the sensor id, byte 5 the
            // page and bytes 6-21 the sector. Put offsets and the 6 + n indexes count from byte 6.
            byte[] cmd = SectorWrite(SensorID, page);
            // Any page other than 24 gets the sector 25 layout.
            if (page == 24)
            {
                // Intervals go out in seconds, so 120 minutes becomes 7200.
                // MinimumCommunicationFrequency stays in minutes as 16 bits.
                Put(cmd, 0, (uint)(ReportInterval * 60));
                Put(cmd, 4, (uint)(ActiveStateInterval * 60));
                Put(cmd, 8, (ushort)MinimumCommunicationFrequency);
                cmd[6 + 10] = (byte)TransmitOffset;
                cmd[6 + 11] = (byte)MaximumNetworkHops;
                cmd[6 + 12] = (byte)Recovery;
                cmd[6 + 13] = (byte)MeasurementsPerTransmission;
                cmd[6 + 14] = (byte)EventDetectionType;
                cmd[6 + 15] = (byte)EventDetectionPeriod;
            }
            else
            {
                // Sector bytes 8 to 15 of this layout stay zero.
                Put(cmd, 0, (ushort)ActiveStartMinute);
                Put(cmd, 2, (ushort)ActiveEndMinute);
                Put(cmd, 4, (ushort)RearmTime);
                cmd[6 + 6] = (byte)BiStable;
                cmd[6 + 7] = (byte)(DataLog ? 1 : 0);
            }
            return cmd;
        }

        /// <summary>Write request of profile sector 28 (thresholds, calibration 1) or 29 (calibration 2-4).</summary>
        public byte[] ProfileConfig(int page)
        {
            byte[] cmd = SectorWrite(SensorID, page);
            // Any page other than 28 gets the sector 29 layout, whose last four bytes stay zero.
            if (page == 28)
            {
                Put(cmd, 0, (uint)MinimumThreshold);
                Put(cmd, 4, (uint)MaximumThreshold);
                Put(cmd, 8, (uint)Hysteresis);
                Put(cmd, 12, (uint)Calibration1);
            }
            else
            {
                Put(cmd, 0, (uint)Calibration2);
                Put(cmd, 4, (uint)Calibration3);
                Put(cmd, 8, (uint)Calibration4);
            }
            return cmd;
        }

        /// <summary>Reads a sector the sensor reported (16 bytes) back into the settings.</summary>
        internal void ReadConfig(int page, byte[] data)
        {
            // data holds the sector alone, so offsets start at 0, not at 6 as in the write
            // commands, and other page numbers change nothing. ReadConfig(24) on bytes 6 to 21 of
            // GeneralConfig(24) gives the settings back, minus the seconds lost to the uint cast.
            switch (page)
            {
                case 24:
                    // Seconds back to minutes: 7200 gives 120.
                    ReportInterval = BitConverter.ToUInt32(data, 0) / 60.0;
                    ActiveStateInterval = BitConverter.ToUInt32(data, 4) / 60.0;
                    MinimumCommunicationFrequency = BitConverter.ToUInt16(data, 8);
                    TransmitOffset = data[10];
                    MaximumNetworkHops = data[11];
                    Recovery = data[12];
                    MeasurementsPerTransmission = data[13];
                    EventDetectionType = data[14];
                    EventDetectionPeriod = data[15];
                    break;
                case 25:
                    ActiveStartMinute = BitConverter.ToUInt16(data, 0);
                    ActiveEndMinute = BitConverter.ToUInt16(data, 2);
                    RearmTime = BitConverter.ToUInt16(data, 4);
                    BiStable = data[6];
                    DataLog = data[7] != 0;
                    break;
                case 28:
                    MinimumThreshold = BitConverter.ToUInt32(data, 0);
                    MaximumThreshold = BitConverter.ToUInt32(data, 4);
                    Hysteresis = BitConverter.ToUInt32(data, 8);
                    Calibration1 = BitConverter.ToUInt32(data, 12);
                    break;
                case 29:
                    Calibration2 = BitConverter.ToUInt32(data, 0);
                    Calibration3 = BitConverter.ToUInt32(data, 4);
                    Calibration4 = BitConverter.ToUInt32(data, 8);
                    break;
            }
        }

        /// <summary>Sensorhood sector (26) of this sensor: the group it listens to.</summary>
        public byte[] SensorhoodConfig()
        {
            // The sensor's own sector always carries 0 transmissions.
            return SensorhoodConfig(SensorID, SensorhoodID, 0);
        }

        /// <summary>Sensorhood sector (26) for a device: [u32 sensorhood id, transmissions].</summary>
        public static byte[] SensorhoodConfig(long deviceID, long sensorhoodID, int transmitions)
        {
            // Sector 26 layout: the sensorhood id as 32 bits at offset 0 and the transmission
            // count as one byte at offset 4; the rest stays zero.
            byte[] cmd = SectorWrite(deviceID, 26);
            Put(cmd, 0, (uint)sensorhoodID);
            cmd[6 + 4] = (byte)transmitions;
            return cmd;
        }

        /// <summary>
        /// Builds the 22-byte frame with its 6-byte header filled and a zeroed 16-byte sector. Only
        /// the low 32 bits of the device id are sent, and the page must fit in one byte.
        /// </summary>
        static byte[] SectorWrite(long deviceID, int page)
        {
            byte[] cmd = new byte[6 + 16];
            cmd[0] = MSAPI.CMD_WRITE_DATASECTOR_REQUEST;
            Array.Copy(BitConverter.GetBytes((uint)deviceID), 0, cmd, 1, 4);
            cmd[5] = (byte)page;
            return cmd;
        }

        /// <summary>
        /// Both overloads write the value in BitConverter's byte order at 6 + offset. The caller's
        /// cast picks the overload and so decides whether 4 or 2 bytes are written.
        /// </summary>
        static void Put(byte[] cmd, int offset, uint value) { Array.Copy(BitConverter.GetBytes(value), 0, cmd, 6 + offset, 4); }
        static void Put(byte[] cmd, int offset, ushort value) { Array.Copy(BitConverter.GetBytes(value), 0, cmd, 6 + offset, 2); }

        /// <summary>
        /// Compares byte for byte; arrays of different lengths are never equal.
        /// </summary>
        static bool SameBytes(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }
        #endregion

        #region DB Calls
        /// <summary>Saves; a sector whose bytes changed since the stored row is marked to be sent.</summary>
        public override void Save()
        {
            // The stored row is read before base.Save writes this one, so the comparison sees the
            // old values. Flags are only ever set here, never cleared, so a sector stays pending
            // until MarkClean even if a later edit restores its old bytes.
            Sensor stored = SensorID == long.MinValue ? null : BaseDBObject.Load<Sensor>(SensorID);
            if (stored != null)
            {
                if (!SameBytes(stored.GeneralConfig(24), GeneralConfig(24))) GeneralConfigDirty = true;
                if (!SameBytes(stored.GeneralConfig(25), GeneralConfig(25))) GeneralConfig2Dirty = true;
                if (!SameBytes(stored.ProfileConfig(28), ProfileConfig(28))) ProfileConfigDirty = true;
                if (!SameBytes(stored.ProfileConfig(29), ProfileConfig(29))) ProfileConfig2Dirty = true;
            }
            base.Save();
        }


        public static Sensor Load(long sensorID)
        {
            return BaseDBObject.Load<Sensor>(sensorID);
        }

        public static List<Sensor> LoadByCsNetID(long csNetID)
        {
            // Rows marked IsDeleted are left out, and the order is by SensorID.
            return Data.SensorAccess.LoadByCsNetID.Exec(csNetID);
        }

        /// <summary>Removes the sensor with its readings, alert links and attributes.</summary>
        public static void RemoveSensor(long sensorID)
        {
            // Deletes the rows outright rather than setting IsDeleted.
            Data.SensorAccess.Remove.Exec(sensorID);
        }

        /// <summary>Application id of the sensor.</summary>
        public static long AppBaseID(long sensorID)
        {
            // Returns long.MinValue when no sensor has the id.
            Sensor s = Load(sensorID);
            return s == null ? long.MinValue : s.BelvadorApplicationID;
        }
        #endregion
    }
}

namespace Belvador.Data
{
    internal class SensorAccess
    {
        /// <summary>
        /// The statement filters on CSNetID with IsDeleted = 0.
        /// </summary>
        [DBMethod("Sensor_LoadByCsNetID")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM Sensor WHERE CSNetID = @CSNetID AND IsDeleted = 0 ORDER BY SensorID;")]
        internal class LoadByCsNetID : BaseDBMethod
        {
            [DBMethodParam("CSNetID", typeof(long))]
            public long CSNetID { get; private set; }

            public List<Belvador.Sensor> Result { get; private set; }

            public LoadByCsNetID(long csNetID)
            {
                CSNetID = csNetID;
                Result = BaseDBObject.Load<Belvador.Sensor>(ToDataTable());
            }

            public static List<Belvador.Sensor> Exec(long csNetID)
            {
                return new LoadByCsNetID(csNetID).Result;
            }
        }

        /// <summary>
        /// Dependent rows in DataMessage, SensorNotification and SensorAttribute go first, and the
        /// sensor row last.
        /// </summary>
        [DBMethod("Sensor_Remove")]
        [DBMethodBody(DBMS.SQLite, @"
DELETE FROM DataMessage WHERE SensorID = @SensorID;
DELETE FROM SensorNotification WHERE SensorID = @SensorID;
DELETE FROM SensorAttribute WHERE SensorID = @SensorID;
DELETE FROM Sensor WHERE SensorID = @SensorID;")]
        internal class Remove : BaseDBMethod
        {
            [DBMethodParam("SensorID", typeof(long))]
            public long SensorID { get; private set; }

            /// <summary>
            /// Sets the id, then runs the four deletes during construction; Exec is the entry
            /// point.
            /// </summary>
            public Remove(long sensorID)
            {
                SensorID = sensorID;
                Execute();
            }

            public static void Exec(long sensorID)
            {
                new Remove(sensorID);
            }
        }
    }
}
