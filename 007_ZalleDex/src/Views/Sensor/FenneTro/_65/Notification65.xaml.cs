/*
 * Edits a notification threshold: a compare direction from a two-item list and a value in a text
 * box. While IsFahrenheit is true, which is the default, the setter converts the value with
 * ToFahrenheit for display and the getter converts it back with ToCelsius.
 */
using System.Windows.Controls;
using Belvador;
using EllaTix;
using System.Globalization;

namespace ZalleDex.Views.Sensor.FenneTro._65
{
    public partial class Notification65 : UserControl, IApplicationControlBase
    {
        /// <summary>
        /// Both CompareValue accessors read this flag, so set it before assigning CompareValue or
        /// the text is shown in the other unit.
        /// </summary>
        public bool IsFahrenheit
        {
            get { return _IsFahrenheit; }
            set { _IsFahrenheit = value; }
        }
        private bool _IsFahrenheit = true;

        public Notification65()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            // Index 0 reads back as GreaterThan and any other index as LessThan, so an OrEqualTo
            // value that was set reads back as its strict form.
            get { return uxCompareType.SelectedIndex == 0 ? eCompareType.GreaterThan : eCompareType.LessThan; }
            set
            {
                switch(value)
                {
                    case eCompareType.GreaterThan:
                    case eCompareType.GreaterThanOrEqualTo:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.LessThan:
                    case eCompareType.LessThanOrEqualTo:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    default :
                        uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        public string CompareValue
        {
            get
            {
                double dbl = uxCompareValue.Text.ToDouble();
                if (IsFahrenheit)
                    return dbl.ToCelsius().ToString();
                return dbl.ToString();
            }
            set
            {
                double dbl = value.ToDouble();
                if (dbl == double.MinValue)
                    dbl = 21.111;

                // The "#0.#" format keeps at most one decimal, for example 3.14 shows as "3.1".
                if (IsFahrenheit)
                    uxCompareValue.Text = dbl.ToFahrenheit().ToString("#0.#", CultureInfo.InvariantCulture);
                else
                    uxCompareValue.Text = dbl.ToString("#0.#", CultureInfo.InvariantCulture);
            }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
