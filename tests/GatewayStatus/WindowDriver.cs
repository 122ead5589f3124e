/*
 * Runs the real status form in a separate application domain and gives tests a proxy to drive it.
 * StatusWindow writes a config file that keeps the test run's own settings but replaces
 * appSettings, creates a domain on it, and creates a WindowDriver there. Because WindowDriver is a
 * MarshalByRefObject, the test holds a proxy whose calls run inside that domain. WindowDriver
 * starts the form on an STA thread and routes every read and click through the form's UI thread.
 * FakeGatewayService listens on a loopback port, splits what it reads into requests by their first
 * byte, queues them for the tests and answers each.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using WirelessSensorGatewayAPI;

namespace Tests.GatewayStatus
{
    // Runs the status window in an application domain of its own, so that it reads its own App.config settings.
    public sealed class StatusWindow : IDisposable
    {
        /// <summary>
        /// Public so tests can read back what the window writes into its settings; it is deleted on
        /// Dispose.
        /// </summary>
        public readonly string ConfigFile = Path.GetTempFileName();
        private readonly AppDomain _Domain;
        public readonly WindowDriver Driver;

        public StatusWindow(int statusPort, int serverPort)
        {
            // the test run's own configuration (binding redirects) with the window's settings
            string own = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            // Without a config file of its own, the test run starts from an empty configuration
            // element.
            XDocument config = File.Exists(own) ? XDocument.Load(own) : new XDocument(new XElement("configuration"));
            config.Root.Elements("appSettings").Remove();
            config.Root.AddFirst(new XElement("appSettings",
                Setting("StatusListenerAddress", "127.0.0.1"), Setting("StatusListenerPort", statusPort),
                Setting("DefaultServerHost", "127.0.0.1"), Setting("DefaultServerPort", serverPort)));
            config.Save(ConfigFile);
            _Domain = AppDomain.CreateDomain("GatewayStatus", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = ConfigFile
            });
            // Creates the driver inside the new domain; the returned object is a proxy, so Start
            // and every later call run there with ConfigFile as their App.config.
            Driver = (WindowDriver)_Domain.CreateInstanceAndUnwrap(typeof(WindowDriver).Assembly.FullName, typeof(WindowDriver).FullName);
            Driver.Start();
        }

        private static XElement Setting(string key, object value)
        {
            return new XElement("add", new XAttribute("key", key), new XAttribute("value", value));
        }

        public void Dispose()
        {
            // Closing can throw if the window never opened; the file is deleted regardless.
            try { Driver.Close(); } catch { }
            // The domain stays loaded: Mono cannot always unload one whose threads sit in a socket call, and a pending
            // unload keeps the test host from ending.
            File.Delete(ConfigFile);
        }
    }

    // Drives the program's own window (inside its domain) on its UI thread, as a user would.
    public class WindowDriver : MarshalByRefObject
    {
        private Form _Window;

        public void Start()
        {
            // Start blocks until the form's Shown event fires, so tests never touch controls
            // before the window exists.
            ManualResetEvent shown = new ManualResetEvent(false);
            Exception failed = null;
            Thread ui = new Thread(() =>
            {
                try
                {
                    // Form creation and the message loop both run on the UI thread; an exception
                    // there is stored and the event set, so Start returns at once instead of
                    // waiting the full 10 s.
                    _Window = CreateWindow();
                    _Window.Shown += (s, e) => shown.Set();
                    Application.Run(_Window);
                }
                catch (Exception ex) { failed = ex; shown.Set(); }
            }) { IsBackground = true };
            // Windows Forms needs a single-threaded apartment on the thread that runs its message
            // loop.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            if (!shown.WaitOne(10000)) throw new TimeoutException("the status window did not open");
            // The exception goes back as text, so its full details survive the trip across the
            // domain boundary.
            if (failed != null) throw new InvalidOperationException(failed.ToString());
        }

        private static Form CreateWindow()
        {
            return new WirelessSensorGatewayStatus.GatewayStatus();
        }

        public void Close()
        {
            // Close must run on the UI thread; closing the main form ends Application.Run there.
            _Window.Invoke((Action)(() => _Window.Close()));
        }

        private static object Field(object owner, string name)
        {
            // Controls are private instance fields of the form; an unknown name gives a null
            // FieldInfo and the call throws.
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private T OnUI<T>(Func<T> f)
        {
            // Control.Invoke runs f on the UI thread and blocks until it returns, so each read
            // sees the form's state at that moment.
            return (T)_Window.Invoke(f);
        }

        public string Text(string control)
        {
            return OnUI(() =>
            {
                object item = Field(_Window, control);
                // Menu items are ToolStripItems, not Controls, so both kinds are handled.
                return item is ToolStripItem ? ((ToolStripItem)item).Text : ((Control)item).Text;
            });
        }

        public bool Enabled(string menuItem)
        {
            return OnUI(() => ((ToolStripItem)Field(_Window, menuItem)).Enabled);
        }

        public bool Visible(string control)
        {
            return OnUI(() => ((Control)Field(_Window, control)).Visible);
        }

        public string[] MessageHistory()
        {
            return OnUI(() => ((ListBox)Field(_Window, "lbMsgHistory")).Items.Cast<object>().Select(i => i.ToString()).ToArray());
        }

        // Clicks a button or menu item, or calls an event handler by name; does not wait, as a dialog may open.
        public void Click(string name)
        {
            // BeginInvoke queues the click and returns at once; Invoke would block until any modal
            // dialog opened by the click was closed, so Dialog could never reach it.
            _Window.BeginInvoke((Action)(() =>
            {
                FieldInfo field = _Window.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                // A name with no field is taken as a handler method and called with the window as
                // sender and null event args.
                if (field == null)
                    _Window.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_Window, new object[] { _Window, null });
                else if (field.GetValue(_Window) is ToolStripItem)
                    ((ToolStripItem)field.GetValue(_Window)).PerformClick();
                else
                    ((Button)field.GetValue(_Window)).PerformClick();
            }));
        }

        // Waits for the open dialog of that form, reads or fills its text boxes (name, value, …) and clicks its button.
        public string[] Dialog(string formName, string button, params string[] textBoxes)
        {
            // Polls the open forms every 50 ms for up to 5 s, matching by type name and
            // visibility.
            DateTime until = DateTime.Now.AddSeconds(5);
            Form dialog = null;
            while (dialog == null && DateTime.Now < until)
            {
                dialog = OnUI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formName && f.Visible));
                if (dialog == null) Thread.Sleep(50);
            }
            if (dialog == null) throw new TimeoutException(formName + " did not open");
            return OnUI(() =>
            {
                // textBoxes holds name/value pairs, so ("txtA","x","txtB","y") yields two old
                // texts; filling and clicking happen in one UI call, so nothing else runs between
                // them.
                string[] before = new string[textBoxes.Length / 2];
                for (int i = 0; i < textBoxes.Length; i += 2)
                {
                    TextBox box = (TextBox)Field(dialog, textBoxes[i]);
                    before[i / 2] = box.Text;
                    box.Text = textBoxes[i + 1];
                }
                ((Button)Field(dialog, button)).PerformClick();
                return before;
            });
        }
    }

    // The gateway service's status listener, answering with the protocol's own builders: status, acks, one data message.
    public sealed class FakeGatewayService : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port, which Port reads back after Start.
        /// </summary>
        private readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly long _GatewayID;
        /// <summary>
        /// Holds every request of every connection in arrival order; Next takes from it.
        /// </summary>
        public readonly BlockingCollection<byte[]> Requests = new BlockingCollection<byte[]>();
        public int Port { get { return ((IPEndPoint)_Listener.LocalEndpoint).Port; } }

        public FakeGatewayService(long gatewayID)
        {
            _GatewayID = gatewayID;
            _Listener.Start();
            new Thread(() =>
            {
                // Accepts connections until Dispose stops the listener, which makes
                // AcceptTcpClient throw and ends the loop; each client is served on its own
                // background thread.
                try { while (true) { TcpClient c = _Listener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } }
                catch { }
            }) { IsBackground = true }.Start();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[4096];
                bool dataSent = false;
                int read;
                try
                {
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int at = 0; at < read; )
                        {
                            // One Read may hold several requests; the first byte gives the length
                            // (0 → 5, 100 → 131, 101 → 3, any other → 1), cut to what was read.
                            // Reading [1, 101, 15, 0] yields [1] and [101, 15, 0].
                            int length = Math.Min(read - at, buffer[at] == 0 ? 5 : buffer[at] == 100 ? 131 : buffer[at] == 101 ? 3 : 1);
                            byte[] request = new byte[length];
                            Array.Copy(buffer, at, request, 0, length);
                            at += length;
                            Requests.Add(request);
                            // Type 0 gets a network status with this ID, 17, true and 3; any other
                            // type gets an ack carrying its own type byte.
                            byte[] answer = request[0] == 0
                                ? GatewayMessage.BuildNetworkStatus(_GatewayID, 17, true, 3)
                                : GatewayMessage.BuildCommandAck(request[0]);
                            stream.Write(answer, 0, answer.Length);
                            // After the first answer on a connection, one data message follows,
                            // once per connection.
                            if (!dataSent)
                            {
                                byte[] data = GatewayMessage.BuildDataMessage(5555, new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), 0, new byte[] { 0xAA, 0xBB, 0xCC });
                                stream.Write(data, 0, data.Length);
                                dataSent = true;
                            }
                        }
                    }
                }
                catch { }
            }
        }

        // The next request of that type (others are skipped), or null after a few seconds.
        public byte[] Next(byte type)
        {
            byte[] request;
            DateTime until = DateTime.Now.AddSeconds(8);
            // TryTake waits at most the time left before the 8 s deadline; Math.Max keeps that
            // timeout from going negative, where -1 would mean waiting forever. Requests of other
            // types are removed and dropped, so a later Next cannot find them.
            while (Requests.TryTake(out request, Math.Max(0, (int)(until - DateTime.Now).TotalMilliseconds)))
                if (request[0] == type) return request;
            return null;
        }

        public void Dispose()
        {
            // Stopping the listener ends the accept loop; connections already open stay with their
            // serving threads.
            _Listener.Stop();
        }
    }
}
