/*
 * Holds SQL text for the desktop program's SQLite database as static strings, plus a shared list
 * of version-tagged scripts. CreateScript builds the whole schema and seeds the lookup tables in
 * one batch; ClearScript empties the three reading and history tables. Nothing here executes SQL:
 * callers pass the strings to whatever runs them, and a DataBaseScript instance only pairs a
 * version string with its script text.
 */
namespace ZalleDex
{
    using System.Collections.Generic;

    /// <summary>
    /// The desktop program's local SQLite database: CreateScript makes the tables of the Belvador model
    /// (with the local network and the lookup lists), UpdateScripts bring an older database up to a
    /// version, ClearScript drops the readings but keeps sensors, gateways and alerts.
    /// </summary>
    public class DataBaseScript
    {
        /// <summary>
        /// Static and null until UpdateScripts is first read, so the whole process shares one list.
        /// </summary>
        private static List<DataBaseScript> _UpdateScripts;

        private string _version;
        /// <summary>
        /// Version is a plain string; nothing here parses or compares it, so putting update scripts
        /// in version order is left to the code that builds or reads the list.
        /// </summary>
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private string _script;
        /// <summary>
        /// The SQL to run for this version, stored exactly as given, with no check that it is valid
        /// or non-empty.
        /// </summary>
        public string Script
        {
            get { return _script; }
            set { _script = value; }
        }

        /// <summary>
        /// Both arguments go through the property setters unchanged, so null for either is accepted
        /// and stored.
        /// </summary>
        public DataBaseScript(string version, string script)
        {
            Version = version;
            Script = script;
        }

        /// <summary>
        /// The getter never adds scripts itself, so the list holds only what callers have added.
        /// Adding to or clearing the returned list changes it for every other caller.
        /// </summary>
        public static List<DataBaseScript> UpdateScripts
        {
            get
            {
                // The null check makes creation lazy: the first read allocates the list and later
                // reads return that same instance.
                if (_UpdateScripts == null)
                {
                    _UpdateScripts = new List<DataBaseScript>();
                }
                return _UpdateScripts;
            }

        }

