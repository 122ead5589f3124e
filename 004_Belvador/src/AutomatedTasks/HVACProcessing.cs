/*
 * Estimates a wet-bulb temperature. WetBulbCalculation takes a dry-bulb value and a relative
 * humidity, applies an arctangent-based empirical formula whose result is treated as Celsius, and
 * returns it converted to Fahrenheit and rounded to two decimals.
 */
using System;
using System.Collections.Generic;
using Belvador;
using EllaTix;
using AutomatedTasks.Data;

namespace AutomatedTasks
{
    public class HVACProcessing
    {
        private Dictionary<long, List<DataMessage>> sensorMessageCache;

        double WetBulbCalculation(Double DryBulb, Double RelativeHumidity)
        {
            // Only the dry-bulb is rounded before use; humidity enters the formula unrounded.
            Double LocalDryBulb = (Math.Round(DryBulb, 2));
            Double Humidity = RelativeHumidity;

            //Newer formula to derivate celsius value
            Double WetBulbTemperature = Math.Round(LocalDryBulb * Math.Atan(0.151977 * Math.Pow(Humidity + 8.313659, 0.5)) + Math.Atan(LocalDryBulb + Humidity) - Math.Atan(Humidity - 1.676331) + 0.00391838 * Math.Pow(Humidity, 1.5) * Math.Atan(0.023101 * Humidity) - 4.686035, 2);

            WetBulbTemperature = Belvador.ExtentionMethods.ToFahrenheit(WetBulbTemperature);

            return WetBulbTemperature;
        }
    }
}
