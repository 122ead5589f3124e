/*
 * Drives the setup wizard through WizardRunner, one test per part of the setup, and checks the
 * effects outside the form. These are the settings kept by the wizard, an IIS site configuration,
 * a SQL Server database, an SMTP conversation, the firewall's open ports and a gateway server's
 * request. Each test fills text boxes, clicks a button on a named tab page, then waits on a
 * control or a dialog, and the failure messages show the wizard's own status label. Remote peers
 * are small loopback listeners on OS-chosen ports, served on background threads and stopped in
 * finally. The SetupWizard collection keeps xUnit from running these tests in parallel with one
 * another.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EllaTix;
using Microsoft.Web.Administration;
using Xunit;

namespace Tests.SetupWizard
{
    /// <summary>
    /// The setup wizard's steps, each through its own buttons. Runs under Xvfb (xvfb-run dotnet test).
    /// </summary>
    [Collection("SetupWizard")]
    public class SetupWizardTests
    {
        [Fact]
        public void StartCreatesTheSettingsDatabaseAndChecksThePrerequisites()
        {
            using (WizardRunner wizard = new WizardRunner())
            {
                // The wizard must have created its settings database in its folder at start and
                // recorded that path as sqliteLogAndDBPath.
                string db = Path.Combine(wizard.Folder, "EnterpriseSetup.sqlite");
                Assert.True(File.Exists(db));
                Assert.Equal(db, wizard.Setting("sqliteLogAndDBPath"));

                // No IIS, no Windows here: the prerequisites are not met, so the installation cannot start.
                wizard.Click("tbWelcome", "btnValidationCheck");
                // With cbSQL checked, the outcome rests on the other prerequisites: IIS must show
                // red, the prerequisite panel stay visible and Get Started stay disabled.
                wizard.Do(() => wizard.Control<CheckBox>("cbSQL").Checked = true);
                Assert.Equal(Color.Red, wizard.Control<Label>("lblIIS").ForeColor);
                Assert.True(wizard.Control<Panel>("pnlPreReq").Visible);
                Assert.False(wizard.Control<Button>("btnGetStarted").Enabled);
                // nor can a page be opened by its tab header
                wizard.Do(() => Assert.True(wizard.Control<TabControl>("DBConnectionTab").GetTabRect(1).Width <= 0));
            }
        }

        [Fact]
        public void ActivationIsRefusedOnlineAndManually()
        {
            // The activation service runs in this process on a free port; finally closes it even
            // if the wizard fails.
            int port = WizardRunner.FreePort();
            HttpListener service = ActivationService.Program.Start(port);
            try
            {
                using (WizardRunner wizard = new WizardRunner())
                {
                    // The Retrievekey entry of themeDict is pointed at the local service, so the
                    // online check asks it, with the key appended to the URL.
                    wizard.Field<System.Collections.Generic.Dictionary<string, string>>("themeDict")["Retrievekey"] = "http://127.0.0.1:" + port + "/RetrieveKey?key=";
                    wizard.SetText("txtActKey", "ABCD-1234");
                    wizard.Click("tbActKey", "button2");
                    // On timeout, the assert message shows the label's actual text.
                    Assert.True(wizard.WaitFor(() => wizard.Text("lblActText").StartsWith("Incorrect activation key")), wizard.Text("lblActText"));
                    Assert.True(wizard.Control<Button>("button2").Visible);   // an accepted key hides it

                    // A manual key made for another machine gives no program level and writes no key file.
                    string key = Convert.ToBase64String(Encoding.UTF8.GetBytes("EnterpriseBasic|ANOTHER-MACHINE"));
                    string keycode;
                    // ProgramLevel is called directly on the form with that Base64 key; NKR is
                    // expected, and no .ky file may appear anywhere under the wizard's folder.
                    Assert.Equal(pribeDor.eProgramLevel.NKR, wizard.Form.ProgramLevel(key, out keycode));
                    Assert.Empty(Directory.GetFiles(wizard.Folder, "*.ky", SearchOption.AllDirectories));
                }
            }
            finally
            {
                service.Close();
            }
        }

        [Fact]
        public void WebSiteBindingIsAddedToTheSite()
        {
            // Each run works on its own copy of applicationHost.config from the test output, named
            // by a new GUID.
            string config = Path.Combine(Path.GetTempPath(), "applicationHost-" + Guid.NewGuid().ToString("N") + ".config");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applicationHost.config"), config);
            // The variable, set for this process only, names the copy; finally clears it and
            // deletes the copy, so later tests see neither.
            Environment.SetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG", config);
            try
            {
                using (WizardRunner wizard = new WizardRunner())
                {
                    wizard.SetText("txtWebsitePhysicalPath", wizard.Folder);
                    wizard.SetText("IISConfig_HostName_TextBox", "sensors.example");
                    wizard.SetText("txtWebSitePort", "8088");
                    // Index 0 of the IP list is expected to produce the "*" address in the binding
                    // checked below.
                    wizard.Do(() => wizard.Control<ComboBox>("cmboWebSiteIpAddress").SelectedIndex = 0);
                    wizard.Click("tbWebSiteInfo", "btnWebSiteSave");
                    // The test waits for btnAfterWebSiteDone to be enabled; on timeout, label41's
                    // text becomes the failure message.
                    Assert.True(wizard.WaitFor(() => wizard.Control<Button>("btnAfterWebSiteDone").Enabled), wizard.Text("label41"));

                    // IIS binding information reads IP:port:host, so "*:8088:sensors.example" is
                    // any address, port 8088 and host sensors.example on the site named
                    // Enterprise.
                    Assert.Contains(new ServerManager().Sites["Enterprise"].Bindings, b => b.Protocol == "http" && b.BindingInformation == "*:8088:sensors.example");
                    Assert.Equal("8088", wizard.Setting("WebSitePort"));
                    Assert.Equal(wizard.Folder, wizard.Setting("WebSitePhysicalPath"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG", null);
                File.Delete(config);
            }
        }

        /// <summary>
        /// SQL Server is MariaDB here (stubs/SqlServerOnMariaDb), reached as user enterprise/enterprise on 127.0.0.1 (.ci/run starts it).
        /// </summary>
        [Fact]
        public void DatabaseIsCreatedAndMailAndGatewaySettingsAreSavedInIt()
        {
            DbCommand client = null;
            // Checks the wiring before touching the wizard: commands made for the SqlServer
            // provider must be of the SqlServerOnMariaDb type.
            Database.UsingProvider("SqlServer", () => client = Database.GetDBCommand(string.Empty));
            Assert.True(client is SqlServerOnMariaDb.MariaDbCommand, "EllaTix's SqlServer provider must take the client registered as \"EllaTix.SqlServer\" (the test's App.config)");

            // A random eight-hex-digit suffix keeps runs from sharing a database; finally drops
            // it.
            string dbName = "EnterpriseTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (WizardRunner wizard = new WizardRunner())
            {
                try
                {
                    wizard.SetText("txtbxServerName", "127.0.0.1");
                    wizard.SetText("txtbxDBName", dbName);
                    wizard.SetText("txtbxUserName", "enterprise");
                    wizard.SetText("txtbxPassword", "enterprise");
                    wizard.Click("tbCreateDBConf", "button1");
                    // The test waits for each database step to reveal or enable the next: button1
                    // shows fillDataBaseButton, which enables btnTestAndCreateDB; label47 carries
                    // the wizard's message on timeout.
                    Assert.True(wizard.WaitFor(() => wizard.Control<Button>("fillDataBaseButton").Visible), wizard.Text("label47"));
                    wizard.Click("tbCreateDBConf", "fillDataBaseButton");
                    Assert.True(wizard.WaitFor(() => wizard.Control<Button>("btnTestAndCreateDB").Enabled), wizard.Text("label47"));
                    wizard.Click("tbCreateDBConf", "btnTestAndCreateDB");
                    Assert.Equal(dbName, wizard.Setting("DBName"));

                    wizard.SetText("txtSMTPHost", "mail.example");
                    wizard.SetText("txtPort", "2525");
                    wizard.SetText("txtUser", "mailer");
                    wizard.SetText("txtPassword", "secret");
                    wizard.SetText("txtFEmailAddy", "sensors@example.com");
                    wizard.SetText("txtFName", "Sensors");
                    wizard.SetText("txtReturnPath", "admin@example.com");
                    wizard.Click("tbSMTP", "btnSMTPUpdate");
                    // Saving the SMTP settings must open no dialog and must set AddedSMTP.
                    Assert.Empty(wizard.Dialogs);
                    Assert.Equal("true", wizard.Setting("AddedSMTP"));

                    // A required field left empty: the form's own message, nothing saved.
                    wizard.SetText("txtInboundRetention", "None");
                    // With txtAddressListen empty, btnFinish must show the form's message and
                    // leave btn_ToFirewall disabled; only the second try, with an address, enables
                    // it.
                    wizard.Click("tbEmailGatewayBehavior", "btnFinish");
                    Assert.True(wizard.WaitFor(() => wizard.Dialogs.Contains("Address to Listen on is Required")));
                    Assert.False(wizard.Control<Button>("btn_ToFirewall").Enabled);

                    wizard.SetText("txtAddressListen", "Any:3000");
                    wizard.Click("tbEmailGatewayBehavior", "btnFinish");
                    Assert.True(wizard.WaitFor(() => wizard.Control<Button>("btn_ToFirewall").Enabled));

                    Database.UsingProvider("SqlServer", () =>
                    {
                        // The values are read back from the new database through the same
                        // provider; the SMTP password is stored encrypted and must decrypt to what
                        // was typed.
                        Database.DefaultProvider.ConnectionString = "Server=127.0.0.1;Database=" + dbName + ";Uid=enterprise;Pwd=enterprise;";
                        Assert.Equal("mail.example", Belvador.ConfigData.FindValue("SMTP"));
                        Assert.Equal("Any:3000", Belvador.ConfigData.FindValue("Addresses"));
                        Assert.Equal("True", Belvador.ConfigData.FindValue("SendInactivityNotifications"));
                        Belvador.AccountTheme theme = Belvador.AccountTheme.LoadAll().Single();
                        Assert.Equal(2525, theme.SMTPPort);
                        Assert.Equal("secret", Cryptography.Decrypt(theme.SMTPPassword));
                    });
                }
                finally
                {
                    Database.UsingProvider("SqlServer", () =>
                    {
                        // This connection string names no Database, so the drop runs on a server
                        // connection instead of inside the database being dropped.
                        Database.DefaultProvider.ConnectionString = "Server=127.0.0.1;Uid=enterprise;Pwd=enterprise;";
                        Database.ExecuteNonQuery("DROP DATABASE IF EXISTS [" + dbName + "];");
                    });
                }
            }
        }

        [Fact]
        public void TestMailIsSentThroughTheSmtpServer()
        {
            TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
            smtp.Start();
            string received = null;
            // ServeOneMail answers one client on a background thread; received is read only after
            // Join.
            Thread server = new Thread(() => received = ServeOneMail(smtp)) { IsBackground = true };
            server.Start();
            try
            {
                using (WizardRunner wizard = new WizardRunner())
                {
                    wizard.SetText("txtSMTPHost", "127.0.0.1");
                    wizard.SetText("txtPort", ((IPEndPoint)smtp.LocalEndpoint).Port.ToString());
                    wizard.SetText("txtReturnPath", "admin@example.com");
                    wizard.Click("tbSMTP", "btnTestSmtpServer");
                    // The wizard's note shows the result; its text becomes the failure message on
                    // timeout.
                    Assert.True(wizard.WaitFor(() => wizard.Text("SMTPNote") == "SMTP Test was Successful!"), wizard.Text("SMTPNote"));
                }
                // The join waits, up to 5 s after the wizard is disposed, for the conversation to
                // end with QUIT or a closed connection.
                Assert.True(server.Join(5000));
                // The return path is the test mail's recipient, and the logged message lines must
                // contain "Confirm Return Path".
                Assert.Contains("RCPT TO:<admin@example.com>", received);
                Assert.Contains("Confirm Return Path", received);
            }
            finally
            {
                smtp.Stop();
            }
        }

        [Fact]
        public void FirewallPortIsOpenedTheGatewayServerAnswersAndSetupFinishes()
        {
            TcpListener gatewayServer = new TcpListener(IPAddress.Loopback, 0);
            gatewayServer.Start();
            int port = ((IPEndPoint)gatewayServer.LocalEndpoint).Port;
            // The request is read whole before the server answers with 18 zero bytes, then holds
            // the connection for half a second before closing it.
            byte[] request = new byte[44];
            Thread server = new Thread(() =>
            {
                using (TcpClient client = gatewayServer.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    // Read can return fewer bytes than asked; the loop runs until all 44 are in.
                    for (int read = 0; read < request.Length; )
                        read += stream.Read(request, read, request.Length - read);
                    stream.Write(new byte[18], 0, 18);
                    Thread.Sleep(500);
                }
            }) { IsBackground = true };
            server.Start();
            try
            {
                using (WizardRunner wizard = new WizardRunner())
                {
                    // an empty port is refused, as the firewall refuses it
                    wizard.Click("tbFirewallRules", "BtnFirewallFinish");
                    // The expected text is ArgumentException's message for a parameter named Port;
                    // on timeout, all dialog texts are joined into the failure message.
                    Assert.True(wizard.WaitFor(() => wizard.Dialogs.Contains("The parameter is incorrect." + Environment.NewLine + "Parameter name: Port")), string.Join("|", wizard.Dialogs));
                    // once the dialog is closed the handler ends with the gateway test still closed
                    Assert.True(wizard.WaitFor(() => !wizard.Control<Label>("LoadingGif5").Visible && !wizard.Control<Button>("btnTestGatewayService").Enabled));

                    // This port is also the one the gateway server listens on; the gateway test
                    // below sets only the host.
                    wizard.SetText("txtInboundPort", port.ToString());
                    wizard.Click("tbFirewallRules", "BtnFirewallFinish");
                    Assert.True(wizard.WaitFor(() => !wizard.Control<Label>("LoadingGif5").Visible));
                    // The firewall's ports as the stand-in keeps them (its NetFwTypeLib interfaces are embedded types, not visible here).
                    IEnumerable openPorts = (IEnumerable)typeof(WindowsFirewallStandIn.FwMgr).GetProperty("GloballyOpenPorts").GetValue(new WindowsFirewallStandIn.FwMgr());
                    Assert.Contains(openPorts.Cast<WindowsFirewallStandIn.FWOpenPort>(), p => p.Port == port && p.Enabled);
                    Assert.Equal("true", wizard.Setting("AddedFirewallRules"));

                    wizard.SetText("txtGatewayHost", "127.0.0.1");
                    wizard.Click("tbStartEnterpriseService", "btnTestGatewayService");
                    Assert.True(wizard.WaitFor(() => wizard.Control<Button>("btnFinalPage").Enabled), wizard.Text("label54"));
                    Assert.Contains("Message Received", wizard.Text("label54"));
                    // The first four bytes of the 44-byte request, read as a UInt32, must equal
                    // 3420.
                    Assert.Equal(3420u, BitConverter.ToUInt32(request, 0));

                    wizard.Click("tbStartEnterpriseService", "btnFinalPage");
                    // The final page must mark the setup as completed in the wizard's settings.
                    Assert.Equal("true", wizard.Setting("completed"));
                }
            }
            finally
            {
                gatewayServer.Stop();
            }
        }

        /// <summary>A minimal SMTP server for one mail: returns the conversation it received.</summary>
        static string ServeOneMail(TcpListener listener)
        {
            // Logs every command line and every message line, except the lone "." that ends DATA.
            StringBuilder log = new StringBuilder();
            using (TcpClient client = listener.AcceptTcpClient())
            using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                // Each read waits at most 5 s, so a silent client ends the conversation with an
                // exception instead of holding the thread forever.
                client.ReceiveTimeout = 5000;
                writer.WriteLine("220 localhost ESMTP");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    log.AppendLine(line);
                    // Commands are matched by prefix, case-insensitively; any other command, such
                    // as MAIL FROM or RCPT TO, gets 250 OK.
                    string command = line.ToUpperInvariant();
                    if (command.StartsWith("EHLO") || command.StartsWith("HELO"))
                        writer.WriteLine("250 localhost");
                    else if (command.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        // Message lines are logged up to the lone "." line, exactly as they were
                        // sent.
                        while ((line = reader.ReadLine()) != null && line != ".")
                            log.AppendLine(line);
                        writer.WriteLine("250 OK");
                    }
                    else if (command.StartsWith("QUIT"))
                    {
                        // QUIT ends the conversation; the client is closed and the log returned.
                        writer.WriteLine("221 Bye");
                        break;
                    }
                    else
                        writer.WriteLine("250 OK");
                }
            }
            return log.ToString();
        }
    }
}
