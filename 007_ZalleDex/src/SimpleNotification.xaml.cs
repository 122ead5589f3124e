/*
 * A user control whose combo box picks above or below and whose text box holds a numeric
 * threshold, exposed through IApplicationControlBase with values normalised through double
 * parsing.
 */
using Belvador;
using EllaTix;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    public partial class SimpleNotification : UserControl, IApplicationControlBase
    {
        public SimpleNotification()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get
            {
                // Index 0 means above; index 1, or -1 with nothing selected, reads back as
                // ValueBelow.
                return uxCompareType.SelectedIndex == 0 ? eCompareType.ValueAbove : eCompareType.ValueBelow;
            }
            set
            {

                // Maps all comparison kinds onto the two combo entries, so ChangeFromOff, Regular
                // and unknown values land on "above" and ChangeFromOn on "below"; the original
                // kind is not kept.
                switch (value)
                {
                    case eCompareType.ChangeFromOff:
                    case eCompareType.ValueAbove:
                        uxCompareType.SelectedIndex = 0; break;
                    case eCompareType.ChangeFromOn:
                    case eCompareType.ValueBelow:
                        uxCompareType.SelectedIndex = 1; break;
                    case eCompareType.Regular:
                    default:
                        uxCompareType.SelectedIndex = 0; break;
                }
            }
        }
        public string CompareValue
        {
            get
            {
                // A result of double.MinValue is reported as 0.
                double val = uxCompareValue.Text.ToDouble();
                return (val == double.MinValue ? 0 : val).ToString();
            }
            set
            {
                double val = value.ToDouble();
                if (val == double.MinValue) val = 0;
                // "#0.#" keeps at most one decimal with invariant formatting, so "12" stays "12"
                // and "7.84" shows as "7.8".
                uxCompareValue.Text = val.ToString("#0.#", System.Globalization.CultureInfo.InvariantCulture);

            }
        }


        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }

    }
}
