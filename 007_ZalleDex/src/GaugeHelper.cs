/*
 * Turns a percentage into a WPF BitmapImage. PercentageGauge draws a gauge with System.Drawing and
 * re-encodes it as an in-memory PNG. BatteryGauge and SignalStrengthGauge each pick one of six
 * image files by percentage band and load it through a pack URI. Both read their folder from
 * Desktop.themeDict, whose entry must hold a {0} placeholder for the file name.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace ZalleDex
{
    public static class GaugeHelper
    {
        public static BitmapImage PercentageGauge(int percent)
        {
            var gauge = new SMSoftCharts.Gauge();
            gauge.Value = percent;
            gauge.BackColor = Color.DarkGray;
            // The background is painted DarkGray so that MakeTransparent can key out exactly that
            // colour, leaving only the gauge opaque in the PNG.
            Bitmap image = gauge.DrawGauge() as Bitmap;
            image.MakeTransparent(Color.DarkGray);
            MemoryStream ms = new MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            image.Dispose();
            // Save leaves the stream at its end, so it is rewound for BitmapImage to read the PNG
            // from the first byte.
            ms.Position = 0;
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = ms;
            bi.EndInit();

            return bi;
        }

        public static BitmapImage BatteryGauge(int percent)
        {
            string gPath = Desktop.themeDict["PathForBattery"];
            // The bands include their upper bound: 0 or below gives Battery-0, 10 gives
            // Battery-10, 11 gives Battery-25, and 60 falls to the <= 75 branch and gives
            // Battery-75.
            if (percent <= 0)
                gPath = string.Format(gPath, "Battery-0.png");
            else if (percent <= 10)
                gPath = string.Format(gPath, "Battery-10.png");
            else if (percent <= 25)
                gPath = string.Format(gPath, "Battery-25.png");
            else if (percent <= 50)
                gPath = string.Format(gPath, "Battery-50.png");
            else if (percent <= 75)
                gPath = string.Format(gPath, "Battery-75.png");
            else if (percent <= 100)
                gPath = string.Format(gPath, "Battery-100.png");
            string uri = string.Format("pack://application:,,,/Express;component{0}", gPath);
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(uri);
            bi.EndInit();
            return bi;
        }

        public static BitmapImage SignalStrengthGauge(int percent)
        {
            string gPath = Desktop.themeDict["PathForSingalStregth"];
            // The thresholds match the battery bands, but the final else takes every value above
            // 75, so 90 and 150 both give 5-Bars.
            if (percent <= 0)
                gPath = string.Format(gPath,  "No-Bars.png");
            else if (percent <= 10)
                gPath = string.Format(gPath, "1-Bar.png");
            else if (percent <= 25)
                gPath = string.Format(gPath, "2-Bars.png");
            else if (percent <= 50)
                gPath = string.Format(gPath, "3-Bars.png");
            else if (percent <= 75)
                gPath = string.Format(gPath, "4-Bars.png");
            else
                gPath = string.Format(gPath, "5-Bars.png");

            string uri = string.Format("pack://application:,,,/Express;component{0}", gPath);
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(uri);
            bi.EndInit();
            return bi;
        }
    }
}
