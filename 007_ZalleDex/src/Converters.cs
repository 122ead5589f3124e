/*
 * WPF value converters that turn stored device readings into display values. Temperatures kept as
 * tenths of a degree become one-decimal Celsius or Fahrenheit and convert back. Battery and power
 * figures become battery images or a short power text. The image converters take the
 * 'PathForBattery' template from Desktop.themeDict, fill its {0} slot with a file name picked by
 * battery band, and prefix the Express pack URI. The three markup-extension converters each hand
 * out one shared static instance, and all three throw on ConvertBack.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using EllaTix;
using Belvador;
using System.Windows.Markup;

namespace ZalleDex
{
    /// <summary>
    /// The bound value is a whole number of tenths of a degree: Convert divides by ten and rounds
    /// to one decimal, so 235 becomes 23.5, and ConvertBack multiplies 23.5 by ten to store 235.
    /// </summary>
    public class CelsiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Math.Round(value.ToLong() / 10.0, 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value.ToDouble() * 10).ToLong();
        }
    }

    public class FahrenheitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Scales to whole degrees first, so ToFahrenheit receives 23.5 for a stored 235; its
            // result is then rounded to one decimal.
            return Math.Round((value.ToLong() / 10.0).ToFahrenheit(),1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Reverses Convert: the edited value goes through ToCelsius and is scaled back up to
            // tenths before being stored as a long.
            return (value.ToDouble().ToCelsius() * 10).ToLong();
        }
    }

    public class BatteryImageConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance returned by ProvideValue; it is created on the first XAML use and reused
        /// afterwards.
        /// </summary>
        static BatteryImageConverter _converter = null;

        public BatteryImageConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
                _converter = new BatteryImageConverter();
            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value is a data message ID; if Load finds no message, the binding receives
            // null and shows no image.
            Belvador.DataMessage dm = Belvador.DataMessage.Load(value.ToLong());
            if (dm == null)
                return null;
            // The theme template carries a {0} slot that receives the file name chosen below.
            string sBatteryPath = Desktop.themeDict["PathForBattery"];
            // Bands are inclusive upper bounds checked in order: 0 or less, then up to 10, 25, 50,
            // 75 and 100. A battery of 30 therefore picks Battery-50.png.
            if (dm.Battery <= 0)
                sBatteryPath = String.Format(sBatteryPath, "Battery-0.png");
            else if (dm.Battery <= 10)
                sBatteryPath = String.Format(sBatteryPath, "Battery-10.png");
            else if (dm.Battery <= 25)
                sBatteryPath = String.Format(sBatteryPath, "Battery-25.png");
            else if (dm.Battery <= 50)
                sBatteryPath = String.Format(sBatteryPath, "Battery-50.png");
            else if (dm.Battery <= 75)
                sBatteryPath = String.Format(sBatteryPath, "Battery-75.png");
            else if (dm.Battery <= 100)
                sBatteryPath = String.Format(sBatteryPath, "Battery-100.png");


            // The filled template is a component-relative path; prefixing it makes an absolute
            // pack URI into the Express assembly that BitmapImage can load.
            string Result = String.Format("pack://application:,,,/Express;component{0}", sBatteryPath);
            return new BitmapImage(new Uri(Result, UriKind.Absolute));
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class GatewayPowerImageConverter : MarkupExtension, IValueConverter, IDesktopInstance
    {
        static GatewayPowerImageConverter _converter = null;

        Desktop m_DesktopInstance;

        public Desktop DesktopInstance
        {
            get { return m_DesktopInstance; }
            set { m_DesktopInstance = value; }
        }

        public GatewayPowerImageConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
                _converter = new GatewayPowerImageConverter();
            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects a Gateway object rather than an ID, and reads CurrentPower to learn the
            // power source.
            Belvador.Gateway g = value as Belvador.Gateway;
            string sResult = "Line.png";
            string charging = "";
            // A CurrentPower of 0 or 1 keeps the line-power image; any other value selects a
            // battery image.
            if (g.CurrentPower != 0 && g.CurrentPower != 1)
            {
                // Bit 0x8000 marks charging and selects the 'c' variant, so CurrentPower 0x8005
                // with Battery 60 gives Battery-75c.png.
                if ((g.CurrentPower & 0x8000) == 0x8000)
                    charging = "c";
                if (g.Battery <= 0)
                    sResult = String.Format("Battery-0{0}.png", charging);
                else if (g.Battery <= 10)
                    sResult = String.Format("Battery-10{0}.png", charging);
                else if (g.Battery <= 25)
                    sResult = String.Format("Battery-25{0}.png", charging);
                else if (g.Battery <= 50)
                    sResult = String.Format("Battery-50{0}.png", charging);
                else if (g.Battery <= 75)
                    sResult = String.Format("Battery-75{0}.png", charging);
                else if (g.Battery <= 100)
                    sResult = String.Format("Battery-100{0}.png", charging);
            }

            string path = "pack://application:,,,/Express;component" + String.Format(Desktop.themeDict["PathForBattery"], sResult);
            return new BitmapImage(new Uri(path, UriKind.Absolute));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class GatewayPowerConverter : MarkupExtension, IValueConverter
    {
        static GatewayPowerConverter _converter = null;

        public GatewayPowerConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
                _converter = new GatewayPowerConverter();
            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Belvador.GatewayMessage g = value as Belvador.GatewayMessage;
            string sResult = "Line Powered";
            // Text counterpart of the image converter, bound to a GatewayMessage. A Power of 0 or
            // 1 leaves 'Line Powered'; any other value shows the battery figure as digits.
            if (g.Power != 0 && g.Power != 1)
            {
                // Readings above 100 are shown as 100, so Power 0x8000 with Battery 120 yields
                // '100 Charging'.
                if (g.Battery >= 100)
                    sResult = "100";
                else
                    sResult = g.Battery.ToString();
                if ((g.Power & 0x8000) == 0x8000)
                    sResult += " Charging";
            }

            return sResult;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
