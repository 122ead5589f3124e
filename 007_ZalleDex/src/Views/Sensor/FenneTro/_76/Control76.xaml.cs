/*
 * Builds a page that queues one control message for a sensor's relay. Page_Load shows the latest
 * reading and any pending-command warning, then resets two pieces of shared state: relay, the
 * three-step image cycle, and isTimerActive, which shows or hides the seconds field. ChangeIMG and
 * TimeChange change that state from clicks and write their results into uxImgChangeValue and
 * uxTimeChangeValue. Save_Click reads those two text fields rather than the fields, records a
 * ControlMessage notification, and marks the sensor as having a pending command. After the
 * attempt, success or failure, the page hides its inputs and shows only a status message.
 */
using Belvador;
using EllaTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Timers;

namespace ZalleDex.Views.Sensor.FenneTro._76
{
    public partial class Control76 : UserControl, ZalleDex.ISensor, IDesktopInstance
    {
        private Desktop _DesktopInstance;
        public Desktop DesktopInstance { get => _DesktopInstance; set => _DesktopInstance = value; }

        public Control76()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Reads and writes the DataContext, so the page and its bindings always see the same
        /// sensor object.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get
            {
                return DataContext as Belvador.Sensor;
            }
            set
            {
                DataContext = value;
            }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {

            BasicControl bc = new BasicControl();
            bc.SetSensorAttributes(Sensor.SensorID);

            BasicControl ai = null;
            // A sensor with no last data message skips the application lookup, leaves ai null and
            // falls to "No Current Message".
            if (Sensor.LastDataMessage != null)
                ai = (BasicControl)BasicControl.LoadBelvadorApplication(Sensor.FirmwareVersion, Sensor.LastDataMessage.Data, Sensor.BelvadorApplicationID, Sensor.SensorID);

            // The reading counts as current only if the last communication is less than one day
            // old and no more than five minutes ahead of UtcNow; a sensor last heard 30 hours ago
            // shows "No Current Message".
            if (ai != null && Sensor.LastCommunicationDate > DateTime.UtcNow.AddDays(-1) && Sensor.LastCommunicationDate < DateTime.UtcNow.AddMinutes(5))
            {
                uxLastReading.Content = "Last Reading: " + ai.NotificationString;
            }
            else
            {
                uxLastReading.Content = "No Current Message";
            }

            if (Sensor.PendingActionControlCommand)
            {
                uxPendingLastActionCommand.Text = string.Format("There is already a pending control message for this sensor, sending another may prevent the first from taking effect");
                 
            }


            // Starts the cycle at "off" with the timer inactive; this matches the defaults set
            // below, where image 1 shows and the value field holds "1".
            relay = "off";
            isTimerActive = false;
            List<ComboboxPairs> list = new List<ComboboxPairs>();

            // The list has one entry with value 1, so SelectedIndex 0 always selects value 1.
            list.Add(new ComboboxPairs("Set " + BasicControl.Relay1Name(Sensor.SensorID), 1)); 

            uxRelay.Visibility = Visibility.Visible;
            uxRelay.DisplayMemberPath = "Display";
            uxRelay.SelectedValuePath = "Value";
            uxRelay.ItemsSource = list;
            uxRelay.SelectedIndex = 0;


            uxChangeImg1.Visibility = Visibility.Visible;
            uxImgChangeValue.Text = "1";

            uxTimeChange1.Visibility = Visibility.Visible;
            uxTimeChangeValue.Text = "0";

            uxSave.Visibility = Visibility.Visible;

        }



