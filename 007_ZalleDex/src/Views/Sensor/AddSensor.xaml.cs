/*
 * Adds a sensor to the local database, either through a manual entry form or by looking up an ID
 * and check code on a remote host. Both paths first compare the current sensor count with the
 * limit for the license level. A lookup runs on a background thread: it builds a Sensor from the
 * returned XML and requires its application ID to exist locally before inserting it. Type 4
 * sensors also get a gateway record fetched and inserted. Every control change from that thread
 * goes through Dispatcher.Invoke, and every finishing path re-enables Save and Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Xml.Linq;
using System.Globalization;
using Belvador;
using EllaTix;
using ZalleDex;
using static Belvador.RendaDex;

namespace ZalleDex.Views.Sensor
{
    /// <summary>
    /// Interaction logic for AddSensor.xaml
    /// </summary>
    public partial class AddSensor : UserControl, IMainNavigation, IDesktopInstance
    {
        /// <summary>
        /// Must be set before any click. It supplies the sensor list that is counted and appended,
        /// and the main-content navigation.
        /// </summary>
        public Desktop DesktopInstance { get; set; }

        public AddSensor()
        {
            InitializeComponent();
        }

        private void Manually_Add_Click(object sender, RoutedEventArgs e)
        {
            // Maps the license level to a sensor limit. Free and any unlisted level give 0, so
            // even an empty list is blocked.
            eProgramLevel PLevel = Desktop.ProgramLevel();
            int iPLevel;
            string errormsg;
            switch (PLevel)
            {
                case eProgramLevel.Free:
                    errormsg = "License key must be entered before you can add sensors";
                    iPLevel = 0;
                    break;
                case eProgramLevel.Basic:
                    errormsg = "20 Sensor limit has been reached, please upgrade your licence";
                    iPLevel = 20;
                    break;
                case eProgramLevel.Advanced:
                    errormsg = "20 Sensor limit has been reached, please upgrade your licence";
                    iPLevel = 20;
                    break;
                case eProgramLevel.Gold:
                    errormsg = "50 Sensor limit has been reached, please delete one or more sensors first";
                    iPLevel = 50;
                    break;
                default:
                    errormsg = "Sensor limit has been reached, please upgrade your licence";
                    iPLevel = 0;
                    break;
            }

            // The check is greater-or-equal, so Basic with 20 sensors is refused while 19 passes.
            if (DesktopInstance.SensorList.Count >= iPLevel)
            {
                Desktop.Log(errormsg+" Current program level: " + PLevel);
                uxMessage.Content = errormsg;
                uxSave.IsEnabled = true;
                uxCancel.IsEnabled = true;
            }
            else
            {
                // Opens the manual entry form in place of this view.
                DesktopInstance.SetMainContent(new ManualSensorAdd());
            }

           
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the welcome view.
            DesktopInstance.SetMainContent(new Welcome(DesktopInstance));
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {

            // Save and Cancel are disabled while the work runs, to block repeat submissions. Every
            // exit below turns them back on, including the limit, validation, success and failure
            // paths.
            uxSave.IsEnabled = false;
            uxCancel.IsEnabled = false;
            Manual.Visibility = Visibility.Hidden;

            // A single space is the "no error" marker. The check further down treats any label
            // longer than one character as an error.
            uxErrorSensorID.Content = " ";
            uxErrorSensorCode.Content = " ";

            // A result of long.MinValue is reported below as an invalid ID.
            long SensorID = uxSensorID.Text.ToLong();


            // Applies the same license table as manual add, so a lookup cannot bypass the limit.
            eProgramLevel PLevel = Desktop.ProgramLevel();
            int iPLevel;
            string errormsg;
            switch (PLevel)
            {
                case eProgramLevel.Free:
                    errormsg = "License key must be entered before you can add sensors";
                    iPLevel = 0;
                    break;
                case eProgramLevel.Basic:
                    errormsg = "20 Sensor limit has been reached, please upgrade your licence";
                    iPLevel = 20;
                    break;
                case eProgramLevel.Advanced:
                    errormsg = "20 Sensor limit has been reached, please upgrade your licence";
                    iPLevel = 20;
                    break;
                case eProgramLevel.Gold:
                    errormsg = "50 Sensor limit has been reached, please delete one or more sensors first";
                    iPLevel = 50;
                    break;
                default:
                    errormsg = "Sensor limit has been reached, please upgrade your licence";
                    iPLevel = 0;
                    break;
            }

            if (DesktopInstance.SensorList.Count >= iPLevel)
            {
                Desktop.Log(errormsg + " Current program level: " + PLevel);
                uxMessage.Content = errormsg;
                uxSave.IsEnabled = true;
                uxCancel.IsEnabled = true;
            }
            else
            {

                if (SensorID == long.MinValue)
                {
                    uxErrorSensorID.Content = "Invalid SensorID";
                }
                // The check code is validated even when the ID is invalid, so both errors can
                // appear together.
                if (!BelvadorUtil.ValidateCheckDigit(uxSensorID.Text.ToLong(), uxSensorCode.Text))
                {
                    uxErrorSensorCode.Content = "Invalid Sensor Code";
                }
                // Either error stops the save here, with the buttons re-enabled and no lookup
                // started.
                if (uxErrorSensorID.Content.ToString().Length > 1 || uxErrorSensorCode.Content.ToString().Length > 1)
                {
                    uxSave.IsEnabled = true;
                    uxCancel.IsEnabled = true;
                }
                else
                {
                    uxMessage.Content = "Downloading sensor information.";

                    // The thread receives the ID and code texts as a two-item list. It also
                    // captures the parsed SensorID, which goes into the new Sensor.
                    Thread client = new Thread(delegate(object list)
                    {
                        try
                        {
                            string id = (list as List<string>)[0];
                            string check = (list as List<string>)[1];

                            // Argument order: {2} is the host, {0} the ID text and {1} the check
                            // code.
                            string requestString = string.Format("{2}/xml/LookUpSensor?sensorID={0}&checkDigit={1}", id, check, Desktop.LookUpHost);
                            // XDocument.Load fetches and parses the URL synchronously on this
                            // worker thread. Network or XML errors fall into the catch below.
                            XDocument document = XDocument.Load(requestString);
                            // Only the first APILookUpSensor element is used, and null results if
                            // there is none. A missing attribute makes .Value throw, which lands
                            // in the catch. Fields other than the attributes are filled with fixed
                            // values.
                            Belvador.Sensor sens = document.Descendants("APILookUpSensor").Select(s => new Belvador.Sensor() { AccountID = 0, SensorID = SensorID, BelvadorApplicationID = s.Attribute("ApplicationID").Value.ToLong(), SensorName = s.Attribute("SensorName").Value, SensorTypeID = s.Attribute("SensorTypeID").Value.ToLong(), FirmwareVersion = s.Attribute("FirmwareVersion").Value, PowerSourceID = s.Attribute("PowerSourceID").Value.ToLong(), RadioBand = s.Attribute("RadioBand").Value, LastCommunicationDate = new DateTime(2099, 1, 1), IsActive = true, IsSleeping = true, CSNetID = 1, ActiveStateInterval = 120, ReportInterval = 120, MinimumCommunicationFrequency = 245 }).FirstOrDefault();
                            
                            if (sens != null)
                            {
                                // The sensor's application ID must match an application already
                                // stored locally, or it is rejected and manual entry is offered.
                                bool foundapp = SensorTypefound(sens);
                                if (foundapp)
                                {
                                    sens.SetDefaults();
                                    // Inserting an ID that already exists throws. The catch
                                    // reports it through its duplicate-key text.
                                    sens.ForceInsert();

                                    string gatewayMessage = null;
                                    // Type 4 sensors also need a gateway row, but only if none
                                    // exists yet for this sensor ID.
                                    if (sens.SensorTypeID == 4)
                                    {
                                        Gateway gate = Gateway.LoadBySensorID(sens.SensorID);
                                        if (gate == null)
                                        {
                                            // The gateway lookup reuses the same check code
                                            // against the sensor ID.
                                            requestString = string.Format("{2}/xml/LookUpWifiGateway?SensorID={0}&checkDigit={1}", sens.SensorID, check, Desktop.LookUpHost);
                                            document = XDocument.Load(requestString);
                                            gate = document.Descendants("APILookUpGateway").Select(g => new Gateway() { GatewayID = g.Attribute("GatewayID").Value.ToLong(), Name = g.Attribute("GatewayName").Value, RadioBand = g.Attribute("RadioBand").Value, APNFirmwareVersion=g.Attribute("APNFirmwareVersion").Value, GatewayFirmwareVersion=g.Attribute("GatewayFirmwareVersion").Value, GatewayTypeID = g.Attribute("GatewayTypeID").Value.ToLong(), MacAddress = g.Attribute("MacAddress").Value, TransmitPower = g.Attribute("TransmitPower").Value.ToInt(), SensorID = sens.SensorID, CSNetID = 1 }).FirstOrDefault();
                                            if (gate != null)
                                            {
                                                
                                                // An unknown gateway type is not inserted. The
                                                // sensor stays inserted and only a note is added to
                                                // the final message.
                                                foundapp = GatewayTypeFound(gate);
                                                if (foundapp)
                                                {
                                                    gate.CSNetID = 1;
                                                    gate.ForceInsert();
                                                }
                                                else
                                                {
                                                    // Invoke is synchronous, so gatewayMessage is
                                                    // already set when the final message is built.
                                                    Dispatcher.Invoke((Action)delegate
                                                    {
                                                        uxMessage.Content = gatewayMessage = "This gateway type is not supported by express.";
                                                    });
                                                }
                                            }
                                            else
                                            {
                                                Dispatcher.Invoke((Action)delegate
                                                {
                                                    uxMessage.Content = gatewayMessage = "Unable to download gateway information!  Please contact technical support.";
                                                });
                                            }
                                       
                                        }
                                    }

                                    sens.SuppressPropertyChangedEvent = false;
                                    // The list change and the control updates run together on the
                                    // UI thread, because WPF controls can only be touched from the
                                    // thread that owns them.
                                    Dispatcher.Invoke((Action)delegate
                                    {
                                        DesktopInstance.SensorList.Add(sens);
                                        uxSave.IsEnabled = true;
                                        uxCancel.IsEnabled = true;
                                        // For example, a gateway download failure gives "Sensor
                                        // added to database. Unable to download gateway
                                        // information!..." instead of the plain success text.
                                        uxMessage.Content = gatewayMessage == null ? "Sensor added to database" : "Sensor added to database. " + gatewayMessage;
                                    });
                                }
                                else
                                {
                                    Dispatcher.Invoke((Action)delegate
                                    {
                                        uxSave.IsEnabled = true;
                                        uxCancel.IsEnabled = true;
                                        uxMessage.Content = "This is not a Sensor Type that Express is compatiable with.";
                                        // Shows the manual option so a sensor the lookup cannot
                                        // handle can still be entered by hand.
                                        Manual.Visibility = Visibility.Visible;
                                    });

                                }
                            }
                            else
                            {
                                Dispatcher.Invoke((Action)delegate
                                {
                                    uxSave.IsEnabled = true;
                                    uxCancel.IsEnabled = true;
                                    uxMessage.Content = "Unable to download sensor information!";
                                    Manual.Visibility = Visibility.Visible;
                                });
                            }

                        }
                        catch (Exception ex)
                        {

                            // The full exception, with its stack trace, is logged before the user
                            // sees a short message.
                            Desktop.Log(ex.ToString());
                            Dispatcher.Invoke((Action)delegate
                            {
                                uxSave.IsEnabled = true;
                                uxCancel.IsEnabled = true;
                                // A duplicate-key error means the sensor is already stored, so
                                // manual entry stays hidden. Any other failure offers the manual
                                // path.
                                if (ex.Message.Contains("PRIMARY KEY must be unique"))
                                {
                                    uxMessage.Content = "Sensor already exists in the database";
                                }
                                else
                                {
                                    uxMessage.Content = "Unable to download sensor information!";
                                    Manual.Visibility = Visibility.Visible;
                                }
                            });
                        }
                        
                    });
                    // Gives the worker the en-US culture, so culture-sensitive parsing and
                    // formatting there do not depend on the user's settings.
                    client.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
                    // The text boxes are read here on the UI thread and passed in, because the
                    // worker cannot read controls.
                    client.Start(new List<string>() { uxSensorID.Text, uxSensorCode.Text });
                }
            }
        }

        /// <summary>
        /// Loads every application on each call and returns true at the first matching ID. An empty
        /// table gives false.
        /// </summary>
        public bool SensorTypefound(Belvador.Sensor sens)
        {
            foreach (BelvadorApplication app in BelvadorApplication.LoadAll())
            {
                if(sens.BelvadorApplicationID == app.BelvadorApplicationID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same scan for gateway types: true on the first matching type ID, false if none matches.
        /// </summary>
        public bool GatewayTypeFound(Gateway gate)
        {
            foreach (GatewayType gt in GatewayType.LoadAll())
            {
                if (gate.GatewayTypeID == gt.GatewayTypeID)
                    return true;
            }
            return false;
        }
    }
}
