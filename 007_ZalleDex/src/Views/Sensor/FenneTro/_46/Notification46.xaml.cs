/*
 * A notification input offering two comparisons, index 0 for greater than and index 1 for less
 * than, with a threshold value. The value is exchanged in Celsius but shown in Fahrenheit while
 * IsFahrenheit is true. The CompareType setter folds the other enum members onto those two
 * choices. CompareValue converts between the displayed and exchanged units, so IsFahrenheit should
 * be set before CompareValue is assigned, because the text box is not recomputed when the flag
 * changes later.
 */
using Belvador;
using EllaTix;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._46
{
    /// <summary>
    /// Interaction logic for Notification46.xaml
    /// </summary>
    public partial class Notification46 : UserControl, IApplicationControlBase
    {
        /// <summary>
        /// Defaults to true, so the box shows Fahrenheit unless a caller changes it.
        /// </summary>
        private bool _IsFahrenheit = true;
        public Notification46()
        {
            InitializeComponent();
        }

        public bool IsFahrenheit
        {
            get { return _IsFahrenheit; }
            set { _IsFahrenheit = value; }
        }

        public eCompareType CompareType
        {
            // Any index other than 0, including -1 when nothing is selected, reads as LessThan.
            get { return (uxCompareType.SelectedIndex == 0) ? eCompareType.GreaterThan : eCompareType.LessThan; }
            set
            {
                // NoMatch, GreaterThan, GreaterThanOrEqualTo and unlisted values select index 0,
                // while IsMatch, LessThan and LessThanOrEqualTo select index 1. Setting
                // GreaterThanOrEqualTo therefore reads back as GreaterThan.
                switch (value)
                {
                    case eCompareType.NoMatch:
                    case eCompareType.GreaterThan:
                        uxCompareType.SelectedIndex = 0;
                        break;

                    case eCompareType.IsMatch:
                    case eCompareType.LessThan:
                        uxCompareType.SelectedIndex = 1;
                        break;

                    case eCompareType.GreaterThanOrEqualTo:
                        uxCompareType.SelectedIndex = 0;
                        break;

                    case eCompareType.LessThanOrEqualTo:
                        uxCompareType.SelectedIndex = 1;
                        break;

                    default:
                        uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        public string CompareValue
        {
            get {
                // The typed text is converted to Celsius in Fahrenheit mode, and unlike the setter
                // this path has no double.MinValue fallback.
                double val = uxCompareValue.Text.ToDouble();
                if (IsFahrenheit)
                    return val.ToCelsius().ToString();
                else
                    return val.ToString();                
            }
            set
            {
                double val = value.ToDouble();
                // A missing value defaults to 70 expressed in Celsius, which shows as 70 again in
                // Fahrenheit mode.
                if (val == double.MinValue)
                    val = 70d.ToCelsius();
                if (IsFahrenheit)
                    uxCompareValue.Text = val.ToFahrenheit().ToString("#0.#", System.Globalization.CultureInfo.InvariantCulture);
                else
                    uxCompareValue.Text = val.ToString("#0.#", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
