/*
 * Holds one stored sensor reading with its radio, battery and raw payload columns, and derives
 * display values from it. The sensor is loaded lazily and cached. AppBase turns the raw Data into
 * an application object chosen by the sensor's firmware and application ID, and the display and
 * plot strings come from that object. Battery and signal strength are mapped onto 0–100 percent.
 * The CSV export picks columns from an options dictionary, quotes text fields and converts UTC
 * dates to a time zone. The Belvador.Data classes hold the SQLite queries for the newest readings,
 * date ranges by sensor or network, and trimming old rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;
using System.Globalization;
using System.Text;

namespace Belvador
{
    /// <summary>
    /// A reading of a sensor as it arrived through a gateway; Data holds the reading in the serialized form of its sensor kind.
    /// </summary>
    [DBClass("DataMessage")]
    public class DataMessage : BaseDBObject
    {
        #region Variables
        long _MessageID = long.MinValue;
        [DBProp("MessageID", IsPrimaryKey = true)]
        public long MessageID { get { return _MessageID; } set { _MessageID = value; } }

        long _SensorID = long.MinValue;
        [DBProp("SensorID")]
        public long SensorID { get { return _SensorID; } set { _SensorID = value; } }

        long _GatewayID = long.MinValue;
        [DBProp("GatewayID")]
        public long GatewayID { get { return _GatewayID; } set { _GatewayID = value; } }

        DateTime _MessageDate = DateTime.MinValue;
        [DBProp("MessageDate")]
        public DateTime MessageDate { get { return _MessageDate; } set { _MessageDate = value; } }

        int _State = 0;
        [DBProp("State")]
        public int State { get { return _State; } set { _State = value; } }

        /// <summary>
        /// Raw value that GetSignalStrengthPercent maps to a percent for the CSV column.
        /// </summary>
        int _SignalStrength = 0;
        [DBProp("SignalStrength")]
        public int SignalStrength { get { return _SignalStrength; } set { _SignalStrength = value; } }

        int _LinkQuality = 0;
        [DBProp("LinkQuality")]
        public int LinkQuality { get { return _LinkQuality; } set { _LinkQuality = value; } }

        /// <summary>
        /// Battery maps this onto a percent between the power source's empty and full voltages.
        /// </summary>
        double _Voltage = 0;
        [DBProp("Voltage")]
        public double Voltage { get { return _Voltage; } set { _Voltage = value; } }

        /// <summary>
        /// Passed to LoadBelvadorApplication; because AppBase is cached, changing Data after
        /// AppBase has been read does not refresh it.
        /// </summary>
        string _Data = string.Empty;
        [DBProp("Data", MaxLength = 255, AllowNull = true)]
        public string Data { get { return _Data; } set { _Data = value; } }

        bool _MeetsNotificationRequirement = false;
        [DBProp("MeetsNotificationRequirement")]
        public bool MeetsNotificationRequirement { get { return _MeetsNotificationRequirement; } set { _MeetsNotificationRequirement = value; } }
        #endregion

        #region Derived
        Sensor _Sensor = null;
        Sensor MessageSensor
        {
            get
            {
                // Reloads whenever SensorID no longer matches the cached sensor; Sensor.Load may
                // yield null, which every caller here checks.
                if (_Sensor == null || _Sensor.SensorID != SensorID) _Sensor = Sensor.Load(SensorID);
                return _Sensor;
            }
        }

        BelvadorApplicationBase _AppBase = null;
        /// <summary>The reading as its sensor kind (from the sensor's application).</summary>
        public BelvadorApplicationBase AppBase
        {
            get
            {
                // Built once and then reused; a later change to Data or SensorID keeps the old
                // object.
                if (_AppBase == null)
                {
                    Sensor s = MessageSensor;
                    // Without a sensor, a null firmware version and long.MinValue as the
                    // application ID are passed.
                    _AppBase = BelvadorApplicationBase.LoadBelvadorApplication(s == null ? null : s.FirmwareVersion, Data, s == null ? long.MinValue : s.BelvadorApplicationID, SensorID);
                }
                return _AppBase;
            }
        }

        /// <summary>The reading as text, in the sensor's display units.</summary>
        public string DisplayData { get { return AppBase.NotificationString; } }

        /// <summary>
        /// Up to three decimals in the invariant culture, so the separator is always '.' and cannot
        /// clash with CSV commas; 3.14159 gives "3.142" and 21.5 gives "21.5".
        /// </summary>
        public string PlotValueString { get { return AppBase.PlotValue.ToString("0.###", CultureInfo.InvariantCulture); } }

        /// <summary>Battery percent of the voltage between the power source's empty and full voltages (line power: 100).</summary>
        public int Battery
        {
            get
            {
                Sensor s = MessageSensor;
                PowerSource power = s == null ? null : s.PowerSource;
                // Without a sensor or power source, 2.0 V counts as empty and 3.0 V as full.
                double zero = power == null ? 2.0 : power.VoltageForZeroPercent;
                double full = power == null ? 3.0 : power.VoltageForOneHundredPercent;
                // Prevents dividing by zero or by a negative span when the power source's range is
                // flat or inverted.
                if (full <= zero) return 100;
                // Example with the default range: 2.75 V gives (0.75 × 100) / 1.0 = 75.
                int percent = (int)Math.Round((Voltage - zero) * 100 / (full - zero));
                // Out-of-range voltages are clamped: 3.2 V gives 120, reported as 100; 1.8 V gives
                // -20, reported as 0.
                return percent < 0 ? 0 : (percent > 100 ? 100 : percent);
            }
        }

        /// <summary>Signal strength (dBm, -100 to -40) as a percent.</summary>
        public static int GetSignalStrengthPercent(long sensorTypeID, int signalStrength)
        {
            // Integer arithmetic: -70 dBm gives 30 × 100 / 60 = 50, -100 gives 0, -40 gives 100,
            // and -30 gives 116, which is clamped to 100.
            int percent = (signalStrength + 100) * 100 / 60;
            return percent < 0 ? 0 : (percent > 100 ? 100 : percent);
        }
        #endregion

        #region CSV
        // column header, the option keys that ask for it (the export dialog and auto export name them differently)
        static readonly string[][] CSVColumns = new string[][]
        {
            new string[] { "MessageID", "MessageID" },
            new string[] { "SensorID", "SensorID" },
            new string[] { "Sensor Name", "Sensor_Name", "Sensor" },
            new string[] { "Date", "Date" },
            new string[] { "Value", "Value", "Plot_Value" },
            new string[] { "Formatted Value", "Formatted_Value", "Text" },
            new string[] { "Battery", "Battery" },
            new string[] { "Raw Data", "Raw_Data", "Data" },
            new string[] { "Sensor State", "Sensor_State" },
            new string[] { "GatewayID", "GatewayID" },
            new string[] { "Alert Sent", "Alert_Sent", "Alert" },
            new string[] { "Signal Strength", "Signal_Strength" },
            new string[] { "Voltage", "Voltage" }
        };

        /// <summary>
        /// Index 0 is the header and the rest are option keys; the column is wanted when any key is
        /// present and its value converts to true via ToBool, so null options select no columns at
        /// all.
        /// </summary>
        static bool Wanted(string[] column, Dictionary<string, string> options)
        {
            for (int i = 1; i < column.Length; i++)
                if (options != null && options.ContainsKey(column[i]) && options[column[i]].ToBool()) return true;
            return false;
        }

        /// <summary>
        /// Quotes a field containing a comma, quote or line break and doubles inner quotes: He said
        /// "hi", becomes "He said ""hi"",".
        /// </summary>
        static string Field(string value)
        {
            if (value == null) return string.Empty;
            if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0) return "\"" + value.Replace("\"", "\"\"") + "\"";
            return value;
        }

        /// <summary>
        /// Uses the same order and filter as ToCSVString, so header and row columns line up.
        /// </summary>
        public string ToCSVHeaderString(Dictionary<string, string> options)
        {
            return string.Join(",", CSVColumns.Where(c => Wanted(c, options)).Select(c => c[0]).ToArray());
        }

        public string ToCSVString(Sensor sensor, TimeZoneInfo timeZone, Dictionary<string, string> options)
        {
            // A matching sensor passed in replaces the cache, sparing MessageSensor a database
            // load for Battery and AppBase.
            if (sensor != null && sensor.SensorID == SensorID) _Sensor = sensor;
            List<string> fields = new List<string>();
            foreach (string[] c in CSVColumns.Where(c => Wanted(c, options)))
            {
                // Dispatches on the header text; a header renamed without renaming its case stays
                // in the header line but vanishes from the rows, shifting every later column.
                switch (c[0])
                {
                    case "MessageID": fields.Add(MessageID.ToString()); break;
                    case "SensorID": fields.Add(SensorID.ToString()); break;
                    case "Sensor Name": fields.Add(Field(sensor == null ? string.Empty : sensor.SensorName)); break;
                    // MessageDate is taken as UTC whatever its Kind, then shown in the given zone
                    // in a sortable format.
                    case "Date": fields.Add(TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(MessageDate, DateTimeKind.Utc), timeZone).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)); break;
                    case "Value": fields.Add(PlotValueString); break;
                    case "Formatted Value": fields.Add(Field(DisplayData)); break;
                    case "Battery": fields.Add(Battery.ToString(CultureInfo.InvariantCulture)); break;
                    case "Raw Data": fields.Add(Field(Data)); break;
                    case "Sensor State": fields.Add(State.ToString()); break;
                    case "GatewayID": fields.Add(GatewayID.ToString()); break;
                    // Written as "True" or "False".
                    case "Alert Sent": fields.Add(MeetsNotificationRequirement.ToString()); break;
                    // With no sensor, type 0 is passed.
                    case "Signal Strength": fields.Add(GetSignalStrengthPercent(sensor == null ? 0 : sensor.SensorTypeID, SignalStrength).ToString()); break;
                    case "Voltage": fields.Add(Voltage.ToString(CultureInfo.InvariantCulture)); break;
                }
            }
            return string.Join(",", fields.ToArray());
        }

        static string ToCSVFile(List<DataMessage> messages, TimeZoneInfo timeZone, Dictionary<string, string> options)
        {
            StringBuilder sb = new StringBuilder();
            // The header depends only on the options, so a blank message is enough to build it.
            sb.AppendLine(new DataMessage().ToCSVHeaderString(options));
            Dictionary<long, Sensor> sensors = new Dictionary<long, Sensor>();
            foreach (DataMessage m in messages)
            {
                // Each sensor is loaded once per export; 500 readings from 3 sensors cost 3 loads.
                if (!sensors.ContainsKey(m.SensorID)) sensors[m.SensorID] = Sensor.Load(m.SensorID);
                sb.AppendLine(m.ToCSVString(sensors[m.SensorID], timeZone, options));
            }
            return sb.ToString();
        }

        /// <summary>The sensor's readings between the dates (UTC), oldest first, at most limit, as CSV with a header line.</summary>
        public static string ToCSVFileSensor(long sensorID, DateTime start, DateTime end, TimeZoneInfo timeZone, int limit, Dictionary<string, string> options)
        {
            // The query sorts oldest first before applying LIMIT, so a range with more than limit
            // readings yields its oldest ones.
            return ToCSVFile(Belvador.Data.DataMessageAccess.LoadBySensorBetween.Exec(sensorID, start, end, limit), timeZone, options);
        }

        /// <summary>The readings of every sensor of the network between the dates, as CSV.</summary>
        public static string ToCSVFileNetwork(long csNetID, DateTime start, DateTime end, TimeZoneInfo timeZone, int limit, Dictionary<string, string> options)
        {
            // Readings are found by joining Sensor on CSNetID, and the limit applies to all
            // sensors together, not to each one.
            return ToCSVFile(Belvador.Data.DataMessageAccess.LoadByNetworkBetween.Exec(csNetID, start, end, limit), timeZone, options);
        }
        #endregion

        #region DB Calls
        public static DataMessage Load(long id)
        {
            return BaseDBObject.Load<DataMessage>(id);
        }

        /// <summary>The newest readings of the sensor, newest first.</summary>
        public static List<DataMessage> LoadBySensorWithLimit(long sensorID, int limit)
        {
            return Belvador.Data.DataMessageAccess.LoadBySensorWithLimit.Exec(sensorID, limit);
        }

        public static DataMessage LoadLastBySensor(long sensorID)
        {
            // The newest reading, or null when the sensor has none.
            return Belvador.Data.DataMessageAccess.LoadBySensorWithLimit.Exec(sensorID, 1).FirstOrDefault();
        }

        /// <summary>Keeps only the newest readings of the sensor.</summary>
        public static void TruncateOld(long sensorID, int keep)
        {
            // Keeps the keep newest rows by date then ID; under SQLite, keep 0 deletes every
            // reading of the sensor and a negative keep means no limit, so nothing is deleted.
            Belvador.Data.DataMessageAccess.TruncateOld.Exec(sensorID, keep);
        }
        #endregion
    }
}

namespace Belvador.Data
{
    /// <summary>
    /// Only SQLite bodies are declared for these queries.
    /// </summary>
    internal class DataMessageAccess
    {
        /// <summary>
        /// MessageID breaks ties between equal dates so the order and the limit cut are stable.
        /// </summary>
        [DBMethod("DataMessage_LoadBySensorWithLimit")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM DataMessage WHERE SensorID = @SensorID ORDER BY MessageDate DESC, MessageID DESC LIMIT @Limit;")]
        internal class LoadBySensorWithLimit : BaseDBMethod
        {
            [DBMethodParam("SensorID", typeof(long))]
            public long SensorID { get; private set; }

            [DBMethodParam("Limit", typeof(int))]
            public int Limit { get; private set; }

            public List<Belvador.DataMessage> Result { get; private set; }

            public LoadBySensorWithLimit(long sensorID, int limit)
            {
                SensorID = sensorID;
                Limit = limit;
                // The query runs in the constructor; Exec just wraps construction and returns
                // Result.
                Result = BaseDBObject.Load<Belvador.DataMessage>(ToDataTable());
            }

            public static List<Belvador.DataMessage> Exec(long sensorID, int limit)
            {
                return new LoadBySensorWithLimit(sensorID, limit).Result;
            }
        }

        /// <summary>
        /// Both ends of the date range are inclusive.
        /// </summary>
        [DBMethod("DataMessage_LoadBySensorBetween")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM DataMessage WHERE SensorID = @SensorID AND MessageDate >= @StartDate AND MessageDate <= @EndDate ORDER BY MessageDate, MessageID LIMIT @Limit;")]
        internal class LoadBySensorBetween : BaseDBMethod
        {
            [DBMethodParam("SensorID", typeof(long))]
            public long SensorID { get; private set; }

            [DBMethodParam("StartDate", typeof(DateTime))]
            public DateTime StartDate { get; private set; }

            [DBMethodParam("EndDate", typeof(DateTime))]
            public DateTime EndDate { get; private set; }

            [DBMethodParam("Limit", typeof(int))]
            public int Limit { get; private set; }

            public List<Belvador.DataMessage> Result { get; private set; }

            public LoadBySensorBetween(long sensorID, DateTime startDate, DateTime endDate, int limit)
            {
                SensorID = sensorID;
                StartDate = startDate;
                EndDate = endDate;
                Limit = limit;
                Result = BaseDBObject.Load<Belvador.DataMessage>(ToDataTable());
            }

            public static List<Belvador.DataMessage> Exec(long sensorID, DateTime startDate, DateTime endDate, int limit)
            {
                return new LoadBySensorBetween(sensorID, startDate, endDate, limit).Result;
            }
        }

        /// <summary>
        /// Readings reach the network only through their sensor's CSNetID.
        /// </summary>
        [DBMethod("DataMessage_LoadByNetworkBetween")]
        [DBMethodBody(DBMS.SQLite, @"
SELECT dm.* FROM DataMessage dm
INNER JOIN Sensor s ON s.SensorID = dm.SensorID
WHERE s.CSNetID = @CSNetID AND dm.MessageDate >= @StartDate AND dm.MessageDate <= @EndDate
ORDER BY dm.MessageDate, dm.MessageID LIMIT @Limit;")]
        internal class LoadByNetworkBetween : BaseDBMethod
        {
            [DBMethodParam("CSNetID", typeof(long))]
            public long CSNetID { get; private set; }

            [DBMethodParam("StartDate", typeof(DateTime))]
            public DateTime StartDate { get; private set; }

            [DBMethodParam("EndDate", typeof(DateTime))]
            public DateTime EndDate { get; private set; }

            [DBMethodParam("Limit", typeof(int))]
            public int Limit { get; private set; }

            public List<Belvador.DataMessage> Result { get; private set; }

            public LoadByNetworkBetween(long cSNetID, DateTime startDate, DateTime endDate, int limit)
            {
                CSNetID = cSNetID;
                StartDate = startDate;
                EndDate = endDate;
                Limit = limit;
                Result = BaseDBObject.Load<Belvador.DataMessage>(ToDataTable());
            }

            public static List<Belvador.DataMessage> Exec(long cSNetID, DateTime startDate, DateTime endDate, int limit)
            {
                return new LoadByNetworkBetween(cSNetID, startDate, endDate, limit).Result;
            }
        }

        /// <summary>
        /// The subquery uses the same order as LoadBySensorWithLimit, so the kept rows are exactly
        /// what that query would return for the same count.
        /// </summary>
        [DBMethod("DataMessage_TruncateOld")]
        [DBMethodBody(DBMS.SQLite, @"
DELETE FROM DataMessage WHERE SensorID = @SensorID AND MessageID NOT IN
  (SELECT MessageID FROM DataMessage WHERE SensorID = @SensorID ORDER BY MessageDate DESC, MessageID DESC LIMIT @Keep);")]
        internal class TruncateOld : BaseDBMethod
        {
            [DBMethodParam("SensorID", typeof(long))]
            public long SensorID { get; private set; }

            [DBMethodParam("Keep", typeof(int))]
            public int Keep { get; private set; }

            public TruncateOld(long sensorID, int keep)
            {
                SensorID = sensorID;
                Keep = keep;
                // The delete runs in the constructor and returns nothing.
                Execute();
            }

            public static void Exec(long sensorID, int keep)
            {
                new TruncateOld(sensorID, keep);
            }
        }
    }
}
