/*
 * Binds DateTime values through Belvador.TimeZone with the machine's zone: Convert calls
 * GetLocalTime and ConvertBack calls GetUTCFromLocal. Both unbox the value, so it must be a
 * non-null DateTime.
 */
using System;
using System.Windows.Data;

namespace ZalleDex
{

    public class ToLocalDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Belvador.TimeZone.GetLocalTime((DateTime)value, TimeZoneInfo.Local);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Belvador.TimeZone.GetUTCFromLocal((DateTime)value, TimeZoneInfo.Local);
        }
    }
}
