/*
 * Shows an editing panel when the bound sensor can accept updates, and a separate panel otherwise.
 * Both buttons follow the same path: change the sensor, save it, reload it from the database
 * through the desktop instance, then show a details view of the reloaded sensor. Sensor and
 * DesktopInstance must be set before the control loads or is clicked.
 */
using Belvador;
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._72
{
    /// <summary>
    /// Interaction logic for Calibrate72.xaml
    /// </summary>
    public partial class Calibrate72 : UserControl, ISensor, IDesktopInstance
    {
        Desktop _desktopInstance;
        public Desktop DesktopInstance
        {
            get { return _desktopInstance; }
            set { _desktopInstance = value; }
        }
        /// <summary>
        /// Backed by DataContext, so setting Sensor also rebinds the view; the getter yields null
        /// when DataContext holds anything else.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }


        public Calibrate72()
        {
            InitializeComponent();
        }
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (Sensor.CanUpdate)
            {
                CanUpDate.Visibility = Visibility.Visible;
                CantUpDate.Visibility = Visibility.Hidden;
                // Version parses FirmwareVersion, so it must be a dotted numeric string such as
                // 2.1.0.0.
                if (new Version(Sensor.FirmwareVersion) > new Version("2.0.0.0") || Sensor.SensorTypeID == 4)
                {
                    uxLastDataMessage.Visibility = Visibility.Visible;
                    // Both boxes start from the same last plot value, formatted to three decimals,
                    // or empty when there is no data message.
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
            Sensor.SetDefaults();
            Sensor.Save();
            // Saving first lets the reload pick up the defaults, and FindSensor then supplies the
            // refreshed sensor.
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            if (new Version(Sensor.FirmwareVersion) > new Version("2.0.0.0") || Sensor.SensorTypeID == 4)
            {
                // Each reading is mapped by LinearInterpolation against the sensor's
                // ZeroToFiveVolts low and high values onto 0 to 5.5, then scaled by 1000.
                int A1 = (((uxLastDataMessage.Text.ToDouble()).LinearInterpolation(ZeroToFiveVolts.GetLowValue(Sensor.SensorID), 0, ZeroToFiveVolts.GetHighValue(Sensor.SensorID), 5.5)) * 1000).ToInt();
                int A2 = (((uxLastDataMessage2.Text.ToDouble()).LinearInterpolation(ZeroToFiveVolts.GetLowValue(Sensor.SensorID), 0, ZeroToFiveVolts.GetHighValue(Sensor.SensorID), 5.5)) * 1000).ToInt();


                // If either result is not positive, Calibration1 stays unchanged, but the sensor
                // is still saved and reloaded.
                if (A1 > 0 && A2 > 0)
                {
                    if (Sensor.Calibration1 == uint.MaxValue)
                        if (Sensor.SensorTypeID == 4)
                            Sensor.Calibration1 = 3200;
                        else
                            Sensor.Calibration1 = 12200;

                    int X1 = (A1 * 20470 / Sensor.Calibration1).ToInt();
                    // X2 is roughly Calibration1 times A2 over A1. For example, A1 2000, A2 2500
                    // and Calibration1 12200 give X1 near 3355 and X2 near 15250.
                    if (X1 > 0)
                    {
                        int X2 = (A2 * 20470 / X1).ToInt();

                        Sensor.Calibration1 = X2;
                    }

                }
                Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
        }



    }
}
