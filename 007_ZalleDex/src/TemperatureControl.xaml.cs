/*
 * Edits a temperature rule's threshold through a two-row above/below list and a value text box.
 * The value is stored in Celsius in both modes and shown in Fahrenheit while IsFahrenheit is true.
 * The hosting editor sets CompareType and CompareValue on load and reads both back on save.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for TemperatureControl.xaml
    /// </summary>
    public partial class TemperatureControl : UserControl, IApplicationControlBase
    {
        /// <summary>
        /// Read only when CompareValue is set or read, so changing it later does not convert text
        /// already shown.
        /// </summary>
        public bool IsFahrenheit
        {
            get { return _IsFahrenheit; }
            set { _IsFahrenheit = value; }
        }
        private bool _IsFahrenheit = true;

        public TemperatureControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the two hard comparisons come back out: a rule set to GreaterThenOrEqualTo reads
        /// back as GreaterThenHard.
        /// </summary>
        public eCompareType CompareType
        {
            get
            {
                return (uxCompareType.SelectedIndex == 0) ? eCompareType.GreaterThenHard : eCompareType.LessThenHard;
            }
            set
            {
                switch (value)
                {
                    case eCompareType.GreaterThenHard:
                    case eCompareType.GreaterThenOrEqualTo:
                        uxCompareType.SelectedIndex = 0;
                        break;

                    case eCompareType.LessThenHard:
                    case eCompareType.LessThenOrEqualTo:
                        uxCompareType.SelectedIndex = 1;
                        break;

                    case eCompareType.NotSet:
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
                // The int cast after conversion drops any fraction, so a converted 21.9 is
                // returned as 21.
                int result = uxCompareValue.Text.ToInt();
                if (IsFahrenheit)
                    return ((int)result.ToCelsius()).ToString();
                else
                    return result.ToString();
            }
            set
            {
                // Int32.MinValue counts as no usable number and is replaced by 21 before display.
                int value_int = value.ToInt();
                if (value_int == Int32.MinValue)
                    value_int = 21;

                if(IsFahrenheit)
                    uxCompareValue.Text = ((int)value_int.ToFahrenheit()).ToString();
                else
                    uxCompareValue.Text = value_int.ToString();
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
