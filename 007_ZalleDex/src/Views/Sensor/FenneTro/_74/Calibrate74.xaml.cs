using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._74
{
    public partial class Calibrate74 : UserControl, ISensor, IDesktopInstance
    {
        public Calibrate74()
        {
            InitializeComponent();
        }

        private Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get
            {
                return _DesktopInstance;
            }
            set
            {
                _DesktopInstance = value;
            }
        }
        /// <summary>
        /// Read through an "as" cast, so this is null when DataContext holds anything else, and
        /// Page_Load would then throw.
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
            if (Sensor.CanUpdate)
            {
                CanUpDate.Visibility = Visibility.Visible;
                CantUpDate.Visibility = Visibility.Hidden;
                // Version throws if FirmwareVersion is not a valid version string; uxSave_Click
                // uses the same test.
                if (new Version(this.Sensor.FirmwareVersion) > new Version("2.0.0.0") || this.Sensor.SensorTypeID == 4)
                {
                    uxLastDataMessage.Visibility = Visibility.Visible;
                    // Both boxes start with the same reading to three decimals, or blank when no
                    // message exists; the user then edits each one.
                    uxLastDataMessage.Text = Sensor.LastDataMessage != null ? Sensor.LastDataMessage.AppBase.PlotValue.ToDouble().ToString("0.000") : "";

                    uxLastDataMessage2.Visibility = Visibility.Visible;
                    uxLastDataMessage2.Text = Sensor.LastDataMessage != null ? Sensor.LastDataMessage.AppBase.PlotValue.ToDouble().ToString("0.000") : "";

                    lab1.Visibility = Visibility.Visible;
                    lab2.Visibility = Visibility.Visible;
                }
                else
                {
                    uxLastDataMessage.Visibility = Visibility.Hidden;
                    uxLastDataMessage2.Visibility = Visibility.Hidden;
                    lab2.Visibility = Visibility.Hidden;
                    lab1.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                CanUpDate.Visibility = Visibility.Hidden;
                CantUpDate.Visibility = Visibility.Visible;
            }
        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Saves first so UpdateSensorFromDatabase reloads the defaults, then shows details for
            // the sensor the desktop found.
            Sensor.SetDefaults();
            Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            if (new Version(this.Sensor.FirmwareVersion) > new Version("2.0.0.0") || this.Sensor.SensorTypeID == 4)
            {
                // The reading goes to LinearInterpolation with the pairs (low, 0) and (high, 11)
                // for this sensor, and the result times 1000 becomes an int.
                var VoltLowtoValue = (uxLastDataMessage.Text.ToDouble().LinearInterpolation(ZeroToTenVolts.GetLowValue(Sensor.SensorID), 0, ZeroToTenVolts.GetHighValue(Sensor.SensorID), 11) * 1000).ToInt();
                var VoltHightoValue = (uxLastDataMessage2.Text.ToDouble().LinearInterpolation(ZeroToTenVolts.GetLowValue(Sensor.SensorID), 0, ZeroToTenVolts.GetHighValue(Sensor.SensorID), 11) * 1000).ToInt();

                if (VoltLowtoValue > 0 && VoltHightoValue > 0)
                {
                    // uint.MaxValue is taken as no calibration, and a start value is set: 3200 for
                    // type 4, 12200 otherwise.
                    if (this.Sensor.Calibration1 == uint.MaxValue)
                    {
                        if (this.Sensor.SensorTypeID != 4)
                            this.Sensor.Calibration1 = 12200;
                        else
                            this.Sensor.Calibration1 = 3200;
                    }


                    // Example: low reading 5000 with Calibration1 12200 gives about 8389. A high
                    // reading of 6000 then gives 6000*20470/8389 = 14640 by integer division.
                    int ActualVolt = (VoltLowtoValue * 20470 / (Sensor.Calibration1)).ToInt();
                    // Keeps a zero or negative ActualVolt out of the division.
                    if (ActualVolt > 0)
                        Sensor.Calibration1 = (long)((VoltHightoValue * 20470 / ActualVolt));
                }
                Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
        }
    }
}
