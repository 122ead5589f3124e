/*
 * A Windows Forms dialog that edits a raw configuration page, a byte array given to the
 * constructor, by reading and writing fields at fixed offsets. On Load it decodes the sensor's
 * static IP settings, up to three Wi-Fi access entries, the server address and the server port
 * into the controls. On Save it validates the port and IP text, writes the values back into the
 * same array at the same offsets, and encodes each Wi-Fi entry as a 100-byte block through
 * WiFiAccessConfig. It then sends the page to the owner form as an "FW" command and closes. The
 * security-type and checkbox handlers both fill fields from the page and reshape the layout, so
 * Load calls them directly rather than relying on change events alone.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace WIFI_ConsoleTool
{
    /// <summary>
    /// Save sends the result through Owner cast to WIFI_ConsoleTool, so the dialog must be shown
    /// with such a form as its owner.
    /// </summary>
    public class WIFIConfiguration : System.Windows.Forms.Form
    {

        #region Class Members
        private System.Windows.Forms.Label lbl_ServerAddress;
        private System.Windows.Forms.TextBox txt_ServerAddress;
        private System.Windows.Forms.TextBox txt_ServerPort;
        private System.Windows.Forms.Label lbl_ServerPort;
        private System.Windows.Forms.TextBox txt_SensorIP;
        private System.Windows.Forms.Label lbl_SensorID;
        private System.Windows.Forms.TextBox txt_SubnetMask;
        private System.Windows.Forms.Label lbl_SubnetMask;
        private System.Windows.Forms.TextBox txt_DNSServer;
        private System.Windows.Forms.Label lbl_DNSServer;
        private System.Windows.Forms.TextBox txt_DefaultGateway;
        private System.Windows.Forms.Label lbl_DefaultGateway;
        private System.Windows.Forms.TextBox txt_SSID;
        private System.Windows.Forms.Label lbl_SSID;
        private System.Windows.Forms.Label lbl_SecurityType;
        private System.Windows.Forms.TextBox txt_SecurityKey;
        private System.Windows.Forms.Label lbl_SecurityKey;
        private System.Windows.Forms.GroupBox gb_Server;
        private System.Windows.Forms.GroupBox gb_DHCP;
        private System.Windows.Forms.CheckBox cb_UseDHCP;
        private System.Windows.Forms.Label lbl_UseDHCP;
        private System.Windows.Forms.GroupBox gbWIFI;
        private System.Windows.Forms.Button btn_Save;
        private System.Windows.Forms.ComboBox cb_SecurityType;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.GroupBox WIFI2;
        private System.Windows.Forms.ComboBox cb_SecurityType2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txt_SSID2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txt_SecurityKey2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox WIFI3;
        private System.Windows.Forms.ComboBox cb_SecurityType3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txt_SSID3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txt_SecurityKey3;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// Controls whether the second and third Wi-Fi groups are visible, and on save whether
        /// their entries are written.
        /// </summary>
        private System.Windows.Forms.CheckBox chk_AddtionalWIFINetworks;
        /// <summary>
        /// The full page, addressed by offset throughout. Sensor IP, mask, DNS and gateway sit at
        /// 16, 20, 24 and 28; the port is at 10; the network count is at 45; the server address is
        /// at 64; and the Wi-Fi blocks are at 192, 292 and 392.
        /// </summary>
        private byte[] _ConfigurationPage = null;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Constructor
        public WIFIConfiguration(byte[] configurationPage)
        {
            // The page is stored before the handlers are wired and the combo DataSources are set,
            // because the security-type handlers read _ConfigurationPage when the selection
            // changes.
            _ConfigurationPage = configurationPage;
            InitializeComponent();
            // Distinct keeps one entry per enum value, so SelectedItem can later match the mode
            // byte read from the page.
            cb_SecurityType.DataSource = Enum.GetValues(typeof(Belvador.eWIFI_SecurityMode)).Cast<Belvador.eWIFI_SecurityMode>().Distinct().ToArray();
            cb_SecurityType2.DataSource = Enum.GetValues(typeof(Belvador.eWIFI_SecurityMode)).Cast<Belvador.eWIFI_SecurityMode>().Distinct().ToArray();
            cb_SecurityType3.DataSource = Enum.GetValues(typeof(Belvador.eWIFI_SecurityMode)).Cast<Belvador.eWIFI_SecurityMode>().Distinct().ToArray();
        }
        #endregion

        #region Event Handlers

        private void WIFIConfiguration_Load(object sender, EventArgs e)
        {
            cb_UseDHCP.Checked = "0.0.0.0" == ExtractIP(_ConfigurationPage, 16).ToString();  //IF sensor IP is inside slugs DHCP was used

            // Called directly because assigning false to an already unchecked box raises no
            // CheckedChanged, and the static fields would stay empty.
            cb_UseDHCP_CheckedChanged(this, null);

            // Block 1 begins at 192 and its SSID sits 64 bytes in, so 192 + 64 = 256, for 33
            // bytes. The mode byte at 291 is 192 + 99.
            txt_SSID.Text = new string(Encoding.ASCII.GetChars(_ConfigurationPage, 256, 33)).Replace("\0", "");
            cb_SecurityType.SelectedItem = (Belvador.eWIFI_SecurityMode)_ConfigurationPage[291];

            // Called explicitly so the key box is filled even if setting SelectedItem leaves the
            // index unchanged.
            cb_SecurityType_SelectedIndexChanged(this, null);

            // Block 2 uses the same layout at 292: SSID at 356 and mode at 391.
            txt_SSID2.Text = new string(Encoding.ASCII.GetChars(_ConfigurationPage, 356, 33)).Replace("\0", "");
            cb_SecurityType2.SelectedItem = (Belvador.eWIFI_SecurityMode)_ConfigurationPage[391];

            cb_SecurityType2_SelectedIndexChanged(this, null);

            // Block 3 uses the same layout at 392: SSID at 456 and mode at 491.
            txt_SSID3.Text = new string(Encoding.ASCII.GetChars(_ConfigurationPage, 456, 33)).Replace("\0", "");
            cb_SecurityType3.SelectedItem = (Belvador.eWIFI_SecurityMode)_ConfigurationPage[491];

            cb_SecurityType3_SelectedIndexChanged(this, null);

            // ParseIP stores an IP as four bytes followed by a zero, so a zero at 64 + 4 marks a
            // numeric address. Otherwise up to 128 bytes of NUL-terminated ASCII hold a host name.
            if (_ConfigurationPage[68] == 0) //Host address
                txt_ServerAddress.Text = ExtractIP(_ConfigurationPage, 64);
            else
                txt_ServerAddress.Text = new string(Encoding.ASCII.GetChars(_ConfigurationPage, 64, 128)).Replace("\0", "");

            // Read with BitConverter, as Save writes it with BitConverter.GetBytes, so both sides
            // use the same byte order.
            txt_ServerPort.Text = BitConverter.ToUInt16(_ConfigurationPage, 10).ToString();

            // Checking the box raises CheckedChanged and expands the form. In the other branch the
            // handler is called directly to collapse the layout, because the designer starts the
            // form in its expanded size.
            if (txt_SSID2.Text.Trim().Length > 0)
                chk_AddtionalWIFINetworks.Checked = true;
            else
                chk_AddtionalWIFINetworks_CheckedChanged(null, null);
        }

        /// <summary>
        /// Unchecking reloads the four static values from the page, not from earlier typing, so
        /// edits made before ticking DHCP are lost.
        /// </summary>
        private void cb_UseDHCP_CheckedChanged(object sender, EventArgs e)
        {
            if (cb_UseDHCP.Checked)
            {
                txt_SensorIP.Text = "0.0.0.0";
                txt_SubnetMask.Text = "0.0.0.0";
                txt_DNSServer.Text = "0.0.0.0";
                txt_DefaultGateway.Text = "0.0.0.0";

                txt_SensorIP.Enabled = false;
                txt_SubnetMask.Enabled = false;
                txt_DNSServer.Enabled = false;
                txt_DefaultGateway.Enabled = false;
            }
            else
            {
                txt_SensorIP.Text = ExtractIP(_ConfigurationPage, 16).ToString();
                txt_SubnetMask.Text = ExtractIP(_ConfigurationPage, 20).ToString();
                txt_DNSServer.Text = ExtractIP(_ConfigurationPage, 24).ToString();
                txt_DefaultGateway.Text = ExtractIP(_ConfigurationPage, 28).ToString();

                txt_SensorIP.Enabled = true;
                txt_SubnetMask.Enabled = true;
                txt_DNSServer.Enabled = true;
                txt_DefaultGateway.Enabled = true;
            }
        }

        private void btn_Save_Click(object sender, EventArgs e)
        {
            ushort serverPort;
            // Validation runs before any write, so a rejected save leaves the page untouched and
            // the dialog open.
            if (!UInt16.TryParse(txt_ServerPort.Text, out serverPort))
            {
                MessageBox.Show("Server port must be a number between 0 and 65535.");
                return;
            }
            if (!IsStaticIPValid(txt_SensorIP.Text) || !IsStaticIPValid(txt_SubnetMask.Text) || !IsStaticIPValid(txt_DNSServer.Text) || !IsStaticIPValid(txt_DefaultGateway.Text))
            {
                MessageBox.Show("IP addresses must be in the form n.n.n.n with each part between 0 and 255.");
                return;
            }
            Array.Copy(BitConverter.GetBytes(serverPort), 0, _ConfigurationPage, 10, 2);
            Array.Copy(ParseIP(txt_SensorIP.Text), 0, _ConfigurationPage, 16, 4);
            Array.Copy(ParseIP(txt_SubnetMask.Text), 0, _ConfigurationPage, 20, 4);
            Array.Copy(ParseIP(txt_DNSServer.Text), 0, _ConfigurationPage, 24, 4);
            Array.Copy(ParseIP(txt_DefaultGateway.Text), 0, _ConfigurationPage, 28, 4);
            // Byte 45 holds the entry count. It is 1 when extra networks are off or SSID 2 is
            // blank, 2 when only SSID 3 is blank, and 3 otherwise. A filled SSID 3 with a blank
            // SSID 2 still counts as 1.
            if (!chk_AddtionalWIFINetworks.Checked || txt_SSID2.Text.Trim().Length == 0)
                _ConfigurationPage[45] = 1;
            else if (txt_SSID3.Text.Trim().Length == 0)
                _ConfigurationPage[45] = 2;
            else
                _ConfigurationPage[45] = 3;

            // The server address goes into the 128-byte area at 64, either as IP bytes plus a zero
            // or as NUL-terminated ASCII (see ParseIP).
            Belvador.BelvadorUtil.FillVariableLengthConfig(ref _ConfigurationPage, 64, 128, ParseIP(txt_ServerAddress.Text));
            Array.Copy(WiFiAccessConfig(txt_SSID.Text, (Belvador.eWIFI_SecurityMode)cb_SecurityType.SelectedItem, txt_SecurityKey.Text), 0, _ConfigurationPage, 192, 100);

            // Unused blocks are overwritten with an empty SECURITY_NONE block, so entries from an
            // earlier page do not linger.
            if (Convert.ToInt32(_ConfigurationPage[45]) > 1)
                Array.Copy(WiFiAccessConfig(txt_SSID2.Text, (Belvador.eWIFI_SecurityMode)cb_SecurityType2.SelectedItem, txt_SecurityKey2.Text), 0, _ConfigurationPage, 292, 100);
            else
                Array.Copy(WiFiAccessConfig("", Belvador.eWIFI_SecurityMode.SECURITY_NONE, ""), 0, _ConfigurationPage, 292, 100);

            if (Convert.ToInt32(_ConfigurationPage[45]) > 2)
                Array.Copy(WiFiAccessConfig(txt_SSID3.Text, (Belvador.eWIFI_SecurityMode)cb_SecurityType3.SelectedItem, txt_SecurityKey3.Text), 0, _ConfigurationPage, 392, 100);
            else
                Array.Copy(WiFiAccessConfig("", Belvador.eWIFI_SecurityMode.SECURITY_NONE, ""), 0, _ConfigurationPage, 392, 100);

            (Owner as WIFI_ConsoleTool).SendMessageFromCommandString("FW" + Belvador.BelvadorUtil.FormatBytesToStringArray(_ConfigurationPage));
            // Reached only after the page has been handed to the owner as the "FW" command string.
            Close();
        }

        /// <summary>
        /// Encodes WifiAccess Fields
        /// </summary>
        private byte[] WiFiAccessConfig(string SSID, Belvador.eWIFI_SecurityMode WIFISecurityMode, string PassPhrase)
        {
            // Block layout: key area at 0–63, SSID at 64–96, a key-format flag at 97, a flag at 98
            // that is set for TKIP, and the mode at 99. Bytes that no branch touches stay zero.
            byte[] config = new byte[100];
            Belvador.BelvadorUtil.FillVariableLengthConfig(ref config, 64, 33, NullTermString(SSID));
            config[99] = Convert.ToByte(WIFISecurityMode);
            if (WIFISecurityMode == Belvador.eWIFI_SecurityMode.TKIP)
            {
                // A 10-character TKIP key sets byte 97 to 0, and any other length sets it to 1.
                // The text is then converted by FormatStringToByteArray into the key area.
                if (PassPhrase.Length == 10)
                    config[97] = 0;
                else
                    config[97] = 1;
                config[98] = 1;

                Belvador.BelvadorUtil.FillVariableLengthConfig(ref config, 0, 64, Belvador.BelvadorUtil.FormatStringToByteArray(PassPhrase));
            }
            else if (WIFISecurityMode == Belvador.eWIFI_SecurityMode.WEP)
            {
                // A WEP key is stored as ASCII plus a NUL and cut to 64 bytes. For example, "abc"
                // gives 97,98,99,0, while a key of 64 or more characters loses its terminator.
                byte[] val = NullTermString(PassPhrase);
                Array.Copy(val, 0, config, 0, val.Length > 64 ? 64 : val.Length);
            }
            return config;
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region Helper Methods

        private string ExtractIP(byte[] bytes, int startIndex)
        {
            return bytes[startIndex] + "." + bytes[startIndex + 1] + "." + bytes[startIndex + 2] + "." + bytes[startIndex + 3];
        }

        /// <summary>
        /// Has three outcomes. Four numeric parts between 0 and 255 give the address plus a
        /// trailing zero. An empty string gives 255,255,255,255,0. Anything else, such as
        /// "host.local", becomes NUL-terminated ASCII of length + 1.
        /// </summary>
        private byte[] ParseIP(string hostAddress)
        {
            bool IsIP = false;
            byte[] address;

            string[] octets = hostAddress.Split('.');
            if (octets.Length == 4)
            {
                IsIP = true;
                foreach (string s in octets)
                {
                    try
                    {
                        // A part that is not a number, such as the empty part in "1..2.3", makes
                        // Convert.ToInt32 throw. The catch then treats the whole text as a host
                        // name.
                        if (Convert.ToInt32(s) < 0 || Convert.ToInt32(s) > 255)
                        {
                            IsIP = false;
                            break;
                        }
                    }
                    catch
                    {
                        IsIP = false;
                        break;
                    }
                }
            }

            if (IsIP)
            {
                address = new byte[5];
                address[0] = Convert.ToByte(Convert.ToInt32(octets[0]));
                address[1] = Convert.ToByte(Convert.ToInt32(octets[1]));
                address[2] = Convert.ToByte(Convert.ToInt32(octets[2]));
                address[3] = Convert.ToByte(Convert.ToInt32(octets[3]));
                address[4] = Convert.ToByte(0);
            }
            else if (string.IsNullOrEmpty(hostAddress))
            {
                address = new byte[5];
                address[0] = 255;
                address[1] = 255;
                address[2] = 255;
                address[3] = 255;
                address[4] = Convert.ToByte(0);
            }
            else
            {
                address = NullTermString(hostAddress);
            }

            return address;
        }

        private bool IsStaticIPValid(string text)
        {
            if (string.IsNullOrEmpty(text))
                return true;
            string[] octets = text.Split('.');
            if (octets.Length != 4)
                return false;
            byte b;
            foreach (string s in octets)
                if (!byte.TryParse(s, out b))
                    return false;
            return true;
        }

        private byte[] NullTermString(string str)
        {
            // Characters outside ASCII are encoded as '?'. The extra zero byte in the longer array
            // acts as the terminator.
            byte[] ascii = Encoding.ASCII.GetBytes(str);
            byte[] ascii_null = new byte[ascii.Length + 1];
            Array.Copy(ascii, 0, ascii_null, 0, ascii.Length);

            return ascii_null;
        }

        #endregion

        /// <summary>
        /// SECURITY_NONE only disables the key box and leaves its text in place. WiFiAccessConfig
        /// ignores the key for that mode.
        /// </summary>
        private void cb_SecurityType_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch ((Belvador.eWIFI_SecurityMode)cb_SecurityType.SelectedItem)
            {
                case Belvador.eWIFI_SecurityMode.SECURITY_NONE:
                    txt_SecurityKey.Enabled = false;
                    break;
                case Belvador.eWIFI_SecurityMode.TKIP:
                    txt_SecurityKey.Enabled = true;
                    byte[] key_bytes = new byte[13];
                    // Only the first 13 bytes of the block's key area are shown. The Replace calls
                    // drop those runs of '0' characters from the formatted text.
                    Array.Copy(_ConfigurationPage, 192, key_bytes, 0, 13);
                    txt_SecurityKey.Text = Belvador.BelvadorUtil.FormatBytesToStringArray(key_bytes).Replace("00000000000000000000000000", "").Replace("0000000000000000", "");
                    break;
                case Belvador.eWIFI_SecurityMode.WEP:
                    txt_SecurityKey.Enabled = true;
                    // A WEP key is read as up to 64 ASCII bytes from the block start, with NULs
                    // removed.
                    txt_SecurityKey.Text = new string(Encoding.ASCII.GetChars(_ConfigurationPage, 192, 64)).Replace("\0", "");
                    break;
            }
        }

        /// <summary>
        /// Same as the first handler, but it reads block 2 at offset 292.
        /// </summary>
        private void cb_SecurityType2_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch ((Belvador.eWIFI_SecurityMode)cb_SecurityType2.SelectedItem)
            {
                case Belvador.eWIFI_SecurityMode.SECURITY_NONE:
                    txt_SecurityKey2.Enabled = false;
                    break;
                case Belvador.eWIFI_SecurityMode.TKIP:
                    txt_SecurityKey2.Enabled = true;
                    byte[] key_bytes = new byte[13];
                    Array.Copy(_ConfigurationPage, 292, key_bytes, 0, 13);
                    txt_SecurityKey2.Text = Belvador.BelvadorUtil.FormatBytesToStringArray(key_bytes).Replace("00000000000000000000000000", "").Replace("0000000000000000", "");
                    break;
                case Belvador.eWIFI_SecurityMode.WEP:
                    txt_SecurityKey2.Enabled = true;
                    txt_SecurityKey2.Text = new string(Encoding.ASCII.GetChars(_ConfigurationPage, 292, 64)).Replace("\0", "");
                    break;
            }
        }

        /// <summary>
        /// Same as the first handler, but it reads block 3 at offset 392.
        /// </summary>
        private void cb_SecurityType3_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch ((Belvador.eWIFI_SecurityMode)cb_SecurityType3.SelectedItem)
            {
                case Belvador.eWIFI_SecurityMode.SECURITY_NONE:
                    txt_SecurityKey3.Enabled = false;
                    break;
                case Belvador.eWIFI_SecurityMode.TKIP:
                    txt_SecurityKey3.Enabled = true;
                    byte[] key_bytes = new byte[13];
                    Array.Copy(_ConfigurationPage, 392, key_bytes, 0, 13);
                    txt_SecurityKey3.Text = Belvador.BelvadorUtil.FormatBytesToStringArray(key_bytes).Replace("00000000000000000000000000", "").Replace("0000000000000000", "");
                    break;
                case Belvador.eWIFI_SecurityMode.WEP:
                    txt_SecurityKey3.Enabled = true;
                    txt_SecurityKey3.Text = new string(Encoding.ASCII.GetChars(_ConfigurationPage, 392, 64)).Replace("\0", "");
                    break;
            }
        }

        /// <summary>
        /// Hiding the groups does not clear their text. Save decides from this checkbox, not from
        /// visibility, whether entries 2 and 3 are written.
        /// </summary>
        private void chk_AddtionalWIFINetworks_CheckedChanged(object sender, EventArgs e)
        {
            if (chk_AddtionalWIFINetworks.Checked)
            {
                WIFI2.Visible = true;
                WIFI3.Visible = true;

                Point btn_point = btn_Save.Location;
                // In the expanded layout the buttons move to Y 632 below WIFI3 and the window is
                // 700 pixels tall. The collapsed branch uses Y 405 and 475.
                btn_point.Y = 632;
                btn_Save.Location = btn_point;
                btn_point = btn_Cancel.Location;
                btn_point.Y = 632;
                btn_Cancel.Location = btn_point;

                Size s = Size;
                s.Height = 700;
                Size = s;
            }
            else
            {
                WIFI2.Visible = false;
                WIFI3.Visible = false;

                Point btn_point = btn_Save.Location;
                btn_point.Y = 405;
                btn_Save.Location = btn_point;
                btn_point = btn_Cancel.Location;
                btn_point.Y = 405;
                btn_Cancel.Location = btn_point;

                Size s = Size;
                s.Height = 475;
                Size = s;
            }
        }
        #region Designer Code
        /// <summary>
        /// Releases the components container, if one was created, before the base form's own
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control in the expanded layout, with buttons at Y 632 and client height
        /// 662, but with WIFI2 and WIFI3 hidden. The Load handler then collapses or expands the
        /// form to match the page.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_ServerAddress = new System.Windows.Forms.Label();
            this.txt_ServerAddress = new System.Windows.Forms.TextBox();
            this.txt_ServerPort = new System.Windows.Forms.TextBox();
            this.lbl_ServerPort = new System.Windows.Forms.Label();
            this.txt_SensorIP = new System.Windows.Forms.TextBox();
            this.lbl_SensorID = new System.Windows.Forms.Label();
            this.txt_SubnetMask = new System.Windows.Forms.TextBox();
            this.lbl_SubnetMask = new System.Windows.Forms.Label();
            this.txt_DNSServer = new System.Windows.Forms.TextBox();
            this.lbl_DNSServer = new System.Windows.Forms.Label();
            this.txt_DefaultGateway = new System.Windows.Forms.TextBox();
            this.lbl_DefaultGateway = new System.Windows.Forms.Label();
            this.txt_SSID = new System.Windows.Forms.TextBox();
            this.lbl_SSID = new System.Windows.Forms.Label();
            this.lbl_SecurityType = new System.Windows.Forms.Label();
            this.txt_SecurityKey = new System.Windows.Forms.TextBox();
            this.lbl_SecurityKey = new System.Windows.Forms.Label();
            this.gb_Server = new System.Windows.Forms.GroupBox();
            this.gb_DHCP = new System.Windows.Forms.GroupBox();
            this.cb_UseDHCP = new System.Windows.Forms.CheckBox();
            this.lbl_UseDHCP = new System.Windows.Forms.Label();
            this.gbWIFI = new System.Windows.Forms.GroupBox();
            this.cb_SecurityType = new System.Windows.Forms.ComboBox();
            this.btn_Save = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.WIFI2 = new System.Windows.Forms.GroupBox();
            this.cb_SecurityType2 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txt_SSID2 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txt_SecurityKey2 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.WIFI3 = new System.Windows.Forms.GroupBox();
            this.cb_SecurityType3 = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txt_SSID3 = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txt_SecurityKey3 = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.chk_AddtionalWIFINetworks = new System.Windows.Forms.CheckBox();
            this.gb_Server.SuspendLayout();
            this.gb_DHCP.SuspendLayout();
            this.gbWIFI.SuspendLayout();
            this.WIFI2.SuspendLayout();
            this.WIFI3.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbl_ServerAddress
            // 
            this.lbl_ServerAddress.AutoSize = true;
            this.lbl_ServerAddress.Location = new System.Drawing.Point(6, 25);
            this.lbl_ServerAddress.Name = "lbl_ServerAddress";
            this.lbl_ServerAddress.Size = new System.Drawing.Size(79, 13);
            this.lbl_ServerAddress.TabIndex = 0;
            this.lbl_ServerAddress.Text = "Server Address";
            // 
            // txt_ServerAddress
            // 
            this.txt_ServerAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_ServerAddress.Location = new System.Drawing.Point(108, 22);
            this.txt_ServerAddress.Name = "txt_ServerAddress";
            this.txt_ServerAddress.Size = new System.Drawing.Size(206, 20);
            this.txt_ServerAddress.TabIndex = 9;
            // 
            // txt_ServerPort
            // 
            this.txt_ServerPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_ServerPort.Location = new System.Drawing.Point(108, 48);
            this.txt_ServerPort.Name = "txt_ServerPort";
            this.txt_ServerPort.Size = new System.Drawing.Size(206, 20);
            this.txt_ServerPort.TabIndex = 10;
            // 
            // lbl_ServerPort
            // 
            this.lbl_ServerPort.AutoSize = true;
            this.lbl_ServerPort.Location = new System.Drawing.Point(6, 51);
            this.lbl_ServerPort.Name = "lbl_ServerPort";
            this.lbl_ServerPort.Size = new System.Drawing.Size(60, 13);
            this.lbl_ServerPort.TabIndex = 0;
            this.lbl_ServerPort.Text = "Server Port";
            // 
            // txt_SensorIP
            // 
            this.txt_SensorIP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_SensorIP.Location = new System.Drawing.Point(108, 47);
            this.txt_SensorIP.Name = "txt_SensorIP";
            this.txt_SensorIP.Size = new System.Drawing.Size(207, 20);
            this.txt_SensorIP.TabIndex = 5;
            // 
            // lbl_SensorID
            // 
            this.lbl_SensorID.AutoSize = true;
            this.lbl_SensorID.Location = new System.Drawing.Point(6, 50);
            this.lbl_SensorID.Name = "lbl_SensorID";
            this.lbl_SensorID.Size = new System.Drawing.Size(53, 13);
            this.lbl_SensorID.TabIndex = 0;
            this.lbl_SensorID.Text = "Sensor IP";
            // 
            // txt_SubnetMask
            // 
            this.txt_SubnetMask.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_SubnetMask.Location = new System.Drawing.Point(108, 73);
            this.txt_SubnetMask.Name = "txt_SubnetMask";
            this.txt_SubnetMask.Size = new System.Drawing.Size(207, 20);
            this.txt_SubnetMask.TabIndex = 6;
            // 
            // lbl_SubnetMask
            // 
            this.lbl_SubnetMask.AutoSize = true;
            this.lbl_SubnetMask.Location = new System.Drawing.Point(6, 76);
            this.lbl_SubnetMask.Name = "lbl_SubnetMask";
            this.lbl_SubnetMask.Size = new System.Drawing.Size(70, 13);
            this.lbl_SubnetMask.TabIndex = 0;
            this.lbl_SubnetMask.Text = "Subnet Mask";
            // 
            // txt_DNSServer
            // 
            this.txt_DNSServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_DNSServer.Location = new System.Drawing.Point(108, 99);
            this.txt_DNSServer.Name = "txt_DNSServer";
            this.txt_DNSServer.Size = new System.Drawing.Size(207, 20);
            this.txt_DNSServer.TabIndex = 7;
            // 
            // lbl_DNSServer
            // 
            this.lbl_DNSServer.AutoSize = true;
            this.lbl_DNSServer.Location = new System.Drawing.Point(6, 102);
            this.lbl_DNSServer.Name = "lbl_DNSServer";
            this.lbl_DNSServer.Size = new System.Drawing.Size(64, 13);
            this.lbl_DNSServer.TabIndex = 0;
            this.lbl_DNSServer.Text = "DNS Server";
            // 
            // txt_DefaultGateway
            // 
            this.txt_DefaultGateway.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_DefaultGateway.Location = new System.Drawing.Point(108, 125);
            this.txt_DefaultGateway.Name = "txt_DefaultGateway";
            this.txt_DefaultGateway.Size = new System.Drawing.Size(207, 20);
            this.txt_DefaultGateway.TabIndex = 8;
            // 
            // lbl_DefaultGateway
            // 
            this.lbl_DefaultGateway.AutoSize = true;
            this.lbl_DefaultGateway.Location = new System.Drawing.Point(6, 128);
            this.lbl_DefaultGateway.Name = "lbl_DefaultGateway";
            this.lbl_DefaultGateway.Size = new System.Drawing.Size(86, 13);
            this.lbl_DefaultGateway.TabIndex = 0;
            this.lbl_DefaultGateway.Text = "Default Gateway";
            // 
            // txt_SSID
            // 
            this.txt_SSID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_SSID.Location = new System.Drawing.Point(108, 22);
            this.txt_SSID.Name = "txt_SSID";
            this.txt_SSID.Size = new System.Drawing.Size(207, 20);
            this.txt_SSID.TabIndex = 1;
            // 
            // lbl_SSID
            // 
            this.lbl_SSID.AutoSize = true;
            this.lbl_SSID.Location = new System.Drawing.Point(6, 25);
            this.lbl_SSID.Name = "lbl_SSID";
            this.lbl_SSID.Size = new System.Drawing.Size(32, 13);
            this.lbl_SSID.TabIndex = 0;
            this.lbl_SSID.Text = "SSID";
            // 
            // lbl_SecurityType
            // 
            this.lbl_SecurityType.AutoSize = true;
            this.lbl_SecurityType.Location = new System.Drawing.Point(6, 51);
            this.lbl_SecurityType.Name = "lbl_SecurityType";
            this.lbl_SecurityType.Size = new System.Drawing.Size(72, 13);
            this.lbl_SecurityType.TabIndex = 0;
            this.lbl_SecurityType.Text = "Security Type";
            // 
            // txt_SecurityKey
            // 
            this.txt_SecurityKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_SecurityKey.Location = new System.Drawing.Point(108, 74);
            this.txt_SecurityKey.Name = "txt_SecurityKey";
            this.txt_SecurityKey.Size = new System.Drawing.Size(207, 20);
            this.txt_SecurityKey.TabIndex = 3;
            // 
            // lbl_SecurityKey
            // 
            this.lbl_SecurityKey.AutoSize = true;
            this.lbl_SecurityKey.Location = new System.Drawing.Point(6, 77);
            this.lbl_SecurityKey.Name = "lbl_SecurityKey";
            this.lbl_SecurityKey.Size = new System.Drawing.Size(66, 13);
            this.lbl_SecurityKey.TabIndex = 0;
            this.lbl_SecurityKey.Text = "Security Key";
            // 
            // gb_Server
            // 
            this.gb_Server.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_Server.Controls.Add(this.txt_ServerAddress);
            this.gb_Server.Controls.Add(this.lbl_ServerAddress);
            this.gb_Server.Controls.Add(this.lbl_ServerPort);
            this.gb_Server.Controls.Add(this.txt_ServerPort);
            this.gb_Server.Location = new System.Drawing.Point(12, 294);
            this.gb_Server.Name = "gb_Server";
            this.gb_Server.Size = new System.Drawing.Size(332, 83);
            this.gb_Server.TabIndex = 18;
            this.gb_Server.TabStop = false;
            this.gb_Server.Text = "Server Settings";
            // 
            // gb_DHCP
            // 
            this.gb_DHCP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_DHCP.Controls.Add(this.cb_UseDHCP);
            this.gb_DHCP.Controls.Add(this.lbl_UseDHCP);
            this.gb_DHCP.Controls.Add(this.lbl_SensorID);
            this.gb_DHCP.Controls.Add(this.txt_SensorIP);
            this.gb_DHCP.Controls.Add(this.lbl_SubnetMask);
            this.gb_DHCP.Controls.Add(this.txt_SubnetMask);
            this.gb_DHCP.Controls.Add(this.lbl_DNSServer);
            this.gb_DHCP.Controls.Add(this.txt_DNSServer);
            this.gb_DHCP.Controls.Add(this.lbl_DefaultGateway);
            this.gb_DHCP.Controls.Add(this.txt_DefaultGateway);
            this.gb_DHCP.Location = new System.Drawing.Point(12, 128);
            this.gb_DHCP.Name = "gb_DHCP";
            this.gb_DHCP.Size = new System.Drawing.Size(332, 160);
            this.gb_DHCP.TabIndex = 19;
            this.gb_DHCP.TabStop = false;
            this.gb_DHCP.Text = "DHCP";
            // 
            // cb_UseDHCP
            // 
            this.cb_UseDHCP.AutoSize = true;
            this.cb_UseDHCP.Location = new System.Drawing.Point(108, 24);
            this.cb_UseDHCP.Name = "cb_UseDHCP";
            this.cb_UseDHCP.Size = new System.Drawing.Size(15, 14);
            this.cb_UseDHCP.TabIndex = 4;
            this.cb_UseDHCP.UseVisualStyleBackColor = true;
            this.cb_UseDHCP.CheckedChanged += new System.EventHandler(this.cb_UseDHCP_CheckedChanged);
            // 
            // lbl_UseDHCP
            // 
            this.lbl_UseDHCP.AutoSize = true;
            this.lbl_UseDHCP.Location = new System.Drawing.Point(6, 25);
            this.lbl_UseDHCP.Name = "lbl_UseDHCP";
            this.lbl_UseDHCP.Size = new System.Drawing.Size(59, 13);
            this.lbl_UseDHCP.TabIndex = 0;
            this.lbl_UseDHCP.Text = "Use DHCP";
            // 
            // gbWIFI
            // 
            this.gbWIFI.Controls.Add(this.cb_SecurityType);
            this.gbWIFI.Controls.Add(this.lbl_SSID);
            this.gbWIFI.Controls.Add(this.txt_SSID);
            this.gbWIFI.Controls.Add(this.lbl_SecurityType);
            this.gbWIFI.Controls.Add(this.txt_SecurityKey);
            this.gbWIFI.Controls.Add(this.lbl_SecurityKey);
            this.gbWIFI.Location = new System.Drawing.Point(12, 12);
            this.gbWIFI.Name = "gbWIFI";
            this.gbWIFI.Size = new System.Drawing.Size(332, 110);
            this.gbWIFI.TabIndex = 20;
            this.gbWIFI.TabStop = false;
            this.gbWIFI.Text = "WIFI Settings";
            // 
            // cb_SecurityType
            // 
            this.cb_SecurityType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_SecurityType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_SecurityType.FormattingEnabled = true;
            this.cb_SecurityType.Location = new System.Drawing.Point(108, 47);
            this.cb_SecurityType.Name = "cb_SecurityType";
            this.cb_SecurityType.Size = new System.Drawing.Size(206, 21);
            this.cb_SecurityType.TabIndex = 2;
            this.cb_SecurityType.SelectedIndexChanged += new System.EventHandler(this.cb_SecurityType_SelectedIndexChanged);
            // 
            // btn_Save
            // 
            this.btn_Save.Location = new System.Drawing.Point(120, 632);
            this.btn_Save.Name = "btn_Save";
            this.btn_Save.Size = new System.Drawing.Size(75, 23);
            this.btn_Save.TabIndex = 21;
            this.btn_Save.Text = "Save";
            this.btn_Save.UseVisualStyleBackColor = true;
            this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Location = new System.Drawing.Point(201, 632);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_Cancel.TabIndex = 22;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // WIFI2
            // 
            this.WIFI2.Controls.Add(this.cb_SecurityType2);
            this.WIFI2.Controls.Add(this.label1);
            this.WIFI2.Controls.Add(this.txt_SSID2);
            this.WIFI2.Controls.Add(this.label2);
            this.WIFI2.Controls.Add(this.txt_SecurityKey2);
            this.WIFI2.Controls.Add(this.label3);
            this.WIFI2.Location = new System.Drawing.Point(11, 401);
            this.WIFI2.Name = "WIFI2";
            this.WIFI2.Size = new System.Drawing.Size(332, 110);
            this.WIFI2.TabIndex = 23;
            this.WIFI2.TabStop = false;
            this.WIFI2.Text = "WIFI 2 Settings";
            this.WIFI2.Visible = false;
            // 
            // cb_SecurityType2
            // 
            this.cb_SecurityType2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_SecurityType2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_SecurityType2.FormattingEnabled = true;
            this.cb_SecurityType2.Location = new System.Drawing.Point(108, 47);
            this.cb_SecurityType2.Name = "cb_SecurityType2";
            this.cb_SecurityType2.Size = new System.Drawing.Size(206, 21);
            this.cb_SecurityType2.TabIndex = 2;
            this.cb_SecurityType2.SelectedIndexChanged += new System.EventHandler(this.cb_SecurityType2_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "SSID";
            // 
            // txt_SSID2
            // 
            this.txt_SSID2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_SSID2.Location = new System.Drawing.Point(108, 22);
            this.txt_SSID2.Name = "txt_SSID2";
            this.txt_SSID2.Size = new System.Drawing.Size(207, 20);
            this.txt_SSID2.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Security Type";
            // 
            // txt_SecurityKey2
            // 
            this.txt_SecurityKey2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_SecurityKey2.Location = new System.Drawing.Point(108, 74);
            this.txt_SecurityKey2.Name = "txt_SecurityKey2";
            this.txt_SecurityKey2.Size = new System.Drawing.Size(207, 20);
            this.txt_SecurityKey2.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 77);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(66, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Security Key";
            // 
            // WIFI3
            // 
            this.WIFI3.Controls.Add(this.cb_SecurityType3);
            this.WIFI3.Controls.Add(this.label4);
            this.WIFI3.Controls.Add(this.txt_SSID3);
            this.WIFI3.Controls.Add(this.label5);
            this.WIFI3.Controls.Add(this.txt_SecurityKey3);
            this.WIFI3.Controls.Add(this.label6);
            this.WIFI3.Location = new System.Drawing.Point(12, 517);
            this.WIFI3.Name = "WIFI3";
            this.WIFI3.Size = new System.Drawing.Size(332, 110);
            this.WIFI3.TabIndex = 24;
            this.WIFI3.TabStop = false;
            this.WIFI3.Text = "WIFI 3 Settings";
            this.WIFI3.Visible = false;
            // 
            // cb_SecurityType3
            // 
            this.cb_SecurityType3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_SecurityType3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_SecurityType3.FormattingEnabled = true;
            this.cb_SecurityType3.Location = new System.Drawing.Point(108, 47);
            this.cb_SecurityType3.Name = "cb_SecurityType3";
            this.cb_SecurityType3.Size = new System.Drawing.Size(206, 21);
            this.cb_SecurityType3.TabIndex = 2;
            this.cb_SecurityType3.SelectedIndexChanged += new System.EventHandler(this.cb_SecurityType3_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 25);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(32, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "SSID";
            // 
            // txt_SSID3
            // 
            this.txt_SSID3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_SSID3.Location = new System.Drawing.Point(108, 22);
            this.txt_SSID3.Name = "txt_SSID3";
            this.txt_SSID3.Size = new System.Drawing.Size(207, 20);
            this.txt_SSID3.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 51);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(72, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Security Type";
            // 
            // txt_SecurityKey3
            // 
            this.txt_SecurityKey3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_SecurityKey3.Location = new System.Drawing.Point(108, 74);
            this.txt_SecurityKey3.Name = "txt_SecurityKey3";
            this.txt_SecurityKey3.Size = new System.Drawing.Size(207, 20);
            this.txt_SecurityKey3.TabIndex = 3;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 77);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(66, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Security Key";
            // 
            // chk_AddtionalWIFINetworks
            // 
            this.chk_AddtionalWIFINetworks.AutoSize = true;
            this.chk_AddtionalWIFINetworks.Location = new System.Drawing.Point(21, 378);
            this.chk_AddtionalWIFINetworks.Name = "chk_AddtionalWIFINetworks";
            this.chk_AddtionalWIFINetworks.Size = new System.Drawing.Size(168, 17);
            this.chk_AddtionalWIFINetworks.TabIndex = 25;
            this.chk_AddtionalWIFINetworks.Text = "Configure Additional Networks";
            this.chk_AddtionalWIFINetworks.UseVisualStyleBackColor = true;
            this.chk_AddtionalWIFINetworks.CheckedChanged += new System.EventHandler(this.chk_AddtionalWIFINetworks_CheckedChanged);
            // 
            // WIFIConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(356, 662);
            this.Controls.Add(this.chk_AddtionalWIFINetworks);
            this.Controls.Add(this.WIFI3);
            this.Controls.Add(this.WIFI2);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_Save);
            this.Controls.Add(this.gbWIFI);
            this.Controls.Add(this.gb_DHCP);
            this.Controls.Add(this.gb_Server);
            this.Name = "WIFIConfiguration";
            this.Text = "WIFIConfiguration";
            this.Load += new System.EventHandler(this.WIFIConfiguration_Load);
            this.gb_Server.ResumeLayout(false);
            this.gb_Server.PerformLayout();
            this.gb_DHCP.ResumeLayout(false);
            this.gb_DHCP.PerformLayout();
            this.gbWIFI.ResumeLayout(false);
            this.gbWIFI.PerformLayout();
            this.WIFI2.ResumeLayout(false);
            this.WIFI2.PerformLayout();
            this.WIFI3.ResumeLayout(false);
            this.WIFI3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
