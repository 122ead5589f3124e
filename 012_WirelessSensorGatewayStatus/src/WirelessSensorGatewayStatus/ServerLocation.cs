/*
 * A small form that points the gateway at a server host and port. On save it fills empty fields
 * from the DefaultServerHost and DefaultServerPort app settings, checks that the port is a number,
 * and then does a TCP handshake with the server in SendMessage. Only if the server echoes the
 * gateway ID does it pack a 131-byte settings request, hand it to the owning GatewayStatus window
 * and close itself. The two links only refill the text boxes.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WirelessSensorGatewayAPI;

namespace WirelessSensorGatewayStatus
{
    public partial class ServerLocation : Form
    {
        #region [ Members ]

        /// <summary>
        /// The owning status window: it gives this form its screen position on load and receives
        /// the settings request on save.
        /// </summary>
        private GatewayStatus _StatusWindow;

        #endregion

        #region [ Constructors ]

        public ServerLocation(GatewayStatus statusWindow)
        {
            InitializeComponent();
            _StatusWindow = statusWindow;
        }

        #endregion
 
        // This event is called when the window is loaded.
        private void ServerLocation_Load(object sender, EventArgs e)
        {
            // Opens the form over the status window's top-left corner.
            this.Top = _StatusWindow.Top;
            this.Left = _StatusWindow.Left;
        }

        // This event is called when the save button is clicked.
        private void btnSaveServerSettings_Click(object sender, EventArgs e)
        {
            // Request layout: byte 0 is the command 100, bytes 1-2 hold the port as a ushort in
            // machine byte order (3000 becomes B8 0B on little-endian hardware), and the ParseIP
            // bytes follow from byte 3. Unused bytes stay zero.
            byte[] data = new byte[131];
            string serverAddress = txtServerAddress.Text;
            int port = -1;

            try
            {
                // Ensure that if the user has not set the values, we pick up the defaults from the configuration.
                if (string.IsNullOrEmpty(serverAddress))
                {
                    // Both the text box and the local variable are set, so the user sees the value
                    // that is actually sent.
                    txtServerAddress.Text = System.Configuration.ConfigurationManager.AppSettings["DefaultServerHost"];
                    serverAddress = System.Configuration.ConfigurationManager.AppSettings["DefaultServerHost"];
                }

                if (string.IsNullOrEmpty(txtServerPort.Text))
                    txtServerPort.Text = System.Configuration.ConfigurationManager.AppSettings["DefaultServerPort"];

                // Any integer passes this check. A port outside 0-65535 is rejected later by the
                // IPEndPoint in SendMessage, which then returns false.
                if (!int.TryParse(txtServerPort.Text, out port))
                {
                    MessageBox.Show("Port must be a number!");
                    return;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Invalid Settings!");
                return;
            }

            // Mapping to a dotted quad makes ParseIP send four octets instead of the name as text.
            if (serverAddress.ToLower() == "localhost") serverAddress = "127.0.0.1";

            try
            {
                // The server must acknowledge the gateway ID before anything goes to the gateway.
                // False means no connection or a mismatched reply. An exception means the write
                // failed or the ID did not fit a uint.
                if (!SendMessage(GatewayStatus.GatewayID, serverAddress, port))
                {
                    MessageBox.Show("SendMessage() was not a Success!");
                    return;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Invalid or no response from server!");
                return;
            }

            data[0] = 100;
            Array.Copy(BitConverter.GetBytes((ushort)port), 0, data, 1, 2);
            byte[] temp = ParseIP(serverAddress);
            Array.Copy(temp, 0, data, 3, temp.Length);

            _StatusWindow.SendRequestToGateway(data);
            // Close is queued back onto the UI thread through BeginInvoke, so it runs after this
            // handler has returned.
            new Thread(() =>
                {
                    this.BeginInvoke(new Action(() =>
                        {
                            this.Close();
                        }));
                }).Start();
        }

        private byte[] ParseIP(string hostAddress)
        {
            byte[] result;

            if (!string.IsNullOrEmpty(hostAddress))
            {
                string[] temp;
                bool parsed = false;

                result = null;
                temp = hostAddress.Split(new char[] { '.' });

                if (temp.Length == 4)
                {
                    try
                    {
                        result = new byte[] { Convert.ToByte(Convert.ToInt32(temp[0])),  //This is the same as Convert.ToByte(temp[0]) and should handle 
                                      Convert.ToByte(Convert.ToInt32(temp[1])),  //conversion correctly
                                      Convert.ToByte(Convert.ToInt32(temp[2])),
                                      Convert.ToByte(Convert.ToInt32(temp[3])),
                                      Convert.ToByte(0)};
                        parsed = true;
                    }
                    catch
                    {
                    }
                }

                if (!parsed)
                    result = NullTermString(hostAddress);
            }
            else
            {
                result = new byte[] { 255,
                            255,
                            255,
                            255,
                            Convert.ToByte(0)};
            }

            return result;
        }

        /// <summary>
        /// The extra last byte stays zero from the array allocation and ends the string. Non-ASCII
        /// characters become '?' under the ASCII encoding.
        /// </summary>
        private byte[] NullTermString(string str)
        {
            byte[] temp = Encoding.ASCII.GetBytes(str);
            byte[] data = new byte[temp.Length + 1];
            Array.Copy(temp, 0, data, 0, temp.Length);
            return data;
        }

        private bool SendMessage(long gatewayID, string host, int port)
        {
            // The 16-byte header holds the gateway ID as a uint32 at offset 0 and zero at 4, then
            // the ushorts 2 at 8, 0 at 10, 3 at 12 and 0 at 14, all in machine byte order.
            byte[] data = new byte[16];
            TcpClient authClient;
            NetworkStream stream;
            byte[] buffer;
            int bytesRead;
            IPEndPoint endpoint;

            Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gatewayID)), 0, data, 0, 4);
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(0)), 0, data, 4, 4);
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(2)), 0, data, 8, 2);
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(0)), 0, data, 10, 2);
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(3)), 0, data, 12, 2);
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(0)), 0, data, 14, 2);

            authClient = new TcpClient();
            authClient.ReceiveBufferSize = 1452;

            try
            {
                // Only an IPv4 address of the host is used. If it has none, FirstOrDefault yields
                // null, the IPEndPoint constructor throws, and like any connect failure this
                // returns false.
                endpoint = new IPEndPoint(Dns.GetHostAddresses(host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork), port);
                authClient.Connect(endpoint);
            }
            catch (Exception) { authClient.Close(); return false; }

            try
            {
                stream = authClient.GetStream();
                stream.ReadTimeout = 10000;

                stream.Write(data, 0, data.Length);
                stream.Flush();
            }
            catch
            {
                authClient.Close();
                throw;
            }

            buffer = new byte[4096];

            bytesRead = 0;

            // One read with the 10-second timeout. A timeout or error leaves bytesRead at 0, so
            // the method returns false.
            try
            {
                bytesRead = stream.Read(buffer, 0, 4096);
            }
            catch { }

            authClient.Close();

            if (bytesRead > 0)
            {
                byte[] response = new byte[bytesRead];
                Array.Copy(buffer, response, bytesRead);

                long gid = BitConverter.ToUInt32(buffer, 0);
                long timeStamp = BitConverter.ToUInt32(buffer, 4);
                int action = BitConverter.ToUInt16(buffer, 8);
                long length = BitConverter.ToUInt32(buffer, 10);
                int version = BitConverter.ToUInt16(buffer, 14);
                int result = BitConverter.ToUInt16(buffer, 16);

                // Success needs the echoed gateway ID and an action value of 2 at offset 8, the
                // same field the request set to 2.
                if (gid == gatewayID && action == 2)
                    return true;
            }

            return false;
        }

        // Called when the default link is clicked.
        private void lnkDefaults_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Refills both fields from app settings without saving; the user still has to press
            // Save.
            txtServerAddress.Text = System.Configuration.ConfigurationManager.AppSettings["DefaultServerHost"];
            txtServerPort.Text = System.Configuration.ConfigurationManager.AppSettings["DefaultServerPort"];
        }

        // Called when the local link is clicked.
        private void lnkLocal_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The save handler maps localhost to 127.0.0.1. The port is the configured default.
            txtServerAddress.Text = "localhost";
            txtServerPort.Text = System.Configuration.ConfigurationManager.AppSettings["DefaultServerPort"];
        }
    }
}
