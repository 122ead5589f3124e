/*
 * Activates the program from a key typed into uxKey. Two fixed key strings only toggle the
 * desktop's uxAdmin element and show the Welcome content. Any other key is sent on a background
 * thread, together with the machine name, to the online service under Desktop.MEA_API_Location,
 * and a successful reply is handed to ExpressUpgrade.exe. If the lookup throws, the control shows
 * manual-activation text and an encoded key the user can copy; NoInternetSave_Click then runs
 * ExpressUpgrade.exe with a pasted key and checks Desktop.ProgramLevel to see whether it worked.
 * Worker threads touch controls only through Dispatcher.Invoke, and FormClose tells the host to
 * close the control.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Belvador;

namespace ZalleDex
{
    public partial class ExtendedCapabilities : UserControl, ISelfClosingControl, IMainNavigation
    {
        /// <summary>
        /// Host desktop; it must be set before the activate button is clicked, because the two
        /// fixed-key branches dereference it without a null check.
        /// </summary>
        public Desktop DesktopInstance { get; set; }

        public ExtendedCapabilities()
        {
            InitializeComponent();
        }
        public event EventHandler FormClose;
        /// <summary>
        /// Raises FormClose only if a handler is attached; it is called from Cancel, from
        /// unloading, and on the UI thread after a successful online activation or offline check.
        /// </summary>
        void OnFormClose()
        {
            if (FormClose != null)
                FormClose(this, new EventArgs());
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OnFormClose();
        }

        /// <summary>
        /// Unloading also raises FormClose, so the host is told the control is gone however it left
        /// the visual tree.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            OnFormClose();
        }

        /// <summary>
        /// Handles the activate button. Disabling both buttons stops a second lookup from starting
        /// while one runs; every path below turns them back on except the two fixed keys, which
        /// replace the main content instead.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Built before the key is checked but used only by the two fixed-key branches.
            Welcome welcome = new Welcome(DesktopInstance);
            
            uxActivate.IsEnabled = false;
            uxCancel.IsEnabled = false;


            uxInfo.Children.Clear();
            uxInfo.Children.Add(new Label(){Content="Validating Activation Key"});
            
            // Exact, case-sensitive match; these two strings never reach the online service.
            switch (uxKey.Text)
            {
                case "IMEFA1ON":
                    this.DesktopInstance.uxAdmin.Visibility = System.Windows.Visibility.Visible;
                    DesktopInstance.SetMainContent(welcome);
                    return;
                case "IMEFA0OFF":
                    this.DesktopInstance.uxAdmin.Visibility = System.Windows.Visibility.Collapsed;
                    DesktopInstance.SetMainContent(welcome);
                    return;
                default:
                    break;
            }

            // Runs on a separate thread with uxKey.Text passed in as the parameter, so the key is
            // captured at click time instead of being read from the control off the UI thread.
            ParameterizedThreadStart tworker = new ParameterizedThreadStart((keys) =>
                {
                    try
                    {
                        String mea = Desktop.MEA_API_Location;
                        // Joins key and machine name with '|' and Base64-encodes the UTF-8 bytes,
                        // e.g. key ABC on machine PC1 gives "ABC|PC1" and then QUJDfFBDMQ==; the
                        // offline branch below builds the same value.
                        String encKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}|{1}", keys, Environment.MachineName)));
                        String Url = mea + String.Format(@"/xml/RetreiveActivationKey?key={0}", encKey);

                        // Synchronous HTTP fetch and XML parse; a network, HTTP or XML error
                        // throws to the outer catch, which switches to manual activation.
                        XDocument document = XDocument.Load(Url);

                        // Single throws unless exactly one Result element exists, and that also
                        // ends in the manual-activation branch.
                        String resultvalue = document.Descendants("Result").Single().Value;

                        // This literal reply marks a rejected key: the buttons come back, the user
                        // is asked to retype, and no process is started.
                        if (resultvalue.Equals("Activation Failed"))
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                                {
                                    uxActivate.IsEnabled = true;
                                    uxCancel.IsEnabled = true;

                                    uxInfo.Children.Clear();
                                    uxInfo.Children.Add(new Label() { Content = "Incorrect activaiton key. Try typing it in again." });
                                    uxInfo.Children.Add(new Label() { Content = "If your problem persists please contact support." });
                                }));
                            return;
                        }


                        var result = UTF8Encoding.UTF8.GetString(Convert.FromBase64String(resultvalue)).Split('|');

                        this.Dispatcher.Invoke(new Action(() =>
                            {
                                uxInfo.Children.Add(new Label() { Content = "Activation Key verified successfully." });
                            }));

                        // The inner try keeps a failure to launch the upgrader apart from a
                        // failure to reach the service, so it gets its own message instead of the
                        // manual-activation branch.
                        try
                        {

                            // The Base64 reply itself, not its decoded parts, is passed as the
                            // argument to ExpressUpgrade.exe in the program directory.
                            System.Diagnostics.Process.Start(Desktop.Directory + @"\ExpressUpgrade.exe ", resultvalue);

                            // Waits one second on the worker thread after starting the upgrader,
                            // then turns the buttons back on and raises FormClose on the UI
                            // thread.
                            Thread.Sleep(1000);
                            this.Dispatcher.Invoke(new Action(() =>
                                {
                                    uxActivate.IsEnabled = true;
                                    uxCancel.IsEnabled = true;
                                    OnFormClose();
                                }));

                        }
                        catch(Exception ex)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                                {
                                    uxActivate.IsEnabled = true;
                                    uxCancel.IsEnabled = true;
                                    uxInfo.Children.Add(new Label() { Content = "Local key generation failed.  Please try again." });
                                }));
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any failure of the lookup, including a malformed reply, ends here: the
                        // message is logged and the UI offers manual activation.
                        Desktop.Log(ex.Message);
                        this.Dispatcher.Invoke(new Action(() =>
                            {
                                uxActivate.IsEnabled = true;
                                uxCancel.IsEnabled = true;

                                uxInfo.Children.Clear();
                                uxInfo.Children.Add(new Label() { Content = "Unable to verify key against online database." });

                                // The ManualActivation theme resource is '|'-separated text; each
                                // piece becomes one Label, because the Add below is the loop's
                                // only statement.
                                String[] manual = Desktop.themeDict["ManualActivation"].ToString().Split('|');
                                for (int i = 0; i < manual.Length; i++)

                                uxInfo.Children.Add(new Label() { Content = manual[i] });

                                uxNoInternet.Visibility = System.Windows.Visibility.Visible;
                                // Reads uxKey.Text on the UI thread and encodes it exactly as the
                                // online request did, so the user can copy the value that would
                                // have been sent.
                                uxEncodedKey.Text = Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}|{1}", uxKey.Text, Environment.MachineName)));
                                
                            }));
                    }
                });

            // Fixes the worker's culture to en-US, so culture-sensitive formatting on that thread
            // does not follow the user's regional settings.
            Thread lookupthread = new Thread(tworker) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") };
            lookupthread.Start(uxKey.Text);
        }

        /// <summary>
        /// Offline path: hands the pasted key to ExpressUpgrade.exe, then checks five seconds later
        /// whether Desktop.ProgramLevel has left Free.
        /// </summary>
        private void NoInternetSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                System.Diagnostics.Process.Start(Desktop.Directory + @"\ExpressUpgrade.exe ", uxNewKey.Text);
                (uxInfo.Children[0] as Label).Content = "Validating Activation Key";

                // The worker waits five seconds on its own thread so the UI stays responsive, then
                // reads the program level once.
                ThreadStart workerthread = new ThreadStart(()=>
                    {
                        Thread.Sleep(5000);

                        // Any level other than Free counts as success: the key box is cleared and
                        // the offline panel hidden, then after two more seconds FormClose is
                        // raised.
                        if (Desktop.ProgramLevel() != eProgramLevel.Free)
                        {

                            this.Dispatcher.Invoke(new Action(()=>{
                                uxInfo.Children.Clear();
                                uxInfo.Children.Add(new Label() { Content = "Activation Key verified successfully."});
                                uxKey.Text = "";
                                uxNoInternet.Visibility = System.Windows.Visibility.Collapsed;
                            }));

                            Thread.Sleep(2000);

                            this.Dispatcher.Invoke(new Action(() =>
                                {
                                    OnFormClose();
                                }));
                        }
                        else
                        {
                            // The program is still Free, so the first info label turns red with
                            // the failure text; the buttons stay as they are.
                            this.Dispatcher.Invoke(new Action(() =>
                                {
                                    (uxInfo.Children[0] as Label).Content = "Invalid offline activation key.";
                                    (uxInfo.Children[0] as Label).Foreground = Brushes.Red;

                                }));
                        }
                    });

                Thread statusthread = new Thread(workerthread) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") };
                statusthread.Start();
            }
            catch (Exception ex)
            {
                (uxInfo.Children[0] as Label).Content = "Failure during offline activation";
                (uxInfo.Children[0] as Label).Foreground = Brushes.Red;
                // A failure to start the process is logged and shown in the first info label, and
                // no worker thread is started.
                Desktop.Log(ex.Message);
            }
        }

        /// <summary>
        /// Selects the whole encoded key whenever the box gains focus, so it can be copied in one
        /// go.
        /// </summary>
        private void uxEncodedKey_Focus(object sender, EventArgs e)
        {
            uxEncodedKey.SelectAll();
            uxEncodedKey.Focus();
            
        }

        private void Clipboard_Click(object sender, RoutedEventArgs e)
        {
            // Copies the encoded key to the clipboard so it can be pasted elsewhere.
            Clipboard.SetText(uxEncodedKey.Text);
        }
    }
}
