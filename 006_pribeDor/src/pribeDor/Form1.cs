/*
 * Drives the later pages of a tabbed setup wizard: online or offline key activation, IIS site
 * binding, SMTP settings, email-gateway behavior, a firewall rule, a gateway service test and
 * completion. Each settings page rebuilds a SQL Server connection string from the database tab's
 * text boxes, writes ConfigData or AccountTheme records, and then sets a progress flag such as
 * AddedSMTP in the local SQLite EnterpriseSetup store at sqlitePath. Long steps run on background
 * threads with en-US culture and send UI changes back through Invoke, and the next page's button
 * is enabled once a step succeeds. Handlers share state through form fields such as exMessage,
 * inboundPort, activationKey and themeDict. The gateway test restarts Windows services, and for
 * updates the IIS site, then sends a 44-byte binary request over TCP and waits for any reply.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Security.Principal;
using System.DirectoryServices;
using Microsoft.Web.Administration;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Diagnostics;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using EllaTix;

namespace pribeDor
{
    public partial class Form1 : Form
    {
        #region  SMTP Button
        /// <summary>
        /// Saves the SMTP tab to the SQL Server ConfigData table and mirrors it into the account
        /// theme. On success it marks AddedSMTP in SQLite and moves to the gateway behavior tab.
        /// Success is read from the exMessage field, which only the catch below sets.
        /// </summary>
        private void btnSMTPUpdate_Click(object sender, EventArgs e)
        {
            Database.UsingProvider("SqlServer", () =>
            {
                try
                {
                    // The same Server/Database/Uid/Pwd format is built again in btnFinish_Click,
                    // so the database tab's four text boxes must still hold working values when
                    // this page is used.
                    Database.DefaultProvider.ConnectionString = String.Format("Server={0};Database={1};Uid={2};Pwd={3};", txtbxServerName.Text, txtbxDBName.Text, txtbxUserName.Text, txtbxPassword.Text);

                    // All eight keys are looked up before any value is assigned, so a lookup
                    // failure throws before anything is changed.
                    Belvador.ConfigData smtp = Belvador.ConfigData.Find("SMTP");

                    Belvador.ConfigData port = Belvador.ConfigData.Find("SMTPPort");

                    Belvador.ConfigData user = Belvador.ConfigData.Find("SMTPUser");

                    Belvador.ConfigData pass = Belvador.ConfigData.Find("SMTPPassword");

                    Belvador.ConfigData fromDefault = Belvador.ConfigData.Find("SMTPDefaultFrom");

                    Belvador.ConfigData fname = Belvador.ConfigData.Find("SMTPFriendlyName");

                    Belvador.ConfigData ssl = Belvador.ConfigData.Find("SMTPUseSSL");

                    Belvador.ConfigData returnPath = Belvador.ConfigData.Find("SMTPReturnPath");



                    smtp.Value = txtSMTPHost.Text;

                    port.Value = txtPort.Text;

                    user.Value = txtUser.Text;

                    pass.Value = txtPassword.Text;

                    fromDefault.Value = txtFEmailAddy.Text;

                    fname.Value = txtFName.Text;

                    returnPath.Value = txtReturnPath.Text;

                    // SelectedItem must be set; with no selection the ToString call throws, and
                    // the catch below logs the error and shows it.
                    ssl.Value = cmbxUseSSL.SelectedItem.ToString();

                    // Each record is saved on its own, so an exception part way through leaves the
                    // earlier keys written while later ones keep their old values.
                    smtp.Save();

                    port.Save();

                    user.Save();

                    pass.Save();

                    fromDefault.Save();

                    fname.Save();

                    returnPath.Save();

                    ssl.Save();

                    // Theme 1 is created only when the table is empty; otherwise the stored theme
                    // 1 is loaded and updated, so running this step again edits the same row
                    // instead of adding one.
                    Belvador.AccountTheme theme = new Belvador.AccountTheme();
                    theme.AccountID = 1;
                    if (Belvador.AccountTheme.LoadAll().Count > 0)
                    {
                        theme = Belvador.AccountTheme.Load(1);
                    }

                    // A blank IIS host name falls back to the loopback address as the theme
                    // domain.
                    theme.Domain = string.IsNullOrWhiteSpace(IISConfig_HostName_TextBox.Text) ? "127.0.0.1" : IISConfig_HostName_TextBox.Text;
                    theme.Theme = "Default";
                    theme.SMTP = smtp.Value;
                    // Port and SSL are converted from the strings just saved into the theme's
                    // typed fields, so the port text must convert to a number and the SSL item to
                    // a boolean.
                    theme.SMTPPort = port.Value.ToInt();
                    theme.SMTPUser = user.Value;
                    theme.SMTPUseSSL = ssl.Value.ToBool();
                    // ConfigData keeps the password as typed, while the theme receives the output
                    // of Cryptography.Encrypt.
                    theme.SMTPPassword = Cryptography.Encrypt(pass.Value);
                    theme.SMTPFriendlyName = fname.Value;
                    theme.SMTPDefaultFrom = fromDefault.Value;
                    theme.MaxFailedLogins = -1;
                    theme.CurrentEULA = "1.0.1.0";
                    theme.PasswordLifetime = -1;
                    theme.MinPasswordLength = 8;
                    theme.Save();


                    // If the gateway Addresses key already holds a value, the next tab's controls
                    // are filled from the stored settings so a repeat run shows the existing
                    // behavior.
                    if (!string.IsNullOrWhiteSpace(Belvador.ConfigData.Find("Addresses").Value))
                    {
                        cmbSendInactive.SelectedItem = Belvador.ConfigData.Find("SendInactivityNotifications").Value;
                        cmbSendSubNote.SelectedItem = Belvador.ConfigData.Find("SendSubscriptionNotifications").Value;
                        cmbMaintenanceNote.SelectedItem = Belvador.ConfigData.Find("SendMaintenanceNotifications").Value;
                        txtAddressListen.Text = Belvador.ConfigData.Find("Addresses").Value;
                        txtInboundRetention.Text = Belvador.ConfigData.Find("InboundSettings").Value;
                    }
                }
                catch (Exception ex)
                {
                    // Setting exMessage is what stops the SQLite flag and the tab change below;
                    // the field is assigned only here in this handler.
                    exMessage = ex.Message;
                    Log("Failed Adding SMTP Information: " + exMessage + " " + DateTime.UtcNow);
                    MessageBox.Show(ex.Message);
                }
            });
            // This check runs after the SqlServer block returns and reads the shared exMessage
            // field.
            if (string.IsNullOrWhiteSpace(exMessage))
            {
                Database.UsingProvider("SQLite", () =>
                {
                    // The SQLite progress store sits at sqlitePath and is separate from the
                    // product database above.
                    Database.DefaultProvider.ConnectionString = "Data Source=" + sqlitePath;
                    // Sets the AddedSMTP flag in the setup progress store.
                    EnterpriseSetup en = EnterpriseSetup.Find("AddedSMTP");

                    en.Value = "true";

                    en.Save();
                });
                Log("Added SMTP Information Successfully " + DateTime.UtcNow);

                // Moves on to the gateway behavior tab, which the lines above may have prefilled.
                DBConnectionTab.SelectedTab = tbEmailGatewayBehavior;
            }


        }

        #endregion

        #region  Email Gateway Behavior

        /// <summary>
        /// Begin The task to add the behaviors for the Email GateWay
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Every required field is checked before any database work, and each failure is raised
            // as an Exception whose message the catch shows to the user.
            try
            {
                LoadingGif4.Visible = true;
                if (string.IsNullOrWhiteSpace(txtAddressListen.Text))
                    throw new Exception("Address to Listen on is Required");
                if (string.IsNullOrWhiteSpace(txtInboundRetention.Text))
                    throw new Exception("Inbound Packet Retuention is Required");
                // For the three combo boxes an empty selection makes ToString throw, which also
                // ends up in the catch with that error's own message.
                if (string.IsNullOrWhiteSpace(cmbSendInactive.SelectedItem.ToString()))
                    throw new Exception("Send Inactivity is Required");
                if (string.IsNullOrWhiteSpace(cmbSendSubNote.SelectedItem.ToString()))
                    throw new Exception("Send Subscription is Required");
                if (string.IsNullOrWhiteSpace(cmbMaintenanceNote.SelectedItem.ToString()))
                    throw new Exception("Send Maintenance Notifications is Required");

                // Seven gateway keys are written through the same connection string format as the
                // SMTP step.
                Database.UsingProvider("SqlServer", () =>
                {
                    Database.DefaultProvider.ConnectionString = String.Format("Server={0};Database={1};Uid={2};Pwd={3};", txtbxServerName.Text, txtbxDBName.Text, txtbxUserName.Text, txtbxPassword.Text);

                    Belvador.ConfigData _sendAds = Belvador.ConfigData.Find("SendAds");

                    Belvador.ConfigData _setInactive = Belvador.ConfigData.Find("SendInactivityNotifications");

                    Belvador.ConfigData _sendSub = Belvador.ConfigData.Find("SendSubscriptionNotifications");

                    Belvador.ConfigData _changeMaintenence_Note = Belvador.ConfigData.Find("SendMaintenanceNotifications");

                    Belvador.ConfigData _addresses = Belvador.ConfigData.Find("Addresses");

                    Belvador.ConfigData _inbound = Belvador.ConfigData.Find("InboundSettings");

                    Belvador.ConfigData _outbound = Belvador.ConfigData.Find("OutboundSettings");



                    // Ads are always turned off and OutboundSettings is always set to "none"; only
                    // the other five keys come from the form.
                    _sendAds.Value = "False";

                    _setInactive.Value = cmbSendInactive.SelectedItem.ToString();

                    _sendSub.Value = cmbSendSubNote.SelectedItem.ToString();

                    _changeMaintenence_Note.Value = cmbMaintenanceNote.SelectedItem.ToString();

                    _addresses.Value = txtAddressListen.Text;

                    _inbound.Value = txtInboundRetention.Text;

                    _outbound.Value = "none";



                    _sendAds.Save();

                    _setInactive.Save();

                    _sendSub.Save();

                    _changeMaintenence_Note.Save();

                    _addresses.Save();

                    _inbound.Save();

                    _outbound.Save();
                });
                // The success text is set before the SQLite flag is written, so an exception there
                // still leaves "Success" displayed while the catch reports the error.
                label48.Invoke(new Action(() =>
                {
                    label48.Text = "Success";
                    LoadingGif4.Visible = false;
                }));
                Database.UsingProvider("SQLite", () =>
                {
                    Database.DefaultProvider.ConnectionString = "Data Source=" + sqlitePath;
                    // Sets the AddedEmailGatewayBehavior flag in the setup progress store.
                    EnterpriseSetup en = EnterpriseSetup.Find("AddedEmailGatewayBehavior");

                    en.Value = "true";

                    en.Save();
                });
                Log("Added SMTP and Gateway Behavior " + DateTime.UtcNow);

                // Enabling this button is the only path forward to the firewall page shown here.
                btn_ToFirewall.Enabled = true;
            }
            catch (Exception ex)
            {
                Log("Failed Adding SMTP and Gateway Behavior " + ex.Message + " " + DateTime.UtcNow);
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // The loading image is hidden on both success and failure.
                LoadingGif4.Visible = false;
            }

        }

        #endregion
        #region Various Buttons all are basic navigation buttons

        /// <summary>
        /// Goes back to the database configuration tab.
        /// </summary>
        private void btnPage1_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbCreateDBConf;
        }

        /// <summary>
        /// Goes to the SMTP tab.
        /// </summary>
        private void btnPage2_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbSMTP;
        }

        private void btnPage3_Click(object sender, EventArgs e)
        {
        }

        //Test the smtp Server Settings
        private void btnTestSmtpServer_Click(object sender, EventArgs e)
        {
            // The SSL choice is read on the UI thread before the worker starts, while the other
            // fields are read inside the thread.
            SMTPNote.Text = "";
            bool isSSLON = cmbxUseSSL.SelectedItem.ToBool();
            new Thread(() =>
            {
                try
                {
                    // The list holds the recipient twice, a subject, a heading and a body
                    // sentence; Base combines it with themeDict to build the HTML body.
                    List<string> data = new List<string>();
                    data.Add(txtReturnPath.Text);
                    data.Add(txtReturnPath.Text);
                    data.Add("Belvador Enterprise Expiration");
                    data.Add("Confirm Return Path");
                    data.Add("This email confirms the return path set for Enterprise belongs to you and is usable.");

                    using (System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient())
                    {
                        smtp.UseDefaultCredentials = false;
                        // Sends a real message with the entered credentials, from and to the
                        // return path address, so a working return path and login are both tested.
                        smtp.Credentials = new NetworkCredential(txtUser.Text, txtPassword.Text);
                        smtp.Host = txtSMTPHost.Text;
                        // A non-numeric port makes int.Parse throw FormatException, and its
                        // message is shown in SMTPNote.
                        smtp.Port = int.Parse(txtPort.Text);
                        smtp.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                        smtp.EnableSsl = isSSLON;

                        System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage();

                        message.From = new System.Net.Mail.MailAddress(txtReturnPath.Text);
                        message.To.Add(data[0]);
                        message.Subject = "Belvador Enterprise Expiration";
                        message.IsBodyHtml = true;
                        message.Body = Base(themeDict, data).ToString();

                        smtp.Send(message);

                        message.Dispose();
                    }

                    // Success and error text go to SMTPNote through Invoke because this code runs
                    // on a worker thread.
                    LoadingGif2.Invoke(new Action(() => { LoadingGif2.Visible = false; }));
                    SMTPNote.Invoke(new Action(() => { SMTPNote.Text = "SMTP Test was Successful!"; }));

                }
                catch (Exception ex)
                {
                    LoadingGif2.Invoke(new Action(() => { LoadingGif2.Visible = false; }));
                    SMTPNote.Invoke(new Action(() => { SMTPNote.Text = ex.Message; }));
                }
                finally
                {
                    LoadingGif2.Invoke(new Action(() => { LoadingGif2.Visible = false; }));
                }

            }) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") }.Start();
        }
        private void btnBackFirewall_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbEmailGatewayBehavior;
        }
        /// <summary>
        /// Opens the inbound gateway port in the firewall on a worker thread and sets the
        /// AddedFirewallRules flag.
        /// </summary>
        private void BtnFirewallFinish_Click(object sender, EventArgs e)
        {
            LoadingGif5.Visible = true;
            new Thread(() =>
            {
                bool isSuccess = false;
                try
                {
                    // inboundPort is a form field; the gateway test reads it later as the port to
                    // connect to, so this step has to run first.
                    inboundPort = txtInboundPort.Text.ToInt();
                    openFireWallPort(inboundPort);
                    Database.UsingProvider("SQLite", () =>
                    {
                        Database.DefaultProvider.ConnectionString = "Data Source=" + sqlitePath;
                        EnterpriseSetup en = EnterpriseSetup.Find("AddedFirewallRules");

                        en.Value = "true";

                        en.Save();
                    });
                    Log("Created FireWall Rule Successfully " + DateTime.UtcNow);
                    isSuccess = true;
                }
                catch (Exception ex)
                {
                    Log("Failed Creating Firewall Rule " + ex.Message + " " + DateTime.UtcNow);
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    LoadingGif5.Invoke(new Action(() => {
                        LoadingGif5.Visible = false;
                        // The test and next-page buttons are enabled only when the rule was
                        // created and the flag saved.
                        btnTestGatewayService.Enabled = true && isSuccess;
                        btn_ToServerTest.Enabled = isSuccess;
                    }));
                }

            }) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") }.Start();
        }
        /// <summary>
        /// Restarts the gateway service, resolves the gateway host and checks that a TCP request to
        /// it gets a reply before the final page is enabled.
        /// </summary>
        private void btnTestGatewayService_Click(object sender, EventArgs e)
        {
            btnTestGatewayService.Enabled = false;
            LoadingGif6.Visible = true;
            new Thread(() =>
            {
                bool isSuccess = false;
                try
                {

                string host;
                int port;
                long gatewayID;
                IPAddress ip;

                // For an "Update" installation the IIS site and app pool are restarted before the
                // service.
                if (_InstallationType == "Update")
                {
                    RestartWebSite();
                }

                // Throws if a service fails to stop or start, which skips the network test and
                // goes to the catch.
                RunServiceController();

                host = txtGatewayHost.Text;
                // Uses the port stored by BtnFirewallFinish_Click rather than reading a text box.
                port = inboundPort;
                gatewayID = 3420;
                label54.Invoke(new Action(() => { label54.Text += "\r\nResolving Host"; }));

                // Takes the first IPv4 address; if the host has none, ip is null and the next use
                // of ip throws, and the catch below logs and shows that error.
                ip = Dns.GetHostAddresses(host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);


                label54.Invoke(new Action(() => { label54.Text += " - " + ip.ToString(); }));



                IPEndPoint endpoint = new IPEndPoint(ip, port);

                // Version 2 selects the header layout built by FillRequestHeader's else branch.
                TryTCPMessage(endpoint, gatewayID, 2);
                    isSuccess = true;
                }
                catch (Exception ex)
                {
                    Log("Service Test Failed " + ex.Message + " " + DateTime.UtcNow);
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    // The final page button is enabled only when the service restart, resolution
                    // and TCP exchange all succeeded.
                    btnFinalPage.Invoke(new Action(() => {
                        btnFinalPage.Enabled = true && isSuccess;
                        LoadingGif6.Visible = false;
                    }));
                }


            }) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") }.Start();
        }

        /// <summary>
        /// Sets the "completed" flag, shows FormPopup2 modally, and exits the application once it
        /// closes.
        /// </summary>
        private void btnFinalPage_Click(object sender, EventArgs e)
        {
            Database.UsingProvider("SQLite", () =>
            {
                Database.DefaultProvider.ConnectionString = "Data Source=" + sqlitePath;
                EnterpriseSetup en = EnterpriseSetup.Find("completed");

                en.Value = "true";

                en.Save();

                FormPopup2 f = new FormPopup2();
                f.StartPosition = FormStartPosition.CenterParent;
                f.ShowDialog();
            });
            Application.Exit();
        }
        #endregion
        #region Test Gateway Service
        /// <summary>
        /// Test the service connection and queue up a message to get back
        /// </summary>
        /// <param name="serverEndPoint">IP endpoint to send the message</param>
        /// <param name="gatewayID">which Gateway will receive the message</param>
        /// <param name="version">Message header type to use</param>
        private void TryTCPMessage(IPEndPoint serverEndPoint, long gatewayID, int version)
        {
            Byte[] respBuffer;
            int respLen, retries;

            // A failed connect closes the client and throws a plain Exception, so the caller's
            // catch logs and shows "TCP connection failed".
            TcpClient client = new TcpClient();

            try
            {
                client.Connect(serverEndPoint);
                Log("Able to Connect to TCP Client Successful " + DateTime.UtcNow);
            }
            catch (Exception)
            {
                Log("TCP connection failed. Attempt aborted " + DateTime.UtcNow);
                client.Close();
                throw new Exception("TCP connection failed. Attempt aborted.");

            }

            label54.Invoke(new Action(() => { label54.Text += "\r\nTCP Connect Success"; }));


            NetworkStream stream = client.GetStream();


            // A new byte array starts all zero, so bytes 16 to 43 are sent as zeros after the
            // 16-byte header.
            Byte[] data = new Byte[44];
            // Request type 2 with a message count of 0.
            FillRequestHeader(data, version, gatewayID, 2, 0);

            stream.Write(data, 0, data.Length);
            stream.Flush();

            label54.Invoke(new Action(() => { label54.Text += "\r\nMessage sent."; }));


            // Any reply of at least one byte counts as success, and its content is not inspected.
            respBuffer = new Byte[4096];
            respLen = 0;
            // retries-- > 0 runs the loop 20 times with a one-second sleep after each empty poll,
            // so the wait ends after about 20 seconds.
            retries = 20;
            while (retries-- > 0)
            {
                respLen = 0;
                try
                {
                    // DataAvailable is checked before Read so the loop polls instead of blocking
                    // on an idle connection.
                    if (stream.DataAvailable)
                        respLen = stream.Read(respBuffer, 0, 4096);
                }
                catch
                {
                    Log("a socket error has occured " + DateTime.UtcNow);
                    client.Close();
                    throw new Exception("a socket error has occured");

                }

                if (respLen > 0)
                {
                    break;
                }

                // The sleep comes after the break check, so a reply found on the first poll
                // returns at once.
                Thread.Sleep(1000);
            }
            client.Close();

            // The client is already closed here, and respLen keeps the size of the last read.
            if (respLen > 0)
            {
                label54.Invoke(new Action(() => { label54.Text += "\r\nMessage Received"; }));
                Log("Message Received " + DateTime.UtcNow);
            }
            else
            {
                Log("Timeout Occurred " + DateTime.UtcNow);
                throw new Exception("Timeout");

            }


        }
        /// <summary>
        /// Writes the 16-byte request header with BitConverter, so multi-byte fields use the
        /// machine's byte order. Example for version 2, aPNID 3420, request 2, count 0: bytes 0-3
        /// hold 3420 as UInt32, bytes 4-7 are 0, byte 8 is 2, byte 9 is 0, bytes 10-11 hold 50,
        /// bytes 12-13 hold 2 and bytes 14-15 hold 0.
        /// </summary>
        private static void FillRequestHeader(Byte[] buffer, int version, long aPNID, int requestType, int messageCount)
        {
            // Convert.ToUInt32 throws OverflowException for a negative aPNID or one above
            // UInt32.MaxValue.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(aPNID)), 0, buffer, 0, 4);
            // Version 1 repeats the ID in bytes 4-7 and sets byte 8 to 1; every other version sets
            // bytes 4-7 to zero and byte 8 to 2.
            if (version == 1)
            {
                Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(aPNID)), 0, buffer, 4, 4);
                buffer[8] = 1;
            }
            else
            {
                Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(0)), 0, buffer, 4, 4);
                buffer[8] = 2;
                buffer[9] = 0;
            }
            // Bytes 10-11 always hold 50, whatever the version.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(50)), 0, buffer, 10, 2);
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(requestType)), 0, buffer, 12, 2);
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(messageCount)), 0, buffer, 14, 2);
        }
        #endregion
        #region StartIIS globs important
        /// <summary>
        /// Opens IIS
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [STAThread]
        private void btnStartIIS_Click(object sender, EventArgs e)
        {
            try
            {
                // Sysnative lets a 32-bit process on 64-bit Windows reach the 64-bit System32
                // folder where IIS Manager lives.
                Process.Start(@"C:\Windows\Sysnative\inetsrv\InetMgr.exe");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// RunService is to stop and start the Enterprise Gateway Service
        /// </summary>
        private void RunServiceController()
        {
            try
            {
                // The "Wireless Gateway Server" service is only stopped, with up to 45 seconds to
                // reach Stopped, and is left stopped.
                if (DoesServiceExist("Wireless Gateway Server", Environment.MachineName))
                {
                    ServiceController serviceController = new ServiceController("Wireless Gateway Server");
                    if (serviceController.Status == ServiceControllerStatus.Running)
                    {
                        serviceController.Stop();
                        TimeSpan timeout = new TimeSpan(0, 0, 45);
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }
                    serviceController.Dispose();
                }
                // The enterprise service is stopped if running and then started again, with up to
                // 45 seconds for each change; WaitForStatus throws if the time runs out.
                if (DoesServiceExist("Enterprise Wireless Gateway Server", Environment.MachineName))
                {
                    Log("Enterprise Wireless Gateway Server already exists on machine name: " + Environment.MachineName + ". " + DateTime.UtcNow);
                    ServiceController serviceController = new ServiceController("Enterprise Wireless Gateway Server");
                    if (serviceController.Status == ServiceControllerStatus.Running)
                    {
                        serviceController.Stop();
                        TimeSpan timeout = new TimeSpan(0, 0, 45);
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }

                    // After the stop above, this condition holds unless the service is still
                    // running, so the service gets started in both cases.
                    if (serviceController != null && serviceController.Status != ServiceControllerStatus.Running)
                    {
                        serviceController.Start();
                        TimeSpan timeout = new TimeSpan(0, 0, 45);
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout);

                    }
                    serviceController.Dispose();

                }
                label54.Invoke(new Action(() => { label54.Text += "\r\nService is Running"; }));
            }
            catch (Exception e)
            {
                Log("RunServiceController failed " + e.Message + " " + DateTime.UtcNow);
                label54.Invoke(new Action(() => { label54.Text += "\r\nService failed to start"; }));
                // The failure is logged and shown in label54, then thrown again with the same
                // message so callers such as the gateway test stop.
                throw new Exception(e.Message);
            }
        }
        #endregion
        #region Restart Website

        /// <summary>
        /// Restarts the IIS site named themeDict["SiteName"] and its app pool named SiteName +
        /// "_AppPool". Any failure is reduced to a log line asking for a manual restart and is not
        /// thrown.
        /// </summary>
        private void RestartWebSite()
        {
            try
            {
                ServerManager serverManager = new ServerManager();
                //Get AppPool State
                var AppPoolState = serverManager
                  .ApplicationPools[themeDict["SiteName"] + "_AppPool"]
                 .State.ToString();

                // A stopped pool is started after a site stop and start; a running pool is stopped
                // first, together with the site.
                if (AppPoolState == "Stopped")
                {
                    serverManager.Sites[themeDict["SiteName"]].Stop();
                    serverManager.Sites[themeDict["SiteName"]].Start();
                    serverManager.ApplicationPools[themeDict["SiteName"] + "_AppPool"].Start();
                }
                else
                {
                    serverManager.ApplicationPools[themeDict["SiteName"] + "_AppPool"].Stop();
                    serverManager.Sites[themeDict["SiteName"]].Stop();
                    // Keeps re-reading the pool state with no delay until IIS reports Stopped, so
                    // the site and pool start only from a stopped state.
                    while (AppPoolState != "Stopped")
                    {
                        AppPoolState = serverManager.ApplicationPools[themeDict["SiteName"] + "_AppPool"].State.ToString();
                    }
                    serverManager.Sites[themeDict["SiteName"]].Start();
                    serverManager.ApplicationPools[themeDict["SiteName"] + "_AppPool"].Start();
                }
            }
            catch
            {
                Log("Could not restart Enterprise Portal. It will need to be restarted manually.");
            }
        }
        #endregion

        private void button1_Click_1(object sender, EventArgs e)
        {
            Application.Exit();
        }


        /// <summary>
        /// Validates the typed activation key online on a worker thread. The key is passed as the
        /// thread's start argument so the text box is read on the UI thread.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            button2.Enabled = false;
            LoadingGif.Visible = true;
            lblActText.Text = "Validating Activation key";
            new Thread((keys) =>
            {
                string DValue = keys as String;
                string version = "";
                #region Retrieve the version Database
                // Reads FinalDBVersion from EnterpriseSetup.xml under Directorys; if several
                // DefaultValue entries have that name, the last one wins.
                XDocument doc1 = XDocument.Load(Directorys + @"\EnterpriseSetup.xml");
                foreach (XElement descendant in doc1.Descendants("DefaultValue"))
                {
                    if (descendant.Attribute("name").Value == "FinalDBVersion")
                        version = descendant.Attribute("value").Value;
                }
                #endregion

                try
                {
                    //Check if directory exists
                    pathfor32or64 = !string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")) ? System.Environment.GetEnvironmentVariable("ProgramFiles(x86)") : System.Environment.GetEnvironmentVariable("ProgramFiles");

                    // The folder goes under the Program Files path chosen above: ProgramFiles(x86)
                    // when PROCESSOR_ARCHITEW6432 is set (a 32-bit process on 64-bit Windows),
                    // otherwise ProgramFiles.
                    bool exists = System.IO.Directory.Exists(pathfor32or64 + @"/Enterprise Server");

                    if (!exists)
                        System.IO.Directory.CreateDirectory(pathfor32or64 + @"/Enterprise Server");

                    //Get input string
                    string key64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}|{1}|{2}", DValue, Environment.MachineName, version)));

                    // The request is the Retrievekey base URL from themeDict followed by the
                    // Base64 of "key|machine name|version".
                    string url = string.Format(themeDict["Retrievekey"].ToString() + "{0}", key64); ;

                    //Get Activation key with XML from URL
                    XDocument doc;
                    // DTDs are prohibited, so a response that contains one throws while parsing
                    // and the catch shows the generic failure text.
                    using (XmlReader xmlReader = XmlReader.Create(url, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                        doc = XDocument.Load(xmlReader);

                    // Single() throws unless exactly one Result element exists.
                    activationKey = doc.Descendants("Result").Single().Value;


                    // The literal "Activation Failed" is the only rejection result; any other
                    // value is treated as a Base64 key.
                    if (activationKey.Equals("Activation Failed"))
                    {
                        tbActKey.Invoke(new Action(() =>
                        {
                            lblActText.Text = string.Empty;
                            lblActText.Text = string.Format("Incorrect activation key. Try typing it in again.\r\nIf your problem persists please contact support.");
                            button2.Enabled = true;
                            LoadingGif.Visible = false;
                            Log("Activate Enterprise Key Failed at " + DateTime.UtcNow);
                        }));
                    }
                    else
                    {
                        // The decoded result must have at least four pipe-separated parts, read as
                        // product ID, activation key, organization name and tier.
                        string[] keyParts = Encoding.UTF8.GetString(Convert.FromBase64String(activationKey)).Split('|');

                        string pID = "";
                        string actKey = "";
                        tbActKey.Invoke(new Action(() =>
                        {
                            lblActText.Text = string.Empty;
                            LoadingGif.Visible = false;

                            // These indexes run inside Invoke on the UI thread, so a result with
                            // fewer than four parts throws there and not in this thread's catch.
                            pID = keyParts[0];
                            actKey = keyParts[1];
                            string orgName = keyParts[2];
                            string tier = keyParts[3];

                            lblOrgName.Text = orgName;
                            lblTier.Text = tier;
                            btnAfterKey.Visible = true;
                            btnAfterKey.Enabled = true;
                            button2.Visible = false;
                        }));
                    }



                }
                catch (Exception ex)
                {
                    tbActKey.Invoke(new Action(() => { lblActText.Text = string.Empty; lblActText.Text = "Failed Entering Activation Key."; }));
                }

                // For an "UpdateKey" run the site and gateway service are restarted after the
                // activation attempt, whether or not it succeeded.
                if (_InstallationType == "UpdateKey")
                {
                    RestartWebSite();

                    RunServiceController();

                }

            }) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") }.Start(txtActKey.Text);
        }

        private void btnAfterKey_Click(object sender, EventArgs e)
        {
            // An "UpdateKey" run ends here by closing the form instead of continuing to the
            // service installer tab.
            if (_InstallationType == "UpdateKey")
                this.Close();

            DBConnectionTab.SelectedTab = ServInstaller;
        }

        /// <summary>
        /// Returns the program level from a key file or from the manual key manKey. The out key
        /// gets the Base64 text that was read. When neither path gives a valid level, _ProgramLevel
        /// is returned unchanged.
        /// </summary>
        public eProgramLevel ProgramLevel(string manKey, out string key)
        {
            key = string.Empty;
            // Picks the same Program Files folder as button2_Click, where that method creates
            // "Enterprise Server".
            string hostEnv = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))
                ?Environment.GetEnvironmentVariable("ProgramFiles(x86)") : Environment.GetEnvironmentVariable("ProgramFiles");
            // The file name is the machine name in Base64 with the '=' padding removed, plus
            // ".ky"; for a machine named "SRV1" that is "U1JWMQ.ky".
            var files = Directorys + @"\" + Convert.ToBase64String(Encoding.UTF8.GetBytes(Environment.MachineName)).TrimEnd(new[] { '=' }) + ".ky";
            var fileWData = hostEnv + @"\Enterprise Server\" + Convert.ToBase64String(Encoding.UTF8.GetBytes(Environment.MachineName)).TrimEnd(new[] { '=' }) + ".ky";

            // Both copies must exist to use the stored key, which is then read from the Directorys
            // copy.
            if (System.IO.File.Exists(files) && System.IO.File.Exists(fileWData))
            {
                key = System.IO.File.ReadAllText(files);

                var info = Encoding.UTF8.GetString(Convert.FromBase64String(key));
                var fileSplit = info.Split('|');

                eProgramLevel fLvl;
                // A decoded key looks like "level|machine|...": the first field must parse as an
                // eProgramLevel name and the second must equal this machine's name.
                if (fileSplit.Length >= 2 && fileSplit[1] == Environment.MachineName && Enum.TryParse(fileSplit[0], out fLvl))
                {
                    _ProgramLevel = fLvl;
                }

            }
            else
            {
                // Without stored files the manual key must decode to at least two fields;
                // otherwise the index or Base64 conversion throws to the caller.
                var tempData = Encoding.UTF8.GetString(Convert.FromBase64String(manKey));
                var file = tempData.Split('|')[1];

                if (file == Environment.MachineName)
                {
                    // The key file is written to the Program Files folder only when the key names
                    // this machine, and is read back right away.
                    createKeyFile(fileWData, manKey);

                    // createKeyFile writes with WriteLine, so the text ends with a line break,
                    // which Convert.FromBase64String ignores.
                    key = System.IO.File.ReadAllText(fileWData);

                    var info = Encoding.UTF8.GetString(Convert.FromBase64String(key));
                    var fileSplit = info.Split('|');

                    eProgramLevel fLvl;
                    if (fileSplit.Length >= 2 && fileSplit[1] == Environment.MachineName && Enum.TryParse(fileSplit[0], out fLvl))
                    {
                        _ProgramLevel = fLvl;
                    }

                }

            }

            return _ProgramLevel;

        }
        /// <summary>
        /// Replaces any existing file with the key plus a newline and tells the user where it is.
        /// Errors are shown as a message box and not thrown, so ProgramLevel's next read is what
        /// fails if nothing was written.
        /// </summary>
        private static void createKeyFile(string fullFilePath, string arg)
        {
            try
            {
                if (System.IO.File.Exists(fullFilePath))
                    System.IO.File.Delete(fullFilePath);

                StreamWriter sw = System.IO.File.CreateText(fullFilePath);

                sw.WriteLine(arg);
                sw.Close();
                MessageBox.Show("you will need to copy the key and put it in the website directory you create after installation. You will be able to find the key: " + fullFilePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to Save Key File.");
            }
        }
        /// <summary>
        /// Checks the offline key on a worker thread after a fixed six-second pause, then enables
        /// the next button only for a level other than eProgramLevel.NKR.
        /// </summary>
        private void btn3_Click(object sender, EventArgs e)
        {
            try
            {

                string keycode;
                Thread thread = new Thread(() =>
                {

                    tbActKey.Invoke(new Action(() =>
                    {
                        lblActText.Text = string.Empty;
                        LoadingGif.Visible = true;
                        lblActText.Text = " Verifing activation key.";
                    }));

                    Thread.Sleep(6000);

                    if (ProgramLevel(txtManKey.Text, out keycode) != eProgramLevel.NKR)
                    {
                        tbActKey.Invoke(new Action(() =>
                        {
                            // Shows keyCodeOrg and keyCodeTier, which this method and ProgramLevel
                            // do not set.
                            lblOrgName.Text = keyCodeOrg;
                            lblTier.Text = keyCodeTier;
                        }));

                        Thread.Sleep(2000);

                        tbActKey.Invoke(new Action(() =>
                        {
                            btn3.Enabled = false;
                            button2.Enabled = false;
                            LoadingGif.Visible = false;
                            btnAfterKey.Enabled = true;
                        }));
                    }
                    else
                    {
                        tbActKey.Invoke(new Action(() =>
                        {
                            lblActText.Text = string.Empty;
                            lblActText.Text = " Invalid offline activation key.";
                            LoadingGif.Visible = false;
                        }));
                        tbActKey.Invoke(new Action(() =>
                        {
                            btnAfterKey.Enabled = false;
                        }));

                    }


                });
                thread.Start();
            }
            catch (Exception ex)
            {
                btn3.Enabled = true;
                LoadingGif.Visible = false;
                lbWarning.Visible = false;
            }
        }

        /// <summary>
        /// Stores the site path, host name, IP choice and port in EnterpriseSetup, then adds an
        /// HTTP binding to the IIS site named themeDict["SiteName"] and sets folder permissions on
        /// a worker thread.
        /// </summary>
        private void btnWebSiteSave_Click(object sender, EventArgs e)
        {
            try
            {

                LoadingGif1.Visible = true;
                lbWarning.Visible = true;
                label41.Text = "";

                WebsitePhysicalPath = txtWebsitePhysicalPath.Text;
                EnterpriseSetup webSiteSetting = EnterpriseSetup.Find("WebSitePhysicalPath");
                webSiteSetting.Value = WebsitePhysicalPath;
                webSiteSetting.Save();

                strWebsitename = themeDict["SiteName"];

                strhostname = IISConfig_HostName_TextBox.Text;

                webSiteSetting = EnterpriseSetup.Find("WebSiteHostName");
                webSiteSetting.Value = strhostname;
                webSiteSetting.Save();

                // Combo entries are expected as "label - address"; the text after the first '-' is
                // trimmed and used as the IP, and text without a '-' throws when index 1 is read.
                ipString = cmboWebSiteIpAddress.Text.Split('-');

                webSiteSetting = EnterpriseSetup.Find("WebSiteIpAddress");
                // The stored value is the combo's index, not the address text, so it restores a
                // selection by position in the list.
                webSiteSetting.Value = cmboWebSiteIpAddress.SelectedIndex.ToString();
                webSiteSetting.Save();

                stripaddress = ipString[1].Trim();

                webSitePort = txtWebSitePort.Text;
                webSiteSetting = EnterpriseSetup.Find("WebSitePort");
                webSiteSetting.Value = webSitePort;
                webSiteSetting.Save();

                new Thread(() =>
                {
                    ServerManager iisManager = new ServerManager();
                    // IIS binding information has the form "ip:port:host".
                    iisManager.Sites[strWebsitename].Bindings.Add(stripaddress + ":" + webSitePort + ":" + strhostname, "http");
                    iisManager.CommitChanges();

                    // Grants access on the site folder using the password from the IIS
                    // configuration box; this and the binding run on the worker thread, outside
                    // this method's catch.
                    SetUserPermission(WebsitePhysicalPath, IISConfig_Password_TextBox.Text);

                    LoadingGif1.Invoke(new Action(() => LoadingGif1.Visible = false));
                    label41.Invoke(new Action(() => label41.Text = "Site has been successfully added"));

                    // The next button is enabled only after the binding and permissions steps
                    // complete.
                    btnAfterWebSiteDone.Invoke(new Action(() => btnAfterWebSiteDone.Enabled = true));
                }) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") }.Start();


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log("Failed Adding the site to EnterpriseSetup Database " + DateTime.UtcNow);
            }
        }

        private void btnAfterWebSiteDone_Click(object sender, EventArgs e)
        {
            DBConnectionTab.SelectedTab = tbCreateDBConf;
        }

        /// <summary>
        /// Copies the chosen folder into the physical path box; the dialog result is not checked,
        /// so SelectedPath is copied even when the dialog is cancelled.
        /// </summary>
        private void btnPathBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fb = new FolderBrowserDialog();
            fb.ShowDialog();
            fb.ShowNewFolderButton = true;
            txtWebsitePhysicalPath.Text = fb.SelectedPath;
        }
    }
}
