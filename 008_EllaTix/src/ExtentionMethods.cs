using System;

// The callers name this class Belvador.ExtentionMethods (007, 004) or ExtentionMethods with `using Belvador;`;
// it stands here, in the framework every part references.
namespace Belvador
{
    /// <summary>
    /// Unit conversions and interpolation used by the sensor screens.
    /// </summary>
    public static class ExtentionMethods
    {
        public static double ToCelsius(this double fahrenheit)
        {
            return (fahrenheit - 32) * 5 / 9;
        }

        public static double ToFahrenheit(this double celsius)
        {
            return celsius * 9 / 5 + 32;
        }

        public static double ToCelsius(this int fahrenheit)
        {
            return ToCelsius((double)fahrenheit);
        }

        public static double ToFahrenheit(this int celsius)
        {
            return ToFahrenheit((double)celsius);
        }

        public static double ToInches(this double centimeter)
        {
            return centimeter / 2.54;
        }

        public static double ToCentimeter(this double inches)
        {
            return inches * 2.54;
        }

        /// <summary>
        /// The value at x on the line through (x1, y1) and (x2, y2).
        /// </summary>
        public static double LinearInterpolation(this double x, double x1, double y1, double x2, double y2)
        {
            return y1 + (x - x1) * (y2 - y1) / (x2 - x1);
        }
    }
}
