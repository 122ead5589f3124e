/*
 * A Windows Forms console that drives a device over a serial port using line-based text commands.
 * Each command is framed as "$MT", the command text and a newline, and is written only after the
 * previous command has been answered with an "OK" line. A background thread reads lines, shows
 * them in a list box and raises the acknowledgement. The shared flag CommandAcked, guarded by
 * Lockobj, connects the UI thread and the read thread. Multi-step operations attach a temporary
 * CommTraffic listener, send a command, spin in Wait4Ack while pumping UI messages, then call
 * ResetCommListener to drop that listener.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using BaseApplication.GenericIO;
using BaseApplication;
using Belvador;
using BaseApplication.Configuration;
using System.Security.Cryptography;
using System.IO;
using System.Diagnostics;

namespace WIFI_ConsoleTool
{
    public partial class WIFI_ConsoleTool : Form
    {

        /// <summary>
        /// Raised on the read thread each time a line equal to "OK" arrives; the only subscriber
        /// sets CommandAcked back to true.
        /// </summary>
        public event EventHandler<EventArgs> MsgAckedOK;
        /// <summary>
        /// Raised on the read thread for every non-empty received line, so its handlers run off the
        /// UI thread and must not touch controls directly.
        /// </summary>
        public event EventHandler<CommEventArgs> CommTraffic;

        /// <summary>
        /// True means the device has acknowledged the last command and a new one may be sent. It
        /// starts true so the first send goes through, and every read or write of it takes Lockobj.
        /// </summary>
        bool CommandAcked = true;
        object Lockobj = new object();
        public SerialPort port = null;
        public Thread ReadThread = null;

        /// <summary>
        /// Holds the dispatcher of the thread that built the form, which is the UI thread.
        /// </summary>
        System.Windows.Threading.Dispatcher Dispatcher = null;

        public WIFI_ConsoleTool()
        {
            // The port list is filled here and the operation group stays hidden until a serial
            // handshake succeeds in pbComAction_Click.
            InitializeComponent();

            lbRXData.Items.Clear();

            pbComAction.Text = "Open Port";
            lbRXData.HorizontalScrollbar = true;
            pbGetPorts.Enabled = true;
            pbGetPorts_Click(null, null);

            MsgAckedOK += new EventHandler<EventArgs>(WIFI_ConsoleTool_MsgAckedOK);

            // Attaches SetText as the permanent listener that echoes every received line to the
            // list box.
            ResetCommListener();

            gbButtons.Enabled = false;
            gbButtons.Visible = false;

            Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;


        }

        private void WIFI_ConsoleTool_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the port makes IsOpen false, which lets the read thread's loop end.
            if (port != null && port.IsOpen)
            {
                port.Close();
            }
        }

        private void ResetCommListener()
        {
            // Setting the event to null drops every handler, including any temporary lambda added
            // by an operation, before SetText is re-added. Each operation calls this after its
            // Wait4Ack so its listener stops receiving lines.
            CommTraffic = null;
            CommTraffic += SetText; //add base Listener for all port traffic;
        }

        private void pbGetPorts_Click(object sender, EventArgs e)
        {
            cbComPorts.Items.Clear();
            cbComPorts.Items.AddRange(SerialPort.GetPortNames());

            // Selects the last port name, or sets the index to -1 when no ports exist.
            cbComPorts.SelectedIndex = cbComPorts.Items.Count - 1;
        }

        private void pbComAction_Click(object sender, EventArgs e)
        {
            try
            {
                // The button caption doubles as the open or closed state, so the caption strings
                // must match the ones set in the other branches.
                if (pbComAction.Text == "Open Port")
                {
                    
                    port = new SerialPort(cbComPorts.Text, 115200, Parity.None);
                    // ReadLine gives up after one second, which lets the read loop recheck IsOpen
                    // regularly.
                    port.ReadTimeout = 1000;
                    port.Open();
                    ReadThread = new Thread(DoReadThread);
                    ReadThread.Start();
                    pbComAction.Text = "Close Port";
                    lbRXData.Items.Clear();
                    pbGetPorts.Enabled = false;

                    //cleanup junk
                    CleanupTX();
                    // CleanupTX forces the flag to true so this empty command, sent as "$MT" plus
                    // a newline, is always written. Sending it clears the flag, and the loop below
                    // waits up to five seconds for the device's "OK".
                    SendMessageFromCommandString(string.Empty); //cause listener

                    //wait for response
                    DateTime tmrEnd = DateTime.Now.AddSeconds(5.0);
                    while (DateTime.Now < tmrEnd)
                    {
                        bool Locktaken = false;
                        try
                        {
                            Monitor.Enter(Lockobj, ref Locktaken);
                            if (CommandAcked) break;
                        }
                        finally
                        {
                            if (Locktaken) Monitor.Exit(Lockobj);
                        }
                        Thread.Sleep(10);
                        // Pumping messages here lets the read thread's Invoke calls into the list
                        // box complete while the UI thread waits.
                        Application.DoEvents();
                    }

                    if (CommandAcked)
                    {
                        SetText("Connected");
                        gbButtons.Enabled = true;
                        gbButtons.Visible = true;

                    }
                    else
                    {
                        MessageBox.Show("Connection Failed!");
                        // The caption now reads "Close Port", so this recursive call takes the
                        // closing branch and hides the operations again.
                        pbComAction_Click(sender, e);
                    }

                }
                else
                {
                    pbComAction.Text = "Open Port";
                    pbGetPorts.Enabled = true;

                    gbButtons.Enabled = false;
                    gbButtons.Visible = false;

                    port.Close();

                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

                pbComAction.Text = "Open Port";
                pbGetPorts.Enabled = true;

                gbButtons.Enabled = false;
                gbButtons.Visible = false;
                
                // port may be null if the constructor threw, so each cleanup step is isolated and
                // its exceptions are ignored.
                try { port.Close(); }
                catch { }
                try { port.Dispose(); }
                catch { }
            }
        }

        void WIFI_ConsoleTool_MsgAckedOK(object sender, EventArgs e)
        {
            bool Locktaken = false;
            try
            {
                Monitor.Enter(Lockobj, ref Locktaken);
                CommandAcked = true;
            }
            finally
            {
                if (Locktaken) Monitor.Exit(Lockobj);
            }
        }

        /// <summary>
        /// Blocks the UI thread, with no time limit, until CommandAcked turns true, either from an
        /// "OK" line or from a listener that sets it directly. DoEvents keeps the form responsive
        /// meanwhile.
        /// </summary>
        private void Wait4Ack()
        {
            while (true)
            {
                bool Locktaken = false;
                try
                {
                    Monitor.Enter(Lockobj, ref Locktaken);
                    if (CommandAcked) break;
                }
                finally
                {
                    if (Locktaken) Monitor.Exit(Lockobj);
                }
                Thread.Sleep(10);
                Application.DoEvents();
            }
        }

        public void DoReadThread()
        {
            try
            {
                while (port.IsOpen)
                {
                    try
                    {
                        // Blocks until a newline-terminated line arrives. Timeouts and other read
                        // errors are caught below so the loop keeps running while the port is
                        // open.
                        string NewLine = port.ReadLine();

                        if (NewLine != string.Empty)
                        {
                            // The line is published before the acknowledgement is raised, so
                            // temporary listeners see the device's reply lines, including the "OK"
                            // itself, before Wait4Ack can return.
                            OnCommEvent(NewLine);

                            if (NewLine == "OK")
                            {
                                OnMsgAckedOK();

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string sTemp = ex.Message;
                    }
                }
            }
            catch { }

        }

        private void OnMsgAckedOK()
        {
            if (MsgAckedOK != null)
                MsgAckedOK(this, new EventArgs());
        }

        private void OnCommEvent(string message)
        {
            if (CommTraffic != null)
                CommTraffic(this, new CommEventArgs(message));
        }

        /// <summary>
        /// Marshals to the UI thread and inserts the newest line at the top. The list is trimmed to
        /// 500 entries, so older lines fall off the bottom. Null or empty text is ignored, and
        /// exceptions from Invoke are swallowed.
        /// </summary>
        public void SetText(string message)
        {
            if (String.IsNullOrEmpty(message))
                return;
            try
            {
                Invoke(new Action(() =>
                {
                    lbRXData.Items.Insert(0, message);
                    while (lbRXData.Items.Count > 500) lbRXData.Items.RemoveAt(500);
                }));
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
        }
        private void SetText(object sender, CommEventArgs args)
        {
            SetText(args.Message);
        }

        private delegate void SetTextCallBack(string txt);

        /// <summary>
        /// Marks the channel as acknowledged without waiting for the device, so the next send is
        /// not dropped even if an earlier "OK" never arrived.
        /// </summary>
        private bool CleanupTX()
        {
            bool Locktaken = false;
            try
            {
                Monitor.Enter(Lockobj, ref Locktaken);
                CommandAcked = true;
            }
            finally
            {
                if (Locktaken) Monitor.Exit(Lockobj);
            }
            return true;
        }

        /// <summary>
        /// Sends only when the previous command was acknowledged, and clears the flag atomically so
        /// two senders cannot both pass. If a command is still pending, the new one is silently
        /// discarded. For example, "FD007" becomes the nine characters "$MTFD007" plus a newline.
        /// </summary>
        public void SendMessageFromCommandString(string s)
        {
            bool bAddTxt = true;
            bool Locktaken = false;
            try
            {
                Monitor.Enter(Lockobj, ref Locktaken);
                if (CommandAcked)
                {
                    CommandAcked = false;
                    bAddTxt = false;
                }
            }
            finally
            {
                if (Locktaken) Monitor.Exit(Lockobj);
            }
            
            if(bAddTxt)
                return;

            // The buffer is the input length plus three prefix characters and one trailing
            // newline.
            char[] SendCommand = new char[s.Length + 4];
            SendCommand[0] = '$';
            SendCommand[1] = 'M';
            SendCommand[2] = 'T';
            if (s.Length > 0)
                Array.Copy(Encoding.ASCII.GetBytes(s), 0, SendCommand, 3, s.Length);
            SendCommand[(s.Length + 3)] = '\n';




            port.Write(SendCommand, 0, SendCommand.Length);
        }

        private void pbStartConsole_Click(object sender, EventArgs e)
        {
            //cleanup junk
            CleanupTX();
            SendMessageFromCommandString(string.Empty); //cause listener
        }

        private void pbFileSee_Click(object sender, EventArgs e)
        {
            SendMessageFromCommandString("FS");

        }

        private void pbDeleteFile_Click(object sender, EventArgs e)
        {
            // Pads the typed number to three digits, so "7" is sent as "FD007"; longer input is
            // sent unchanged.
            SendMessageFromCommandString("FD" + tbFileToDelete.Text.PadLeft(3, '0'));

        }

        private void pbLoadImage_Click(object sender, EventArgs e)
        {
           
            DialogOpen.Filter = "Image files (*.img)|*.img|All files (*.*)|*.*";
            DialogOpen.Title = "Please select a firmware image file...";
            DialogOpen.FileName = string.Empty;
            DialogOpen.InitialDirectory = Application.StartupPath;

            if (DialogOpen.ShowDialog() == DialogResult.OK)
            {
                // A file name containing "gwapp", in any case, is treated as a gateway image.
                // Anything else is treated as a sensor application.
                bool bGateware = DialogOpen.FileName.ToLower().Contains("gwapp");
                List<int> SenAppIDs = new List<int>();
                if (!bGateware)
                {
                    //need to grab them
                    EventHandler<CommEventArgs> tmp = (o, args) => 
                    {
                        if (args.Message.ToLower().Contains("senapp"))
                        {
                            string[] Data = args.Message.Split(' ');
                            int val;
                            for (int n = 0; n < Data.Length; n++)
                            {
                                string SegString = Data[n];
                                if(int.TryParse(SegString, out val))
                                {
                                    SenAppIDs.Add(val);
                                    break;
                                }
                            }
                        }

                    };

                    CommTraffic += tmp;
                    SendMessageFromCommandString("FS");
                    // The IDs are gathered before the upload, so the list holds only files that
                    // already existed.
                    Wait4Ack();

                    ResetCommListener();

                }

                BinaryReader br = new BinaryReader(DialogOpen.OpenFile());
                byte[] fileBytes = br.ReadBytes((int)br.BaseStream.Length);
                br.Close();

                int iPos = 0;
                // Sends the image in chunks of at most 512 bytes and waits for each to be
                // acknowledged. A 1300-byte file goes as 512, 512 and 276 bytes, reporting 39%,
                // 79% and 100%.
                while(iPos < fileBytes.Length)
                {
                    int iCount = (fileBytes.Length - iPos > 512) ? 512 : fileBytes.Length - iPos;
                    byte[] ToSend = new byte[iCount];
                    Array.Copy(fileBytes, iPos, ToSend, 0, iCount);
                    iPos += iCount;
                    SendMessageFromCommandString("FL" + BelvadorUtil.FormatBytesToStringArray(ToSend));
                    Wait4Ack();
                    SetText(string.Format("File upload {0}% complete", Math.Round((Convert.ToDouble(iPos) / Convert.ToDouble(fileBytes.Length) * 100))));
                }

                //tell control board to load image
                if (bGateware)
                {
                    // The gateway image is committed with "FV1", and nothing waits for its
                    // acknowledgement here.
                    SendMessageFromCommandString("FV1");

                }
                else
                {
                    // A sensor image whose name contains "factory" is uploaded but not committed
                    // with "FV0", and no old files are removed.
                    if (DialogOpen.FileName.ToLower().Contains("factory")) return;

                    bool SenAppSaved = false;
                    EventHandler<CommEventArgs> tmp = (o, args) =>
                    {
                        if (args.Message.ToLower().StartsWith("verified: senapp"))
                        {
                            SenAppSaved = true;
                            SetText("New sensor application file saved");
                        }
                    };
                    CommTraffic += tmp;
                    SendMessageFromCommandString("FV0");
                    Wait4Ack();

                    ResetCommListener();

                    //kill only senapp files
                    if (SenAppSaved)
                    {
                        foreach (int ID in SenAppIDs)
                        {
                            SendMessageFromCommandString("FD" + ID.ToString().PadLeft(3, '0'));
                            Wait4Ack();
                            SetText("Old sensor application file removed");
                        }
                    }
                }


            }


        }

        private void pbConnect_Click(object sender, EventArgs e)
        {
            SendMessageFromCommandString("SS");

        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            SendMessageFromCommandString("RS");
        }

        private void btnRunSensor_Click(object sender, EventArgs e)
        {
            SendMessageFromCommandString("SA");
        }

        private void btnConfigure_Click(object sender, EventArgs e)
        {
            byte[] ConfigPage = null;
            // Runs on the read thread and decodes the hex payload after "GWCFG=" into bytes. If
            // several such lines arrive, the last one wins.
            EventHandler<CommEventArgs> tmp = (o, args) =>
            {
                if (args.Message.StartsWith("GWCFG="))
                {
                    ConfigPage = BelvadorUtil.FormatStringToByteArray(args.Message.Replace("GWCFG=", ""));
                }

            };
            CommTraffic += tmp;
            SendMessageFromCommandString("FR");
            Wait4Ack();
            ResetCommListener();

            if (ConfigPage != null)
            { 
                // The configuration dialog is modal and owned by this form, and receives the page
                // read from the device.
                Form cfg = new WIFIConfiguration(ConfigPage);
                cfg.Owner = this;
                cfg.ShowDialog();
            }
            else
            {
                SetText("Unable to read current configuration");
            }

        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            SendMessageFromCommandString("SN");
        }

        private void btPScan_Click(object sender, EventArgs e)
        {
            SendMessageFromCommandString("DN");
        }

        private void pbWriteGWCFG_Click(object sender, EventArgs e)
        {
            
            string ConfigPage1 = null;
            EventHandler<CommEventArgs> tmp = (o, args) =>
            {
                if (args.Message.StartsWith("GWCFG="))
                    ConfigPage1 = args.Message;
            };
            CommTraffic += tmp;
            SendMessageFromCommandString("FR");
            Wait4Ack();
            ResetCommListener();

            // Without a gateway configuration line, the operation stops before writing a log or
            // resetting the device.
            if (ConfigPage1 == null) return;

            Thread.Sleep(250);
            
            string ConfigPage2 = null;
            EventHandler<CommEventArgs> tmp2 = (o, args) =>
            {
                if (args.Message.StartsWith("SCFG="))
                    ConfigPage2 = args.Message;
                else if (args.Message.StartsWith("CMD Fail"))
                {
                    bool Locktaken = false;
                    try
                    {
                        Monitor.Enter(Lockobj, ref Locktaken);
                        CommandAcked = true;
                    }
                    finally
                    {
                        if (Locktaken) Monitor.Exit(Lockobj);
                    }

                }

            };
            CommTraffic += tmp2;
            SendMessageFromCommandString("FN");
            Wait4Ack();

            // The log goes to the desktop with a name built from the current time, using a 12-hour
            // clock.
            string fName = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\MOWIDEBUG_" + DateTime.Now.ToString("MMddyyyy_hhmmss") + ".txt";
            try
            {
                string strHeader = "Belvador WiFi Debug Tool Log File - Created on " + DateTime.Now.ToString();
                StreamWriter sw = File.CreateText(fName);
                sw.WriteLine(strHeader);
                sw.WriteLine();
                sw.WriteLine();
                if (ConfigPage1 != null)
                    sw.WriteLine(ConfigPage1);
                else
                    sw.WriteLine("GWCFG=FAILED!");
                sw.WriteLine();
                sw.WriteLine();
                if (ConfigPage2 != null)
                    sw.WriteLine(ConfigPage2);
                else
                    sw.WriteLine("SCFG=FAILED!");
                sw.WriteLine();
                sw.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            //reset us
            SendMessageFromCommandString("RA");
            Thread.Sleep(1000);
            pbStartConsole_Click(null, null);

        }

    }

    /// <summary>
    /// Carries one received line, unchanged, to CommTraffic listeners; the message cannot change
    /// after construction.
    /// </summary>
    public class CommEventArgs : EventArgs
    {
        private string _Message;
        public string Message
        {
            get
            {
                return _Message;
            }
        }

        public CommEventArgs(string message)
        {
            _Message = message;
        }

    }
}
