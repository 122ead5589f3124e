/*
 * Defines the sensor kinds that turn a raw byte payload into numeric readings and display text. A
 * subclass overrides Parse to fill Values from the bytes, and NotificationString (for
 * VehicleSpeed, PlotValue as well) formats the reading using per-sensor settings fetched by
 * SensorID through SensorAttribute.Get. The static Make, Set and Get helpers read and write those
 * same settings through SensorAttribute. Because SensorAttribute.Set clears the cache, a change
 * shows up in the next reading's text. Attribute names must match exactly between getter and
 * setter, and Humidity reuses Temperature's "IsFahrenheit" setting.
 */
using System;
using System.Globalization;
using EllaTix;

// The sensor kinds the desktop program names: each parses its raw data (little-endian) and shows its
// reading; per-sensor display settings are SensorAttribute values.
namespace Belvador
{
    /// <summary>Temperature (applications 2, 35): int16 tenths of a degree Celsius; shown in the sensor's scale.</summary>
    public class Temperature : BelvadorApplicationBase
    {
        /// <summary>
        /// Tenths of a degree as a signed 16-bit value: 235 becomes 23.5 °C and -50 becomes -5.0
        /// °C.
        /// </summary>
        protected override void Parse(byte[] raw) { Values = new double[] { BitConverter.ToInt16(raw, 0) / 10.0 }; }

        public override string NotificationString
        {
            // Only the text is converted; Values stays in Celsius.
            get { return IsFahrenheit(SensorID) ? Format(PlotValue.ToFahrenheit()) + "° F" : Format(PlotValue) + "° C"; }
        }

        /// <summary>
        /// A sensor with no such attribute reads "False" and is shown in Celsius.
        /// </summary>
        public static bool IsFahrenheit(long sensorID) { return SensorAttribute.Get(sensorID, "IsFahrenheit", "False").ToBool(); }
        public static void MakeFahrenheit(long sensorID) { SensorAttribute.Set(sensorID, "IsFahrenheit", "True"); }
        public static void MakeCelsius(long sensorID) { SensorAttribute.Set(sensorID, "IsFahrenheit", "False"); }
    }

    /// <summary>Humidity (18, 29, 43): u16 hundredths of %RH, int16 hundredths of a degree Celsius.</summary>
    public class Humidity : BelvadorApplicationBase
    {
        protected override void Parse(byte[] raw)
        {
            // Bytes 0-1 hold humidity and bytes 2-3 hold temperature: 4550 and 2150 become 45.5
            // %RH and 21.5 °C.
            Values = new double[] { BitConverter.ToUInt16(raw, 0) / 100.0, BitConverter.ToInt16(raw, 2) / 100.0 };
        }

        /// <summary>
        /// Gives 0 °C if only one value is present.
        /// </summary>
        protected double Celsius { get { return Values.Length > 1 ? Values[1] : 0; } }

        protected string TemperatureText(double celsius)
        {
            return Temperature.IsFahrenheit(SensorID) ? Format(celsius.ToFahrenheit()) + "° F" : Format(celsius) + "° C";
        }

        public override string NotificationString
        {
            get
            {
                string text = Format(PlotValue) + "% @ " + TemperatureText(Celsius);
                // The dew point is added only when the sensor's ShowDewpoint attribute is "True",
                // and it is shown in the same scale as the temperature.
                if (ShowDewpoint(SensorID)) text += ", Dew Point " + TemperatureText(DewPoint(PlotValue, Celsius));
                return text;
            }
        }

        static double DewPoint(double rh, double celsius)
        {
            // Magnus-formula dew point, with humidity kept at 0.01 or above so the logarithm never
            // sees zero. For 50 % at 20 °C, g = ln(0.5) + 17.62·20/263.12 ≈ -0.693 + 1.339 =
            // 0.646, which gives 243.12·0.646/(17.62 − 0.646) ≈ 9.3 °C.
            double g = Math.Log(Math.Max(rh, 0.01) / 100) + 17.62 * celsius / (243.12 + celsius);
            return 243.12 * g / (17.62 - g);
        }

