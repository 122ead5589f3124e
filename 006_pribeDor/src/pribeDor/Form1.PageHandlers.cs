/*
 * Event handlers and helpers behind the setup wizard's tab pages. They create the local SQLite
 * database, test and build the SQL Server database, and write the mail settings to both stores.
 * They also reinstall the gateway Windows service and move DBConnectionTab between pages. Every
 * data access runs inside Database.UsingProvider, and each block sets
 * DefaultProvider.ConnectionString before its first Find or Save: SQL Server blocks build it from
 * the connection text boxes, SQLite blocks from sqlitePath, which CreateSQLITEDB sets.
 * ConnectionStr, _InstallationType, validationCheck and exMessage are form fields shared between
 * handlers, and ConnectionStr is also assigned on worker threads.
 */
using Microsoft.Win32;
using Microsoft.Web.Administration;
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using Belvador;
using EllaTix;
using System.Security.Principal;

using Extensions = EllaTix.Extensions;
using Microsoft.Win32;
using System.Diagnostics;

namespace pribeDor
{
    public partial class Form1 : Form
    {

        private void CreateSQLITEDB()
        {
            try
            {

                // Everything after the first '=' is taken as the file path, so the default
                // connection string must hold a single key=value pair: "Data
                // Source=C:\Data\app.db" gives C:\Data\app.db. With no '=' at all, IndexOf returns
                // -1 and Substring(0) keeps the whole string.
                string connectionString = EllaTix.Database.DefaultProvider.ConnectionString;
                int equalsIndex = connectionString.IndexOf('=');
                sqlitePath = connectionString.Substring(equalsIndex + 1);
                // The folder has to exist before SQLite can create the database file there;
                // CreateDirectory does nothing when the folder is already present.
                Directory.CreateDirectory(Path.GetDirectoryName(sqlitePath));
                Log("Creating DB Directory: " + sqlitePath);

                // Runs the schema script through the default provider, which is the one whose
                // connection string just gave sqlitePath.
                EllaTix.Database.ExecuteNonQuery(DataBaseScript.CreateScript);

                // Stores the path in the EnterpriseSetup row keyed "sqliteLogAndDBPath", so the
                // location is recorded in the database itself.
                EnterpriseSetup setup = EnterpriseSetup.Find("sqliteLogAndDBPath");
                setup.Value = sqlitePath;
                setup.Save();


                Log("Database Created");
            }
            catch (Exception ex)
            {
                // Any failing step lands here with a generic message and only ex.Message in the
                // log; sqlitePath may already hold the new value even when a later step failed.
                MessageBox.Show("Error creating Database");
                Log(ex.Message);
            }
        }

        private void label53_Click(object sender, EventArgs e)
        {
            // Process.Start with a URL hands it to the shell, which opens the default browser.
            System.Diagnostics.Process.Start("http://www.iis.net/learn/get-started/getting-started-with-iis/getting-started-with-the-iis-manager-in-iis-7-and-iis-8");
        }

        private void byPassPagebtn1_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbCreateDBConf;
        }

        private void byPassPage2_Click(object sender, EventArgs e)
        {
            // CreateWebConf and CreateServiceConf receive the stored DBConnection, server,
            // databaseName, userName and password fields before the SMTP tab is shown.
            CreateWebConf(DBConnection, server, databaseName, userName, password);
            CreateServiceConf(DBConnection, server, databaseName, userName, password);
            DBConnectionTab.SelectedTab = tbSMTP;
        }

