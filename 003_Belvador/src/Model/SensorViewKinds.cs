/*
 * Helpers for the per-type sensor setting screens, which keep several settings in a sensor's
 * generic thresholds, hysteresis, calibration values and SensorAttribute values. Gas_CO and Tilt
 * split one 64-bit threshold into two 16-bit halves with masks and shifts, while the liquid level
 * kinds divide stored integers by 10 or 100 for display. The Analog-derived kinds change only the
 * full scale and the default high value, GenericData unpacks bytes from a calibration value, and
 * GridEye reduces raw bytes to 64 levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

// Sensor kinds that only the per-type setting screens (Views/Sensor/FenneTro, the "_" controls) name:
// their settings helpers over the sensor's thresholds, calibration values and SensorAttribute values.
namespace Belvador
{
    /// <summary>Which sensors run the first (1.0) firmware generation.</summary>
    public static class VersionHelper
    {
        public static bool IsVersion_1_0(Sensor sensor)
        {
            Version v;
            // A version that doesn't parse (null, empty or not dotted numbers) counts as not 1.0.
            // "1.9.5" parses below 2.0 and counts, while "2.0" does not.
            return Version.TryParse(sensor.FirmwareVersion, out v) && v < new Version("2.0");
        }
    }

    /// <summary>Carbon monoxide (34): concentration and time-weighted average in ppm (low/high 16 bits of the thresholds), temperature limits in tenths of a degree Celsius (calibration 2-4).</summary>
    public class Gas_CO : BelvadorApplicationBase
    {
        public static long ConcentrationDefaultMinThreshold { get { return 0; } }
        public static long ConcentrationDefaultMaxThreshold { get { return 1000; } }
        public static long AverageDefaultMinThreshold { get { return 0; } }
        public static long AverageDefaultMaxThreshold { get { return 1000; } }
        public static double TemperatureDefaultMinThreshold { get { return -40; } }
        public static double TemperatureDefaultMaxThreshold { get { return 125; } }

        /// <summary>
        /// Low and High read bits 0-15 and 16-31. WithLow replaces bits 0-15 and keeps all higher
        /// bits, but WithHigh keeps only bits 0-15 and so clears anything above bit 31. The ushort
        /// cast stores a negative value as its 16-bit pattern. Example: v = 0x00030064, WithLow(v,
        /// 50) gives 0x00030032, with Low 50 and High still 3.
        /// </summary>
        static int Low(long v) { return (int)(v & 0xFFFF); }
        static int High(long v) { return (int)((v >> 16) & 0xFFFF); }
        static long WithLow(long v, int low) { return (v & ~0xFFFFL) | (ushort)low; }
        static long WithHigh(long v, int high) { return (v & 0xFFFFL) | ((long)(ushort)high << 16); }

        public static int ConcentrationMinimumThreshold(Sensor s) { return Low(s.MinimumThreshold); }
        /// <summary>
        /// Both halves are cut to 16 bits and read back unsigned, so values are kept modulo 65536:
        /// setting -1 reads back as 65535, and an average of 70000 reads back as 4464.
        /// </summary>
        public static void ConcentrationMinimumThreshold(Sensor s, short ppm) { s.MinimumThreshold = WithLow(s.MinimumThreshold, ppm); }
        public static int ConcentrationMaximumThreshold(Sensor s) { return Low(s.MaximumThreshold); }
        public static void ConcentrationMaximumThreshold(Sensor s, short ppm) { s.MaximumThreshold = WithLow(s.MaximumThreshold, ppm); }
        public static int ConcentrationHysteresis(Sensor s) { return Low(s.Hysteresis); }
        public static void ConcentrationHysteresis(Sensor s, short ppm) { s.Hysteresis = WithLow(s.Hysteresis, ppm); }
        public static int AverageMinimumThreshold(Sensor s) { return High(s.MinimumThreshold); }
        public static void AverageMinimumThreshold(Sensor s, int ppm) { s.MinimumThreshold = WithHigh(s.MinimumThreshold, ppm); }
        public static int AverageMaximumThreshold(Sensor s) { return High(s.MaximumThreshold); }
        public static void AverageMaximumThreshold(Sensor s, int ppm) { s.MaximumThreshold = WithHigh(s.MaximumThreshold, ppm); }
        public static int AverageHysteresis(Sensor s) { return High(s.Hysteresis); }
        public static void AverageHysteresis(Sensor s, int ppm) { s.Hysteresis = WithHigh(s.Hysteresis, ppm); }
        /// <summary>
        /// Calibration values hold signed tenths of a degree. The getter reads the value as a short
        /// before dividing, and the setter rounds celsius*10 and stores its 16-bit pattern.
        /// Example: -12.34 gives round(-123.4) = -123, stored as 65413 and read back as -12.3.
        /// Math.Round rounds halves to even, so 0.25 is stored as 2.
        /// </summary>
        public static double TemperatureMinimumThreshold(Sensor s) { return (short)s.Calibration2 / 10.0; }
        public static void TemperatureMinimumThreshold(Sensor s, double celsius) { s.Calibration2 = (ushort)(short)Math.Round(celsius * 10); }
        public static double TemperatureMaximumThreshold(Sensor s) { return (short)s.Calibration3 / 10.0; }
        public static void TemperatureMaximumThreshold(Sensor s, double celsius) { s.Calibration3 = (ushort)(short)Math.Round(celsius * 10); }
        public static double TemperatureHysteresis(Sensor s) { return (short)s.Calibration4 / 10.0; }
        public static void TemperatureHysteresis(Sensor s, double celsius) { s.Calibration4 = (ushort)(short)Math.Round(celsius * 10); }

        public static bool IsFahrenheit(long sensorID) { return Temperature.IsFahrenheit(sensorID); }
        public static void MakeFahrenheit(long sensorID) { Temperature.MakeFahrenheit(sensorID); }
        public static void MakeCelsius(long sensorID) { Temperature.MakeCelsius(sensorID); }
    }

    /// <summary>0-10 V input: as Analog over 0-10 V.</summary>
    public class ZeroToTenVolts : Analog
    {
        /// <summary>
        /// GetHighValue hides the base's static with new, so a caller must name this class to get
        /// the 10.0 default.
        /// </summary>
        protected override double FullScale { get { return 10; } }
        public static new double GetHighValue(long sensorID) { return SensorAttribute.Get(sensorID, "highValue", 10.0); }
    }

    /// <summary>0-20 mA input: scaled like Analog (low and high values over the current range).</summary>
    public class ZeroToTwentyMilliamp : Analog
    {
        protected override double FullScale { get { return 20; } }
        public static new double GetHighValue(long sensorID) { return SensorAttribute.Get(sensorID, "highValue", 20.0); }
    }

    /// <summary>Resistance input: scaled like Analog; thresholds in ohms.</summary>
    public class Resistance : Analog
    {
        /// <summary>
        /// Unlike the two fixed ranges, FullScale is not overridden here and the default high value
        /// is 0.0.
        /// </summary>
        public static new double GetHighValue(long sensorID) { return SensorAttribute.Get(sensorID, "highValue", 0.0); }
        public static string MinThreshForUI(Sensor s) { return Format(s.MinimumThreshold); }
        public static string MaxThreshForUI(Sensor s) { return Format(s.MaximumThreshold); }
        public static string HystForUI(Sensor s) { return Format(s.Hysteresis); }
    }

    /// <summary>Tilt: pitch limits in the high and roll limits in the low 16 bits (signed degrees) of the thresholds.</summary>
    public class Tilt : BelvadorApplicationBase
    {
        /// <summary>
        /// Pitch is bits 16-31 and roll bits 0-15, each read as a signed short. Example:
        /// MinimumThreshold 0xFFF60005 gives pitch -10 and roll 5.
        /// </summary>
        public static int GetPitchMin(Sensor s) { return (short)(s.MinimumThreshold >> 16); }
        public static int GetPitchMax(Sensor s) { return (short)(s.MaximumThreshold >> 16); }
        public static int GetRollMin(Sensor s) { return (short)s.MinimumThreshold; }
        public static int GetRollMax(Sensor s) { return (short)s.MaximumThreshold; }
        /// <summary>
        /// Each setter replaces one half and keeps the other, and the pitch setters also drop any
        /// bits above 31. The ushort cast keeps a negative angle as its 16-bit pattern, so the
        /// getters read it back signed.
        /// </summary>
        public static void SetPitchMin(Sensor s, int degrees) { s.MinimumThreshold = ((long)(ushort)degrees << 16) | (s.MinimumThreshold & 0xFFFF); }
        public static void SetPitchMax(Sensor s, int degrees) { s.MaximumThreshold = ((long)(ushort)degrees << 16) | (s.MaximumThreshold & 0xFFFF); }
        public static void SetRollMin(Sensor s, int degrees) { s.MinimumThreshold = (s.MinimumThreshold & ~0xFFFFL) | (ushort)degrees; }
        public static void SetRollMax(Sensor s, int degrees) { s.MaximumThreshold = (s.MaximumThreshold & ~0xFFFFL) | (ushort)degrees; }
        public static string HystForUI(Sensor s) { return Format(s.Hysteresis); }
    }

    /// <summary>Compass: thresholds and hysteresis in degrees.</summary>
    public class Compass : BelvadorApplicationBase
    {
        public static string MinThreshForUI(Sensor s) { return Format(s.MinimumThreshold); }
        public static string MaxThreshForUI(Sensor s) { return Format(s.MaximumThreshold); }
        public static string HystForUI(Sensor s) { return Format(s.Hysteresis); }
    }

    /// <summary>Liquid level: thresholds in tenths of an inch, the shown scale a SensorAttribute.</summary>
    public class LiquidLevel : BelvadorApplicationBase
    {
        /// <summary>
        /// Stored values are whole tenths and the division is in double, so a threshold of 125 is
        /// passed to Format as 12.5.
        /// </summary>
        public static string MinThreshForUI(Sensor s) { return Format(s.MinimumThreshold / 10.0); }
        public static string MaxThreshForUI(Sensor s) { return Format(s.MaximumThreshold / 10.0); }
        public static string HystForUI(Sensor s) { return Format(s.Hysteresis / 10.0); }

        public static Dictionary<string, string> NotificationScaleValues()
        {
            // Keys are the stored scale index as text, and values are the labels shown.
            return new Dictionary<string, string>() { { "0", "Inches" }, { "1", "Centimeters" }, { "2", "Percent" } };
        }
    }

    /// <summary>Liquid level, 24 inch: as LiquidLevel in hundredths.</summary>
    public class LiquidLevel24 : BelvadorApplicationBase
    {
        public static string MinThreshForUI(Sensor s) { return Format(s.MinimumThreshold / 100.0); }
        public static string MaxThreshForUI(Sensor s) { return Format(s.MaximumThreshold / 100.0); }
        public static string HystForUI(Sensor s) { return Format(s.Hysteresis / 100.0); }
    }

    /// <summary>Ultrasonic distance: the unit index the reading is shown in.</summary>
    public class Ultrasonic : BelvadorApplicationBase
    {
        static readonly string[] Units = { "in", "ft", "yd", "cm", "m" };

        /// <summary>
        /// The attribute is read as a double with 0.0 passed as the default. The cast truncates, so
        /// 3.9 selects index 3, which is "cm".
        /// </summary>
        public static int GetUnits(long sensorID) { return (int)SensorAttribute.Get(sensorID, "MeasurementScale", 0.0); }
        /// <summary>
        /// An index outside 0-4, such as a negative attribute value, falls back to "in".
        /// </summary>
        public static string AbreviatedMesaurement(int units) { return units >= 0 && units < Units.Length ? Units[units] : Units[0]; }

        public static Dictionary<string, string> MeasurementScaleValue()
        {
            return new Dictionary<string, string>() { { "0", "Inches" }, { "1", "Feet" }, { "2", "Yards" }, { "3", "Centimeters" }, { "4", "Meters" } };
        }

        /// <summary>
        /// Notification scales use the same five units and keys as the measurement scale.
        /// </summary>
        public static Dictionary<string, string> NotificationScaleValues() { return MeasurementScaleValue(); }
    }

    /// <summary>Pressure sensors with a chosen unit.</summary>
    public class PressureNPSI : BelvadorApplicationBase
    {
        public static Dictionary<string, string> MeasurementScaleValue()
        {
            // Unlike the other lists, keys are the unit names and values are the factor from PSI
            // as text, with PSI itself being 1.
            return new Dictionary<string, string>() { { "PSI", "1" }, { "kPa", "6.894757" }, { "bar", "0.0689476" }, { "atm", "0.068046" } };
        }
    }

    /// <summary>Pulse counter: label and pulses-per-unit transform.</summary>
    public class PulseCounter : DualPulseCounter
    {
    }

    /// <summary>Filtered pulse counter: label and pulses-per-unit transform.</summary>
    public class FilteredPulseCounter : DualPulseCounter
    {
    }

    /// <summary>Serial data sensor: its settings are bytes packed into the calibration values.</summary>
    public class GenericData : BelvadorApplicationBase
    {
        /// <summary>Byte of a calibration value, least significant first; PacketSize is the upper 16 bits.</summary>
        public enum SignificanceIndex { Cal1 = 0, Cal2 = 1, Cal3 = 2, Cal4 = 3, PacketSize = 4 }

        /// <summary>
        /// PacketSize returns bits 16-31 whole, and any other index n picks the byte at bits 8n to
        /// 8n+7. Example: calibration 0x00401A05 gives 5 for Cal1, 26 for Cal2 and 64 for
        /// PacketSize.
        /// </summary>
        public static int GetCalibrationByteValue(long calibration, SignificanceIndex index)
        {
            if (index == SignificanceIndex.PacketSize) return (int)((calibration >> 16) & 0xFFFF);
            return (int)((calibration >> (8 * (int)index)) & 0xFF);
        }

        /// <summary>
        /// Keys and labels are the same strings. A duplicate argument would make ToDictionary
        /// throw.
        /// </summary>
        static Dictionary<string, string> Pairs(params string[] values) { return values.ToDictionary(v => v, v => v); }

        public static Dictionary<string, string> BaudRateValues() { return Pairs("1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200"); }
        public static Dictionary<string, string> DataBitValues() { return Pairs("7", "8"); }
        public static Dictionary<string, string> StopBitsValues() { return Pairs("1", "2"); }
        /// <summary>
        /// Parity is stored as an index 0-2, so here keys and labels differ.
        /// </summary>
        public static Dictionary<string, string> PariityValues() { return new Dictionary<string, string>() { { "0", "None" }, { "1", "Odd" }, { "2", "Even" } }; }
        public static Dictionary<string, string> GroupValues() { return Pairs("1", "2", "4", "8"); }
    }

    /// <summary>Thermal array (77): 64 pixels, each a level 0-7.</summary>
    public class GridEye : BelvadorApplicationBase
    {
        /// <summary>
        /// Uses only the first 64 bytes, and each keeps its low three bits to give a level 0-7:
        /// 0x0F becomes 7 and 0x09 becomes 1.
        /// </summary>
        protected override void Parse(byte[] raw) { Values = raw.Take(64).Select(b => (double)(b & 7)).ToArray(); }

        /// <summary>
        /// Truncates values to int and pads with zeros to 64 cells. A 10-byte packet still yields
        /// 64 entries, the last 54 zero, and anything past 64 is dropped.
        /// </summary>
        public int[] Field { get { return Values.Select(v => (int)v).Concat(Enumerable.Repeat(0, 64)).Take(64).ToArray(); } }
    }
}