        /// <summary>Threshold ticks of a humidity (hundredths of %RH).</summary>
        public static double CalcSimpleHumidityTicks(double percent) { return Math.Round(percent * 100); }
        /// <summary>Threshold ticks of a temperature (hundredths of a degree above -40 C).</summary>
        public static double CalcTemperatureTicks(double celsius) { return Math.Round((celsius + 40) * 100); }

        /// <summary>
        /// These forward to Temperature, so humidity and temperature sensors share the single
        /// "IsFahrenheit" attribute.
        /// </summary>
        public static void MakeFahrenheit(long sensorID) { Temperature.MakeFahrenheit(sensorID); }
        public static void MakeCelsius(long sensorID) { Temperature.MakeCelsius(sensorID); }
        public static bool ShowDewpoint(long sensorID) { return SensorAttribute.Get(sensorID, "ShowDewpoint", "False").ToBool(); }
        public static void MakeDewpointVisible(long sensorID) { SensorAttribute.Set(sensorID, "ShowDewpoint", "True"); }
        public static void HideDewpoint(long sensorID) { SensorAttribute.Set(sensorID, "ShowDewpoint", "False"); }
    }

    /// <summary>Humidity shown as grains of water per pound of dry air (30), at the sensor's air pressure.</summary>
    public class HumidityGPP : Humidity
    {
        public override string NotificationString
        {
            get
            {
                // Sea-level pressure of 1013.25 hPa is used when no pressure has been saved.
                double pressure = SensorAttribute.Get(SensorID, "Pressure", 1013.25);
                // Vapour pressure in hPa is the relative humidity times the Magnus saturation
                // pressure. For 50 % at 20 °C this is 0.5 · 6.112 · e^1.339 ≈ 11.66 hPa.
                double vapour = PlotValue / 100 * 6.112 * Math.Exp(17.62 * Celsius / (243.12 + Celsius));
                // The mixing ratio is 0.622·e/(p − e), scaled by 7000 grains per pound. For 11.66
                // hPa at 1013.25 hPa this gives about 0.00724 · 7000 ≈ 50.7 GPP.
                return Format(7000 * 0.622 * vapour / (pressure - vapour)) + " GPP @ " + TemperatureText(Celsius);
            }
        }

        /// <summary>Air pressure (hPa) at an altitude in metres.</summary>
        public static double CalcPressure(int altitude) { return 1013.25 * Math.Pow(1 - 2.25577e-5 * altitude, 5.25588); }
        /// <summary>
        /// Sensors store pressure rather than altitude; GetAltitude recovers the altitude from it.
        /// </summary>
        public static void SetPressure(long sensorID, double pressure) { SensorAttribute.Set(sensorID, "Pressure", pressure); }
        /// <summary>Altitude in metres of the sensor's air pressure.</summary>
        public static int GetAltitude(long sensorID)
        {
            double pressure = SensorAttribute.Get(sensorID, "Pressure", 1013.25);
            // This inverts CalcPressure, so the default 1013.25 hPa gives 0 m and 898.8 hPa gives
            // about 1000 m, rounded to whole metres.
            return (int)Math.Round((1 - Math.Pow(pressure / 1013.25, 1 / 5.25588)) / 2.25577e-5);
        }
    }

    /// <summary>Analog voltage (1): u16 millivolts; with a label the reading is scaled between the low and high values over 0-2.5 V.</summary>
    public class Analog : BelvadorApplicationBase
    {
        /// <summary>
        /// The voltage span the label scaling maps onto; it also serves as the default high value
        /// in NotificationString.
        /// </summary>
        protected virtual double FullScale { get { return 2.5; } }

        /// <summary>
        /// Millivolts become volts, so 1250 becomes 1.25 V.
        /// </summary>
        protected override void Parse(byte[] raw) { Values = new double[] { BitConverter.ToUInt16(raw, 0) / 1000.0 }; }

        public override string NotificationString
        {
            get
            {
                string label = SensorAttribute.Get(SensorID, "label", string.Empty);
                if (string.IsNullOrEmpty(label)) return Format(PlotValue) + " V";
                double low = SensorAttribute.Get(SensorID, "lowValue", 0.0), high = SensorAttribute.Get(SensorID, "highValue", FullScale);
                // Linear mapping of 0 to FullScale onto low to high. With low 0 and high 100, a
                // reading of 1.25 V over 2.5 V shows as "50" followed by the label.
                return Format(low + (high - low) * PlotValue / FullScale) + " " + label;
            }
        }