        private void ByPassPage3_Click(object sender, EventArgs e) //Skip Email Server Config
        {
            // After the user confirms, this handler still writes whatever is in the SMTP boxes to
            // both stores before moving on.
            var proceed = false;

            var form = new FormPopup();
            form.StartPosition = FormStartPosition.CenterParent;
            // ShowDialog blocks until the popup closes; returnValue stays false if it is closed
            // with the title bar or Escape.
            form.ShowDialog();

            proceed = form.returnValue;

            if (proceed)
            {
                Database.UsingProvider("SqlServer", () =>
                {
                    try
                    {
                        // The SQL Server connection string is rebuilt from the text boxes here
                        // instead of reusing ConnectionStr.
                        Database.DefaultProvider.ConnectionString = string.Format("Server={0};Database={1};Uid={2};Pwd={3};", txtbxServerName.Text, txtbxDBName.Text, txtbxUserName.Text, txtbxPassword.Text);

                        ConfigData SMTP = ConfigData.Find("SMTP");
                        ConfigData SMTPPort = ConfigData.Find("SMTPPort");
                        ConfigData SMTPUser = ConfigData.Find("SMTPUser");
                        ConfigData SMTPPassword = ConfigData.Find("SMTPPassword");
                        ConfigData SMTPDefaultFrom = ConfigData.Find("SMTPDefaultFrom");
                        ConfigData SMTPFriendlyName = ConfigData.Find("SMTPFriendlyName");
                        ConfigData SMTPUseSSL = ConfigData.Find("SMTPUseSSL");
                        ConfigData SMTPReturnPath = ConfigData.Find("SMTPReturnPath");

                        // The SQL Server settings and the AccountTheme row are written only when
                        // the SMTP host row is empty, so an existing SQL Server mail setup is
                        // kept. The SQLite block below overwrites its rows every time.
                        if (string.IsNullOrEmpty(SMTP.Value))
                        {
                            SMTP.Value = txtSMTPHost.Text;
                            SMTPPort.Value = txtPort.Text;
                            SMTPUser.Value = txtUser.Text;
                            SMTPPassword.Value = txtPassword.Text;
                            SMTPDefaultFrom.Value = txtFEmailAddy.Text;
                            SMTPFriendlyName.Value = txtFName.Text;
                            SMTPReturnPath.Value = txtReturnPath.Text;
                            // With nothing selected in cmbxUseSSL, SelectedItem.ToString throws
                            // before any Save has run, so no SQL Server row changes. The catch
                            // below shows the message, and the SQLite block still runs.
                            SMTPUseSSL.Value = cmbxUseSSL.SelectedItem.ToString();
                            SMTP.Save();
                            SMTPPort.Save();
                            SMTPUser.Save();
                            SMTPPassword.Save();
                            SMTPDefaultFrom.Save();
                            SMTPFriendlyName.Save();
                            SMTPReturnPath.Save();
                            SMTPUseSSL.Save();


                            // Starts a fresh theme for account 1 and replaces it with Load(1) as
                            // soon as any theme row exists.
                            AccountTheme t = new AccountTheme();
                            t.AccountID = 1;
                            if (AccountTheme.LoadAll().Count > 0)
                            {
                                t = AccountTheme.Load(1);
                            }

                            // A blank host name box falls back to 127.0.0.1.
                            t.Domain = !string.IsNullOrWhiteSpace(IISConfig_HostName_TextBox.Text) ? IISConfig_HostName_TextBox.Text : "127.0.0.1";
                            t.Theme = "Default";
                            t.SMTP = SMTP.Value;
                            t.SMTPPort = SMTPPort.Value.ToInt();
                            t.SMTPUser = SMTPUser.Value;
                            t.SMTPUseSSL = SMTPUseSSL.Value.ToBool();
                            // Only the theme's copy of the password goes through
                            // Cryptography.Encrypt; the ConfigData row saved above keeps the text
                            // as typed.
                            t.SMTPPassword = Cryptography.Encrypt(SMTPPassword.Value);
                            t.SMTPFriendlyName = SMTPFriendlyName.Value;
                            t.SMTPDefaultFrom = SMTPDefaultFrom.Value;
                            t.MaxFailedLogins = -1;
                            t.CurrentEULA = "1.0.1.0";
                            t.PasswordLifetime = -1;
                            t.MinPasswordLength = 8;
                            t.Save();
                        }


                        //Email Gateway Behavior
                        if (!string.IsNullOrWhiteSpace(ConfigData.Find("Addresses").Value))
                        {
                            // When Addresses holds a value, the Email Gateway Behavior tab's
                            // controls are filled from the saved rows. This happens even when the
                            // SMTP rows were left unchanged above.
                            cmbSendInactive.SelectedItem = ConfigData.Find("SendInactivityNotifications").Value;
                            cmbSendSubNote.SelectedItem = ConfigData.Find("SendSubscriptionNotifications").Value;
                            cmbMaintenanceNote.SelectedItem = ConfigData.Find("SendMaintenanceNotifications").Value;
                            txtAddressListen.Text = ConfigData.Find("Addresses").Value; ;
                            txtInboundRetention.Text = ConfigData.Find("InboundSettings").Value;
                        }

                    }
                    catch (Exception ex)
                    {
                        // The message is kept in exMessage and logged with a UTC time; control
                        // then continues with the SQLite block.
                        this.exMessage = ex.Message;
                        Log($"ByPassPage3_Click function: {exMessage} {Extensions.ToStringSafe(DateTime.UtcNow)}");
                        MessageBox.Show(ex.Message);
                    }


                });


                // The SQLite block has no catch of its own, so an exception here ends the handler
                // before the tab change below.
                Database.UsingProvider("SQLite", () =>
                {
                    Database.DefaultProvider.ConnectionString = "Data Source=" + sqlitePath;

                    EnterpriseSetup setup = EnterpriseSetup.Find("SMTPPort");
                    setup.Value = txtPort.Text;
                    setup.Save();

                    // Stored in SQLite as typed; no encryption is applied on this path.
                    string encryppass = txtPassword.Text;
                    setup = EnterpriseSetup.Find("SMTPPassword");
                    setup.Value = encryppass;
                    setup.Save();

                    setup = EnterpriseSetup.Find("SMTPUser");
                    setup.Value = txtUser.Text;
                    setup.Save();

                    // Key names differ between the stores: the host goes to SMTPHost here but to
                    // SMTP in ConfigData. The from address goes to SMTPFriendlyEmail, and the
                    // friendly name goes to SMTPFROMNAME.
                    setup = EnterpriseSetup.Find("SMTPHost");
                    setup.Value = txtSMTPHost.Text;
                    setup.Save();

                    setup = EnterpriseSetup.Find("SMTPFriendlyEmail");
                    setup.Value = txtFEmailAddy.Text;
                    setup.Save();

                    setup = EnterpriseSetup.Find("SMTPFROMNAME");
                    setup.Value = txtFName.Text;
                    setup.Save();

                    setup = EnterpriseSetup.Find("SMTPReturnPath");
                    setup.Value = txtReturnPath.Text;
                    setup.Save();

                    setup = EnterpriseSetup.Find("SMTPUseSSL");
                    // With no selection the value is "1", while the SQL Server block above throws
                    // in that case. Otherwise a selection whose ToBool is true gives "1": "False"
                    // gives "0".
                    setup.Value = cmbxUseSSL.SelectedItem == null || cmbxUseSSL.SelectedItem.ToString().ToBool() ? "1" : "0";
                    setup.Save();

                    setup = EnterpriseSetup.Find("AddedSMTP");
                    setup.Value = "true";
                    setup.Save();
                });

                // Reached only when the popup returned true; declining leaves the wizard on the
                // SMTP tab.
                DBConnectionTab.SelectedTab = tbEmailGatewayBehavior;
            }


        }

