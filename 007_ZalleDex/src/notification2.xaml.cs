/*
 * Edits one notification rule for a temperature sensor: a comparison chosen from two combo items
 * and a threshold typed in the user's unit. CompareValue always takes and returns Celsius and
 * converts only at the text box. IsFahrenheit therefore has to be set before CompareValue is
 * written or read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex
{
    public partial class Notification2 : IApplicationControlBase
    {
        public Notification2()
        {
            InitializeComponent();
        }
        public bool IsFahrenheit
        {
            get { return _IsFahrenheit; }
            set { _IsFahrenheit = value; }
        }
        /// <summary>
        /// Starts as Fahrenheit until the caller sets it otherwise.
        /// </summary>
        private bool _IsFahrenheit = true;
        

        public eCompareType CompareType
        {
           get
            {

                // Only two results come back: index 0 means greater-or-equal, and any other index
                // means less-or-equal.
                return (uxCompareType.SelectedIndex == 0 ? eCompareType.GreaterThanOrEqualTo : eCompareType.LessThanOrEqualTo);
            }
            set
            {
                switch (value)
                {
                    case eCompareType.GreaterThanOrEqualTo:
                    // The For variants share the plain items, so reading CompareType back returns
                    // the plain comparisons.
                    case eCompareType.GreaterThanOrEqualFor:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.LessThanOrEqualTo:
                    case eCompareType.LessThanOrEqualFor:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    // None and unknown values fall back to the first item.
                    case eCompareType.None:
                    default:
                        uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        public string CompareValue
        {
           
            get
            {
                // The text is converted to Celsius when the box shows Fahrenheit, so the caller
                // always receives Celsius.
                Double temp = uxCompareValue.Text.ToDouble();
                if (temp == Double.MinValue) return (21.111).ToString();
               
                if (IsFahrenheit)
                    return ExtentionMethods.ToCelsius(temp).ToString();
               else
                    return temp.ToString();
            }
            set
            {
                //temporary fix for disparity in notifications: temporary because alot of sesnors were created with a high and low value of zero instead of change of state
                Double valueAsDouble = value.ToDouble();
                // Double.MinValue is swapped for a fixed value before display.
                if (valueAsDouble == Double.MinValue)
                    valueAsDouble = 21.111;

               // Shows at most one decimal in invariant culture, so 21.111 in Celsius mode
               // displays as 21.1.
               if (IsFahrenheit)
                    uxCompareValue.Text = ExtentionMethods.ToFahrenheit(valueAsDouble).ToString("#0.#", System.Globalization.CultureInfo.InvariantCulture);
               else
                    uxCompareValue.Text = valueAsDouble.ToString("#0.#", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public String CompareLabel
        {
            get
            {
                return uxLabel.Content.ToString();
            }
        }
    }
}
