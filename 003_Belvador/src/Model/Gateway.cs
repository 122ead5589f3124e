/*
 * Maps a gateway row and its configuration to a persisted object, and holds the SQLite statements
 * that load and remove such rows. Each static loader in Gateway calls one nested class of
 * Data.GatewayAccess through its Exec helper, and that class runs its statement in its
 * constructor. The loaders by network, MAC and sensor skip rows with IsDeleted set. The request
 * methods change flags and then call Save, so the stored flags carry pending work to whatever
 * reads the row next. Derived members reach other tables: the type comes from the cached
 * GatewayType list, the battery from GatewayMessage.BatteryPercent, and Wi-Fi slots from
 * GatewayWIFICredential.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// A gateway of the local network (radio, Ethernet, cellular or Wi-Fi). IsDirty marks a
    /// configuration page waiting to be sent to the gateway; the request flags (RequestConfigPage,
    /// SendResetNetworkRequest, ForceToBootloader, RetreiveNetworkInfo) wait for its next check-in.
    /// </summary>
    [DBClass("Gateway")]
    public class Gateway : BaseDBObject, INotifyPropertyChanged
    {
        #region Variables
        /// <summary>
        /// long.MinValue is the value before an ID is set or loaded. As the primary key, this value
        /// is what Load and RemoveGateway take, and what GatewayMessage and GatewayWIFICredential
        /// rows use to refer to this gateway.
        /// </summary>
        long _GatewayID = long.MinValue;
        [DBProp("GatewayID", IsPrimaryKey = true)]
        public long GatewayID { get { return _GatewayID; } set { _GatewayID = value; } }

        /// <summary>
        /// LoadByCSNetID lists the non-deleted gateways with this value.
        /// </summary>
        long _CSNetID = long.MinValue;
        [DBProp("CSNetID")]
        public long CSNetID { get { return _CSNetID; } set { _CSNetID = value; } }

        string _Name = string.Empty;
        [DBProp("Name", MaxLength = 255, AllowNull = true)]
        public string Name { get { return _Name; } set { _Name = value; } }

        /// <summary>
        /// The GatewayType property looks this up on every read. A value with no matching type row
        /// makes that property null, and ResetToDefault then leaves TransmitPower unchanged.
        /// </summary>
        long _GatewayTypeID = long.MinValue;
        [DBProp("GatewayTypeID")]
        public long GatewayTypeID { get { return _GatewayTypeID; } set { _GatewayTypeID = value; } }

        /// <summary>
        /// LoadBySensorID searches on this column, so it links a Wi-Fi gateway to its sensor.
        /// </summary>
        long _SensorID = long.MinValue;
        [DBProp("SensorID")]
        public long SensorID { get { return _SensorID; } set { _SensorID = value; } }

        /// <summary>
        /// LoadByMAC compares this text in SQL with plain equality.
        /// </summary>
        string _MacAddress = string.Empty;
        [DBProp("MacAddress", MaxLength = 255, AllowNull = true)]
        public string MacAddress { get { return _MacAddress; } set { _MacAddress = value; } }

        string _RadioBand = string.Empty;
        [DBProp("RadioBand", MaxLength = 255, AllowNull = true)]
        public string RadioBand { get { return _RadioBand; } set { _RadioBand = value; } }

        string _APNFirmwareVersion = "1.0.0.0";
        [DBProp("APNFirmwareVersion", MaxLength = 255, AllowNull = true)]
        public string APNFirmwareVersion { get { return _APNFirmwareVersion; } set { _APNFirmwareVersion = value; } }

        string _GatewayFirmwareVersion = "1.0.0.0";
        [DBProp("GatewayFirmwareVersion", MaxLength = 255, AllowNull = true)]
        public string GatewayFirmwareVersion { get { return _GatewayFirmwareVersion; } set { _GatewayFirmwareVersion = value; } }

        /// <summary>
        /// ResetToDefault overwrites this with the type's DefaultTransmitPower, but only when the
        /// type is found.
        /// </summary>
        int _TransmitPower = 0;
        [DBProp("TransmitPower")]
        public int TransmitPower { get { return _TransmitPower; } set { _TransmitPower = value; } }

        /// <summary>
        /// This is a soft-delete flag. The SQL loaders by network, MAC and sensor leave out rows
        /// where it is set, while RemoveGateway deletes the row outright whatever its value.
        /// </summary>
        bool _IsDeleted = false;
        [DBProp("IsDeleted")]
        public bool IsDeleted { get { return _IsDeleted; } set { _IsDeleted = value; } }

        /// <summary>
        /// This overrides the base class's IsDirty with a persisted column, so the flag is stored
        /// with the row. ResetToDefault sets it and MarkClean clears it, each followed by Save.
        /// </summary>
        bool _IsDirty = false;
        [DBProp("IsDirty")]
        public override bool IsDirty { get { return _IsDirty; } set { _IsDirty = value; } }

        bool _IgnoreData = false;
        [DBProp("IgnoreData")]
        public bool IgnoreData { get { return _IgnoreData; } set { _IgnoreData = value; } }

        int _LastSequence = 0;
        [DBProp("LastSequence")]
        public int LastSequence { get { return _LastSequence; } set { _LastSequence = value; } }

        DateTime _LastCommunicationDate = DateTime.MinValue;
        [DBProp("LastCommunicationDate")]
        public DateTime LastCommunicationDate { get { return _LastCommunicationDate; } set { _LastCommunicationDate = value; } }

        string _LastInboundIPAddress = string.Empty;
        [DBProp("LastInboundIPAddress", MaxLength = 255, AllowNull = true)]
        public string LastInboundIPAddress { get { return _LastInboundIPAddress; } set { _LastInboundIPAddress = value; } }

        int _LastKnownChannel = 0;
        [DBProp("LastKnownChannel")]
        public int LastKnownChannel { get { return _LastKnownChannel; } set { _LastKnownChannel = value; } }

        int _LastKnownDeviceCount = 0;
        [DBProp("LastKnownDeviceCount")]
        public int LastKnownDeviceCount { get { return _LastKnownDeviceCount; } set { _LastKnownDeviceCount = value; } }

        int _LastKnownNetworkID = 0;
        [DBProp("LastKnownNetworkID")]
        public int LastKnownNetworkID { get { return _LastKnownNetworkID; } set { _LastKnownNetworkID = value; } }

        /// <summary>
        /// This is the raw power word as reported, and Battery turns it into a percent. For
        /// example, 3750 gives (3750 - 3300) * 100 / 900 = 50.
        /// </summary>
        int _CurrentPower = 0;
        [DBProp("CurrentPower")]
        public int CurrentPower { get { return _CurrentPower; } set { _CurrentPower = value; } }

        /// <summary>
        /// It stays int.MinValue until a strength is stored, which keeps "never reported" apart
        /// from 0.
        /// </summary>
        int _CurrentSignalStrength = int.MinValue;
        [DBProp("CurrentSignalStrength")]
        public int CurrentSignalStrength { get { return _CurrentSignalStrength; } set { _CurrentSignalStrength = value; } }

        int _CellNetworkType = 0;
        [DBProp("CellNetworkType")]
        public int CellNetworkType { get { return _CellNetworkType; } set { _CellNetworkType = value; } }

        bool _MobileIPAvaliable = false;
        [DBProp("MobileIPAvaliable")]
        public bool MobileIPAvaliable { get { return _MobileIPAvaliable; } set { _MobileIPAvaliable = value; } }

        /// <summary>
        /// This key and the IV counter below start null, so readers must handle a gateway that has
        /// none stored.
        /// </summary>
        byte[] _CurrentEncryptionKey = null;
        [DBProp("CurrentEncryptionKey")]
        public byte[] CurrentEncryptionKey { get { return _CurrentEncryptionKey; } set { _CurrentEncryptionKey = value; } }

        byte[] _CurrentEncryptionIVCounter = null;
        [DBProp("CurrentEncryptionIVCounter")]
        public byte[] CurrentEncryptionIVCounter { get { return _CurrentEncryptionIVCounter; } set { _CurrentEncryptionIVCounter = value; } }

        /// <summary>
        /// This is the first of four request flags. ResetToDefault and MarkClean touch none of
        /// them, and ClearResetNetworkRequest is the only method here that clears one
        /// (SendResetNetworkRequest).
        /// </summary>
        bool _RequestConfigPage = false;
        [DBProp("RequestConfigPage")]
        public bool RequestConfigPage { get { return _RequestConfigPage; } set { _RequestConfigPage = value; } }

        bool _SendResetNetworkRequest = false;
        [DBProp("SendResetNetworkRequest")]
        public bool SendResetNetworkRequest { get { return _SendResetNetworkRequest; } set { _SendResetNetworkRequest = value; } }

        bool _ForceToBootloader = false;
        [DBProp("ForceToBootloader")]
        public bool ForceToBootloader { get { return _ForceToBootloader; } set { _ForceToBootloader = value; } }

        bool _RetreiveNetworkInfo = false;
        [DBProp("RetreiveNetworkInfo")]
        public bool RetreiveNetworkInfo { get { return _RetreiveNetworkInfo; } set { _RetreiveNetworkInfo = value; } }

        /// <summary>
        /// MarkClean clears this together with IsDirty. ResetToDefault does not set it, so a reset
        /// alone leaves it as it was.
        /// </summary>
        bool _SensorhoodConfigDirty = false;
        [DBProp("SensorhoodConfigDirty")]
        public bool SensorhoodConfigDirty { get { return _SensorhoodConfigDirty; } set { _SensorhoodConfigDirty = value; } }

        long _SensorhoodID = 0;
        [DBProp("SensorhoodID")]
        public long SensorhoodID { get { return _SensorhoodID; } set { _SensorhoodID = value; } }

        int _SensorhoodTransmitions = 0;
        [DBProp("SensorhoodTransmitions")]
        public int SensorhoodTransmitions { get { return _SensorhoodTransmitions; } set { _SensorhoodTransmitions = value; } }

        long _MaxMessageLength = 1024;
        [DBProp("MaxMessageLength")]
        public long MaxMessageLength { get { return _MaxMessageLength; } set { _MaxMessageLength = value; } }

        /// <summary>
        /// 0xFFFFFFFF sets all 32 low bits of the long, and ResetToDefault writes this same value
        /// back.
        /// </summary>
        long _ChannelMask = 0xFFFFFFFF;
        [DBProp("ChannelMask")]
        public long ChannelMask { get { return _ChannelMask; } set { _ChannelMask = value; } }

        int _NetworkIDFilter = 0;
        [DBProp("NetworkIDFilter")]
        public int NetworkIDFilter { get { return _NetworkIDFilter; } set { _NetworkIDFilter = value; } }

        bool _ObserveAware = true;
        [DBProp("ObserveAware")]
        public bool ObserveAware { get { return _ObserveAware; } set { _ObserveAware = value; } }

        /// <summary>
        /// The defaults 1, 720 and 0 for ReportInterval, NetworkListInterval and
        /// SingleQueueExpiration are repeated in ResetToDefault, so a change here must also be made
        /// there.
        /// </summary>
        double _ReportInterval = 1;
        [DBProp("ReportInterval")]
        public double ReportInterval { get { return _ReportInterval; } set { _ReportInterval = value; } }

        double _NetworkListInterval = 720;
        [DBProp("NetworkListInterval")]
        public double NetworkListInterval { get { return _NetworkListInterval; } set { _NetworkListInterval = value; } }

        double _SingleQueueExpiration = 0;
        [DBProp("SingleQueueExpiration")]
        public double SingleQueueExpiration { get { return _SingleQueueExpiration; } set { _SingleQueueExpiration = value; } }

        bool _ServerInterfaceActive = true;
        [DBProp("ServerInterfaceActive")]
        public bool ServerInterfaceActive { get { return _ServerInterfaceActive; } set { _ServerInterfaceActive = value; } }

        bool _ModbusInterfaceActive = false;
        [DBProp("ModbusInterfaceActive")]
        public bool ModbusInterfaceActive { get { return _ModbusInterfaceActive; } set { _ModbusInterfaceActive = value; } }

        /// <summary>
        /// ResetToDefault turns the Modbus and real-time interfaces off but keeps their ports and
        /// timeouts.
        /// </summary>
        int _ModbusInterfacePort = 502;
        [DBProp("ModbusInterfacePort")]
        public int ModbusInterfacePort { get { return _ModbusInterfacePort; } set { _ModbusInterfacePort = value; } }

        double _ModbusInterfaceTimeout = 0;
        [DBProp("ModbusInterfaceTimeout")]
        public double ModbusInterfaceTimeout { get { return _ModbusInterfaceTimeout; } set { _ModbusInterfaceTimeout = value; } }

        bool _RealTimeInterfaceActive = false;
        [DBProp("RealTimeInterfaceActive")]
        public bool RealTimeInterfaceActive { get { return _RealTimeInterfaceActive; } set { _RealTimeInterfaceActive = value; } }

        int _RealTimeInterfacePort = 0;
        [DBProp("RealTimeInterfacePort")]
        public int RealTimeInterfacePort { get { return _RealTimeInterfacePort; } set { _RealTimeInterfacePort = value; } }

        double _RealTimeInterfaceTimeout = 0;
        [DBProp("RealTimeInterfaceTimeout")]
        public double RealTimeInterfaceTimeout { get { return _RealTimeInterfaceTimeout; } set { _RealTimeInterfaceTimeout = value; } }

        /// <summary>
        /// There are four numbered SNMP interface and trap slots, each with an active flag plus an
        /// address or port. ResetToDefault clears all eight active flags and keeps every address
        /// and port.
        /// </summary>
        bool _SNMPInterface1Active = false;
        [DBProp("SNMPInterface1Active")]
        public bool SNMPInterface1Active { get { return _SNMPInterface1Active; } set { _SNMPInterface1Active = value; } }

        bool _SNMPInterface2Active = false;
        [DBProp("SNMPInterface2Active")]
        public bool SNMPInterface2Active { get { return _SNMPInterface2Active; } set { _SNMPInterface2Active = value; } }

        bool _SNMPInterface3Active = false;
        [DBProp("SNMPInterface3Active")]
        public bool SNMPInterface3Active { get { return _SNMPInterface3Active; } set { _SNMPInterface3Active = value; } }

        bool _SNMPInterface4Active = false;
        [DBProp("SNMPInterface4Active")]
        public bool SNMPInterface4Active { get { return _SNMPInterface4Active; } set { _SNMPInterface4Active = value; } }

        string _SNMPInterfaceAddress1 = string.Empty;
        [DBProp("SNMPInterfaceAddress1", MaxLength = 255, AllowNull = true)]
        public string SNMPInterfaceAddress1 { get { return _SNMPInterfaceAddress1; } set { _SNMPInterfaceAddress1 = value; } }

        string _SNMPInterfaceAddress2 = string.Empty;
        [DBProp("SNMPInterfaceAddress2", MaxLength = 255, AllowNull = true)]
        public string SNMPInterfaceAddress2 { get { return _SNMPInterfaceAddress2; } set { _SNMPInterfaceAddress2 = value; } }

        string _SNMPInterfaceAddress3 = string.Empty;
        [DBProp("SNMPInterfaceAddress3", MaxLength = 255, AllowNull = true)]
        public string SNMPInterfaceAddress3 { get { return _SNMPInterfaceAddress3; } set { _SNMPInterfaceAddress3 = value; } }

        string _SNMPInterfaceAddress4 = string.Empty;
        [DBProp("SNMPInterfaceAddress4", MaxLength = 255, AllowNull = true)]
        public string SNMPInterfaceAddress4 { get { return _SNMPInterfaceAddress4; } set { _SNMPInterfaceAddress4 = value; } }

        int _SNMPInterfacePort1 = 0;
        [DBProp("SNMPInterfacePort1")]
        public int SNMPInterfacePort1 { get { return _SNMPInterfacePort1; } set { _SNMPInterfacePort1 = value; } }

        int _SNMPInterfacePort2 = 0;
        [DBProp("SNMPInterfacePort2")]
        public int SNMPInterfacePort2 { get { return _SNMPInterfacePort2; } set { _SNMPInterfacePort2 = value; } }

        int _SNMPInterfacePort3 = 0;
        [DBProp("SNMPInterfacePort3")]
        public int SNMPInterfacePort3 { get { return _SNMPInterfacePort3; } set { _SNMPInterfacePort3 = value; } }

        int _SNMPInterfacePort4 = 0;
        [DBProp("SNMPInterfacePort4")]
        public int SNMPInterfacePort4 { get { return _SNMPInterfacePort4; } set { _SNMPInterfacePort4 = value; } }

        bool _SNMPTrap1Active = false;
        [DBProp("SNMPTrap1Active")]
        public bool SNMPTrap1Active { get { return _SNMPTrap1Active; } set { _SNMPTrap1Active = value; } }

        bool _SNMPTrap2Active = false;
        [DBProp("SNMPTrap2Active")]
        public bool SNMPTrap2Active { get { return _SNMPTrap2Active; } set { _SNMPTrap2Active = value; } }

        bool _SNMPTrap3Active = false;
        [DBProp("SNMPTrap3Active")]
        public bool SNMPTrap3Active { get { return _SNMPTrap3Active; } set { _SNMPTrap3Active = value; } }

        bool _SNMPTrap4Active = false;
        [DBProp("SNMPTrap4Active")]
        public bool SNMPTrap4Active { get { return _SNMPTrap4Active; } set { _SNMPTrap4Active = value; } }

        int _SNMPTrapPort1 = 0;
        [DBProp("SNMPTrapPort1")]
        public int SNMPTrapPort1 { get { return _SNMPTrapPort1; } set { _SNMPTrapPort1 = value; } }

        int _SNMPTrapPort2 = 0;
        [DBProp("SNMPTrapPort2")]
        public int SNMPTrapPort2 { get { return _SNMPTrapPort2; } set { _SNMPTrapPort2 = value; } }

        int _SNMPTrapPort3 = 0;
        [DBProp("SNMPTrapPort3")]
        public int SNMPTrapPort3 { get { return _SNMPTrapPort3; } set { _SNMPTrapPort3 = value; } }

        int _SNMPTrapPort4 = 0;
        [DBProp("SNMPTrapPort4")]
        public int SNMPTrapPort4 { get { return _SNMPTrapPort4; } set { _SNMPTrapPort4 = value; } }

        /// <summary>
        /// GatewayType has Supports flags for GatewayIP, SecondaryDNS, both host addresses and both
        /// host ports, but none for GatewaySubnet, DefaultRouterIP or GatewayDNS. ResetToDefault
        /// leaves all of these addressing fields as stored.
        /// </summary>
        string _GatewayIP = string.Empty;
        [DBProp("GatewayIP", MaxLength = 255, AllowNull = true)]
        public string GatewayIP { get { return _GatewayIP; } set { _GatewayIP = value; } }

        string _GatewaySubnet = string.Empty;
        [DBProp("GatewaySubnet", MaxLength = 255, AllowNull = true)]
        public string GatewaySubnet { get { return _GatewaySubnet; } set { _GatewaySubnet = value; } }

        string _DefaultRouterIP = string.Empty;
        [DBProp("DefaultRouterIP", MaxLength = 255, AllowNull = true)]
        public string DefaultRouterIP { get { return _DefaultRouterIP; } set { _DefaultRouterIP = value; } }

        string _GatewayDNS = string.Empty;
        [DBProp("GatewayDNS", MaxLength = 255, AllowNull = true)]
        public string GatewayDNS { get { return _GatewayDNS; } set { _GatewayDNS = value; } }

        string _SecondaryDNS = string.Empty;
        [DBProp("SecondaryDNS", MaxLength = 255, AllowNull = true)]
        public string SecondaryDNS { get { return _SecondaryDNS; } set { _SecondaryDNS = value; } }

        string _ServerHostAddress = string.Empty;
        [DBProp("ServerHostAddress", MaxLength = 255, AllowNull = true)]
        public string ServerHostAddress { get { return _ServerHostAddress; } set { _ServerHostAddress = value; } }

        string _ServerHostAddress2 = string.Empty;
        [DBProp("ServerHostAddress2", MaxLength = 255, AllowNull = true)]
        public string ServerHostAddress2 { get { return _ServerHostAddress2; } set { _ServerHostAddress2 = value; } }

        int _Port = 3000;
        [DBProp("Port")]
        public int Port { get { return _Port; } set { _Port = value; } }

        int _Port2 = 0;
        [DBProp("Port2")]
        public int Port2 { get { return _Port2; } set { _Port2 = value; } }

        string _CellAPNName = string.Empty;
        [DBProp("CellAPNName", MaxLength = 255, AllowNull = true)]
        public string CellAPNName { get { return _CellAPNName; } set { _CellAPNName = value; } }

        string _Username = string.Empty;
        [DBProp("Username", MaxLength = 255, AllowNull = true)]
        public string Username { get { return _Username; } set { _Username = value; } }

        string _Password = string.Empty;
        [DBProp("Password", MaxLength = 255, AllowNull = true)]
        public string Password { get { return _Password; } set { _Password = value; } }

        int _LedActiveTime = 0;
        [DBProp("LedActiveTime")]
        public int LedActiveTime { get { return _LedActiveTime; } set { _LedActiveTime = value; } }

        /// <summary>
        /// This is a plain column; the credentials themselves are separate rows reached through
        /// WifiCredential.
        /// </summary>
        int _WiFiNetworkCount = 0;
        [DBProp("WiFiNetworkCount")]
        public int WiFiNetworkCount { get { return _WiFiNetworkCount; } set { _WiFiNetworkCount = value; } }

        eWIFITransmitionRates _TransmitRate1 = eWIFITransmitionRates.Auto;
        [DBProp("TransmitRate1")]
        public eWIFITransmitionRates TransmitRate1 { get { return _TransmitRate1; } set { _TransmitRate1 = value; } }

        eWIFITransmitionRates _TransmitRate2 = eWIFITransmitionRates.Auto;
        [DBProp("TransmitRate2")]
        public eWIFITransmitionRates TransmitRate2 { get { return _TransmitRate2; } set { _TransmitRate2 = value; } }

        eWIFITransmitionRates _TransmitRate3 = eWIFITransmitionRates.Auto;
        [DBProp("TransmitRate3")]
        public eWIFITransmitionRates TransmitRate3 { get { return _TransmitRate3; } set { _TransmitRate3 = value; } }

        eWIFITransmitionRates _TransmitRateCTS = eWIFITransmitionRates.Auto;
        [DBProp("TransmitRateCTS")]
        public eWIFITransmitionRates TransmitRateCTS { get { return _TransmitRateCTS; } set { _TransmitRateCTS = value; } }

        #endregion

        #region Derived
        /// <summary>
        /// Each read calls GatewayType.Load, which scans the cached type list. Code that uses the
        /// type several times should keep it in a local, as ResetToDefault does.
        /// </summary>
        public GatewayType GatewayType { get { return GatewayType.Load(GatewayTypeID); } }

        /// <summary>Battery percent from the reported power (0/1 = line powered, bit 15 = charging, the rest millivolts).</summary>
        public int Battery { get { return GatewayMessage.BatteryPercent(CurrentPower); } }

        /// <summary>Wi-Fi access slot 1-3 of a Wi-Fi gateway; a slot not stored yet comes back new and unsaved.</summary>
        public GatewayWIFICredential WifiCredential(int slot)
        {
            // All credentials of this gateway are fetched, and the first one with the requested
            // slot is taken. The slot number is not checked against 1-3 here.
            GatewayWIFICredential cred = GatewayWIFICredential.LoadByGateway(GatewayID).FirstOrDefault(c => c.Slot == slot);
            // Nothing is written, so asking for an empty slot leaves the table unchanged.
            if (cred == null)
                cred = new GatewayWIFICredential() { GatewayID = GatewayID, Slot = slot };
            return cred;
        }
        #endregion

        #region Property changes
        /// <summary>
        /// Setters in this class only assign their field and never raise this event, so code that
        /// needs a notification calls OnPropertyChanged itself.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// It starts false as an auto-property. While it is true, OnPropertyChanged drops
        /// notifications.
        /// </summary>
        public bool SuppressPropertyChangedEvent { get; set; }

        public void OnPropertyChanged(string propertyName)
        {
            // Suppression wins even when there are subscribers. With none attached, the event
            // field is null and invoking it would throw.
            if (!SuppressPropertyChangedEvent && PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public static void EnablePropertyChangedEvent(List<Gateway> list)
        {
            // This only clears suppression and does not raise anything for changes made while it
            // was on. A null list throws, and an empty one does nothing.
            foreach (Gateway g in list) g.SuppressPropertyChangedEvent = false;
        }
        #endregion

        #region Requests
        /// <summary>The gateway holds the stored configuration: nothing waits to be sent.</summary>
        public void MarkClean()
        {
            // Both dirty flags are cleared before a single Save, so the row is written once with
            // neither set.
            IsDirty = false;
            SensorhoodConfigDirty = false;
            Save();
        }

        /// <summary>The gateway reformed its network: the request is done.</summary>
        public void ClearResetNetworkRequest()
        {
            // Only this flag is cleared; any other pending request flag stays set.
            SendResetNetworkRequest = false;
            Save();
        }

        /// <summary>Default configuration for the gateway's type, marked to be sent.</summary>
        public void ResetToDefault()
        {
            // The type is read once because the GatewayType property reloads it on every access.
            GatewayType type = GatewayType;
            if (type != null) TransmitPower = type.DefaultTransmitPower;
            // The values below match the field initializers, so for these fields a reset gateway
            // equals a newly constructed one. Addresses, ports, credentials and Wi-Fi rates are
            // not touched.
            ChannelMask = 0xFFFFFFFF;
            NetworkIDFilter = 0;
            ObserveAware = true;
            ReportInterval = 1;
            NetworkListInterval = 720;
            SingleQueueExpiration = 0;
            ServerInterfaceActive = true;
            // Chained assignment sets both flags false, and the next two lines use the same form
            // for the four SNMP interfaces and the four traps.
            ModbusInterfaceActive = RealTimeInterfaceActive = false;
            SNMPInterface1Active = SNMPInterface2Active = SNMPInterface3Active = SNMPInterface4Active = false;
            SNMPTrap1Active = SNMPTrap2Active = SNMPTrap3Active = SNMPTrap4Active = false;
            LedActiveTime = 0;
            // IsDirty is set before Save so the stored row marks the new configuration as waiting
            // to be sent.
            IsDirty = true;
            Save();
        }
        #endregion

        #region DB Calls

        /// <summary>
        /// This is a lookup by primary key through the base loader, with no IsDeleted condition of
        /// its own here.
        /// </summary>
        public static Gateway Load(long gatewayID)
        {
            return BaseDBObject.Load<Gateway>(gatewayID);
        }

        /// <summary>
        /// The list comes straight from the query, so it is ordered by GatewayID and has no deleted
        /// rows.
        /// </summary>
        public static List<Gateway> LoadByCSNetID(long csNetID)
        {
            return Data.GatewayAccess.LoadByCSNetID.Exec(csNetID);
        }

        public static Gateway LoadByMAC(string macAddress)
        {
            // It returns null when no non-deleted gateway has this MAC. The SQL has no ORDER BY,
            // so with several matches SQLite decides which one comes first.
            return Data.GatewayAccess.LoadByMAC.Exec(macAddress).FirstOrDefault();
        }

        /// <summary>The Wi-Fi gateway that is the given (Wi-Fi) sensor.</summary>
        public static Gateway LoadBySensorID(long sensorID)
        {
            // Like LoadByMAC, this returns the first non-deleted match or null.
            return Data.GatewayAccess.LoadBySensorID.Exec(sensorID).FirstOrDefault();
        }

        /// <summary>Removes the gateway with its messages and Wi-Fi credentials.</summary>
        public static void RemoveGateway(long gatewayID)
        {
            // This is a hard delete of the row and its child rows, not a setting of IsDeleted.
            Data.GatewayAccess.Remove.Exec(gatewayID);
        }
        #endregion
    }
}

namespace Belvador.Data
{
    /// <summary>
    /// Each nested class is one SQLite statement. Its DBMethodParam properties supply the @
    /// parameters of the same name, so a rename has to change both, and the constructor runs the
    /// statement.
    /// </summary>
    internal class GatewayAccess
    {
        [DBMethod("Gateway_LoadByCSNetID")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM Gateway WHERE CSNetID = @CSNetID AND IsDeleted = 0 ORDER BY GatewayID;")]
        internal class LoadByCSNetID : BaseDBMethod
        {
            [DBMethodParam("CSNetID", typeof(long))]
            public long CSNetID { get; private set; }

            public List<Belvador.Gateway> Result { get; private set; }

            public LoadByCSNetID(long csNetID)
            {
                CSNetID = csNetID;
                // Result is filled in the constructor, so every Exec call makes a new instance and
                // runs the query again.
                Result = BaseDBObject.Load<Belvador.Gateway>(ToDataTable());
            }

            public static List<Belvador.Gateway> Exec(long csNetID)
            {
                return new LoadByCSNetID(csNetID).Result;
            }
        }

        [DBMethod("Gateway_LoadByMAC")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM Gateway WHERE MacAddress = @MacAddress AND IsDeleted = 0;")]
        internal class LoadByMAC : BaseDBMethod
        {
            [DBMethodParam("MacAddress", typeof(string))]
            public string MacAddress { get; private set; }

            public List<Belvador.Gateway> Result { get; private set; }

            public LoadByMAC(string macAddress)
            {
                MacAddress = macAddress;
                Result = BaseDBObject.Load<Belvador.Gateway>(ToDataTable());
            }

            public static List<Belvador.Gateway> Exec(string macAddress)
            {
                return new LoadByMAC(macAddress).Result;
            }
        }

        [DBMethod("Gateway_LoadBySensorID")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM Gateway WHERE SensorID = @SensorID AND IsDeleted = 0;")]
        internal class LoadBySensorID : BaseDBMethod
        {
            [DBMethodParam("SensorID", typeof(long))]
            public long SensorID { get; private set; }

            public List<Belvador.Gateway> Result { get; private set; }

            public LoadBySensorID(long sensorID)
            {
                SensorID = sensorID;
                Result = BaseDBObject.Load<Belvador.Gateway>(ToDataTable());
            }

            public static List<Belvador.Gateway> Exec(long sensorID)
            {
                return new LoadBySensorID(sensorID).Result;
            }
        }

        /// <summary>
        /// Messages and credentials are deleted before the gateway, so no child row with this
        /// GatewayID outlives the gateway row. An ID with no rows deletes nothing.
        /// </summary>
        [DBMethod("Gateway_Remove")]
        [DBMethodBody(DBMS.SQLite, @"
DELETE FROM GatewayMessage WHERE GatewayID = @GatewayID;
DELETE FROM GatewayWIFICredential WHERE GatewayID = @GatewayID;
DELETE FROM Gateway WHERE GatewayID = @GatewayID;")]
        internal class Remove : BaseDBMethod
        {
            [DBMethodParam("GatewayID", typeof(long))]
            public long GatewayID { get; private set; }

            public Remove(long gatewayID)
            {
                GatewayID = gatewayID;
                // Execute is used instead of ToDataTable because the statements return no rows, so
                // this class has no Result.
                Execute();
            }

            public static void Exec(long gatewayID)
            {
                new Remove(gatewayID);
            }
        }
    }
}