        private void ByPassPage4_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbFirewallRules;
        }

        private void ByPassPage5_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbStartEnterpriseService;
        }

        private void CreateSrvbtn_Click(object sender, EventArgs e)
        {

            try
            {
                LoadingGif7.Visible = true;
                bool gatewayServisExist = false;
                // Reads PROCESSOR_ARCHITECTURE from the machine environment, so a value such as
                // "AMD64" selects ProgramFiles(x86). If the variable is missing, Contains throws
                // and the outer catch reports the failure.
                pathfor32or64 = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine).Contains("64") ? Environment.GetEnvironmentVariable("ProgramFiles(x86)") : Environment.GetEnvironmentVariable("ProgramFiles");
                string destination = pathfor32or64;


                // Unintall old version
                ServiceController sc = null;

                // Each older service name is handled in turn: it is stopped if running, waited on
                // for up to 45 seconds, disposed, then removed through the uninstall batch file.
                if (DoesServiceExist("Wireless Gateway Server", System.Environment.MachineName))
                {
                    sc = new ServiceController("Wireless Gateway Server");

                    if (sc.Status == ServiceControllerStatus.Running)
                    {
                        sc.Stop();

                        TimeSpan timeout = new TimeSpan(0, 0, 45);
                        // If the service has not stopped within 45 seconds, WaitForStatus throws,
                        // and the outer catch skips the whole install.
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }

                    // The controller handle is released before the batch file removes the service.
                    sc.Dispose();

                    CreateService.UnInstall("Wireless Gateway Server", "UnInstallService.bat", Directorys + "\\ConfigData\\Batch\\");

                    Log("Successfully uninstalled gateway service (Wireless Gateway Server)" + Extensions.ToStringSafe(DateTime.UtcNow));
                }

                // Do Uninstall of service
                if (DoesServiceExist("Enterprise Wireless Gateway Server", System.Environment.MachineName))
                {
                    sc = new ServiceController("Enterprise Wireless Gateway Server");

                    if (sc.Status == ServiceControllerStatus.Running)
                    {
                        sc.Stop();

                        TimeSpan timeout = new TimeSpan(0, 0, 45);
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }

                    sc.Dispose();

                    CreateService.UnInstall("Enterprise Wireless Gateway Server", "UnInstallService.bat", Directorys + "\\ConfigData\\Batch\\");

                    Log("Successfully uninstalled gateway service (Enterprise Wireless Gateway Server)" + Extensions.ToStringSafe(DateTime.UtcNow));
                }

                // Create the new installation
                ZipArchiveExtensions.ExtractToDirectory(Directorys + "\\ConfigData\\WebSite\\Enterprise Server.zip", destination, true);

                // The WebService flag is set right after extraction and before the service
                // install, so it stays "true" even if the install then fails.
                Database.UsingProvider("SQLite", () =>
                {
                    Database.DefaultProvider.ConnectionString = "Data Source=" + sqlitePath;

                    EnterpriseSetup setup = EnterpriseSetup.Find("WebService");
                    setup.Value = "true";
                    setup.Save();
                });


                Log("Successfully unzipped gateway service " + Extensions.ToStringSafe(DateTime.UtcNow));

                // The executable path expects the archive to extract into an "Enterprise Server"
                // folder under the Program Files folder chosen above.
                CreateService.Install(destination + "\\Enterprise Server\\WirelessGatewayServer.exe", "Enterprise Wireless Gateway Server", "InstallService.bat", Directorys + "\\ConfigData\\Batch\\");

                // Success is judged by whether the service now exists, not by anything Install
                // returns.
                gatewayServisExist = DoesServiceExist("Enterprise Wireless Gateway Server", System.Environment.MachineName);

                // On failure the create button is re-enabled for another try; on success it is
                // disabled and Next is enabled instead.
                if (!gatewayServisExist)
                {
                    LoadingGif7.Visible = false;
                    CreateSrvbtn.Enabled = true;

                    lblGatewayService.Text = "Enterprise Wireless Gateway Service failed to be created";
                    lblGatewayService.Visible = true;
                    MessageBox.Show("Failed to create Gateway Service on " + System.Environment.MachineName + ". ");
                    Log("Failed to install gateway service " + Extensions.ToStringSafe(DateTime.UtcNow));
                }
                else
                {
                    LoadingGif7.Visible = false;
                    CreateSrvNextbtn.Enabled = true;

                    lblGatewayService.Text = "Enterprise Wireless Gateway Service created successfully";
                    lblGatewayService.Visible = true;
                    CreateSrvbtn.Enabled = false;
                    Log("Successfully installed gateway service on " + System.Environment.MachineName + ". " + Extensions.ToStringSafe(DateTime.UtcNow));
                }
            }
            catch
            {
                // This path hides the loading image but leaves both buttons as they were.
                Log("Failed to install gateway service " + Extensions.ToStringSafe(DateTime.UtcNow));
                MessageBox.Show("Failed to create Gateway Service on " + System.Environment.MachineName + ". ");
                LoadingGif7.Visible = false;
            }
        }


        /// <summary>
        /// Matches on ServiceName with an exact, case-sensitive comparison and not on the display
        /// name. Any failure, such as an unreachable machine, is logged and returns false, so it
        /// looks the same as a missing service.
        /// </summary>
        private bool DoesServiceExist(string serviceName, string machineName)
        {
            try
            {
                var services = ServiceController.GetServices(machineName);
                var service = services.FirstOrDefault(s => s.ServiceName == serviceName);
                return (service != null);
            }
            catch
            {
                Log("Failed to check for service " + Extensions.ToStringSafe(DateTime.UtcNow));
            }
            return false;
        }

        private void CreateSrvNextbtn_Click(object sender, EventArgs e)
        {

            lblGatewayService.Visible = false;
            DBConnectionTab.SelectedTab = tbWebSiteInfo;
        }

        private void CreateSrvByPassbtn_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbWebSiteInfo;

        }

        private void button1_Click(object sender, EventArgs e) //test connection and load database         
        {
            LoadingGif2.Visible = true;
            string dbName = txtbxDBName.Text;
            // ConnectionStr is a form field, so the worker thread below reads whatever value it
            // holds when TestConnection runs.
            ConnectionStr = string.Format("Server={0};Database={1};Uid={2};Pwd={3};", txtbxServerName.Text, dbName, txtbxUserName.Text, txtbxPassword.Text);

            // The test runs on a separate foreground thread with en-US culture; being foreground,
            // it keeps the process alive until it returns.
            Thread _Thread = new Thread(delegate ()
            {
                TestConnection(ConnectionStr);
            })
            { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") };
            _Thread.Start();
        }


        private void button3_Click(object sender, EventArgs e) //Build Database
        {
            LoadingGif2.Visible = true;

            // For an update, TestConnection runs synchronously on the UI thread, then the assembly
            // version is recorded as FinalDBVersion in SQLite. Any other installation type builds
            // the database on a worker thread.
            if (_InstallationType == "Update")
            {
                try
                {
                    ConnectionStr = string.Format("Server={0};Database={1};Uid={2};Pwd={3};", txtbxServerName.Text, txtbxDBName.Text, txtbxUserName.Text, txtbxPassword.Text);
                    TestConnection(ConnectionStr);
                    Database.UsingProvider("SQLite", () =>
                    {
                        Database.DefaultProvider.ConnectionString = "Data Source=" + sqlitePath;

                        EnterpriseSetup ados = EnterpriseSetup.Find("FinalDBVersion");
                        ados.Value = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        ados.Save();
                    });
                    LoadingGif2.Visible = false;
                    fillDataBaseButton.Enabled = false;
                    btnTestAndCreateDB.Enabled = true;
                }

                catch (Exception ex)
                {
                    LoadingGif2.Visible = false;
                    label47.Text = "Failed to update database.";
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                Thread _Thread = new Thread(delegate ()
                {

                    // The placeholders are reordered ({3} is the database name, {1} the user, {2}
                    // the password), giving the same string as the other handlers.
                    ConnectionStr = string.Format("Server={0};Database={3};Uid={1};Pwd={2};", txtbxServerName.Text, txtbxUserName.Text, txtbxPassword.Text, txtbxDBName.Text);

                    try
                    {
                        // The script folder is Directorys plus the "CreatePath" entry of
                        // themeDict; a missing key throws and is reported by the catch.
                        RunScriptFromFolder(ConnectionStr, Directorys + themeDict["CreatePath"]);
                        // Controls are touched only through Invoke, since this code runs on the
                        // worker thread; while the form's handle exists, InvokeRequired is true
                        // here.
                        if (InvokeRequired)
                        {
                            this.Invoke(new Action(() =>
                            {
                                btnTestAndCreateDB.Enabled = true;
                                fillDataBaseButton.Visible = false;
                                LoadingGif2.Visible = false;

                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A login failure is recognised by a lowercase substring of the message
                        // and gets a retry hint instead of the raw text.
                        if (ex.Message.ToLower().Contains("the login failed"))
                            MessageBox.Show("Database connection failed. If this is a new database it may not be ready to except new connections. Please try again.");
                        else
                            MessageBox.Show(ex.Message);
                        if (InvokeRequired)
                        {
                            this.Invoke(new Action(() => this.LoadingGif2.Visible = false));
                        }
                    }
                })
                { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") };
                _Thread.Start();
            }
        }

        private void Renew_Activation_Key_Click(object sender, EventArgs e)
        {
            // Does the same work as byPassPage2_Click: writes both config files from the stored
            // fields, then opens the SMTP tab.
            CreateWebConf(DBConnection, server, databaseName, userName, password);
            CreateServiceConf(DBConnection, server, databaseName, userName, password);
            DBConnectionTab.SelectedTab = tbSMTP;
        }

        private void btn_backtbAckKey_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbActKey;
        }

        private void btn_BackTotbWebSiteInfo_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbWebSiteInfo;
        }

        private void btn_BackTotbFirewall_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbFirewallRules;
        }

        private void btn_BackTotbActKey_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbActKey;
        }

        private void btn_backtbServInstaller_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = ServInstaller;
        }

        private void btn_ToFirewall_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbFirewallRules;
        }

        private void btn_ToServerTest_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbStartEnterpriseService;
        }

        private void linkLabelInstallGuide_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // PROCESSOR_ARCHITEW6432 is set only for a 32-bit process on 64-bit Windows, so this
            // detects the platform differently from CreateSrvbtn_Click.
            pathfor32or64 = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")) ? Environment.GetEnvironmentVariable("ProgramFiles(x86)") : Environment.GetEnvironmentVariable("ProgramFiles");
            string fileName, dir, fullFilePath;
            fileName = "Enterprise Installation Guide.pdf";
            dir = pathfor32or64 + "/Enterprise Configuration Utility/ConfigData/UserGuides/";
            fullFilePath = Path.Combine(dir, fileName);

            try
            {
                 System.Diagnostics.Process.Start(fullFilePath);
            }
            catch
            {
                // Falls back to a second file name without an extension; if that also fails, the
                // exception leaves the handler.
                fileName = "Dalneto 900MHz Enterprise Software Guide";
                fullFilePath = Path.Combine(dir, fileName);
                System.Diagnostics.Process.Start(fullFilePath);
            }
        }

        private void btnGetStarted_Click(object sender, EventArgs e)
        {
            // arePreReqsMet is called on every click. Only a machine that passes it and is not in
            // Repair mode goes to the activation key tab; otherwise the wizard jumps to the
            // service installer with the back button hidden.
            if (arePreReqsMet() && _InstallationType != "Repair")
                DBConnectionTab.SelectedTab = tbActKey;
            else
            {
                DBConnectionTab.SelectedTab = ServInstaller;
                btn_BackTotbActKey.Visible = false;
            }
        }

        private void btnUpdateKey_Click(object sender, EventArgs e)
        {
            // Switching _InstallationType to "UpdateKey" and relabelling the button to "Close"
            // turns the key page into a stand-alone step.
            _InstallationType = "UpdateKey";
            DBConnectionTab.SelectedTab = tbActKey;
            btnAfterKey.Text = "Close";
        }

        private void btnValidationCheck_Click(object sender, EventArgs e)
        {
            // The result is kept in validationCheck for cbSQL_CheckedChanged, which enables Get
            // Started only when both are true.
            validationCheck = arePreReqsMet();
            if (validationCheck)
            {
                pnlPreReq.Visible = false;
            }
        }

        private void cbSQL_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the box before validation passes turns the label green but leaves Get
            // Started as it was; unchecking always disables it.
            if (validationCheck && cbSQL.Checked)
            {
                this.lblSQL.ForeColor = Color.ForestGreen;
                btnGetStarted.Enabled = true;
            }
            else if (cbSQL.Checked)
            {
                this.lblSQL.ForeColor = Color.ForestGreen;
            }
            else
            {
                this.lblSQL.ForeColor = Color.Black;
                btnGetStarted.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created components and is disposed only on an explicit
            // Dispose, not from the finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }

}
