/*
 * Lets the user enter a liquid-level reference value into one of two calibration slots and save
 * it, or reset the sensor to defaults. Page_Load picks the slot: Calibration4 if it holds a value,
 * otherwise Calibration3, and shows that value divided by ten in uxActual. Save stores the entered
 * number times ten in the slot chosen in the combo, zeroes its paired slot, persists the sensor
 * and returns to the details view. Both actions need DesktopInstance and a sensor in DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    public partial class CalibrateLiquidLevel : UserControl, ISensor, IDesktopInstance
    {
        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(CalibrateLiquidLevel), new UIPropertyMetadata(null));
       private Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            set { _DesktopInstance = value; }
            get { return _DesktopInstance; }
        }
        public CalibrateLiquidLevel()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }


        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (Sensor.CanUpdate)
            {
                info.Visibility = System.Windows.Visibility.Visible;
                CanUpDate.Visibility = System.Windows.Visibility.Visible;
                CantUpdate.Visibility = System.Windows.Visibility.Collapsed;

                // long.MinValue marks Calibration4 as unset, and in that case the second combo
                // item and Calibration3 are used instead.
                if (Sensor.Calibration4 != long.MinValue)
                {
                    comboVal = 0;
                    // Dividing by 10.0 keeps the tenth, so a stored 125 shows as 12.5.
                    uxActual.Text = (Sensor.Calibration4 / 10.0).ToString();
                    cmi1.IsSelected = true;
                }
                else
                {
                    comboVal = 1;
                    uxActual.Text = (Sensor.Calibration3 / 10.0).ToString();
                    cmi2.IsSelected = true;
                }

            }
            else
            {
                info.Visibility = System.Windows.Visibility.Collapsed;
                CanUpDate.Visibility = System.Windows.Visibility.Collapsed;
                CantUpdate.Visibility = System.Windows.Visibility.Visible;
            }

        }
        int comboVal = 0;

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            Sensor.SetDefaults();
            Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Index 0 pairs Calibration4 with Calibration1, and index 1 pairs Calibration3
                // with Calibration2. The slot follows the combo's current selection, not the
                // choice made at load.
                if (cmbo.SelectedIndex == 0)
                {

                    Sensor.Calibration1 = 0;
                    // An entered 12.5 becomes 125. Convert.ToInt16 rounds to the nearest whole
                    // number and throws for results outside the Int16 range, which the catch below
                    // reports.
                    Sensor.Calibration4 = Convert.ToInt16((uxActual.Text.ToDouble()) * 10);
                    Sensor.PendingActionControlCommand = true;
                    Sensor.ProfileConfigDirty = false;
                    Sensor.ProfileConfig2Dirty = false;
                    Sensor.Save();
                }
                else
                {
                    Sensor.Calibration2 = 0;
                    Sensor.Calibration3 = Convert.ToInt16((uxActual.Text.ToDouble()) * 10);
                    Sensor.PendingActionControlCommand = true;
                    Sensor.ProfileConfigDirty = false;
                    Sensor.ProfileConfig2Dirty = false;
                    Sensor.Save();
                }

                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("error: " + ex.Message);
            }
        }


    }
}
