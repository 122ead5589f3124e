/*
 * Adds a gateway by looking up its details from a web service using the gateway ID and code the
 * user enters, then saving it locally. The save handler validates input on the UI thread, then
 * starts a worker thread that downloads and parses the lookup XML. It checks the gateway type
 * against the stored types, inserts the record, and adds it to the desktop's gateway list. Every
 * UI change from the worker goes back through the Dispatcher. Failed lookups reveal a Manual
 * button that leads to manual entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using EllaTix;

namespace ZalleDex.Views.Sensor
{
    /// <summary>
    /// Interaction logic for AddGateway.xaml
    /// </summary>
    public partial class AddGateway : UserControl, IMainNavigation, IDesktopInstance
    {
        /// <summary>
        /// Must be assigned before any button is clicked, because every handler uses it to navigate
        /// or to reach the shared gateway list.
        /// </summary>
        public Desktop DesktopInstance { get; set; }

        public AddGateway()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reloads all gateway types on each call and scans them in order, returning true on the
        /// first matching GatewayTypeID.
        /// </summary>
        public bool GatewayTypeFound(Belvador.Gateway gate)
        {
            foreach (Belvador.GatewayType gateType in Belvador.GatewayType.LoadAll())
            {
                if (gate.GatewayTypeID == gateType.GatewayTypeID)
                    return true;
            }
            return false;
        }

        private void Manually_Add_Click(object sender, RoutedEventArgs e)
        {
            // Reached from the Manual button, which is shown only after a lookup has failed.
            DesktopInstance.SetMainContent(new ManualGatewayAdd());
        }

        public void Save_Click(object sender, RoutedEventArgs e)
        {
            bool hasInputError = false;

            // Both buttons stay disabled while a lookup runs so it cannot be submitted twice.
            // Every outcome below re-enables them.
            uxSave.IsEnabled = false;
            uxCancel.IsEnabled = false;
            Manual.Visibility = Visibility.Hidden;
            uxErrorGatewayID.Content = " ";
            uxErrorGatewayCode.Content = " ";

            // The code treats long.MinValue from ToLong as meaning the text could not be read as
            // an ID.
            long id = uxGatewayID.Text.ToLong();
            if (id == long.MinValue)
            {
                uxErrorGatewayID.Content = "Invalid GatewayID";
                hasInputError = true;
            }

            // The check digit is validated only when the ID parsed. An unparsable ID therefore
            // flags only the code when the code is empty, rather than calling the validator with
            // the failure value.
            if (string.IsNullOrEmpty(uxGatewayCode.Text) || (id != long.MinValue && !Belvador.BelvadorUtil.ValidateCheckDigit(id, uxGatewayCode.Text)))
            {
                uxErrorGatewayCode.Content = "Invalid Gateway Code";
                hasInputError = true;
            }

            if(hasInputError)
            {
                uxSave.IsEnabled = true;
                uxCancel.IsEnabled = true;
                uxMessage.Content = "Unable to download gateway information.";
                return;
            }

            Belvador.Gateway targetGateway = (e.Source as Button).DataContext as Belvador.Gateway;
            uxMessage.Content = "Downloading gateway information.";
            // The worker receives the ID and code as a list captured at start, because WPF text
            // boxes cannot be read from a non-UI thread.
            Thread test = new Thread(new ParameterizedThreadStart(delegate(object list)
                {
                    try
                    {
                        string gateID = (list as List<string>)[0];
                        string checkDigit = (list as List<string>)[1];
                        // The host is argument {2}, so the string begins with it, while the ID and
                        // check digit fill the query parameters.
                        string xDocURL = string.Format("{2}/xml/LookUpGateway?GatewayID={0}&checkDigit={1}", gateID, checkDigit, Desktop.LookUpHost);

                        XDocument gateway;
                        // With DTD processing prohibited, a response containing a DTD makes the
                        // reader throw, and the catch block below handles it.
                        using (XmlReader reader = XmlReader.Create(xDocURL, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                            gateway = XDocument.Load(reader);
                        // Only the first APILookUpGateway element is used. A missing attribute
                        // throws inside the projection, and a non-numeric type ID throws a format
                        // error that the catch maps to an invalid code.
                        Belvador.Gateway gate = (from g in gateway.Descendants("APILookUpGateway")
                                               select new Belvador.Gateway()
                                               {
                                                   GatewayID = Convert.ToInt64(gateID),
                                                   Name = g.Attribute("GatewayName").Value,
                                                   RadioBand = g.Attribute("RadioBand").Value,
                                                   APNFirmwareVersion = g.Attribute("APNFirmwareVersion").Value,
                                                   GatewayFirmwareVersion = g.Attribute("GatewayFirmwareVersion").Value,
                                                   GatewayTypeID = Convert.ToInt64(g.Attribute("GatewayTypeID").Value),
                                                   MacAddress = g.Attribute("MacAddress").Value,
                                                   TransmitPower = g.Attribute("TransmitPower").Value.ToInt(),
                                                   CSNetID = 1
                                               }).FirstOrDefault();

                        // gate is null when the response contains no APILookUpGateway element.
                        if (gate != null)
                        {
                            // An unknown type is not inserted. The user is offered manual entry
                            // instead.
                            bool gateTypeHere = GatewayTypeFound(gate);
                            if (gateTypeHere == true)
                            {
                                gate.CSNetID = 1;
                                if (gate.GatewayTypeID == 7)
                                    gate.RequestConfigPage = true;
                                // A duplicate gateway makes this insert throw. The catch block
                                // recognises that case by the primary-key message text.
                                gate.ForceInsert();
                                gate.SuppressPropertyChangedEvent = false;
                                // Invoke runs the update on the UI thread and waits for it, so the
                                // list and controls are only touched there.
                                Dispatcher.Invoke(new Action(delegate()
                                {
                                    DesktopInstance.GatewayList.Add(gate);
                                    uxSave.IsEnabled = true;
                                    uxCancel.IsEnabled = true;
                                    uxMessage.Content = "Gateway added to database";
                                }));
                            }
                            else
                                Dispatcher.Invoke(new Action(delegate()
                                {
                                    uxSave.IsEnabled = true;
                                    uxCancel.IsEnabled = true;
                                    uxMessage.Content = "Unable to download gateway information!.";
                                    Manual.Visibility = Visibility.Visible;
                                }));
                        }
                        else
                            Dispatcher.Invoke(new Action(delegate()
                            {
                                uxSave.IsEnabled = true;
                                uxCancel.IsEnabled = true;
                                uxMessage.Content = "Unable to download gateway information!";
                                Manual.Visibility = Visibility.Visible;
                            }));
                    }
                    catch (Exception ex)
                    {
                        // The full exception is logged before the UI is updated, whichever message
                        // is then shown.
                        Desktop.Log(ex.ToString());
                        Dispatcher.Invoke(new Action(delegate()
                        {
                            uxSave.IsEnabled = true;
                            uxCancel.IsEnabled = true;
                            // The cases are told apart by substrings of the exception message.
                            // Anything unmatched falls through to the generic failure and reveals
                            // the Manual button.
                            if (ex.Message.Contains("PRIMARY KEY must be unique"))
                                uxMessage.Content = "This gateway already exists in the database!";
                            else if (ex.Message.Contains("Input string was not in a correct format"))
                                uxErrorGatewayCode.Content = "Invalid Gateway Code";
                            else
                            {
                                uxMessage.Content = "Unable to download gateway information!";
                                Manual.Visibility = Visibility.Visible;
                            }
                        }));
                    }
                }));
            // The en-US culture makes the worker's numeric conversions independent of the user's
            // locale settings.
            test.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            test.Start(new List<string>() { uxGatewayID.Text, uxGatewayCode.Text });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {         
            // Cancel discards the entered values and returns to the welcome view.
            DesktopInstance.SetMainContent(new Welcome(DesktopInstance));
        }
    }
}
