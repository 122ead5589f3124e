using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Xml.Linq;
using GatewayService;

namespace Tests.GatewayService
{
    // Runs the gateway service in an application domain of its own, so that it reads its own App.config
    // (connection string, server, status port) as the installed service does.
    public sealed class ServiceDomain : IDisposable
    {
        private readonly string _ConfigFile = Path.GetTempFileName();
        private readonly string _DataFolder = Path.Combine(Path.GetTempPath(), "wsg-" + Guid.NewGuid().ToString("N"));
        private readonly AppDomain _Domain;
        public readonly ServiceDriver Service;

        public ServiceDomain(int serverPort, int statusPort)
        {
            string own = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            XDocument config = File.Exists(own) ? XDocument.Load(own) : new XDocument(new XElement("configuration"));
            config.Root.Elements("appSettings").Remove();
            config.Root.Elements("connectionStrings").Remove();
            config.Root.AddFirst(
                new XElement("connectionStrings", new XElement("add", new XAttribute("name", "GatewayService"),
                    new XAttribute("connectionString", "Data Source=" + Path.Combine(_DataFolder, "gateway.db")), new XAttribute("providerName", "SQLite"))),
                new XElement("appSettings",
                    Setting("HostAddress", "127.0.0.1"), Setting("HostPort", serverPort), Setting("StatusListenerPort", statusPort),
                    Setting("Heartbeat", "0.05"), Setting("NewSensorCheck", "60"), Setting("ObserveAware", "true"),
                    Setting("ChannelMask", "FFFFFFFF"), Setting("NetworkID", "0"), Setting("ConfigsUpdatedLocaly", "false"),
                    Setting("enableLogging", "false"), Setting("verboseLogging", "false")));
            config.Save(_ConfigFile);
            _Domain = AppDomain.CreateDomain("GatewayService", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = _ConfigFile
            });
            Service = (ServiceDriver)_Domain.CreateInstanceAndUnwrap(typeof(ServiceDriver).Assembly.FullName, typeof(ServiceDriver).FullName);
        }

        private static XElement Setting(string key, object value)
        {
            return new XElement("add", new XAttribute("key", key), new XAttribute("value", value));
        }

        public void Dispose()
        {
            try { Service.Stop(); } catch { }
            // The domain stays loaded: Mono cannot always unload one whose threads sit in a socket call, and a pending
            // unload keeps the test host from ending.
            File.Delete(_ConfigFile);
            try { Directory.Delete(_DataFolder, true); } catch { }
        }
    }

    // Inside the service's domain: starts WirelessSensorGateway as the service host does (OnStart) and reads its state.
    public class ServiceDriver : MarshalByRefObject
    {
        private WirelessSensorGateway _Gateway;

        public void Start()
        {
            _Gateway = new WirelessSensorGateway();
            _Gateway.Timer_ConnectToUSB.Interval = 1000;   // the device check runs every 3 s; tests step it faster
            Invoke("OnStart", new object[] { new string[0] });
        }

        public void Stop()
        {
            if (_Gateway != null)
                Invoke("OnStop", new object[0]);
            _Gateway = null;
        }

        private void Invoke(string method, object[] args)
        {
            try
            {
                typeof(ServiceBase).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_Gateway, args);
            }
            catch (TargetInvocationException ex)
            {
                throw new InvalidOperationException(ex.InnerException.ToString());
            }
        }

        public string Status { get { return _Gateway.Status.ToString(); } }

        public long GatewayID { get { return _Gateway.GatewayID; } }

        // false while a heartbeat is under way (the service skips "send data now" then)
        public bool HeartbeatIdle { get { return _Gateway.Timer_Heartbeat.Enabled; } }

        public int DeviceCount { get { return _Gateway.DeviceCount; } }

        public long[] SensorIDList { get { return _Gateway.SensorIDList.ToArray(); } }

        public string Setting(string key) { return LocalConfiguration.FindValue(key); }

        // the frames waiting in the local database to go to the server
        public byte[][] StoredFrames()
        {
            return StoredMessage.GetMessagesForServer(_Gateway.GatewayID).Select(m => m.Message).ToArray();
        }
    }
}
