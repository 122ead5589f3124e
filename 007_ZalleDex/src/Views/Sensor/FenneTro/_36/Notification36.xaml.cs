/*
 * Notification settings control for a distance reading, shown in inches or centimetres. The host
 * reads and writes CompareType, CompareValue and CompareLabel through IApplicationControlBase.
 * CompareType maps to and from the index of the compare combo box. CompareValue converts between a
 * stored string and the text box using the unit that IsInches selects at the moment of the call,
 * so IsInches must be set before CompareValue is assigned or read.
 */
using System.Windows;
using System.Windows.Controls;
using EllaTix;
using Belvador;
using static Belvador.BelvadorApplicationBase;

namespace ZalleDex.Views.Sensor.FenneTro._36
{
    /// <summary>
    /// Interaction logic for Notification36.xaml
    /// </summary>
    public partial class Notification36 : UserControl, IApplicationControlBase
    {
        /// <summary>
        /// Defaults to inches. It only chooses which conversion CompareValue applies and does not
        /// refresh text already shown.
        /// </summary>
        bool _IsInches = true;

        public Notification36()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Display inches or centimeters
        /// </summary>
        public bool IsInches
        {
            get { return _IsInches; }
            set { _IsInches = value; }
        }

        /// <summary>
        /// Compare type
        /// </summary>
        public Belvador.eCompareType CompareType
        {
            get
            {
                // Index 0 reads as LessThan; any other index, including -1 when nothing is
                // selected, reads as GreaterThan.
                return (uxCompareType.SelectedIndex == 0) ? eCompareType.LessThan : eCompareType.GreaterThan;
            }
            set
            {
                // The last-alert variants fall onto the same two entries, so they read back as
                // plain LessThan or GreaterThan. Any other value selects index 0.
                switch (value)
                {
                    case eCompareType.LessThan:
                    case eCompareType.LastAlertLessThan:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.GreaterThan:
                    case eCompareType.LastAlertGreaterThan:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    default:
                        uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Compare value
        /// </summary>
        public string CompareValue
        {
            get
            {
                // The text is parsed, converted back from the unit chosen by IsInches, and turned into
                // a whole number by ToInt before it is returned as a string.
                double val = uxCompareValue.Text.ToDouble();
                if (IsInches)
                    return val.ToCentimeter().ToInt().ToString();
                else
                    return val.ToInches().ToInt().ToString();
            }
            set 
            {
                double val = value.ToDouble();
                // A parsed value equal to double.MinValue is replaced by a fixed fallback. The
                // converted value is then formatted with the invariant culture and at most one
                // decimal place, so 12.34 shows as 12.3 and 5 shows as 5.
                if (val == double.MinValue) val = 21.111;
                if (IsInches)
                    uxCompareValue.Text = val.ToInches().ToString("#0.#", System.Globalization.CultureInfo.InvariantCulture);
                else
                    uxCompareValue.Text = val.ToCentimeter().ToString("#0.#", System.Globalization.CultureInfo.InvariantCulture);                
            }
        }

        public string CompareLabel {
            // Calling ToString on the label's Content throws if the label has no content.
            get { return this.uxLabel.Content.ToString(); }
        }
    }
}