        public static string GetLabel(long sensorID) { return SensorAttribute.Get(sensorID, "label", string.Empty); }
        public static void SetLabel(long sensorID, string label) { SensorAttribute.Set(sensorID, "label", label); }
        public static double GetLowValue(long sensorID) { return SensorAttribute.Get(sensorID, "lowValue", 0.0); }
        public static void SetLowValue(long sensorID, double value) { SensorAttribute.Set(sensorID, "lowValue", value); }
        public static double GetHighValue(long sensorID) { return SensorAttribute.Get(sensorID, "highValue", 2.5); }
        public static void SetHighValue(long sensorID, double value) { SensorAttribute.Set(sensorID, "highValue", value); }
    }

    /// <summary>0-5 V input (72): as Analog over 0-5 V.</summary>
    public class ZeroToFiveVolts : Analog
    {
        protected override double FullScale { get { return 5; } }

        /// <summary>
        /// Static methods are not virtual, so this 5.0 default applies only when the method is
        /// called through ZeroToFiveVolts; Analog.GetHighValue still defaults to 2.5.
        /// </summary>
        public static new double GetHighValue(long sensorID) { return SensorAttribute.Get(sensorID, "highValue", 5.0); }
    }

    /// <summary>Two-relay control (12): one byte per relay state.</summary>
    public class Control_1 : BelvadorApplicationBase
    {
        /// <summary>
        /// Missing bytes count as 0, so a short payload shows that relay as Off.
        /// </summary>
        protected override void Parse(byte[] raw) { Values = new double[] { raw.Length > 0 ? raw[0] : 0, raw.Length > 1 ? raw[1] : 0 }; }

        /// <summary>Takes the sensor whose relay names the reading shows.</summary>
        public void SetSensorAttributes(long sensorID) { SensorID = sensorID; }

        public override string NotificationString
        {
            get
            {
                // Any nonzero state shows as On, and sensors without names get "Relay 1" and
                // "Relay 2".
                return string.Format("{0}: {1}, {2}: {3}", Relay1Name(SensorID), PlotValue != 0 ? "On" : "Off",
                    Relay2Name(SensorID), Values.Length > 1 && Values[1] != 0 ? "On" : "Off");
            }
        }

        public static string Relay1Name(long sensorID) { return SensorAttribute.Get(sensorID, "Relay1Name", "Relay 1"); }
        public static string Relay2Name(long sensorID) { return SensorAttribute.Get(sensorID, "Relay2Name", "Relay 2"); }
    }

    /// <summary>Relay names of a basic control sensor (the same attributes as Control_1).</summary>
    public class BasicControl : Control_1
    {
    }

    /// <summary>Flex (24): u16 bend reading; shown as percent between the calibrated minimum and maximum bend.</summary>
    public class Flex : BelvadorApplicationBase
    {
        /// <summary>
        /// The raw bend count is kept unscaled, so it is in the same units as the saved MinBend and
        /// MaxBend readings.
        /// </summary>
        protected override void Parse(byte[] raw) { Values = new double[] { BitConverter.ToUInt16(raw, 0) }; }

        public override string NotificationString
        {
            get
            {
                double min = SensorAttribute.Get(SensorID, "MinBend", 0.0), max = SensorAttribute.Get(SensorID, "MaxBend", 0.0);
                // When no calibration is set (both 0) or the two calibration values are equal, the
                // raw count is shown, which also avoids dividing by zero. With min 200 and max
                // 800, a reading of 500 shows as 50 % Bend.
                if (max == min) return Format(PlotValue);
                return Format((PlotValue - min) * 100 / (max - min)) + "% Bend";
            }
        }

        /// <summary>
        /// Stores a raw reading as a calibration end point.
        /// </summary>
        public static void SetMaxBend(long sensorID, double reading) { SensorAttribute.Set(sensorID, "MaxBend", reading); }
        public static void SetMinBend(long sensorID, double reading) { SensorAttribute.Set(sensorID, "MinBend", reading); }
    }

    /// <summary>Vehicle speed (40): u32 milliseconds between the two detection points a set distance apart.</summary>
    public class VehicleSpeed : BelvadorApplicationBase
    {
        protected override void Parse(byte[] raw) { Values = new double[] { BitConverter.ToUInt32(raw, 0) }; }

