/*
 * Removes the activation key registered for this machine. Clicking the activate button disables
 * both buttons and starts a worker thread. The thread sends the typed key and the machine name to
 * an online deactivation service, deletes the local key file, and reports through the Dispatcher
 * into uxInfo. On success it waits one second, re-enables the buttons and raises FormClose. On a
 * reported failure or any exception it re-enables the buttons and shows a message. Cancel and
 * unloading also raise FormClose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.Serialization;
using Belvador;

namespace ZalleDex
{
    public partial class RemoveExtendedCapabilities : UserControl, ISelfClosingControl, IMainNavigation
    {
        public RemoveExtendedCapabilities()
        {
            InitializeComponent();
        }

        #region _ISelfClosingControl
        public Desktop DesktopInstance { get; set; }
        #endregion

        #region _IMainNavigation
        //the view passes up our desired action
        private EventHandler m_handler;

        /// <summary>
        /// CompareExchange installs the combined or reduced delegate only if m_handler is unchanged
        /// since it was read; otherwise the loop retries with the newer value.
        /// </summary>
        public event EventHandler FormClose
        {
            add
            {
                EventHandler handler = m_handler;
                EventHandler comparand;

                do
                {
                    comparand = handler;
                    EventHandler handler2 = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange(ref m_handler, handler2, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                EventHandler handler = m_handler;
                EventHandler comparand;

                do
                {
                    comparand = handler;
                    EventHandler handler2 = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange(ref m_handler, handler2, comparand);
                }
                while (handler != comparand);
            }
        }
        private void OnFormClose()
        {
            if (m_handler != null) m_handler(this, new EventArgs());
        }


        #endregion

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OnFormClose();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            OnFormClose();
        }

        /// <summary>
        /// Controls are changed here on the UI thread before the worker starts. The worker changes
        /// them only through Dispatcher.Invoke, because WPF controls belong to the thread that
        /// created them.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var welcome = new Welcome(this.DesktopInstance);
            uxActivate.IsEnabled = false;
            uxCancel.IsEnabled = false;
            uxInfo.Children.Clear();
            uxInfo.Children.Add(new Label() { Content = "Removing Activation Key" });

            // The lambda parameter keys receives uxKey.Text, passed by Start below.
            Thread deactivateKey = new Thread( new ParameterizedThreadStart(
                (keys) =>
                {
                    try
                    {
                        string MEALocaton = Desktop.MEA_API_Location;
                        // The query value is the Base64 of the UTF-8 text key|machine name.
                        String encodedUser = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}|{1}", keys, Environment.MachineName)));

                        string keyvalidate = string.Format(MEALocaton + "/xml/DeactivateActivationKey?key={0}", encodedUser);

                        // XDocument.Load fetches the URL synchronously on this worker thread.
                        // Single throws unless exactly one Result element exists, and that
                        // exception lands in the outer catch.
                        XDocument document = XDocument.Load(keyvalidate);
                        String result = document.Descendants("Result").Single().Value;

                        // The key file name is the Base64 of the machine name with the trailing =
                        // padding trimmed. A machine named PC gives UEM=, so the file is UEM.ky in
                        // Desktop.Directory.
                        String encodedClient = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}",  Environment.MachineName))).TrimEnd(new char[] { '=' });
                        string fullfilepath = Desktop.Directory + "\\" + encodedClient + ".ky";

                        // The local file is removed before the result is checked, so it is deleted
                        // even when the service reports failure.
                        if (File.Exists(fullfilepath))
                        {
                            File.Delete(fullfilepath);
                        }

                        // Only this exact text counts as failure; any other Result value takes the
                        // success path.
                        if (result.Equals("Deactivation Failed"))
                        {
                            this.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    uxActivate.IsEnabled = true;
                                    uxCancel.IsEnabled = true;
                                    uxInfo.Children.Clear();
                                    uxInfo.Children.Add(new Label() { Content = "Incorrect activaiton key. Try typing it in again." });
                                    uxInfo.Children.Add(new Label() { Content = "If your problem persists please contact support." });
                                }));

                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(
                               () =>
                               {
                                   uxInfo.Children.Add(new Label() { Content = "Deactivation was successfully." });
                               }));
                            try
                            {
                                // Keeps the success message visible for one second before the form
                                // closes.
                                Thread.Sleep(1000);
                                this.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    uxActivate.IsEnabled = true;
                                    uxCancel.IsEnabled = true;
                                    // FormClose is raised on the UI thread here, so its handlers
                                    // can touch UI elements.
                                    OnFormClose();
                                }));
                            }
                            catch(Exception ex)
                            {
                                this.Dispatcher.Invoke(new Action(
                                    () =>
                                    {
                                        uxActivate.IsEnabled = true;
                                        uxCancel.IsEnabled = true;
                                        uxInfo.Children.Add(new Label() { Content = "Removel of key failed.  Please try again." });
                                    }));
                            }
                            
                        }
                    }
                    catch (Exception ex)
                    {
                        Desktop.Log(ex.Message);
                        this.Dispatcher.Invoke(new Action(
                            () =>
                            {
                                uxActivate.IsEnabled = true;
                                uxCancel.IsEnabled = true;
                                uxInfo.Children.Clear();
                                uxInfo.Children.Add(new Label() { Content = "Unable to verify key against online database." });
                            }));
                    }
                }))
                {
                    // Sets the worker's culture to en-US, so culture-dependent formatting and
                    // parsing on that thread do not follow the machine's settings.
                    CurrentCulture = CultureInfo.GetCultureInfo("en-US")
                };

            // The key text is read here on the UI thread and handed to the worker as its argument.
            deactivateKey.Start(uxKey.Text);
        }
    }
}
