/*
 * Maps a battery percentage to a component-relative image path string. It uses the same bands as
 * BatteryImageConverter, but with fixed paths under /images/Battery instead of the theme
 * dictionary. ProvideValue shares one static instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

using EllaTix;

namespace ZalleDex.Converters
{
    public class GatewayBatteryApplicationImageConvert : MarkupExtension, IValueConverter
    {
        private static GatewayBatteryApplicationImageConvert _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new GatewayBatteryApplicationImageConvert();
            }

            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var path = string.Empty;
            // Bands are inclusive upper bounds tested in order: 0 or less gives Battery-0.png, 11
            // gives Battery-25.png, and 100 gives Battery-100.png.
            if (value.ToInt() <= 0)
            {
                path = string.Format("/Express;component/images/Battery/Battery-0.png");
            }
            else if (value.ToInt() <= 10)
            {
                path = string.Format("/Express;component/images/Battery/Battery-10.png");
            }
            else if (value.ToInt() <= 25)
            {
                path = string.Format("/Express;component/images/Battery/Battery-25.png");
            }
            else if (value.ToInt() <= 50)
            {
                path = string.Format("/Express;component/images/Battery/Battery-50.png");
            }
            else if (value.ToInt() <= 75)
            {
                path = string.Format("/Express;component/images/Battery/Battery-75.png");
            }
            else if (value.ToInt() <= 100)
            {
                path = string.Format("/Express;component/images/Battery/Battery-100.png");
            }

            // Returns a plain path string, unlike BatteryImageConverter, which builds a
            // BitmapImage.
            return path;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