        #region My Code
        /// <summary>
        /// isTimerActive is true while uxTimeChange2 and the seconds field are visible; relay holds
        /// "off", "on" or "toggle" and always moves in that order.
        /// </summary>
        bool isTimerActive;
        string relay;
        private void ChangeIMG(object sender, RoutedEventArgs e)
        {
            // Each click moves to the next state, hides the old image, shows the new one and
            // writes its number, giving off→on→toggle→off with values 1→2→3→1. A null relay,
            // possible before Page_Load runs, falls to default and changes nothing.
            switch (relay)
            {
                case "off":
                    relay = "on";
                    uxChangeImg1.Dispatcher.Invoke(() =>
                    {
                        uxChangeImg1.Visibility = Visibility.Hidden;
                    });
                    uxChangeImg2.Dispatcher.Invoke(() =>
                    {
                        uxChangeImg2.Visibility = Visibility.Visible;
                    });
                    uxImgChangeValue.Dispatcher.Invoke(() =>
                    {
                        uxImgChangeValue.Text = "2";
                    });
                    break;

                case "on":
                    relay = "toggle";
                    uxChangeImg2.Dispatcher.Invoke(() =>
                    {
                        uxChangeImg2.Visibility = Visibility.Hidden;
                    });
                    uxChangeImg3.Dispatcher.Invoke(() =>
                    {
                        uxChangeImg3.Visibility = Visibility.Visible;
                    });
                    uxImgChangeValue.Dispatcher.Invoke(() =>
                    {
                        uxImgChangeValue.Text = "3";
                    });
                    break;

                case "toggle":
                    relay = "off";
                    uxChangeImg3.Dispatcher.Invoke(() =>
                    {
                        uxChangeImg3.Visibility = Visibility.Hidden;
                    });
                    uxChangeImg1.Dispatcher.Invoke(() =>
                    {
                        uxChangeImg1.Visibility = Visibility.Visible;
                    });
                    uxImgChangeValue.Dispatcher.Invoke(() =>
                    {
                        uxImgChangeValue.Text = "1";
                    });
                    break;
                default:
                    break;
            }

        }

        private void TimeChange(object sender, RoutedEventArgs e)
        {
            // Both branches reset the text to "0", so turning the timer off and on again drops any
            // value typed earlier.
            if (isTimerActive == false)
            {
                uxTimeChange1.Dispatcher.Invoke(() =>
                {
                    uxTimeChange1.Visibility = Visibility.Hidden;
                });
                uxTimeChange2.Dispatcher.Invoke(() =>
                {
                    uxTimeChange2.Visibility = Visibility.Visible;
                });
                uxTimeChangeValue.Dispatcher.Invoke(() =>
                {
                    uxTimeChangeValue.Visibility = Visibility.Visible;
                    uxTimeChangeValue.Text = "0";
                });
                isTimerActive = true;
            }
            else
            {
                // Hiding the field keeps its text "0", so Save_Click then sends zero seconds.
                uxTimeChange2.Dispatcher.Invoke(() =>
                {
                    uxTimeChange2.Visibility = Visibility.Hidden;
                });
                uxTimeChange1.Dispatcher.Invoke(() =>
                {
                    uxTimeChange1.Visibility = Visibility.Visible;
                });
                uxTimeChangeValue.Dispatcher.Invoke(() =>
                {
                    uxTimeChangeValue.Visibility = Visibility.Hidden;
                    uxTimeChangeValue.Text = "0";
                });
                isTimerActive = false;
            }
        }