        public override double PlotValue
        {
            get
            {
                double ms = Values.Length > 0 ? Values[0] : 0;
                if (ms <= 0) return 0;
                // Distance divided by elapsed seconds, in the distance's own unit; a missing
                // distance gives 0. Example: 10 m in 500 ms is 20 m/s, which becomes 72 km/h.
                double perSecond = SensorAttribute.Get(SensorID, "Distance", 0.0) / (ms / 1000);
                // Distance is read as metres or feet according to IsMeters. With feet, 44 ft in
                // 500 ms is 88 ft/s, which becomes 60 mph.
                return IsMeters(SensorID) ? perSecond * 3.6 : perSecond * 3600 / 5280;
            }
        }

        public override string NotificationString { get { return Format(PlotValue) + (IsMeters(SensorID) ? " km/h" : " mph"); } }

        public static bool IsMeters(long sensorID) { return SensorAttribute.Get(sensorID, "IsMeters", "False").ToBool(); }
        public static void MakeMeters(long sensorID) { SensorAttribute.Set(sensorID, "IsMeters", "True"); }
        public static void MakeFeet(long sensorID) { SensorAttribute.Set(sensorID, "IsMeters", "False"); }
        public static void SetDistance(long sensorID, double distance) { SensorAttribute.Set(sensorID, "Distance", distance); }
        public static double GetDistance(long sensorID) { return SensorAttribute.Get(sensorID, "Distance", 0.0); }
    }

    /// <summary>0-50 PSI pressure (79): u16 hundredths of PSI; a label and transform show it in other units.</summary>
    public class Pressure50PSI : BelvadorApplicationBase
    {
        /// <summary>
        /// Hundredths of PSI, so 2500 becomes 25.00 PSI.
        /// </summary>
        protected override void Parse(byte[] raw) { Values = new double[] { BitConverter.ToUInt16(raw, 0) / 100.0 }; }

        public override string NotificationString
        {
            get
            {
                string label = GetLabel(SensorID);
                // The transform applies only when a label is set. A reading of 25 PSI with
                // transform 2 shows as "50" followed by the label.
                return string.IsNullOrEmpty(label) ? Format(PlotValue) + " PSI" : Format(PlotValue * GetTransform(SensorID)) + " " + label;
            }
        }

        public static string GetLabel(long sensorID) { return SensorAttribute.Get(sensorID, "label", string.Empty); }
        public static double GetTransform(long sensorID) { return SensorAttribute.Get(sensorID, "transformValue", 1.0); }
        public static double GetSavedValue(long sensorID) { return SensorAttribute.Get(sensorID, "MeasurementScale", 0.0); }
        /// <summary>
        /// Thresholds use the raw hundredths-of-PSI units, so they are divided by 100 and then
        /// transformed, just like the reading. A MinimumThreshold of 1000 with transform 1 shows as
        /// 10.
        /// </summary>
        public static string MinThreshForUI(Sensor sensor) { return Format(sensor.MinimumThreshold / 100.0 * GetTransform(sensor.SensorID)); }
        public static string MaxThreshForUI(Sensor sensor) { return Format(sensor.MaximumThreshold / 100.0 * GetTransform(sensor.SensorID)); }
        public static string HystForUI(Sensor sensor) { return Format(sensor.Hysteresis / 100.0 * GetTransform(sensor.SensorID)); }
    }

    /// <summary>Label and pulses-per-unit transform of a dual pulse counter.</summary>
    public class DualPulseCounter : BelvadorApplicationBase
    {
        /// <summary>
        /// These attribute names match Analog's and Pressure50PSI's, but each value belongs to its
        /// own sensor ID.
        /// </summary>
        public static string GetLabel(long sensorID) { return SensorAttribute.Get(sensorID, "label", string.Empty); }
        public static void SetLabel(long sensorID, string label) { SensorAttribute.Set(sensorID, "label", label); }
        public static double GetTransform(long sensorID) { return SensorAttribute.Get(sensorID, "transformValue", 1.0); }
        public static void SetTransform(long sensorID, double transform) { SensorAttribute.Set(sensorID, "transformValue", transform); }
    }
}
