/*
 * Hosts the main window of a desktop sensor-monitoring app and also serves as the hub that
 * incoming sensor and gateway traffic is routed through. The constructor reads display text, icons
 * and API hosts from ExpressSetup.xml into the static themeDict, then builds the tray icon and the
 * status timer. Window_Loaded runs next: it upgrades the database schema, starts ExpressServer on
 * the configured TCP and UDP ports, fills the bound SensorList and GatewayList collections, and
 * then starts the timer. After that, the server calls ProcessDataMessage, ProcessGatewayMessage,
 * ProcessNotifications and ProcessAutoExport with each message it receives. Those calls refresh
 * the shared in-memory objects, raise events to whichever detail view SetMainContent last
 * installed, and send popups, queued device commands or emails.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Timers;
using System.Threading;
using System.Configuration;

using Microsoft.VisualBasic.ApplicationServices;

using PowerAwareWindowClassLibrary;

using Belvador;
using System.Windows.Interop;
using System.Reflection;
using System.Net;
using System.Security.Cryptography;
using System.Globalization;
using System.Net.Mail;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Windows.Media;
using EllaTix;
using System.IO.Ports;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;
using NativeMethods = WirelessSensorGatewayStatus.NativeMethods;

namespace ZalleDex
{
    public partial class Desktop : PowerAwareWindow
    {
        /// <summary>
        /// The tray icon is made visible only while the window is minimized (see
        /// Window_StateChanged). It carries the exit/restore context menu, and a double click on it
        /// restores the window.
        /// </summary>
        private NotifyIcon m_notifyIcon;
        private ContextMenuStrip m_contextMenu;
        /// <summary>
        /// Checks sensor status and non-activity notifications. The first tick comes after ten
        /// minutes, and the interval drops to one minute after that.
        /// </summary>
        private System.Timers.Timer timer2;
        public Belvador.RendaDex APN;

        /// <summary>
        /// Set to true when the gateway list header is clicked and to false when the sensor list
        /// header is clicked, just before a fresh Welcome view is shown.
        /// </summary>
        public bool isGatewayListSelected = false;
        /// <summary>
        /// Window_Closing reads this flag. While it is false, closing the window only minimizes it
        /// to the tray. Only mnuExit_Click sets it to true, which lets the window really close.
        /// </summary>
        private bool isAppExiting = false;

        /// <summary>
        /// Keeps the last licence level that ProgramLevel read successfully. If no valid key file
        /// is ever found, it stays at the enum's default value.
        /// </summary>
        private static eProgramLevel _ProgramLevel;

        /// <summary>
        /// FilePath, FileName and dict are outputs of AutoSendData.isAutoSendDataSetup, which
        /// ProcessAutoExport refills on every message. They hold the export folder, the file name
        /// and the chosen CSV columns.
        /// </summary>
        private string FilePath;
        private string FileName;
        private Dictionary<string, string> dict;

        /// <summary>
        /// The order here matters. Directory and themeDict must be filled before the menus, tray
        /// icon and pack URIs are built, because all of them read their text and paths from those
        /// two values.
        /// </summary>
        public Desktop()
        {
            InitializeComponent();

            // AssemblyInfo is built from the entry assembly, so Directory becomes the folder of
            // the running executable. The setup XML, the tray .ico file and the licence key file
            // are all looked up in that folder.
            AssemblyInfo AssemInfo = new AssemblyInfo(System.Reflection.Assembly.GetEntryAssembly());
            // Both the exception and the info log events from RendaDex go to the same handler, so
            // library messages end up in this window's daily log file.
            Belvador.RendaDex.LogException += new EventHandler<StringEventArgs>(RendaDex_Log);
            Belvador.RendaDex.LogInfo += new EventHandler<StringEventArgs>(RendaDex_Log);

            Directory = AssemInfo.DirectoryPath;
            if (Directory != null)
            {
                // XDocument.Load throws if ExpressSetup.xml is missing or malformed. Nothing here
                // catches that, so the window cannot be constructed without the file.
                XDocument xmldoc = XDocument.Load(Directory + "\\ExpressSetup.xml");

                foreach (XElement el in xmldoc.Descendants("FormText"))
                {
                    // Each FormText element supplies one name/value pair. A repeated name makes
                    // Dictionary.Add throw, and so does a repeat across windows, because themeDict
                    // is static and never cleared.
                    themeDict.Add(el.Attribute("name").Value, el.Attribute("value").Value);
                }

                if (themeDict.ContainsKey("uxLogo"))
                {
                    // The logo path from the XML is appended to a pack URI for the Express
                    // assembly. A value such as "/Images/logo.png" therefore resolves to a
                    // resource compiled into that assembly.
                    string imageURL = "pack://Application:,,,/Express;component" + themeDict["uxLogo"];

                    uxLogo.Source = new BitmapImage(new Uri(imageURL, UriKind.Absolute));
                }

                // Unlike the other keys, PathForIcon is read with no ContainsKey guard. If the XML
                // lacks it, a KeyNotFoundException is thrown here.
                Uri iconUri = new Uri("pack://Application:,,,/Express;component" + themeDict["PathForIcon"]);
                uxContainer.Icon = BitmapFrame.Create(iconUri);

                //Build up DataExport Dic output combination
                AutoSendData.dic.Add("MessageID", "true");
                // Every export column starts switched on. AutoSendData.dic is static, so these
                // Adds throw ArgumentException if a second Desktop is constructed in the same
                // process.
                AutoSendData.dic.Add("SensorID", "true");
                AutoSendData.dic.Add("Sensor_Name", "true");
                AutoSendData.dic.Add("Date", "true");
                AutoSendData.dic.Add("Value", "true");
                AutoSendData.dic.Add("Formatted_Value", "true");
                AutoSendData.dic.Add("Battery", "true");
                AutoSendData.dic.Add("Raw_Data", "true");
                AutoSendData.dic.Add("Sensor_State", "true");
                AutoSendData.dic.Add("GatewayID", "true");
                AutoSendData.dic.Add("Alert_Sent", "true");
                AutoSendData.dic.Add("Signal_Strength", "true");
                AutoSendData.dic.Add("Voltage", "true");
                AutoSendData.dic.Add("Special", "true");

                ////## MenuHeader NAMES
                uxMenuHeader0.Header = themeDict.ContainsKey("uxMenuHeader0") ? themeDict["uxMenuHeader0"] : "File";

                ////## MenuItem NAMES
                uxMenuItem0.Header = (themeDict.ContainsKey("uxMenuItem0") ? themeDict["uxMenuItem0"] : "Configure External Notifications");
                uxMenuItem1.Header = themeDict.ContainsKey("uxMenuItem1") ? themeDict["uxMenuItem1"] : "Add Sensor";
                uxMenuItem2.Header = themeDict.ContainsKey("uxMenuItem2") ? themeDict["uxMenuItem2"] : "Add Gateway";
                uxMenuItem3.Header = themeDict.ContainsKey("uxMenuItem3") ? themeDict["uxMenuItem3"] : "View Logs";
                uxMenuItem4.Header = themeDict.ContainsKey("uxMenuItem4") ? themeDict["uxMenuItem4"] : "Clear Data";
                uxMenuItem5.Header = themeDict.ContainsKey("uxMenuItem5") ? themeDict["uxMenuItem5"] : "Exit Belvador Express";

                ////## MenuItem help
                uxMenuItem7.Visibility = !themeDict.ContainsKey("HelpURL") || string.IsNullOrEmpty(themeDict["HelpURL"]) ? Visibility.Collapsed : Visibility.Visible;


                ////## Vars
                MEA_API_Location = (themeDict.ContainsKey("APILocation") ? themeDict["APILocation"] : "http://www.belvador.example");
                // These static hosts are read by other views. Each falls back to its built-in
                // default when the setup XML does not name one.
                LookUpHost = (themeDict.ContainsKey("LookupHost") ? themeDict["LookupHost"] : "https://www.garvabex.example");

                ////## HEADERS
                uxContainer.Title = (themeDict.ContainsKey("uxContainer") ? themeDict["uxContainer"] : "Belvador Express");

                ////## FOOTERS
                uxCopyRight.Content = (themeDict.ContainsKey("uxCopyRight") ? themeDict["uxCopyRight"] : "All trademarks are property of Belvador.  © 2010 Belvador Corp. All Rights Reserved");

                ////## TabItems Fonts
                uxTabItem2.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(themeDict.ContainsKey("titleColor") ? themeDict["titleColor"] : "#000000") as SolidColorBrush;
                // BrushConverter parses the colour string, for example "#000000" for black. An
                // unparsable value throws, and a result that is not a SolidColorBrush becomes
                // null.
                uxTabItem1.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString(themeDict.ContainsKey("titleColor") ? themeDict["titleColor"] : "#000000") as SolidColorBrush;

            }

            // The tray menu is built outside the Directory check, but it still reads themeDict,
            // which is empty when Directory is null. In that case every label falls back to its
            // default.
            m_contextMenu = new ContextMenuStrip();
            ToolStripMenuItem mnuExit = new ToolStripMenuItem();
            mnuExit.Text = themeDict.ContainsKey("mnuExit") ? themeDict["mnuExit"] : "Exit Belvador Express";
            mnuExit.Click += new EventHandler(mnuExit_Click);
            m_contextMenu.Items.Add(mnuExit);

            ToolStripMenuItem mnuRestore = new ToolStripMenuItem();
            mnuRestore.Text = themeDict.ContainsKey("mnuRestore") ? themeDict["mnuRestore"] : "Restore Belvador Express";
            mnuRestore.Click += new EventHandler(mnuRestore_Click);
            m_contextMenu.Items.Add(mnuRestore);

            m_notifyIcon = new NotifyIcon();
            // The XML can only hold the two-character sequence backslash-r-backslash-n, so it is
            // replaced with a real CR LF to give the balloon text a line break.
            m_notifyIcon.BalloonTipText = (themeDict.ContainsKey("BalloonTipText") ? themeDict["BalloonTipText"].Replace("\\r\\n", "\r\n") : "Belvador Express has been minimized.\r\nDouble click the tray icon to restore.");
            m_notifyIcon.BalloonTipTitle = (themeDict.ContainsKey("BalloonTipTitle") ? themeDict["BalloonTipTitle"] : "Belvador Express");
            m_notifyIcon.Text = (themeDict.ContainsKey("m_notifyIconText") ? themeDict["m_notifyIconText"] : "Belvador Express");
            // The tray icon file is loaded from disk next to the executable, not from resources.
            // System.Drawing.Icon throws if Express.ico is not there.
            m_notifyIcon.Icon = new System.Drawing.Icon(Directory + "\\Express.ico");
            m_notifyIcon.Text = (themeDict.ContainsKey("m_notifyIconText") ? themeDict["m_notifyIconText"] : "Belvador Express");
            m_notifyIcon.DoubleClick += new EventHandler(mnuRestore_Click);
            m_notifyIcon.ContextMenuStrip = m_contextMenu;


            timer2 = new System.Timers.Timer();
            // The timer is only configured here. Window_Loaded starts it after the lists are
            // loaded, so the first Elapsed call sees populated collections.
            timer2.Interval = 600000;//ten mins
            timer2.Elapsed += new ElapsedEventHandler(timer2_Elapsed);

            // The certificate policy for outgoing HTTPS calls is set once, at startup, through the
            // shared Util helper.
            Util.SetCertificatePolicy();
        }

        /// <summary>
        /// Adapter that takes the StringEventArgs payload of the library's log events and writes it
        /// through the static Log method.
        /// </summary>
        private void RendaDex_Log(object sender, StringEventArgs e)
        {
            Log(e.Str);
        }

        /// <summary>
        /// Holds the name/value pairs from the setup XML. It is static, so other views can read the
        /// same labels and paths without a reference to this window.
        /// </summary>
        public static Dictionary<string, string> themeDict = new Dictionary<string, string>();

        public static string MEA_API_Location = "";
        public static string LookUpHost = "";

        /// <summary>
        /// The executable's folder, assigned in the constructor. ProgramLevel is static and builds
        /// its key-file path from this value, so it only finds the key after a Desktop has been
        /// constructed.
        /// </summary>
        public static string Directory;

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            
            // add the callback
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            // The hook can only be added once the window has a Win32 handle, and
            // OnSourceInitialized is the earliest point where PresentationSource returns one.
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Receives every Win32 message sent to this window. Only the custom WM_SHOWME message is
        /// acted on; this lets another process ask the running window to come to the front.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // A minimized window must first be set back to Normal, because Activate alone would
            // leave it minimized in the tray.
            if (msg == NativeMethods.WM_SHOWME)
            {
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }
                Activate();
            }
            // handled is never set to true, so WPF still processes every message, including
            // WM_SHOWME, after this hook.
            return IntPtr.Zero;
        }

        /// <summary>
        /// The order is fixed: the schema is upgraded before anything queries the database, the
        /// server starts before the lists load, and the timer starts only after the lists exist.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Version Vers1 = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // Reading DataBaseVersion can itself create a fresh database. An empty stored
                // version becomes 0.0, which is lower than any assembly version, so every update
                // script runs.
                if (DataBaseVersion < Vers1)
                {
                    foreach (DataBaseScript ScriptToRun in DataBaseScript.UpdateScripts)
                    {
                        // Only scripts newer than the stored version run. For example, with a
                        // stored version of 1.2 and scripts for 1.1, 1.3 and 1.4, only the 1.3 and
                        // 1.4 scripts execute. They run in the order UpdateScripts lists them.
                        if (DataBaseVersion < new Version(ScriptToRun.Version))
                        {
                            try
                            {
                                // A failing script is ignored, so one bad statement does not stop
                                // the later scripts or the version update below.
                                Database.ExecuteNonQuery(ScriptToRun.Script);
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Once stored, the assembly version makes the comparison above false on the
                    // next start, so the scripts do not run again.
                    DataBaseVersion = Vers1;
                    // Cached query results may reflect the old schema, so every timed cache entry
                    // is dropped after an upgrade.
                    TimedCache.ClearAll();
                }

                ExpressServer x;
                x = new ExpressServer(this);
                try
                {
                    // Both ports come from the ConfigData table. ToInt converts the stored
                    // strings, and ExpressServer receives this window so it can call back into the
                    // Process methods.
                    x.Start(ConfigData.FindValue("TCPPort").ToInt(), ConfigData.FindValue("UDPPort").ToInt());
                }
                catch (Exception ex)
                {
                    // A server start failure is reported to the user, and only the exception
                    // message is logged. The outer catch would log the full stack trace.
                    System.Windows.MessageBox.Show("Express Server Failed to load. The Express Application will now shutdown for further information please Consult the exception logs.");
                    Log(ex.Message);
                    Close();
                }

                uxVersion.Header = "Version: " + Vers1;
                // Passing nulls reuses the click handler to fill the IP address menu at startup.
                uxIPAddress_Refresh(null, null);
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
            }

            // Sensors and gateways load outside the try block, so they still load if the upgrade
            // or server start above threw. Each Load method catches and logs its own errors.
            LoadSensors();
            LoadGateways();

            // With sensors present, an existing Welcome view is refreshed in place; otherwise the
            // first sensor in the name-sorted list is opened. With no sensors, Welcome is shown.
            if (SensorList.Count > 0)
            {
                if (uxMainContent.Content is Welcome)
                {
                    (uxMainContent.Content as Welcome).LoadList();
                }
                else
                {
                    SetMainContent(new SensorDetails(_sensorList[0]));
                }
            }
            else
            {
                SetMainContent(new Welcome(this));
            }

            // The timer is started only now, so its first status check finds SensorList already
            // filled.
            timer2.Start();

            // The list boxes bind to the ObservableCollections themselves, so later Clear/Add
            // calls and removals update the UI without rebinding.
            uxSensorList.DataContext = SensorList;
            uxGatewayList.DataContext = GatewayList;
            
            // This call runs unconditionally, so the view shown at the end of startup is always
            // Welcome, whatever the branch above chose.
            SetMainContent(new Welcome(this));

            // The library call keeps the machine awake while the app runs. Window_Closing undoes
            // it with AllowSleep when the app really exits.
            Belvador.NativeCalls.PreventSleep();
            this.SystemSuspending += new RoutedEventHandler(Window_SystemSuspending);
            this.SystemResuming += new RoutedEventHandler(Window_SystemResuming);
        }

        private void Window_SystemResuming(object sender, RoutedEventArgs e)
        {
            Log("System Resume from Sleep");
        }

        private void Window_SystemSuspending(object sender, RoutedEventArgs e)
        {
            Log("System Sleep");
        }

        /// <summary>
        /// Derives the database file path from the provider's connection string, creates its
        /// folder, and runs the full create script.
        /// </summary>
        private void CreateDB()
        {
            // Everything after the first '=' is taken as the file path. For example, "Data
            // Source=<path>" yields "<path>", so the connection string must hold exactly one
            // key=value pair.
            string DBFile = Database.DefaultProvider.ConnectionString.Substring(Database.DefaultProvider.ConnectionString.IndexOf('=') + 1);

            try{
                // A failure to create the directory is shown and logged, but execution goes on,
                // and the create script below is still attempted.
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(DBFile));
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show("Error creating Database");
                Log(ex.Message);
            }
            Log("Creating DB Directory: " + DBFile);
            // Runs the full schema creation. The DataBaseVersion getter calls this when the config
            // table or the database file is missing.
            Database.ExecuteNonQuery(DataBaseScript.CreateScript);
            Log("Database Created");
        }

        /// <summary>
        /// Reads and writes the schema version stored under the DBVersion key of the ConfigData
        /// table.
        /// </summary>
        private Version DataBaseVersion
        {
            get
            {
                string Vers = string.Empty;
                try
                {
                    Vers = ConfigData.FindValue("DBVersion");
                }
                catch (Exception ex)
                {
                    // The error is recognised only by these two message texts. Any other exception
                    // falls through with Vers empty, and the getter then returns 0.0.
                    if (ex.Message.Contains("no such table") || ex.Message.Contains("unable to open database file"))
                    {
                        CreateDB();
                        // A freshly created database already matches the current code, so it is
                        // stamped with the assembly version. That keeps Window_Loaded from running
                        // upgrade scripts on it.
                        DataBaseVersion = Assembly.GetExecutingAssembly().GetName().Version;
                        Vers = ConfigData.FindValue("DBVersion");
                    }
                }
                // new Version() is 0.0, which compares lower than any real version.
                if (string.IsNullOrEmpty(Vers)) return new Version();
                return new Version(Vers);
            }
            set
            {
                ConfigData Con = ConfigData.Find("DBVersion");
                Con.Value = value.ToString();
                Con.Save();
            }
        }




        /// <summary>
        /// One shared instance, never replaced, so the list box binding and any views holding the
        /// collection all see the same sensors.
        /// </summary>
        private ObservableCollection<Sensor> _sensorList = new ObservableCollection<Sensor>();
        public ObservableCollection<Sensor> SensorList 
        {
            get { return _sensorList; }
        }

        /// <summary>
        /// Loads application types, then the sensors for network 1. The number shown is capped by
        /// the licence level, and the collection is updated on the UI thread, so this method can be
        /// called from other threads.
        /// </summary>
        public void LoadSensors()
        {
            try
            {
                // Application definitions are loaded before the sensors, presumably because
                // sensors refer to them.
                Belvador.BelvadorApplication.LoadAll();
                Log("All Applications Loaded");

                // Invoke blocks until the UI thread has shown the loading indicator. The finally
                // block later hides it with BeginInvoke.
                Dispatcher.Invoke(new Action(() =>
                {
                    uxSensorLoading.Visibility = Visibility.Visible;
                    uxSensorList.Visibility = Visibility.Collapsed;
                }));

                // Only sensors of network ID 1 are loaded.
                List<Sensor> list = Belvador.Sensor.LoadByCsNetID(1);
                Log(string.Format("{0} Sensors loaded from DB", list.Count()));

                if (list.Count() > 0)
                {
                    // Property-change notification is switched on, so the bound list rows update
                    // when OnPropertyChanged("Status") is raised later.
                    Belvador.Sensor.EnablePropertyChangedEvent(list);

                    //temp for GOLD/BASIC
                    int takeValue = 0;
                    // The licence level caps how many sensors appear. For example, with 30 sensors
                    // stored, a Basic or Advanced licence shows the first 20 by name, Gold shows
                    // all 30, and Free or any unknown level shows none.
                    switch (ProgramLevel())
                    {
                        case eProgramLevel.Free: { takeValue = 0; break; }
                        case eProgramLevel.Basic: { takeValue = 20; break; }
                        case eProgramLevel.Advanced: { takeValue = 20; break; }
                        case eProgramLevel.Gold: { takeValue = 50; break; }
                        default: { takeValue = 0; break; }
                    }
                    // The query is lazy and runs when the UI-thread loop below enumerates it.
                    // Ordering before Take means the cap keeps the alphabetically first sensors.
                    var sensorList = list.OrderBy<Sensor, string>(s => s.SensorName).Take<Sensor>(takeValue);
                    // The ObservableCollection is bound to a control, so it may only change on the
                    // UI thread. Clearing it first keeps a reload from adding duplicates.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        _sensorList.Clear();
                        foreach (Sensor s in sensorList) _sensorList.Add(s);
                    }));
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
            finally
            {
                // Runs even after an exception, so the list is always made visible again.
                // BeginInvoke queues the work without waiting for the UI thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    uxSensorLoading.Visibility = Visibility.Collapsed;
                    uxSensorList.Visibility = Visibility.Visible;
                }));
            }

        }

        /// <summary>
        /// Returns the in-memory instance when the sensor is in SensorList, so UI updates reach the
        /// bound object. Otherwise it falls back to a fresh load from the database, which is a
        /// separate object that is not added to the list.
        /// </summary>
        public Belvador.Sensor FindSensor(long sensorID)
        {
            foreach (Sensor s in SensorList)
            {
                if (s.SensorID == sensorID)
                {
                    return s;
                }
            }
            // Sensor.Load is reached both for sensors hidden by the licence cap and for sensors
            // that do not exist.
            return Belvador.Sensor.Load(sensorID);
        }

        /// <summary>
        /// Any gateway tied to the sensor is removed first, through RemoveGateway, so it leaves the
        /// database and GatewayList together.
        /// </summary>
        public void RemoveSensor(long sensorID)
        {
            Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(sensorID);
            if (gateway != null)
                RemoveGateway(gateway.GatewayID);
            Belvador.Sensor.RemoveSensor(sensorID);
            // The lookup runs after the database delete. It still finds the listed object in
            // memory, so the matching row leaves the bound list.
            SensorList.Remove(FindSensor(sensorID));
        }

        /// <summary>
        /// Opens the details view for the newly selected sensor. When the selection is cleared,
        /// SelectedItem is null and the current view stays.
        /// </summary>
        void uxSensorList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ListBox list = (e.Source as System.Windows.Controls.ListBox);
            Sensor s = list.SelectedItem as Sensor;

            if (s != null) SetMainContent(new SensorDetails(s));
        }

        /// <summary>
        /// A click on the sensor list header switches back to the Welcome view in sensor mode.
        /// </summary>
        private void SensorList_Click(object sender, MouseButtonEventArgs e)
        {
            isGatewayListSelected = false;
            SetMainContent(new Welcome(this));
        }

        #region Data part
        /// <summary>
        /// Cap on stored messages per device. ProcessDataMessage and ProcessGatewayMessage pass it
        /// to TruncateOld after each message, so each sensor or gateway keeps at most this many
        /// records.
        /// </summary>
        private int MaxDataMessageRecordCount
        {
            get { return 5000; }
        }
        #endregion

        private ObservableCollection<Gateway> _gatewayList = new ObservableCollection<Gateway>();
        public ObservableCollection<Gateway> GatewayList
        {
            get { return _gatewayList; }
        }

        /// <summary>
        /// Mirrors LoadSensors for gateways, without any licence cap. Gateway types must be loaded
        /// before the gateways themselves.
        /// </summary>
        public void LoadGateways()
        {
            try
            {
                Belvador.GatewayType.LoadAll();
                Log("All Gateway Types Loaded");

                Dispatcher.Invoke(new Action(() =>
                {
                    uxSensorLoading.Visibility = Visibility.Collapsed;
                    uxGatewayList.Visibility = Visibility.Visible;
                }));

                // As with sensors, only gateways of network ID 1 are loaded.
                List<Gateway> list = Belvador.Gateway.LoadByCSNetID(1);
                Log(string.Format("{0} Gateways loaded from DB", list.Count()));

                if (list.Count() > 0)
                {
                    Belvador.Gateway.EnablePropertyChangedEvent(list);

                    // Gateways of type ID 11 are left out of the visible list. The rest are sorted
                    // by name.
                    var gatewayList = list.Where(g => g.GatewayTypeID != 11).OrderBy<Belvador.Gateway, string>(g => g.Name);

                    // As in LoadSensors, the bound collection is cleared and refilled on the UI
                    // thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        _gatewayList.Clear();
                        foreach (Gateway g in gatewayList) _gatewayList.Add(g);
                    }));
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
            finally
            {
                // Always runs, so the gateway list becomes visible even when loading failed.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    uxSensorLoading.Visibility = Visibility.Collapsed;
                    uxGatewayList.Visibility = Visibility.Visible;
                }));
            }

        }

        /// <summary>
        /// Same lookup rule as FindSensor: the in-memory list first, then a separate database load.
        /// </summary>
        public Belvador.Gateway FindGateway(long gatewayID)
        {
            foreach (Gateway g in GatewayList)
            {
                if (g.GatewayID == gatewayID)
                {
                    return g;
                }
            }
            return Belvador.Gateway.Load(gatewayID);
        }

        /// <summary>
        /// Deletes the gateway from the database and drops its in-memory instance from the bound
        /// list.
        /// </summary>
        public void RemoveGateway(long gatewayID)
        {
            Belvador.Gateway.RemoveGateway(gatewayID);
            GatewayList.Remove(FindGateway(gatewayID));
        }

        /// <summary>
        /// Opens the details view for the newly selected gateway. When the selection is cleared,
        /// the current view stays.
        /// </summary>
        void uxGatewayList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ListBox list = (e.Source as System.Windows.Controls.ListBox);
            Gateway g = list.SelectedItem as Gateway;
            if (g != null)
            {
                SetMainContent(new GatewayDetails(g));
            }
        }

        /// <summary>
        /// A click on the gateway list header sets gateway mode and shows Welcome again.
        /// </summary>
        private void GatewayList_Click(object sender, MouseButtonEventArgs e)
        {
            isGatewayListSelected = true;
            SetMainContent(new Welcome(this));
        }

        /// <summary>
        /// Minimizing hides the taskbar button and shows the tray icon with its balloon. Any other
        /// state does the reverse, so exactly one of the two is visible.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Minimized)
            {
                ShowInTaskbar = false;
                m_notifyIcon.Visible = true;
                // The value 1 is the balloon timeout in milliseconds.
                m_notifyIcon.ShowBalloonTip(1);
            }
            else
            {
                ShowInTaskbar = true;
                m_notifyIcon.Visible = false;
            }
        }

        /// <summary>
        /// Keeps the app running in the background. A normal close is cancelled and turned into a
        /// minimize, unless mnuExit_Click has set isAppExiting.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!isAppExiting)
            {
                // Cancelling the close and minimizing in its place triggers Window_StateChanged,
                // which moves the app to the tray.
                e.Cancel = true;
                WindowState = System.Windows.WindowState.Minimized;
            }
            else
            {
                // On a real exit the tray icon is hidden, so no stale icon stays in the
                // notification area, and sleep is allowed again.
                m_notifyIcon.Visible = false;
                Belvador.NativeCalls.AllowSleep();
            }
        }

        /// <summary>
        /// The only place that sets isAppExiting. Every real exit path, including Window_Exit, goes
        /// through here before Close.
        /// </summary>
        private void mnuExit_Click(object sender, EventArgs e)
        {
            isAppExiting = true;
            m_notifyIcon.Visible = false;
            Close();
        }

        /// <summary>
        /// Setting the state to Normal raises Window_StateChanged, which restores the taskbar
        /// button and hides the tray icon.
        /// </summary>
        private void mnuRestore_Click(object sender, EventArgs e)
        {
            WindowState = System.Windows.WindowState.Normal;
        }

        /// <summary>
        /// Returns the folder of this assembly, unless the logfilePath app setting overrides it.
        /// The result always ends with a path separator.
        /// </summary>
        public static string LogFileDirectory
        {
            get
            {
                Assembly assem = Assembly.GetAssembly(typeof(ZalleDex.Desktop));
                string LogFileDirectory = Path.GetDirectoryName(assem.Location);
                // An empty or missing setting keeps the assembly folder.
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["logfilePath"]))
                {
                    LogFileDirectory = ConfigurationManager.AppSettings["logfilePath"];
                    // Placeholders use special-folder enum names in brackets. For example,
                    // "[ApplicationData]\Logs" becomes the current user's application data path
                    // followed by \Logs. Every enum value is tried, so several placeholders may
                    // appear.
                    foreach (Environment.SpecialFolder sFld in Enum.GetValues(typeof(Environment.SpecialFolder)))
                        LogFileDirectory = LogFileDirectory.Replace(string.Format("[{0}]", Enum.GetName(typeof(Environment.SpecialFolder), sFld)), Environment.GetFolderPath(sFld));
                }
                // A trailing separator is added when missing, so callers can append a file name
                // directly.
                if (!LogFileDirectory.EndsWith("/") && !LogFileDirectory.EndsWith(@"\")) LogFileDirectory += @"\";
                return LogFileDirectory;
            }
        }

        /// <summary>
        /// Appends a timestamped line to a log file that changes daily, creating the folder and the
        /// file as needed. It is static, so the library handlers and other classes can call it
        /// without a window reference.
        /// </summary>
        public static void Log(string myMessage)
        {
            string LogFileDirectory = Desktop.LogFileDirectory;
            string fileName;
            // The file name carries a zero-padded month and day. For example, the 5th of March
            // gives "Log_03_05_" followed by the four-digit year and ".txt". A logfilePrefix
            // setting is placed in front of "_Log_".
            if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["logfilePrefix"]))
                fileName = LogFileDirectory + "Log_" + DateTime.Now.Month.ToString().PadLeft(2, '0') + "_" + DateTime.Now.Day.ToString().PadLeft(2, '0') + "_" + DateTime.Now.Year.ToString() + ".txt";
            else
                fileName = string.Format("{0}{1}_Log_{2}_{3}_{4}.txt", LogFileDirectory, ConfigurationManager.AppSettings["logfilePrefix"], DateTime.Now.Month.ToString().PadLeft(2, '0'), DateTime.Now.Day.ToString().PadLeft(2, '0'), DateTime.Now.Year.ToString());
            try
            {
                if (!System.IO.Directory.Exists(LogFileDirectory))
                    System.IO.Directory.CreateDirectory(LogFileDirectory);
                StreamWriter logFile;
                // A new file first gets a header line with the folder, the creation time and the
                // entry assembly's version. Later calls on the same day append to that file.
                if (File.Exists(fileName))
                    logFile = File.AppendText(fileName);
                else
                {
                    string sVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
                    logFile = File.CreateText(fileName);
                    // The format arguments are out of order on purpose: {2} is the version and {1}
                    // is the creation time.
                    logFile.WriteLine(string.Format("{0} Belvador Gateway Log File ({2})- Created on {1}\r\n", LogFileDirectory, DateTime.Now.ToString(), sVersion));
                }
                logFile.WriteLine(string.Format("{0} - {1}", DateTime.Now, myMessage));
                logFile.Close();
            }
            catch (Exception ex)
            {
                // A failed write cannot be logged here, so it goes to the shared exception logger,
                // carrying the message that could not be written.
                ex.Log(string.Format("Desktop.Log Message({0})", myMessage));
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, because no SynchronizingObject is set. It refreshes each
        /// sensor's displayed status and sends the non-activity notifications.
        /// </summary>
        private void timer2_Elapsed(object sender, ElapsedEventArgs e)
        {
            // After the first ten-minute wait, later ticks come every minute.
            timer2.Interval = 60000;//1 min

            // Raising Status makes the bound rows re-read a status that depends on time, such as
            // how long ago the sensor last checked in, without any new data arriving.
            foreach (Sensor temp in SensorList)
            {
                Sensor s = temp;
                s.OnPropertyChanged("Status");
            }


            // Returns the notifications whose sensors have been silent too long. They go through
            // SendNotification, with the last communication time converted to local time in the
            // text.
            List<Notification> NonCommunicationList = Notification.LoadNonActivity();

            foreach (var noti in NonCommunicationList)
            {
                Sensor s = FindSensor(noti.SensorID);
                // FindSensor falls back to a database load, so a sensor hidden by the licence cap
                // still produces its text.
                SendNotification(noti, "This Sensor has not checked in since " + s.LastCommunicationDate.ToLocalTime(), s, null);
            }
        }

        /// <summary>
        /// Checks one incoming message against every active notification of its sensor. When a
        /// condition matches, it flags and saves the message, updates the sensor's status, and
        /// sends the notification if the snooze has expired and the current time is inside the
        /// notification window.
        /// </summary>
        public void ProcessNotifications(DataMessage msg)
        {
            try
            {
                // The sensor is loaded fresh from the database rather than taken from SensorList,
                // so its flags reflect the stored state.
                Sensor s = Belvador.Sensor.Load(msg.SensorID);

                // Inactive, deleted, or negative-network sensors never trigger notifications.
                if (!s.IsActive || s.IsDeleted || s.CSNetID < 0) return;
                // SendNotification on the sensor is the master switch. When it is false, no
                // notification class is evaluated at all.
                if (s.SendNotification)
                {
                    // The message data is parsed once, using the sensor's firmware and
                    // application, and the result is reused for every notification below.
                    BelvadorApplicationBase SensorConfigurationValue = BelvadorApplicationBase.LoadBelvadorApplication(s.FirmwareVersion, msg.Data, s.BelvadorApplicationID, s.SensorID);
                    List<Notification> notiList = Notification.LoadBySensorID(msg.SensorID);

                    // Each notification has its own try block, so one failing notification does
                    // not stop the others from being checked.
                    foreach (Notification noti in notiList)
                    {
                        if (noti.IsActive)
                        {
                            try
                            {
                                switch (noti.NotificationClass)
                                {
                                    case eNotificationClass.BelvadorApplication://application value report
                                        // The notification's compare value is parsed with the
                                        // sensor's own application ID, so both sides are compared
                                        // as the same kind of reading.
                                        BelvadorApplicationBase NotificationCompareValue = BelvadorApplicationBase.LoadBelvadorApplication(noti.Version, noti.CompareValue, SensorConfigurationValue.ApplicationID, s.SensorID);
                                        // CompareType, for example greater-than or less-than,
                                        // decides how the message value is tested against the
                                        // notification value.
                                        if (SensorConfigurationValue.BelvadorApplicationCompare(SensorConfigurationValue, noti.CompareType, NotificationCompareValue))
                                        {
                                            try
                                            {
                                                msg.MeetsNotificationRequirement = true;
                                                msg.Save();
                                                s.LastDataMessage = msg;
                                                s.OnPropertyChanged("Status");

                                                // Snooze check: the last send time plus
                                                // SnoozeDuration minutes must be earlier than the
                                                // current UTC time. For example, with LastSent at
                                                // 10:00 UTC and a 30-minute snooze, a match at 10:20
                                                // is saved but not sent; one at 10:31 is sent.
                                                if (noti.LastSent.AddMinutes(noti.SnoozeDuration) < DateTime.UtcNow && noti.IsInNotificationWindow(DateTime.Now))
                                                    SendNotification(noti, SensorConfigurationValue.NotificationString, s, null);
                                            }
                                            catch//dealing with programming error in gateway where it sends a sensor  that doesnt exist
                                            { }
                                        }
                                        break;
                                    case eNotificationClass.BatteryReading://Battery value report
                                        // The battery level comparison is fixed as strictly below.
                                        // A reading equal to the threshold does not match.
                                        if (msg.Battery < noti.CompareValue.ToDouble())
                                        {
                                            try
                                            {
                                                msg.MeetsNotificationRequirement = true;
                                                msg.Save();
                                                s.LastDataMessage = msg;
                                                s.OnPropertyChanged("Status");

                                                if (noti.LastSent.AddMinutes(noti.SnoozeDuration) < DateTime.UtcNow && noti.IsInNotificationWindow(DateTime.Now))
                                                    SendNotification(noti, SensorConfigurationValue.NotificationString, s, null);
                                            }
                                            catch//dealing with proggramming error in gateway where it sends a sensor  that doesnt exist
                                            { }
                                        }
                                        break;
                                    case eNotificationClass.RawReading://Advanced value report
                                        // long.MinValue marks "no advanced rule". Only a real ID
                                        // loads and evaluates the AdvancedNotification.
                                        if (noti.AdvancedNotificationID > long.MinValue)
                                        {
                                            AdvancedNotification an = AdvancedNotification.Load(noti.AdvancedNotificationID);
                                            string email = string.Empty;
                                            // Evaluate can add text to email through the ref
                                            // parameter. That text becomes the notification body
                                            // instead of the application's notification string.
                                            if (an.Evaluate(noti, s.SensorID, msg.MessageID, ref email))
                                            {
                                                try
                                                {
                                                    msg.MeetsNotificationRequirement = true;
                                                    msg.Save();
                                                    s.LastDataMessage = msg;
                                                    s.OnPropertyChanged("Status");
                                                    // The current reading is appended as HTML, because
                                                    // the email body built in SendEmailNotification is
                                                    // HTML.
                                                    email += "<br />Current Reading: " + msg.DisplayData;

                                                    if (noti.LastSent.AddMinutes(noti.SnoozeDuration) < DateTime.UtcNow && noti.IsInNotificationWindow(DateTime.Now))
                                                        SendNotification(noti, email, s, null);
                                                }
                                                catch//dealing with programming error in gateway where it sends a sensor  that doesnt exist
                                                { }
                                            }
                                        }
                                        break;
                                }
                            }
                            catch (System.TimeoutException timeoutEx)
                            {
                                // A timeout is only logged, and the notification stays active so
                                // it can be tried again on the next message.
                                timeoutEx.Log(string.Format("garvaBexServer.DataProcessing.ProcessDataMessage NotificationID: {0} SensorID: {1}", noti.NotificationID, msg.SensorID));
                            }
                            catch (Exception ex)
                            {
                                // Any other failure switches the notification off and saves it, so
                                // a broken notification is not evaluated again on every message.
                                noti.IsActive = false;
                                noti.Save();
                                ex.Log(string.Format("garvaBexServer.DataProcessing.ProcessDataMessage NotificationID: {0} SensorID: {1}  Failed notification was marked as not active!", noti.NotificationID, msg.SensorID));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log("ExpressServer.ProcessProcessNotifications");
            }
        }

        /// <summary>
        /// Delivers a notification in one of two ways. If it has recipients, a queued command for
        /// the first recipient device is recorded. Otherwise a popup is shown, and an email is sent
        /// when that is enabled. The return value is always an empty string.
        /// </summary>
        public string SendNotification(Notification noti, string reading, Sensor sensor, Gateway gateway)
        {
            string deviceName = "";
            string deviceType = "";

            // When both a sensor and a gateway are passed, the gateway's name and type win,
            // because the gateway is checked last.
            if (sensor != null)
            {
                deviceName = sensor.SensorName;
                deviceType = sensor.BelvadorApplication.ApplicationName;
            }
            if (gateway != null)
            {
                deviceName = gateway.Name;
                deviceType = gateway.GatewayType.Name;
            }

            // Only the first recipient is used, even when the list holds more than one.
            if (noti.NotificationRecipients.Count > 0)
            {
                NotificationRecipient recipient = noti.NotificationRecipients[0];

                NotificationRecorded nr = new Belvador.NotificationRecorded();
                if (gateway != null)
                    nr.GatewayID = gateway.GatewayID;
                if (sensor != null)
                    nr.SensorID = sensor.SensorID;
                nr.NotificationID = recipient.NotificationID;
                nr.NotificationDate = System.DateTime.Now;
                nr.SentToDeviceID = recipient.DeviceToNotifyID;
                nr.SerializedRecipientProperties = recipient.SerializedRecipientProperties;
                nr.Delivered = false;
                // The queue ID comes from NextQueueID for the target device, so records for one
                // device get their own sequence of queue numbers.
                nr.QueueID = NotificationRecorded.NextQueueID(recipient.DeviceToNotifyID);
                nr.Save();

                // The recipient device is looked up as a sensor, and its
                // PendingActionControlCommand flag is set and saved, so it is told a command is
                // waiting.
                Sensor s = FindSensor(recipient.DeviceToNotifyID);
                s.PendingActionControlCommand = true;
                s.Save();
            }
            else
            {
                // The popup uses the same icon path as the main window, so PathForIcon must be
                // present in themeDict here too.
                Uri iconUri = new Uri("pack://Application:,,,/Express;component" + themeDict["PathForIcon"]);
                Dispatcher.BeginInvoke(new Action<string, string, string>((name, text, sensorReading) =>
                {
                    new Alert("Alert", name, text, sensorReading, iconUri).Show();
                }), deviceName, noti.NotificationText, reading);

                // Email is optional and controlled by the SendNotificationEmail config value. It
                // is sent on a separate thread, so slow SMTP calls do not block message
                // processing.
                if (EllaTix.Extensions.ToBool(ConfigData.FindValue("SendNotificationEmail")))
                {

                    ThreadStart starter = delegate
                    {
                        SendEmailNotification(noti, reading, deviceName, deviceType);
                    };
                    Thread f = new System.Threading.Thread(starter);
                    // Fixing the thread culture to en-US makes the date and time in the email body
                    // use US formatting, whatever the machine's regional settings.
                    f.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
                    f.Start();
                }
            }

            // Both delivery paths return an empty string, so callers cannot tell which path was
            // taken.
            return "";
        }

        /// <summary>
        /// Builds an HTML body from the device, the reading and the notification text, and sends it
        /// with SMTP settings from ConfigData. It returns true once the send call completes without
        /// an exception, even when that call reports failure.
        /// </summary>
        public bool SendEmailNotification(Notification noti, string reading, string deviceName, string deviceType)
        {
            //mailTemplate
            EmailTemplate template = new EmailTemplate();
            template.Subject = "Sensor Notification";
            template.Template = "<p>This notification is from your sensor monitoring regarding</p><p>{Content}</p><p>Regards,<br />Express Sensor Monitoring</p>";

            //configData
            SmtpClient SMTP = new SmtpClient(ConfigData.FindValue("SMTP"));
            // Port, credentials and SSL are all read from the ConfigData table on every send, so
            // configuration changes apply to the next email without a restart.
            SMTP.Port = ConfigData.FindValue("SMTPPort").ToInt();
            SMTP.Credentials = new NetworkCredential(ConfigData.FindValue("SMTPUser"), ConfigData.FindValue("SMTPPassword"));
            // ToBool parses the stored EnableSSL string.
            SMTP.EnableSsl = ConfigData.FindValue("EnableSSL").ToBool();

            //makeBody
            StringBuilder sb = new StringBuilder();

            //email body
            sb.AppendFormat("Device: {0}<br />", deviceName);
            sb.AppendFormat("Device Type: {0}<br />", deviceType);
            sb.AppendFormat("Date: {0} {1}<br />", System.DateTime.Now.ToShortDateString(), System.DateTime.Now.ToShortTimeString());
            sb.AppendFormat("Reading: {0}", reading);

            sb.Append("<br />");

            sb.Append(noti.NotificationText);
            sb.Append("<br />");

            // Errors while building the addresses, such as a malformed FromEmail or ToEmail, are
            // caught by the outer handler, logged, and end in a false return.
            try
            {
                //mailmessage
                MailMessage message = new MailMessage();
                message.From = new MailAddress(ConfigData.FindValue("FromEmail"), ConfigData.FindValue("FromName"));
                message.To.Add(new MailAddress(ConfigData.FindValue("ToEmail"), ConfigData.FindValue("FullName")));
                message.Subject = template.Subject;
                // MailMerge places the body into the template's {Content} slot, giving the
                // surrounding paragraphs and sign-off.
                message.Body = template.MailMerge(sb.ToString());
                message.IsBodyHtml = true;

                try
                {
                    // SendMail reports success as a boolean. A false result is logged as an
                    // invalid address, while an exception is logged with full details.
                    bool okSent = BelvadorUtil.SendMail(message, SMTP);
                    if (okSent)
                    {
                        // LastSent is updated only when the mail actually went out. The snooze
                        // check in ProcessNotifications reads this time.
                        noti.LastSent = System.DateTime.UtcNow;
                        noti.Save();
                    }
                    else
                    {
                        Log(string.Format("Failure Sending Email - Invalid Address: {0} - {1}", ConfigData.FindValue("ToEmail"), message.Body));
                    }
                    // This is reached whenever SendMail returned, even with false, so true means
                    // the send was attempted without an exception rather than that it was
                    // delivered.
                    return true;
                }
                catch (Exception ex)
                {
                    Log(string.Format("Failure Sending Email - Address: {0} - {1} -- {2}", ConfigData.FindValue("ToEmail"), message.Body, ex.ToString()));
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
            }

            // Reached only when an exception occurred while building or sending the message.
            return false;
        }

        /// <summary>
        /// Refreshes the in-memory sensor in place from the database. Every public property marked
        /// with DBPropAttribute is copied across, so bindings that hold the existing object see the
        /// new values.
        /// </summary>
        public void UpdateSensorFromDatabase(long sensorID)
        {
            Belvador.Sensor snsr1 = FindSensor(sensorID);
            Belvador.Sensor snsr2 = Belvador.Sensor.Load(sensorID);
            if ((snsr1 != null) && (snsr2 != null))
            {
                // Reflection copies only the properties carrying the attribute, so other
                // properties on the in-memory object, such as UI-only state, are kept.
                PropertyInfo[] props = typeof(Belvador.Sensor).GetProperties();
                foreach (PropertyInfo prop in props)
                {
                    List<DBPropAttribute> attr = prop.GetAttributes<DBPropAttribute>();
                    if (attr.Count > 0)
                    {
                        // Each value is read from the fresh copy and written onto the existing
                        // instance. Properties without setters must not carry the attribute, or
                        // SetValue throws.
                        prop.SetValue(snsr1, prop.GetValue(snsr2, null), null);
                    }
                }

                // A single Status notification after the copy makes the list row and detail views
                // re-read the sensor.
                snsr1.OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Only the SensorDetails view currently installed by SetMainContent subscribes to this
        /// event.
        /// </summary>
        public event EventHandler<DataMessageDBEventArgs> DataMessageRecieved;
        /// <summary>
        /// Called for each incoming data message. It notifies the open details view, stores the
        /// message as the sensor's latest, and trims that sensor's stored history to
        /// MaxDataMessageRecordCount.
        /// </summary>
        public void ProcessDataMessage(DataMessage msg)
        {
            try
            {
                // The event is raised before the sensor lookup, so the open view sees the message
                // even for a sensor that is not in memory.
                if (DataMessageRecieved != null) DataMessageRecieved(this, new DataMessageDBEventArgs(msg));

                Belvador.Sensor sensor = FindSensor(msg.SensorID);
                if (sensor == null) return;

                sensor.SetLastDataMessage(msg);
                sensor.OnPropertyChanged("Status");

                // After each message only the newest 5000 records for the sensor are kept, so the
                // table cannot grow without limit.
                DataMessage.TruncateOld(sensor.SensorID, MaxDataMessageRecordCount);
            }
            catch (Exception ex)
            {
                ex.Log("Desktop.ProcessDataMessage SensorID: " + msg.SensorID);
            }
        }

        /// <summary>
        /// Same in-place refresh as UpdateSensorFromDatabase, for gateways.
        /// </summary>
        public void UpdateGatewayFromDatabase(long gatewayID)
        {
            Belvador.Gateway gateway1 = FindGateway(gatewayID);
            Belvador.Gateway gateway2 = Belvador.Gateway.Load(gatewayID);

            if ((gateway1 != null) && (gateway2 != null))
            {
                PropertyInfo[] props = typeof(Belvador.Gateway).GetProperties();
                foreach (PropertyInfo prop in props)
                {
                    List<DBPropAttribute> attr = prop.GetAttributes<DBPropAttribute>();
                    if (attr.Count > 0)
                    {
                        prop.SetValue(gateway1, prop.GetValue(gateway2, null), null);
                    }
                }
            }
            // Status is raised whenever the in-memory gateway exists, even when the database load
            // returned null and nothing was copied.
            if (gateway1 != null)
                gateway1.OnPropertyChanged("Status");
        }

        public event EventHandler<GatewayMessageDBEventArgs> GatewayMessageRecieved;
        /// <summary>
        /// Called for each gateway message. It notifies the open gateway view, raises Status, trims
        /// the stored history, and then reloads the gateway's fields from the database.
        /// </summary>
        public void ProcessGatewayMessage(GatewayMessage msg)
        {
            try
            {
                if (GatewayMessageRecieved != null) GatewayMessageRecieved(this, new GatewayMessageDBEventArgs(msg));

                Gateway gateway = FindGateway(msg.GatewayID);
                gateway.OnPropertyChanged("Status");

                // Gateway history is capped at the same 5000 records as sensor data.
                GatewayMessage.TruncateOld(gateway.GatewayID, MaxDataMessageRecordCount);

                // The reload runs last, so values the server saved while handling this message
                // reach the in-memory gateway.
                UpdateGatewayFromDatabase(msg.GatewayID);
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }


        #region Mouseover inits/logic

        /// <summary>
        /// Runs when a self-closing view closes itself. It detaches this handler and the view's
        /// data handlers, and if the closed view is the one on screen, shows the last sensor's
        /// details or Welcome in its place.
        /// </summary>
        private void MainContent_FormClose(object sender, EventArgs e)
        {
            if (sender is ISelfClosingControl)
                (sender as ISelfClosingControl).FormClose -= MainContent_FormClose;
            if (sender is SensorDetails)
                DataMessageRecieved -= (sender as SensorDetails).DataMessageRecieved;
            // A view that is no longer on screen is only unhooked, and the current content stays.
            if (uxMainContent.Content == sender)
            {
                // _LastSensorID is set whenever a SensorDetails view is installed, so closing a
                // form such as an add or configure view returns to the last sensor viewed.
                if (_LastSensorID > long.MinValue)
                {
                    Sensor s = FindSensor(_LastSensorID);
                    if (s != null)
                        SetMainContent(new SensorDetails(s));
                }
                else
                {
                    SetMainContent(new Welcome(this));
                }
                if (sender is ISelfClosingControl)
                    (sender as ISelfClosingControl).FormClose += MainContent_FormClose;

                if (sender is SensorDetails)
                    DataMessageRecieved -= (sender as SensorDetails).DataMessageRecieved;
                if (sender is GatewayDetails)
                    GatewayMessageRecieved -= (sender as GatewayDetails).GatewayMessageRecieved;
            }
        }

        /// <summary>
        /// Starts at long.MinValue, meaning no sensor has been viewed yet. MainContent_FormClose
        /// checks for that value.
        /// </summary>
        private long _LastSensorID = long.MinValue;
        /// <summary>
        /// The only way views are swapped into the main area. It wires the new view to this window
        /// and moves the message event subscriptions from the old detail view to the new one, so
        /// each event reaches only the view on screen.
        /// </summary>
        public void SetMainContent(System.Windows.Controls.UserControl control)
        {
            if (control is ISelfClosingControl)
                (control as ISelfClosingControl).FormClose += MainContent_FormClose;
            if (control is IMainNavigation)
                (control as IMainNavigation).DesktopInstance = this;

            // The outgoing detail view is unsubscribed first. Otherwise it would keep receiving
            // messages after being replaced, and stay reachable through the event.
            if (uxMainContent.Content is SensorDetails)
                DataMessageRecieved -= (uxMainContent.Content as SensorDetails).DataMessageRecieved;
            if (uxMainContent.Content is GatewayDetails)
                GatewayMessageRecieved -= (uxMainContent.Content as GatewayDetails).GatewayMessageRecieved;

            // A new SensorDetails view receives data messages, and its sensor is remembered for
            // MainContent_FormClose.
            if (control is SensorDetails)
            {
                DataMessageRecieved += (control as SensorDetails).DataMessageRecieved;
                _LastSensorID = (control as SensorDetails).Sensor.SensorID;
            }
            if (control is GatewayDetails)
            {
                GatewayMessageRecieved += (control as GatewayDetails).GatewayMessageRecieved;
            }

            // Content is cleared before the new control is assigned.
            uxMainContent.Content = null;
            uxMainContent.Content = control;
        }

        /// <summary>
        /// A click on the already-selected sensor reopens its details. SelectionChanged does not
        /// fire for an unchanged selection, so without this the view could not be reopened.
        /// </summary>
        private void Sensor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Sensor s = (e.Source as TextBlock).DataContext as Sensor;
            // Reference equality: the clicked row's bound Sensor must be the selected object
            // itself.
            if (uxSensorList.SelectedItem == s)
                SetMainContent(new SensorDetails(s));
        }

        private void Gateway_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Gateway g = (e.Source as TextBlock).DataContext as Gateway;
            if (uxGatewayList.SelectedItem == g)
                SetMainContent(new GatewayDetails(g));
        }

        /// <summary>
        /// Hover highlight (light grey, 238 in each channel) for list rows. The selected row in
        /// either list keeps its selection look.
        /// </summary>
        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if ((uxSensorList.SelectedItem != (sender as Grid).DataContext) && (uxGatewayList.SelectedItem != (sender as Grid).DataContext))
                (sender as Grid).Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(238, 238, 238));
        }

        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as Grid).Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        }

        #endregion

        /// <summary>
        /// Opens the external notification configuration view.
        /// </summary>
        private void Configure_External_Click(object sender, RoutedEventArgs e)
        {
            ExternalConfiguration ec = new ExternalConfiguration();
            SetMainContent(ec);
        }

        private void AddSensor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Adding sensors needs a licence above Free. Users on Free are sent to the
                // product-key view instead.
                if (ProgramLevel() == eProgramLevel.Free)
                {
                    System.Windows.MessageBox.Show("You must first enter your product key.");
                    SetMainContent(new ExtendedCapabilities());
                    return;
                }

                SetMainContent(new ZalleDex.Views.Sensor.AddSensor());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Error");
                Log(ex.Message);
            }
        }

        private void AddGateway_Click(object sender, RoutedEventArgs e)
        {
            ZalleDex.Views.Sensor.AddGateway addGateway = new ZalleDex.Views.Sensor.AddGateway();

            try
            {
                SetMainContent(addGateway);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Error");
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Opens the log folder in the shell. This uses the library's
        /// BelvadorUtil.LogFileDirectory, not the static property defined in this window.
        /// </summary>
        private void ViewLogs_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(BelvadorUtil.LogFileDirectory);
        }

        /// <summary>
        /// Runs the clear script after confirmation, then reloads every listed sensor and gateway,
        /// so the in-memory objects drop the values that were cleared.
        /// </summary>
        private void ClearData_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("This will clear all data except the sensor list. \r\nPress OK to continue.", "Clear Database Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel) return;

            Log("Clearing DB");
            Database.ExecuteNonQuery(DataBaseScript.ClearScript);
            Log("Database Cleared");

            // Only devices in the two lists are refreshed. Sensors hidden by the licence cap are
            // not in memory.
            foreach (Sensor s in SensorList)
                UpdateSensorFromDatabase(s.SensorID);

            foreach (Gateway g in GatewayList)
                UpdateGatewayFromDatabase(g.GatewayID);
        }

        private void Window_Exit(object sender, RoutedEventArgs e)
        {
            mnuExit_Click(sender, e);
        }

        /// <summary>
        /// Opens HelpURL with the shell's default handler. The menu item is also hidden in the
        /// constructor when no URL is configured.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            if (themeDict.ContainsKey("HelpURL") && !string.IsNullOrEmpty(themeDict["HelpURL"]))
                Process.Start(themeDict["HelpURL"]);
        }

        private void Configure_Click(object sender, RoutedEventArgs e)
        {
            ExtendedCapabilities ec = new ExtendedCapabilities();
            SetMainContent(ec);
        }

        /// <summary>
        /// Rebuilds the menu of local IPv4 addresses. Each entry shows the adapter description and
        /// address, and clicking an entry copies the address to the clipboard.
        /// </summary>
        private void uxIPAddress_Refresh(object sender, RoutedEventArgs e)
        {
            uxIPAddress.Items.Clear();

            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (NetworkInterface netInterface in adapters)
            {
                // Only adapters that are up and of the Ethernet, Wi-Fi or gigabit Ethernet type
                // are listed. Loopback and tunnel adapters are skipped.
                if (netInterface.OperationalStatus == OperationalStatus.Up && (
                         netInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                         netInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                         netInterface.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet
                )) //Filter out tunnel adapters
                {
                    IPInterfaceProperties adapterProperties = netInterface.GetIPProperties();
                    foreach (var ip in adapterProperties.UnicastAddresses)
                    {
                        // Only IPv4 (InterNetwork) addresses are listed, so IPv6 addresses on the
                        // same adapter are skipped.
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            System.Windows.Controls.MenuItem mi = new System.Windows.Controls.MenuItem();
                            mi.Header = netInterface.Description.ToString() + " - " + ip.Address.ToString();
                            // Each lambda captures its own ip from the foreach, so every menu item
                            // copies its own address.
                            mi.Click += (o, i) =>
                            {
                                System.Windows.Forms.Clipboard.SetText(ip.Address.ToString());
                            };
                            uxIPAddress.Items.Add(mi);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the licence level from a key file in Directory. The file name is the Base64 of the
        /// machine name with '=' padding removed, plus ".ky". The file content is Base64 of
        /// "Level|MachineName".
        /// </summary>
        public static eProgramLevel ProgramLevel()
        {
            //Load License File that name is based on the computer name so it will be different on each machine
            string nameAddress = Directory + @"\" + Convert.ToBase64String(Encoding.UTF8.GetBytes(Environment.MachineName)).TrimEnd(new char[] { '=' }) + ".ky";
            // A missing file leaves _ProgramLevel as it was, so the last level read, or the enum
            // default, is returned.
            if (System.IO.File.Exists(nameAddress))
            {
                string importKey = System.IO.File.ReadAllText(nameAddress);
                // The key is split on '|'. Exactly two parts are accepted, and the second must
                // equal this machine's name, so a key copied from another machine does not unlock
                // anything.
                string[] vals = (Encoding.UTF8.GetString(Convert.FromBase64String(importKey))).Split(new char[] { '|' });
                //the key value is stored as ProgramLevel|MachineName  This doesnt make it more secure but makes sure that we cant deploy one license to 50 machines
                //since the key is tied to a machine name.
                if (vals.Length == 2 && vals[1] == Environment.MachineName)
                {
                    eProgramLevel tryProgramLevel;
                    // TryParse accepts the enum member name or its numeric value. An unknown name
                    // leaves the cached level unchanged.
                    if (Enum.TryParse(vals[0], out tryProgramLevel))
                    {
                        // The cached value persists, so a key file deleted later still returns the
                        // last level that was read.
                        _ProgramLevel = tryProgramLevel;
                    }
                }
            }
            // Called on every sensor load and add-sensor click, so a key file placed at runtime
            // takes effect without a restart.
            return _ProgramLevel;
        }
        private void Admin_View(object sender, RoutedEventArgs e)
        {
            SetMainContent(new SqlUpdateEdit());
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            RemoveExtendedCapabilities exd = new RemoveExtendedCapabilities();
            SetMainContent(exd);
        }
        
        private void Configure_DataExport_Click(object sender, RoutedEventArgs e)
        {
            AutoSendData ec = new AutoSendData();
            SetMainContent(ec);
        }

        /// <summary>
        /// Appends one CSV row per data message to the configured export file. The file is created
        /// with a header row if missing. If the append fails with an IOException, the row goes to
        /// an alternative file.
        /// </summary>
        public void ProcessAutoExport(DataMessage DM)
        {
            // Export settings are re-read for every message, so changes made in the AutoSendData
            // view apply to the next message.
            bool isSetup = AutoSendData.isAutoSendDataSetup(out FilePath, out FileName, out dict);
            if (isSetup)
            {
                if (!System.IO.Directory.Exists(FilePath))
                    System.IO.Directory.CreateDirectory(FilePath);

                // A new file gets the column header from dict first, then the row, so every file
                // starts with its header.
                if (!System.IO.File.Exists(FilePath + "\\" + FileName))
                {
                    using (System.IO.StreamWriter logFile = System.IO.File.CreateText(FilePath + "\\" + FileName))
                    {
                        logFile.WriteLine(DM.ToCSVHeaderString(dict));
                        logFile.WriteLine(DM.ToCSVString(Sensor.Load(DM.SensorID), TimeZoneInfo.Local, dict));
                    }
                }
                else
                {
                    // A false result means the append hit an IOException. The row then goes to a
                    // file whose name carries a time stamp.
                    if (!AttemptWriteLine(FilePath + "\\" + FileName, DM.ToCSVString(Sensor.Load(DM.SensorID), TimeZoneInfo.Local, dict)))
                    {
                        // The name is split at dots, and the part before the first dot and the
                        // part after it are kept. For example, "data.csv" becomes "data_" plus the
                        // time text with colons removed, plus ".csv".
                        string[] split = FileName.Split('.');
                        if (!System.IO.File.Exists(FilePath + "\\" + split[0] + "_" + DateTime.Today.ToLongTimeString().Replace(":", "") + "." + split[1]))
                        {
                            using (System.IO.StreamWriter logFile = System.IO.File.CreateText(FilePath + "\\" + split[0] + "_" + DateTime.Today.ToLongTimeString().Replace(":", "") + "." + split[1]))
                            {
                                logFile.WriteLine(DM.ToCSVHeaderString(dict));
                                logFile.WriteLine(DM.ToCSVString(Sensor.Load(DM.SensorID), TimeZoneInfo.Local, dict));
                            }
                        }
                        else
                        {
                            using (System.IO.StreamWriter logFile = System.IO.File.AppendText(FilePath + "\\" + split[0] + "_" + DateTime.Today.ToLongTimeString().Replace(":", "")  + "." + split[1]))
                            {
                                logFile.WriteLine(DM.ToCSVString(Sensor.Load(DM.SensorID), TimeZoneInfo.Local, dict));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends one CRLF-terminated line when the file exists. It returns false only on an
        /// IOException. A missing file writes nothing and still returns true.
        /// </summary>
        public bool AttemptWriteLine(string filePath, string line)
        {
            System.IO.FileStream writefile = null;

            try
            {
                // The file is not created here; ProcessAutoExport creates it, with its header row.
                if (System.IO.File.Exists(filePath))
                {
                    // The line ending is added here, so callers pass the bare CSV row.
                    line += "\r\n";
                    writefile = System.IO.File.Open(filePath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
                    // Opening with FileShare.ReadWrite lets the append succeed while another
                    // program has the file open with sharing. ASCII encoding gives one byte per
                    // character, so line.Length matches the byte count, and any non-ASCII
                    // character is written as '?'.
                    writefile.Write(System.Text.Encoding.ASCII.GetBytes(line.ToCharArray()), 0, line.Length);
                }
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            finally
            { 
                if (writefile != null)
                    writefile.Close();
            }

            // Reached after a successful append and also when the file did not exist.
            return true;
        }
    }
}
