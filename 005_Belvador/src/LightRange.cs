/*
 * Sorts integer light levels into four bands, and converts bands to numbers or from display text.
 */
using Belvador;
using System;

namespace Belvador
{
    public static class LightRange
    {
        public static eLightRange ToRange(int value)
        {
            // Each band includes its upper bound, so 33 gives Low_Light, 34 gives Medium_Light,
            // and negatives give No_Light.
            if (value <= 0) return eLightRange.No_Light;
            else if (value <= 33) return eLightRange.Low_Light;
            else if (value <= 66) return eLightRange.Medium_Light;
            else return eLightRange.Full_Light;
        }

        public static int ToPercentage(eLightRange value)
        {
            return EllaTix.Extensions.ToInt(value);
        }

        public static eLightRange Parse(string eLigntRangeValue)
        {
            // Spaces become underscores, so "Low Light" parses as Low_Light.
            return (eLightRange)System.Enum.Parse(typeof(eLightRange), eLigntRangeValue.Replace(" ", "_"));
        }
    }

    public enum eLightRange
    {
        /// <summary>
        /// Each value matches the upper bound ToRange uses for that band.
        /// </summary>
        No_Light = 0,
        Low_Light = 33,
        Medium_Light = 66,
        Full_Light = 100
    }
}
