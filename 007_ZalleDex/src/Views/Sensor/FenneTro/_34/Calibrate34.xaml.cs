/*
 * Edits one sensor's calibration. The sensor comes from DataContext, and the form is either shown
 * or replaced by a cannot-update message depending on Sensor.CanUpdate. Picking a combo item
 * stores a calibration kind in calType and shows or hides the value box. Save writes calibration
 * fields for that kind, flags a pending control command, saves, then reloads the sensor from the
 * database and replaces the main content with a new SensorDetails. Default follows the same
 * save-and-navigate path after resetting the sensor. DesktopInstance must be assigned before
 * either button is pressed.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;

using EllaTix;
using Belvador;

#endregion

namespace ZalleDex.Views.Sensor.FenneTro._34
{
	public partial class Calibrate34 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Empty until a combo item is selected; Save with an empty kind matches no case, writes
        /// nothing, but still reloads the sensor and navigates away.
        /// </summary>
        string calType = "";
        public Belvador.Sensor Sensor
        {
            // Yields null whenever DataContext holds anything other than a Belvador.Sensor, so the
            // sensor must be bound before Loaded fires.
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }
        public Calibrate34()
        {
            InitializeComponent();
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {

            // The editing grid and its title are always toggled together, opposite to the
            // cannot-update message, so exactly one of the two views is visible.
            if (Sensor.CanUpdate)
            {
                CanUpDate.Visibility = System.Windows.Visibility.Visible;
                canupdate1.Visibility = System.Windows.Visibility.Visible;
                CantUpDate.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                CanUpDate.Visibility = System.Windows.Visibility.Collapsed;
                canupdate1.Visibility = System.Windows.Visibility.Collapsed;
                CantUpDate.Visibility = System.Windows.Visibility.Visible;
            }
           

        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            Sensor.SetDefaults();
            Sensor.Save();
            // The details view is built from the desktop's freshly loaded copy found by SensorID,
            // not from this bound object, so it shows what was stored.
            this.DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
            this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch ((string)calType)
                {



                    // Temperature clears Calibration2 and stores ten times the typed value in
                    // Calibration4, so entering 2.5 stores 25.
                    case "Temperature":
                        try
                        {
                            Sensor.Calibration2 = 0;
                            Sensor.Calibration4 = (long)(uxCalVal.Text.ToDouble() * 10).ToInt();
                            // All three kinds clear both profile dirty flags and set
                            // PendingActionControlCommand before Save.
                            Sensor.ProfileConfigDirty = false;
                            Sensor.ProfileConfig2Dirty = false;
                            Sensor.PendingActionControlCommand = true;

                            Sensor.Save();
                        }
                        catch (Exception ex)
                        {
                            // The error is shown and logged here, but execution falls through to
                            // the reload and navigation below, so a failed calibration still
                            // leaves this screen.
                            MessageBox.Show("ERROR: Calibration Not successful!");
                            Desktop.Log("Calibrate34: " + ex.Message);
                        }
                        
                        break;
                    // The zero kind needs no typed value and matches the hidden value box: both
                    // Calibration1 and Calibration3 become 0.
                    case "0_PPM":
                        try
                        {
                            Sensor.Calibration1 = 0;
                            Sensor.Calibration3 = 0;
                            Sensor.ProfileConfigDirty = false;
                            Sensor.ProfileConfig2Dirty = false;

                            Sensor.PendingActionControlCommand = true;

                            Sensor.Save();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("ERROR: Calibration Not successful!");
                            Desktop.Log("Calibrate34: " + ex.Message);
                        }
                        break;


                    // Span stores the typed whole number in Calibration3 unscaled, so entering 400
                    // stores 400, and Calibration1 is cleared.
                    case "Span_PPM":
                        try
                        {

                            Sensor.Calibration1 = 0;
                            Sensor.Calibration3 = (long)uxCalVal.Text.ToInt();
                            Sensor.ProfileConfigDirty = false;
                            Sensor.ProfileConfig2Dirty = false;

                            Sensor.PendingActionControlCommand = true;
                            Sensor.Save();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("ERROR: Calibration Not successful!");
                            Desktop.Log("Calibrate34: " + ex.Message);
                        }
                        break;



                }
                // Runs for every kind, including an unmatched one, after the switch.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
             }
              catch (Exception ex) {
                // Catches failures from the reload or navigation, since the per-kind saves have
                // their own handlers.
                MessageBox.Show("error: " + ex.Message);
            }
        }
        // Start Zero Selection Method
        #region Selection Methods
        private void Zero(object sender, RoutedEventArgs e)
        {
            // The three selection handlers are wired to the combo items in order; this one selects
            // the temperature offset and shows the value box.
            this.calType = "Temperature";
            uxCalVal.Visibility = System.Windows.Visibility.Visible;
        }

        // End Zero Selection Method

        // Start One Selection Method

        private void One(object sender, RoutedEventArgs e)
        {
            // Hides the value box because the zero calibration reads no input.
            this.calType = "0_PPM";
            uxCalVal.Visibility = System.Windows.Visibility.Collapsed;
        }

        // End One Selection Method

        // Start Two Selection Method

        private void Two(object sender, RoutedEventArgs e)
        {
            // Shows the value box again for the span value.
            this.calType = "Span_PPM";
            uxCalVal.Visibility = System.Windows.Visibility.Visible;
        }

        // End Two Selection Method

        #endregion
        public Desktop DesktopInstance { get; set; }


    }

}
