/*
 * Implements a WPF control that queues a relay command for the Belvador.Sensor held in
 * DataContext. Page_Load shows the last decoded reading and fills the relay list, then resets the
 * image-cycle and timer state. ChangeIMG and TimeChange step that state and write it into
 * uxImgChangeValue and uxTimeChangeValue. Save_Click reads those two text fields back to build and
 * save a control message. After any save attempt, the input controls are hidden and only a status
 * text stays visible. Page_Load reads Sensor without a null check, so DataContext must hold a
 * sensor by the time the control loads.
 */
using Belvador;
using EllaTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ZalleDex.Views.Sensor.FenneTro._12
{
    /// <summary>
    /// Interaction logic for Control12.xaml
    /// </summary>
    public partial class Control12 : UserControl, ISensor, IDesktopInstance
    {
        public Control12()
        {
            InitializeComponent();
        }
        #region IDesktopInstance
        private Desktop _DesktopInstance;
        public Desktop DesktopInstance { get { return _DesktopInstance; } set { _DesktopInstance = value; } }
        #endregion

        /// <summary>
        /// Current step of the image cycle: "off", "on" or "toggle". It matches which of
        /// uxChangeImg1..3 is visible and the digit "1".."3" in uxImgChangeValue.
        /// </summary>
        private string relay;
        /// <summary>
        /// True while the time input (uxTimeChange2 and uxTimeChangeValue) is shown; TimeChange
        /// flips it.
        /// </summary>
        private bool isTimerActive;

        /// <summary>
        /// Reads and writes DataContext directly. It returns null when DataContext holds anything
        /// other than a Belvador.Sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set
            {
                this.DataContext = value;
            }
        }
        private void Page_Load(Object sender, RoutedEventArgs e)
        {
            Control_1 sensor_1 = new Control_1();
            sensor_1.SetSensorAttributes(this.Sensor.SensorID);
            Control_1 sensorMessage_1 = null;
            if (this.Sensor.LastDataMessage != null)
            {
                // Decodes the last data message payload using the sensor's firmware version,
                // application ID and ID. The explicit cast throws if the loader returns a non-null
                // object of another type.
                sensorMessage_1 = (Control_1)BelvadorApplicationBase.LoadBelvadorApplication(Sensor.FirmwareVersion, this.Sensor.LastDataMessage.Data, Sensor.BelvadorApplicationID, Sensor.SensorID);
            }
            // A reading is shown only if it decoded and the last communication falls between 24
            // hours ago and 5 minutes ahead. For example, at 12:00 UTC a date of 12:03 passes, but
            // one 25 hours old shows "No Current Message".
            if (sensorMessage_1 != null && this.Sensor.LastCommunicationDate > DateTime.UtcNow.AddDays(-1) && this.Sensor.LastCommunicationDate < DateTime.UtcNow.AddMinutes(5))
            {
                uxLastReading.Content = "Last Reading: " + sensorMessage_1.NotificationString;
            }
            else
            {
                uxLastReading.Content = "No Current Message";
            }

            // This only sets the warning text; the visibility of uxPendingLastActionCommand is not
            // changed here.
            if (this.Sensor.PendingActionControlCommand)
            {
                uxPendingLastActionCommand.Text = String.Format("There is already a pending control message for this sensor, sending another may prevent the first from taking effect");
            }

            // Resets state to match the visuals set below: image 1 with value "1", and timer off
            // with value "0".
            relay = "off";
            isTimerActive = false;

            // Relay values are 1 and 2. Save_Click treats 1 as the first relay and any other value
            // as the second.
            List<ComboboxPairs> Relays = new List<ComboboxPairs>();
            Relays.Add(new ComboboxPairs("Set " + Control_1.Relay1Name(this.Sensor.SensorID), 1));
            Relays.Add(new ComboboxPairs("Set " + Control_1.Relay2Name(this.Sensor.SensorID), 2));
            uxRelay.Visibility = Visibility.Visible;
            uxRelay.DisplayMemberPath = "Display";
            uxRelay.SelectedValuePath = "Value";
            uxRelay.ItemsSource = Relays;
            // Selecting index 0 gives SelectedValue a value before Save_Click parses it.
            uxRelay.SelectedIndex = 0;

            uxChangeImg1.Visibility = Visibility.Visible;
            uxImgChangeValue.Text = "1";

            uxTimeChange1.Visibility = Visibility.Visible;
            uxTimeChangeValue.Text = "0";

            uxSave.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Cycles off → on → toggle → off. Each step hides the current image, shows the next one
        /// and writes 1, 2 or 3 for Save_Click to send. Any other relay value leaves everything
        /// unchanged.
        /// </summary>
        private void ChangeIMG(object sender, RoutedEventArgs e)
        {
            switch (relay)
            {
                case "off":
                    relay = "on";
                    uxChangeImg1.Dispatcher.Invoke(new Action(() => { uxChangeImg1.Visibility = Visibility.Hidden; }));
                    uxChangeImg2.Dispatcher.Invoke(new Action(() => { uxChangeImg2.Visibility = Visibility.Visible; }));
                    uxImgChangeValue.Dispatcher.Invoke(new Action(() => { uxImgChangeValue.Text = "2"; }));
                    break;
                case "on":
                    relay = "toggle";
                    uxChangeImg2.Dispatcher.Invoke(new Action(() => { uxChangeImg2.Visibility = Visibility.Hidden; }));
                    uxChangeImg3.Dispatcher.Invoke(new Action(() => { uxChangeImg3.Visibility = Visibility.Visible; }));
                    uxImgChangeValue.Dispatcher.Invoke(new Action(() => { uxImgChangeValue.Text = "3"; }));
                    break;
                case "toggle":
                    relay = "off";
                    uxChangeImg3.Dispatcher.Invoke(new Action(() => { uxChangeImg3.Visibility = Visibility.Hidden; }));
                    uxChangeImg1.Dispatcher.Invoke(new Action(() => { uxChangeImg1.Visibility = Visibility.Visible; }));
                    uxImgChangeValue.Dispatcher.Invoke(new Action(() => { uxImgChangeValue.Text = "1"; }));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows or hides the time input. Both branches reset the text to "0", so a typed value is
        /// dropped on every toggle, and hiding the input makes Save_Click send 0.
        /// </summary>
        private void TimeChange(object sender, RoutedEventArgs e)
        {
            if (!isTimerActive)
            {
                uxTimeChange1.Dispatcher.Invoke(new Action(() => { uxTimeChange1.Visibility = Visibility.Hidden; }));
                uxTimeChange2.Dispatcher.Invoke(new Action(() => { uxTimeChange2.Visibility = Visibility.Visible; }));
                uxTimeChangeValue.Dispatcher.Invoke(new Action(() => { uxTimeChangeValue.Visibility = Visibility.Visible; uxTimeChangeValue.Text = "0"; }));
                isTimerActive = true;
            }
            else
            {
                uxTimeChange2.Dispatcher.Invoke(new Action(() => { uxTimeChange2.Visibility = Visibility.Hidden; }));
                uxTimeChange1.Dispatcher.Invoke(new Action(() => { uxTimeChange1.Visibility = Visibility.Visible; }));
                uxTimeChangeValue.Dispatcher.Invoke(new Action(() => { uxTimeChangeValue.Visibility = Visibility.Hidden; uxTimeChangeValue.Text = "0"; }));
                isTimerActive = false;
            }
        }

        /// <summary>
        /// Parses the image digit, selected relay and time, then saves a control message. After
        /// that it flags the sensor as having a pending command and saves the sensor. Either way,
        /// it ends with the inputs hidden and a status text shown.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            bool ableToSendOutControlMessage = false;
            int img = uxImgChangeValue.Text.ToInt();
            bool isRelay1 = uxRelay.SelectedValue.ToInt() == 1;
            int time;
            // An empty time field is sent as 0 rather than parsed.
            if (string.IsNullOrEmpty(uxTimeChangeValue.Text)) time = 0;
            else time = uxTimeChangeValue.Text.ToInt();
            try
            {
                NotificationRecorded cmdMsg = new NotificationRecorded();
                cmdMsg.SentToDeviceID = this.Sensor.SensorID;
                // The queue ID is drawn per sensor from NotificationRecorded.NextQueueID before
                // the message is saved.
                cmdMsg.QueueID = NotificationRecorded.NextQueueID(this.Sensor.SensorID);
                cmdMsg.NotificationDate = DateTime.UtcNow;
                cmdMsg.NotificationType = Belvador.eNotificationType.ControlMessage;
                // Builds four pipe-separated fields. The selected relay's image value goes in
                // field 1 or 2 and its time in field 3 or 4, with the rest set to 0. For example,
                // relay 2, image 3 and time 30 give "0|3|0|30".
                if (isRelay1)
                    cmdMsg.SerializedRecipientProperties = string.Format("{0}|0|{1}|0", img, time);
                else
                    cmdMsg.SerializedRecipientProperties = string.Format("0|{0}|0|{1}", img, time);
                cmdMsg.Save();

                // Set only after the message is saved, so the next Page_Load shows the pending
                // warning. If Sensor.Save throws here, the message is already saved but the
                // failure text is shown.
                Sensor.PendingActionControlCommand = true;
                Sensor.Save();

                ableToSendOutControlMessage = true;
            }
            catch (Exception ex)
            {
                // Any exception from building or saving is logged through Desktop.Log. The same
                // controls as on success are hidden, and a failure message is shown instead.
                Desktop.Log(ex.Message);
                uxTimeChange1.Dispatcher.Invoke(new Action(() => { uxTimeChange1.Visibility = Visibility.Hidden; }));
                uxTimeChange2.Dispatcher.Invoke(new Action(() => { uxTimeChange2.Visibility = Visibility.Hidden; }));
                uxTimeChangeValue.Dispatcher.Invoke(new Action(() => { uxTimeChangeValue.Visibility = Visibility.Hidden; }));
                uxChangeImg3.Dispatcher.Invoke(new Action(() => { uxChangeImg3.Visibility = Visibility.Hidden; }));
                uxChangeImg2.Dispatcher.Invoke(new Action(() => { uxChangeImg2.Visibility = Visibility.Hidden; }));
                uxChangeImg1.Dispatcher.Invoke(new Action(() => { uxChangeImg1.Visibility = Visibility.Hidden; }));
                uxRelay.Dispatcher.Invoke(new Action(() => { uxRelay.Visibility = Visibility.Hidden; }));
                uxLastReading.Dispatcher.Invoke(new Action(() => { uxLastReading.Visibility = Visibility.Hidden; }));
                uxSave.Dispatcher.Invoke(new Action(() => { uxSave.Visibility = Visibility.Hidden; }));
                uxPendingLastActionCommand.Dispatcher.Invoke(new Action(() => { uxPendingLastActionCommand.Visibility = Visibility.Visible; uxPendingLastActionCommand.Text = "Send Control Failed. If Problem Persists Contact Support"; }));
            }
            // On success, hides every input and makes uxPendingLastActionCommand visible with the
            // pending-message text, which Page_Load does not do.
            if (ableToSendOutControlMessage)
            {
                uxTimeChange1.Dispatcher.Invoke(new Action(() => { uxTimeChange1.Visibility = Visibility.Hidden; }));
                uxTimeChange2.Dispatcher.Invoke(new Action(() => { uxTimeChange2.Visibility = Visibility.Hidden; }));
                uxTimeChangeValue.Dispatcher.Invoke(new Action(() => { uxTimeChangeValue.Visibility = Visibility.Hidden; }));
                uxChangeImg3.Dispatcher.Invoke(new Action(() => { uxChangeImg3.Visibility = Visibility.Hidden; }));
                uxChangeImg2.Dispatcher.Invoke(new Action(() => { uxChangeImg2.Visibility = Visibility.Hidden; }));
                uxChangeImg1.Dispatcher.Invoke(new Action(() => { uxChangeImg1.Visibility = Visibility.Hidden; }));
                uxRelay.Dispatcher.Invoke(new Action(() => { uxRelay.Visibility = Visibility.Hidden; }));
                uxLastReading.Dispatcher.Invoke(new Action(() => { uxLastReading.Visibility = Visibility.Hidden; }));
                uxSave.Dispatcher.Invoke(new Action(() => { uxSave.Visibility = Visibility.Hidden; }));
                uxPendingLastActionCommand.Dispatcher.Invoke(new Action(() => { uxPendingLastActionCommand.Visibility = Visibility.Visible; uxPendingLastActionCommand.Text = "There is now a pending control message for this sensor, sending another may prevent the first from taking effect"; }));
            }
        }
    }
}