        private void Save_Click(object sender, RoutedEventArgs e)
        {
            bool bMessageQueued = false;
            // whichRelay is the 1, 2 or 3 that ChangeIMG wrote, not the combo box choice.
            int whichRelay = uxImgChangeValue.Text.ToInt();
            bool state = uxRelay.SelectedValue.ToInt() == 1;
            int Seconds;
            // An empty seconds field counts as 0 instead of being passed to ToInt.
            if (string.IsNullOrEmpty(uxTimeChangeValue.Text)) Seconds = 0; else Seconds = uxTimeChangeValue.Text.ToInt();
            
            try
            {
                new NotificationRecorded()
                {
                    SentToDeviceID = Sensor.SensorID,
                    QueueID = NotificationRecorded.NextQueueID(Sensor.SensorID),
                    NotificationDate = DateTime.UtcNow,
                    NotificationType = eNotificationType.ControlMessage,
                    SerializedRecipientProperties = string.Format("{0}|0|{1}|0", whichRelay, Seconds)
                }.Save();

                // The notification is saved before the sensor is flagged, and on the next load
                // this flag makes Page_Load show the pending-command warning.
                Sensor.PendingActionControlCommand = true;
                Sensor.Save();


                // Set only after both saves return, so the finally block shows the success view
                // only when nothing threw.
                bMessageQueued = true;
            }
            catch (Exception ex)
            {
                // The failure view hides the same controls as the success view, so no second send
                // can be started from this page until it is loaded again.
                Desktop.Log(ex.Message);
                uxTimeChange1.Dispatcher.Invoke(() =>
                {
                    uxTimeChange1.Visibility = Visibility.Hidden;
                });
                uxTimeChange2.Dispatcher.Invoke(() =>
                {
                    uxTimeChange2.Visibility = Visibility.Hidden;
                });
                uxTimeChangeValue.Dispatcher.Invoke(() =>
                {
                    uxTimeChangeValue.Visibility = Visibility.Hidden;
                });
                uxChangeImg3.Dispatcher.Invoke(() =>
                {
                    uxChangeImg3.Visibility = Visibility.Hidden;
                });
                uxChangeImg2.Dispatcher.Invoke(() =>
                {
                    uxChangeImg2.Visibility = Visibility.Hidden;
                });
                uxChangeImg1.Dispatcher.Invoke(() =>
                {
                    uxChangeImg1.Visibility = Visibility.Hidden;
                });
                uxRelay.Dispatcher.Invoke(() =>
                {
                    uxRelay.Visibility = Visibility.Hidden;
                });
                uxLastReading.Dispatcher.Invoke(() =>
                {
                    uxLastReading.Visibility = Visibility.Hidden;
                });
                uxSave.Dispatcher.Invoke(() =>
                {
                    uxSave.Visibility = Visibility.Hidden;
                });
                uxPendingLastActionCommand.Dispatcher.Invoke(() =>
                {
                    uxPendingLastActionCommand.Visibility = Visibility.Visible;
                    uxPendingLastActionCommand.Text = "Send Control Failed. If Problem Persists Contact Support";
                });
            }
            finally
            {
                // When an exception was caught this flag is still false, so this block adds
                // nothing to the failure view.
                if (bMessageQueued)
                {
                    uxTimeChange1.Dispatcher.Invoke(() =>
                    {
                        uxTimeChange1.Visibility = Visibility.Hidden;
                    });
                    uxTimeChange2.Dispatcher.Invoke(() =>
                    {
                        uxTimeChange2.Visibility = Visibility.Hidden;
                    });
                    uxTimeChangeValue.Dispatcher.Invoke(() =>
                    {
                        uxTimeChangeValue.Visibility = Visibility.Hidden;
                    });
                    uxChangeImg3.Dispatcher.Invoke(() =>
                    {
                        uxChangeImg3.Visibility = Visibility.Hidden;
                    });
                    uxChangeImg2.Dispatcher.Invoke(() =>
                    {
                        uxChangeImg2.Visibility = Visibility.Hidden;
                    });
                    uxChangeImg1.Dispatcher.Invoke(() =>
                    {
                        uxChangeImg1.Visibility = Visibility.Hidden;
                    });
                    uxRelay.Dispatcher.Invoke(() =>
                    {
                        uxRelay.Visibility = Visibility.Hidden;
                    });
                    uxLastReading.Dispatcher.Invoke(() =>
                    {
                        uxLastReading.Visibility = Visibility.Hidden;
                    });
                    uxSave.Dispatcher.Invoke(() =>
                    {
                        uxSave.Visibility = Visibility.Hidden;
                    });
                    uxPendingLastActionCommand.Dispatcher.Invoke(() =>
                    {
                        uxPendingLastActionCommand.Visibility = Visibility.Visible;
                        uxPendingLastActionCommand.Text = "There is now a pending control message for this sensor, sending another may prevent the first from taking effect";
                    });
                }
            }
        }
        #endregion
    }
}
