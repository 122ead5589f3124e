/*
 * Renders a sensor's 64-cell field as an 8×8 grayscale bitmap in VisualImage. PixelData decodes a
 * data message into shades and fills a shared BGRA byte buffer. That buffer is then copied into
 * the bitmap once on load, from the sensor's last message, and again for each new message
 * addressed to this sensor, with the copy queued to the UI thread.
 */
using System;
using Belvador;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZalleDex.Views.Sensor.FenneTro._77
{
    /// <summary>
    /// Interaction logic for Visual77.xaml
    /// </summary>
    public partial class Visual77 : UserControl, ISensor, IDesktopInstance, IUpdateOnDataMessage
    {
        private Desktop desktopInstance;
        /// <summary>
        /// The bitmap is 8×8 in Bgra32, so each pixel takes 4 bytes in blue, green, red, alpha
        /// order, and the stride passed to WritePixels is 8 × 4 = 32.
        /// </summary>
        WriteableBitmap wb = new WriteableBitmap(8, 8, 96, 96, PixelFormats.Bgra32, null);
        /// <summary>
        /// 64 pixels × 4 bytes = 256, and pixel i occupies bytes i*4 to i*4+3.
        /// </summary>
        private byte[] pixelData = new byte[256];
        private static Action EmptyDelegate = new Action(() => { });

        public Visual77()
        {
            InitializeComponent();
        }

        public Desktop DesktopInstance
        {
            get
            {
                return desktopInstance;
            }
            set
            {
                desktopInstance = value;
            }
        }

        public Belvador.Sensor Sensor
        {
            get
            {
                return this.DataContext as Belvador.Sensor;
            }
            set
            {
                this.DataContext = value;
            }
        }

        void Page_Load(object sender, RoutedEventArgs e)
        {
            // Assigned before the null check so the image shows the bitmap even when no message
            // has arrived yet.
            VisualImage.Source = wb;
            if (Sensor.LastDataMessage != null)
            {
                PixelData(Sensor.LastDataMessage);
                wb.WritePixels(new Int32Rect(0, 0, 8, 8), pixelData, 32, 0);
                VisualImage.Source = wb;
            }
        }
        void PixelData(DataMessage message)
        {
            // Decodes the raw message data as a GridEye; the cast throws an InvalidCastException
            // if the loaded application is of another type.
            GridEye ge = (GridEye)BelvadorApplicationBase.LoadBelvadorApplication(Sensor.FirmwareVersion, message.Data, Sensor.BelvadorApplicationID, Sensor.SensorID);
            for (int i = 0; i < 64; i++)
            {
                System.Windows.Media.Color bg = System.Windows.Media.Colors.Red;
                // Field values 0 to 7 map from white to black in fixed steps. Any other value
                // falls through default into case 0 and shows white, so the initial Red is always
                // replaced.
                switch (ge.Field[i])
                {
                    default:
                    case 0: bg = System.Windows.Media.Color.FromArgb(255, 255, 255, 255); break;
                    case 1: bg = System.Windows.Media.Color.FromArgb(255, 221, 221, 221); break;
                    case 2: bg = System.Windows.Media.Color.FromArgb(255, 170, 170, 170); break;
                    case 3: bg = System.Windows.Media.Color.FromArgb(255, 136, 136, 136); break;
                    case 4: bg = System.Windows.Media.Color.FromArgb(255, 102, 102, 102); break;
                    case 5: bg = System.Windows.Media.Color.FromArgb(255, 68, 68, 68); break;
                    case 6: bg = System.Windows.Media.Color.FromArgb(255, 34, 34, 34); break;
                    case 7: bg = System.Windows.Media.Color.FromArgb(255, 0, 0, 0); break;
                }
                var index = i * 4;
                pixelData[index] = bg.B;  // Blue
                pixelData[index + 1] = bg.G;  // Green
                pixelData[index + 2] = bg.R;  // Red
                pixelData[index + 3] = bg.A;  // Alpha
            }
        }

        public void NewDataMessage(DataMessage message)
        {
            // Messages from other sensors are ignored.
            if (message.SensorID == Sensor.SensorID)
            {
                PixelData(message);
                // WriteableBitmap belongs to the UI thread, so the copy into it is queued on the
                // Dispatcher, while decoding runs on the caller's thread.
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        wb.WritePixels(new Int32Rect(0, 0, 8, 8), pixelData, 32, 0);
                        VisualImage.Source = wb;
                    }));
            }
        }
    }
}
