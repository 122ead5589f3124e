/*
 * Links a sensor's numeric application ID to its UI pieces and to the values stored on the sensor.
 * LoadApplicationControl and SetCalibrationControl pick a view per ID. SetIntervalProfileSettings
 * and SetTriggeredProfileSettings fill WPF inputs from the sensor. The two
 * SaveIntervalProfileSettings overloads and SaveTriggeredProfileSettings parse the inputs' text
 * back and write scaled integers onto the same Sensor object. Each ID uses its own scale factor,
 * so a Set/Save pair for one ID must agree on it. The Set methods append combo box items on every
 * call, so they expect empty combo boxes.
 */
using System;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex {
    public static class ApplicationControlBase {
        /// <summary>
        /// Only application ID 2 has a control; it takes its Fahrenheit flag from the sensor's
        /// stored scale setting. Every other ID falls through to the exception below.
        /// </summary>
        public static IApplicationControlBase LoadApplicationControl(Sensor sensor) {
            switch (sensor.BelvadorApplicationID) {
                case 2: return new TemperatureControl() { IsFahrenheit = Temperature.IsFahrenheit(sensor.SensorID) };
            }

            // The message needs the application's name, so an unsupported ID still costs a
            // BelvadorApplication.Load lookup before the throw.
            throw new NotImplementedException("Control is not implemented for " + BelvadorApplication.Load(sensor.BelvadorApplicationID).ApplicationName);
        }

        /// <summary>
        /// Puts a calibration view matching the sensor's application ID into the tab, handing most
        /// views the desktop's APN. IDs with no view hide the tab.
        /// </summary>
        public static void SetCalibrationControl(Sensor sensor, TabItem tab, Desktop instance) {
            // The tab is shown first so that every matched case leaves it visible; only the
            // default branch below collapses it again.
            tab.Visibility = System.Windows.Visibility.Visible;

            switch (sensor.BelvadorApplicationID) {
                case 1: tab.Content = new AnalogCalibration() { Sensor = sensor, APN = instance.APN }; break;
                case 2:
                // IDs 2 and 35 share the same temperature calibration view.
                case 35: tab.Content = new TemperatureCalibration() { Sensor = sensor, APN = instance.APN }; break;
                case 8: tab.Content = new LightCalibration() { Sensor = sensor, APN = instance.APN }; break;
                case 16: tab.Content = new AccellerometerTriggeredCalibration() { Sensor = sensor, APN = instance.APN }; break;
                case 20: tab.Content = new AccellEspenCalibration() { Sensor = sensor, APN = instance.APN }; break;
                case 21: tab.Content = new LuxCalibration() { Sensor = sensor, APN = instance.APN }; break;
                case 22: tab.Content = new Zero_TwentyCalibration() { Sensor = sensor, APN = instance.APN }; break;
                // The flex and liquid level views (IDs 24 and 26) get only the sensor, not the
                // APN.
                case 24: tab.Content = new FlexCalibration() { Sensor = sensor }; break;
                case 26: tab.Content = new LiquidLevelCalibration() { Sensor = sensor }; break;

                case 27: tab.Content = new LightBoolCalibration() { Sensor = sensor, APN = instance.APN }; break;

                case 30: tab.Content = new HumidityGPPCalibration() { Sensor = sensor, APN = instance.APN }; break;

                case 32: tab.Content = new AC_DC_500VCalibration() { Sensor = sensor, APN = instance.APN }; break;
                case 34: tab.Content = new Gas_COCalibration() { Sensor = sensor, APN = instance.APN }; break;
                
                case 40: tab.Content = new SpeedCalibration() { Sensor = sensor, APN = instance.APN }; break;
                case 41: tab.Content = new Pressure_4to20Calibration() { Sensor = sensor, APN = instance.APN }; break;

                default: tab.Visibility = System.Windows.Visibility.Collapsed; break;
            }
        }

        #region -- Interval Profile Settings --

        /// <summary>
        /// Fills the three threshold boxes with text built by BelvadorApplicationBase, then adds
        /// scale and dewpoint choices only for the IDs that use them.
        /// </summary>
        public static void SetIntervalProfileSettings(Sensor sensor, TextBox hysteresis, TextBox minThreshold, TextBox maxThreshold, ComboBox tempScale, ComboBox dewpoint) 
        {
            // The ref arguments must start assigned; starting them empty means any the helper
            // leaves alone show as blank boxes.
            string hysteresisText = "";
            string minText = "";
            string maxText = "";

            BelvadorApplicationBase.ProfileSettingsForIntervalUI(sensor, ref hysteresisText, ref minText, ref maxText);

            hysteresis.Text = hysteresisText;
            minThreshold.Text = minText;
            maxThreshold.Text = maxText;

            // These six IDs get a Fahrenheit/Celsius choice, preselected from the sensor's stored
            // scale. Fahrenheit is always the first item, Celsius the second.
            if (sensor.BelvadorApplicationID == 2 || sensor.BelvadorApplicationID == 18 || sensor.BelvadorApplicationID == 29 || sensor.BelvadorApplicationID == 30 || sensor.BelvadorApplicationID == 35 || sensor.BelvadorApplicationID == 43) {
                bool isF = Temperature.IsFahrenheit(sensor.SensorID);
                tempScale.Items.Add(new ComboBoxItem() { Content = "Fahrenheit", IsSelected = isF });
                tempScale.Items.Add(new ComboBoxItem() { Content = "Celsius", IsSelected = !isF });
                tempScale.Visibility = System.Windows.Visibility.Visible;
            }

            // A subset of the above (18, 29, 30, 43) also gets a dewpoint choice, with "True"
            // first. IDs 2 and 35 have a scale but no dewpoint.
            if (sensor.BelvadorApplicationID == 18 || sensor.BelvadorApplicationID == 29 || sensor.BelvadorApplicationID == 30 || sensor.BelvadorApplicationID == 43) {
                bool ds = Humidity.ShowDewpoint(sensor.SensorID);
                dewpoint.Items.Add(new ComboBoxItem() { Content = "True", IsSelected = ds });
                dewpoint.Items.Add(new ComboBoxItem() { Content = "False", IsSelected = !ds });
                dewpoint.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Writes interval settings for the IDs listed below. Any ID not listed, for example 18 or
        /// 35, falls through with no default, so the sensor is left unchanged.
        /// </summary>
        public static void SaveIntervalProfileSettings(Sensor sensor, string measurementsPerTransmission, string transmissionOffset, string hysteresis, string minThreshold, string maxThreshold, bool isFahrenheit) {
            switch (sensor.BelvadorApplicationID) {
                case 1:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    // ID 1 stores thresholds in thousandths: "1.5" gives 1.5 × 1000 = 1500.
                    sensor.Hysteresis = (hysteresis.ToDouble() * 1000).ToLong();
                    sensor.MinimumThreshold = (minThreshold.ToDouble() * 1000).ToLong();
                    sensor.MaximumThreshold = (maxThreshold.ToDouble() * 1000).ToLong();
                    break;
                case 2:
                    #region -- Temperature --
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    // The chosen scale is saved for the sensor before the thresholds. The
                    // conversions below use the isFahrenheit argument, not the stored setting.
                    if (isFahrenheit) Temperature.MakeFahrenheit(sensor.SensorID);
                    else Temperature.MakeCelsius(sensor.SensorID);
                    // Hysteresis is a difference, so Fahrenheit needs only the 5/9 factor and no
                    // offset. For example, 9 °F becomes 9 × 5/9 × 10 = 50 tenths of a degree
                    // Celsius.
                    sensor.Hysteresis = (hysteresis.ToDouble() * (isFahrenheit ? 5.0 / 9.0 : 1.0) * 10).ToLong();
                    // Thresholds are absolute temperatures, so Fahrenheit input goes through
                    // ToCelsius. Celsius input is used as is: 25.5 becomes 255 tenths.
                    sensor.MinimumThreshold = ((isFahrenheit ? minThreshold.ToDouble().ToCelsius() : minThreshold.ToDouble()) * 10).ToLong();
                    sensor.MaximumThreshold = ((isFahrenheit ? maxThreshold.ToDouble().ToCelsius() : maxThreshold.ToDouble()) * 10).ToLong();
                    #endregion
                    break;
                case 8:
                    #region -- Light --
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    // Light values are stored in tenths: 2.5 becomes 25.
                    sensor.Hysteresis = (hysteresis.ToDouble() * 10).ToLong();
                    sensor.MinimumThreshold = (minThreshold.ToDouble() * 10).ToLong();
                    sensor.MaximumThreshold = (maxThreshold.ToDouble() * 10).ToLong();
                    #endregion
                    break;
                case 14:
                case 17:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    // IDs 14 and 17 ignore the three threshold strings and always store
                    // long.MinValue in all three fields.
                    sensor.Hysteresis = long.MinValue;
                    sensor.MinimumThreshold = long.MinValue;
                    sensor.MaximumThreshold = long.MinValue;
                    break;
                case 15:
                case 20:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    sensor.Hysteresis = (hysteresis.ToDouble() * 1000).ToLong();
                    sensor.MinimumThreshold = (minThreshold.ToDouble() * 1000).ToLong();
                    sensor.MaximumThreshold = (maxThreshold.ToDouble() * 1000).ToLong();
                    break;
                case 19:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    // IDs 19 and 21 take the text directly as whole numbers with no scaling.
                    sensor.Hysteresis = hysteresis.ToLong();
                    sensor.MinimumThreshold = minThreshold.ToLong();
                    sensor.MaximumThreshold = maxThreshold.ToLong();
                    break;
                case 21:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    sensor.Hysteresis = hysteresis.ToLong();
                    sensor.MinimumThreshold = minThreshold.ToLong();
                    sensor.MaximumThreshold = maxThreshold.ToLong();
                    break;
                case 22:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    // ID 22 stores hundredths: 4.25 becomes 425.
                    sensor.Hysteresis = (hysteresis.ToDouble() * 100.0).ToLong(); ;
                    sensor.MinimumThreshold = (minThreshold.ToDouble() * 100.0).ToLong();
                    sensor.MaximumThreshold = (maxThreshold.ToDouble() * 100.0).ToLong();
                    break;
                case 25:
                    // ID 25 throws before writing anything, so the sensor keeps its earlier
                    // values.
                    throw new NotImplementedException();
            }
        }

        #endregion

        #region -- Triggered Profile Settings --

        /// <summary>
        /// Sets the label and adds two choices whose text comes from BelvadorApplicationBase. The
        /// choice matching the sensor's EventDetectionType (0 or 1) is preselected; any other value
        /// leaves neither selected.
        /// </summary>
        public static void SetTriggeredProfileSettings(Sensor sensor, Label eventDetectionText, ComboBox eventDetectionType) 
        {
            string detectionText = string.Empty;
            string type0 = string.Empty;
            string type1 = string.Empty;

            BelvadorApplicationBase.ProfileSettingsForTriggeredUI(sensor, ref detectionText, ref type0, ref type1);

            eventDetectionText.Content = detectionText;
            eventDetectionType.Items.Add(new ComboBoxItem() { Content = type0, IsSelected = (sensor.EventDetectionType == 0) });
            eventDetectionType.Items.Add(new ComboBoxItem() { Content = type1, IsSelected = (sensor.EventDetectionType == 1) });
        }

        #endregion

        #region -- Save Triggered Profile --

        /// <summary>
        /// This overload also takes the dewpoint choice and, unlike the one above, handles IDs 18,
        /// 29, 30, 35 and 43. IDs that match no case still leave the sensor unchanged.
        /// </summary>
        public static void SaveIntervalProfileSettings(Sensor sensor, string measurementsPerTransmission, string transmissionOffset, string hysteresis, string minThreshold, string maxThreshold, bool isFahrenheit, bool showDewpoint) {
            switch (sensor.BelvadorApplicationID) {
                case 1:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    sensor.Hysteresis = (hysteresis.ToDouble() * 1000).ToLong();
                    sensor.MinimumThreshold = (minThreshold.ToDouble() * 1000).ToLong();
                    sensor.MaximumThreshold = (maxThreshold.ToDouble() * 1000).ToLong();
                    break;
                case 2:
                // ID 35 shares the tenths-of-a-degree Celsius handling of ID 2.
                case 35:
                    #region -- Temperature --
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    if (isFahrenheit) Temperature.MakeFahrenheit(sensor.SensorID);
                    else Temperature.MakeCelsius(sensor.SensorID);
                    sensor.Hysteresis = (hysteresis.ToDouble() * (isFahrenheit ? 5.0 / 9.0 : 1.0) * 10).ToLong();
                    sensor.MinimumThreshold = ((isFahrenheit ? minThreshold.ToDouble().ToCelsius() : minThreshold.ToDouble()) * 10).ToLong();
                    sensor.MaximumThreshold = ((isFahrenheit ? maxThreshold.ToDouble().ToCelsius() : maxThreshold.ToDouble()) * 10).ToLong();
                    #endregion
                    break;
                case 8:
                    #region -- Light --
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    sensor.Hysteresis = (hysteresis.ToDouble() * 10).ToLong();
                    sensor.MinimumThreshold = (minThreshold.ToDouble() * 10).ToLong();
                    sensor.MaximumThreshold = (maxThreshold.ToDouble() * 10).ToLong();
                    #endregion
                    break;
                case 14:
                case 17:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    sensor.Hysteresis = long.MinValue;
                    sensor.MinimumThreshold = long.MinValue;
                    sensor.MaximumThreshold = long.MinValue;
                    break;
                case 15:
                case 20:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    sensor.Hysteresis = (hysteresis.ToDouble() * 1000).ToLong();
                    sensor.MinimumThreshold = (minThreshold.ToDouble() * 1000).ToLong();
                    sensor.MaximumThreshold = (maxThreshold.ToDouble() * 1000).ToLong();
                    break;
                case 18:
                    #region -- Humidity --
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    // For ID 18 the scale is stored through Humidity rather than Temperature.
                    if (isFahrenheit) Humidity.MakeFahrenheit(sensor.SensorID);
                    else Humidity.MakeCelsius(sensor.SensorID);
                    if (showDewpoint) Humidity.MakeDewpointVisible(sensor.SensorID);
                    else Humidity.HideDewpoint(sensor.SensorID);
                    // The humidity tick count goes into the upper bits, shifted left by 16. A tick
                    // value of 100 becomes 100 << 16 = 6,553,600. Hysteresis has nothing in the
                    // low 16 bits.
                    sensor.Hysteresis = (Humidity.CalcSimpleHumidityTicks(hysteresis.ToDouble()).ToLong() << 16).ToLong();
                    // The low 16 bits of each threshold hold a fixed temperature in ticks: −40 for
                    // the minimum and 120 for the maximum. Convert.ToUInt16 throws
                    // OverflowException if a tick value falls outside 0–65535.
                    sensor.MinimumThreshold = (Humidity.CalcSimpleHumidityTicks(minThreshold.ToDouble()).ToLong() << 16).ToLong() + Convert.ToUInt16(Humidity.CalcTemperatureTicks(-40.0)); 
                    sensor.MaximumThreshold = (Humidity.CalcSimpleHumidityTicks(maxThreshold.ToDouble()).ToLong() << 16).ToLong() + Convert.ToUInt16(Humidity.CalcTemperatureTicks(120.0));
                    #endregion
                    break;
                case 19:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    sensor.Hysteresis = hysteresis.ToLong();
                    sensor.MinimumThreshold = minThreshold.ToLong();
                    sensor.MaximumThreshold = maxThreshold.ToLong();
                    break;
                case 21:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    sensor.Hysteresis = hysteresis.ToLong();
                    sensor.MinimumThreshold = minThreshold.ToLong();
                    sensor.MaximumThreshold = maxThreshold.ToLong();
                    break;
                case 22:
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    sensor.Hysteresis = (hysteresis.ToDouble() * 100.0).ToLong(); ;
                    sensor.MinimumThreshold = (minThreshold.ToDouble() * 100.0).ToLong();
                    sensor.MaximumThreshold = (maxThreshold.ToDouble() * 100.0).ToLong();
                    break;
                case 29:
                case 30:
                case 43:
                    // scale and dewpoint as SetIntervalProfileSettings reads them; thresholds as it shows them (unscaled)
                    sensor.MeasurementsPerTransmission = measurementsPerTransmission.ToInt();
                    sensor.TransmitOffset = transmissionOffset.ToInt();
                    // IDs 29, 30 and 43 store the scale through Temperature, unlike ID 18. This
                    // matches the Temperature.IsFahrenheit check that SetIntervalProfileSettings
                    // uses to preselect the scale.
                    if (isFahrenheit) Temperature.MakeFahrenheit(sensor.SensorID);
                    else Temperature.MakeCelsius(sensor.SensorID);
                    if (showDewpoint) Humidity.MakeDewpointVisible(sensor.SensorID);
                    else Humidity.HideDewpoint(sensor.SensorID);
                    sensor.Hysteresis = hysteresis.ToLong();
                    sensor.MinimumThreshold = minThreshold.ToLong();
                    sensor.MaximumThreshold = maxThreshold.ToLong();
                    break;
                case 25:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Turns the chosen detection text back into 0 or 1. Only an exact match with the ID's
        /// first wording gives 0; any other text gives 1. IDs not listed below are left unchanged,
        /// including their rearm time.
        /// </summary>
        public static void SaveTriggeredProfileSettings(Sensor sensor, string eventDetectionType, int reArmTime) {
            switch (sensor.BelvadorApplicationID) {
                case 3:
                    #region -- Switch --
                    // For the switch, "Closed" is 0 and anything else is 1.
                    sensor.EventDetectionType = (eventDetectionType == "Closed" ? 0 : 1);
                    sensor.RearmTime = reArmTime;
                    #endregion
                    break;
                case 4:
                    #region -- Motion Tracker - PIR/Analog --
                    // "Present" gives 0.
                    sensor.EventDetectionType = (eventDetectionType == "Present" ? 0 : 1);
                    sensor.RearmTime = reArmTime;
                    #endregion
                    break;
                case 5:
                    #region -- Liquid Detection --
                    // "Starts" gives 0.
                    sensor.EventDetectionType = (eventDetectionType == "Starts" ? 0: 1);
                    sensor.RearmTime = reArmTime;
                    #endregion
                    break;
                case 6:
                case 7:
                    #region -- Reed Switch/Vibration --
                    // IDs 6 and 7 share "Introduced" as their 0 value.
                    sensor.EventDetectionType = (eventDetectionType == "Introduced" ? 0 : 1);
                    sensor.RearmTime = reArmTime;
                    #endregion
                    break;
                case 11:
                    #region -- Button --
                    // "Pressed" gives 0; the rearm time is stored unchanged, as in every case
                    // here.
                    sensor.EventDetectionType = (eventDetectionType == "Pressed" ? 0 : 1);
                    sensor.RearmTime = reArmTime;
                    #endregion
                    break;
            }
        }

        #endregion
    }
}
