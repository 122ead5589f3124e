/*
 * Sets up the installation wizard window and holds the state and helpers its pages share. The
 * constructor reads theme defaults from EnterpriseSetup.xml, resolves the local SQLite settings
 * file, fills the choice lists, restores saved values and checks prerequisites. The database
 * helpers test or create the SQL Server database, run .sql scripts and store the connection both
 * in the SQLite settings and in the web site's and gateway service's configuration files. Other
 * helpers set folder rights, open a firewall port, build themed mail HTML, append to a log and run
 * UI updates on the window's thread.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using EllaTix;
using Microsoft.Win32;
using NetFwTypeLib;

namespace pribeDor
{
    /// <summary>
    /// The wizard's start, the state its steps share and the helpers they call.
    /// </summary>
    public partial class Form1 : Form
    {
        #region Shared state

        /// <summary>The program's folder; the code appends "\..." paths to it.</summary>
        private static readonly string Directorys = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        /// <summary>
        /// Serializes appends to the log file, since the static Log is also called from worker code
        /// that reaches the window through OnUI.
        /// </summary>
        private static readonly object _LogLock = new object();
        /// <summary>
        /// Set by the constructor once the SQLite path is resolved. It is static so the static Log
        /// can put its file beside the database, and it is empty before that.
        /// </summary>
        private static string sqlitePath;

        /// <summary>
        /// Name-to-value defaults from EnterpriseSetup.xml. Base reads ThemeColor and CompanyName
        /// from a dictionary of this form.
        /// </summary>
        private Dictionary<string, string> themeDict = new Dictionary<string, string>();
        private string _InstallationType;
        private string exMessage;
        private bool validationCheck;
        private string pathfor32or64;
        private string activationKey;
        private string keyCodeOrg;
        private string keyCodeTier;
        private eProgramLevel _ProgramLevel = eProgramLevel.NKR;

        private string ConnectionStr;
        /// <summary>
        /// Built from the four fields below in the order Server, Database, Uid, Pwd, and rebuilt
        /// whenever they change.
        /// </summary>
        private string DBConnection;
        private string server;
        private string databaseName;
        private string userName;
        private string password;

        private string WebsitePhysicalPath;
        private string strWebsitename;
        private string strhostname;
        private string stripaddress;
        private string webSitePort;
        private string[] ipString;
        private int inboundPort;

        #endregion

        /// <summary>
        /// Opens the wizard. installationType is "Update" or "Repair" when the installer starts it for an existing
        /// installation, else a new installation.
        /// </summary>
        public Form1(string installationType)
        {
            InitializeComponent();
            _InstallationType = installationType;

            // Each DefaultValue element needs both a name and a value attribute, since a missing
            // one throws here. A repeated name keeps its last value.
            foreach (XElement value in XDocument.Load(Directorys + @"\EnterpriseSetup.xml").Descendants("DefaultValue"))
                themeDict[value.Attribute("name").Value] = value.Attribute("value").Value;

            // The local settings database: App.config names it; a relative path lies in the program's folder.
            string dbPath = Database.DefaultProvider.ConnectionString.Substring(Database.DefaultProvider.ConnectionString.IndexOf('=') + 1);
            // The path is everything after the first '=' of the configured string. A relative one
            // such as "Data Source=setup.db" is rewritten against the program folder, so it
            // doesn't depend on the working directory.
            if (!Path.IsPathRooted(dbPath))
                Database.DefaultProvider.ConnectionString = "Data Source=" + Path.Combine(Directorys, dbPath);
            // Reparsed from the possibly rewritten string, so sqlitePath is absolute whenever the
            // configured path was relative. The database is created only when that file is absent.
            sqlitePath = Database.DefaultProvider.ConnectionString.Substring(Database.DefaultProvider.ConnectionString.IndexOf('=') + 1);
            if (!File.Exists(sqlitePath))
                CreateSQLITEDB();

            cmbxUseSSL.Items.AddRange(new object[] { "True", "False" });
            cmbSendInactive.Items.AddRange(new object[] { "True", "False" });
            cmbSendSubNote.Items.AddRange(new object[] { "True", "False" });
            cmbMaintenanceNote.Items.AddRange(new object[] { "True", "False" });
            cmbxUseSSL.SelectedItem = "False";
            // SSL starts off and the three notice options start on. LoadSavedSettings doesn't
            // change these lists.
            cmbSendInactive.SelectedItem = cmbSendSubNote.SelectedItem = cmbMaintenanceNote.SelectedItem = "True";

            // Index 0 is the wildcard entry. After it comes one entry per IPv4 address of each
            // interface that is up, labeled with the interface name (hyphens as spaces) and the
            // address.
            cmboWebSiteIpAddress.Items.Add("All Unassigned - *");
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up))
                foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
                    cmboWebSiteIpAddress.Items.Add(ni.Name.Replace('-', ' ') + " - " + ip.Address);

            // Must run after the address list is filled, because the saved address index is
            // checked against its item count.
            LoadSavedSettings();

            // The prerequisite panel stays visible when any check failed.
            validationCheck = arePreReqsMet();
            pnlPreReq.Visible = !validationCheck;
        }

        /// <summary>
        /// Fills the pages with what an earlier run stored and offers to skip the steps it completed.
        /// </summary>
        private void LoadSavedSettings()
        {
            // Find never returns null, so a key not saved yet yields an empty string rather than
            // throwing.
            Func<string, string> saved = key => EnterpriseSetup.Find(key).Value;

            txtWebsitePhysicalPath.Text = WebsitePhysicalPath = saved("WebSitePhysicalPath");
            IISConfig_HostName_TextBox.Text = saved("WebSiteHostName");
            txtWebSitePort.Text = saved("WebSitePort");
            int ipIndex = saved("WebSiteIpAddress").ToInt();
            // Only a saved index from 1 to Count-1 is restored. Index 0, or an index past the
            // current list (for example after interfaces changed), selects the wildcard entry.
            cmboWebSiteIpAddress.SelectedIndex = ipIndex > 0 && ipIndex < cmboWebSiteIpAddress.Items.Count ? ipIndex : 0;

            txtbxServerName.Text = server = saved("DBServer");
            txtbxDBName.Text = databaseName = saved("DBName");
            txtbxUserName.Text = userName = saved("DBUser");
            txtbxPassword.Text = password = saved("DBPassword");
            // Built in the same form as the database page's Next handler, so the value exists even
            // if that page is skipped.
            DBConnection = string.Format("Server={0};Database={1};Uid={2};Pwd={3};", server, databaseName, userName, password);

            txtSMTPHost.Text = saved("SMTPHost");
            txtPort.Text = saved("SMTPPort");
            txtUser.Text = saved("SMTPUser");
            txtPassword.Text = saved("SMTPPassword");
            txtFEmailAddy.Text = saved("SMTPFriendlyEmail");
            txtFName.Text = saved("SMTPFROMNAME");
            txtReturnPath.Text = saved("SMTPReturnPath");

            CreateSrvByPassbtn.Visible = saved("WebService").ToBool();
            // The web site step counts as done when a physical path was saved, while the other
            // steps use their own saved true flags.
            byPassPagebtn1.Visible = !string.IsNullOrEmpty(WebsitePhysicalPath);
            byPassPage2.Visible = saved("AddedDatabase").ToBool();
            ByPassPage4.Visible = saved("AddedEmailGatewayBehavior").ToBool();
            ByPassPage5.Visible = saved("AddedFirewallRules").ToBool();
            // The key update button appears only once the whole setup is marked completed.
            btnUpdateKey.Visible = saved("completed").ToBool();
        }

        #region Log

        /// <summary>
        /// Appends a line to EnterpriseSetup.log beside the local settings database.
        /// </summary>
        public static void Log(string message)
        {
            // Any failure to write, such as a locked file or missing rights, is ignored, so
            // logging never interrupts a setup step.
            try
            {
                // Before the constructor sets sqlitePath, the log goes to the program folder.
                string folder = string.IsNullOrEmpty(sqlitePath) ? Directorys : Path.GetDirectoryName(sqlitePath);
                lock (_LogLock)
                    File.AppendAllText(Path.Combine(folder, "EnterpriseSetup.log"), message + Environment.NewLine);
            }
            catch
            {
            }
        }

        #endregion

        #region Prerequisites

        /// <summary>
        /// Checks the software the Enterprise server needs and marks each line met or not.
        /// </summary>
        private bool arePreReqsMet()
        {
            // Requires the Windows NT platform at version 6.1 or later.
            bool os = Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 1);
            // Each registry check compares a number read under HKEY_LOCAL_MACHINE with a fixed
            // limit: IIS needs major version 7 or higher, and MVC 4 needs an Install value of
            // exactly 1.
            bool iis = ReadMachineValue(@"SOFTWARE\Microsoft\InetStp", "MajorVersion").ToInt() >= 7;
            bool net = ReadMachineValue(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release").ToInt() >= 378389;
            bool mvc4 = ReadMachineValue(@"SOFTWARE\Microsoft\ASP.NET MVC 4\Runtime", "Install").ToInt() == 1;

            ShowPreReq(imgOS, lblOS, os);
            ShowPreReq(imgIIS, lblIIS, iis);
            ShowPreReq(imgNet, lblNet, net);
            ShowPreReq(imgMVC4, lblMVC4, mvc4);
            Log(string.Format("Prerequisites: OS {0}, IIS {1}, .NET 4.5 {2}, MVC4 {3} {4}", os, iis, net, mvc4, DateTime.UtcNow));

            bool met = os && iis && net && mvc4;
            // Get Started also requires the SQL check box, whose state is read at this moment.
            btnGetStarted.Enabled = met && cbSQL.Checked;
            return met;
        }

        private static object ReadMachineValue(string key, string name)
        {
            try
            {
                // OpenSubKey with one argument opens the key read-only. An absent key gives null,
                // and any exception such as denied access is turned into null as well.
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                    return k == null ? null : k.GetValue(name);
            }
            catch
            {
                return null;
            }
        }

        private static void ShowPreReq(Label image, Label text, bool met)
        {
            image.Image = met ? Properties.Resources.Passed : Properties.Resources.Failed;
            text.ForeColor = met ? Color.ForestGreen : Color.Red;
        }

        #endregion

        #region Database

        /// <summary>
        /// Connects to the SQL Server and creates the database the connection string names when it does not exist yet.
        /// </summary>
        private void TestConnection(string connectionString)
        {
            // Set inside the provider callback and shown in label47 at the end, on success or
            // failure.
            string message = null;
            try
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                // Takes the database name out before connecting, so it can be created if the first
                // query fails. The name is empty when the string has no Database key.
                string dbName = builder.ContainsKey("Database") ? builder["Database"].ToString() : string.Empty;
                Database.UsingProvider("SqlServer", () =>
                {
                    try
                    {
                        Database.DefaultProvider.ConnectionString = connectionString;
                        // A trivial query proves the server and database are reachable. Any
                        // DbException, not only a missing database, leads to the create attempt.
                        Database.ExecuteNonQuery("SELECT 1;");
                        message = "Connection successful. Database " + dbName + " exists.";
                    }
                    catch (DbException)
                    {
                        // Without the Database key the connection goes to the server's default
                        // database, where CREATE DATABASE can run. ']' is doubled so the name
                        // stays inside the brackets: a]b becomes [a]]b].
                        builder.Remove("Database");
                        Database.DefaultProvider.ConnectionString = builder.ConnectionString;
                        Database.ExecuteNonQuery("CREATE DATABASE [" + dbName.Replace("]", "]]") + "];");
                        message = "Connection successful. Database " + dbName + " created.";
                    }
                });
                Log(message + " " + DateTime.UtcNow);
                // The fill-database button is shown only after the connect or create succeeded. An
                // error from CREATE DATABASE falls through to the outer catch instead.
                OnUI(() =>
                {
                    fillDataBaseButton.Visible = true;
                    fillDataBaseButton.Enabled = true;
                });
            }
            catch (Exception ex)
            {
                message = "Connection failed: " + ex.Message;
                Log(message + " " + DateTime.UtcNow);
            }
            // Runs on both paths and hides the busy image. OnUI lets this work from a worker
            // thread.
            OnUI(() =>
            {
                label47.Text = message;
                LoadingGif2.Visible = false;
            });
        }

        /// <summary>
        /// Runs the .sql scripts of the folder, in name order, on the database; a line "GO" ends a batch.
        /// </summary>
        private void RunScriptFromFolder(string connectionString, string folder)
        {
            Database.UsingProvider("SqlServer", () =>
            {
                Database.DefaultProvider.ConnectionString = connectionString;
                // Files run in case-insensitive ordinal name order, so a numeric prefix sets the
                // order, and without zero padding 10_ sorts before 2_.
                foreach (string file in Directory.GetFiles(folder, "*.sql").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    StringBuilder batch = new StringBuilder();
                    // A final GO is appended so a file's last batch runs even without a closing
                    // GO. Empty batches between GOs are skipped.
                    foreach (string line in File.ReadAllLines(file).Concat(new[] { "GO" }))
                    {
                        // GO is matched only as a whole trimmed line, in any letter case. A GO
                        // line that also carries a count or comment is kept in the batch as text.
                        if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                        {
                            if (batch.ToString().Trim().Length > 0)
                                Database.ExecuteNonQuery(batch.ToString());
                            batch.Clear();
                        }
                        else
                            batch.AppendLine(line);
                    }
                    Log("Ran database script " + Path.GetFileName(file) + " " + DateTime.UtcNow);
                }
            });
            OnUI(() => label47.Text = "Database tables created.");
        }

        /// <summary>
        /// Next on the database page: keeps the connection, writes it to the web site's and the service's configuration.
        /// </summary>
        private void btnTestAndCreateDB_Click(object sender, EventArgs e)
        {
            server = txtbxServerName.Text;
            databaseName = txtbxDBName.Text;
            userName = txtbxUserName.Text;
            password = txtbxPassword.Text;
            DBConnection = string.Format("Server={0};Database={1};Uid={2};Pwd={3};", server, databaseName, userName, password);

            // Resets the SQLite connection string before saving, so the settings land in the local
            // file whatever connection string was set before.
            Database.UsingProvider("SQLite", () =>
            {
                Database.DefaultProvider.ConnectionString = "Data Source=" + sqlitePath;
                SaveSetting("DBServer", server);
                SaveSetting("DBName", databaseName);
                SaveSetting("DBUser", userName);
                SaveSetting("DBPassword", password);
                // Lets a later run show the skip button for this page.
                SaveSetting("AddedDatabase", "true");
            });

            // Both writers only log and return when their target folder is absent, so the page
            // still moves on to SMTP.
            CreateWebConf(DBConnection, server, databaseName, userName, password);
            CreateServiceConf(DBConnection, server, databaseName, userName, password);
            Log("Database connection saved " + DateTime.UtcNow);
            DBConnectionTab.SelectedTab = tbSMTP;
        }

        /// <summary>
        /// Updates the row for the key, or saves a new one because Find returns an unsaved object
        /// for an unknown key.
        /// </summary>
        private static void SaveSetting(string key, string value)
        {
            EnterpriseSetup setting = EnterpriseSetup.Find(key);
            setting.Value = value;
            setting.Save();
        }

        /// <summary>Writes the database connection into the web site's Web.config.</summary>
        private void CreateWebConf(string connection, string serverName, string dbName, string user, string pass)
        {
            // Nothing is written when the web site step left no path or the folder no longer
            // exists; that case is only logged.
            if (string.IsNullOrEmpty(WebsitePhysicalPath) || !Directory.Exists(WebsitePhysicalPath))
            {
                Log("No web site folder: Web.config not written " + DateTime.UtcNow);
                return;
            }
            SetConnectionString(Path.Combine(WebsitePhysicalPath, "Web.config"), connection);
        }

        /// <summary>Writes the database connection into the installed gateway server's configuration.</summary>
        private void CreateServiceConf(string connection, string serverName, string dbName, string user, string pass)
        {
            // pathfor32or64, when set, replaces the ProgramFiles folder, and "\Enterprise Server"
            // is appended in either case.
            string folder = (pathfor32or64 ?? Environment.GetEnvironmentVariable("ProgramFiles")) + @"\Enterprise Server";
            if (!Directory.Exists(folder))
            {
                Log("No gateway server folder: service configuration not written " + DateTime.UtcNow);
                return;
            }
            SetConnectionString(folder + @"\WirelessGatewayServer.exe.config", connection);
        }

        private static void SetConnectionString(string configFile, string connection)
        {
            // A missing file is started as a bare configuration root.
            XDocument config = File.Exists(configFile) ? XDocument.Load(configFile) : new XDocument(new XElement("configuration"));
            XElement strings = config.Root.Element("connectionStrings");
            if (strings == null)
                config.Root.AddFirst(strings = new XElement("connectionStrings"));
            // Removes any earlier DBConnection entry before adding the new one, so repeated runs
            // leave exactly one entry of that name while other entries are kept.
            strings.Elements("add").Where(a => (string)a.Attribute("name") == "DBConnection").Remove();
            strings.Add(new XElement("add", new XAttribute("name", "DBConnection"), new XAttribute("connectionString", connection),
                new XAttribute("providerName", "System.Data.SqlClient")));
            config.Save(configFile);
            Log("Connection written to " + configFile + " " + DateTime.UtcNow);
        }

        #endregion

        #region Web site, firewall

        /// <summary>
        /// Gives IIS's worker processes (IIS_IUSRS) modify rights on the web site's folder.
        /// </summary>
        private void SetUserPermission(string path, string pass)
        {
            try
            {
                DirectoryInfo folder = new DirectoryInfo(path);
                DirectorySecurity security = folder.GetAccessControl();
                // Adds the rule to the folder's existing access list, inherited by subfolders and
                // files. Errors are logged rather than thrown.
                security.AddAccessRule(new FileSystemAccessRule("IIS_IUSRS", FileSystemRights.Modify,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                folder.SetAccessControl(security);
                Log("Set permissions on " + path + " " + DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                Log("Failed setting permissions on " + path + ": " + ex.Message + " " + DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Opens the TCP port for all addresses in the Windows firewall.
        /// </summary>
        private void openFireWallPort(int port)
        {
            // Both objects come from CreateComObject. The port is added to the current profile's
            // globally open ports for TCP from any address.
            INetFwMgr manager = (INetFwMgr)CreateComObject("HNetCfg.FwMgr");
            INetFwOpenPort openPort = (INetFwOpenPort)CreateComObject("HNetCfg.FWOpenPort");
            openPort.Name = "Enterprise Wireless Gateway Server";
            openPort.Port = port;
            openPort.Protocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
            openPort.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
            openPort.Enabled = true;
            manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(openPort);
        }

        /// <summary>
        /// Creates a COM object by its ProgID. Where there is no COM (Mono), a class of this program that carries the ProgID stands in.
        /// </summary>
        private static object CreateComObject(string progId)
        {
            Type type;
            try
            {
                type = Type.GetTypeFromProgID(progId);
            }
            catch (NotImplementedException)
            {
                // Only NotImplementedException leads here. It takes the first type in this
                // assembly whose ProgIdAttribute matches exactly, and First throws when none does.
                type = typeof(Form1).Assembly.GetTypes().First(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(a => a.Value == progId));
            }
            return Activator.CreateInstance(type);
        }

        #endregion

        #region Mail

        /// <summary>
        /// The HTML body of a mail in the theme: data holds to, to, title, heading and text.
        /// </summary>
        private static StringBuilder Base(Dictionary<string, string> theme, List<string> data)
        {
            // Falls back to a fixed color and an empty company when the theme lacks those keys.
            string color, company;
            if (!theme.TryGetValue("ThemeColor", out color))
                color = "#1F4E79";
            if (!theme.TryGetValue("CompanyName", out company))
                company = string.Empty;

            StringBuilder html = new StringBuilder();
            // data needs at least five entries: indexes 2 to 4 are title, heading and text, and 0
            // and 1 are not read. These three and the company are HTML-encoded, while the color is
            // inserted as it stands.
            html.Append("<html><head><title>").Append(System.Net.WebUtility.HtmlEncode(data[2])).Append("</title></head><body style=\"font-family:Arial\">");
            html.AppendFormat("<div style=\"background:{0};color:#FFFFFF;padding:10px\"><h2>{1}</h2></div>", color, System.Net.WebUtility.HtmlEncode(data[3]));
            html.Append("<p>").Append(System.Net.WebUtility.HtmlEncode(data[4])).Append("</p>");
            html.Append("<p style=\"color:#808080;font-size:small\">").Append(System.Net.WebUtility.HtmlEncode(company)).Append("</p></body></html>");
            return html;
        }

        #endregion

        /// <summary>Runs the action on the window's thread.</summary>
        private void OnUI(Action action)
        {
            // Invoke waits until the window thread has run the action, so labels and visibility
            // are set before the worker continues.
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }
    }
}
