// Stand-in for the Windows firewall's COM objects (HNetCfg.FwMgr, HNetCfg.FWOpenPort): there is no COM here.
// Compiled into the setup wizard, whose COM creation falls back to the class of the program that carries the ProgID.
// It implements the NetFwTypeLib interfaces of 006_pribeDor; the globally opened ports are kept for this process,
// as the firewall keeps them for the machine, and each one added is written to the standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NetFwTypeLib;

namespace WindowsFirewallStandIn
{
    [ProgId("HNetCfg.FwMgr")]
    public class FwMgr : INetFwMgr, INetFwPolicy, INetFwProfile
    {
        public INetFwPolicy LocalPolicy { get { return this; } }

        public INetFwProfile CurrentProfile { get { return this; } }

        public INetFwOpenPorts GloballyOpenPorts { get { return OpenPorts.Instance; } }
    }

    public class OpenPorts : INetFwOpenPorts
    {
        internal static readonly OpenPorts Instance = new OpenPorts();
        readonly List<INetFwOpenPort> _Ports = new List<INetFwOpenPort>();

        public void Add(INetFwOpenPort Port)
        {
            lock (_Ports)
            {
                _Ports.RemoveAll(p => p.Port == Port.Port && p.Protocol == Port.Protocol);
                _Ports.Add(Port);
            }
            Console.WriteLine("Firewall stand-in: opened {0} port {1} ({2}, {3})", Port.Protocol, Port.Port, Port.Name, Port.Scope);
        }

        public IEnumerator GetEnumerator()
        {
            lock (_Ports)
                return _Ports.ToArray().GetEnumerator();
        }
    }

    [ProgId("HNetCfg.FWOpenPort")]
    public class FWOpenPort : INetFwOpenPort
    {
        public string Name { get; set; }
        public NET_FW_IP_PROTOCOL_ Protocol { get; set; } = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
        int _Port;
        // as the firewall: a port outside 1-65535 is an invalid argument
        public int Port { get { return _Port; } set { if (value < 1 || value > 65535) throw new ArgumentException("The parameter is incorrect.", "Port"); _Port = value; } }
        public NET_FW_SCOPE_ Scope { get; set; }
        public bool Enabled { get; set; } = true;
    }
}
