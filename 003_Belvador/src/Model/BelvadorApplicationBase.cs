using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// A sensor reading as its sensor kind. A kind parses the raw data a sensor sends (after the
    /// state byte) into its values; the first value is the one plotted and compared with alerts.
    /// A reading is stored as its values joined by '|' (Serialize) and read back, like an alert's
    /// compare value, by LoadBelvadorApplication.
    /// </summary>
    public class BelvadorApplicationBase
    {
        public long ApplicationID { get; protected set; }
        public long SensorID { get; protected set; }
        public int State { get; protected set; }
        protected double[] Values = new double[0];

        public virtual double PlotValue { get { return Values.Length > 0 ? Values[0] : 0; } }

        /// <summary>Chart series type name for the history chart ("None" hides the chart).</summary>
        public virtual string ChartType { get { return "Line"; } }

        /// <summary>The reading as text for the screens, alerts and exports.</summary>
        public virtual string NotificationString { get { return Format(PlotValue); } }

        /// <summary>Reads the raw data (little-endian) into Values. Without a kind: the data as one unsigned number.</summary>
        protected virtual void Parse(byte[] raw)
        {
            ulong value = 0;
            for (int i = Math.Min(raw.Length, 8) - 1; i >= 0; i--)
                value = (value << 8) | raw[i];
            Values = new double[] { value };
        }

        public string Serialize()
        {
            return string.Join("|", Values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)).ToArray());
        }

        protected static string Format(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        #region Kinds
        static BelvadorApplicationBase Create(long applicationID)
        {
            switch (applicationID)
            {
                case 1: return new Analog();
                case 2:
                case 35: return new Temperature();
                case 12: return new Control_1();
                case 18:
                case 29:
                case 43: return new Humidity();
                case 24: return new Flex();
                case 30: return new HumidityGPP();
                case 40: return new VehicleSpeed();
                case 74: return new ZeroToTenVolts();
                case 76: return new BasicControl();
                case 77: return new GridEye();
                case 79: return new Pressure50PSI();
                default: return new BelvadorApplicationBase();
            }
        }

        /// <summary>The sensor kind of an application from a reading's raw data (first byte: the sensor state).</summary>
        public static BelvadorApplicationBase CreateBelvadorApplication(byte[] dataWithState, int version, long applicationID)
        {
            BelvadorApplicationBase app = Create(applicationID);
            app.ApplicationID = applicationID;
            app.State = dataWithState.Length > 0 ? dataWithState[0] : 0;
            byte[] raw = new byte[Math.Max(dataWithState.Length - 1, 0)];
            Array.Copy(dataWithState, 1, raw, 0, raw.Length);
            app.Parse(raw);
            return app;
        }

        /// <summary>The sensor kind of an application from a stored reading or an alert's compare value.</summary>
        public static BelvadorApplicationBase LoadBelvadorApplication(string version, string data, long applicationID, long sensorID)
        {
            BelvadorApplicationBase app = Create(applicationID);
            app.ApplicationID = applicationID;
            app.SensorID = sensorID;
            app.Values = (data ?? string.Empty).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => { double d; bool on; return double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : bool.TryParse(v, out on) ? (on ? 1 : 0) : v.ToDouble(); })
                .ToArray();
            return app;
        }

        public static string ApplicationName(long applicationID)
        {
            BelvadorApplication app = BelvadorApplication.Load(applicationID);
            return app == null ? string.Empty : app.ApplicationName;
        }
        #endregion

        #region Alerts
        /// <summary>Whether the reading meets the alert: its plotted value compared with the alert's value.</summary>
        public bool BelvadorApplicationCompare(BelvadorApplicationBase reading, eCompareType compareType, BelvadorApplicationBase compareValue)
        {
            double a = reading.PlotValue;
            double b = compareValue.PlotValue;
            switch (compareType)
            {
                case eCompareType.GreaterThan: case eCompareType.Greater_Than: case eCompareType.GreaterThen: case eCompareType.GreaterThenHard:
                case eCompareType.IsGreaterThan: case eCompareType.ValueAbove: case eCompareType.Above: case eCompareType.AboveAlarm:
                case eCompareType.AboneAbsolute: case eCompareType.High: case eCompareType.HighRecovery: case eCompareType.MaximumBound:
                case eCompareType.MaxValueNotificationThreshold: case eCompareType.MaxValueNotificationHysteresis: case eCompareType.GreaterThanCurrent:
                case eCompareType.LastAlertGreaterThan: case eCompareType.MaximumLastLevel: case eCompareType.OutOfRange:
                    return a > b;
                case eCompareType.GreaterThanOrEqualTo: case eCompareType.GreaterThanOrEqual: case eCompareType.GreaterThanEqual:
                case eCompareType.GreaterThenOrEqualTo: case eCompareType.Greater_Than_Or_Equal: case eCompareType.IsGreaterThanOrEqualTo:
                case eCompareType.GreaterThenInclusive: case eCompareType.GreaterThanOrEqualFor:
                    return a >= b;
                case eCompareType.LessThan: case eCompareType.Less_Than: case eCompareType.LessThen: case eCompareType.LessThenHard:
                case eCompareType.IsLessThan: case eCompareType.ValueBelow: case eCompareType.Below: case eCompareType.BelowAlarm:
                case eCompareType.BelowAbsolute: case eCompareType.Low: case eCompareType.LowRecovery: case eCompareType.LowBattery:
                case eCompareType.MinimumBound: case eCompareType.MinValueNotificationThreshold: case eCompareType.MinValueNotificationHysteresis:
                case eCompareType.LessThanCurrent: case eCompareType.LastAlertLessThan: case eCompareType.MinumumLastLevel:
                    return a < b;
                case eCompareType.LessThanOrEqualTo: case eCompareType.LessThanOrEqual: case eCompareType.LessThanEqual:
                case eCompareType.LessThenOrEqualTo: case eCompareType.Less_Than_Or_Equal: case eCompareType.IsLessThanOrEqualTo:
                case eCompareType.LessThenInclusive: case eCompareType.LessThanOrEqualFor:
                    return a <= b;
                case eCompareType.Equal: case eCompareType.EqualTo: case eCompareType.Equal_To: case eCompareType.IsEqualTo:
                case eCompareType.EQUALS: case eCompareType.IS: case eCompareType.IsMatch: case eCompareType.BinaryState: case eCompareType.Boolean: case eCompareType.Equals:
                    return a == b;
                case eCompareType.NotEqual: case eCompareType.NotEquals: case eCompareType.NotEqualTo: case eCompareType.Not_Equal_To:
                case eCompareType.NoMatch: case eCompareType.Change:
                    return a != b;
                case eCompareType.ChangeFromOff: return a != 0;
                case eCompareType.ChangeFromOn: return a == 0;
                case eCompareType.Regular: case eCompareType.Any: return true;
                case eCompareType.IsNaN: return double.IsNaN(a);
                case eCompareType.NotNaN: return !double.IsNaN(a);
                default: return false;
            }
        }
        #endregion

        #region Action control (relay commands and calibration)
        /// <summary>
        /// Application commands (0x74) waiting for the sensor: one per undelivered control alert sent to it
        /// ([cmd, u32 sensor, 2, relay1, relay2, u16 relay1 minutes, u16 relay2 minutes]), else a calibrate command
        /// ([cmd, u32 sensor, 1], with the chosen calibration code as one data byte) when a calibration is pending.
        /// </summary>
        public static List<byte[]> ActionControlCommand(Sensor sensor, string version)
        {
            List<byte[]> commands = new List<byte[]>();
            foreach (NotificationRecorded nr in NotificationRecorded.LoadUndelivered(sensor.SensorID))
            {
                string[] p = (nr.SerializedRecipientProperties ?? string.Empty).Split('|');
                byte[] cmd = AppCommand(sensor.SensorID, 2, 6);
                cmd[7] = (byte)(p.Length > 0 ? p[0].ToInt().Clamp() : 0);
                cmd[8] = (byte)(p.Length > 1 ? p[1].ToInt().Clamp() : 0);
                Array.Copy(BitConverter.GetBytes((ushort)(p.Length > 2 ? p[2].ToInt().Clamp(ushort.MaxValue) : 0)), 0, cmd, 9, 2);
                Array.Copy(BitConverter.GetBytes((ushort)(p.Length > 3 ? p[3].ToInt().Clamp(ushort.MaxValue) : 0)), 0, cmd, 11, 2);
                commands.Add(cmd);
            }
            if (commands.Count == 0 && sensor.PendingActionControlCommand)
            {
                // the calibration code a screen chose (ACC: the compass's north or east) goes out with the command
                string code = SensorAttribute.Get(sensor.SensorID, "ACC", string.Empty);
                byte[] cmd = AppCommand(sensor.SensorID, 1, code.Length > 0 ? 1 : 0);
                if (code.Length > 0) cmd[7] = (byte)code.ToInt().Clamp();
                commands.Add(cmd);
            }
            return commands;
        }

        /// <summary>Control commands go out urgently; a calibration waits its turn.</summary>
        public static bool ActionControlCommandIsUrgent(Sensor sensor, string version)
        {
            return NotificationRecorded.LoadUndelivered(sensor.SensorID).Count > 0;
        }

        static byte[] AppCommand(long sensorID, byte action, int dataLength)
        {
            byte[] cmd = new byte[7 + dataLength];
            cmd[0] = MSAPI.CMD_APPCMD_REQUEST;
            Array.Copy(BitConverter.GetBytes((uint)sensorID), 0, cmd, 1, 4);
            cmd[5] = action;
            cmd[6] = (byte)dataLength;
            return cmd;
        }
        #endregion

        #region Profile settings
        public static long DefaultMinimumThreshold { get { return 0; } }
        public static long DefaultMaximumThreshold { get { return 4294967295; } }
        public static long DefaultHysteresis { get { return 0; } }

        public static void DefaultThresholds(Sensor sensor, out long minimum, out long maximum)
        {
            minimum = DefaultMinimumThreshold;
            maximum = DefaultMaximumThreshold;
        }

        /// <summary>How many stored threshold units make one displayed unit, per application.</summary>
        static double ThresholdScale(long applicationID)
        {
            switch (applicationID)
            {
                case 1: case 15: case 20: return 1000;
                case 2: case 8: case 35: return 10;
                case 22: return 100;
                default: return 1;
            }
        }

        static string ThresholdText(Sensor sensor, long stored, bool isDifference)
        {
            if (stored == long.MinValue) return string.Empty;
            double value = stored / ThresholdScale(sensor.BelvadorApplicationID);
            if ((sensor.BelvadorApplicationID == 2 || sensor.BelvadorApplicationID == 35) && Temperature.IsFahrenheit(sensor.SensorID))
                value = isDifference ? value * 9.0 / 5.0 : value.ToFahrenheit();
            return Format(value);
        }

        /// <summary>Hysteresis and thresholds of an interval sensor as the setting screens show them.</summary>
        public static void ProfileSettingsForIntervalUI(Sensor sensor, ref string hysteresis, ref string minimumThreshold, ref string maximumThreshold)
        {
            hysteresis = ThresholdText(sensor, sensor.Hysteresis, true);
            minimumThreshold = ThresholdText(sensor, sensor.MinimumThreshold, false);
            maximumThreshold = ThresholdText(sensor, sensor.MaximumThreshold, false);
        }

        /// <summary>Hysteresis of an interval sensor as the setting screens show it.</summary>
        public static void ProfileSettingsForIntervalUI(Sensor sensor, out string hysteresis)
        {
            hysteresis = ThresholdText(sensor, sensor.Hysteresis, true);
        }

        /// <summary>Thresholds of an interval sensor as the setting screens show them.</summary>
        public static void ProfileSettingsForIntervalUI(Sensor sensor, out string minimumThreshold, out string maximumThreshold)
        {
            minimumThreshold = ThresholdText(sensor, sensor.MinimumThreshold, false);
            maximumThreshold = ThresholdText(sensor, sensor.MaximumThreshold, false);
        }

        /// <summary>The two choices of a triggered sensor's event detection.</summary>
        public static void ProfileSettingsForTriggeredUI(Sensor sensor, ref string type0, ref string type1)
        {
            string detectionText = null;
            ProfileSettingsForTriggeredUI(sensor, ref detectionText, ref type0, ref type1);
        }

        /// <summary>The unit label a scaled sensor shows its reading in.</summary>
        public static void ProfileLabelForScale(Sensor sensor, ref string label)
        {
            label = SensorAttribute.Get(sensor.SensorID, "label", label);
        }

        /// <summary>
        /// Stores a scale screen's values: threshold and interval settings go to the sensor (as SetProfileSettings),
        /// "TempScale" sets the temperature scale, everything else is kept as the sensor's attributes.
        /// </summary>
        public static void SensorScale(Sensor sensor, NameValueCollection values, out NameValueCollection result)
        {
            result = new NameValueCollection();
            NameValueCollection profile = new NameValueCollection();
            foreach (string key in values.AllKeys)
            {
                string value = values[key] ?? string.Empty;
                if (key.EndsWith("_Manual") || key == "ReportInterval" || key == "ActiveStateInterval" || key == "MeasurementsPerTransmission")
                    profile[key] = value;
                else if (key == "TempScale")
                {
                    if (value == "on" || value == "F") Temperature.MakeFahrenheit(sensor.SensorID); else Temperature.MakeCelsius(sensor.SensorID);
                    result[key] = value;
                }
                else
                {
                    SensorAttribute.Set(sensor.SensorID, key, value);
                    result[key] = value;
                }
            }
            if (profile.Count > 0)
            {
                SetProfileSettings(sensor, profile, ref result);
                sensor.Save();
            }
        }

        /// <summary>Queues a calibration: Calibration1-4 values go to the sensor, the rest are kept as attributes; the calibrate command waits for the sensor.</summary>
        public static void CalibrateSensor(NameValueCollection values, Sensor sensor)
        {
            foreach (string key in values.AllKeys)
            {
                long number = (values[key] ?? string.Empty).ToLong();
                switch (key)
                {
                    case "Calibration1": sensor.Calibration1 = number; break;
                    case "Calibration2": sensor.Calibration2 = number; break;
                    case "Calibration3": sensor.Calibration3 = number; break;
                    case "Calibration4": sensor.Calibration4 = number; break;
                    default: SensorAttribute.Set(sensor.SensorID, key, values[key]); break;
                }
            }
            sensor.PendingActionControlCommand = true;
            sensor.Save();
        }

        /// <summary>Label and the two choices of a triggered sensor's event detection.</summary>
        public static void ProfileSettingsForTriggeredUI(Sensor sensor, ref string detectionText, ref string type0, ref string type1)
        {
            switch (sensor.BelvadorApplicationID)
            {
                case 3: detectionText = "Notify when switch is"; type0 = "Closed"; type1 = "Open"; break;
                case 4: detectionText = "Notify when motion is"; type0 = "Present"; type1 = "Absent"; break;
                case 5: detectionText = "Notify when liquid"; type0 = "Starts"; type1 = "Stops"; break;
                case 6:
                case 7: detectionText = "Notify when it is"; type0 = "Introduced"; type1 = "Removed"; break;
                case 11: detectionText = "Notify when button is"; type0 = "Pressed"; type1 = "Released"; break;
                default: detectionText = "Notify on"; type0 = "On"; type1 = "Off"; break;
            }
        }

        /// <summary>
        /// Applies the named settings (ReportInterval, ActiveStateInterval, MeasurementsPerTransmission and
        /// Hysteresis/MinimumThreshold/MaximumThreshold with "_Manual", in displayed units) to the sensor;
        /// result holds each applied setting as stored, or "Invalid".
        /// </summary>
        public static void SetProfileSettings(Sensor sensor, NameValueCollection settings, ref NameValueCollection result)
        {
            if (result == null) result = new NameValueCollection();
            double scale = ThresholdScale(sensor.BelvadorApplicationID);
            foreach (string key in settings.AllKeys)
            {
                string text = settings[key];
                if (string.IsNullOrEmpty(text)) continue;
                double value = text.ToDouble();
                if (value == double.MinValue) { result[key] = "Invalid"; continue; }
                switch (key.Replace("_Manual", ""))
                {
                    case "ReportInterval": sensor.ReportInterval = value; break;
                    case "ActiveStateInterval": sensor.ActiveStateInterval = value; break;
                    case "MeasurementsPerTransmission": sensor.MeasurementsPerTransmission = (int)value; break;
                    case "Hysteresis": sensor.Hysteresis = (long)Math.Round(value * scale); break;
                    case "MinimumThreshold": sensor.MinimumThreshold = (long)Math.Round(value * scale); break;
                    case "MaximumThreshold": sensor.MaximumThreshold = (long)Math.Round(value * scale); break;
                    default: continue;
                }
                result[key] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion
    }

    internal static class IntClamp
    {
        internal static int Clamp(this int value, int max = 255)
        {
            return value < 0 ? 0 : (value > max ? max : value);
        }
    }
}
