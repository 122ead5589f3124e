/*
 * Edits two calibration words. Power mode is stored as one of two fixed Calibration1 values, and
 * the G threshold is packed into byte 1 of Calibration2. Page_Load decodes both into the radio
 * buttons and text box. Save encodes them back and leaves the other bytes of Calibration2
 * unchanged. Default and Save both refresh the desktop's copy and open the details screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using System.ServiceProcess;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._16
{

    public partial class Calibrate16 : UserControl, ISensor, IDesktopInstance
    {
        
        public Desktop DesktopInstance { get; set; }
        
     

        
        public Calibrate16()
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
                CanUpdate.Visibility = Visibility.Visible;
                CantUpdate.Visibility = Visibility.Collapsed;
                // Performance is selected only when Calibration1 is exactly 74497; any other value
                // selects Battery.
                ProformancePower.IsChecked = (Sensor.Calibration1 == Convert.ToInt64(74497));
                ProformanceBattery.IsChecked = !(Sensor.Calibration1 == Convert.ToInt64(74497));
                // The threshold is byte 1 minus 128, times .063; for example, a byte of 144 shows
                // as 16 × .063 = 1.008.
                Byte[] GthreshActive = BitConverter.GetBytes(Sensor.Calibration2);
                uxGthresh.Text = ((GthreshActive[1] - 128) * .063).ToString();
               
            }
            else
            {
                CanUpdate.Visibility = Visibility.Collapsed;
                CantUpdate.Visibility = Visibility.Visible;
                
                
            }
        }      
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

                if (ProformancePower.IsChecked == true)
                {
                    //74497 = 0x00012301
                    Sensor.Calibration1 = Convert.ToInt64(74497);

                }
                else
                {
                    //1180457 = 0x00120329
                    Sensor.Calibration1 = Convert.ToInt64(1180457);

                }

                Byte[] GthreshActive = BitConverter.GetBytes(Sensor.Calibration2);
                double GThresh = uxGthresh.Text.ToDouble();
                // The threshold is clamped to .063 to 8. At 8, 8/.063 = 126.98 rounds to 127, and
                // 127 + 128 = 255 is the largest byte. At .063 the result is 1 + 128 = 129.
                if (GThresh > 8) GThresh = 8;
                if (GThresh < .063) GThresh = .063;
                // For example, 1.0 gives 15.87, which rounds to 16 and stores 144, so it reloads
                // as 1.008. Math.Round with no mode rounds exact halves to even.
                GthreshActive[1] =  Convert.ToByte((Math.Round((GThresh / .063), 0).ToInt()) + 128);
                // Only the first four bytes are reassembled, as an unsigned 32-bit number, so byte
                // 1 changes and bytes 0, 2 and 3 keep their values.
                Sensor.Calibration2 = BitConverter.ToUInt32(GthreshActive,0).ToLong();
                Sensor.Save();

                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // If a later step throws, Calibration1 may already be changed on the in-memory
                // sensor without being saved.
                MessageBox.Show("error: " + ex.Message);
            }

        }
    }
}
