// Stand-in for IIS's Microsoft.Web.Administration (IIS does not exist here and the library is not served).
// Only the members the setup wizard calls. Sites, their bindings and application pools live in an XML file shaped like
// IIS's applicationHost.config: the file named by the environment variable IIS_APPLICATIONHOST_CONFIG, else
// applicationHost.config beside this assembly. Start/Stop take effect at once, as in IIS; binding changes on CommitChanges.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public enum ObjectState { Starting = 0, Started = 1, Stopping = 2, Stopped = 3, Unknown = 4 }

    public class ServerManager : IDisposable
    {
        readonly string _Path;
        readonly XDocument _Doc;

        public ServerManager()
        {
            _Path = Environment.GetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG");
            if (string.IsNullOrEmpty(_Path))
                _Path = Path.Combine(Path.GetDirectoryName(typeof(ServerManager).Assembly.Location), "applicationHost.config");
            _Doc = XDocument.Load(_Path);
            XElement host = _Doc.Root.Element("system.applicationHost");
            Sites = new SiteCollection(this, host.Element("sites").Elements("site"));
            ApplicationPools = new ApplicationPoolCollection(this, host.Element("applicationPools").Elements("add"));
        }

        public SiteCollection Sites { get; private set; }

        public ApplicationPoolCollection ApplicationPools { get; private set; }

        public void CommitChanges()
        {
            _Doc.Save(_Path);
        }

        public void Dispose() { }

        internal void SetState(XElement element, ObjectState state)
        {
            element.SetAttributeValue("state", state.ToString());
            // Saving here writes the whole document, so any binding added but not yet committed is
            // written to the file too. In IIS, Start and Stop act on the running server and commit
            // no pending configuration.
            CommitChanges();
        }
    }

    public class SiteCollection
    {
        readonly List<Site> _Sites;

        internal SiteCollection(ServerManager manager, IEnumerable<XElement> sites)
        {
            _Sites = sites.Select(s => new Site(manager, s)).ToList();
        }

        public Site this[string name]
        {
            get { return _Sites.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public class Site
    {
        readonly ServerManager _Manager;
        readonly XElement _Element;

        internal Site(ServerManager manager, XElement element)
        {
            _Manager = manager;
            _Element = element;
            XElement bindings = element.Element("bindings");
            if (bindings == null)
                element.Add(bindings = new XElement("bindings"));
            Bindings = new BindingCollection(bindings);
        }

        public string Name { get { return (string)_Element.Attribute("name"); } }

        public BindingCollection Bindings { get; private set; }

        public ObjectState State { get { return ApplicationPool.ReadState(_Element); } }

        public ObjectState Start() { _Manager.SetState(_Element, ObjectState.Started); return State; }

        public ObjectState Stop() { _Manager.SetState(_Element, ObjectState.Stopped); return State; }
    }

    public class BindingCollection : IEnumerable<Binding>
    {
        readonly XElement _Element;

        internal BindingCollection(XElement element)
        {
            _Element = element;
        }

        /// <summary>Adds a binding "ip:port:host" for the protocol.</summary>
        public Binding Add(string bindingInformation, string bindingProtocol)
        {
            string[] parts = bindingInformation == null ? new string[0] : bindingInformation.Split(':');
            System.Net.IPAddress ip;
            int port;
            if (parts.Length != 3 || (parts[0] != "*" && !System.Net.IPAddress.TryParse(parts[0], out ip)) || !int.TryParse(parts[1], out port) || port < 1 || port > 65535)
                throw new ArgumentException("The binding information must be \"ip:port:host\" with an IP address or * and a port.", "bindingInformation");
            if (this.Any(b => b.Protocol == bindingProtocol && b.BindingInformation == bindingInformation))
                throw new InvalidOperationException("Cannot add duplicate collection entry of type 'binding' with bindingInformation '" + bindingInformation + "'.");
            XElement e = new XElement("binding", new XAttribute("protocol", bindingProtocol), new XAttribute("bindingInformation", bindingInformation));
            _Element.Add(e);
            return new Binding(e);
        }

        public IEnumerator<Binding> GetEnumerator()
        {
            return _Element.Elements("binding").Select(e => new Binding(e)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Binding
    {
        readonly XElement _Element;

        internal Binding(XElement element) { _Element = element; }

        public string Protocol { get { return (string)_Element.Attribute("protocol"); } }

        public string BindingInformation { get { return (string)_Element.Attribute("bindingInformation"); } }
    }

    public class ApplicationPoolCollection
    {
        readonly List<ApplicationPool> _Pools;

        internal ApplicationPoolCollection(ServerManager manager, IEnumerable<XElement> pools)
        {
            _Pools = pools.Select(p => new ApplicationPool(manager, p)).ToList();
        }

        public ApplicationPool this[string name]
        {
            get { return _Pools.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public class ApplicationPool
    {
        readonly ServerManager _Manager;
        readonly XElement _Element;

        internal ApplicationPool(ServerManager manager, XElement element)
        {
            _Manager = manager;
            _Element = element;
        }

        public string Name { get { return (string)_Element.Attribute("name"); } }

        public ObjectState State { get { return ReadState(_Element); } }

        public ObjectState Start() { _Manager.SetState(_Element, ObjectState.Started); return State; }

        public ObjectState Stop() { _Manager.SetState(_Element, ObjectState.Stopped); return State; }

        internal static ObjectState ReadState(XElement element)
        {
            ObjectState state;
            // A site or pool with no readable state attribute counts as Started, and the state is
            // read from the file alone. IIS reports the actual running state instead.
            return Enum.TryParse((string)element.Attribute("state"), out state) ? state : ObjectState.Started;
        }
    }
}
