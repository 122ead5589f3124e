/*
 * WPF converters for gateway and sensor views. Gateway signal values and sensor signal percentages
 * become bar images, and sensor status becomes an icon path or a highlight brush. A multi-binding
 * of message and sensor values yields a signal percentage text. The two multi-value converters
 * look up the sensor in Belvador.TimedCache under 'StaticSensor_' plus the sensor ID, loading it
 * and caching it for one hour on a miss. Both then use DataMessage.GetSignalStrengthPercent to
 * turn a raw reading into a percentage for that sensor type. Each markup-extension converter hands
 * out one shared static instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

using Belvador;

using EllaTix;

namespace ZalleDex
{
    public class GatewaySignalImageConverter : MarkupExtension, IValueConverter
    {
        private static GatewaySignalImageConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new GatewaySignalImageConverter();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sResult = "None.png";
            // Raw values map to bars by inclusive upper bounds: 0 or less keeps None.png, 1 is
            // No-Bars, 2–7 one bar, 8–13 two, 14–19 three, 20–26 four, and anything higher five.
            // For example, 15 gives 3-Bars.png.
            if (value.ToInt() > 0)
            {
                if (value.ToInt() <= 1)
                    sResult = "No-Bars.png";
                else if (value.ToInt() <= 7)
                    sResult = "1-Bar.png";
                else if (value.ToInt() <= 13)
                    sResult = "2-Bars.png";
                else if (value.ToInt() <= 19)
                    sResult = "3-Bars.png";
                else if (value.ToInt() <= 26)
                    sResult = "4-Bars.png";
                else
                    sResult = "5-Bars.png";
            }

            // The key must match the theme dictionary entry exactly as written here; the
            // template's {0} slot receives the chosen file name.
            var path = "pack://application:,,,/Express;component" + string.Format(Desktop.themeDict["PathForSingalStregth"], sResult);
            return new BitmapImage(new Uri(path, UriKind.Absolute));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class SensorStatusImageConverter : MarkupExtension, IValueConverter
    {
        private static SensorStatusImageConverter _converter;
        public SensorStatusImageConverter()
        {
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new SensorStatusImageConverter();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string currentPath = "/Express;component/Resources/";
            // Unboxes the bound value as eSensorStatus; any status not listed falls back to the
            // good icon, the same as OK.
            switch ((Belvador.eSensorStatus)value)
            {
                case eSensorStatus.OK:
                    currentPath += "good.png";
                    break;
                case eSensorStatus.Alert:
                    currentPath += "alert.png";
                    break;
                case eSensorStatus.Alarm:
                    currentPath += "alarm.png";
                    break;
                case eSensorStatus.Inactive:
                    currentPath += "inactive.png";
                    break;
                case eSensorStatus.Sleeping:
                    currentPath += "sleeping.png";
                    break;
                default:
                    currentPath += "good.png";
                    break;
            }

            // Returns a component-relative path string rather than a BitmapImage.
            return currentPath;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class NoSignalLastCheckInDateHighlighter : MarkupExtension, IValueConverter
    {
        private static NoSignalLastCheckInDateHighlighter _converter;
        public NoSignalLastCheckInDateHighlighter()
        {
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new NoSignalLastCheckInDateHighlighter();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Alert, Inactive and Sleeping return a yellow brush; OK, Alarm and any other status
            // return a transparent one.
            var status = (Belvador.eSensorStatus)value;
            switch (status)
            {
                case Belvador.eSensorStatus.Alert:
                case Belvador.eSensorStatus.Inactive:
                case Belvador.eSensorStatus.Sleeping:
                    return System.Windows.Media.Brushes.Yellow;
                default:
                    break;
            }

            return System.Windows.Media.Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class SignalStrengthImageConverter : MarkupExtension, IMultiValueConverter
    {
        private static SignalStrengthImageConverter _converter;

        public SignalStrengthImageConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new SignalStrengthImageConverter();
            }

            return _converter;
        }

        /// <summary>
        /// value[0] is a data message ID and value[1] a sensor ID, so the MultiBinding must list
        /// them in that order.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            var cacheKey = string.Format("StaticSensor_{0}", value[1]);
            // Reusing the cached sensor avoids calling Sensor.Load on each conversion within the
            // hour; the key format matches SignalStrengthPercentConverter.
            var sensor = Belvador.TimedCache.RetrieveObject<Belvador.Sensor>(cacheKey);
            if (sensor == null)
            {
                sensor = Belvador.Sensor.Load(value[1].ToLong());
                Belvador.TimedCache.AddObjectToCach(cacheKey, sensor, new TimeSpan(1, 0, 0));
            }
            var currentPath = "/Express;component/images/SignalStrength/";
            // Without a sensor the sensor type is unknown, so the image falls back to No-Bars.
            if (sensor != null)
            {
                var dm = Belvador.DataMessage.Load(value[0].ToLong());
                // A missing data message returns null and leaves the image empty, whereas a
                // missing sensor still shows No-Bars.
                if (dm == null)
                    return null;

                // The percentage depends on the sensor type, so the same raw SignalStrength can
                // land in different bands. The bounds run 0 or less, 10, 25, 50, 75 and above; for
                // example, 60 gives 4-Bars.png.
                var sigStep = Belvador.DataMessage.GetSignalStrengthPercent(sensor.SensorTypeID, dm.SignalStrength);
                if (sigStep <= 0)
                    currentPath += "No-Bars.png";
                else if (sigStep <= 10)
                    currentPath += "1-Bar.png";
                else if (sigStep <= 25)
                    currentPath += "2-Bars.png";
                else if (sigStep <= 50)
                    currentPath += "3-Bars.png";
                else if (sigStep <= 75)
                    currentPath += "4-Bars.png";
                else
                    currentPath += "5-Bars.png";
            }
            else
            {
                currentPath += "No-Bars.png";
            }

            var path = string.Format("pack://application:,,,{0}", currentPath);
            return new BitmapImage(new Uri(path, UriKind.Absolute));
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class SignalStrengthPercentConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unlike SignalStrengthImageConverter, value[0] here is the raw signal strength
            // itself, not a data message ID; value[1] is still the sensor ID.
            string cacheKey = String.Format("StaticSensor_{0}", value[1]);
            Belvador.Sensor sensor = Belvador.TimedCache.RetrieveObject<Belvador.Sensor>(cacheKey);
            if (sensor == null)
            {
                sensor = Belvador.Sensor.Load(value[1].ToLong());
                Belvador.TimedCache.AddObjectToCach(cacheKey, sensor, new TimeSpan(1, 0, 0));
            }
            if (sensor != null)
            {
                int signalPercent = Belvador.DataMessage.GetSignalStrengthPercent(sensor.SensorTypeID, value[0].ToInt());
                return signalPercent.ToString();
            }

            // An unknown sensor shows an empty string instead of a percentage.
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
