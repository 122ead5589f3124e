/*
 * Runs the Wi-Fi console form against a simulator script. The constructor starts the simulator and
 * copies its stdout into simOut from a reader thread, then waits for the PTY line. It then opens
 * the form, connects to that path and checks that the connection shows. Each test clicks buttons
 * and checks two sides: entries in the lbRXData list box (Shown) and the CMD and CONFIG lines the
 * simulator prints (SimLines). The acks counter, raised by the form's acknowledgement event, marks
 * finished exchanges. Every wait goes through Until, which pumps this thread's messages so the
 * form keeps working. xUnit builds a new instance per test, so each test gets its own simulator
 * and form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Belvador;
using WIFI_ConsoleTool;
using Xunit;

namespace Tests.WifiConsole
{
    /// <summary>
    /// The console window (009) against the Wi-Fi board simulator (stubs/WifiBoardSimulator) on a pseudo-terminal,
    /// buttons clicked as a user does. Needs a display (xvfb-run), python3, and the test host started with
    /// LD_PRELOAD=stubs/WifiBoardSimulator/bin/ptyshim.so (Mono cannot open a pty as a serial port without it).
    /// </summary>
    public class WifiConsoleTests : IDisposable
    {
        readonly Process sim;
        readonly List<string> simOut = new List<string>();
        readonly global::WIFI_ConsoleTool.WIFI_ConsoleTool form;
        readonly System.Threading.Timer watchdog;
        int acks;

        public WifiConsoleTests()
        {
            sim = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(RepoDir(), "stubs", "WifiBoardSimulator", "wifi_board_sim.py") + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Appends each simulator line under the lock until the stream ends, keeping the pipe
            // drained while the test waits.
            new Thread(() => { string l; while ((l = sim.StandardOutput.ReadLine()) != null) lock (simOut) simOut.Add(l); }) { IsBackground = true }.Start();
            try
            {
                Assert.True(Until(() => SimLines().Any(l => l.StartsWith("PTY "))), "simulator did not start");

                form = new global::WIFI_ConsoleTool.WIFI_ConsoleTool();
                // Interlocked, because the watchdog raises this event from a thread-pool thread.
                form.MsgAckedOK += (s, e) => Interlocked.Increment(ref acks);
                form.Show();
                // The program waits for "OK" without a timeout: release it if the board stays silent, so a fault fails the test.
                MethodInfo ack = form.GetType().GetMethod("OnMsgAckedOK", BindingFlags.NonPublic | BindingFlags.Instance);
                // First fires after 30 s, then every second, calling the private raiser by
                // reflection on the timer's thread.
                watchdog = new System.Threading.Timer(_ => ack.Invoke(form, null), null, 30000, 1000);

                // Strips the four-character "PTY " prefix, e.g. "PTY /dev/pts/5" gives
                // "/dev/pts/5".
                Ctl<ComboBox>("cbComPorts").Text = SimLines().First(l => l.StartsWith("PTY ")).Substring(4);
                var failed = new System.Windows.Forms.Timer { Interval = 500 };    // closes a "Connection Failed!" box
                // Ticks inside the modal loop of any message box shown during the click, matching
                // forms whose class is nested in MessageBox; closing them lets PerformClick return
                // so the assertions below report the failure.
                failed.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().DeclaringType == typeof(MessageBox)).ToList()) f.Close(); };
                failed.Start();
                Ctl<Button>("pbComAction").PerformClick();
                failed.Dispose();
                Assert.Contains("Connected", Shown());
                Assert.True(Ctl<GroupBox>("gbButtons").Enabled);
            }
            catch
            {
                // The simulator and form are torn down before rethrowing, since xUnit does not
                // call Dispose on an instance whose constructor threw.
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // Stops the watchdog first so it no longer raises acknowledgements on a form being
            // closed.
            watchdog?.Dispose();
            if (form != null)
            {
                // The same button that opened the port closes it; the read thread then gets up to
                // 3 s to end before the form is closed.
                if (form.port != null && form.port.IsOpen)
                    Ctl<Button>("pbComAction").PerformClick();      // "Close Port"
                Until(() => form.ReadThread == null || !form.ReadThread.IsAlive, 3000);
                form.Close();
                form.Dispose();
            }
            // Killing the simulator also ends its stdout, which ends the reader thread.
            sim.Kill();
            sim.WaitForExit(3000);
        }

        [Fact]
        public void ListDeleteRunAndScanCommandsReachTheBoardAndItsAnswersShow()
        {
            Click("pbFileSee", "File 002 SenApp 4096 bytes");
            Ctl<TextBox>("tbFileToDelete").Text = "2";
            Click("pbDeleteFile", "File 002 deleted");
            Click("pbFileSee", "1 files");
            // Skip(1) passes over the first list entry; the next two must be the count line and
            // the one remaining file.
            Assert.Equal(new[] { "1 files", "File 001 GWApp 2048 bytes" }, Shown().Skip(1).Take(2));
            Click("pbConnect", "Gateway mode: server 127.0.0.1:3000");
            Click("btnRunSensor", "Sensor mode: sensor 100001");
            Click("btnReset", "Restarting");
            Click("btnScan", "Active scan: 3 networks");
            Click("btPScan", "Passive scan: 3 networks");
            // One command per click, in click order, after the empty command that comes before
            // every click.
            Assert.Equal(new[] { "", "FS", "FD002", "FS", "SS", "SA", "RS", "SN", "DN" }, SimLines().Where(l => l.StartsWith("CMD ")).Select(l => l.Substring(4)));
        }

        [Fact]
        public void ConfigurationPageIsReadEditedAndWrittenBack()
        {
            WithDialog<WIFIConfiguration>("btnConfigure", cfg =>
            {
                Assert.Equal("SensorNet", Ctl<TextBox>(cfg, "txt_SSID").Text);
                Assert.Equal(eWIFI_SecurityMode.Open, Ctl<ComboBox>(cfg, "cb_SecurityType").SelectedItem);
                Assert.Equal(3, Ctl<ComboBox>(cfg, "cb_SecurityType").Items.Count);   // each mode once
                Assert.True(Ctl<CheckBox>(cfg, "cb_UseDHCP").Checked);
                Assert.Equal("127.0.0.1", Ctl<TextBox>(cfg, "txt_ServerAddress").Text);
                Assert.Equal("3000", Ctl<TextBox>(cfg, "txt_ServerPort").Text);
                Ctl<TextBox>(cfg, "txt_SSID").Text = "Warehouse";
                Ctl<ComboBox>(cfg, "cb_SecurityType").SelectedItem = eWIFI_SecurityMode.WEP;
                Ctl<TextBox>(cfg, "txt_SecurityKey").Text = "secretpass";
                Ctl<CheckBox>(cfg, "cb_UseDHCP").Checked = false;
                Ctl<TextBox>(cfg, "txt_SensorIP").Text = "192.168.5.20";
                Ctl<TextBox>(cfg, "txt_SubnetMask").Text = "255.255.255.0";
                Ctl<TextBox>(cfg, "txt_DNSServer").Text = "192.168.5.1";
                Ctl<TextBox>(cfg, "txt_DefaultGateway").Text = "192.168.5.254";
                Ctl<TextBox>(cfg, "txt_ServerAddress").Text = "sensors.local";
                Ctl<TextBox>(cfg, "txt_ServerPort").Text = "3100";
                Ctl<Button>(cfg, "btn_Save").PerformClick();
            });
            // Saving does not block the test: this waits for the simulator to print the page it
            // received.
            Assert.True(Until(() => SimLines().Any(l => l.StartsWith("CONFIG "))), "page not written");
            // Compared verbatim, including the key in the simulator's own notation.
            Assert.Equal("CONFIG server sensors.local:3100; address 192.168.5.20 mask 255.255.255.0 dns 192.168.5.1 gateway 192.168.5.254; "
                + "networks 1; ssid1 Warehouse WEP key 73656372657470617373", SimLines().Last(l => l.StartsWith("CONFIG ")));

            // read back from the board; a hex key under the mode the tool calls TKIP
            Assert.True(Until(() => acks >= 3));
            // The wait above for three acknowledgements lets the board's answers arrive before the
            // dialog is opened again to read them.
            WithDialog<WIFIConfiguration>("btnConfigure", cfg =>
            {
                Assert.Equal("Warehouse", Ctl<TextBox>(cfg, "txt_SSID").Text);
                Assert.Equal("secretpass", Ctl<TextBox>(cfg, "txt_SecurityKey").Text);
                Assert.False(Ctl<CheckBox>(cfg, "cb_UseDHCP").Checked);
                Assert.Equal("192.168.5.254", Ctl<TextBox>(cfg, "txt_DefaultGateway").Text);
                Assert.Equal("sensors.local", Ctl<TextBox>(cfg, "txt_ServerAddress").Text);
                Ctl<ComboBox>(cfg, "cb_SecurityType").SelectedItem = eWIFI_SecurityMode.TKIP;
                Ctl<TextBox>(cfg, "txt_SecurityKey").Text = "A1B2C3D4E5";
                Ctl<CheckBox>(cfg, "cb_UseDHCP").Checked = true;
                Ctl<TextBox>(cfg, "txt_ServerAddress").Text = "10.1.2.3";
                Ctl<Button>(cfg, "btn_Save").PerformClick();
            });
            // Counting CONFIG lines rather than finding one ensures this is the second write.
            Assert.True(Until(() => SimLines().Count(l => l.StartsWith("CONFIG ")) == 2), "page not written again");
            Assert.Equal("CONFIG server 10.1.2.3:3100; address 0.0.0.0 mask 0.0.0.0 dns 0.0.0.0 gateway 0.0.0.0; networks 1; ssid1 Warehouse WPA key A1B2C3D4E5",
                SimLines().Last(l => l.StartsWith("CONFIG ")));
        }

        [Fact]
        public void FirmwareImagesAreUploadedAndTheOldSensorApplicationRemoved()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wifi-fw-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Seed 7 gives the same 1300 bytes on every run, so the expected CRC is stable.
                byte[] image = new byte[1300];
                new Random(7).NextBytes(image);
                Upload(Path.Combine(dir, "senapp_v2.img"), image);
                // {0:X8} formats the CRC as eight uppercase hex digits.
                Assert.Contains(string.Format("Verified: SenApp file 003 1300 bytes CRC {0:X8}", Crc32(image)), Shown());
                // Take(3) checks the first three list entries in this order.
                Assert.Equal(new[] { "Old sensor application file removed", "OK", "File 002 deleted" }, Shown().Take(3));

                int before = acks;
                // The second image is the first 700 bytes of the first one; the wait needs three
                // more acknowledgements and the verified line carrying that slice's CRC.
                Upload(Path.Combine(dir, "gwapp_v2.img"), image.Take(700).ToArray());
                Assert.True(Until(() => acks >= before + 3 && Shown().Contains(string.Format("Verified: GWApp 700 bytes CRC {0:X8}, loading", Crc32(image.Take(700).ToArray())))));
                Click("pbFileSee", "2 files");
                Assert.Equal(new[] { "2 files", "File 003 SenApp 1300 bytes", "File 001 GWApp 700 bytes" }, Shown().Skip(1).Take(3));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void RecoverSavesBothPagesToTheDesktopLogAndResetsTheBoard()
        {
            // A temporary XDG config directory whose user-dirs.dirs names a Desktop folder inside
            // it, so the log written to the desktop lands where the test reads it.
            string xdg = Path.Combine(Path.GetTempPath(), "wifi-xdg-" + Guid.NewGuid().ToString("N"));
            string desktop = Path.Combine(xdg, "Desktop");
            Directory.CreateDirectory(desktop);
            File.WriteAllText(Path.Combine(xdg, "user-dirs.dirs"), "XDG_DESKTOP_DIR=\"" + desktop + "\"\n");
            string oldXdg = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // The variable is process-wide, so the old value is restored in finally.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", xdg);
            try
            {
                // 1024 characters, "AB" repeated 512 times, sent after "FW" as raw command text.
                string page = string.Concat(Enumerable.Repeat("AB", 512));     // a board left with a broken page
                form.SendMessageFromCommandString("FW" + page);
                Assert.True(Until(() => acks >= 2));

                Ctl<Button>("pbWriteGWCFG").PerformClick();
                // A second bare "CMD " line is taken as the console having reconnected after the
                // reset.
                Assert.True(Until(() => SimLines().Count(l => l == "CMD ") == 2), "console not reconnected");
                // CMD FW lines are left out, leaving the commands around the click in order,
                // ending with the empty one from the reconnect.
                Assert.Equal(new[] { "", "FR", "FN", "RA", "" }, SimLines().Where(l => l.StartsWith("CMD ") && !l.StartsWith("CMD FW")).Select(l => l.Substring(4)));
                Assert.StartsWith("CONFIG server 127.0.0.1:3000", SimLines().Last(l => l.StartsWith("CONFIG ")));

                // Single requires exactly one matching log file in the temp desktop.
                string log = File.ReadAllText(Directory.GetFiles(desktop, "MOWIDEBUG_*.txt").Single());
                Assert.Contains("GWCFG=" + page, log);
                Assert.Contains("SCFG=A1860100", log);
                Assert.True(Until(() => acks >= 5), "board did not answer after the reset");
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldXdg);
                Directory.Delete(xdg, true);
            }
        }

        void Upload(string file, byte[] image)
        {
            File.WriteAllBytes(file, image);
            // The match picks the file dialog by its Open button, since its type is plain Form.
            WithDialog<Form>("pbLoadImage", dlg =>
            {
                // Mono's file dialog: type the path into the file name box and press Open, as a user does.
                ComboBox name = All(dlg).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = file;
                All(dlg).OfType<Button>().First(b => b.Text == "Open").PerformClick();
            }, f => All(f).OfType<Button>().Any(b => b.Text == "Open"));
        }

        void Click(string button, string answer)
        {
            int before = acks;
            Ctl<Button>(button).PerformClick();
            // Needs both a new acknowledgement since the click and a list entry starting with the
            // answer; the message names the button and the text.
            Assert.True(Until(() => acks > before && Shown().Any(l => l.StartsWith(answer))), button + ": no \"" + answer + "\"");
        }

        // Clicks the button and works the modal form it opens (its click blocks in ShowDialog) as a user does.
        void WithDialog<T>(string button, Action<T> action, Func<T, bool> match = null) where T : Form
        {
            // The click blocks in ShowDialog, so the dialog is worked from a WinForms timer whose
            // Tick runs inside that modal loop.
            bool seen = false;
            Exception error = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f != form && f.Visible && (match == null || match(f)));
                if (dlg == null) return;
                // Stopped before the action runs, so a message loop nested in the action cannot
                // start a second pass over the same dialog.
                timer.Stop();
                seen = true;
                // An exception thrown in the tick would reach the message loop, not the test, so
                // it is kept and rethrown after the click returns.
                try { action(dlg); }
                catch (Exception ex) { error = ex; }
                // Closing the dialog ends ShowDialog and lets PerformClick return.
                if (dlg.Visible) dlg.Close();
            };
            timer.Start();
            Ctl<Button>(button).PerformClick();
            timer.Dispose();
            if (error != null) throw error;
            // If no matching form appeared, the click returned without one and this assertion
            // fails.
            Assert.True(seen, button + ": no dialog");
        }

        /// <summary>
        /// Depth-first: each child is followed by all of its descendants.
        /// </summary>
        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        T Ctl<T>(string name) where T : Control => Ctl<T>(form, name);

        /// <summary>
        /// Searches all descendants by name; Single throws unless exactly one control matches.
        /// </summary>
        static T Ctl<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        List<string> Shown() => Ctl<ListBox>("lbRXData").Items.Cast<string>().ToList();

        /// <summary>
        /// Copied under the lock, since the reader thread keeps appending.
        /// </summary>
        List<string> SimLines() { lock (simOut) return simOut.ToList(); }

        /// <summary>
        /// Checks done first, so a condition already true returns at once; otherwise pumps messages
        /// with DoEvents every 10 ms and returns false after ms, 5 s by default.
        /// </summary>
        static bool Until(Func<bool> done, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        static uint Crc32(byte[] data)
        {
            // Bitwise CRC-32 with the reflected polynomial 0xEDB88320, starting from all ones and
            // inverting the result; an empty array gives ~0xFFFFFFFF = 0.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return ~crc;
        }

        static string RepoDir([CallerFilePath] string source = "")
        {
            // Tries the test binaries' directory, then this source file's directory from
            // CallerFilePath, walking up each to the first ancestor that holds the simulator
            // script.
            foreach (string start in new[] { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(source) })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "stubs", "WifiBoardSimulator", "wifi_board_sim.py")))
                        return d.FullName;
            throw new DirectoryNotFoundException("stubs/WifiBoardSimulator not found");
        }
    }
}