        /// <summary>
        /// The batch uses no IF NOT EXISTS clauses, so it expects an empty database. Against a file
        /// that already has a CSNet table, the first CREATE TABLE fails, and whether the remaining
        /// statements still run depends on the code that executes the batch.
        /// </summary>
        public static string CreateScript
        {
            // SQLite has no boolean or date type. The flag columns (IsActive, IsDeleted, the
            // Supports and Active columns) hold integers such as the 0 and 1 in the seed rows, and
            // DATETIME columns get numeric affinity. VARCHAR(n) gets text affinity without
            // enforcing the length, so a 300-character name still fits a VARCHAR(255) column. REAL
            // columns hold intervals and voltages as floating point, and BLOB columns keep the
            // encryption key and IV bytes as raw bytes.
            get
            {
                // Each ID column is INTEGER PRIMARY KEY, which makes it the row's rowid: an insert
                // that leaves the ID out gets one more than the largest existing ID. No FOREIGN
                // KEY clauses exist, so links such as Sensor.CSNetID to CSNet or
                // DataMessage.SensorID to Sensor are only matching names, and rows pointing at
                // missing parents are accepted. The seeded IDs have gaps (GatewayType lacks 12, 15
                // and 16; SensorType has 1, 2 and 4), and several GatewayType rows share a name,
                // so rows must be found by ID. [Key] is bracket-quoted because KEY is an SQLite
                // keyword.
                return @"
                CREATE TABLE CSNet (
                    CSNetID INTEGER PRIMARY KEY,
                    Name VARCHAR(255) NULL,
                    HoldingOnlyNetwork INTEGER NULL
                );
                CREATE TABLE Sensor (
                    SensorID INTEGER PRIMARY KEY,
                    AccountID INTEGER NULL,
                    CSNetID INTEGER NULL,
                    SensorName VARCHAR(255) NULL,
                    BelvadorApplicationID INTEGER NULL,
                    SensorTypeID INTEGER NULL,
                    PowerSourceID INTEGER NULL,
                    FirmwareVersion VARCHAR(50) NULL,
                    RadioBand VARCHAR(50) NULL,
                    IsActive INTEGER NULL,
                    IsDeleted INTEGER NULL,
                    IsSleeping INTEGER NULL,
                    IsNewToNetwork INTEGER NULL,
                    SendNotification INTEGER NULL,
                    LastCommunicationDate DATETIME NULL,
                    ReportInterval REAL NULL,
                    ActiveStateInterval REAL NULL,
                    MinimumCommunicationFrequency INTEGER NULL,
                    TransmitOffset INTEGER NULL,
                    MaximumNetworkHops INTEGER NULL,
                    Recovery INTEGER NULL,
                    MeasurementsPerTransmission INTEGER NULL,
                    EventDetectionType INTEGER NULL,
                    EventDetectionPeriod INTEGER NULL,
                    RearmTime INTEGER NULL,
                    BiStable INTEGER NULL,
                    DataLog INTEGER NULL,
                    ActiveStartMinute INTEGER NULL,
                    ActiveEndMinute INTEGER NULL,
                    Hysteresis INTEGER NULL,
                    MinimumThreshold INTEGER NULL,
                    MaximumThreshold INTEGER NULL,
                    Calibration1 INTEGER NULL,
                    Calibration2 INTEGER NULL,
                    Calibration3 INTEGER NULL,
                    Calibration4 INTEGER NULL,
                    GeneralConfigDirty INTEGER NULL,
                    GeneralConfig2Dirty INTEGER NULL,
                    ProfileConfigDirty INTEGER NULL,
                    ProfileConfig2Dirty INTEGER NULL,
                    PendingActionControlCommand INTEGER NULL,
                    ForceToBootloader INTEGER NULL,
                    SensorhoodConfigDirty INTEGER NULL,
                    SensorhoodID INTEGER NULL
                );
                CREATE TABLE Gateway (
                    GatewayID INTEGER PRIMARY KEY,
                    CSNetID INTEGER NULL,
                    Name VARCHAR(255) NULL,
                    GatewayTypeID INTEGER NULL,
                    SensorID INTEGER NULL,
                    MacAddress VARCHAR(255) NULL,
                    RadioBand VARCHAR(255) NULL,
                    APNFirmwareVersion VARCHAR(255) NULL,
                    GatewayFirmwareVersion VARCHAR(255) NULL,
                    TransmitPower INTEGER NULL,
                    IsDeleted INTEGER NULL,
                    IsDirty INTEGER NULL,
                    IgnoreData INTEGER NULL,
                    LastSequence INTEGER NULL,
                    LastCommunicationDate DATETIME NULL,
                    LastInboundIPAddress VARCHAR(255) NULL,
                    LastKnownChannel INTEGER NULL,
                    LastKnownDeviceCount INTEGER NULL,
                    LastKnownNetworkID INTEGER NULL,
                    CurrentPower INTEGER NULL,
                    CurrentSignalStrength INTEGER NULL,
                    CellNetworkType INTEGER NULL,
                    MobileIPAvaliable INTEGER NULL,
                    CurrentEncryptionKey BLOB NULL,
                    CurrentEncryptionIVCounter BLOB NULL,
                    RequestConfigPage INTEGER NULL,
                    SendResetNetworkRequest INTEGER NULL,
                    ForceToBootloader INTEGER NULL,
                    RetreiveNetworkInfo INTEGER NULL,
                    SensorhoodConfigDirty INTEGER NULL,
                    SensorhoodID INTEGER NULL,
                    SensorhoodTransmitions INTEGER NULL,
                    MaxMessageLength INTEGER NULL,
                    ChannelMask INTEGER NULL,
                    NetworkIDFilter INTEGER NULL,
                    ObserveAware INTEGER NULL,
                    ReportInterval REAL NULL,
                    NetworkListInterval REAL NULL,
                    SingleQueueExpiration REAL NULL,
                    ServerInterfaceActive INTEGER NULL,
                    ModbusInterfaceActive INTEGER NULL,
                    ModbusInterfacePort INTEGER NULL,
                    ModbusInterfaceTimeout REAL NULL,
                    RealTimeInterfaceActive INTEGER NULL,
                    RealTimeInterfacePort INTEGER NULL,
                    RealTimeInterfaceTimeout REAL NULL,
                    SNMPInterface1Active INTEGER NULL,
                    SNMPInterface2Active INTEGER NULL,
                    SNMPInterface3Active INTEGER NULL,
                    SNMPInterface4Active INTEGER NULL,
                    SNMPInterfaceAddress1 VARCHAR(255) NULL,
                    SNMPInterfaceAddress2 VARCHAR(255) NULL,
                    SNMPInterfaceAddress3 VARCHAR(255) NULL,
                    SNMPInterfaceAddress4 VARCHAR(255) NULL,
                    SNMPInterfacePort1 INTEGER NULL,
                    SNMPInterfacePort2 INTEGER NULL,
                    SNMPInterfacePort3 INTEGER NULL,
                    SNMPInterfacePort4 INTEGER NULL,
                    SNMPTrap1Active INTEGER NULL,
                    SNMPTrap2Active INTEGER NULL,
                    SNMPTrap3Active INTEGER NULL,
                    SNMPTrap4Active INTEGER NULL,
                    SNMPTrapPort1 INTEGER NULL,
                    SNMPTrapPort2 INTEGER NULL,
                    SNMPTrapPort3 INTEGER NULL,
                    SNMPTrapPort4 INTEGER NULL,
                    GatewayIP VARCHAR(255) NULL,
                    GatewaySubnet VARCHAR(255) NULL,
                    DefaultRouterIP VARCHAR(255) NULL,
                    GatewayDNS VARCHAR(255) NULL,
                    SecondaryDNS VARCHAR(255) NULL,
                    ServerHostAddress VARCHAR(255) NULL,
                    ServerHostAddress2 VARCHAR(255) NULL,
                    Port INTEGER NULL,
                    Port2 INTEGER NULL,
                    CellAPNName VARCHAR(255) NULL,
                    Username VARCHAR(255) NULL,
                    Password VARCHAR(255) NULL,
                    LedActiveTime INTEGER NULL,
                    WiFiNetworkCount INTEGER NULL,
                    TransmitRate1 INTEGER NULL,
                    TransmitRate2 INTEGER NULL,
                    TransmitRate3 INTEGER NULL,
                    TransmitRateCTS INTEGER NULL
                );
                CREATE TABLE GatewayType (
                    GatewayTypeID INTEGER PRIMARY KEY,
                    Name VARCHAR(255) NULL,
                    DefaultTransmitPower INTEGER NULL,
                    OTAChunkSize INTEGER NULL,
                    StaticEncryptionKey BLOB NULL,
                    SupportsGatewayIP INTEGER NULL,
                    SupportsSecondaryDNS INTEGER NULL,
                    SupportsHostAddress INTEGER NULL,
                    SupportsHostAddress2 INTEGER NULL,
                    SupportsHostPort INTEGER NULL,
                    SupportsHostPort2 INTEGER NULL
                );
                CREATE TABLE GatewayWIFICredential (
                    GatewayWIFICredentialID INTEGER PRIMARY KEY,
                    GatewayID INTEGER NULL,
                    Slot INTEGER NULL,
                    SSID VARCHAR(255) NULL,
                    PassPhrase VARCHAR(255) NULL,
                    WIFISecurityMode INTEGER NULL
                );
                CREATE TABLE SensorType (
                    SensorTypeID INTEGER PRIMARY KEY,
                    Name VARCHAR(255) NULL,
                    OTAChunkSize INTEGER NULL
                );
                CREATE TABLE PowerSource (
                    PowerSourceID INTEGER PRIMARY KEY,
                    Name VARCHAR(255) NULL,
                    VoltageForZeroPercent REAL NULL,
                    VoltageForOneHundredPercent REAL NULL
                );
                CREATE TABLE BelvadorApplication (
                    BelvadorApplicationID INTEGER PRIMARY KEY,
                    ApplicationName VARCHAR(255) NULL,
                    IsTriggerProfile INTEGER NULL
                );
                CREATE TABLE DataMessage (
                    MessageID INTEGER PRIMARY KEY,
                    SensorID INTEGER NULL,
                    GatewayID INTEGER NULL,
                    MessageDate DATETIME NULL,
                    State INTEGER NULL,
                    SignalStrength INTEGER NULL,
                    LinkQuality INTEGER NULL,
                    Voltage REAL NULL,
                    Data VARCHAR(255) NULL,
                    MeetsNotificationRequirement INTEGER NULL
                );
                CREATE TABLE GatewayMessage (
                    GatewayMessageID INTEGER PRIMARY KEY,
                    GatewayID INTEGER NULL,
                    ReceivedDate DATETIME NULL,
                    Power INTEGER NULL,
                    MessageType INTEGER NULL,
                    MessageCount INTEGER NULL
                );
                CREATE TABLE Notification (
                    NotificationID INTEGER PRIMARY KEY,
                    SensorID INTEGER NULL,
                    Name VARCHAR(255) NULL,
                    NotificationText VARCHAR(255) NULL,
                    NotificationClass INTEGER NULL,
                    CompareType INTEGER NULL,
                    CompareValue VARCHAR(255) NULL,
                    IsActive INTEGER NULL,
                    SnoozeDuration INTEGER NULL,
                    LastSent DATETIME NULL,
                    AdvancedNotificationID INTEGER NULL,
                    Version VARCHAR(255) NULL,
                    MondayScheduleID INTEGER NULL,
                    TuesdayScheduleID INTEGER NULL,
                    WednesdayScheduleID INTEGER NULL,
                    ThursdayScheduleID INTEGER NULL,
                    FridayScheduleID INTEGER NULL,
                    SaturdayScheduleID INTEGER NULL,
                    SundayScheduleID INTEGER NULL
                );
                CREATE TABLE NotificationSchedule (
                    NotificationScheduleID INTEGER PRIMARY KEY,
                    DayofWeek INTEGER NULL,
                    FirstTime VARCHAR(20) NULL,
                    SecondTime VARCHAR(20) NULL,
                    NotificationDaySchedule INTEGER NULL
                );
                CREATE TABLE NotificationRecipient (
                    NotificationRecipientID INTEGER PRIMARY KEY,
                    NotificationID INTEGER NULL,
                    DeviceToNotifyID INTEGER NULL,
                    NotificationType INTEGER NULL,
                    SerializedRecipientProperties VARCHAR(255) NULL
                );
                CREATE TABLE NotificationRecorded (
                    NotificationRecordedID INTEGER PRIMARY KEY,
                    NotificationID INTEGER NULL,
                    SensorID INTEGER NULL,
                    GatewayID INTEGER NULL,
                    SentToDeviceID INTEGER NULL,
                    NotificationDate DATETIME NULL,
                    NotificationType INTEGER NULL,
                    SerializedRecipientProperties VARCHAR(255) NULL,
                    Delivered INTEGER NULL,
                    QueueID INTEGER NULL
                );
                CREATE TABLE SensorNotification (
                    SensorNotificationID INTEGER PRIMARY KEY,
                    SensorID INTEGER NULL,
                    NotificationID INTEGER NULL
                );
                CREATE TABLE AdvancedNotification (
                    AdvancedNotificationID INTEGER PRIMARY KEY,
                    Name VARCHAR(255) NULL,
                    ReadingCount INTEGER NULL
                );
                CREATE TABLE SensorAttribute (
                    SensorAttributeID INTEGER PRIMARY KEY,
                    SensorID INTEGER NULL,
                    Name VARCHAR(255) NULL,
                    Value VARCHAR(255) NULL
                );
                CREATE TABLE ConfigData (
                    ConfigDataID INTEGER PRIMARY KEY,
                    [Key] VARCHAR(255) NULL,
                    Value VARCHAR(2000) NULL
                );

                INSERT INTO CSNet (CSNetID, Name, HoldingOnlyNetwork) VALUES (1, 'Local Network', 0);

                INSERT INTO GatewayType (GatewayTypeID, Name, DefaultTransmitPower, OTAChunkSize, SupportsGatewayIP, SupportsSecondaryDNS, SupportsHostAddress, SupportsHostAddress2, SupportsHostPort, SupportsHostPort2) VALUES
                    (1, 'USB Gateway', 14, 256, 0, 0, 0, 0, 0, 0),
                    (2, 'USB Gateway', 14, 256, 0, 0, 0, 0, 0, 0),
                    (3, 'Ethernet Gateway', 14, 256, 1, 0, 1, 0, 1, 0),
                    (4, 'Ethernet Gateway', 14, 256, 1, 0, 1, 0, 1, 0),
                    (5, 'Ethernet Gateway', 14, 256, 1, 0, 1, 0, 1, 0),
                    (6, 'Ethernet Gateway', 14, 256, 1, 0, 1, 0, 1, 0),
                    (7, 'Wi-Fi Gateway', 14, 256, 1, 0, 1, 0, 1, 0),
                    (8, 'Ethernet Gateway 3', 14, 256, 1, 1, 1, 1, 1, 1),
                    (9, 'Ethernet Gateway 3', 14, 256, 1, 1, 1, 1, 1, 1),
                    (10, 'Wi-Fi Sensor Gateway', 14, 256, 1, 1, 1, 1, 1, 1),
                    (11, 'Wi-Fi Sensor Gateway', 14, 256, 1, 1, 1, 1, 1, 1),
                    (13, 'Ethernet Gateway 3', 14, 256, 1, 1, 1, 1, 1, 1),
                    (14, 'Ethernet Gateway 3', 14, 256, 1, 1, 1, 1, 1, 1),
                    (17, 'Cellular Gateway', 14, 256, 0, 0, 1, 1, 1, 1),
                    (18, 'Cellular Gateway', 14, 256, 0, 0, 1, 1, 1, 1),
                    (19, 'Ethernet Gateway 3', 14, 256, 1, 1, 1, 1, 1, 1),
                    (20, 'Ethernet Gateway 3', 14, 256, 1, 1, 1, 1, 1, 1),
                    (21, 'Ethernet Gateway 3', 14, 256, 1, 1, 1, 1, 1, 1),
                    (22, 'Cellular Gateway', 14, 256, 0, 0, 1, 1, 1, 1),
                    (23, 'Cellular Gateway', 14, 256, 0, 0, 1, 1, 1, 1);

                INSERT INTO SensorType (SensorTypeID, Name, OTAChunkSize) VALUES
                    (1, 'Wireless Sensor', 256),
                    (2, 'Industrial Sensor', 256),
                    (4, 'Wi-Fi Sensor', 256);

                INSERT INTO PowerSource (PowerSourceID, Name, VoltageForZeroPercent, VoltageForOneHundredPercent) VALUES
                    (1, 'AA Batteries', 2.0, 3.0),
                    (2, 'Coin Cell Battery', 2.2, 3.0),
                    (3, 'Line Powered', 0, 0);

                INSERT INTO BelvadorApplication (BelvadorApplicationID, ApplicationName, IsTriggerProfile) VALUES
                    (1, 'Voltage Meter', 0),
                    (2, 'Temperature', 0),
                    (3, 'Dry Contact', 1),
                    (4, 'Motion', 1),
                    (5, 'Water Detection', 1),
                    (6, 'Open-Closed', 1),
                    (7, 'Vibration', 1),
                    (8, 'Light Meter', 0),
                    (9, 'True/False State', 0),
                    (11, 'Button', 1),
                    (12, 'Control', 0),
                    (14, 'Value with Active State Interval', 0),
                    (15, 'Calibrated Value', 0),
                    (16, 'Accelerometer Tilt', 0),
                    (17, 'Value Meter', 0),
                    (18, 'Humidity', 0),
                    (19, 'Integer Value', 0),
                    (20, 'Accelerometer', 0),
                    (21, 'Lux Meter', 0),
                    (22, '0-20 mA Current Meter', 0),
                    (23, 'Bistable Motion', 1),
                    (24, 'Flex', 0),
                    (26, 'Liquid Level', 0),
                    (27, 'Light Detection', 0),
                    (28, 'Compass', 0),
                    (29, 'Humidity', 0),
                    (30, 'Humidity Grains Per Pound', 0),
                    (31, 'True/False Reading', 0),
                    (32, 'AC/DC Voltage Meter 500V', 0),
                    (33, 'Threshold Detection', 0),
                    (34, 'Carbon Monoxide', 0),
                    (35, 'Temperature', 0),
                    (36, 'Liquid Level Distance', 1),
                    (39, 'Min/Max Threshold Reading', 0),
                    (40, 'Vehicle Speed', 0),
                    (41, '4-20 mA Pressure', 0),
                    (42, 'Sensitivity Detection', 0),
                    (43, 'Humidity', 0),
                    (44, 'Serial Data', 0),
                    (45, 'Equal Value', 0),
                    (46, 'Wide Range Temperature', 0),
                    (47, 'Pulse Counter Value', 0),
                    (48, 'Pulse Counter', 0),
                    (50, 'Telephone Line', 0),
                    (51, 'Assessed Value Detection', 0),
                    (52, 'Assessed State Detection', 0),
                    (53, 'Temperature', 0),
                    (54, 'True/False Value', 0),
                    (55, 'Current Transformer', 0),
                    (59, 'Analog Meter', 0),
                    (60, 'Calibration Value Set', 0),
                    (61, 'Calibration Value Set', 0),
                    (62, 'Wide Calibration Value Set', 0),
                    (63, 'Interval Reading', 0),
                    (64, 'Event Detection', 1),
                    (65, 'Temperature', 0),
                    (66, 'Value Threshold', 0),
                    (67, 'Ultrasonic Distance', 0),
                    (69, 'Dual Pulse Counter', 0),
                    (70, 'Resistance Meter', 0),
                    (71, 'State Event Detection', 1),
                    (72, '0-5 Volt Meter', 0),
                    (73, 'Filtered Pulse Counter', 0),
                    (74, '0-10 Volt Meter', 0),
                    (75, 'Pitch and Roll Tilt', 0),
                    (76, 'Relay Control', 0),
                    (78, 'True/False Event Detection', 1),
                    (79, '0-50 PSI Pressure', 0),
                    (80, 'Edge Pulse Counter', 0);
";
            }
        }

        /// <summary>
        /// Affects only DataMessage, GatewayMessage and NotificationRecorded. Because the schema
        /// declares no foreign keys, nothing cascades to Sensor, Gateway, Notification or the
        /// lookup tables, and rows elsewhere that held those IDs are left untouched.
        /// </summary>
        public static string ClearScript
        {
            // DELETE without a WHERE clause removes every row but keeps the tables and their
            // columns, so the database stays usable and CreateScript must not be run against it
            // again.
            get
            {
                // These tables use INTEGER PRIMARY KEY without AUTOINCREMENT, so SQLite gives a
                // new row one more than the largest ID present. After the clear leaves a table
                // empty, its next row gets ID 1 again, and IDs seen before the clear can reappear
                // on new rows.
                return @"
                        DELETE FROM DataMessage;
                        DELETE FROM GatewayMessage;
                        DELETE FROM NotificationRecorded;
                        ";
            }
        }
    }
}
